// Stand-in for the Unity engine: UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI.
// Nothing is drawn; widgets keep their values, selection and navigation move as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase CopyWith(Func<object, object> copy);
	}
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction a) { calls.Add(a); }
		public void RemoveListener(UnityAction a) { calls.Remove(a); }
		public void RemoveAllListeners() { calls.Clear(); }
		/// <summary>
		/// Counts every listener added with AddListener, whereas Unity counts only listeners saved
		/// with the object, so calls to AddListener at runtime do not raise it there.
		/// </summary>
		public int GetPersistentEventCount() { return calls.Count; }
		public void Invoke() { foreach (var c in calls.ToList()) c(); }
		internal override UnityEventBase CopyWith(Func<object, object> copy)
		{
			var e = (UnityEvent)Activator.CreateInstance(GetType());
			e.calls = calls.Select(c => (UnityAction)copy(c)).ToList();
			return e;
		}
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { calls.Add(a); }
		public void RemoveListener(UnityAction<T0> a) { calls.Remove(a); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg) { foreach (var c in calls.ToList()) c(arg); }
		internal override UnityEventBase CopyWith(Func<object, object> copy)
		{
			var e = (UnityEvent<T0>)Activator.CreateInstance(GetType());
			e.calls = calls.Select(c => (UnityAction<T0>)copy(c)).ToList();
			return e;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public enum MoveDirection { Left, Up, Right, Down, None }
	public class BaseEventData { }
	public class AxisEventData : BaseEventData { public MoveDirection moveDir; public Vector2 moveVector; }
	public class PointerEventData : BaseEventData { }
	public class UIBehaviour : MonoBehaviour { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Select = 9, Deselect = 10, Move = 11, Submit = 15, Cancel = 16 }

	/// <summary>Calls its entries' callbacks on selection events, as wired in the scene.</summary>
	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> triggers = new List<Entry>();
		void Fire(EventTriggerType t, BaseEventData d) { foreach (var e in triggers.Where(e => e.eventID == t).ToList()) e.callback.Invoke(d); }
		public virtual void OnSelect(BaseEventData d) { Fire(EventTriggerType.Select, d); }
		public virtual void OnDeselect(BaseEventData d) { Fire(EventTriggerType.Deselect, d); }
		public virtual void OnMove(AxisEventData d) { Fire(EventTriggerType.Move, d); }
		public virtual void OnSubmit(BaseEventData d) { Fire(EventTriggerType.Submit, d); }
	}

	/// <summary>Holds the selection and, with the keyboard, moves it and submits (arrows, Return).</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public bool sendNavigationEvents = true;
		public GameObject firstSelectedGameObject;
		GameObject selected;
		public GameObject currentSelectedGameObject { get { return selected ? selected : null; } }
		public bool alreadySelecting { get; private set; }

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
		void Start() { if (firstSelectedGameObject) SetSelectedGameObject(firstSelectedGameObject); }

		public void SetSelectedGameObject(GameObject go)
		{
			// A nested call made while a selection is under way returns silently here; Unity also
			// returns, but logs an error first.
			if (alreadySelecting || go == selected) return;
			alreadySelecting = true;
			try
			{
				var data = new BaseEventData();
				var old = selected;
				selected = go;
				if (old) Headless.Messages.Send(old, "OnDeselect", data, true, false);
				if (go) Headless.Messages.Send(go, "OnSelect", data, true, false);
			}
			finally { alreadySelecting = false; }
		}

		void Update()
		{
			if (!sendNavigationEvents || !selected || !selected.activeInHierarchy) return;
			MoveDirection dir = Input.GetKeyDown(KeyCode.LeftArrow) ? MoveDirection.Left : Input.GetKeyDown(KeyCode.RightArrow) ? MoveDirection.Right
				: Input.GetKeyDown(KeyCode.UpArrow) ? MoveDirection.Up : Input.GetKeyDown(KeyCode.DownArrow) ? MoveDirection.Down : MoveDirection.None;
			if (dir != MoveDirection.None) Headless.Messages.Send(selected, "OnMove", new AxisEventData { moveDir = dir }, true, false);
			else if (Input.GetKeyDown(KeyCode.Return))
			{
				// Return presses the selected Button's onClick and flips a Toggle directly;
				// Unity's input module sends an OnSubmit event instead, so keyboard input here
				// never fires an EventTrigger's Submit entries.
				var b = selected.GetComponent<UI.Button>();
				if (b != null && b.IsInteractable()) b.onClick.Invoke();
				var t = selected.GetComponent<UI.Toggle>();
				if (t != null && t.IsInteractable()) t.isOn = !t.isOn;
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		/// <summary>
		/// Sets the alpha at once and on color; Unity's CrossFadeAlpha fades the CanvasRenderer's
		/// alpha over the duration and leaves color unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
	}
	public class MaskableGraphic : Graphic { }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
	}
	public class Image : MaskableGraphic
	{
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public enum Origin360 { Bottom, Right, Top, Left }
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
		public FillMethod fillMethod;
		public int fillOrigin;
		public bool fillClockwise = true;
		public bool preserveAspect;
	}
	public class RawImage : MaskableGraphic { public Texture texture; }

	public struct Navigation
	{
		public enum Mode { None, Horizontal, Vertical, Automatic = 3, Explicit = 4 }
		public Mode mode;
		public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactableValue = true;
		public Navigation navigation;
		public Graphic targetGraphic;
		public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
		public virtual bool IsInteractable() { return interactableValue && enabled; }
		public virtual void Select()
		{
			if (EventSystem.current != null && !EventSystem.current.alreadySelecting) EventSystem.current.SetSelectedGameObject(gameObject);
		}
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
		public virtual void OnMove(AxisEventData eventData)
		{
			Selectable next = null;
			switch (eventData.moveDir)
			{
				case MoveDirection.Up: next = navigation.selectOnUp; break;
				case MoveDirection.Down: next = navigation.selectOnDown; break;
				case MoveDirection.Left: next = navigation.selectOnLeft; break;
				case MoveDirection.Right: next = navigation.selectOnRight; break;
			}
			// The selectOn fields are used whatever navigation.mode is, while in Unity the
			// Automatic mode finds a neighbour by position and the None mode moves nowhere.
			if (next != null && next.gameObject.activeInHierarchy) next.Select();
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0f, maxValue = 1f;
		public bool wholeNumbers;
		float val;
		public float value
		{
			get { return val; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == val) return;
				val = v;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue { get { return maxValue == minValue ? 0 : (val - minValue) / (maxValue - minValue); } }
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		public float size = 0.2f;
		float val = 1f;
		public float value { get { return val; } set { float v = Mathf.Clamp01(value); if (v == val) return; val = v; onValueChanged.Invoke(v); } }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Scrollbar verticalScrollbar, horizontalScrollbar;
		public float verticalNormalizedPosition
		{
			// Mirrors the vertical scrollbar only, or gives 1 without one; Unity computes the
			// position from the content and viewport bounds.
			get { return verticalScrollbar != null ? verticalScrollbar.value : 1f; }
			set { if (verticalScrollbar != null) verticalScrollbar.value = value; }
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public string text = "";
		public int characterLimit;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit, verticalFit;
	}
	public class LayoutGroup : UIBehaviour { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; public int constraintCount; }
	public class VerticalLayoutGroup : LayoutGroup { }
	public class HorizontalLayoutGroup : LayoutGroup { }
	public class Mask : UIBehaviour { }
	public class CanvasScaler : UIBehaviour { }
	public class GraphicRaycaster : UIBehaviour { }
}
