// Stand-in for the iTween plugin. A tween is a component on its target, as in iTween, so it advances
// each frame (scaled time, or unscaled with ignoretimescale), pauses while the object is inactive and
// ends with it; a new tween of a kind replaces the running one unless it repeats it. onupdate and
// oncomplete are sent by name; a missing receiver is ignored.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
		easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	string kind, tweenName, onUpdate, onComplete;
	Hashtable args;
	GameObject callbackTarget;
	float duration = 1f, delay, elapsed;
	bool ignoreTimeScale, begun;
	EaseType ease;
	Vector3[] points;
	Vector3 startScale, endScale, shakeOrigin, shakeAmount;
	float startAlpha, endAlpha;
	Color startColor, endColor;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "fade"); }
	public static void ColorTo(GameObject target, Color color, float time) { Launch(target, Hash("color", color, "time", time), "color"); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), "shake"); }

	public static void Stop(GameObject target) { foreach (var t in target.GetComponents<iTween>()) DestroyImmediate(t); }
	public static void StopByName(string name)
	{
		foreach (var t in FindObjectsOfType<iTween>().Where(t => t.tweenName == name)) DestroyImmediate(t);
	}
	public static void StopByName(GameObject target, string name)
	{
		foreach (var t in target.GetComponents<iTween>().Where(t => t.tweenName == name)) DestroyImmediate(t);
	}

	static void Launch(GameObject target, Hashtable raw, string kind)
	{
		if (target == null) return;
		var args = new Hashtable();
		foreach (DictionaryEntry e in raw) args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		if (kind != "value")
			foreach (var old in target.GetComponents<iTween>().Where(t => t.kind == kind))
			{
				// The same call again while it runs is dropped, so a caller may repeat it each frame.
				if (old.args.Count == args.Count && args.Keys.Cast<object>().All(k => Equals(old.args[k], args[k]))) return;
				DestroyImmediate(old);
			}
		var tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.args = args;
		tw.tweenName = args["name"] as string;
		tw.onUpdate = args["onupdate"] as string;
		tw.onComplete = args["oncomplete"] as string;
		tw.callbackTarget = args["oncompletetarget"] as GameObject ?? target;
		tw.delay = Num(args["delay"], 0f);
		tw.duration = Num(args["time"], 1f);
		tw.ignoreTimeScale = args["ignoretimescale"] is bool && (bool)args["ignoretimescale"];
		tw.ease = args["easetype"] is EaseType ? (EaseType)args["easetype"] : kind == "value" ? EaseType.linear : EaseType.easeOutExpo;
	}

	static float Num(object o, float d) { return o == null ? d : Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture); }

	void Begin()
	{
		begun = true;
		switch (kind)
		{
			case "move":
				var path = args["path"] as Vector3[];
				points = new[] { transform.position }.Concat(path ?? new[] { args["position"] is Vector3 ? (Vector3)args["position"] : (Vector3)(Vector2)args["position"] }).ToArray();
				if (args["speed"] != null)
				{
					float length = 0;
					for (int i = 1; i < points.Length; i++) length += Vector3.Distance(points[i - 1], points[i]);
					duration = length / Num(args["speed"], 1f);
				}
				break;
			case "scale": startScale = transform.localScale; endScale = (Vector3)args["scale"]; break;
			case "fade": startAlpha = Alpha(); endAlpha = Num(args["alpha"], 0f); break;
			// Only a Light on the object is tinted. Real iTween's ColorTo also changes renderer
			// materials, so sprites and meshes keep their color here.
			case "color": var l = GetComponent<Light>(); startColor = l != null ? l.color : Color.white; endColor = (Color)args["color"]; break;
			case "shake": shakeOrigin = transform.localPosition; shakeAmount = (Vector3)args["amount"]; break;
		}
	}

	float Alpha()
	{
		var sr = GetComponentInChildren<SpriteRenderer>();
		if (sr != null) return sr.color.a;
		var g = GetComponentInChildren<UnityEngine.UI.Graphic>();
		return g != null ? g.color.a : 1f;
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
		if (!begun) Begin();
		elapsed += dt;
		float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
		Apply(t >= 1f ? 1f : Ease(ease, t), t >= 1f);
		if (t < 1f) return;
		DestroyImmediate(this);
		if (!string.IsNullOrEmpty(onComplete) && callbackTarget) Messages.Send(callbackTarget, onComplete, args["oncompleteparams"], args["oncompleteparams"] != null, false);
	}

	void Apply(float e, bool end)
	{
		switch (kind)
		{
			case "move":
				float seg = e * (points.Length - 1);
				int i = Math.Min((int)seg, points.Length - 2);
				// Moves along straight segments between the points. Real iTween draws a curved
				// path through them.
				transform.position = Vector3.LerpUnclamped(points[i], points[i + 1], seg - i);
				break;
			case "scale": transform.localScale = Vector3.LerpUnclamped(startScale, endScale, e); break;
			case "fade":
				float a = startAlpha + (endAlpha - startAlpha) * e;
				foreach (var sr in GetComponentsInChildren<SpriteRenderer>()) { var c = sr.color; c.a = a; sr.color = c; }
				foreach (var g in GetComponentsInChildren<UnityEngine.UI.Graphic>()) { var c = g.color; c.a = a; g.color = c; }
				break;
			case "color":
				var l = GetComponent<Light>();
				if (l != null) l.color = Color.Lerp(startColor, endColor, e);
				break;
			case "shake":
				// A fresh random offset is picked each frame at full size, and z stays zero
				// whatever amount.z holds. Real iTween's shake shrinks over the tween and uses z
				// too.
				transform.localPosition = end ? shakeOrigin : shakeOrigin + Vector3.Scale(shakeAmount, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0));
				break;
			case "value":
				if (!string.IsNullOrEmpty(onUpdate)) Messages.Send(args["onupdatetarget"] as GameObject ?? gameObject, onUpdate, Value(args["from"], args["to"], e, end), true, false);
				break;
		}
	}

	static object Value(object from, object to, float e, bool end)
	{
		if (end) return to;
		if (from is int && to is int) return (int)Math.Round((int)from + ((int)to - (int)from) * e);
		if (from is Vector2) return Vector2.LerpUnclamped((Vector2)from, (Vector2)to, e);
		if (from is Vector3) return Vector3.LerpUnclamped((Vector3)from, (Vector3)to, e);
		if (from is Color) return Color.Lerp((Color)from, (Color)to, e);
		float f = Num(from, 0), g = Num(to, 0);
		return f + (g - f) * e;
	}

	static float Ease(EaseType type, float t)
	{
		const float pi = Mathf.PI;
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1 + (t - 1) * (t - 1) * (t - 1);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: return 1 - (t - 1) * (t - 1) * (t - 1) * (t - 1);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (t - 1) * (t - 1) * (t - 1) * (t - 1);
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: return 1 + (t - 1) * (t - 1) * (t - 1) * (t - 1) * (t - 1);
			case EaseType.easeInSine: return 1 - Mathf.Cos(t * pi / 2);
			case EaseType.easeOutSine: return Mathf.Sin(t * pi / 2);
			case EaseType.easeInOutSine: return -(Mathf.Cos(pi * t) - 1) / 2;
			case EaseType.easeInExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case EaseType.easeInCirc: return 1 - Mathf.Sqrt(1 - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
			case EaseType.spring: return (Mathf.Sin(t * pi * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case EaseType.easeOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
			case EaseType.easeOutBack: t -= 1; return 1 + t * t * (2.70158f * t + 1.70158f);
			// Every ease type without its own case falls back to the in-out quadratic curve. These
			// are the other in-out, bounce-in, elastic and punch types. Real iTween computes each
			// of its own curves.
			default: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
		}
	}
}
