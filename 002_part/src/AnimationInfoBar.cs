/*
 * Slides a child named "InfoPanel" in and out. Show lifts it 100 units while fading it in, and
 * Hide drops it 100 units while fading it out. isShown stops repeated calls of either from
 * stacking moves.
 */
using UnityEngine;

public class AnimationInfoBar : MonoBehaviour
{
	public float movingDuration = 1f;
	private Vector3 initPos;

	private GameObject panel;
	private bool isShown = false;

	public void Show()
	{
		if (isShown == false)
		{
			if (panel == null)
				panel = Util.utilizer.FindChildByName(gameObject.transform, "InfoPanel").gameObject;

			// The base is re-read on every call, so each move is relative to the panel's current
			// position.
			initPos = panel.transform.localPosition;

			moveFade("in");
			isShown = true;
		}
		else
		{
		}
	}

	public void Hide()
	{
		if (isShown == true)
		{
			if (panel == null)
				panel = Util.utilizer.FindChildByName(gameObject.transform, "InfoPanel").gameObject;

			initPos = panel.transform.localPosition;

			moveFade("down");
			isShown = false;
		}
		else
		{
		}
	}

	void moveFade(string method)
	{
		float newY;
		switch (method)
		{
			case "in":
				newY = initPos.y + 100;
				iTween.MoveTo(panel, iTween.Hash("time", movingDuration, "y", newY, "islocal", true));
				Util.utilizer.fadeInPanel(panel, movingDuration / 2);
				break;
			// A 10-unit lift over a fifth of the duration that chains into "down"; initPos is not
			// re-read, so the drop ends 100 below the same base.
			case "out":
				newY = initPos.y + 10;
				iTween.MoveTo(panel, iTween.Hash("time", movingDuration / 5, "y", newY, "easytype", "linear", "islocal", true, "oncomplete", "moveFade", "oncompleteparams", "down", "oncompletetarget", gameObject));
				break;
			case "down":
				newY = initPos.y - 100;
				iTween.MoveTo(panel, iTween.Hash("time", movingDuration * 1.1f, "y", newY, "easytype", "linear", "islocal", true, "oncomplete", "selfDisable", "oncompletetarget", gameObject));
				Util.utilizer.fadeOutPanel(panel, movingDuration * 1.1f);
				break;
			default:
				break;
		}
	}

	private void selfDisable()
	{
	}
}
