// Stands in for the DankDriver install-tracking plug-in (DankDriver.Instance.StartTracking). Takes the call, sends nothing.
public class DankDriver
{
	static readonly DankDriver instance = new DankDriver();

	public static DankDriver Instance { get { return instance; } }

	public void StartTracking() {
	}
}
