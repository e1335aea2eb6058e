// Stand-in (small working replacement) for the iTween plug-in: each MoveTo, MoveBy, ScaleTo, FadeTo
// or ValueTo call adds an iTween component to the target GameObject. After its "delay" it removes a
// running tween of the same kind (as iTween's conflict check does), then each frame in Update, with
// Time.deltaTime (or the unscaled time under "ignoretimescale"), it eases the position (world, or local
// under "islocal"), the local scale, the colour of the SpriteRenderer or UI Graphic (FadeTo, on the
// children too), or a plain value (float, Vector2, Vector3, Color) over "time" seconds, and loops it
// ("looptype" loop or pingPong). The Hash's callbacks "onstart", "onupdate" and "oncomplete" are method
// names sent with SendMessage to their "...target" (default: the tweened object) with their
// "...params"; a ValueTo hands the current value to "onupdate". Hash keys are read case-insensitively and
// whole numbers count as floats, as iTween does. Only what src/ calls: Hash, MoveTo, MoveBy, ScaleTo,
// FadeTo, ValueTo, Stop(GameObject) and Stop(GameObject, type).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo, linear, spring, easeInBounce, easeOutBounce, easeInBack, easeOutBack, easeInOutBack
	}

	public enum LoopType { none, loop, pingPong }

	// The kind of tween ("move", "scale", "color", "value") and its variant ("to", "by", "float", ...),
	// and the settings read from the Hash.
	public string type, method, _name;
	public EaseType easeType = EaseType.easeOutExpo;
	public LoopType loopType = LoopType.none;
	public float time = 1f, delay;
	public bool isRunning;

	Hashtable m_args;
	float[] m_from, m_to;
	Vector3 m_moved;
	float m_percentage, m_runningTime;
	bool m_reverse, m_loop, m_isLocal, m_useRealTime, m_disposed;

	// ---- the static calls ----

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Engine.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) table.Add(args[i], args[i + 1]);
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move", "to"); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move", "by"); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "scale", "to"); }

	public static void FadeTo(GameObject target, float alpha, float time) { ColorTo(target, CleanArgs(Hash("alpha", alpha, "time", time))); }

	/// <summary>FadeTo is a ColorTo of the alpha alone; unless "includechildren" is false it also fades every
	/// child, whose tweens call no callbacks.</summary>
	static void ColorTo(GameObject target, Hashtable args)
	{
		if (!args.Contains("includechildren") || (bool)args["includechildren"])
		{
			foreach (Transform child in target.transform)
			{
				Hashtable copy = (Hashtable)args.Clone();
				copy["ischild"] = true;
				ColorTo(child.gameObject, copy);
			}
		}
		if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
		Launch(target, args, "color", "to");
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
		{
			Engine.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
			return;
		}
		object from = args["from"], to = args["to"];
		string kind = from is float ? "float" : from is Vector2 ? "vector2" : from is Vector3 ? "vector3" : from is Color ? "color" : null;
		if (kind == null || to == null || from.GetType() != to.GetType())
		{
			Engine.LogError("iTween Error: ValueTo() only works with interpolating Vector3s, Vector2s, floats and Colors!");
			return;
		}
		if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
		Launch(target, args, "value", kind);
	}

	/// <summary>Stops and removes every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
	}

	/// <summary>Stops the tweens whose type and method, joined, begin with the given name, ignoring case, as
	/// iTween compares them: "move", "MoveTo", "scale", "color", "value". A ValueTo's method is its value's
	/// kind ("valuefloat"), so "ValueTo" stops none of them, as in iTween.</summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			string kind = tween.type + tween.method;
			if (kind.Length >= type.Length && string.Compare(kind, 0, type, 0, type.Length, StringComparison.OrdinalIgnoreCase) == 0) tween.Dispose();
		}
	}

	/// <summary>A copy of the Hash with lower-case keys and whole numbers and doubles made floats.</summary>
	static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args)
		{
			object value = e.Value;
			if (value is int i) value = (float)i;
			else if (value is double d) value = (float)d;
			clean[e.Key.ToString().ToLower()] = value;
		}
		return clean;
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween.m_args = args;
		tween.RetrieveArgs();
	}

	// ---- one tween ----

	void RetrieveArgs()
	{
		_name = m_args["name"] as string;
		if (m_args.Contains("time")) time = (float)m_args["time"];
		if (m_args.Contains("delay")) delay = (float)m_args["delay"];
		m_isLocal = m_args["islocal"] is bool local && local;
		m_useRealTime = m_args["ignoretimescale"] is bool real && real;
		object loop = m_args["looptype"];
		if (loop is LoopType lt) loopType = lt;
		else if (loop is string ls && !Enum.TryParse(ls, true, out loopType))
		{
			Engine.Log("iTween: Unsupported loopType supplied! Default will be used.");
			loopType = LoopType.none;
		}
		object ease = m_args["easetype"];
		if (ease is EaseType et) easeType = et;
		else if (ease is string es && !Enum.TryParse(es, true, out easeType))
		{
			Engine.Log("iTween: Unsupported easeType supplied! Default will be used.");
			easeType = EaseType.easeOutExpo;
		}
	}

	IEnumerator Start()
	{
		// A tween without a Hash (a copy that did not receive one) does nothing.
		if (m_args == null) { Dispose(); yield break; }
		if (delay > 0f)
		{
			if (m_useRealTime)
			{
				float end = Time.realtimeSinceStartup + delay;
				while (Time.realtimeSinceStartup < end) yield return null;
			}
			else yield return new WaitForSeconds(delay);
		}
		TweenStart();
	}

	void TweenStart()
	{
		if (m_disposed) return;
		CallBack("onstart");
		if (!m_loop)
		{
			ConflictCheck();
			if (m_disposed) return;
			GenerateTargets();
		}
		isRunning = true;
	}

	IEnumerator TweenRestart()
	{
		if (delay > 0f) yield return new WaitForSeconds(delay);
		m_loop = true;
		TweenStart();
	}

	/// <summary>A newer tween of the same kind and method replaces a running one; an identical one gives way to it.
	/// Value tweens never conflict.</summary>
	void ConflictCheck()
	{
		foreach (iTween item in GetComponents<iTween>())
		{
			if (item.type == "value") return;
			if (item == this || item.m_disposed || !item.isRunning || item.type != type) continue;
			if (item.method != method) return;
			bool same = item.m_args.Count == m_args.Count;
			foreach (DictionaryEntry e in m_args)
				if (same && (!item.m_args.Contains(e.Key) || !Equals(item.m_args[e.Key], e.Value))) same = false;
			if (same) Dispose(); else item.Dispose();
			return;
		}
	}

	void GenerateTargets()
	{
		switch (type)
		{
			case "move":
				if (method == "by")
				{
					m_moved = Vector3.zero;
					m_from = new float[3];
					m_to = Channels(m_args["amount"] is Vector3 amount ? amount : Axes(Vector3.zero));
				}
				else
				{
					Vector3 position = m_isLocal ? transform.localPosition : transform.position;
					m_from = Channels(position);
					m_to = Channels(m_args["position"] is Vector3 p ? p : Axes(position));
				}
				break;
			case "scale":
				m_from = Channels(transform.localScale);
				m_to = Channels(m_args["scale"] is Vector3 s ? s : Axes(transform.localScale));
				break;
			case "color":
				Color color = GetColor();
				m_from = Channels(color);
				if (m_args["color"] is Color c) color = c;
				if (m_args["r"] is float r) color.r = r;
				if (m_args["g"] is float g) color.g = g;
				if (m_args["b"] is float b) color.b = b;
				if (m_args["a"] is float a) color.a = a;
				if (m_args["alpha"] is float alpha) color.a = alpha;
				if (m_args["amount"] is float amountAlpha) color.a = amountAlpha;
				m_to = Channels(color);
				break;
			case "value":
				m_from = Channels(m_args["from"]);
				m_to = Channels(m_args["to"]);
				break;
		}
	}

	Vector3 Axes(Vector3 v)
	{
		if (m_args["x"] is float x) v.x = x;
		if (m_args["y"] is float y) v.y = y;
		if (m_args["z"] is float z) v.z = z;
		return v;
	}

	static float[] Channels(object value)
	{
		switch (value)
		{
			case float f: return new[] { f };
			case Vector2 v2: return new[] { v2.x, v2.y };
			case Vector3 v3: return new[] { v3.x, v3.y, v3.z };
			case Color c: return new[] { c.r, c.g, c.b, c.a };
		}
		return new float[0];
	}

	Color GetColor()
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null) return sprite.color;
		Graphic graphic = GetComponent<Graphic>();
		return graphic != null ? graphic.color : Color.white;
	}

	void SetColor(Color color)
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null) { sprite.color = color; return; }
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null) graphic.color = color;
	}

	void Update()
	{
		if (!isRunning || m_disposed) return;
		if (!m_reverse ? m_percentage < 1f : m_percentage > 0f) TweenUpdate();
		else TweenComplete();
	}

	void TweenUpdate()
	{
		ApplyTween();
		CallBack("onupdate");
		m_runningTime += m_useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		float done = time > 0f ? m_runningTime / time : 1f;
		m_percentage = m_reverse ? 1f - done : done;
	}

	void TweenComplete()
	{
		isRunning = false;
		m_percentage = m_percentage > 0.5f ? 1f : 0f;
		ApplyTween();
		if (type == "value") CallBack("onupdate");
		if (loopType == LoopType.none) Dispose();
		else TweenLoop();
		CallBack("oncomplete");
	}

	void TweenLoop()
	{
		if (loopType == LoopType.loop)
		{
			m_percentage = 0f;
			m_runningTime = 0f;
			ApplyTween();
		}
		else m_reverse = !m_reverse;
		m_runningTime = 0f;
		StartCoroutine(TweenRestart());
	}

	/// <summary>Sets the eased value for the current percentage; at either end the exact end value.</summary>
	void ApplyTween()
	{
		float[] v = new float[m_from.Length];
		for (int i = 0; i < v.Length; i++)
			v[i] = m_percentage == 1f ? m_to[i] : m_percentage == 0f ? m_from[i] : Ease(easeType, m_from[i], m_to[i], m_percentage);
		switch (type)
		{
			case "move":
				Vector3 p = new Vector3(v[0], v[1], v[2]);
				if (method == "by") { transform.Translate(p - m_moved); m_moved = p; }
				else if (m_isLocal) transform.localPosition = p;
				else transform.position = p;
				break;
			case "scale": transform.localScale = new Vector3(v[0], v[1], v[2]); break;
			case "color": SetColor(new Color(v[0], v[1], v[2], v[3])); break;
			case "value":
				object value = method == "float" ? v[0] : method == "vector2" ? new Vector2(v[0], v[1])
					: method == "vector3" ? (object)new Vector3(v[0], v[1], v[2]) : new Color(v[0], v[1], v[2], v[3]);
				m_args["onupdateparams"] = value;
				break;
		}
	}

	/// <summary>Sends the named callback to its target with its params; a child of a FadeTo calls none.</summary>
	void CallBack(string kind)
	{
		if (!m_args.Contains(kind) || m_args.Contains("ischild")) return;
		GameObject target = m_args.Contains(kind + "target") ? m_args[kind + "target"] as GameObject : gameObject;
		if (!(m_args[kind] is string methodName))
		{
			Engine.LogError("iTween Error: Callback method references must be passed as a String!");
			Dispose();
			return;
		}
		if (target != null) target.SendMessage(methodName, m_args[kind + "params"], SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		m_disposed = true;
		isRunning = false;
		Destroy(this);
	}

	// ---- ease curves (start, end, 0..1) ----

	static float Ease(EaseType ease, float start, float end, float t)
	{
		const float back = 1.70158f, backInOut = back * 1.525f;
		float d = end - start;
		switch (ease)
		{
			case EaseType.easeInQuad: return start + d * t * t;
			case EaseType.easeOutQuad: return start - d * t * (t - 2f);
			case EaseType.easeInOutQuad:
				t *= 2f;
				if (t < 1f) return start + d / 2f * t * t;
				t--;
				return start - d / 2f * (t * (t - 2f) - 1f);
			case EaseType.easeInCubic: return start + d * t * t * t;
			case EaseType.easeOutCubic: t--; return start + d * (t * t * t + 1f);
			case EaseType.easeInOutCubic:
				t *= 2f;
				if (t < 1f) return start + d / 2f * t * t * t;
				t -= 2f;
				return start + d / 2f * (t * t * t + 2f);
			case EaseType.easeInSine: return start + d - d * MathF.Cos(t * MathF.PI / 2f);
			case EaseType.easeOutSine: return start + d * MathF.Sin(t * MathF.PI / 2f);
			case EaseType.easeInOutSine: return start - d / 2f * (MathF.Cos(MathF.PI * t) - 1f);
			case EaseType.easeInExpo: return start + d * MathF.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return start + d * (1f - MathF.Pow(2f, -10f * t));
			case EaseType.easeInOutExpo:
				t *= 2f;
				if (t < 1f) return start + d / 2f * MathF.Pow(2f, 10f * (t - 1f));
				t--;
				return start + d / 2f * (2f - MathF.Pow(2f, -10f * t));
			case EaseType.spring:
				t = Math.Clamp(t, 0f, 1f);
				t = (MathF.Sin(t * MathF.PI * (0.2f + 2.5f * t * t * t)) * MathF.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
				return start + d * t;
			case EaseType.easeInBounce: return end - Bounce(d, 1f - t);
			case EaseType.easeOutBounce: return start + Bounce(d, t);
			case EaseType.easeInBack: return start + d * t * t * ((back + 1f) * t - back);
			case EaseType.easeOutBack: t--; return start + d * (t * t * ((back + 1f) * t + back) + 1f);
			case EaseType.easeInOutBack:
				t *= 2f;
				if (t < 1f) return start + d / 2f * (t * t * ((backInOut + 1f) * t - backInOut));
				t -= 2f;
				return start + d / 2f * (t * t * ((backInOut + 1f) * t + backInOut) + 2f);
			default: return start + d * t;
		}
	}

	/// <summary>The ease-out bounce offset from 0 towards d.</summary>
	static float Bounce(float d, float t)
	{
		if (t < 1f / 2.75f) return d * 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return d * (7.5625f * t * t + 0.75f); }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return d * (7.5625f * t * t + 0.9375f); }
		t -= 2.625f / 2.75f;
		return d * (7.5625f * t * t + 0.984375f);
	}
}
