// Stand-in for the Unity engine: the player loop. Not Unity API; the host and tests drive it.
// Messages are found by name through reflection, as Unity does; time advances by a fixed frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Headless
{
	public static class Engine
	{
		/// <summary>
		/// Every Step advances the clock by exactly this much. Unity's frame time follows real
		/// elapsed time.
		/// </summary>
		public const float FrameTime = 1f / 45f;
		static readonly List<GameObject> all = new List<GameObject>();
		static int serial;
		internal static bool building;
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static float fixedAccum;
		internal static int pendingScene = -1;
		public static bool QuitRequested;
		static bool quitSent;
		/// <summary>Scene builders by build index; the host fills this.</summary>
		public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		public static event Action FrameStarted;

		class Invocation { public MonoBehaviour owner; public string method; public float due; }

		internal static void Register(GameObject go) { go.serial = serial++; all.Add(go); }
		public static IEnumerable<GameObject> LiveObjects() { return all.Where(g => g.IsLive).ToList(); }
		public static GameObject Find(string name)
		{
			// Falls back to an inactive object of that name when no active one matches. Unity's
			// GameObject.Find returns only active objects.
			return all.LastOrDefault(g => g.IsLive && g.activeInHierarchy && g.name == name) ?? all.LastOrDefault(g => g.IsLive && g.name == name);
		}

		/// <summary>Builds objects without waking them; Awake and OnEnable follow when the block ends.</summary>
		public static void Build(Action build)
		{
			bool was = building;
			building = true;
			try { build(); } finally { building = was; }
			if (!was) foreach (var go in LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy)) Activate(go);
		}

		/// <summary>Marks a root object as a prefab asset: never awake, only cloned.</summary>
		public static GameObject Prefab(GameObject go) { go.isPrefabAsset = true; return go; }

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (var c in go.transform.children.ToList()) foreach (var g in Tree(c.gameObject)) yield return g;
		}

		internal static void Activate(GameObject root)
		{
			foreach (var go in Tree(root).ToList())
			{
				if (!go.activeInHierarchy || !go.IsLive) continue;
				foreach (var c in go.components.ToList())
				{
					if (c.destroyed || !go.activeInHierarchy) continue;
					Wake(c);
				}
			}
		}
		internal static void Wake(Component c)
		{
			var b = c as Behaviour;
			if (b == null) return;
			if (!b.awoken) { b.awoken = true; Messages.Call(b, "Awake"); }
			if (b.enabled && !b.enableSent && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
		}
		internal static void Enable(Behaviour b) { b.enableSent = true; Messages.Call(b, "OnEnable"); }
		internal static void Disable(Behaviour b)
		{
			if (!b.enableSent) return;
			b.enableSent = false;
			Messages.Call(b, "OnDisable");
			var col = b as Collider2D;
			if (col != null) Physics2D.Forget(col);
		}
		internal static void Deactivate(GameObject root)
		{
			foreach (var go in Tree(root).ToList())
				foreach (var c in go.components.ToList())
				{
					var m = c as MonoBehaviour;
					if (m != null) m.StopAllCoroutines();
					var b = c as Behaviour;
					if (b != null) Disable(b);
				}
		}

		internal static void ScheduleDestroy(Object o, float t) { toDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var go = o as GameObject;
			if (go != null)
			{
				foreach (var g in Tree(go).Reverse().ToList())
				{
					bool live = g.IsLive && g.activeInHierarchy;
					foreach (var c in g.components.ToList()) DestroyComponent(c, live);
					g.destroyed = true;
					all.Remove(g);
				}
				if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
				return;
			}
			var comp = o as Component;
			if (comp != null) { DestroyComponent(comp, comp.gameObject.IsLive && comp.gameObject.activeInHierarchy); comp.gameObject.components.Remove(comp); return; }
			o.destroyed = true;
		}
		static void DestroyComponent(Component c, bool live)
		{
			if (c.destroyed) return;
			var b = c as Behaviour;
			if (b != null && live)
			{
				var m = b as MonoBehaviour;
				if (m != null) m.StopAllCoroutines();
				Disable(b);
				if (b.awoken) Messages.Call(b, "OnDestroy");
			}
			var col = c as Collider2D;
			if (col != null) Physics2D.Forget(col);
			c.destroyed = true;
		}

		internal static void AddInvoke(MonoBehaviour m, string method, float t) { invokes.Add(new Invocation { owner = m, method = method, due = Time.time + t }); }
		internal static void CancelInvokes(MonoBehaviour m, string method) { invokes.RemoveAll(i => i.owner == (object)m && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour m, string method) { return invokes.Any(i => i.owner == (object)m && i.method == method); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); c.done = true; return c; }
			owner.routines.Add(c);
			routines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; break; }
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; break; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; break; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				c.resumeAt = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0f;
				c.waitFrame = Time.frameCount;
				break;
			}
			if (c.done) c.owner.routines.Remove(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.waitFrame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-5f;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (var c in routines.ToList())
			{
				if (c.done) continue;
				if (Ready(c, endOfFrame)) Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}

		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			foreach (var go in all.ToList())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				foreach (var c in go.components) { var b = c as Behaviour; if (b != null && !b.destroyed && b.enabled && b.awoken) list.Add(b); }
			}
			return list;
		}
		static void Broadcast(List<Behaviour> list, string msg)
		{
			foreach (var b in list) if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Messages.Call(b, msg);
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Step()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			if (FrameStarted != null) FrameStarted();
			// Start is called through reflection and its return value is dropped. So a Start
			// declared as IEnumerator only creates its enumerator, and its body never runs. Unity
			// runs such a Start as a coroutine.
			foreach (var b in Behaviours().Where(b => !b.started))
				if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Messages.Call(b, "Start"); }
			if (Time.timeScale > 0)
			{
				fixedAccum += Time.deltaTime;
				while (fixedAccum >= Time.fixedDeltaTime)
				{
					fixedAccum -= Time.fixedDeltaTime;
					Time.fixedTime += Time.fixedDeltaTime;
					Time.inFixedStep = true;
					try { Broadcast(Behaviours(), "FixedUpdate"); Physics2D.Simulate(Time.fixedDeltaTime); }
					finally { Time.inFixedStep = false; }
				}
			}
			Broadcast(Behaviours().Where(b => b.started).ToList(), "Update");
			foreach (var inv in invokes.Where(i => i.due <= Time.time + 1e-5f).ToList())
			{
				if (!invokes.Remove(inv)) continue;
				if (inv.owner.destroyed) continue;
				Messages.Call(inv.owner, inv.method);
			}
			RunRoutines(false);
			Broadcast(Behaviours().Where(b => b.started).ToList(), "LateUpdate");
			RunRoutines(true);
			foreach (var d in toDestroy.Where(d => d.Value <= Time.time + 1e-5f).ToList())
			{
				toDestroy.Remove(d);
				DestroyNow(d.Key);
			}
			if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadScene(s); }
			if (QuitRequested && !quitSent) { quitSent = true; Broadcast(Behaviours(), "OnApplicationQuit"); }
		}

		/// <summary>The window gains or loses focus: OnApplicationFocus to every behaviour.</summary>
		public static void Focus(bool focus)
		{
			foreach (var go in Behaviours().Select(b => b.gameObject).Distinct().ToList()) if (go) Messages.Send(go, "OnApplicationFocus", focus, true, false);
		}

		public static void Run(float seconds) { int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); for (int i = 0; i < n && !QuitRequested; i++) Step(); }

		/// <summary>Unloads every object not kept by DontDestroyOnLoad and builds the scene of that build index.</summary>
		public static void LoadScene(int index)
		{
			foreach (var go in all.Where(g => g.transform.parent == null && g.IsLive && !g.keepOnLoad).ToList()) DestroyNow(go);
			toDestroy.RemoveAll(d => d.Key.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
			Application.loadedLevelIndex = index;
			Action build;
			if (Scenes.TryGetValue(index, out build)) Build(build);
			else Debug.LogError("Scene " + index + " is not in the build");
		}

		/// <summary>Forgets every object, scene, time and input state: a fresh start for tests.</summary>
		public static void Reset()
		{
			foreach (var go in all.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			all.Clear(); toDestroy.Clear(); invokes.Clear(); routines.Clear();
			fixedAccum = 0; pendingScene = -1; QuitRequested = false; quitSent = false;
			Time.ResetClock();
			Screen.Reset();
			Input.Clear();
			Physics2D.Clear();
			EventSystems.EventSystem.current = null;
		}
	}

	/// <summary>Calls methods by name, as Unity's messages, Invoke and SendMessage do.</summary>
	public static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static MethodInfo Find(Type t, string name, int args)
		{
			string key = t.FullName + ":" + name + ":" + args;
			MethodInfo m;
			if (cache.TryGetValue(key, out m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType)
				m = x.GetMethods(Flags).FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition);
			cache[key] = m;
			return m;
		}

		public static bool Call(Component target, string name)
		{
			var m = Find(target.GetType(), name, 0);
			if (m == null) return false;
			Invoke(target, m, null);
			return true;
		}

		internal static void Invoke(object target, MethodInfo m, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		public static bool Send(GameObject go, string name, object arg, bool hasArg, bool require)
		{
			bool found = false;
			foreach (var c in go.components.ToList())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = null;
				object[] args = null;
				if (hasArg)
				{
					m = Find(c.GetType(), name, 1);
					if (m != null) args = new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
				}
				if (m == null) m = Find(c.GetType(), name, 0);
				if (m == null) continue;
				found = true;
				Invoke(c, m, args);
			}
			if (!found && require) Debug.LogError("SendMessage " + name + " has no receiver!");
			return found;
		}

		public static object Convert(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (t.IsEnum && v is string) return Enum.Parse(t, (string)v, true);
			if (t == typeof(int) && v is float) return (int)Math.Round((float)v);
			if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
			if (t == typeof(Vector2) && v is Vector3) return (Vector2)(Vector3)v;
			if (t == typeof(Vector3) && v is Vector2) return (Vector3)(Vector2)v;
			return v;
		}
	}
}

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal float resumeAt;
		internal int waitFrame;
	}
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Ready has no case for this type and treats it like yield null, so the coroutine resumes on a
	/// later frame after Update. In Unity it resumes after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
