// Stands in for the appC Cloud plug-in (AppCCloud with its API switches and .Ad). Nothing is sent or shown:
// the device is not rooted, no black-listed apps are installed, the GCM id is empty, and the finish cut-in
// and the exception handler do nothing.
public class AppCCloud
{
	public enum API { Data, Gamers, Purchase, Push, Reward }

	public readonly AdCalls Ad = new AdCalls();

	public AppCCloud On(API api) {
		return this;
	}

	public AppCCloud Start() {
		return this;
	}

	public class AdCalls
	{
		public void ShowCutinViewFinish_Android() {
		}

		public void RunExceptionHandler(string playerId, string serverUrl) {
		}

		public string GetGCMId() {
			return "";
		}

		public bool CheckBlackApps() {
			return false;
		}

		public bool CheckRooted() {
			return false;
		}
	}
}
