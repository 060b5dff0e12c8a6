/*
 * Drives an Android ad plugin (DirectTapPluginAndroid) from a Unity MonoBehaviour and logs each
 * plugin event. Awake subscribes the handlers, Start starts the plugin on a device, and OnDisable
 * removes the event subscriptions. The public Show, Make...Visible, Change...Position, Dismiss and
 * Refresh methods each forward one call to the matching plugin type. The boolean fields hold the
 * argument for the next toggle call, and directTapAd carries a received ad from
 * DirectTapOnReceiveAds to OnInteract.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirectTap : MonoBehaviour {

	/// <summary>
	/// Read only when the plugin is started in Start, along with applicationCode and orientation.
	/// </summary>
	private bool testMode = false;
	/// <summary>
	/// Each visibility flag is passed to MakeVisible and then flipped, so the first call passes
	/// false, the second true, and so on.
	/// </summary>
	private bool iconVisible = false;
	private bool bannerVisible = false;
	private bool largeBannerVisible = false;
	private bool landscapeBannerVisible = false;

	/// <summary>
	/// Holds at most one ad. DirectTapOnReceiveAds sets it, and GetAdsIcon and OnInteract clear it.
	/// </summary>
	private DirectTapPluginAndroid.DirectTapAd directTapAd;
	private string applicationCode = "YOUR_DIRECTTAP_APPLICATION_CODE";

	//Screen orientation in fullscreen mode (0 : Landscape, 1 : Portrait, 2 : Auto)
	private int orientation = 2;

	/// <summary>
	/// Each position flag picks which of two positions the next Change...Position call sends, and
	/// the flag is flipped after the call.
	/// </summary>
	private bool iconPosition = true;
	private bool bannerPosition = true;
	private bool largeBannerPosition = true;
	private bool landscapeBannerPosition = true;

	/// <summary>
	/// iconSize is recomputed in dp on every ShowIcons call. iconSpacing starts in dp and is turned
	/// into pixels once in Start, only on Android.
	/// </summary>
	private int iconSize = 60;
	private int iconSpacing = 4;

	private void Start() {
		// Plugin calls go through JNI, so they run only on a device and never in the editor. The
		// thread is attached before the first Java call.
		if (Application.platform == RuntimePlatform.Android && !Application.isEditor) {
			AndroidJNI.AttachCurrentThread();
			writeLog("Start Direct-Tap SDK");
			new DirectTapPluginAndroid.Starter(applicationCode)
					.SetFullScreenOrientation(orientation)
					.SetTestMode(testMode)
					.Start();
			// At 320 dpi, 4 dp becomes 4 * 320 / 160 = 8 px.
			iconSpacing = DpToPixel(iconSpacing);
		}
	}

	/// <summary>
	/// Unity runs Awake before Start, so the handlers are already subscribed when Start launches
	/// the plugin.
	/// </summary>
	private void Awake() {
		writeLog("Awake");
		DirectTapPluginAndroid.onStartWaiting += DirectTapOnStartWaiting;
		DirectTapPluginAndroid.onShow += DirectTapOnShow;
		DirectTapPluginAndroid.onShowNotPossible += DirectTapOnShowNotPossible;
		DirectTapPluginAndroid.onDismiss += DirectTapOnDismiss;
		// This delegate is assigned with =, not +=, so it replaces any delegate set earlier.
		DirectTapPluginAndroid.isQuitOnShowNotPossible = HandleDirectTapOnShowNotPossible;
		DirectTapPluginAndroid.onReceiveAds += DirectTapOnReceiveAds;
		DirectTapPluginAndroid.onFailedToReceiveAds += DirectTapOnFailedToReceiveAds;
	}

	/// <summary>
	/// Removes the += subscriptions made in Awake.
	/// </summary>
	private void OnDisable() {
		writeLog("OnDisable");
		DirectTapPluginAndroid.onStartWaiting -= DirectTapOnStartWaiting;
		DirectTapPluginAndroid.onShow -= DirectTapOnShow;
		DirectTapPluginAndroid.onShowNotPossible -= DirectTapOnShowNotPossible;
		DirectTapPluginAndroid.onDismiss -= DirectTapOnDismiss;
		DirectTapPluginAndroid.onReceiveAds -= DirectTapOnReceiveAds;
		DirectTapPluginAndroid.onFailedToReceiveAds -= DirectTapOnFailedToReceiveAds;
	}

	public void DirectTapOnStartWaiting() {
		writeLog("Start waiting");
	}

	public void DirectTapOnShow() {
		writeLog("Shown");
	}

	public void DirectTapOnShowNotPossible(int cause) {
		// The message goes to the components on the root object. DontRequireReceiver keeps it from
		// raising an error when none of them defines showGameExitConfirm.
		transform.root.SendMessage("showGameExitConfirm", SendMessageOptions.DontRequireReceiver);
		string option = string.Empty;
		// A cause not listed here leaves option empty, so the log line ends right after the colon.
		switch (cause) {
		case 1:
			option = "GUI error";
			break;
		case 0:
			option = "No applications";
			break;
		case 2:
			option = "All applications installed";
			break;
		case 3:
			option = "Not yet fully loaded";
			break;
		}
		writeLog("Can't be shown because : " + option);
	}

	/// <summary>
	/// Maps the cause with the same table as DirectTapOnDismiss and logs it. Then it calls
	/// Application.Quit and returns false to the plugin.
	/// </summary>
	public bool HandleDirectTapOnShowNotPossible(int cause) {
		string option = string.Empty;
		switch (cause) {
		case 0:
			option = "back button";
			break;
		case 1:
			option = "close button";
			break;
		case 2:
			option = "finish button";
			break;
		case 5:
			option = "download";
			break;
		case 4:
			option = "open url";
			break;
		case 3:
			option = "outside";
			break;
		}
		writeLog("Dismissed with " + option);
		Application.Quit();
		return false;
	}

	public void DirectTapOnDismiss(int cause) {
		string option = string.Empty;
		switch (cause) {
		case 0:
			option = "back button";
			break;
		case 1:
			option = "close button";
			break;
		case 2:
			option = "finish button";
			break;
		case 5:
			option = "download";
			break;
		case 4:
			option = "open url";
			break;
		case 3:
			option = "outside";
			break;
		}
		writeLog("Dismissed with " + option);
	}

	public void DirectTapOnReceiveAds(List<DirectTapPluginAndroid.DirectTapAd> listAds) {
		// Keeps only the first ad. The list must hold at least one entry, or the index throws.
		directTapAd = listAds[0];
		writeLog("Received some ads");
	}

	public void DirectTapOnFailedToReceiveAds(int cause) {
		string option = string.Empty;
		// Only causes 0 and 2 get text. Any other cause is logged with an empty reason.
		switch (cause) {
		case 0:
			option = "no application";
			break;
		case 2:
			option = "applications all installed";
			break;
		}
		writeLog("onFailedToReceiveAds because " + option);
	}

	private void writeLog(string log) {
		// The fixed prefix lets these lines be filtered out of the device log.
		Debug.Log("DIRECTTAP_UNITY " + log);
	}

	//---Full Screen---

	public void ShowFullScreen(bool noWait) {
		// noWait is passed on unchanged. ShowFinishScreen builds its screen the same way.
		new DirectTapPluginAndroid.FullScreen()
			.SetUseListener(true)
			.SetNoWait(noWait)
			.Show();
	}

	//---Final Screen---

	public void ShowFinishScreen(bool noWait) {
		new DirectTapPluginAndroid.FinishScreen()
			.SetUseListener(true)
			.SetNoWait(noWait)
			.Show();
	}

	//---Icon---

	public void ShowIcons(int iconNum, int refreshInterval = 10000, string position = "'bottom'") {
		writeLog("Show Icon");
		// Splits the screen width into iconNum icons with a gap before, between and after them, so
		// iconNum must be at least 1. For example, 720 px with an 8 px gap and 4 icons gives (720
		// - 40) / 4 = 170 px.
		iconSize = ((Screen.width - iconSpacing * (iconNum + 1)) / iconNum);
		// At 320 dpi, 170 px becomes 85 dp, and that value goes to SetIconSize.
		iconSize = PixelToDp(iconSize);
		new DirectTapPluginAndroid.Icon()
			.SetIconNumber(iconNum)
			.SetIconPosition(position)
			.SetRefreshTimeInterval(refreshInterval)
			.SetIconSize(iconSize)
			.Show();
	}

	public void MakeIconVisible() {
		writeLog("Make Icon visible " + iconVisible);
		DirectTapPluginAndroid.Icon.MakeVisible(iconVisible);
		iconVisible = !iconVisible;
	}

	public void ChangeIconPosition() {
		writeLog("Change Icon position " + iconPosition);
		// Positions are sent with their single quotes included, as in the default arguments.
		DirectTapPluginAndroid.Icon.ChangePosition(iconPosition ? "'top-right'" : "'top-left'");
		iconPosition = !iconPosition;
	}

	public void DismissIcon() {
		writeLog("Dismiss Icon");
		DirectTapPluginAndroid.Icon.Dismiss();
	}

	public void RefreshIcon() {
		writeLog("Refresh Icon");
		DirectTapPluginAndroid.Icon.Refresh();
	}

	//---Banner---
	public void ShowBanner(bool fitScreenWidth = true, string position = "'top'") {
		writeLog("Show Banner");
		new DirectTapPluginAndroid.Banner()
			.SetBannerFitScreenWidth(fitScreenWidth)
			.SetBannerPosition(position)
			.Show();
	}

	public void MakeBannerVisible() {
		writeLog("Make Banner visible");
		DirectTapPluginAndroid.Banner.MakeVisible(bannerVisible);
		bannerVisible = !bannerVisible;
	}

	public void ChangeBannerPosition() {
		writeLog("Change Banner position " + bannerPosition);
		DirectTapPluginAndroid.Banner.ChangePosition(bannerPosition ? "'top'" : "'bottom'");
		bannerPosition = !bannerPosition;
	}

	public void DismissBanner() {
		writeLog("Dismiss Banner");
		DirectTapPluginAndroid.Banner.Dismiss();
	}

	public void RefreshBanner() {
		writeLog("Refresh Banner");
		DirectTapPluginAndroid.Banner.Refresh();
	}

	//---Large Banner---
	public void ShowLargeBanner() {
		writeLog("Show LargeBanner");
		new DirectTapPluginAndroid.LargeBanner()
			.SetBannerPosition("'top'")
			.Show();
	}

	public void MakeLargeBannerVisible() {
		writeLog("Make LargeBanner visible");
		DirectTapPluginAndroid.LargeBanner.MakeVisible(largeBannerVisible);
		largeBannerVisible = !largeBannerVisible;
	}

	public void ChangeLargeBannerPosition() {
		writeLog("Change LargeBanner position " + largeBannerPosition);
		DirectTapPluginAndroid.LargeBanner.ChangePosition(largeBannerPosition ? "'top'" : "'bottom'");
		largeBannerPosition = !largeBannerPosition;
	}

	public void DismissLargeBanner() {
		writeLog("Dismiss LargeBanner");
		DirectTapPluginAndroid.LargeBanner.Dismiss();
	}

	public void RefreshLargeBanner() {
		writeLog("Refresh LargeBanner");
		DirectTapPluginAndroid.LargeBanner.Refresh();
	}

	//---Landscape Banner
		public void ShowLandscapeBanner() {
			writeLog("Show LandscapeBanner");
			new DirectTapPluginAndroid.LandscapeBanner()
				.SetBannerPosition("'top'")
				.Show();
		}

		public void MakeLandscapeBannerVisible() {
			writeLog("Make LandscapeBanner visible");
			DirectTapPluginAndroid.LandscapeBanner.MakeVisible(landscapeBannerVisible);
			landscapeBannerVisible = !landscapeBannerVisible;
		}

		public void ChangeLandscapeBannerPosition() {
			writeLog("Change LandscapeBanner position " + landscapeBannerPosition);
			DirectTapPluginAndroid.LandscapeBanner.ChangePosition(landscapeBannerPosition ? "'top'" : "'bottom'");
			landscapeBannerPosition = !landscapeBannerPosition;
		}

		public void DismissLandscapeBanner() {
			writeLog("Dismiss LandscapeBanner");
			DirectTapPluginAndroid.LandscapeBanner.Dismiss();
		}

		public void RefreshLandscapeBanner() {
			writeLog("Refresh LandscapeBanner");
			DirectTapPluginAndroid.LandscapeBanner.Refresh();
		}

	//---Ad Icon---
	public void GetAdsIcon() {
		writeLog("Get AdsIcon");

		// Clearing it means OnInteract does nothing until DirectTapOnReceiveAds stores a new ad.
		directTapAd = null;
		new DirectTapPluginAndroid.AdsIcon()
			.Get();
	}

	public void OnInteract() {
		// The ad is cleared after its tap, so each received ad is tapped at most once.
		if (directTapAd != null) {
			writeLog("Click on " + directTapAd.Name);
			directTapAd.Tap();
			directTapAd = null;
		}
	}

	public static int PixelToDp(int pixel) {
		// Uses the 160 dpi baseline, the inverse of DpToPixel. The int cast truncates, so 85.9
		// becomes 85.
		return (int) (pixel * 160f / Screen.dpi);
	}

	public static int DpToPixel(int dp) {
		return (int) (dp * Screen.dpi / 160f);
	}
}
