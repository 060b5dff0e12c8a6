/*
 * Sets a bar's fill amount from value, either at once or animated over AnimatingDuration seconds.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/Objects/Energy Indicator")]
public class EnergyIndicator : MonoBehaviour {
	
	public UISprite FullBar;
	public UISprite Background;
	public float AnimatingDuration;
	
	private float val;
	public float value
	{
		get { return val; }
		set 
		{ 
			val = value;

			// With a zero duration the fill is set directly; otherwise a coroutine started by name
			// lerps from the current fill to the new value.
			if (AnimatingDuration == 0) {
				FullBar.fillAmount = value;
			} else {
				StartCoroutine ("cInterpolateHP", value);
			}
		}
	}
	
	IEnumerator cInterpolateHP (float goalValue) {
		float initValue = FullBar.fillAmount;
		float pointInTime = 0;
		while (pointInTime <= AnimatingDuration) {
			FullBar.fillAmount = Mathf.Lerp(initValue, goalValue, pointInTime / AnimatingDuration);
			pointInTime += Time.deltaTime;
			yield return 0;
		}
		// The loop can stop before reaching t = 1, so the goal is set exactly once it ends.
		FullBar.fillAmount = goalValue;
	}
}
