// Stand-in for the Unity engine (UnityEngine): time, application, screen, input, logging, PlayerPrefs,
// Resources and the camera. Time is simulated; input and the data folder are set by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f, frameDelta;
		internal static bool inFixedStep;
		public static float time { get; private set; }
		/// <summary>Inside FixedUpdate (and physics) this is the fixed step, as in Unity.</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } private set { frameDelta = value; } }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Returns simulated unscaled time, not the wall clock Unity reads, so it only advances as
		/// the host steps frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * scale;
			time += deltaTime;
		}
		internal static void ResetClock() { time = 0; frameDelta = 0; unscaledTime = 0; fixedTime = 0; frameCount = 0; scale = 1f; }
	}

	public enum SystemLanguage { English, German, Portuguese, French, Russian, Italian, Spanish, Chinese, Japanese, Korean, Unknown }
	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WindowsEditor }

	public static class Application
	{
		static string dataFolder;
		internal static int loadedLevelIndex;
		public static string persistentDataPath
		{
			get { return dataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName); }
			// Unity's property is read-only; here it can be set, and setting it drops the cached
			// PlayerPrefs so they are read again from the new folder.
			set { dataFolder = value; PlayerPrefs.Reload(); }
		}
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } }
		public static string companyName { get { return "DefaultCompany"; } }
		public static string productName { get { return "Shooter"; } }
		public static int targetFrameRate { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get { return loadedLevelIndex; } }
		public static void LoadLevel(int index) { Engine.pendingScene = index; }
		public static AsyncOperation LoadLevelAsync(int index) { Engine.pendingScene = index; return new AsyncOperation(); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
		/// <summary>
		/// Only logs; Unity opens the address in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}
	/// <summary>
	/// isDone is always true, where Unity's reports completion only once the load finishes.
	/// </summary>
	public class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } }

	public struct Resolution { public int width, height, refreshRate; public override string ToString() { return width + " x " + height; } }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static Resolution[] resolutions
		{
			// A fixed list of four sizes; Unity lists the modes the display supports.
			get { return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } }; }
		}
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; Debug.Log("Screen.SetResolution " + w + "x" + h + (full ? " fullscreen" : " windowed")); }
		internal static void Reset() { width = 1920; height = 1080; fullScreen = true; Cursor.visible = true; }
	}

	public static class Cursor { public static bool visible { get; set; } = true; }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public TouchPhase phase; public Vector2 position; public int fingerId; }

	/// <summary>Keys and mouse as the host feeds them through UnityEngine.Headless.InputFeed.</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
		internal static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mousePressed = new bool[3];
		internal static float wheel, wheelNext;
		public static Vector3 mousePosition { get; internal set; }
		internal static void BeginFrame()
		{
			down.Clear(); down.UnionWith(pressed); pressed.Clear();
			for (int i = 0; i < 3; i++) { mouseDown[i] = mousePressed[i]; mousePressed[i] = false; }
			wheel = wheelNext; wheelNext = 0;
		}
		internal static void Clear() { held.Clear(); down.Clear(); pressed.Clear(); for (int i = 0; i < 3; i++) mouse[i] = mouseDown[i] = mousePressed[i] = false; wheel = wheelNext = 0; }
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyDown(string name)
		{
			KeyCode k;
			// Parses KeyCode names, so Unity's own key names such as "up" or "left shift" give
			// false here.
			return Enum.TryParse(name, true, out k) && down.Contains(k);
		}
		/// <summary>
		/// Always false; Unity reports the frame a key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode k) { return false; }
		public static bool anyKey { get { return held.Count > 0 || mouse.Any(m => m); } }
		public static bool anyKeyDown { get { return down.Count > 0 || mouseDown.Any(m => m); } }
		public static bool GetMouseButton(int b) { return mouse[b]; }
		public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
		/// <summary>
		/// Only the scroll wheel is fed; every other axis reads 0, even the Horizontal and Vertical
		/// axes Unity defines by default.
		/// </summary>
		public static float GetAxis(string axis) { return axis == "Mouse ScrollWheel" ? wheel : 0f; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int i) { throw new ArgumentException("No touch " + i); }
		public static string[] GetJoystickNames() { return new string[0]; }
	}

	/// <summary>Kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		internal static void Reload() { values = null; }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						int i = line.IndexOf('=');
						if (i > 0) values[line.Substring(0, i)] = Uri.UnescapeDataString(line.Substring(i + 1));
					}
				return values;
			}
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + Uri.EscapeDataString(kv.Value)));
		}
		/// <summary>
		/// Writes the file on every set, where Unity keeps changes in memory until Save or quit.
		/// </summary>
		static void Set(string k, string v) { Values[k] = v; Save(); }
		public static void SetInt(string k, int v) { Set(k, v.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string k, float v) { Set(k, v.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string k, string v) { Set(k, v ?? ""); }
		public static int GetInt(string k) { return GetInt(k, 0); }
		public static int GetInt(string k, int d) { string v; int r; return Values.TryGetValue(k, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : d; }
		public static float GetFloat(string k) { return GetFloat(k, 0f); }
		public static float GetFloat(string k, float d) { string v; float r; return Values.TryGetValue(k, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : d; }
		public static string GetString(string k) { return GetString(k, ""); }
		public static string GetString(string k, string d) { string v; return Values.TryGetValue(k, out v) ? v : d; }
		public static bool HasKey(string k) { return Values.ContainsKey(k); }
		public static void DeleteKey(string k) { if (Values.Remove(k)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	/// <summary>Files under Assets/Resources (found from the current folder upward) and the host's prefabs.</summary>
	public static class Resources
	{
		static string root;
		/// <summary>Prefab builders by path; the host fills this. Each is built once, on first load.</summary>
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static string Root
		{
			get
			{
				if (root != null) return root;
				for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "Assets", "Resources");
					if (Directory.Exists(p)) return root = p;
				}
				return root = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
			}
			set { root = value; cache.Clear(); }
		}

		static string FindFile(string path, params string[] exts)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta") && (exts.Length == 0 || exts.Contains(Path.GetExtension(f).ToLowerInvariant())))
				.OrderBy(f => f).FirstOrDefault();
		}

		public static GameObject LoadPrefab(string path)
		{
			Object o;
			if (cache.TryGetValue("prefab:" + path, out o) && o) return (GameObject)o;
			Func<GameObject> build;
			if (!Prefabs.TryGetValue(path, out build)) return null;
			GameObject go = null;
			Engine.Build(() => go = build());
			Engine.Prefab(go);
			cache["prefab:" + path] = go;
			return go;
		}

		public static Object Load(string path) { return (Object)LoadPrefab(path) ?? Load<TextAsset>(path); }
		public static Object Load(string path, Type t) { return t == typeof(GameObject) ? LoadPrefab(path) : t == typeof(Sprite) ? Load<Sprite>(path) : t == typeof(Texture2D) ? Load<Texture2D>(path) : Load<TextAsset>(path); }

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject)) return LoadPrefab(path) as T;
			string key = typeof(T).Name + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o)) return (T)o;
			if (typeof(T) == typeof(TextAsset))
			{
				string f = FindFile(path);
				if (f != null) o = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
			}
			else if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture2D))
			{
				string f = FindFile(path, ".png");
				if (f != null)
				{
					var tex = Texture2D.FromPng(f);
					o = typeof(T) == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
				}
			}
			if (o == null) return null;
			cache[key] = o;
			return (T)o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			// Looks only at .png files; Unity loads every asset of type T under the folder.
			return Directory.GetFiles(dir, "*.png", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load<T>(Path.Combine(path, Path.GetRelativePath(dir, f)).Replace('\\', '/').Replace(".png", ""))).Where(x => x != null).ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor;
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}
		float HalfHeight { get { return orthographicSize; } }
		float HalfWidth { get { return orthographicSize * (Screen.width * rect.width) / (Screen.height * rect.height); } }
		/// <summary>
		/// Treats the camera as orthographic and unrotated, whatever orthographic and the rotation
		/// say; Unity uses both.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var p = transform.position;
			return new Vector3(p.x + (v.x - 0.5f) * 2 * HalfWidth, p.y + (v.y - 0.5f) * 2 * HalfHeight, p.z + v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var p = transform.position;
			return new Vector3((w.x - p.x) / (2 * HalfWidth) + 0.5f, (w.y - p.y) / (2 * HalfHeight) + 0.5f, w.z - p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var v = WorldToViewportPoint(w);
			return new Vector3(Screen.width * (rect.x + v.x * rect.width), Screen.height * (rect.y + v.y * rect.height), v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, s.z));
		}
	}
}
