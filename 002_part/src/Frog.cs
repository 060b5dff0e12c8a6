/*
 * Runs a hopping enemy that enters at the left or right edge, hops across to the far side and
 * fades out there. Each hop comes from jump, whose tween ends in standStill. standStill either
 * fades the frog out past the edge or starts cBreathe, which plays idle frames and calls jump
 * again while the frog can be hit.
 */
using UnityEngine;
using System.Collections;

public class Frog : BaseEnemy {
	public GameObject QuestionMark;
	private GameObject eSmoke;
	private GameObject body;

	private string avatarPrefix;
	private int direction;

	private bool isInitial = true;

	private void WakeUp () {
		setup();
		appear();
	}

	private void setup () {
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;

		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		body = Util.utilizer.FindChildByName(transform, "Body").gameObject;

		avatarPrefix = AvatarName.Substring(0, AvatarName.Length - 1);
	}
	
	private void appear () {
		Vector3 toLocalPos = transform.localPosition;
		// RandomRange is inclusive, so x is either 600 or -600, and y lies in 250..350.
		toLocalPos.x = 600 - NGUITools.RandomRange(0, 1) * 1200;
		toLocalPos.y = 350 - NGUITools.RandomRange(0, 100);
		transform.localPosition = toLocalPos;

		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, fadeDuration * 2, 0f);
		moveSpeed = 8 * Mathf.Sqrt((Mathf.Pow(baseMoveSpeed * (800f / Screen.width), 2) + (Mathf.Pow(baseMoveSpeed * (1200f / Screen.height), 2))))/3;

		
		if (toLocalPos.x < 0) {
			flipBody(body);
			direction = 1;
		} else {
			ShowShadow(1f, true, false);
			direction = -1;
		}
		jump();
	}
	
	private void jump () {
		playStep();
		HideShadow();
		StartCoroutine(cJump());
		// Each hop covers 160..240 units in the travel direction; starting from 600, roughly six
		// hops pass -600.
		Jump(new Vector3(transform.localPosition.x + direction * ((40 - NGUITools.RandomRange(0, 80)) + 200), transform.localPosition.y, transform.localPosition.z), "standStill", 70);
	}
	
	private IEnumerator cJump () {
		yield return new WaitForSeconds(0.01f);
		if (CanBeHit) {
			ChangeAvatar(avatarPrefix + 3, true);
		}
	}
	
	private void standStill () {
		// Hits are enabled only after the first landing.
		if (isInitial) {
			isInitial = false;
			CanBeHit = true;
		}

		switch(direction) {
			case -1: // From RIGHT
				if (transform.localPosition.x <= -600) {
					CanBeHit = false;
					Fade("out");
				} else {
					StartCoroutine(cBreathe());
				}
				break;
			case 1: // From LEFT
				if (transform.localPosition.x >= 600) {
					CanBeHit = false;
					Fade("out");
				} else {
					StartCoroutine(cBreathe());
				}
				break;
		}
	}
	
	private IEnumerator cBreathe () {
		ChangeAvatar(avatarPrefix + 1, true);
		
		yield return new WaitForSeconds(2f/15);
		while (Frozen) {
			yield return null;
		}
		if (CanBeHit) {
		
			// Plays two or three breaths of frames 1 and 2, each frame lasting 2/15 s and pausing
			// while Frozen.
			int rate = NGUITools.RandomRange(2,3);
			for (int i = 0; i < rate; i++) {
				ChangeAvatar(avatarPrefix + 1, true);

				yield return new WaitForSeconds(2f/15);
				while (Frozen) {
					yield return null;
				}
				if (CanBeHit) {
					ChangeAvatar(avatarPrefix + 2, true);
				}
				
				yield return new WaitForSeconds(2f/15);
				while (Frozen) {
					yield return null;
				}
			}
			if (CanBeHit) {
				jump();
			}
		} else {
			// A frog that has become unhittable stops hopping and hides its question mark.
			if (QuestionMark != null) {
				NGUITools.SetActive(QuestionMark, false);
			}
		}
	}
	
	private void playStep () {
		AudioClip stepSound = (AudioClip) Resources.Load("Sounds/common/bonus_step", typeof(AudioClip));
		if (stepSound != null) {
			NGUITools.PlaySound(stepSound, 0.8f*Util.utilizer.soundSize);
		} else {
		}
	}

}
