// Stands in for the Nend ad plug-in (NendPlugin). Takes the calls and shows nothing.

public static class NendPlugin
{
	public static void CreateBannerView(int spotId, string apiKey, bool adjustSize) {
	}

	public static void HideBannerView() {
	}
}
