/*
 * Extends EnemySlash with a charge-up step. It runs the base Init, then looks up the optional
 * Body, eGlow and SprtSlash children once. Just before the delay expires, it swaps the weapon core
 * for the slash sprite, stops the zoom animations and plays the glow particles.
 */
using UnityEngine;

public class EnemyDelayedShot : EnemySlash {

	private GameObject body;
	private GameObject eGlow,sprtSlash;

	#region Basic method
	private void Start() {
		Init();
		if (Util.utilizer.FindChildByName(transform, "Body") != null) {
			body = Util.utilizer.FindChildByName(transform, "Body").gameObject;
		}
		if (Util.utilizer.FindChildByName(effects.transform, "eGlow") != null) {
			eGlow = Util.utilizer.FindChildByName(effects.transform, "eGlow").gameObject;
		}
		if(Util.utilizer.FindChildByName(transform, "SprtSlash") != null) {
			sprtSlash = Util.utilizer.FindChildByName(transform, "SprtSlash").gameObject;
		}
		//EnemyDelayedShot(Goal 11 version) has a laser-shooting action before weapon moves out as enemy, so it contains action-unique Start method.
		Invoke("trigger", Delay - 0.1f);
	}

	/// <summary>
	/// Runs 0.1s before the base cancelDelay lets the weapon move; e.g. with Delay 1 it fires at
	/// 0.9s.
	/// </summary>
	private void trigger() {
		NGUITools.SetActiveSelf(sprtSlash, true);
		TweenAlpha.Begin(sprtSlash, 0.1f, 1f);
		TweenAlpha.Begin(weaponCore, 0.1f, 0f);
		if (GetComponent<AnimationSimpleZoomInOut>() != null) {
			GetComponent<AnimationSimpleZoomInOut>().Stop();
		}
		if (body != null && body.GetComponent<AnimationSimpleZoomInOut>() != null) {
			body.GetComponent<AnimationSimpleZoomInOut>().Stop();
		}
		if (eGlow != null) {
			eGlow.GetComponent<ParticleSystem>().Play();
		}
	}
	#endregion
}
