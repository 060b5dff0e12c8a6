/*
 * Swings the object between initPos plus and minus half of XRange and YRange. Each linear leg
 * takes 1 / FloatingRate seconds, and every finished tween calls floating with the opposite
 * direction.
 */
using UnityEngine;

public class AnimationSimpleFloating : BaseAnimation
{
	public float FloatingRate = 1f;
	public float XRange;
	public float YRange;

	Vector3 initPos = new Vector3();

	void Start()
	{
		initPos = transform.localPosition;

		if (PlayOnAwake)
			floating("up");
	}

	public void Animate()
	{
		active = true;
		floating("up");
	}

	public void Restart()
	{
		// Re-centres the swing on the current position, so calling it mid-tween shifts the centre;
		// XRange 10 then moves ±5 around that new point.
		initPos = transform.localPosition;
		floating("up");
	}

	void floating(string method)
	{
		Vector3 tmpPos = initPos;
		switch (method)
		{
			case "up":
				if (active == true)
				{
					tmpPos.x += XRange / 2;
					tmpPos.y += YRange / 2;
					iTween.MoveTo(gameObject, iTween.Hash("time", 1 / FloatingRate, "position", tmpPos, "islocal", true, "easetype", "linear", "oncomplete", "floating", "oncompleteparams", "down", "oncompletetarget", gameObject));
				}
				break;
			case "down":
				if (active == true)
				{
					tmpPos.x -= XRange / 2;
					tmpPos.y -= YRange / 2;
					iTween.MoveTo(gameObject, iTween.Hash("time", 1 / FloatingRate, "position", tmpPos, "islocal", true, "easetype", "linear", "oncomplete", "floating", "oncompleteparams", "up", "oncompletetarget", gameObject));
				}
				break;
			default:
				break;
		}
	}
}
