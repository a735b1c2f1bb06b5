// Stand-in for iTween: one component per tween that moves, turns, fades or punches its target over scaled time.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Keys of the argument tables are read without regard to case. Every ease is linear; delay, loop and
/// ping-pong are kept; "onupdate" and "oncomplete" are sent as messages to their targets (default: the
/// tweened object).
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutSine, easeOutExpo, easeInOutExpo, easeOutElastic }
	public enum LoopType { none, loop, pingPong }

	enum Kind { MoveTo, MoveBy, RotateBy, FadeTo, PunchScale }

	Kind m_Kind;
	Hashtable m_Args;
	float m_Time, m_Delay, m_Elapsed;
	LoopType m_Loop;
	bool m_Begun, m_Reverse;
	Vector3 m_From, m_To;
	Renderer[] m_Renderers;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// An odd trailing argument is silently dropped here, whereas iTween's Hash logs an error
		// and returns null for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, Kind.MoveTo, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { Launch(target, Kind.MoveBy, Hash("amount", amount, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { Launch(target, Kind.FadeTo, Hash("alpha", alpha, "time", time)); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Kind.PunchScale, Hash("amount", amount, "time", time)); }

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args) table[e.Key] = e.Value;
		// A new tween replaces a running one of the same kind on the same object.
		foreach (iTween running in target.GetComponents<iTween>()) {
			if (running.m_Kind == kind) Destroy(running);
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_Kind = kind;
		tween.m_Args = table;
		tween.m_Time = Number(table, "time", 1f);
		tween.m_Delay = Number(table, "delay", 0f);
		if (table["looptype"] != null) tween.m_Loop = (LoopType)Enum.Parse(typeof(LoopType), table["looptype"].ToString(), true);
	}

	static float Number(Hashtable table, string key, float fallback)
	{
		return table.ContainsKey(key) ? Convert.ToSingle(table[key], System.Globalization.CultureInfo.InvariantCulture) : fallback;
	}

	Vector3 Amount(Vector3 start, bool relative)
	{
		if (m_Args["amount"] is Vector3 amount) return amount;
		Vector3 v = relative ? Vector3.zero : start;
		v.x = Number(m_Args, "x", v.x);
		v.y = Number(m_Args, "y", v.y);
		v.z = Number(m_Args, "z", v.z);
		return v;
	}

	void Begin()
	{
		switch (m_Kind) {
		case Kind.MoveTo:
			m_From = transform.position;
			object position = m_Args["position"];
			m_To = position is Transform t ? t.position : position is Vector3 p ? p : Amount(m_From, false);
			break;
		case Kind.MoveBy:
			m_From = transform.position;
			m_To = m_From + Amount(m_From, true);
			break;
		case Kind.RotateBy:
			m_From = transform.eulerAngles;
			m_To = m_From + Amount(m_From, true) * 360f;
			break;
		case Kind.FadeTo:
			m_Renderers = GetComponentsInChildren<Renderer>();
			m_From = new Vector3(m_Renderers.Length > 0 ? m_Renderers[0].material.color.a : 1f, 0, 0);
			m_To = new Vector3(Number(m_Args, "alpha", 0f), 0, 0);
			break;
		case Kind.PunchScale:
			m_From = transform.localScale;
			m_To = Amount(m_From, true);
			break;
		}
	}

	void Apply(float t)
	{
		switch (m_Kind) {
		case Kind.RotateBy: transform.eulerAngles = Vector3.Lerp(m_From, m_To, t); break;
		case Kind.PunchScale: transform.localScale = m_From + m_To * (float)(Math.Sin(t * Math.PI * 6) * (1 - t)); break;
		case Kind.FadeTo:
			foreach (Renderer r in m_Renderers) {
				Color c = r.material.color;
				c.a = m_From.x + (m_To.x - m_From.x) * t;
				r.material.color = c;
			}
			break;
		default: transform.position = Vector3.Lerp(m_From, m_To, t); break;
		}
	}

	void Callback(string name)
	{
		if (m_Args[name] == null) return;
		GameObject target = m_Args[name + "target"] as GameObject;
		if (target == null) target = gameObject;
		target.SendMessage(m_Args[name].ToString(), m_Args[name + "params"]);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (m_Delay > 0) {
			m_Delay -= dt;
			if (m_Delay > 0) return;
			dt = -m_Delay;
		}
		if (!m_Begun) {
			m_Begun = true;
			Begin();
		}
		m_Elapsed += dt;
		float t = m_Time <= 0 ? 1f : Mathf.Clamp(m_Elapsed / m_Time, 0f, 1f);
		Apply(m_Reverse ? 1 - t : t);
		Callback("onupdate");
		if (t < 1f) return;
		if (m_Loop != LoopType.none) {
			m_Elapsed = 0;
			if (m_Loop == LoopType.pingPong) m_Reverse = !m_Reverse;
			return;
		}
		Callback("oncomplete");
		Destroy(this);
	}
}
