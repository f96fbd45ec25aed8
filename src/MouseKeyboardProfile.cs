/*
 * Defines an InControl device profile that maps keyboard keys onto virtual controller controls, so
 * keyboard input reaches the same controls a gamepad would. The button mappings cover actions and
 * a key combination, and the analog mappings drive the left stick.
 */
using InControl;
using UnityEngine;

public class MouseKeyboardProfile : CustomInputDeviceProfile
{
    public MouseKeyboardProfile()
    {
        Name = "Keyboard/Mouse";
        Meta = "A keyboard and mouse combination profile appropriate for FPS.";

		// Return, K and Space map to Action1, Action3 and Action4. The Combo entry fires
		// LeftBumper when LeftAlt and Alpha1 are pressed together.
		ButtonMappings = new[] {
			new InputControlMapping
			{
				Handle = "Action1",
				Target = InputControlType.Action1,
				Source = KeyCodeButton( KeyCode.Return )
			},
			new InputControlMapping
			{
				Handle = "Action3",
				Target = InputControlType.Action3,
				Source = KeyCodeButton( KeyCode.K )
			},
			new InputControlMapping
			{
				Handle = "Jump",
				Target = InputControlType.Action4,
				Source = KeyCodeButton( KeyCode.Space )
			},
            new InputControlMapping
            {
                Handle = "Combo",
                Target = InputControlType.LeftBumper,
                Source = KeyCodeComboButton( KeyCode.LeftAlt, KeyCode.Alpha1 )
            }
		};

		// Each stick direction accepts either the letter key or the matching arrow key, so W and
		// UpArrow both push the stick up.
		AnalogMappings = new[] {
			new InputControlMapping
			{
				Handle = "Move Up",
				Target = InputControlType.LeftStickUp,
				Source = KeyCodeButton( KeyCode.W, KeyCode.UpArrow )
			},
			new InputControlMapping
			{
				Handle = "Move Down",
				Target = InputControlType.LeftStickDown,
				Source = KeyCodeButton( KeyCode.S, KeyCode.DownArrow )
			},
			new InputControlMapping
			{
				Handle = "Move Left",
				Target = InputControlType.LeftStickLeft,
				Source = KeyCodeButton( KeyCode.A, KeyCode.LeftArrow )
			},
			new InputControlMapping
			{
				Handle = "Move Right",
				Target = InputControlType.LeftStickRight,
				Source = KeyCodeButton( KeyCode.D, KeyCode.RightArrow )
			}
		};
    }
}
