using UnityEngine;

/// <summary>
/// Base of the simple looping animations and the digital clock: PlayOnAwake starts them from Start
/// (on by default, so one added at run time plays at once), active keeps their loop going, and Stop
/// ends it at its next step.
/// </summary>
public class BaseAnimation : MonoBehaviour
{
	public bool PlayOnAwake = true;

	protected bool active = true;

	public void Stop()
	{
		active = false;
	}
}
