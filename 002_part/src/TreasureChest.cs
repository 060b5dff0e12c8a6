/*
 * Bonus-stage chest: a stage/bonus banner and a Ready/Go announcement play first, then the chest
 * appears near the centre. The banner runs as a chain of iTween oncomplete callbacks on this
 * object: moveIn, slowDown, moveOut and getReady. Coroutines then announce the texts and end in
 * removePopup, which shows the chest and starts the battle clock counting down AppearDuration
 * seconds. The clock's callback is vanish; if HP reaches zero first, Update stops the clock
 * instead.
 */
using UnityEngine;
using System.Collections;

public class TreasureChest : BaseEnemy
{	
	GameObject eAppear;
	GameObject eSpiral;

	[HideInInspector]
	public DigitalClock Clock;

	GameObject popup;
	GameObject sprtPopupBackground;
	GameObject sprtPopupBonus;
	GameObject sprtPopupGo;
	GameObject sprtPopupReady;
	GameObject sprtPopupStage;

	void WakeUp () {
		setupWidgets ();
		StartCoroutine (cPopup ());
	}

	void setupWidgets () {
		EnemyName = enemyRate.ToString () + " " + EnemyName;
		CurrentHP = HP;
		HPBar = Util.utilizer.FindChildByName (transform, "HPBar").gameObject;
		eAppear = Util.utilizer.FindChildByName (transform, "eAppear").gameObject;
		eSpiral = Util.utilizer.FindChildByName (transform, "eSpiral").gameObject;
		popup = Util.utilizer.FindChildByName (transform, "Popup").gameObject;
		sprtPopupBackground = Util.utilizer.FindChildByName (transform, "SprtPopupBackground").gameObject;
		sprtPopupBonus = Util.utilizer.FindChildByName (transform, "SprtPopupBonus").gameObject;
		sprtPopupGo = Util.utilizer.FindChildByName (transform, "SprtPopupGo").gameObject;
		sprtPopupReady = Util.utilizer.FindChildByName (transform, "SprtPopupReady").gameObject;
		sprtPopupStage = Util.utilizer.FindChildByName (transform, "SprtPopupStage").gameObject;

		avatarNamePrefix = AvatarName;

		// The clock is set up only when the root has a Battle; otherwise Clock stays null and
		// cAppear never makes the chest hittable.
		if (transform.root.GetComponent<Battle>() != null) {
			Clock = transform.root.GetComponent<Battle>().Clock;
			Clock.PlayOnAwake = false;
			Clock.TimeUnit = DigitalClock.Units.second;
			Clock.ClockWard = DigitalClock.ClockWards.down;
			Clock.Duration = AppearDuration;
			Clock.Owner = gameObject;
			Clock.CallBack = "vanish";			
		}
	}

	IEnumerator cPopup () {
		yield return new WaitForSeconds (1.8f);
		popupStart ();
		GetComponent<AudioSource> ().Play();
	}

	void popupStart () {
		moveIn (sprtPopupStage);
		moveIn (sprtPopupBonus);
		// The background fades in and grows to full height 0.21 s after both banners start
		// sliding.
		var tweener = TweenAlpha.Begin (sprtPopupBackground, 0.05f, 1);
		tweener.delay = 0.21f;
		iTween.ScaleTo (sprtPopupBackground, iTween.Hash ("time", 0.1f, "y", 1, "islocal", true, "delay", 0.21f));
	}

	void moveIn (GameObject moveTarget) {
		var tweener = TweenAlpha.Begin (moveTarget, 0.1f, 1);
		tweener.delay = 0.1f;

		var pos = moveTarget.transform.localPosition;

		// A banner at x = 300 eases to 10. slowDown then drifts it to -10 over 1.8 s, and moveOut,
		// seeing x below zero, sends it off to -600.
		if (moveTarget.transform.localPosition.x > 0) {
			pos.x = 10;
		} else {
			pos.x = -10;
		}

		// oncompleteparams passes the banner on, so each next step moves the same object.
		iTween.MoveTo(moveTarget, iTween.Hash("easetype", "easeoutquad", "position", pos, "time", 0.2f, "islocal", true, "delay", 0.1f
			,"oncomplete", "slowDown", "oncompleteparams", moveTarget, "oncompletetarget", gameObject));
	}

	void slowDown (GameObject moveTarget) {
		var pos = moveTarget.transform.localPosition;
		if (moveTarget.transform.localPosition.x > 0) {
			pos.x = -10;
		} else {
			pos.x = 10;
		}

		iTween.MoveTo(moveTarget, iTween.Hash("easetype", "easeinquad", "position", pos, "time", 1.8f, "islocal", true
			, "oncomplete", "moveOut", "oncompleteparams", moveTarget, "oncompletetarget", gameObject));
	}

