/*
 * Enemy that appears at a random screen side with smoke, runs across along a random iTween path
 * while cycling run frames, and destroys itself when the path finishes. WakeUp calls setup, appear
 * and run in that order. setup builds the frame list and finds children, appear picks the side and
 * sets the direction field the frame loop reads, and run starts both movement and animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Thief1 : BaseEnemy
{
	GameObject eSmoke;
	GameObject body;

	int direction;

	public GameObject QuestionMark;

	BetterList<string> aniRunSequence = new BetterList<string> ();

	void WakeUp () {
		setup ();
		appear ();
		run ();
	}

	void setup () {
		EnemyName = enemyRate.ToString () + " " + EnemyName;
		CurrentHP = HP;
		HPBar = Util.utilizer.FindChildByName (transform, "HPBar").gameObject;
		body = Util.utilizer.FindChildByName (transform, "Body").gameObject;
		eSmoke = Util.utilizer.FindChildByName (transform, "eSmoke").gameObject;

		var aniPrefix = AvatarName;
		// The last character of AvatarName is replaced by 1, 2, 3 and 2, giving a four-frame loop;
		// "abc1" yields abc1, abc2, abc3, abc2.
		aniPrefix = aniPrefix.Substring(0, aniPrefix.Length - 1);
		aniRunSequence.Add (aniPrefix + 1);
		aniRunSequence.Add (aniPrefix + 2);
		aniRunSequence.Add (aniPrefix + 3);
		aniRunSequence.Add (aniPrefix + 2);
	}

	void appear () {
		var startPos = transform.localPosition;
		// RandomRange(0,1) returns 0 or 1, so x is 500 or -500; y falls between 200 and 450.
		startPos.x = (int)(500 - NGUITools.RandomRange(0,1) * 1000);
		startPos.y = (int)(450 - NGUITools.RandomRange(0, 250));
		transform.localPosition = startPos;

		Util.utilizer.fadeInPanel (Util.utilizer.FindChildByName (transform, "Panel").gameObject, fadeDuration * 2, 0);

		if (eSmoke.GetComponent<ParticleSystem>() != null) {
			eSmoke.GetComponent<ParticleSystem> ().Play ();
		}

		// Starting on the right flips the body and makes the thief run left, direction -1.
		if (startPos.x > 0) {
			flipBody (body, false);
			ShowShadow (-1, true, false, 0f, 0.5f);
			direction = -1;
		} else {
			ShowShadow (1, true, false, 0f, 0.5f);
			direction = 1;
		}
	}

	void run () {
		StartCoroutine (cRun ());
	}

	IEnumerator cRun () {
		runAnimation ();
		var startPos = transform.localPosition;
		int direction = 1;
		if (startPos.x > 0) {
			direction = -1;
		}
		var midPos1 = startPos;
		midPos1.x = midPos1.x + direction * NGUITools.RandomRange (200, 350);
		midPos1.y = midPos1.y + 150 - NGUITools.RandomRange (0, 300);
		var midPos2 = startPos;
		midPos2.x = midPos1.x + direction * NGUITools.RandomRange (250, 350);
		midPos2.y = midPos2.y + 150 - NGUITools.RandomRange (0, 300);
		var endPos = startPos;
		// The end point mirrors the start across x = 0. For a start at 500, midPos1 lands at x 150
		// to 300 and midPos2 at -200 to 50.
		endPos.x = -1 * startPos.x;
		endPos.y = endPos.y + 175 - NGUITools.RandomRange (0, 350);

		Vector3[] path;

		if (NGUITools.RandomRange (0, 1) == 0) {
			path = new Vector3[] {startPos, midPos1, midPos2, endPos};
		} else {
			path = new Vector3[] {startPos, midPos2, endPos};
		}

		SimpleMove (startPos, iTween.Hash ("movetopath", false, "path", path, "time", AppearDuration, "easetype", "linear", "islocal", true, "position", endPos, "oncomplete", "autoDestroy"));

		// The thief becomes hittable half a second after it starts moving.
		yield return new WaitForSeconds (0.5f);
		CanBeHit = true;
	}

	void runAnimation () {
		StartCoroutine (cRunAnimation (0));
	}

	IEnumerator cRunAnimation(int aniIndex) {
		// Each call shows one frame for 1/15 s and waits out any freeze. It then starts itself
		// again with the next index, wrapping to 0 and playing a step sound after the last frame.
		if (aniIndex < aniRunSequence.size) {
			if (CurrentHP > 0) {
				ChangeAvatar (aniRunSequence [aniIndex], true);
				yield return new WaitForSeconds (0.06666667f);
				while (Frozen) yield return null;
				var animationIndex = 0;
				if (aniIndex + 1 < aniRunSequence.size) {
					animationIndex = aniIndex + 1;
				} else {
					playStep ();
				}
				// Passing x = ±600 on the running side stops the loop, makes the thief unhittable
				// and fades it out.
				switch (direction) {
				case -1:
					if (transform.localPosition.x <= -600) {
						CanBeHit = false;
						Fade ("out");
					} else {
						StartCoroutine (cRunAnimation (animationIndex));
					}
					break;
				case 1:
					if (transform.localPosition.x >= 600) {
						CanBeHit = false;
						Fade ("out");
					} else {
						StartCoroutine (cRunAnimation (animationIndex));
					}
					break;
				}
			} else {
				// Once HP is gone the loop ends; the smoke stop sits inside the QuestionMark
				// check.
				if (QuestionMark != null) {
					NGUITools.SetActive (QuestionMark, false);
					if (eSmoke.GetComponent<ParticleSystem>() != null) {
						eSmoke.GetComponent<ParticleSystem> ().Stop ();
					}
				}
			}
		}
	}

	void autoDestroy () {
		Destroy (gameObject);
	}

	void playStep () {
		// Resources.Load is called for every step; the volume is 0.8 times the global sound size.
		AudioClip soundStep = (AudioClip) Resources.Load("Sounds/common/bonus_step", typeof(AudioClip));
		if (soundStep != null) {
			NGUITools.PlaySound (soundStep, 0.8f * Util.utilizer.soundSize);
		}
	}
}
