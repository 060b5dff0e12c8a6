/*
 * Runs a boss that alternates between standing, wandering while firing, and a fox transformation
 * that releases nine hearts and then spawns nine NineTailed enemies through the Battle before
 * reappearing. Control runs as a loop. standStill starts a random pause that picks either move or
 * the transformation. move returns to standStill when its iTween path completes. The
 * transformation chains tween callbacks (heartsUp, foxesUp) and coroutines until cSpawnFoxes calls
 * standStill again. currentBehavior is shared state: it decides whether cAttack keeps firing and
 * whether standStill swaps the avatar frame.
 */
using UnityEngine;
using System.Collections;

public class Boss9 : BaseEnemy {
	private GameObject panel;
	private GameObject body;
	private GameObject sprtWhiteForm;
	private GameObject eAppear;
	private GameObject eFoxUp;
	public GameObject NineTailed;
	public GameObject Hearts;
	
	/// <summary>
	/// AvatarName without its last character; frame numbers "1" (standing), "2" (moving) and "3"
	/// (transforming) are appended to it.
	/// </summary>
	private string avatarNamePrefix;
	/// <summary>
	/// Starts as Move rather than StandStill, so the first standStill call sees a change and sets
	/// the standing frame.
	/// </summary>
	private behaviors currentBehavior = behaviors.Move;
	private enum behaviors {
		StandStill,
		Move,
		FoxUp
	}
	
	private bool isInitial = true;
	/// <summary>
	/// Captured in setup; squad members reappear here instead of at the fixed solo spot.
	/// </summary>
	private Vector3 initPos;
	
	private void WakeUp () {
		setup();
	}
	
	private void setup () {
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;

		body = Util.utilizer.FindChildByName(transform, "Body").gameObject;
		panel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		sprtWhiteForm = Util.utilizer.FindChildByName(transform, "SprtWhiteForm").gameObject;
		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		eAppear = Util.utilizer.FindChildByName(transform, "eAppear").gameObject;
		eFoxUp = Util.utilizer.FindChildByName(transform, "eFoxUp").gameObject;

		avatarNamePrefix = AvatarName.Substring(0, AvatarName.Length - 1);

		moveSpeed = baseMoveSpeed;
		initPos = transform.localPosition;
		StartCoroutine(cAppear());
	}
	
	private IEnumerator cAppear () {
		yield return new WaitForSeconds(2f);

		if (spawnLevel > 0) {
			// Changes every later frame name, e.g. prefix + "2_1" instead of prefix + "1".
			avatarNamePrefix += "2_";
			ChangeAvatar(avatarNamePrefix + "1", true);
		}
		
		Vector3 appearPos = transform.localPosition;
		if (InSquad) {
			appearPos = initPos;
		} else {
			appearPos = new Vector3(0f, 400f, 0f);
		}
		
		appearAt(appearPos);
		
		yield return new WaitForSeconds(1.5f);
		ShowShadow(1f, isInitial);
		isInitial = false;
		standStill();
	}
	
