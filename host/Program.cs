// The start: does the engine's part. Builds the scene, runs frames and passes commands on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;

namespace Host
{
	public static class Runner
	{
		/// <summary>
		/// Maps the --scene argument to an index into Engine.Scenes; Start fills those same four
		/// indices, and Main rejects any name that is not a key here.
		/// </summary>
		public static readonly Dictionary<string, int> SceneNames = new Dictionary<string, int> { { "0", 0 }, { "1", 1 }, { "LevelEditor", 2 }, { "TauntSceneTest", 3 } };

		/// <summary>Registers the scenes and prefabs, points the data folder and loads the scene.</summary>
		public static void Start(string scene, string dataDir, bool localServer, bool steam)
		{
			// An invariant culture makes float text use "." as the decimal point on every machine,
			// which matches the InvariantCulture parsing used in Execute.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			if (dataDir != null) Application.persistentDataPath = Path.GetFullPath(dataDir);
			BackendService.useLocalServer = localServer;
			MenuScene.UseSteam = steam;
			Engine.Scenes[0] = MenuScene.Create;
			Engine.Scenes[1] = GameScene.Create;
			Engine.Scenes[2] = Prefabs.LevelEditor;
			Engine.Scenes[3] = Prefabs.TauntSceneTest;
			// Prefabs are registered before the scene loads, so a scene builder can already load
			// them by path.
			Prefabs.Register();
			Engine.LoadScene(SceneNames[scene]);
		}

		/// <summary>
		/// Prints a message and returns null when nothing is found; every caller in Execute checks
		/// for null.
		/// </summary>
		static GameObject Find(string name)
		{
			var go = Engine.Find(name);
			if (go == null) Console.WriteLine("no object " + name);
			return go;
		}

		/// <summary>Runs one command; false when the run should end.</summary>
		public static bool Execute(string line)
		{
			// The split stops at three parts, so the third part keeps its inner spaces: "type Name
			// hello world" puts "hello world" into the field.
			var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines that begin with # are skipped without being echoed, and the
			// run goes on.
			if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
			Console.WriteLine("> " + line.Trim());
			GameObject go;
			switch (parts[0])
			{
				case "wait":
					Engine.Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
					break;
				case "click":
					go = Find(parts[1]);
					var button = go != null ? go.GetComponent<Button>() : null;
					// The click goes through only when the button is interactable and active in
					// the hierarchy; in every case one frame is stepped afterwards.
					if (button != null && button.IsInteractable() && go.activeInHierarchy) { button.Select(); button.onClick.Invoke(); }
					else if (go != null) Console.WriteLine(parts[1] + " is not a button that can be clicked now");
					Engine.Step();
					break;
				case "type":
					go = Find(parts[1]);
					if (go != null) go.GetComponent<InputField>().text = parts.Length > 2 ? parts[2] : "";
					break;
				case "key":
					// The key name is case-insensitive, so "space" gives KeyCode.Space. The key is
					// pressed for one step, held for the optional seconds, then released for one
					// more step.
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
					InputFeed.Press(key);
					Engine.Step();
					if (parts.Length > 2) Engine.Run(float.Parse(parts[2], CultureInfo.InvariantCulture));
					InputFeed.Release(key);
					Engine.Step();
					break;
				case "mouse":
					// Split without a limit because a mouse command can carry up to five words: x,
					// y, button, hold seconds.
					var args = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					InputFeed.MouseMove(new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0));
					if (args.Length > 3)
					{
						int b = int.Parse(args[3]);
						InputFeed.MouseButton(b, true);
						Engine.Step();
						if (args.Length > 4) Engine.Run(float.Parse(args[4], CultureInfo.InvariantCulture));
						InputFeed.MouseButton(b, false);
					}
					Engine.Step();
					break;
				case "wheel":
					InputFeed.Wheel(float.Parse(parts[1], CultureInfo.InvariantCulture));
					Engine.Step();
					break;
				case "send":
				case "set":
					// A limit of four keeps spaces inside the value: "set Player pos 2 3" gives
					// the words set, Player, pos and "2 3".
					var words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
					go = Find(words[1]);
					try
					{
						if (go != null && parts[0] == "send") Messages.Send(go, words[2], words.Length > 3 ? words[3] : null, words.Length > 3, true);
						else if (go != null) Set(go, words[2], words.Length > 3 ? words[3] : "");
					}
					catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException || e is IndexOutOfRangeException)
					{
						// Prints the last word, which is the value or the member name when no
						// value was given, and the run goes on.
						Console.WriteLine("cannot use " + words.Last() + ": " + e.Message);
					}
					Engine.Step();
					break;
				case "answer":
					DialogManager.Instance.Answer(parts[1] == "yes");
					Engine.Step();
					break;
				case "texts":
					foreach (var t in Texts()) Console.WriteLine("  " + t);
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command " + parts[0]);
					break;
			}
			// Ends the run when a command has asked the engine to quit, even though the command
			// itself returned normally.
			return !Engine.QuitRequested;
		}

		/// <summary>Sets a public field or property on the first component of go that has one, as the
		/// Inspector does: a TextAsset by its path under Assets/Resources, a vector from "X Y".</summary>
		static void Set(GameObject go, string member, string value)
		{
			// The components are searched in order, and the first one with a public field or a
			// writable property of that name wins; later components are never touched.
			foreach (var c in go.GetComponents<Component>())
			{
				var field = c.GetType().GetField(member);
				var property = c.GetType().GetProperty(member);
				if (field == null && (property == null || !property.CanWrite)) continue;
				var type = field != null ? field.FieldType : property.PropertyType;
				object v = value;
				if (type == typeof(TextAsset)) v = Resources.Load<TextAsset>(value) ?? throw new ArgumentException("no file " + value);
				else if (type == typeof(Vector3) || type == typeof(Vector2))
				{
					var xy = value.Split(' ');
					// "2 3" becomes (2, 3, 0); the Vector3 is built for Vector2 members as well
					// before it goes to Messages.Convert.
					v = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
				}
				v = Messages.Convert(v, type);
				if (field != null) field.SetValue(c, v); else property.SetValue(c, v);
				return;
			}
			Console.WriteLine(go.name + " has no member " + member);
		}

		/// <summary>The text of every active Text: what a player reads on the screen.</summary>
		public static IEnumerable<string> Texts()
		{
			return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && !string.IsNullOrWhiteSpace(t.text))
				.Select(t => t.name + ": " + t.text.Replace(Environment.NewLine, " | ").Replace("\n", " | "));
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "0", data = null, script = null;
			bool local = false, steam = false;
			// --data and --scene take the next argument as their value. Any other argument is the
			// script path, and if several are given the last one is used.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--local-server": local = true; break;
					case "--steam": steam = true; break;
					case "--data": data = args[++i]; break;
					case "--scene": scene = args[++i]; break;
					default: script = args[i]; break;
				}
			}
			// An unknown scene ends the program with exit code 2 before anything is loaded.
			if (!Runner.SceneNames.ContainsKey(scene)) { Console.Error.WriteLine("unknown scene " + scene); return 2; }
			Runner.Start(scene, data, local, steam);
			// With no script path the commands come from standard input.
			TextReader input = script != null ? new StreamReader(script) : Console.In;
			string line;
			// Reading stops at end of input, at quit, or when the engine asks to quit.
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
				if (!Runner.Execute(line)) break;
			return 0;
		}
	}
}
