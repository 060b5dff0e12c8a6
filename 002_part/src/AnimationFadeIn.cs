/*
 * Fades this object's panel in on Start, over half the default moving time.
 */
using UnityEngine;

public class AnimationFadeIn : MonoBehaviour
{
	void Start()
	{
		Util.utilizer.fadeInPanel(gameObject, Util.utilizer.defaultMovingTime / 2f);
	}
}
