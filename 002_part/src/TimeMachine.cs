/*
 * Sets the game's time scale from a UI slider each time its value changes.
 */
using UnityEngine;

public class TimeMachine : MonoBehaviour
	{

	public UISlider slider;

	// Use this for initialization
	void Start ()
		{
		if (slider != null) {
			EventDelegate.Set (slider.onChange, new EventDelegate.Callback (onSliding));
		}
		}

	void onSliding ()
		{
		if (UIProgressBar.current != null) {
			// Slider value 0.5 gives normal speed, 1 gives double speed, 0 pauses.
			Time.timeScale = UIProgressBar.current.value * 2;
		}
		}
	}
