/*
 * Shows a count-up or count-down timer on NGUI labels; at the end it shakes itself and sends
 * CallBack to Owner. Activate runs setup, which turns Duration and TimeUnit into a total in
 * seconds, picks the starting time and decides which digit and unit labels are visible. Activate
 * then starts the cCount coroutine, which moves clockTime by frame time each frame and calls
 * updateClockUI to split the time into the fields the current TimeUnit shows. setup may rewrite
 * TimeUnit, ShowMinor and ShowUnitTextFor, so their inspector values hold only until activation.
 */
using System.Collections;
using UnityEngine;

public class DigitalClock : BaseAnimation
{
	public enum Units
	{
		day,
		hour,
		minute,
		second
	}

	public enum ClockWards
	{
		up,
		down
	}

	public enum UnitShowingOptions
	{
		nothing,
		day_only,
		all_except_day,
		all
	}

	public ClockWards ClockWard;
	public UnitShowingOptions ShowUnitTextFor;

	float durationInSeconds = 0;
	float clockTime = 0;

	/// <summary>
	/// Scratch values filled by updateClockUI; ticks are hundredths of a second.
	/// </summary>
	int ticks = 0;
	int seconds = 0;
	int minutes = 0;
	int hours = 0;
	int days = 0;

	[HideInInspector]
	public UILabel txt1, txt2, txt3, txtUnit1, txtUnit2, txtUnit3;

	[HideInInspector]
	public GameObject block0, block1;

	[HideInInspector]
	public GameObject Owner;

	public float Duration = 100;

	public Units TimeUnit = Units.second;
	public bool ShowMinor = true;

	/// <summary>
	/// Name of the method invoked on Owner through SendMessage when the count ends; empty means no
	/// call.
	/// </summary>
	[HideInInspector]
	public string CallBack = string.Empty;

	void Start()
	{
		if (PlayOnAwake)
			Activate();
	}

	public void Activate()
	{
		active = true;

		setup();
		StartCoroutine(cCount());
	}

