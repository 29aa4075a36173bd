// Stand-in for iTween: MoveTo/MoveBy/ScaleTo/RotateTo/ValueTo run as a component on the frame loop and call back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInOutQuad,
		easeInQuart,
		easeInOutQuart,
		easeInQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutExpo,
		linear,
		easeInBack,
		easeOutBack
	}

	public enum LoopType
	{
		none,
		pingPong
	}

	enum Kind
	{
		Move,
		MoveBy,
		Scale,
		Rotate,
		Value
	}

	Kind kind;
	Hashtable args;
	float time = 1f;
	float delay;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;
	bool isLocal;
	float elapsed;
	bool running;
	bool begun;
	bool reverse;
	Vector3 from;
	Vector3 to;
	bool intValues;

	// Pairs of key and value; keys are matched without regard to case.
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) {
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	// Stops every tween on the object.
	public static void Stop(GameObject target)
	{
		if (target == null) {
			return;
		}
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.Halt();
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null || args == null) {
			return;
		}
		var lower = new Hashtable();
		foreach (DictionaryEntry e in args) {
			lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		if (kind != Kind.Value) {
			foreach (iTween other in target.GetComponents<iTween>()) {
				if (other.kind == kind) {
					other.Halt();
				}
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = lower;
		tween.delay = ToFloat(lower["delay"], 0f);
		tween.time = ToFloat(lower["time"], 1f);
		tween.isLocal = lower["islocal"] is bool && (bool)lower["islocal"];
		tween.easeType = Parse(lower["easetype"], EaseType.easeOutExpo);
		tween.loopType = Parse(lower["looptype"], LoopType.none);
		tween.running = true;
	}

	void Halt()
	{
		running = false;
		Destroy(this);
	}

	void Update()
	{
		if (!running) {
			return;
		}
		if (delay > 0f) {
			delay -= Time.deltaTime;
			if (delay > 0f) {
				return;
			}
		}
		if (!begun) {
			begun = true;
			Begin();
		}
		elapsed += Time.deltaTime;
		bool done = time <= 0f || elapsed >= time;
		float p = done ? 1f : elapsed / time;
		if (reverse) {
			p = 1f - p;
		}
		Apply(Ease(easeType, p));
		CallUpdate(Ease(easeType, p));
		if (!done) {
			return;
		}
		if (loopType == LoopType.pingPong) {
			elapsed = 0f;
			reverse = !reverse;
			return;
		}
		running = false;
		Call(args["oncomplete"], args["oncompletetarget"], args["oncompleteparams"], false);
		Destroy(this);
	}

	// Takes the start and end values when the tween starts (after its delay).
	void Begin()
	{
		Transform t = transform;
		switch (kind) {
		case Kind.Move: {
			Vector3 start = isLocal ? t.localPosition : t.position;
			from = start;
			to = Axes(args["position"] is Vector3 ? (Vector3)args["position"] : start);
			break;
		}
		case Kind.MoveBy: {
			Vector3 amount = new Vector3(ToFloat(args["x"], 0f), ToFloat(args["y"], 0f), ToFloat(args["z"], 0f));
			from = t.position;
			to = t.position + t.rotation * amount;
			break;
		}
		case Kind.Scale: {
			from = t.localScale;
			to = Axes(args["scale"] is Vector3 ? (Vector3)args["scale"] : t.localScale);
			break;
		}
		case Kind.Rotate: {
			Vector3 start = isLocal ? t.localEulerAngles : t.rotation.eulerAngles;
			Vector3 end = Axes(start);
			from = start;
			to = new Vector3(ShortAngle(start.x, end.x), ShortAngle(start.y, end.y), ShortAngle(start.z, end.z));
			break;
		}
		case Kind.Value:
			from = new Vector3(ToFloat(args["from"], 0f), 0f, 0f);
			to = new Vector3(ToFloat(args["to"], 0f), 0f, 0f);
			intValues = args["from"] is int && args["to"] is int;
			break;
		}
		if (args.ContainsKey("speed")) {
			float speed = ToFloat(args["speed"], 0f);
			float distance = Vector3.Distance(from, to);
			time = speed > 0f ? distance / speed : 0f;
		}
	}

	Vector3 Axes(Vector3 v)
	{
		return new Vector3(ToFloat(args["x"], v.x), ToFloat(args["y"], v.y), ToFloat(args["z"], v.z));
	}

	static float ShortAngle(float start, float end)
	{
		float d = (end - start) % 360f;
		if (d > 180f) {
			d -= 360f;
		} else if (d < -180f) {
			d += 360f;
		}
		return start + d;
	}

	void Apply(float e)
	{
		Vector3 v = from + (to - from) * e;
		Transform t = transform;
		switch (kind) {
		case Kind.Move:
			if (isLocal) {
				t.localPosition = v;
			} else {
				t.position = v;
			}
			break;
		case Kind.MoveBy:
			t.position = v;
			break;
		case Kind.Scale:
			t.localScale = v;
			break;
		case Kind.Rotate:
			if (isLocal) {
				t.localEulerAngles = v;
			} else {
				t.rotation = Quaternion.Euler(v);
			}
			break;
		}
	}

	void CallUpdate(float e)
	{
		if (args["onupdate"] == null) {
			return;
		}
		if (kind != Kind.Value) {
			Call(args["onupdate"], args["onupdatetarget"], null, false);
			return;
		}
		float v = from.x + (to.x - from.x) * e;
		object value = intValues ? (object)Mathf.RoundToInt(v) : v;
		Call(args["onupdate"], args["onupdatetarget"], value, true);
	}

	// SendMessage of the named method to the target (this object unless given), with the parameter when there is one.
	void Call(object method, object target, object param, bool hasParam)
	{
		string name = method as string;
		if (string.IsNullOrEmpty(name)) {
			return;
		}
		GameObject go = target as GameObject;
		if (go == null) {
			go = gameObject;
		}
		if (hasParam || param != null) {
			go.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
		} else {
			go.SendMessage(name, SendMessageOptions.DontRequireReceiver);
		}
	}

	static float ToFloat(object o, float fallback)
	{
		if (o == null) {
			return fallback;
		}
		try {
			return Convert.ToSingle(o);
		} catch (InvalidCastException) {
			return fallback;
		}
	}

	static T Parse<T>(object o, T fallback) where T : struct
	{
		if (o is T) {
			return (T)o;
		}
		T parsed;
		if (o is string && Enum.TryParse((string)o, true, out parsed)) {
			return parsed;
		}
		return fallback;
	}

	static float Ease(EaseType type, float t)
	{
		const float back = 1.70158f;
		switch (type) {
		case EaseType.easeInOutQuad: return InOut(t, 2);
		case EaseType.easeInQuart: return (float)Math.Pow(t, 4);
		case EaseType.easeInOutQuart: return InOut(t, 4);
		case EaseType.easeInQuint: return (float)Math.Pow(t, 5);
		case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
		case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
		case EaseType.easeInOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
		case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
		case EaseType.easeOutBack: {
			float u = t - 1f;
			return u * u * ((back + 1f) * u + back) + 1f;
		}
		default:
			return t;
		}
	}

	static float InOut(float t, int power)
	{
		return t < 0.5f ? (float)Math.Pow(2f * t, power) / 2f : 1f - (float)Math.Pow(2f - 2f * t, power) / 2f;
	}
}
