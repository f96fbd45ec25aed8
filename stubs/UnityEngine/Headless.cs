// Stand-in for the Unity engine: helpers that are not Unity API (cloning, input feed, animation
// events). They live in UnityEngine.Headless, which no game file imports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Headless
{
	/// <summary>Instantiate: clones a whole tree with its serialized field values; references that
	/// point inside the original are re-pointed to the clone.</summary>
	public static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			var comp = original as Component;
			var srcGo = comp != null ? comp.gameObject : original as GameObject;
			if (srcGo == null)
			{
				// A non-GameObject object is copied with MemberwiseClone, so every field,
				// serialized or not, is shared shallowly and the name is kept as it was. Unity's
				// Instantiate copies only serialized data and appends (Clone) to the name.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			bool was = Engine.building;
			Engine.building = true;
			try
			{
				clone = CopyTree(srcGo, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			finally { Engine.building = was; }
			clone.name = srcGo.name + "(Clone)";
			if (pos.HasValue) clone.transform.position = pos.Value;
			if (rot.HasValue) clone.transform.rotation = rot.Value;
			if (!Engine.building && clone.IsLive && clone.activeInHierarchy) Engine.Activate(clone);
			return comp != null ? (Object)map[comp] : clone;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform.GetType());
			go.tag = src.tag; go.layer = src.layer; go.active = src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyFrom(src.transform);
			if (parent != null) { go.transform.parentInternal = parent; parent.children.Add(go.transform); }
			foreach (var c in src.components.Skip(1))
			{
				// Components of the named plugin type are left out of the clone, whereas Unity's
				// Instantiate copies every component.
				if (c.destroyed || c.GetType().Assembly.GetName().Name == "Plugins" && c.GetType().Name == "iTween") continue;
				var n = go.AddComponentInternal(c.GetType());
				map[c] = n;
			}
			foreach (var ch in src.transform.children.ToList()) CopyTree(ch.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			var b = src as Behaviour;
			if (b != null) ((Behaviour)dst).enabledRaw = b.enabled;
			for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engineType = t.Assembly == engine;
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly && !engineType) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!engineType && !Serialized(f.FieldType)) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map));
				}
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			// Any non-generic struct counts as serialized here, whereas Unity serializes a custom
			// struct only when it is marked [Serializable].
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && !t.IsGenericType
				|| typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}

		/// <summary>Copies a serialized value: arrays and lists are new, object references re-pointed.</summary>
		internal static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			if (v is Object || v is string || v.GetType().IsValueType) return v;
			var arr = v as Array;
			if (arr != null)
			{
				var n = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) n.SetValue(Copy(arr.GetValue(i), map), i);
				return n;
			}
			var del = v as Delegate;
			if (del != null)
			{
				Delegate result = null;
				foreach (var d in del.GetInvocationList())
				{
					object target;
					var nd = d.Target != null && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
					result = Delegate.Combine(result, nd);
				}
				return result;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) list.Add(Copy(e, map));
				return list;
			}
			var ev = v as Events.UnityEventBase;
			if (ev != null) return ev.CopyWith(x => Copy(x, map));
			// A [Serializable] class instance reaches this point and is returned as it is, so the
			// clone shares it with the original. Unity serializes such fields by value, which
			// gives the clone its own copy.
			return v;
		}
	}

	/// <summary>What the host's keyboard, mouse and commands put into Input.</summary>
	public static class InputFeed
	{
		public static void Press(KeyCode k) { if (Input.held.Add(k)) Input.pressed.Add(k); }
		public static void Release(KeyCode k) { Input.held.Remove(k); }
		public static void MouseMove(Vector3 p) { Input.mousePosition = p; }
		public static void MouseButton(int b, bool down) { if (down && !Input.mouse[b]) Input.mousePressed[b] = true; Input.mouse[b] = down; }
		public static void Wheel(float v) { Input.wheelNext = v; }
		public static IEnumerable<KeyCode> Held { get { return Input.held; } }
	}

	/// <summary>Animation events: methods that a clip calls by name, registered per Animator as
	/// (parameter, delay, method[, argument]) and sent to its GameObject when that parameter is set.</summary>
	public static class AnimationEvents
	{
		public class Entry { public string parameter, method; public float delay; public object argument; public Action<GameObject> action; }
		class Pending { public Animator animator; public Entry entry; public float due; }
		static readonly List<Pending> pending = new List<Pending>();
		static bool hooked;

		public static void Add(Animator a, string parameter, float delay, string method, object argument = null)
		{
			a.events.Add(new Entry { parameter = parameter, delay = delay, method = method, argument = argument });
		}
		/// <summary>A clip that animates the object itself (for example its active flag).</summary>
		public static void AddAction(Animator a, string parameter, float delay, Action<GameObject> action)
		{
			a.events.Add(new Entry { parameter = parameter, delay = delay, action = action });
		}
		internal static float Length(Animator a, string state)
		{
			var e = a.events.Where(x => x.parameter == state).Select(x => x.delay).DefaultIfEmpty(1f).Max();
			return e;
		}
		internal static void Fire(Animator a, string parameter)
		{
			if (!hooked) { hooked = true; Engine.FrameStarted += Tick; }
			foreach (var e in a.events.Where(x => x.parameter == parameter))
			{
				if (e.delay <= 0) Send(a, e);
				else pending.Add(new Pending { animator = a, entry = e, due = Time.time + e.delay });
			}
		}
		static void Send(Animator a, Entry e)
		{
			if (!a || !a.gameObject.activeInHierarchy || !a.enabled) return;
			if (e.action != null) { e.action(a.gameObject); return; }
			Messages.Send(a.gameObject, e.method, e.argument, e.argument != null, false);
		}
		static void Tick()
		{
			foreach (var p in pending.Where(p => p.due <= Time.time + 1e-5f).ToList()) { pending.Remove(p); Send(p.animator, p.entry); }
			pending.RemoveAll(p => !p.animator);
		}
	}
}