	void setup()
	{
		// set durationInSeconds by Units
		switch (TimeUnit)
		{
			case Units.second:
				{
					durationInSeconds = Duration;
					// Seconds mode shows seconds and hundredths in two fields, so the third field
					// is forced off.
					ShowMinor = false;
					txtUnit1.text = LanguageManager.Instance.GetTextValue("unit.time.second");
					NGUITools.SetActive(txtUnit1.gameObject, true);
					break;
				}
			case Units.minute:
				{
					durationInSeconds = Duration * 60;
					txtUnit1.text = LanguageManager.Instance.GetTextValue("unit.time.minute");
					txtUnit2.text = LanguageManager.Instance.GetTextValue("unit.time.second");
					NGUITools.SetActive(txtUnit1.gameObject, true);
					NGUITools.SetActive(txtUnit2.gameObject, true);
					break;
				}
			case Units.hour:
				{
					durationInSeconds = Duration * 60 * 60;
					txtUnit1.text = LanguageManager.Instance.GetTextValue("unit.time.hour");
					txtUnit2.text = LanguageManager.Instance.GetTextValue("unit.time.minute");
					txtUnit3.text = LanguageManager.Instance.GetTextValue("unit.time.second");
					NGUITools.SetActive(txtUnit1.gameObject, true);
					NGUITools.SetActive(txtUnit2.gameObject, true);
					NGUITools.SetActive(txtUnit3.gameObject, true);
					break;
				}
			case Units.day:
				{
					// One day is 86400 s, so Duration 2 gives 172800.
					durationInSeconds = Duration * 60 * 60 * 24;
					txtUnit1.text = LanguageManager.Instance.GetTextValue("unit.time.day");
					break;
				}
		}

		// set initial clockTime by ClockWard
		if (ClockWard == ClockWards.up)
			clockTime = 0;
		else
			clockTime = durationInSeconds;

		if (ShowMinor == false)
		{
			NGUITools.SetActive(txt3.gameObject, false);
			NGUITools.SetActive(block1.gameObject, false);
			NGUITools.SetActive(txtUnit3.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(txt3.gameObject, true);
			NGUITools.SetActive(block1.gameObject, true);
		}

		NGUITools.SetActive(txt1.gameObject, true);
		NGUITools.SetActive(txt2.gameObject, true);
		NGUITools.SetActive(block0.gameObject, true);

		// if durationInSeconds exceeded one day
		// show only day unit
		if (durationInSeconds > 60 * 60 * 24)
		{
			// Only the day count and its unit stay visible; for Duration 2 in days, 172800 exceeds
			// 86400, so hours, minutes and blocks are hidden.
			TimeUnit = Units.day;
			txtUnit1.text = LanguageManager.Instance.GetTextValue("unit.time.day");

			NGUITools.SetActive(txt3.gameObject, false);
			NGUITools.SetActive(txt2.gameObject, false);
			NGUITools.SetActive(block1.gameObject, false);
			NGUITools.SetActive(block0.gameObject, false);

			NGUITools.SetActive(txtUnit1.gameObject, true);
			NGUITools.SetActive(txtUnit2.gameObject, false);
			NGUITools.SetActive(txtUnit3.gameObject, false);
		}
		else
		{
			// The unit drops to hours and the duration keeps the day total, so Duration 1
			// stays 86400 s.
			if (TimeUnit == Units.day)
			{
				TimeUnit = Units.hour;
				txtUnit1.text = LanguageManager.Instance.GetTextValue("unit.time.hour");
				txtUnit2.text = LanguageManager.Instance.GetTextValue("unit.time.minute");
				txtUnit3.text = LanguageManager.Instance.GetTextValue("unit.time.second");
			}

			// With no day display, a day-only unit setting falls back to showing no unit labels.
			if (ShowUnitTextFor == UnitShowingOptions.day_only)
				ShowUnitTextFor = UnitShowingOptions.nothing;
		}

		// check option to show unit text
		switch (ShowUnitTextFor)
		{
			case UnitShowingOptions.nothing:
				NGUITools.SetActive(txtUnit1.gameObject, false);
				NGUITools.SetActive(txtUnit2.gameObject, false);
				NGUITools.SetActive(txtUnit3.gameObject, false);
				break;

			case UnitShowingOptions.day_only:
				NGUITools.SetActive(txtUnit2.gameObject, false);
				NGUITools.SetActive(txtUnit3.gameObject, false);

				txtUnit1.pivot = UIWidget.Pivot.BottomLeft;
				// Places the day unit label 10 units right of the day digits, anchored at its
				// bottom-left.
				txtUnit1.transform.localPosition = new Vector3(txt1.transform.localPosition.x + 10, txt1.transform.localPosition.y, 1);
				break;

			case UnitShowingOptions.all_except_day:
				if (TimeUnit == Units.day)
					NGUITools.SetActive(txtUnit1.gameObject, false);
				break;

			case UnitShowingOptions.all:
				break;
		}

		updateClockUI();
	}

	private IEnumerator cCount()
	{
		// Waiting zero seconds defers the first tick until after the current frame.
		yield return new WaitForSeconds(0f);

		if (ClockWard == ClockWards.up)
		{
			while (clockTime < durationInSeconds)
			{
				updateClockUI();
				clockTime += Time.smoothDeltaTime;

				// Clearing active stops the clock. After half a second the whole object is
				// deactivated and the coroutine ends without reaching finish, so CallBack is not
				// sent.
				if (active == false)
				{
					yield return new WaitForSeconds(.5f);
					NGUITools.SetActive(gameObject, false);
					yield break;
				}

				yield return null;
			}

			// The last step can overshoot, so the time is clamped to the exact end before the
			// final redraw.
			clockTime = durationInSeconds;
			updateClockUI();
		}
		else
		{
			while (clockTime > 0)
			{
				updateClockUI();
				clockTime -= Time.smoothDeltaTime;

				if (active == false)
				{
					yield return new WaitForSeconds(.5f);
					NGUITools.SetActive(gameObject, false);
					yield break;
				}

				yield return null;
			}

			clockTime = 0;
			updateClockUI();
		}

		finish();
	}

	// when counter is done
	void finish()
	{
		// A one-second shake of up to 2 units on x and y marks the end.
		iTween.ShakePosition(gameObject, iTween.Hash("time", 1.0f, "x", 2f, "y", 2f, "islocal", true));

		if (Owner != null && CallBack != string.Empty)
		{
			Owner.SendMessage(CallBack);
		}
	}

	void updateClockUI()
	{
		// ticks truncates to hundredths. Each larger unit starts as a total, and each case below
		// subtracts the next larger unit to get remainders.
		ticks = (int)(clockTime * 100);
		seconds = ticks / 100;
		minutes = seconds / 60;
		hours = minutes / 60;
		days = hours / 24;

		switch (TimeUnit)
		{
			case Units.second:
				ticks -= (seconds * 100);

				// Values under 10 get one leading zero; the top field has no upper limit, so 100
				// seconds shows as 100.
				if (seconds < 10)
					txt1.text = "0" + seconds.ToString();
				else
					txt1.text = seconds.ToString();

				if (ticks < 10)
					txt2.text = "0" + ticks.ToString();
				else
					txt2.text = ticks.ToString();

				break;

			case Units.minute:
				// Example: clockTime 75.437 gives ticks 7543, seconds 75 and minutes 1, then
				// remainders 43 and 15, shown as 01 15 43.
				ticks -= seconds * 100;
				seconds -= minutes * 60;

				if (minutes < 10)
					txt1.text = "0" + minutes.ToString();
				else
					txt1.text = minutes.ToString();

				if (seconds < 10)
					txt2.text = "0" + seconds.ToString();
				else
					txt2.text = seconds.ToString();

				if (ticks < 10)
					txt3.text = "0" + ticks.ToString();
				else
					txt3.text = ticks.ToString();

				break;

			case Units.hour:
				// Example: clockTime 3725 gives hours 1, minutes 62 reduced to 2 and seconds 3725
				// reduced to 5, shown as 01 02 05.
				seconds -= minutes * 60;
				minutes -= hours * 60;

				if (hours < 10)
					txt1.text = "0" + hours.ToString();
				else
					txt1.text = hours.ToString();

				if (minutes < 10)
					txt2.text = "0" + minutes.ToString();
				else
					txt2.text = minutes.ToString();

				if (seconds < 10)
					txt3.text = "0" + seconds.ToString();
				else
					txt3.text = seconds.ToString();

				break;

			case Units.day:
				hours -= days * 24;

				if (days < 10)
					txt1.text = "0" + days.ToString();
				else
					txt1.text = days.ToString();

				if (hours < 10)
					txt2.text = "0" + hours.ToString();
				else
					txt2.text = hours.ToString();

				if (minutes < 10)
					txt3.text = "0" + minutes.ToString();
				else
					txt3.text = minutes.ToString();

				break;
		}
	}

	void resetUI()
	{
	}
}
