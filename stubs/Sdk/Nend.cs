// Stands in for the Nend ad plug-in (NendPlugin). Takes the calls and shows nothing; only whether
// the banner is up is kept, so a test can see the request arrived.

public static class NendPlugin
{
	/// <summary>True from CreateBannerView until HideBannerView.</summary>
	public static bool BannerVisible;

	public static void CreateBannerView(int spotId, string apiKey, bool adjustSize) {
		BannerVisible = true;
	}

	public static void HideBannerView() {
		BannerVisible = false;
	}
}
