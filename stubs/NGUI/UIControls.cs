// Stands in for NGUI's input controls: UIButton (onClick events), UIToggle and the old UICheckbox (value, groups,
// onChange, flipping on click), UIProgressBar and UISlider (value, onChange, current) and UIInput (value, onSubmit,
// current, and Submit(text) through which the host types).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	static public UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// Enabled, and its collider (if it has one) enabled.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	protected virtual void OnClick ()
	{
		if (current == null && isEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	static public BetterList<UIToggle> list = new BetterList<UIToggle>();
	static public UIToggle current;

	/// <summary>
	/// Toggles of the same non-zero group are radio buttons: turning one on turns the others off.
	/// </summary>
	public int group = 0;

	/// <summary>
	/// The check mark: its alpha follows the state.
	/// </summary>
	public UIWidget activeSprite;

	public bool startsActive = false;
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] bool mIsActive = true;
	[System.NonSerialized] bool mStarted = false;

	/// <summary>
	/// The state. Before Start it only sets startsActive, which Start applies (running onChange, as NGUI does).
	/// </summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	protected virtual void OnEnable () { list.Add(this); }

	protected virtual void OnDisable () { list.Remove(this); }

	protected virtual void Start ()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	protected virtual void OnClick ()
	{
		if (enabled) value = !value;
	}

	protected void Set (bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		}
		else if (mIsActive != state)
		{
			if (group != 0 && state)
			{
				for (int i = 0, imax = list.size; i < imax; )
				{
					UIToggle cb = list[i];
					if (cb != this && cb.group == group) cb.Set(false);

					if (list.size != imax)
					{
						imax = list.size;
						i = 0;
					}
					else ++i;
				}
			}

			mIsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

			if (current == null)
			{
				UIToggle tog = current;
				current = this;
				EventDelegate.Execute(onChange);
				current = tog;
			}
		}
	}
}

/// <summary>
/// NGUI's old name for UIToggle.
/// </summary>
public class UICheckbox : UIToggle
{
}

public class UIProgressBar : MonoBehaviour
{
	static public UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>
	/// 0 for a smooth value, otherwise the number of steps the value snaps to.
	/// </summary>
	public int numberOfSteps = 0;

	[SerializeField] protected float mValue = 1f;

	/// <summary>
	/// The value in 0..1; a change runs onChange with current set to this bar.
	/// </summary>
	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);

			if (mValue != val)
			{
				float before = this.value;
				mValue = val;

				if (before != this.value) ForwardEvents();
			}
		}
	}

	/// <summary>
	/// NGUI runs onChange once when the bar starts.
	/// </summary>
	protected virtual void Start () { ForwardEvents(); }

	void ForwardEvents ()
	{
		if (current == null && EventDelegate.IsValid(onChange))
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

/// <summary>
/// A progress bar the player can drag (dragging is not simulated here).
/// </summary>
public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
	static public UIInput current;

	/// <summary>
	/// The label showing the text, if any.
	/// </summary>
	public UILabel label;

	public string defaultText = "";

	public int characterLimit = 0;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (characterLimit > 0 && mValue.Length > characterLimit) mValue = mValue.Substring(0, characterLimit);
			if (label != null) label.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
		}
	}

	/// <summary>
	/// The host's typing: the text is entered, then submitted (onSubmit runs with current set to this input).
	/// </summary>
	public void Submit (string text)
	{
		value = text;
		Submit();
	}

	public void Submit ()
	{
		if (!NGUITools.GetActive(this)) return;

		UIInput before = current;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = before;
	}
}
