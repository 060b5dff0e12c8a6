/*
 * Pulses the scale of the "Body" child, or of this object, between MaxScale and MinScale on x and
 * y while z stays at 1. Each leg takes 0.5 / ZoomRate seconds and is chained through oncomplete.
 */
using UnityEngine;

public class AnimationSimpleZoomInOut : BaseAnimation
{
	public float ZoomRate = 1f;
	public float MaxScale = 1.1f;
	public float MinScale = 0.9f;

	GameObject zoomTarget;

	void Start()
	{
		if (Util.utilizer.FindChildByName(transform, "Body") != null)
			zoomTarget = Util.utilizer.FindChildByName(transform, "Body").gameObject;
		else
			zoomTarget = gameObject;

		if (PlayOnAwake)
			zoom("in");
	}

	public void Play()
	{
		zoom("in");
	}

	void zoom(string method)
	{
		// Play does not set active. When active is off, the next step stops every tween on the
		// target instead of continuing.
		if (active == true)
		{
			switch (method)
			{
				case "in":
					iTween.ScaleTo(zoomTarget, iTween.Hash("time", 0.5f / ZoomRate, "scale", new Vector3(MaxScale, MaxScale, 1.0f), "islocal", true, "easetype", "linear", "oncomplete", "zoom", "oncompletetarget", gameObject, "oncompleteparams", "out"));
					break;

				case "out":
					iTween.ScaleTo(zoomTarget, iTween.Hash("time", 0.5f / ZoomRate, "scale", new Vector3(MinScale, MinScale, 1.0f), "islocal", true, "easetype", "linear", "oncomplete", "zoom", "oncompletetarget", gameObject, "oncompleteparams", "in"));
					break;
			}
		}
		else
		{
			iTween.Stop(zoomTarget);
		}
	}
}
