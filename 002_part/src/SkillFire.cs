/*
 * Plays a fire skill: a short flash, an explosion that deals damage while rising over Duration
 * seconds, a dimmed and flashed screen, and repeated camera shakes. Start runs setup, which finds
 * the child objects and gives the explosion Duration plus 0.5 seconds and the integer Damage, then
 * starts cActivate for the sequence. cQuake shakes the camera once per interval while quaking is
 * true. When the rise ends, finish clears quaking and stops the particle effects.
 */
using UnityEngine;
using System.Collections;

public class SkillFire : MonoBehaviour {

	public float Duration = 3;
	private GameObject effects;
	private BaseExplosion explosion;

	private float quakingDuration;
	private bool quaking = false;

	/// <summary>
	/// Copied to the explosion in setup, so a new value must be set before Start runs to take
	/// effect.
	/// </summary>
	private float mDamage = 100;
	public float Damage {
		get { return mDamage; }
		set { mDamage = value; }
	}

	public Color FlashColor1;
	public Color FlashColor2;
	
	private GameObject sprtExplosion;
	private GameObject goExplosion;

	void Start () {
		setup();
		StartCoroutine(cActivate());
	}

	void setup () {
		effects = Util.utilizer.FindChildByName(transform, "Effects").gameObject;
		goExplosion = Util.utilizer.FindChildByName(transform, "Explosion").gameObject;
		sprtExplosion = Util.utilizer.FindChildByName(transform, "SprtExplosion").gameObject;
		explosion = goExplosion.GetComponent<BaseExplosion>();
		explosion.Duration = Duration + 0.5f;
		explosion.Damage = (int)Damage;

		// The first effect's particle duration is the wait between camera shakes.
		quakingDuration = effects.transform.GetChild(0).GetComponent<ParticleSystem>().duration;
	}

	IEnumerator cActivate () {
		NGUITools.SetActive(sprtExplosion, true);
		TweenAlpha mta = TweenAlpha.Begin(sprtExplosion, 0.1f, 0);
		// The flash starts fading after 0.233 seconds and reaches zero alpha 0.1 seconds later.
		mta.delay = 0.23333333f;
		yield return new WaitForSeconds(0.1f);
		explosion.Explode();
		quaking = true;

		Util.utilizer.DimCover.SetActive(true);
		Vector3 dimLocalPos = Util.utilizer.DimCover.transform.localPosition;
		// z of -200 puts the dim cover at the same depth as the screen flash below.
		dimLocalPos.z = -200;
		Util.utilizer.DimCover.transform.localPosition = dimLocalPos;
		TweenColor.Begin(Util.utilizer.DimCover.GetComponent<UITexture>().gameObject, 0.5f, FlashColor1);
		StartCoroutine(cQuake());
		Util.utilizer.FlashScreen(FlashColor2, 1, -200);

		for (int i = 0; i < effects.transform.childCount; i++) {
			if (effects.transform.GetChild(i).GetComponent<ParticleSystem>() != null) effects.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
		}

		// The explosion rises to local y 590 at constant speed over Duration seconds, and iTween
		// calls finish when it arrives.
		iTween.MoveTo(goExplosion, iTween.Hash("time", Duration, "y", 590, "easetype", "linear", "islocal", true, "oncomplete", "finish", "oncompletetarget", gameObject));
	}

	IEnumerator cQuake () {
		while (quaking) {
			quake(quakingDuration);
			yield return new WaitForSeconds(quakingDuration);
		}
	}

	void quake (float duration) {
		iTween.ShakePosition(Util.utilizer.WorldCamera.gameObject, iTween.Hash("ignoretimescale", false, "time", 1, "x", 0.01f, "y", 0.008f, "islocal", true));
	}

	void finish () {
		quaking = false;
		for (int i = 0; i < effects.transform.childCount; i++) {
			if (effects.transform.GetChild(i).GetComponent<ParticleSystem>() != null) effects.transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
		}
	}
}
