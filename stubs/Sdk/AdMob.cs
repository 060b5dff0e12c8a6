// Stands in for the AdMob plug-in (AdMobPlugin with its nested AdSize). Takes the calls and shows nothing;
// only whether a banner was asked for and is up is kept, so a test can see the request arrived.

public static class AdMobPlugin
{
	public enum AdSize { Banner }

	/// <summary>True from RequestBannerAd until HideBannerView.</summary>
	public static bool BannerVisible;
	public static bool BannerCreated;

	public static void CreateBannerView(string adUnitId, AdSize adSize, bool positionAtTop) {
		BannerCreated = true;
	}

	public static void RequestBannerAd(bool isTesting) {
		if (BannerCreated)
			BannerVisible = true;
	}

	public static void HideBannerView() {
		BannerVisible = false;
	}
}
