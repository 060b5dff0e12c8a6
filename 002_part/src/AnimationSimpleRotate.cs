/*
 * Spins the child named "RotatingObject", or this object when that child is missing, around one of
 * six axis directions every frame while active.
 */
using UnityEngine;

public class AnimationSimpleRotate : BaseAnimation
{
	public enum RotateDirection : int
	{
		up,
		down,
		backward,
		forward,
		left,
		right
	}

	public RotateDirection rotateDirection;

	public Space RotateSpace = Space.Self;

	public float rotateSpeed = 50;

	Vector3 mRotateDirection;

	GameObject rotatingObject;

	void Start()
	{
		// Start forces active off before honouring PlayOnAwake, so a Play call made before Start
		// runs is undone.
		active = false;

		if (Util.utilizer != null && Util.utilizer.FindChildByName(this.transform, "RotatingObject") != null)
			rotatingObject = Util.utilizer.FindChildByName(this.transform, "RotatingObject").gameObject;

		switch (rotateDirection)
		{
			case RotateDirection.up:
				mRotateDirection = Vector3.up; //y
				break;

			case RotateDirection.down:

				mRotateDirection = Vector3.down; //y
				break;

			case RotateDirection.backward:
				mRotateDirection = Vector3.back;
				break;

			case RotateDirection.forward:
				mRotateDirection = Vector3.forward;
				break;

			case RotateDirection.left:
				mRotateDirection = Vector3.left;
				break;

			case RotateDirection.right:
				mRotateDirection = Vector3.right;

				break;

			default:
				mRotateDirection = Vector3.up; //y
				break;
		}

		if (PlayOnAwake)
			active = true;
	}

	public void Play()
	{
		active = true;
	}

	void Update()
	{
		if (active == true)
		{
			if (rotatingObject == null)
				transform.Rotate(mRotateDirection, rotateSpeed * Time.deltaTime, RotateSpace);
			else
				rotatingObject.transform.Rotate(mRotateDirection, rotateSpeed * Time.deltaTime, RotateSpace);
		}
	}
}
