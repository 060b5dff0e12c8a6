// Stands in for the Tapjoy plug-in (TapjoyPlugin, ITapjoyEvent, TapjoyEvent, TapjoyEventRequest, TapjoyViewType).
// No network and no real offers: connect succeeds, tap points are 0, ShowOffers opens the offer wall (viewOpened)
// and CloseOffers closes it (viewClosed); the display ad is fetched at once and only its visibility is kept.
// Points are earned only through a test's own EarnTapPointsForTest. Events are raised at once, inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL, FULLSCREEN_AD, DISPLAY_AD }

public interface ITapjoyEvent
{
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
	void ContentDidAppear(TapjoyEvent tapjoyEvent);
	void ContentDidDisappear(TapjoyEvent tapjoyEvent);
	void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request);
}

public class TapjoyEvent
{
	public void Show() {
	}
}

public class TapjoyEventRequest
{
	public void EventRequestCompleted() {
	}
}

public static class TapjoyPlugin
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action getTapPointsFailed;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action spendTapPointsFailed;
	public static event Action awardTapPointsSucceeded;
	public static event Action awardTapPointsFailed;
	public static event Action<int> tapPointsEarned;
	public static event Action getFullScreenAdSucceeded;
	public static event Action getFullScreenAdFailed;
	public static event Action getDisplayAdSucceeded;
	public static event Action getDisplayAdFailed;
	public static event Action videoAdStarted;
	public static event Action videoAdFailed;
	public static event Action videoAdCompleted;
	public static event Action<TapjoyViewType> viewOpened;
	public static event Action<TapjoyViewType> viewClosed;
	public static event Action showOffersFailed;

	/// <summary>True while the offer wall is open (from ShowOffers until CloseOffers).</summary>
	public static bool OfferWallOpen;
	/// <summary>True while the display ad is shown (ShowDisplayAd until HideDisplayAd).</summary>
	public static bool DisplayAdVisible;

	public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, object> flags) {
		if (connectCallSucceeded != null)
			Messages.Guard(() => connectCallSucceeded());
	}

	public static void GetTapPoints() {
		if (getTapPointsSucceeded != null)
			Messages.Guard(() => getTapPointsSucceeded(0));
	}

	public static void ShowDefaultEarnedCurrencyAlert() {
	}

	public static void GetDisplayAd() {
		if (getDisplayAdSucceeded != null)
			Messages.Guard(() => getDisplayAdSucceeded());
	}

	public static void ShowDisplayAd() {
		if (DisplayAdVisible)
			return;
		DisplayAdVisible = true;
		if (viewOpened != null)
			Messages.Guard(() => viewOpened(TapjoyViewType.DISPLAY_AD));
	}

	public static void HideDisplayAd() {
		if (!DisplayAdVisible)
			return;
		DisplayAdVisible = false;
		if (viewClosed != null)
			Messages.Guard(() => viewClosed(TapjoyViewType.DISPLAY_AD));
	}

	public static void ShowOffers() {
		if (OfferWallOpen)
			return;
		Debug.Log("Tapjoy stand-in: offer wall opened");
		OfferWallOpen = true;
		if (viewOpened != null)
			Messages.Guard(() => viewOpened(TapjoyViewType.OFFERWALL));
	}

	/// <summary>Closes the offer wall, as the player would on the device.</summary>
	public static void CloseOffers() {
		if (!OfferWallOpen)
			return;
		Debug.Log("Tapjoy stand-in: offer wall closed");
		OfferWallOpen = false;
		if (viewClosed != null)
			Messages.Guard(() => viewClosed(TapjoyViewType.OFFERWALL));
	}

	/// <summary>Test hook: raises tapPointsEarned as if offers had paid out. Nothing else ever raises it.</summary>
	public static void EarnTapPointsForTest(int points) {
		if (tapPointsEarned != null)
			Messages.Guard(() => tapPointsEarned(points));
	}
}
