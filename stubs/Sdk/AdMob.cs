// Stands in for the AdMob plug-in (AdMobPlugin with its nested AdSize). Takes the calls and shows nothing.

public static class AdMobPlugin
{
	public enum AdSize { Banner }

	public static void CreateBannerView(string adUnitId, AdSize adSize, bool positionAtTop) {
	}

	public static void RequestBannerAd(bool isTesting) {
	}

	public static void HideBannerView() {
	}
}
