/*
 * Rocks the object around z between a positive and a negative angle in an endless chain of linear
 * tweens. Each finished leg calls shake with the other direction. Only the StaticPivot type starts
 * a tween.
 */
using UnityEngine;

public class AnimationSimpleShake : BaseAnimation
{
	public enum ShakeTypes
	{
		StaticPivot,
		DynamicPivot
	}

	public ShakeTypes ShakeType;

	public float Frequency = 1;
	public float RotationAmountInDegree = 5;
	public float PositionAmount = 3;

	float shakingInterval = -1f;

	enum methods
	{
		Forth,
		Back}

	;

	void Start()
	{
		if (PlayOnAwake)
			shake(methods.Forth);
	}

	void StartShaking()
	{
		if (PlayOnAwake)
			return;

		shake(methods.Forth);
	}

	void shake(methods method)
	{
		// if shaking speed went negative
		if (shakingInterval < 0f)
		{
			// The interval is computed once from Frequency, so Frequency 1 gives 0.5 s per leg,
			// and later Frequency changes have no effect.
			shakingInterval = 0.5f / Frequency;
		}

		switch (ShakeType)
		{
			case ShakeTypes.StaticPivot:
				{
					// The swing adds a random fraction: 5 degrees with a draw of 10 gives 5.5.
					if (method == methods.Forth)
						iTween.RotateTo(gameObject, iTween.Hash("time", shakingInterval, "rotation", new Vector3(0, 0, RotationAmountInDegree + RotationAmountInDegree / NGUITools.RandomRange(8, 11)), "easetype", "linear", "islocal", true, "ignoretimescale", false, "oncomplete", "shake", "oncompleteparams", methods.Back, "oncompletetarget", gameObject));
					else
						iTween.RotateTo(gameObject, iTween.Hash("time", shakingInterval, "rotation", new Vector3(0, 0, -RotationAmountInDegree - RotationAmountInDegree / NGUITools.RandomRange(8, 11)), "easetype", "linear", "islocal", true, "ignoretimescale", false, "oncomplete", "shake", "oncompleteparams", methods.Forth, "oncompletetarget", gameObject));
					break;
				}
		}
	}
}
