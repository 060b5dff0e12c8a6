/*
 * Controls the first boss as a loop: it rolls in storm form to a point, becomes hittable in normal
 * form, waits, picks a new spot and rolls again. Each roll also fires an attack. Tween callbacks
 * link the steps: RollTo's move completes into BackToNormal, whose fade completes into
 * disableStorm, which starts newMove, rollTo and RollTo again. The loop stops because RollTo and
 * flip do nothing once CurrentHP reaches zero. Coroutines wait while Frozen is set.
 */
using UnityEngine;
using System.Collections;

public class Boss1 : BaseEnemy {
	
	private Vector3 movingSpeed;
	
	public int MaxNumShuriken = 5;
	
	private int direction = 1;
	
	private GameObject sprtStormForm;
	private GameObject sprtNormalForm;
	private GameObject pbHPBar;
	
	private Vector3 initPos;
	
	private bool isInitial = true;
	
	private void WakeUp(){
		setup();

		initPos = transform.localPosition;

		// Starts far above the screen; appear waits 2.4 seconds and then rolls down to the
		// remembered position, or to (0,300) if the boss is not in a squad.
		transform.localPosition = new Vector3(0,1200f,0);
		StartCoroutine("appear");
	}
	
	private void setup(){
		EnemyName		= enemyRate.ToString() + " " + EnemyName;
		CurrentHP 		= HP;
		
		weaponForce.y = -30f;
		angleFactor = 5f;
		
		ShowShadow(1f, isInitial, true, 0, 0.5f);
		
		// Only the first ShowShadow call gets a true isInitial.
		isInitial = false;
		
		sprtStormForm	= Util.utilizer.FindChildByName(transform, "SprtStormForm").gameObject;
		sprtNormalForm	= Util.utilizer.FindChildByName(transform, "SprtAvatar").gameObject;
		pbHPBar			= Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
	}
	
	IEnumerator appear(){
		yield return new WaitForSeconds(2.4f);
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, fadeDuration/2f, 0);
		
