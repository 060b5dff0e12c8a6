/*
 * Scrolls a background downward in a loop at ySpeed. Each pass tweens local y to -(scale y) - 200,
 * then moveDown snaps it back to initPos and starts again.
 */
using UnityEngine;

public class AnimationMoveBackground : MonoBehaviour
{
	public float ySpeed = 10f;

	private Vector3 initPos = new Vector3();

	void Start()
	{
		BetterList<GameObject> allBgs = new BetterList<GameObject>();
		foreach (Transform bg in transform.parent)
		{
			allBgs.Add(bg.gameObject);
		}

		initPos = transform.parent.GetChild(transform.parent.childCount - 1).transform.localPosition;

		// For localScale.y 1000 the target y is -1200.
		float newY = -gameObject.transform.localScale.y - 200;

		initPos.y -= ySpeed * 2f * Time.deltaTime;
		iTween.MoveTo(gameObject, iTween.Hash("speed", ySpeed, "y", newY, "easetype", "linear", "islocal", true, "oncomplete", "moveDown"));
	}

	private void moveDown()
	{
		gameObject.transform.localPosition = initPos;

		float newY = -gameObject.transform.localScale.y - 200;
		iTween.MoveTo(gameObject, iTween.Hash("speed", ySpeed, "y", newY, "easetype", "linear", "islocal", true, "oncomplete", "moveDown"));
	}

	public void Move(float speed)
	{
		ySpeed = speed;
		// Stopping first drops the running tween, so the new speed restarts from initPos.
		iTween.Stop(gameObject);
		moveDown();
	}
}
