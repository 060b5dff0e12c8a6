// Stands in for the Google Analytics plug-in (GoogleAnalytics.instance). Sends nothing; each call is written
// to the static list Calls so the program can show that analytics calls reached it.
using System.Collections.Generic;

public class GoogleAnalytics
{
	public static readonly GoogleAnalytics instance = new GoogleAnalytics();

	/// <summary>The calls received, one line each, e.g. "TrackEvent ClickBtn|FB Connect|ClickBtn|0".</summary>
	public static readonly List<string> Calls = new List<string>();

	public void SetVersion(string version) {
		Calls.Add("SetVersion " + version);
	}

	public void TrackSession(bool start) {
		Calls.Add("TrackSession " + start);
	}

	public void TrackAppview(string screen) {
		Calls.Add("TrackAppview " + screen);
	}

	public void TrackEvent(string category, string action, string label, int value) {
		Calls.Add("TrackEvent " + category + "|" + action + "|" + label + "|" + value);
	}

	public void TrackItem(string transactionId, string name, string sku, string category, double price, int quantity, string currency) {
		Calls.Add("TrackItem " + transactionId + "|" + name + "|" + sku + "|" + category + "|" + price + "|" + quantity + "|" + currency);
	}
}