	void moveOut (GameObject moveTarget) {
		var tweener = TweenAlpha.Begin (moveTarget, 0.1f, 0);
		tweener.delay = 0.05f;

		var pos = moveTarget.transform.localPosition;
		if (moveTarget.transform.localPosition.x > 0) {
			pos.x = 600;
		} else {
			pos.x = -600;
		}

		iTween.MoveTo (moveTarget, iTween.Hash ("easetype", "easeinquad", "position", pos, "time", 0.3f, "islocal", true
			, "oncomplete", "getReady", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Both banners reach getReady, so this flag lets only the first start the announcement.
	/// </summary>
	bool announced;

	void getReady () {
		if (!announced) {
			announced = true;
			StartCoroutine (cGetReady ());
		}
	}

	IEnumerator cGetReady () {
		yield return new WaitForSeconds (0.1f);
		announce (sprtPopupReady);
		yield return new WaitForSeconds (1.2f);
		announce (sprtPopupGo);
		yield return new WaitForSeconds (1.2f);

		var tweener = TweenAlpha.Begin (sprtPopupBackground, 0.14f, 0);
		tweener.delay = 0f;

		// Squashing the background to 10% height ends in removePopup.
		iTween.ScaleTo (sprtPopupBackground, iTween.Hash ("time", 0.15f, "y", 0.1f, "islocal", true
			, "oncomplete", "removePopup", "oncompletetarget", gameObject));
	}

	void announce (GameObject goText) {
		StartCoroutine (cAnnounce(goText));
	}

	IEnumerator cAnnounce (GameObject goText) {
		// The scale is stored before the fivefold enlargement so the tween can shrink the text
		// back to it.
		var scale = goText.transform.localScale;

		goText.transform.localScale = goText.transform.localScale * 5;

		var tweener = TweenAlpha.Begin (goText, 0.1f, 1);
		tweener.delay = 0.05f;

		iTween.ScaleTo (goText, iTween.Hash ("time", 0.15f, "scale", scale, "islocal", true));
		yield return new WaitForSeconds (1.0f);
		TweenAlpha.Begin(goText, 0.1f, 0);
	}

	void removePopup () {
		if (popup != null) {
			Destroy(popup);
		}
		// The chest goes to x 0 and a random y from 0 to 120, keeping its z.
		transform.localPosition = new Vector3(0, NGUITools.RandomRange(0,120), transform.localPosition.z);
		StartCoroutine (cAppear ());
	}

	IEnumerator cAppear () {
		eAppear.GetComponent<ParticleSystem> ().Play ();
		eSpiral.GetComponent<ParticleSystem> ().Play ();

		Util.utilizer.fadeInPanel (Util.utilizer.FindChildByName (transform, "Panel").gameObject, 0.8f, 0.5f);

		yield return new WaitForSeconds (0.2f);
		if (Clock != null) {
			NGUITools.SetActiveSelf (Clock.gameObject, true);
			Clock.SendMessage ("setup");
			// The clock sits 250 units above the chest; the clock starts, and the chest becomes
			// hittable, 0.5 s later.
			Clock.transform.localPosition = new Vector3 (-50, transform.localPosition.y + 250, 0);

			yield return new WaitForSeconds (0.5f);
			Clock.Activate ();
			CanBeHit = true;
		}
	}

	void vanish () {
		StartCoroutine (cVanish ());
	}

	IEnumerator cVanish () {
		yield return new WaitForSeconds (0.1f);
		// An already unhittable chest is left as is; otherwise it fades out over 0.8 s and
		// autoDestroy runs when the fade ends.
		if (CanBeHit) {
			CanBeHit = false;
			fadeDuration = 0.8f;
			eAppear.GetComponent<ParticleSystem> ().emissionRate = 2;
			eAppear.GetComponent<ParticleSystem> ().Play ();
			TweenAlpha mTweenAlpha = TweenAlpha.Begin (Util.utilizer.FindChildByName (transform, "Panel").gameObject, 0.8f, 0);
			mTweenAlpha.callWhenFinished = "autoDestroy";
			mTweenAlpha.eventReceiver = gameObject;
		}
	}

	void autoDestroy () {
		if (transform.root.GetComponent<Battle>() != null) {
			transform.root.GetComponent<Battle>().NextLevel();
		}

		// The object stays for 2 s before it is destroyed.
		Destroy (gameObject, 2);
		NGUITools.SetActiveSelf (Clock.gameObject, false);
	}

	void OnTriggerEnter (Collider collider) {
		// The shake needs both a BaseWeapon and an AllyWeapon-type BaseItem on the collider, while
		// the chest is hittable.
		if (collider.GetComponent<BaseWeapon>() != null && collider.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon && CanBeHit) {
			iTween.ShakePosition (gameObject, iTween.Hash ("time", 1, "x", 2, "y", 2, "islocal", true));
		}
	}

	string avatarNamePrefix;
	bool boundCallBackSent;

	void Update () {
		// boundCallBackSent lets this run once: the avatar switches to the prefix plus 1 and the
		// clock gets Stop.
		if (CurrentHP <= 0 && !boundCallBackSent) {
			boundCallBackSent = true;
			ChangeAvatar (avatarNamePrefix + 1, false);
			Clock.SendMessage ("Stop");
		}
	}
}