	private void appearAt (Vector3 localPos) {
		transform.localPosition = localPos;
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 0.7f, 0.4f);
		eAppear.GetComponent<ParticleSystem>().Play();
	}
	
	private void standStill () {
		if (currentBehavior != behaviors.StandStill) {
			currentBehavior = behaviors.StandStill;
			ChangeAvatar(avatarNamePrefix + "1", true);
		}

		// Hits are accepted again here, which ends the immunity set in cFoxTransform.
		CanBeHit = true;
		repositionZ();
		StartCoroutine(cStandStill());
	}
	
	private IEnumerator cStandStill () {
		// The pause shrinks as Speed grows; the loop below then keeps the boss idle for as long as
		// the battle is over.
		yield return new WaitForSeconds(NGUITools.RandomRange(2,5)/(10*Speed));
		while (transform.root.GetComponent<Battle>().Over) {
			yield return null;
		}
		// RandomRange is inclusive, so 0..16 (17 of 21 outcomes) moves and 17..20 (4 of 21)
		// transforms.
		int randomBehavior = NGUITools.RandomRange(0, 20);
		if (randomBehavior <= 16) {
			if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over) {
				move();
			}
		} else {
			if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over) {
				foxTransform();
			}
		}
	}
	
	private void move () {
		currentBehavior = behaviors.Move;
		ChangeAvatar(avatarNamePrefix + "2", true);
		Vector3 toPos = transform.localPosition;
		// The target x lies in -230..230 and y in 0..300; the flip below runs only when the sign
		// of the body's x scale points away from the target.
		toPos.x = (230) - NGUITools.RandomRange(0, 460);
		toPos.y = NGUITools.RandomRange(0, 300);
		if (toPos.x > transform.localPosition.x) {
			if (body.transform.localScale.x > 0) {
				flipBody(body, false);
			}
		} else if (body.transform.localScale.x < 0) {
			flipBody(body, false);
		}
		
		// On arrival, standStill sets StandStill, which ends the cAttack loop started next.
		iTween.MoveTo(gameObject, iTween.Hash("speed", moveSpeed, "position", toPos, "easetype", "linear", "islocal", true, "oncomplete", "standStill", "oncompletetarget", gameObject));
		StartCoroutine(cAttack());
	}


	
	/// <summary>
	/// Fires, waits ShotDelay/Speed, then restarts itself; it stops at the first check that finds
	/// the boss dead, the battle over or the behavior no longer Move.
	/// </summary>
	private IEnumerator cAttack () {
		if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over && currentBehavior == behaviors.Move) {
			Attack(0, 0f, 0f, true);
			yield return new WaitForSeconds(ShotDelay/Speed);
			StartCoroutine(cAttack());
		}
	}
	

	private void foxTransform () {
		StartCoroutine(cFoxTransform());
	}
	
	private IEnumerator cFoxTransform () {
		// The one-second delay means a death cancels the transformation silently, while an ended
		// battle sends the boss back to standing.
		yield return new WaitForSeconds(1f);
		if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0) {
			if (!transform.root.GetComponent<Battle>().Over) {
				CanBeHit = false;
				HideShadow();
				currentBehavior = behaviors.FoxUp;
				ChangeAvatar(avatarNamePrefix + "3", true);

				NGUITools.SetActiveSelf(sprtWhiteForm, true);
				// The white form fades in over 0.5 s and then calls heartsUp, while hearts spawn
				// in parallel.
				TweenAlpha mta = TweenAlpha.Begin(sprtWhiteForm, 0.5f, 1);
				mta.callWhenFinished = "heartsUp";		
				mta.eventReceiver = gameObject;
				StartCoroutine(cSpawnHearts());
			} else {
				standStill();
			}
		}
	}
	
	private void heartsUp () {
		if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0) {
			if (!transform.root.GetComponent<Battle>().Over) {
				NGUITools.SetActiveSelf(SprtAvatar.gameObject, false);
				eFoxUp.GetComponent<ParticleSystem>().Play();
				// Fading the whole panel hides the boss while the foxes spawn; foxesUp restores
				// the sprites, but the panel stays invisible until appearAt fades it back in.
				TweenAlpha mta = TweenAlpha.Begin(panel, 0.5f, 0);
				mta.callWhenFinished = "foxesUp";		
				mta.eventReceiver = gameObject;
				
			} else {
				// The battle ended mid-transformation, so the white form is undone and the boss
				// returns to standing.
				sprtWhiteForm.GetComponent<UISprite>().alpha = 0;
				ChangeAvatar(avatarNamePrefix + "1", true);
				NGUITools.SetActiveSelf(sprtWhiteForm, false);
				standStill();
			}
		}
	}
	
	private IEnumerator cSpawnHearts () {
		for (int i = 0; i < 9; i++) {
			yield return new WaitForSeconds(NGUITools.RandomRange(5, 8)/100f);
			if (Hearts != null) {
				GameObject heart = NGUITools.AddChild(transform.parent.gameObject, Hearts);
				// Nine hearts, 0.05 to 0.08 s apart, are placed within x -90..90 and y -110..50 of
				// the boss.
				heart.transform.localPosition = transform.localPosition + new Vector3(90 - NGUITools.RandomRange(0, 180), 50 - NGUITools.RandomRange(0, 160), 0);

				// The divisor is 8 × (1.0..3.0), i.e. 8..24; with moveSpeed 240 a heart rises at
				// 10 to 30 units per second after a 0.4 s delay.
				iTween.MoveTo(heart, iTween.Hash("delay", 0.4f, "speed", moveSpeed/(8 * NGUITools.RandomRange(10,30)/10f), "y", 800, "islocal", true));

				Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(heart.transform, "Panel").gameObject, 0.3f, 0);
				AnimationSimpleZoomInOut zoomInOutScript = heart.AddComponent<AnimationSimpleZoomInOut>();
				zoomInOutScript.ZoomRate = 2f;
				eAutoDestroy autoDestroyScript = heart.AddComponent<eAutoDestroy>();
				autoDestroyScript.WillFadeOut = true;
				autoDestroyScript.DestroyDelay = 0f;
				autoDestroyScript.FadeDelay = 1.2f;
			}
		}
	}
	
	private void foxesUp () {
		if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0) {
			NGUITools.SetActiveSelf(SprtAvatar.gameObject, true);
			sprtWhiteForm.GetComponent<UISprite>().alpha = 0;
			ChangeAvatar(avatarNamePrefix + "1", true);
			NGUITools.SetActiveSelf(sprtWhiteForm, false);
			if (!transform.root.GetComponent<Battle>().Over) {
				StartCoroutine(cSpawnFoxes());
			} else {
				// heartsUp faded the panel out; with no foxes to come the boss is shown again here.
				TweenAlpha.Begin(panel, 0f, 1);
				standStill();
			}
		}
	}
	
	private IEnumerator cSpawnFoxes () {
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < 9; i++) {
			if (NineTailed != null) {
				// Nine spawns 0.8 s apart; with NineTailed unset the loop runs through without
				// waiting.
				transform.root.GetComponent<Battle>().SpawnEnemy(NineTailed);
				yield return new WaitForSeconds(0.8f);
			}	
		}
		yield return new WaitForSeconds(2.2f);
		Vector3 nextRandomPos = transform.localPosition;
		// Reappears near the top middle at x -50..50 and y 100..200, stays immune for another 1.5
		// s, then stands again.
		nextRandomPos.x = (50) - NGUITools.RandomRange(0, 100);
		nextRandomPos.y = NGUITools.RandomRange(100, 200);
		appearAt(nextRandomPos);
		yield return new WaitForSeconds(1.5f);
		standStill();
	}
	
	private void Update () {
		repositionZ();
	}
}
