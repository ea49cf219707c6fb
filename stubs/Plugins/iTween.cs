// Stand-in for the tween helper `iTween` (MoveTo, ScaleTo, ColorTo with an iTween.Hash of arguments:
// "x", "y", "z", "color", "time", "easetype"). A tween runs for real as a coroutine, one step per frame by
// Time.deltaTime (the host steps it with MonoBehaviour.StepCoroutines()); a new tween of the same kind on
// the same object replaces the running one, as in iTween. Ease types: "linear" and iTween's default
// "easeOutExpo" (any other name eases as the default).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	// the running tween of each (object, kind): a newer one stops the older
	static readonly Dictionary<string, int> latest = new Dictionary<string, int>();
	static int serial;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3 from = target.transform.position;
		Vector3 to = Target(from, args);
		Run(target, "move", args, t => target.transform.position = from + (to - from) * t);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 from = target.transform.localScale;
		Vector3 to = Target(from, args);
		Run(target, "scale", args, t => target.transform.localScale = from + (to - from) * t);
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		GUITexture gt = target.GetComponent<GUITexture>();
		Renderer[] rs = target.GetComponentsInChildren<Renderer>();
		Color from = gt != null ? gt.color : rs.Length > 0 && rs[0].material != null ? rs[0].material.color : Color.white;
		Color to = args.ContainsKey("color") ? (Color)args["color"] : from;
		Run(target, "color", args, t =>
		{
			Color c = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
			if (gt != null) gt.color = c;
			else foreach (Renderer r in rs) foreach (Material m in r.materials) if (m != null) m.color = c;
		});
	}

	static Vector3 Target(Vector3 v, Hashtable args)
	{
		if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	static void Run(GameObject target, string kind, Hashtable args, Action<float> apply)
	{
		float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		string ease = args.ContainsKey("easetype") ? Convert.ToString(args["easetype"]) : "easeOutExpo";
		string key = target.GetInstanceID() + "/" + kind;
		int id = ++serial;
		latest[key] = id;
		MonoBehaviour.Schedule(Tween(target, key, id, time, ease, apply));
	}

	static IEnumerator Tween(GameObject target, string key, int id, float time, string ease, Action<float> apply)
	{
		float elapsed = 0f;
		while (true)
		{
			yield return null;
			if (target == null || latest[key] != id) yield break;
			elapsed += Time.deltaTime;
			float p = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
			apply(ease == "linear" ? p : p >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * p));
			if (p >= 1f) { latest.Remove(key); yield break; }
		}
	}
}
