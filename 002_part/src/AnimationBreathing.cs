/*
 * Loops a breathing scale on the child named "Body", or on this object when there is none. The y
 * scale eases linearly to its starting value, then to 97.5% of it, and each leg takes 0.8 /
 * BreathRate seconds. Each finished tween calls breath with the other step, so clearing active
 * ends the loop after the current leg.
 */
using UnityEngine;

public class AnimationBreathing : BaseAnimation
{
	public float BreathRate = 1f;

	GameObject breather;
	float breatherLocalScaleY;

	private float yScale = 0.975f;

	void Start()
	{
		if (Util.utilizer.FindChildByName(transform, "Body") != null)
			breather = Util.utilizer.FindChildByName(transform, "Body").gameObject;
		else
			breather = this.gameObject;

		breatherLocalScaleY = breather.transform.localScale.y;

		if (PlayOnAwake)
			breath("in");
	}

	public void Animate()
	{
		active = true;
		breath("in");
	}

	void breath(string method)
	{
		switch (method)
		{
			case "in":
				if (active == true)
					iTween.ScaleTo(breather, iTween.Hash("time", 0.8f / BreathRate, "y", breatherLocalScaleY, "oncomplete", "breath", "oncompleteparams", "out", "easetype", "linear", "islocal", true, "oncompletetarget", gameObject));
				break;
			case "out":
				if (active == true)
					iTween.ScaleTo(breather, iTween.Hash("time", 0.8f / BreathRate, "y", breatherLocalScaleY * yScale, "oncomplete", "breath", "oncompleteparams", "in", "easetype", "linear", "islocal", true, "oncompletetarget", gameObject));
				break;
			default:
				break;
		}
	}
}
