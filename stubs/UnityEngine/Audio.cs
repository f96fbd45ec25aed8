// Stand-in for the Unity engine: UnityEngine.Audio, UnityEngine.SceneManagement and GameCenter.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	/// <summary>Keeps the exposed parameters it is given.</summary>
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer = new AudioMixer();
	}
}

namespace UnityEngine.SceneManagement
{
	static class Imported { }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		/// <summary>
		/// Only logs and answers true; Game Center itself is not reset.
		/// </summary>
		public static void ResetAllAchievements(Action<bool> callback) { Debug.Log("GameCenter: all achievements reset"); if (callback != null) callback(true); }
	}
}
