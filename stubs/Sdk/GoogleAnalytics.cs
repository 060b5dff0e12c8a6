// Stands in for the Google Analytics plug-in (GoogleAnalytics.instance). Takes the calls and sends nothing.

public class GoogleAnalytics
{
	public static readonly GoogleAnalytics instance = new GoogleAnalytics();

	public void SetVersion(string version) {
	}

	public void TrackSession(bool start) {
	}

	public void TrackAppview(string screen) {
	}

	public void TrackEvent(string category, string action, string label, int value) {
	}

	public void TrackItem(string transactionId, string name, string sku, string category, double price, int quantity, string currency) {
	}
}
