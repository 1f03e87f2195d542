// Stand-in for the iTween plug-in: tweens position, scale, rotation or a value on a GameObject and calls the hash's callbacks by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only these nine ease names exist here, while iTween has many more, such as easeOutQuad and
	/// spring; naming one of those as a string makes Enum.Parse in Launch throw.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutQuart, easeInOutQuint, easeOutBack, easeOutElastic }

	/// <summary>
	/// iTween also has LoopType.loop, which restarts from the start; this stub lacks it.
	/// </summary>
	public enum LoopType { none, pingPong }

	static readonly List<iTween> s_Tweens = new List<iTween>();

	string m_Type;
	Hashtable m_Args;
	float m_Time, m_Delay, m_Elapsed;
	EaseType m_Ease;
	LoopType m_Loop;
	bool m_Started, m_Reverse, m_Done, m_Local;
	object m_From, m_To;
	Vector3 m_Start, m_End;
	Vector3[] m_Path;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(args.Length / 2);
		// An odd argument count silently drops the last key here, whereas iTween logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "moveby", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, "scale", Hash("scale", scale, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", args); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shake", args); }

	public static void Stop() { Stop(null, null); }
	public static void Stop(GameObject target) { Stop(target, null); }

	// Ends the tweens of target (all when null) whose kind starts with type (all when null), without their oncomplete.
	public static void Stop(GameObject target, string type)
	{
		foreach (var t in s_Tweens.ToArray())
		{
			if ((target != null && t.gameObject != target) || (type != null && !t.m_Type.StartsWith(type, StringComparison.OrdinalIgnoreCase))) continue;
			t.Finish();
		}
	}

	static void Launch(GameObject target, string type, Hashtable args)
	{
		if (target == null) return;
		var t = target.AddComponent<iTween>();
		t.m_Type = type;
		t.m_Args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		// A speed key is ignored here, while iTween accepts it in place of time.
		t.m_Time = t.Float("time", 1.0f);
		t.m_Delay = t.Float("delay", 0.0f);
		t.m_Local = t.m_Args["islocal"] is bool && (bool)t.m_Args["islocal"];
		var ease = t.m_Args["easetype"];
		// With no easetype given, this stub eases linearly, while iTween defaults to easeOutExpo.
		t.m_Ease = ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : ease is EaseType ? (EaseType)ease : EaseType.linear;
		var loop = t.m_Args["looptype"];
		t.m_Loop = loop is string ? (LoopType)Enum.Parse(typeof(LoopType), (string)loop, true) : loop is LoopType ? (LoopType)loop : LoopType.none;
		s_Tweens.Add(t);
	}

	float Float(string key, float def)
	{
		var v = m_Args[key];
		return v == null ? def : Convert.ToSingle(v);
	}

	Vector3 Axes(Vector3 v)
	{
		if (m_Args.ContainsKey("x")) v.x = Float("x", 0);
		if (m_Args.ContainsKey("y")) v.y = Float("y", 0);
		if (m_Args.ContainsKey("z")) v.z = Float("z", 0);
		return v;
	}

	Vector3 position
	{
		get { return m_Local ? transform.localPosition : transform.position; }
		set { if (m_Local) transform.localPosition = value; else transform.position = value; }
	}

	void Begin()
	{
		switch (m_Type)
		{
		case "value":
			m_From = m_Args["from"];
			m_To = m_Args["to"];
			break;
		case "move":
			m_Start = position;
			m_Path = m_Args["path"] as Vector3[];
			m_End = m_Args["position"] is Vector3 ? (Vector3)m_Args["position"] : Axes(m_Start);
			break;
		case "moveby":
			m_Start = position;
			m_End = m_Start + (m_Args["amount"] is Vector3 ? (Vector3)m_Args["amount"] : Axes(Vector3.zero));
			break;
		case "scale":
			m_Start = transform.localScale;
			m_End = m_Args["scale"] is Vector3 ? (Vector3)m_Args["scale"] : Axes(m_Start);
			break;
		case "rotate":
			m_Start = m_Local ? transform.localEulerAngles : transform.eulerAngles;
			m_End = m_Args["rotation"] is Vector3 ? (Vector3)m_Args["rotation"] : Axes(m_Start);
			m_End = new Vector3(m_Start.x + Turn(m_Start.x, m_End.x), m_Start.y + Turn(m_Start.y, m_End.y), m_Start.z + Turn(m_Start.z, m_End.z));
			break;
		case "shake":
			m_Start = position;
			m_End = m_Args["amount"] is Vector3 ? (Vector3)m_Args["amount"] : Axes(Vector3.zero);
			break;
		}
	}

	void Update()
	{
		if (m_Done) return;
		m_Elapsed += Time.deltaTime;
		if (!m_Started)
		{
			if (m_Elapsed < m_Delay) return;
			m_Elapsed -= m_Delay;
			m_Started = true;
			// No onstart callback is sent here, while iTween calls onstart once the delay has
			// passed.
			Begin();
		}
		float p = m_Time > 0 ? Mathf.Clamp01(m_Elapsed / m_Time) : 1.0f;
		Callback("onupdate", Apply(Ease(m_Ease, m_Reverse ? 1.0f - p : p), p));
		if (p < 1.0f) return;
		if (m_Loop == LoopType.pingPong)
		{
			m_Reverse = !m_Reverse;
			m_Elapsed = 0;
			return;
		}
		Finish();
		Callback("oncomplete", null);
	}

	// Sets the eased state; returns the value handed to onupdate (only ValueTo hands one).
	object Apply(float t, float p)
	{
		switch (m_Type)
		{
		case "value":
			return Lerp(m_From, m_To, t);
		case "move":
			position = m_Path != null && m_Path.Length > 0 ? OnPath(t) : Lerp(m_Start, m_End, t);
			break;
		case "moveby":
			position = Lerp(m_Start, m_End, t);
			break;
		case "scale":
			transform.localScale = Lerp(m_Start, m_End, t);
			break;
		case "rotate":
			if (m_Local) transform.localEulerAngles = Lerp(m_Start, m_End, t); else transform.eulerAngles = Lerp(m_Start, m_End, t);
			break;
		case "shake":
			float k = p >= 1.0f ? 0.0f : 1.0f - p;
			position = m_Start + new Vector3(m_End.x * UnityEngine.Random.Range(-k, k), m_End.y * UnityEngine.Random.Range(-k, k), m_End.z * UnityEngine.Random.Range(-k, k));
			break;
		}
		return null;
	}

	// From the start through each path point, one equal share of the time per leg.
	Vector3 OnPath(float t)
	{
		// The path legs are straight lines here, while iTween moves along a curved spline through
		// the path points.
		int legs = m_Path.Length;
		float f = Mathf.Clamp(t, 0.0f, 1.0f) * legs;
		int i = Mathf.Min((int)f, legs - 1);
		return Lerp(i == 0 ? m_Start : m_Path[i - 1], m_Path[i], f - i);
	}

	// Shortest signed turn in degrees from a to b.
	static float Turn(float a, float b)
	{
		return Mathf.Repeat(b - a + 180.0f, 360.0f) - 180.0f;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return a + (b - a) * t;
	}

	static object Lerp(object from, object to, float t)
	{
		if (from is Vector3) return Lerp((Vector3)from, (Vector3)to, t);
		if (from is Vector2) { Vector2 a = (Vector2)from, b = (Vector2)to; return a + (b - a) * t; }
		if (from is Color)
		{
			Color a = (Color)from, b = (Color)to;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		float x = Convert.ToSingle(from), y = Convert.ToSingle(to);
		return x + (y - x) * t;
	}

	void Callback(string key, object value)
	{
		var method = m_Args[key] as string;
		if (method == null) return;
		var target = m_Args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		var param = m_Args.ContainsKey(key + "params") ? m_Args[key + "params"] : value;
		if (param == null) target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	void Finish()
	{
		m_Done = true;
		s_Tweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		s_Tweens.Remove(this);
	}

	static float Ease(EaseType ease, float t)
	{
		float u = 1.0f - t;
		switch (ease)
		{
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * u * u;
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: return 1 - u * u * u;
		case EaseType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * u * u * u * u;
		case EaseType.easeInOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - 16 * u * u * u * u * u;
		case EaseType.easeOutBack: { const float s = 1.70158f; return 1 + (s + 1) * -u * u * u + s * u * u; }
		case EaseType.easeOutElastic: return t <= 0 ? 0 : t >= 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
		}
		return t;
	}
}
