// Stand-in for the InControl input plugin: one active device, fed each frame from the engine
// stand-in's keys through the game's CustomInputDeviceProfile mappings (found by reflection, as
// InControl finds profiles), plus controls the host may set directly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		None, LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickX, LeftStickY,
		DPadUp, DPadDown, DPadLeft, DPadRight, Action1, Action2, Action3, Action4,
		LeftBumper, RightBumper, LeftTrigger, RightTrigger, Start, Menu
	}

	public class InputControlSource
	{
		internal KeyCode[] keys;
		internal bool combo;
		internal bool Pressed { get { return combo ? keys.All(Input.GetKey) : keys.Any(Input.GetKey); } }
	}

	public class InputControlMapping
	{
		public string Handle;
		public InputControlType Target;
		public InputControlSource Source;
	}

	public class CustomInputDeviceProfile
	{
		public string Name { get; set; }
		public string Meta { get; set; }
		public InputControlMapping[] ButtonMappings { get; set; }
		public InputControlMapping[] AnalogMappings { get; set; }
		protected static InputControlSource KeyCodeButton(params KeyCode[] keys) { return new InputControlSource { keys = keys }; }
		protected static InputControlSource KeyCodeComboButton(params KeyCode[] keys) { return new InputControlSource { keys = keys, combo = true }; }
	}

	public class InputControl
	{
		bool was;
		int frame = -1;
		internal float value;
		internal void Set(float v)
		{
			if (frame != Time.frameCount) { frame = Time.frameCount; was = IsPressed; }
			value = v;
		}
		public float Value { get { return value; } }
		public bool IsPressed { get { return Math.Abs(value) > 0.5f; } }
		public bool WasPressed { get { return frame == Time.frameCount && IsPressed && !was; } }
		public bool WasReleased { get { return frame == Time.frameCount && !IsPressed && was; } }
		public static implicit operator bool(InputControl c) { return c.IsPressed; }
		public static implicit operator float(InputControl c) { return c.value; }
	}

	public class TwoAxisInputControl
	{
		public float X { get; internal set; }
		public float Y { get; internal set; }
	}

	public class InputDevice
	{
		public string Name = "Keyboard/Mouse";
		readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
		public InputControl AnyButton = new InputControl();
		public TwoAxisInputControl DPad = new TwoAxisInputControl();
		public InputControl GetControl(InputControlType t)
		{
			InputControl c;
			if (!controls.TryGetValue(t, out c)) controls[t] = c = new InputControl();
			return c;
		}
		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
		public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
		public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
		public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
		public InputControl LeftStickX { get { return GetControl(InputControlType.LeftStickX); } }
		public InputControl LeftStickY { get { return GetControl(InputControlType.LeftStickY); } }
		public InputControl MenuControl { get { return GetControl(InputControlType.Menu); } }
		public bool MenuWasPressed { get { return MenuControl.WasPressed; } }
		internal IEnumerable<InputControl> Buttons
		{
			get { return controls.Where(c => c.Key >= InputControlType.Action1).Select(c => c.Value); }
		}
	}

	public static class InputManager
	{
		static readonly InputDevice device = new InputDevice();
		static int updated = -1;
		static CustomInputDeviceProfile profile;
		static bool searched;
		/// <summary>Controls the host sets directly, as a gamepad would (held until set to 0).</summary>
		public static readonly Dictionary<InputControlType, float> Pad = new Dictionary<InputControlType, float>();

		/// <summary>
		/// Reading ActiveDevice here samples the keys and Pad at most once per frame, and only on a
		/// frame where something reads it. InControl refreshes devices from its own per-frame
		/// manager update instead, whether or not anything reads them.
		/// </summary>
		public static InputDevice ActiveDevice { get { Update(); return device; } }

		static CustomInputDeviceProfile Profile
		{
			get
			{
				if (searched) return profile;
				searched = true;
				var t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
					.FirstOrDefault(x => typeof(CustomInputDeviceProfile).IsAssignableFrom(x) && x != typeof(CustomInputDeviceProfile) && !x.IsAbstract);
				if (t != null) profile = (CustomInputDeviceProfile)Activator.CreateInstance(t);
				return profile;
			}
		}

		static void Update()
		{
			if (updated == Time.frameCount) return;
			updated = Time.frameCount;
			var values = new Dictionary<InputControlType, float>();
			foreach (var p in Pad) values[p.Key] = p.Value;
			var prof = Profile;
			if (prof != null)
				foreach (var m in (prof.ButtonMappings ?? new InputControlMapping[0]).Concat(prof.AnalogMappings ?? new InputControlMapping[0]))
					if (m.Source != null && m.Source.Pressed) values[m.Target] = 1f;
			Func<InputControlType, float> v = t => { float f; return values.TryGetValue(t, out f) ? f : 0f; };
			float x = v(InputControlType.LeftStickX) + v(InputControlType.LeftStickRight) - v(InputControlType.LeftStickLeft);
			float y = v(InputControlType.LeftStickY) + v(InputControlType.LeftStickUp) - v(InputControlType.LeftStickDown);
			device.LeftStickX.Set(Mathf.Clamp(x, -1, 1));
			device.LeftStickY.Set(Mathf.Clamp(y, -1, 1));
			device.DPad.X = v(InputControlType.DPadRight) - v(InputControlType.DPadLeft);
			device.DPad.Y = v(InputControlType.DPadUp) - v(InputControlType.DPadDown);
			foreach (InputControlType t in Enum.GetValues(typeof(InputControlType)))
				if (t >= InputControlType.Action1) device.GetControl(t).Set(v(t));
			device.AnyButton.Set(device.Buttons.Any(b => b.IsPressed) ? 1f : 0f);
		}
	}
}
