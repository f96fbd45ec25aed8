// Stand-ins for small plugins: Pixelnest.BulletML (inert: its called members exist, it fires
// nothing), the native dialog plugin (DialogManager: prints the dialog, keeps the callback for the
// host's `answer`), ProMouse, and the namespaces that are only imported (each holds one internal
// placeholder, as an empty namespace does not reach another assembly).
using System;
using UnityEngine;

namespace Pixelnest.BulletML
{
	public class BulletBankEntry { public string label; public GameObject prefab; }

	public class BulletManagerScript : MonoBehaviour
	{
		public static BulletManagerScript Instance { get; private set; }
		public float gameDifficulty = 1f;
		public BulletBankEntry[] bulletBank = new BulletBankEntry[0];
		void Awake() { Instance = this; }
		public BulletBankEntry GetBulletPrefabFromBank(string label)
		{
			return Array.Find(bulletBank, b => b.label == label) ?? new BulletBankEntry { label = label };
		}
	}

	public class BulletSourceScript : MonoBehaviour
	{
		public TextAsset xmlFile;
		public bool IsShooting { get; private set; }
		public void ReadConfig() { }
		public void Reset() { IsShooting = false; }
		public void StartShooting() { IsShooting = true; }
	}
}

public class DialogManager
{
	static DialogManager instance;
	public static DialogManager Instance { get { return instance ?? (instance = new DialogManager()); } }
	/// <summary>The open dialog's callback, answered by the host's `answer yes|no`.</summary>
	public Action<bool> Pending { get; private set; }
	public string LastMessage { get; private set; }
	public void ShowSubmitDialog(string title, string message, Action<bool> callback)
	{
		Debug.Log("[Dialog] " + title + ": " + message);
		LastMessage = message;
		Pending = callback;
	}
	public void Answer(bool yes)
	{
		var cb = Pending;
		Pending = null;
		if (cb != null) cb(yes);
	}
}

namespace ProMouse_DLL
{
	public class ProMouse
	{
		static ProMouse instance;
		public static ProMouse Instance { get { return instance ?? (instance = new ProMouse()); } }
		public void SetCursorPosition(int x, int y) { UnityEngine.Headless.InputFeed.MouseMove(new Vector3(x, y, 0)); }
	}
}

namespace Equationator { static class Imported { } }
namespace Boomlagoon.JSON { static class Imported { } }
namespace Boomlagoon.Util { static class Imported { } }
