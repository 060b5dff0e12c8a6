// Stands in for NGUI 3.0's tweens as the game uses them: UITweener (duration, delay, ignoreTimeScale and the finish
// call eventReceiver/callWhenFinished) and TweenAlpha, TweenColor, TweenPosition, TweenRotation, TweenScale with Begin.
// They run once, in a straight line, frame by frame in Update, on Time.deltaTime or, with ignoreTimeScale, unscaled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;

	/// <summary>
	/// The finish call: SendMessage(callWhenFinished, this tweener) to eventReceiver.
	/// </summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mStartTime = 0f;
	[System.NonSerialized] float mFactor = 0f;

	float Now { get { return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time; } }

	protected virtual void Start () { Update(); }

	/// <summary>
	/// Waits out the delay (counted from the first update after Begin or enabling), then moves the factor from 0 to 1
	/// in a straight line over the duration; at 1 it sends callWhenFinished and turns itself off.
	/// </summary>
	protected virtual void Update ()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = Now;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}

		if (time < mStartTime) return;

		mFactor += Mathf.Abs(1f / duration) * delta;

		if (duration == 0f || mFactor > 1f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor, true);

			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}

			// Off unless the call has just begun it again.
			if (duration == 0f || mFactor == 1f) enabled = false;
		}
		else OnUpdate(mFactor, false);
	}

	/// <summary>
	/// Turning the tween off makes the delay count again when it is turned back on.
	/// </summary>
	protected virtual void OnDisable () { mStarted = false; }

	abstract protected void OnUpdate (float factor, bool isFinished);

	/// <summary>
	/// The start of a tween: the component of type T on the object (added when missing) is rewound, set to
	/// `duration`, its finish call cleared, and turned on. The delay is left as it was.
	/// </summary>
	static public T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();

		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;

		return EndIfInstant(comp);
	}

	/// <summary>
	/// A tween of no duration is put at its end at once and turned off (each Begin, once its from and to are set).
	/// </summary>
	static protected T EndIfInstant<T> (T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.OnUpdate(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>
/// Tweens the alpha of the UIWidget or UIPanel on the object (or else the first one below it).
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] UIRect mRect;

	public UIRect cachedRect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	public float value
	{
		get { return cachedRect != null ? cachedRect.alpha : 0f; }
		set { if (cachedRect != null) cachedRect.alpha = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	static public TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;

		return EndIfInstant(comp);
	}
}

/// <summary>
/// Tweens the colour of the UIWidget on the object.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	[System.NonSerialized] UIWidget mWidget;

	UIWidget cachedWidget
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget;
		}
	}

	public Color value
	{
		get { return cachedWidget != null ? cachedWidget.color : Color.black; }
		set { if (cachedWidget != null) cachedWidget.color = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = new Color(
			Mathf.Lerp(from.r, to.r, factor),
			Mathf.Lerp(from.g, to.g, factor),
			Mathf.Lerp(from.b, to.b, factor),
			Mathf.Lerp(from.a, to.a, factor));
	}

	static public TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;

		return EndIfInstant(comp);
	}
}

/// <summary>
/// Tweens transform.localPosition.
/// </summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;

		return EndIfInstant(comp);
	}
}

/// <summary>
/// Tweens transform.localRotation between two sets of Euler angles, angle by angle (so 0 to 360 is a full turn).
/// </summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor)));
	}

	static public TweenRotation Begin (GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;

		return EndIfInstant(comp);
	}
}

/// <summary>
/// Tweens transform.localScale.
/// </summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	static public TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;

		return EndIfInstant(comp);
	}
}
