// Stands in for the iTween tweening library: a plain replacement with only the calls the game makes.
// Each call adds an iTween component to the target that animates it frame by frame after its delay.
// Argument keys and ease type names are case-insensitive; unknown keys are ignored.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	// The ease types the game names; without one a tween slows down to its end (see Ease).
	public enum EaseType { linear, easeInQuad, easeOutQuad }

	// "move", "scale", "rotate" or "shake"; method "to", "by", "add" or "position" (Stop matches type + method).
	public string type;
	public string method;

	Hashtable args;
	float delay;
	float duration;
	float elapsed;
	bool begun;
	bool done;
	bool paused;
	bool isLocal;
	bool ignoreTimeScale;
	Space space;
	EaseType? easeType;
	Vector3 from;
	Vector3 to;
	Vector3 applied;
	Vector3[] path;
	Vector3 shakeOrigin;
	Vector3 shakeLast;
	Vector3 shakeDrift;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }

	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.Dispose();
		}
	}

	// type is matched by prefix against type + method: "move" stops every move, "MoveTo" only MoveTo.
	public static void Stop(GameObject target, string type) {
		type = type.ToLowerInvariant();
		foreach (iTween tween in target.GetComponents<iTween>()) {
			if ((tween.type + tween.method).StartsWith(type, StringComparison.Ordinal)) {
				tween.Dispose();
			}
		}
	}

	public static void Pause(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.paused = true;
		}
	}

	public static void Resume(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.paused = false;
		}
	}

	static void Launch(GameObject target, Hashtable args, string type, string method) {
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween.args = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry entry in args) {
			tween.args[entry.Key] = entry.Value;
		}
		tween.delay = tween.GetFloat("delay", 0f);
		tween.duration = tween.GetFloat("time", 1f);
		tween.isLocal = tween.GetBool("islocal", false);
		tween.ignoreTimeScale = tween.GetBool("ignoretimescale", false);
		tween.space = tween.args["space"] is Space ? (Space)tween.args["space"] : Space.Self;
		tween.easeType = type == "shake" ? EaseType.linear : tween.GetEaseType();
	}

	void Update() {
		if (done || paused) {
			return;
		}
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!begun) {
			delay -= dt;
			if (delay > 0f) {
				return;
			}
			Begin();
			if (done) {
				return;
			}
		}
		elapsed += dt;
		if (elapsed < duration) {
			float t = elapsed / duration;
			Apply(Ease(easeType, t), false);
			SendCallback("onupdate");
			return;
		}
		Apply(1f, true);
		Dispose();
		SendCallback("oncomplete");
	}

	// Reads the start and end values once the delay is over, stopping a running tween of the same type.
	void Begin() {
		begun = true;
		foreach (iTween other in GetComponents<iTween>()) {
			if (other == this || !other.begun || other.done || other.type != type) {
				continue;
			}
			if (other.method == method && SameArgs(other.args)) {
				Dispose();
				return;
			}
			other.Dispose();
		}

		if (type == "move" && method == "to") {
			from = isLocal ? transform.localPosition : transform.position;
			if (args["path"] is Vector3[] && ((Vector3[])args["path"]).Length > 1) {
				BuildPath((Vector3[])args["path"]);
			} else {
				to = GetAxes(GetVector("position", from));
			}
		} else if (type == "scale") {
			from = transform.localScale;
			to = GetAxes(GetVector("scale", from));
		} else if (type == "rotate" && method == "to") {
			from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
			to = GetAxes(GetVector("rotation", from));
			to = new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
		} else {
			// Relative tweens (MoveBy, MoveAdd, RotateBy, ShakePosition) run from zero to the amount.
			from = Vector3.zero;
			to = GetAxes(GetVector("amount", Vector3.zero));
			if (type == "rotate") {
				to *= 360f;
			}
			shakeOrigin = shakeLast = isLocal ? transform.localPosition : transform.position;
		}

		if (args.Contains("speed")) {
			float speed = GetFloat("speed", 0f);
			float distance = path != null ? PathLength() : Vector3.Distance(from, to);
			// As iTween, the time is distance / speed: a speed of 0 never arrives.
			duration = speed > 0f ? distance / speed : float.PositiveInfinity;
		}
		SendCallback("onstart");
	}

	// Puts the object at fraction e of the way, or exactly at the end (a path ends at its last point).
	void Apply(float e, bool end) {
		if (type == "move" && method == "to") {
			Vector3 position;
			if (end) {
				position = path != null ? path[path.Length - 2] : to;
			} else {
				position = path != null ? PathPoint(e) : from + (to - from) * e;
			}
			if (isLocal) {
				transform.localPosition = position;
			} else {
				transform.position = position;
			}
		} else if (type == "scale") {
			transform.localScale = end ? to : from + (to - from) * e;
		} else if (type == "rotate" && method == "to") {
			Vector3 angles = end ? to : from + (to - from) * e;
			if (isLocal) {
				transform.localEulerAngles = angles;
			} else {
				transform.eulerAngles = angles;
			}
		} else if (type == "shake") {
			// Random offsets within the amount, shrinking to nothing at the end.
			Vector3 offset = Vector3.zero;
			if (!end) {
				float left = 1f - e;
				offset = new Vector3(UnityEngine.Random.Range(-to.x, to.x) * left, UnityEngine.Random.Range(-to.y, to.y) * left, UnityEngine.Random.Range(-to.z, to.z) * left);
			}
			Shake(offset);
		} else {
			Vector3 value = end ? to : to * e;
			Vector3 delta = value - applied;
			applied = value;
			if (type == "rotate") {
				transform.Rotate(delta, space);
			} else {
				transform.Translate(delta, space);
			}
		}
	}

	// Sets origin + offset, keeping any move made by others meanwhile; offset zero puts the object back.
	void Shake(Vector3 offset) {
		Vector3 current = isLocal ? transform.localPosition : transform.position;
		if (current != shakeLast) {
			shakeDrift += current - shakeLast;
		}
		shakeLast = shakeOrigin + shakeDrift + offset;
		if (isLocal) {
			transform.localPosition = shakeLast;
		} else {
			transform.position = shakeLast;
		}
	}

	void Dispose() {
		if (done) {
			return;
		}
		done = true;
		if (type == "shake" && begun) {
			Shake(Vector3.zero);
		}
		Destroy(this);
	}

	void SendCallback(string name) {
		object callback = args[name];
		if (callback == null) {
			return;
		}
		GameObject receiver = args[name + "target"] as GameObject;
		if ((object)receiver == null) {
			receiver = gameObject;
		}
		if (receiver == null) {
			return;
		}
		receiver.SendMessage(callback.ToString(), args[name + "params"], SendMessageOptions.DontRequireReceiver);
	}

	bool SameArgs(Hashtable other) {
		if (other.Count != args.Count) {
			return false;
		}
		foreach (DictionaryEntry entry in args) {
			if (!other.Contains(entry.Key) || !Equals(other[entry.Key], entry.Value)) {
				return false;
			}
		}
		return true;
	}

	// The path is followed as a Catmull-Rom curve through its points. With movetopath (the default)
	// and the object away from the first point, the curve starts from where the object is.
	void BuildPath(Vector3[] points) {
		bool plotStart = GetBool("movetopath", true) && from != points[0];
		int offset = plotStart ? 2 : 1;
		path = new Vector3[points.Length + offset + 1];
		if (plotStart) {
			path[1] = from;
		}
		Array.Copy(points, 0, path, offset, points.Length);
		path[0] = path[1] + (path[1] - path[2]);
		int last = path.Length - 1;
		path[last] = path[last - 1] + (path[last - 1] - path[last - 2]);
	}

	Vector3 PathPoint(float t) {
		int sections = path.Length - 3;
		int i = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		if (i < 0) {
			i = 0;
		}
		float u = t * sections - i;
		Vector3 a = path[i], b = path[i + 1], c = path[i + 2], d = path[i + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	float PathLength() {
		float length = 0f;
		Vector3 previous = PathPoint(0f);
		int steps = (path.Length - 3) * 20;
		for (int i = 1; i <= steps; i++) {
			Vector3 point = PathPoint((float)i / steps);
			length += Vector3.Distance(previous, point);
			previous = point;
		}
		return length;
	}

	// A Vector3 (or a Transform's matching value) under key; x, y, z override single axes.
	Vector3 GetVector(string key, Vector3 fallback) {
		object value = args[key];
		if (value is Vector3) {
			return (Vector3)value;
		}
		Transform t = value as Transform;
		if (t != null) {
			if (key == "scale") {
				return t.localScale;
			}
			if (key == "rotation") {
				return isLocal ? t.localEulerAngles : t.eulerAngles;
			}
			return isLocal ? t.localPosition : t.position;
		}
		return fallback;
	}

	Vector3 GetAxes(Vector3 value) {
		return new Vector3(GetFloat("x", value.x), GetFloat("y", value.y), GetFloat("z", value.z));
	}

	float GetFloat(string key, float fallback) {
		object value = args[key];
		return value == null ? fallback : Convert.ToSingle(value);
	}

	bool GetBool(string key, bool fallback) {
		object value = args[key];
		return value == null ? fallback : Convert.ToBoolean(value);
	}

	// The "easetype" argument: an EaseType or its name; null (the default curve) when missing or another name.
	EaseType? GetEaseType() {
		object value = args["easetype"];
		if (value is EaseType) {
			return (EaseType)value;
		}
		EaseType named;
		if (value != null && Enum.TryParse<EaseType>(value.ToString(), true, out named)) {
			return named;
		}
		return null;
	}

	// The fraction of the way at fraction t of the time: linear, a quadratic ease in or out, or by default an ease out
	// that covers most of the way early and slows down to the end (1 - 2^(-10t), and 1 at the end).
	static float Ease(EaseType? ease, float t) {
		switch (ease) {
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			default: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}

	// The shortest turn from one angle to another, in -180..180 degrees.
	static float DeltaAngle(float current, float target) {
		float delta = (target - current) % 360f;
		if (delta > 180f) delta -= 360f;
		if (delta < -180f) delta += 360f;
		return delta;
	}
}
