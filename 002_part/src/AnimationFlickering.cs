/*
 * Tweens the object's colour in a chain of steps, each lasting 1 / FlickerRate seconds. Even steps
 * go to a random grey from RandomRange(7, 10) / 10 that keeps FlickerColor's alpha, and odd steps
 * go to white.
 */
using UnityEngine;

public class AnimationFlickering : BaseAnimation
{
	public bool NonStop = true;
	public int LoopTimes = 5;

	public Color FlickerColor;
	public float FlickerRate = 1f;

	int loopCount = 0;
	float flickerTime;

	void Start()
	{
		flickerTime = 1 / FlickerRate;

		if (PlayOnAwake)
			flicker();
	}

	public void Activate()
	{
		flicker();
	}

	void flicker()
	{
		if (active == true)
		{
			float r = NGUITools.RandomRange(7, 10) / 10f;
			FlickerColor = new Color(r, r, r, FlickerColor.a);

			// With NonStop off, LoopTimes 5 allows 10 tweens; the call after that resets loopCount
			// and ends the chain.
			if (NonStop == true || loopCount < LoopTimes * 2)
			{
				if (loopCount % 2 == 1)
					FlickerColor = Color.white;

				TweenColor colorTweener = TweenColor.Begin(gameObject, flickerTime, FlickerColor);
				colorTweener.callWhenFinished = "flicker";
				colorTweener.eventReceiver = gameObject;
				loopCount++;
			}
			else
			{
				loopCount = 0;
			}
		}
	}
}
