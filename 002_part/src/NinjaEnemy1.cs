/*
 * Runs a ninja enemy that flies in from a side edge along a three-point path, throws a fixed
 * number of attacks while drifting with the background, and then leaves. WakeUp picks either a
 * solo entry with a random target or a squad entry that ends at the object's current position.
 * Either path's completion calls attack, which starts the drift in Update and the throw loop in
 * cAttack.
 */
using UnityEngine;
using System.Collections;

public class NinjaEnemy1 : BaseEnemy {
	public bool IsDisciple;
	/// <summary>
	/// 1 when entering from the right, -1 from the left; passed to ShowShadow.
	/// </summary>
	private float xScale;
	
	AudioClip throwingSound;
	private void WakeUp () {
		setNinjaStats();
		if (!InSquad) {
			StartCoroutine(casualAppear());
		} else {
			StartCoroutine(squadAppear());
		}
	}

	private void setNinjaStats () {
		IsReadyToSpawn = false;
		SpawnMilestone = 0;
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;

		moveSpeed = baseMoveSpeed;
		ChangeAvatar(AvatarName);
	}
	
	private IEnumerator casualAppear () {
		yield return new WaitForSeconds(NGUITools.RandomRange(10,20)/10f);
		float randNum = NGUITools.RandomRange(1, 10);
		Vector3 initPos = transform.localPosition;
		// randNum is 1..10, so 6..10 (half of the rolls) start at the right edge.
		if (randNum > 5) {
			initPos.x = 550;
			xScale = 1;
		} else {
			initPos.x = -550;
			xScale = -1;
			
			flipAvatar();
		}

		if (IsDisciple) {
			initPos.y = NGUITools.RandomRange(50, 150);
		} else {
			initPos.y = NGUITools.RandomRange(250, 550);
		}			
		transform.localPosition = initPos;


		Vector3 toLocalPos = transform.localPosition;
		toLocalPos.x = 300 - NGUITools.RandomRange(0, 600);
		toLocalPos.y -= NGUITools.RandomRange(100, 200);

		// Bezier
		Vector3 midPoint = transform.localPosition;
		midPoint.y += 30;
		// The midpoint is 30 above the start and halfway in x; for example, (550, 400) to (100,
		// 250) gives (325, 430).
		midPoint.x = toLocalPos.x + (transform.localPosition.x - toLocalPos.x)/2;
		
		
		Appear(transform.localPosition, iTween.Hash(
			"movetopath", false, 
			"path", new Vector3[] { transform.localPosition, midPoint, toLocalPos },
			"speed", moveSpeed * 8,
			"easetype", "linear", 
			"islocal", true, 
			"position", toLocalPos, 
			"oncomplete", "attack"
		));
		yield return new WaitForSeconds(0.1f);
		CanBeHit = true;
	}
	
	private IEnumerator squadAppear () {
		yield return new WaitForSeconds(1.5f);
		float randNum = NGUITools.RandomRange(1, 10);
		Vector3 initPos = transform.localPosition;
		if (randNum > 5) {
			initPos.x = 550;
			xScale = 1;
		} else {
			initPos.x = -550;
			xScale = -1;
			flipAvatar();
		}
	
		// Starts 100..200 above its slot; the target below is the unchanged current position, so
		// the ninja lands in its formation slot.
		initPos.y += NGUITools.RandomRange(100, 200);
		
		Vector3 toLocalPos = transform.localPosition;
		
		// Bezier
		Vector3 midPoint = initPos;
		midPoint.y += 30;
		midPoint.x = toLocalPos.x + (initPos.x - toLocalPos.x)/2;
		

		Appear(initPos, iTween.Hash(
			"movetopath", false, 
			"path", new Vector3[] { initPos, midPoint, toLocalPos },
			"speed", moveSpeed * 8,
			"easetype", "linear", 
			"islocal", true, 
			"position", toLocalPos, 
			"oncomplete", "attack"
		));
		yield return new WaitForSeconds(0.1f);
		CanBeHit = true;
	}
	
	private void flipAvatar () {
		Vector3 toScale = Util.utilizer.FindChildByName(transform, "SprtAvatar").localScale;
		toScale.x *= -1;	
		Util.utilizer.FindChildByName(transform, "SprtAvatar").localScale = toScale;
	}
	
	private void attack () {
		gwtw = true;
		ShowShadow(xScale);
		StartCoroutine("cAttack");
	}

	private IEnumerator cAttack () {
		// Spreads the throws over AppearDuration with equal gaps, including one after the last
		// throw. For example, 4 s with AttackRate 3 gives throws at about 1, 2 and 3 s and leaving
		// at 4 s, plus any frozen time. A turn is spent only when a throw actually happens.
		float attackDelay = AppearDuration / (AttackRate + 1);
		int attackTurns = AttackRate;
		while (attackTurns > 0) {
			while (Frozen) {
				yield return null;
			}
			yield return new WaitForSeconds(attackDelay);
			while (Frozen) {
				yield return null;
			}
			if (CurrentHP > 0 && CanAttack) {
				Attack(-1, 0, -20, true);
				attackTurns--;
				if (attackTurns <= 0) {
					while (Frozen) {
						yield return null;
					}
					yield return new WaitForSeconds(attackDelay);
					while (Frozen) {
						yield return null;
					}
					if (CurrentHP > 0 && CanAttack) {
						gwtw = false;
						Disappear("move", true);
					}
				}
			}
		}
	}
	
	private void Update () {
		repositionZ();
		if (gwtw) {
			if (Util.utilizer.MovingBackground != null) {
				// Unlike ExplosionCart1, the ninja's own Speed is not added, and a force of zero
				// does not clear gwtw here.
				gwtwForce = Util.utilizer.BackgroundSpeed - gwtwFactor;
				if (gwtwForce < 0f)
					gwtwForce = 0f;
			}
			transform.Translate(Vector3.down * gwtwForce * Time.deltaTime/12, Space.Self);
		}
	}
	
	private void playSwoosh () {
		if (throwingSound == null) {
			throwingSound = (AudioClip) Resources.Load("Sounds/enemy_throw", typeof(AudioClip));
		}
		if (throwingSound != null) {
			NGUITools.PlaySound(throwingSound, 0.8f*Util.utilizer.soundSize);
		} else {
		}
	}
	

}
