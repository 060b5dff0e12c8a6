// Stands in for the Direct-Tap ad plug-in for Android (DirectTapPluginAndroid with its nested builders and DirectTapAd).
// It receives no ads and shows nothing. AdsIcon.Get answers onFailedToReceiveAds(0), "no application"; no other event
// is raised.
using System;
using System.Collections.Generic;

public static class DirectTapPluginAndroid
{
	public static event Action onStartWaiting;
	public static event Action onShow;
	public static event Action<int> onShowNotPossible;
	public static event Action<int> onDismiss;
	public static event Action<List<DirectTapAd>> onReceiveAds;
	public static event Action<int> onFailedToReceiveAds;
	public static Func<int, bool> isQuitOnShowNotPossible;

	public class Starter
	{
		public Starter(string applicationCode) {
		}

		public Starter SetFullScreenOrientation(int orientation) {
			return this;
		}

		public Starter SetTestMode(bool testMode) {
			return this;
		}

		/// <summary>
		/// Start does nothing in this stub: the application code, orientation and test mode given
		/// to the builder are dropped, where the plug-in starts its ad SDK with them.
		/// </summary>
		public void Start() {
		}
	}

	public class FullScreen
	{
		public FullScreen SetUseListener(bool useListener) {
			return this;
		}

		public FullScreen SetNoWait(bool noWait) {
			return this;
		}

		public void Show() {
		}
	}

	public class FinishScreen
	{
		public FinishScreen SetUseListener(bool useListener) {
			return this;
		}

		public FinishScreen SetNoWait(bool noWait) {
			return this;
		}

		public void Show() {
		}
	}

	// The ad views take the same calls.
	public class AdView<T> where T : AdView<T>
	{
		public T SetBannerPosition(string position) {
			return (T)this;
		}

		public void Show() {
		}

		public static void MakeVisible(bool visible) {
		}

		public static void ChangePosition(string position) {
		}

		public static void Dismiss() {
		}

		public static void Refresh() {
		}
	}

	public class Icon : AdView<Icon>
	{
		public Icon SetIconNumber(int number) {
			return this;
		}

		public Icon SetIconPosition(string position) {
			return this;
		}

		public Icon SetRefreshTimeInterval(int interval) {
			return this;
		}

		public Icon SetIconSize(int size) {
			return this;
		}
	}

	public class Banner : AdView<Banner>
	{
		public Banner SetBannerFitScreenWidth(bool fit) {
			return this;
		}
	}

	public class LargeBanner : AdView<LargeBanner> { }

	public class LandscapeBanner : AdView<LandscapeBanner> { }

	public class AdsIcon
	{
		/// <summary>
		/// In this stub the failure is raised at once, inside Get, before it returns. The plug-in
		/// answers a real ad request later, through its callbacks.
		/// </summary>
		public void Get() {
			if (onFailedToReceiveAds != null)
				onFailedToReceiveAds(0);
		}
	}

	public class DirectTapAd
	{
		public string Name = "";

		public void Tap() {
		}
	}
}
