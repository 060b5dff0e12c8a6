/*
 * Enemy that pops out of the ground Steps times, each time lower, then attacks at the hit area by
 * spraying copies of its body. Raise starts it. Each cycle runs show, then cShow, which waits
 * AppearDuration, then hide, then cHide, which moves it down and calls show again while step stays
 * above zero. At zero cHide moves it to the hit area and attacks; the next cHide after that
 * destroys it.
 */
using UnityEngine;

public class TreeMonster : BaseEnemy {

	GameObject sprtCrack;
	GameObject body;

	public int Steps = 5;

	float speed = 3;

	int step;
	float stepDistance;
	bool isAttacking;
	bool selfDestroying;

	public void Raise () {
		setupWidgets ();
		show ();
		if (Util.utilizer.FindChildByName (transform, "eRaise") != null) {
			// Stopping before playing restarts the effect from its start.
			Util.utilizer.FindChildByName (transform, "eRaise").GetComponent<ParticleSystem> ().Stop ();
			Util.utilizer.FindChildByName (transform, "eRaise").GetComponent<ParticleSystem> ().Play ();
		}
	}

	void setupWidgets () {
		EnemyName = enemyRate.ToString () + " " + EnemyName;
		CurrentHP = HP;
		HPBar = Util.utilizer.FindChildByName (transform, "HPBar").gameObject;
		sprtCrack = Util.utilizer.FindChildByName (transform, "SprtCrack").gameObject;
		body = Util.utilizer.FindChildByName (transform, "Body").gameObject;

		step = Steps;
		// At y = 400 with Steps 5, each step is 200 units.
		stepDistance = (transform.localPosition.y + 600) / Steps;
	}

	void show () {
		CanBeHit = true;
		// Since show decrements step, Steps 5 shows it at steps 4, 3, 2, 1 and 0 before the
		// attack.
		step--;
		Util.utilizer.fadeInPanel (Util.utilizer.FindChildByName (transform, "Panel").gameObject, 0.01f, 0);
		showTooth (body);
		var crackTweener = TweenAlpha.Begin (sprtCrack, 0.03f, 1);
		crackTweener.delay = 0.04f;
	}

	void showTooth (GameObject tooth) {
		playPike ();
		iTween.ScaleTo (tooth, iTween.Hash ("time", 0.1f, "scale", new Vector3 (1, 1, 1), "islocal", true));
		var alphaTweener = TweenAlpha.Begin (Util.utilizer.FindChildByName (tooth.transform, "SprtAvatar").gameObject, 0.06f, 1);
		alphaTweener.delay = 0.03f;

		StartCoroutine (cShow (tooth));
	}

	AudioClip pikeSound;
	void playPike () {
		if (pikeSound == null) {
			// The clip is loaded once and then reused.
			pikeSound = (AudioClip) Resources.Load("Sounds/common/root_pike", typeof(AudioClip));
		}
		if (pikeSound != null) {
			NGUITools.PlaySound (pikeSound, 0.8f * Util.utilizer.soundSize);
		}
	}

	System.Collections.IEnumerator cShow (GameObject tooth) {
		yield return new WaitForSeconds (AppearDuration + 0.1f);
		while (Frozen) yield return null;

		// Hiding also waits while the battle is Over.
		if (transform.root.GetComponent<Battle>() != null) {
			while (transform.root.GetComponent<Battle>().Over) yield return null;
		}

		if (CurrentHP > 0) {
			hide (tooth);
		}
	}

	void hide (GameObject tooth) {
		NGUITools.SetActiveSelf (HPBar, false);
		CanBeHit = false;
		hideTooth (tooth);
		var crackTweener = TweenAlpha.Begin (sprtCrack, 0.2f, 0);
		crackTweener.delay = 0.05f;
	}

	void hideTooth (GameObject tooth) {
		iTween.ScaleTo (tooth, iTween.Hash ("time", 0.1f, "scale", new Vector3 (0.7f, 0.1f, 1), "islocal", true));

		if (Util.utilizer.FindChildByName (tooth.transform, "SprtAvatar").GetComponent<TweenColor> () != null) {
			ResetColor ();
			Destroy (Util.utilizer.FindChildByName (tooth.transform, "SprtAvatar").GetComponent<TweenColor> ());
		}

		var alphaTweener = TweenAlpha.Begin (Util.utilizer.FindChildByName (tooth.transform, "SprtAvatar").gameObject, 0.06f, 0);
		alphaTweener.delay = 0.03f;

		StartCoroutine (cHide ());

	}

	System.Collections.IEnumerator cHide () {
		yield return new WaitForSeconds (1 / speed);
		while (Frozen) yield return null;

		if (step > 0) {
			var nextPos = transform.localPosition;
			nextPos.x = (int)(200 - NGUITools.RandomRange(0, 400));

			// With stepDistance 200, step 4 gives y from 180 to 220 and step 1 gives -420 to -380.
			nextPos.y = (int)(step * stepDistance - 600 + 20 - NGUITools.RandomRange(0,40));

			transform.localPosition = nextPos;

			yield return null;
			while (Frozen) yield return null;

			if (CurrentHP > 0) {
				show ();
			}
		} else {
			if (!isAttacking) {
				isAttacking = true;
				// Without a Battle the attack happens at y = -603.
				float destinationY = -603;
				if (transform.root.GetComponent<Battle> () != null) {
					destinationY = transform.root.GetComponent<Battle> ().HitArea.transform.parent.parent.localPosition.y;
				}
				transform.localPosition = new Vector3 (
					(int)(200 - NGUITools.RandomRange(0, 400))
					, destinationY
					, transform.localPosition.z);

				yield return null;
				while (Frozen) yield return null;

				if (CurrentHP > 0) {
					CanBeHit = false;
					attack ();	
				}
			} else {
				// Reached by every cHide after the attack has begun; the flag keeps the destroy
				// from being scheduled twice.
				if (!selfDestroying) {
					selfDestroying = true;
					Destroy (gameObject, 1);
				}
			}
		}
	}

	void attack () {
		StartCoroutine (cAttack ());
	}

	System.Collections.IEnumerator cAttack () {
		yield return new WaitForSeconds (1 / speed);
		while (Frozen) yield return null;

		// Steps 5 gives (int)7.5 = 7 copies. Each copy sits within ±90 x and ±50 y, is tilted up
		// to ±20 degrees, and deals 1 damage after a delay of 0 to 0.11 s.
		for (int i = 0; i < (int)(Steps * 1.5f); i++) {
			GameObject copiedGB = (GameObject)NGUITools.AddChild (body.transform.parent.gameObject, body);
			copiedGB.transform.localPosition = copiedGB.transform.localPosition + new Vector3 ((int)(90 - NGUITools.RandomRange (0, 180)), (int)(50 - NGUITools.RandomRange (0, 100)), 0);
			copiedGB.transform.localEulerAngles = new Vector3 (0, 0, (int)(20 - NGUITools.RandomRange (0, 40)));
			// Each copy runs its own cShow and hide. Its cHide finds step at 0 with isAttacking
			// set, so the first copy to finish schedules the monster's destruction one second
			// later.
			showTooth (copiedGB);
			yield return new WaitForSeconds (NGUITools.RandomRange (0, 11) / 100f);
			while (Frozen) yield return null;
			causeDamage (1);
		}
	}

	void Update () {
		repositionZ ();
	}
}
