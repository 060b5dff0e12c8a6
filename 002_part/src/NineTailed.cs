/*
 * Runs a fox enemy that drops straight down from the top to the player's line, hits once on
 * arrival and then removes itself. setup places the fox and starts a 2.5 s linear tween whose
 * completion calls attack. setup also prepares the attack sprite name that raise switches to at
 * 1.2 s. attack fades the panel, and its callback selfDestroy hides the trail and destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

public class NineTailed : BaseEnemy {
	private GameObject sprtAttack;
	private string attackPrefix;
	public GameObject eGlow;
	public GameObject eRaise;
	public GameObject eHitTarget;
	private GameObject panel;
	private float movingTime = 2.5f;
	
	private void WakeUp () {
		setup();
		Invoke("raise", 1.2f);
	}
	
	private void setup () {
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;
		sprtAttack = Util.utilizer.FindChildByName(transform, "SprtAttack").gameObject;
		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		panel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		moveSpeed = Mathf.Sqrt((Mathf.Pow(baseMoveSpeed * (800f / Screen.width), 2) + (Mathf.Pow(baseMoveSpeed * (1200f / Screen.height), 2))))/3;
		
		transform.localPosition = new Vector3(230 - NGUITools.RandomRange(0, 460), 700, 0f);
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 0.7f, 0f);
		float toYPos = -600;
		if (transform.root.GetComponent<Battle>() != null) {
			// The target y is the local y of the hit area's grandparent; -600 is used when there
			// is no Battle.
			toYPos = transform.root.GetComponent<Battle>().HitArea.transform.parent.parent.localPosition.y;
		}
		Vector3 toPos = new Vector3(transform.localPosition.x, toYPos, transform.localPosition.z);
		iTween.MoveTo(
			gameObject, 
			iTween.Hash("time", movingTime, "position", toPos, "islocal", true, "easetype", "linear", "oncomplete", "attack", "oncompletetarget", gameObject)
		);
		
		// Read from the sprite already set on SprtAttack; higher spawn levels add "_2" here and
		// use the "2_" avatar variant.
		attackPrefix = ((UISprite)sprtAttack.GetComponent(typeof(UISprite))).spriteName;
		
		string avatarWithoutLastNumber = AvatarName.Substring(0, AvatarName.Length - 1);
		if (spawnLevel > 0) {
			avatarWithoutLastNumber += "2_";
			ChangeAvatar(avatarWithoutLastNumber + "1", true);
			attackPrefix += "_2";
		}
		StartCoroutine("cIsVulnerable");
	}
	
	private IEnumerator cIsVulnerable () {
		yield return new WaitForSeconds(0.5f);
		CanBeHit = true;
	}
	
	private void raise () {
		if (CurrentHP > 0) {
			((ParticleSystem)eRaise.GetComponent(typeof(ParticleSystem))).Play();
			ChangeAvatar(attackPrefix, false);
		}
	}
	
	private void attack () {
		if (transform.root.GetComponent<Battle>() != null && CurrentHP > 0 && !transform.root.GetComponent<Battle>().Over) {
			causeDamage(1f);
			((ParticleSystem)eHitTarget.GetComponent(typeof(ParticleSystem))).Play();
		}
		// The fade and removal run even when no damage was dealt.
		TweenAlpha ta = TweenAlpha.Begin(panel, 0.3f, 0);
		ta.callWhenFinished = "selfDestroy";
		ta.eventReceiver = gameObject;
	}
	
	private void selfDestroy () {
		if (Util.utilizer.FindChildByName(transform, "Trail") != null) {
			NGUITools.SetActive(Util.utilizer.FindChildByName(transform, "Trail").gameObject, false);
		}
		Destroy(gameObject, 0.2f);
	}
	
	private void Update () {
		// Hides the trail as soon as HP drops to zero while the trail is still active.
		if (Util.utilizer.FindChildByName(transform, "Trail") != null && Util.utilizer.FindChildByName(transform, "Trail").gameObject.activeSelf) {
			if (CurrentHP <= 0) {
				NGUITools.SetActive(Util.utilizer.FindChildByName(transform, "Trail").gameObject, false);
			}
		}
	}
}
