// Stand-in for the Unity engine (UnityEngine): rendering, audio, animation, particles and the web
// request. Renderers draw nothing; they keep what they are given. WWW does real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine.Headless;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
		public int anisoLevel;
		public float mipMapBias;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	/// <summary>A blank texture; size from the PNG header, pixels kept in memory.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[Math.Max(0, width * height)];
		}
		internal static Texture2D FromPng(string file)
		{
			int w = 1, h = 1;
			using (var s = File.OpenRead(file))
			{
				var head = new byte[24];
				if (s.Read(head, 0, 24) == 24)
				{
					w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
					h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
				}
			}
			return new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(file) };
		}
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * width + x + i];
			return r;
		}
		public void SetPixels(int x, int y, int w, int h, Color[] c)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * width + x + i] = c[j * w + i];
		}
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// Sprite.Create ignores the pivot, and 100 pixels per unit is assumed. So these bounds are
		/// always centered on zero. In Unity the center moves with the pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, rect = r, name = t.name }; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Shader s) { shader = s; }
		public Material() { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material mat;
		public Material[] sharedMaterials = { new Material() };
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		public Material sharedMaterial { get { return sharedMaterials[0]; } set { sharedMaterials[0] = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		public override Bounds bounds
		{
			get
			{
				var s = sprite != null ? sprite.bounds.size : Vector3.one;
				return new Bounds(transform.position, Vector3.Scale(s, transform.lossyScale));
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public float startWidth, endWidth;
		public Color startColor, endColor;
		public void SetPosition(int i, Vector3 p) { if (i >= positions.Length) Array.Resize(ref positions, i + 1); positions[i] = p; }
		public void SetWidth(float a, float b) { startWidth = a; endWidth = b; }
		public void SetColors(Color a, Color b) { startColor = a; endColor = b; }
		public void SetVertexCount(int n) { Array.Resize(ref positions, n); }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector3[] normals;
		public Vector2[] uv;
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}
	public class MeshFilter : Component { public Mesh mesh; public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }
	public class MeshCollider : Component { public Mesh sharedMesh; }
	public class Light : Behaviour { public Color color = Color.white; public float intensity = 1f; }
	public class Canvas : Behaviour
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public static void ForceUpdateCanvases() { }
	}

	public class AudioClip : Object { public float length = 1f; }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake, mute;
		public float pitch = 1f, volume = 1f;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop or Pause, even for a clip that does not loop. In Unity
		/// it turns false once the clip has played through.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volume) { }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f, startDelay;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public float length { get; internal set; }
		public bool IsName(string name) { return state == name; }
	}

	/// <summary>Keeps its parameters; the clips' animation events are registered by the host
	/// (UnityEngine.Headless.AnimationEvents) and sent when their parameter is set.</summary>
	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] string state = "";
		internal List<AnimationEvents.Entry> events = new List<AnimationEvents.Entry>();
		public float speed = 1f;
		void OnEnable() { AnimationEvents.Fire(this, "enter"); }
		public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			bools[name] = value;
			if (value) { state = name; if (!was) AnimationEvents.Fire(this, name); }
		}
		public void SetTrigger(string name) { state = name; AnimationEvents.Fire(this, name); }
		public void ResetTrigger(string name) { }
		public void Play(string name) { SetTrigger(name); }
		/// <summary>
		/// The reported state is the name of the last trigger, played state or bool set true. In
		/// Unity it is a state of the animator controller.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state, length = AnimationEvents.Length(this, state) }; }
	}

	/// <summary>Real HTTP through HttpClient, done when constructed; error is null on a 2xx answer.</summary>
	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		/// <summary>
		/// The decoded text is encoded again as UTF-8, so binary bodies do not round-trip. Unity's
		/// WWW gives the raw response bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				// The request blocks the constructing thread for up to the ten-second timeout.
				// Unity's WWW runs in the background, and isDone turns true later.
				var resp = client.SendAsync(req).GetAwaiter().GetResult();
				text = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { error = e.GetBaseException().Message; text = ""; }
		}
		public void Dispose() { }
	}
}
