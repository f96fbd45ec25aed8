// Stand-in for the Unity engine (UnityEngine): the object model. Only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (o) Engine.ScheduleDestroy(o, t); }
		public static void DestroyImmediate(Object o) { if (o) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// The root of the whole tree is marked, whatever object is passed. Unity applies
			// DontDestroyOnLoad only to root GameObjects and logs a warning for a child.
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T) list.Add(go as T);
				foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
			}
			return list.ToArray();
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isPrefabAsset, keepOnLoad, active = true;
		[NonSerialized] internal int serial;
		/// <summary>
		/// Any string is accepted as a tag, whereas Unity throws for a tag that is not defined in
		/// its tag settings.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			AddComponentInternal(typeof(Transform));
			Engine.Register(this);
		}
		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			AddComponentInternal(transformType);
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { for (Transform t = transform; t != null; t = t.parentInternal) if (!t.gameObject.active) return false; return true; }
		}
		internal bool IsLive { get { return !destroyed && !transform.root.gameObject.isPrefabAsset; } }

		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasLive = IsLive && activeInHierarchy;
			active = value;
			bool nowLive = IsLive && activeInHierarchy;
			if (!wasLive && nowLive && !Engine.building) Engine.Activate(this);
			else if (wasLive && !nowLive) Engine.Deactivate(this);
		}

		internal Component AddComponentInternal(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			c.name = name;
			components.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			if (t == typeof(RectTransform) && !(components[0] is RectTransform))
			{
				var old = transform;
				// The new RectTransform copies only position, rotation and scale, with no parent
				// or child links, so the object drops out of its hierarchy. Unity keeps the
				// hierarchy when it swaps in a RectTransform.
				var rt = new RectTransform { go = this };
				rt.CopyFrom(old);
				components[0] = rt;
				return rt;
			}
			var c = AddComponentInternal(t);
			if (!Engine.building && IsLive && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c; return null; }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> list)
		{
			if (!inactive && !g.active) return;
			foreach (var c in g.components) if (!c.destroyed && c is T t) list.Add(t);
			foreach (var ch in g.transform.children.ToArray()) Collect(ch.gameObject, inactive, list);
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public void SendMessage(string method) { Messages.Send(this, method, null, false, true); }
		public void SendMessage(string method, object arg) { Messages.Send(this, method, arg, true, true); }
		public void SendMessage(string method, object arg, SendMessageOptions o) { Messages.Send(this, method, arg, true, o == SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions o) { Messages.Send(this, method, null, false, o == SendMessageOptions.RequireReceiver); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object arg) { go.SendMessage(method, arg); }
		public void SendMessage(string method, object arg, SendMessageOptions o) { go.SendMessage(method, arg, o); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool isEnabled = true;
		[NonSerialized] internal bool awoken, started, enableSent;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (go != null && go.IsLive && go.activeInHierarchy && awoken)
				{
					if (value) Engine.Enable(this); else Engine.Disable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && go.activeInHierarchy; } }
		internal bool enabledRaw { set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { var c = StartCoroutine((IEnumerator)Messages.Find(GetType(), methodName, 0).Invoke(this, null)); c.methodName = methodName; return c; }
		public void StopCoroutine(string methodName) { foreach (var c in routines) if (c.methodName == methodName) c.done = true; }
		public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
		public void StopAllCoroutines() { foreach (var c in routines) c.done = true; routines.Clear(); }
		public void Invoke(string method, float time) { Engine.AddInvoke(this, method, time); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string method) { Engine.CancelInvokes(this, method); }
		public bool IsInvoking(string method) { return Engine.IsInvoking(this, method); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentInternal;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		Quaternion localRot = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Quaternion localRotation { get { return localRot; } set { localRot = value.Normalized(); } }
		public Transform parent { get { return parentInternal; } set { SetParent(value); } }
		public Transform root { get { var t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public void SetAsLastSibling() { if (parentInternal != null) { parentInternal.children.Remove(this); parentInternal.children.Add(this); } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		/// <summary>
		/// Only direct children are matched, by exact name, so a path such as "a/b" gives null
		/// here. Unity's Find also follows slash-separated paths.
		/// </summary>
		public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }

		internal Vector3 lossyScaleInternal
		{
			get { var s = localScale; for (var p = parentInternal; p != null; p = p.parentInternal) s = Vector3.Scale(s, p.localScale); return s; }
		}
		public Vector3 lossyScale { get { return lossyScaleInternal; } }
		public Vector3 position
		{
			get { return parentInternal == null ? localPosition : parentInternal.TransformPoint(localPosition); }
			set { localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentInternal == null ? localRot : parentInternal.rotation * localRot; }
			set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScaleInternal, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScaleInternal;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public void Translate(Vector3 v) { position += rotation * v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(float x, float y, float z) { localRotation = localRot * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 e) { Rotate(e.x, e.y, e.z); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || p == parentInternal) return;
			bool wasLive = gameObject.IsLive && gameObject.activeInHierarchy;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScaleInternal;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScaleInternal;
				localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
			}
			bool nowLive = gameObject.IsLive && gameObject.activeInHierarchy;
			if (!wasLive && nowLive && !Engine.building) Engine.Activate(gameObject);
			else if (wasLive && !nowLive) Engine.Deactivate(gameObject);
		}
		internal virtual void CopyFrom(Transform o) { localPosition = o.localPosition; localRot = o.localRot; localScale = o.localScale; }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 offsetMax { get { return anchoredPosition + sizeDelta / 2; } set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = (value + min) / 2; } }
		public Vector2 offsetMin { get { return anchoredPosition - sizeDelta / 2; } }
		/// <summary>
		/// The size comes from sizeDelta alone and the anchors are ignored. In Unity, stretched
		/// anchors (anchorMin differing from anchorMax) add that share of the parent's size to the
		/// rect.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			var r = o as RectTransform;
			if (r != null) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
		}
	}

	/// <summary>
	/// These attribute constructors drop their arguments, whereas Unity's HeaderAttribute,
	/// TooltipAttribute and RangeAttribute keep them in readonly fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}