		if (InSquad) {
			RollTo (initPos);
		} else {
			RollTo (new Vector3(0,300,0)); 
		}
	}
	
	private void RollTo(Vector3 position){
		if (CurrentHP > 0){
			CanBeHit = false;
			
			if (sprtStormForm.GetComponent<TweenAlpha>() != null){
				sprtStormForm.GetComponent<TweenAlpha>().enabled = false;
			}
			
			NGUITools.SetActive(pbHPBar, false);
			
			TweenAlpha turnTween = TweenAlpha.Begin(sprtNormalForm, 0.15f, 0f);
			turnTween.from = 1;
			turnTween.to = 0;
			
			HideShadow(true);
			
			NGUITools.SetActive(sprtStormForm, true);
			
			TweenAlpha turnTween2 = TweenAlpha.Begin(sprtStormForm, 0.07f, 1f);
			turnTween2.from = 0;
			turnTween2.to = 1;
			
			iTween.MoveTo(gameObject, iTween.Hash("time", 0.8f, "position", position, "easetype", "linear", "islocal", true, "oncomplete", "BackToNormal", "oncompletetarget", gameObject));
			// Both sprites rotate by the same amount, so they stay aligned while the storm sprite
			// fades in over the normal one.
			iTween.RotateBy(sprtNormalForm, iTween.Hash("amount", new Vector3(0,0,-10*direction), "islocal", true, "easetype", "linear", "time", 0.8f));
			iTween.RotateBy(sprtStormForm, iTween.Hash("amount", new Vector3(0,0,-10*direction), "islocal", true, "easetype", "linear", "time", 0.8f));
			
		}
	}

	IEnumerator rollTo(Vector3 position){
		while (Frozen){ 
			yield return null;
		}
		
		if (transform.localPosition.x <= position.x){
			if (direction < 0){
				flip();
			} 
		} else {
			if (direction > 0){
				flip();
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		
		while (Frozen){ 
			yield return null;
		}
		
		RollTo(position);
		StartCoroutine(attack());
	}
	
	IEnumerator attack(){
		if (CurrentHP > 0){
			yield return new WaitForSeconds(0.1f);
			while (Frozen){ 
				yield return null;
			}
			
			// Once HP is at or below a fifth of max (200 of 1000), each attack adds one to
			// ShotMultiplier, up to MaxNumShuriken.
			if (CurrentHP <= HP/5f){
				ShotMultiplier++;
				if (ShotMultiplier > MaxNumShuriken){
					ShotMultiplier = MaxNumShuriken;
				}
			}

			Attack(0, 0, -20, true);
		}
	}
	
	private void BackToNormal(){
		NGUITools.SetActive(pbHPBar, true);
		
		if (sprtStormForm.GetComponent<TweenAlpha>() != null){
			sprtStormForm.GetComponent<TweenAlpha>().enabled = false;
		}
		
		TweenAlpha turnTween = TweenAlpha.Begin(sprtNormalForm, 0.2f, 1f);
		turnTween.from = 0;
		turnTween.to = 1;
		
		TweenAlpha turnTween2 = TweenAlpha.Begin(sprtStormForm, 0.07f, 0f);
		turnTween2.from = 1;
		turnTween2.to = 0;
		turnTween2.callWhenFinished = "disableStorm";
		turnTween2.eventReceiver = gameObject;
		
		// The boss cannot be hit again until the storm sprite has faded out and disableStorm runs.
		repositionZ();
	}
	
	private void disableStorm(){
		
		CanBeHit = true;
		
		NGUITools.SetActive(sprtStormForm, false);
		
		ShowShadow(1f, isInitial, true, 0, 0.5f);
		
		// With Speed 1 the pause is 1 to 3 seconds; a higher Speed shortens it.
		float nextMove = (NGUITools.RandomRange(10,30)/(10f*Speed));
		StartCoroutine(newMove(nextMove));
	}
	
	IEnumerator newMove(float delayBeforeNextAttack){
		while (Frozen){ 
			yield return null;
		}
		
		Vector3 desPos = transform.localPosition;
		
		// On either side, the boss moves to x 0 or 240 and switches between the high row (350) and
		// the low row (-100) around y 150. From x exactly 0 it picks a random x from -240 to 240,
		// and a random y only if it was high.
		if (desPos.x < 0){
			int randX = NGUITools.RandomRange(0,1);
			if (desPos.y > 150){
				desPos.y = -100;	
			} else {
				desPos.y = 350;
			}
			desPos.x = randX*240;
		} else if (desPos.x > 0) {
			int randX = NGUITools.RandomRange(0,1);
			if (desPos.y > 150){
				desPos.y = -100;	
			} else {
				desPos.y = 350;
			}
			desPos.x = randX*240;
		} else {
			if (desPos.y > 150){
				desPos.y = 350 - NGUITools.RandomRange(0,450);	
			}
			
			desPos.x = 240 - NGUITools.RandomRange(0,480);
		}
		
		// randFact is 1 or 2. With 2, the boss flips once partway, after a third of the delay;
		// with 1, it waits half the delay and does not flip.
		int randFact = NGUITools.RandomRange(1, 2);
		for (int i = 1; i < randFact; i++){
			
			yield return new WaitForSeconds(delayBeforeNextAttack/(randFact+1));
		
			while (Frozen){ 
				yield return null;
			}
			
			flip();
		}
		
		yield return new WaitForSeconds(delayBeforeNextAttack/(randFact+1));
		
		while (Frozen){ 
			yield return null;
		}

		StartCoroutine(rollTo(desPos));
	}
	
	/// <summary>
	/// Negating the x scale mirrors both sprites, and direction records which way the next roll
	/// spins.
	/// </summary>
	private void flip(){
		if (CurrentHP > 0){
			direction *= -1;
			
			Vector3 scale = sprtNormalForm.transform.localScale;
			scale.x 		*= -1;
			sprtNormalForm.transform.localScale = scale;
				
			scale			= sprtStormForm.transform.localScale;
			scale.x 		*= -1;
			sprtStormForm.transform.localScale = scale;
			
			ShowShadow(-1f, isInitial, false, 0, 0.5f);
		}
	}
}
