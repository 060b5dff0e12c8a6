/*
 * Runs an enemy chain weapon that stretches out from its owner and damages the player on contact.
 * Activate sets the damage from the owner's enemy damage, fades the panel in, starts it spinning
 * and starts lengthening the chain. The chain grows until it is full length or HitTarget is set.
 * CeaseTwirling retracts it at three times the growth rate. When the panel fade ends,
 * finishedTwirling stops the spin, disables the collider and tells the owner "standStill". The box
 * collider is resized on every step so it follows the chain up to the core.
 */
using UnityEngine;
using System.Collections;

public class EnemyChainBlade : BaseWeapon {
	public UISprite Chain;
	public GameObject WeaponCore;
	public GameObject Panel, eXplode;
	public int HitLimit = 5; //<how many time this weapon hit before ceasing twirling 
	public float DamageMultiplier = 1.7f; //<DamageMultiplier of base damage

	private AudioClip electricSound;
	private int hitCount;
	private bool isCeasing = false; //<whether this weapon reaches its hit limit and starts ceasing twirling
	/// <summary>
	/// Each step of 0.015s changes the fill by 0.015, so a full extension from empty takes about 67
	/// steps, roughly one second. Retraction at 0.045 per step takes about 23 steps.
	/// </summary>
	private float lengthenSpeed = 15 / 1000f;
	private float lengthenTimeStep = 15 / 1000f;

	#region Public methods
	public void Activate() {
		HitTarget = false;
		// Damage is truncated to an int; e.g. owner damage 15 × 1.7 = 25.5 gives 25.
		GetComponent<BaseWeapon>().BaseDamage = (int)(Owner.GetComponent<BaseEnemy>().Damage * DamageMultiplier);
		mPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		if (!HitTarget) {
			if (Panel != null) {
				TweenAlpha.Begin(Panel, 0.2f, 1f);
				GetComponent<AnimationSimpleRotate>().Play();
			}
			if (GetComponent<Collider>() != null) {
				GetComponent<Collider>().enabled = true;
			}
			StartCoroutine(cLengthenChain());
		}
	}
	
	private IEnumerator cLengthenChain() {
		// The loop ends once HitTarget is set, either by a hit on the player or by CeaseTwirling.
		while (!HitTarget) {
			yield return new WaitForSeconds(lengthenTimeStep);
			if (Chain != null) {
				if (Chain.fillAmount < 1f) {
					Chain.fillAmount += lengthenSpeed;
					if (WeaponCore != null) {
						// Places the core at the chain tip; e.g. height 400 at fill 0.5 puts the
						// core at y 200.
						WeaponCore.transform.localPosition = new Vector3(WeaponCore.transform.localPosition.x, Chain.height * Chain.fillAmount, WeaponCore.transform.localPosition.z);
					}
					// With the core at y 200, the box is 320 tall and centred at 100, so it spans
					// from -60 to 260 and covers the core as well as the chain.
					GetComponent<BoxCollider>().size = new Vector3(GetComponent<BoxCollider>().size.x, WeaponCore.transform.localPosition.y + 120f, GetComponent<BoxCollider>().size.z);
					GetComponent<BoxCollider>().center = new Vector3(0f, WeaponCore.transform.localPosition.y / 2f, 0f);
				} else {
					CeaseTwirling();
					break;
				}
			}
		}
	}
	
	public void CeaseTwirling() {
		HitTarget = true;
		StartCoroutine(cShortenChain());
	}
	
	private IEnumerator cShortenChain() {
		// The last step can push fillAmount to zero or below, which ends the loop.
		while (Chain.fillAmount > 0f) {
			yield return new WaitForSeconds(lengthenTimeStep);
			Chain.fillAmount -= lengthenSpeed * 3;
			if (WeaponCore != null) {
				WeaponCore.transform.localPosition = new Vector3(WeaponCore.transform.localPosition.x, Chain.height * Chain.fillAmount, WeaponCore.transform.localPosition.z);
			}
			GetComponent<BoxCollider>().size = new Vector3(GetComponent<BoxCollider>().size.x, WeaponCore.transform.localPosition.y, GetComponent<BoxCollider>().size.z);
			GetComponent<BoxCollider>().center = new Vector3(0f, WeaponCore.transform.localPosition.y / 2f, 0f);
		}
		// NGUI calls finishedTwirling on this object when the 0.1s fade ends.
		TweenAlpha mta = TweenAlpha.Begin(Panel, 0.1f, 0f);
		mta.callWhenFinished = "finishedTwirling";
		mta.eventReceiver = gameObject;
	}
	#endregion
	
	#region Private methods
	private void finishedTwirling() {
		HitTarget = false;
		GetComponent<AnimationSimpleRotate>().Stop();
		Owner.SendMessage("standStill", SendMessageOptions.DontRequireReceiver);
		if (GetComponent<Collider>() != null) {
			// Turning off the collider means the retracted blade cannot hit until the next
			// Activate turns it back on.
			GetComponent<Collider>().enabled = false;
		}
	}
	#endregion
	
	#region Triggers&Colliders
	//<hit target
	private void OnTriggerEnter(Collider collider) {
		// Only the player's hit area counts, and only while this enemy weapon can deal damage and
		// the battle still has a living player.
		if (collider.name == "HitArea" && ItemType == ItemTypes.EnemyWeapon && CanCauseDamage && collider.transform.root.GetComponent<Battle>() != null && collider.transform.root.GetComponent<Battle>().PlayerHP > 0 && !collider.transform.root.GetComponent<Battle>().Over) {
			HitTarget = true;
			// The explosion is placed at the core's x and z but at the hit area's height.
			StartCoroutine(cHitExplode(new Vector3(WeaponCore.transform.position.x, transform.root.GetComponent<Battle>().HitArea.transform.position.y, WeaponCore.transform.position.z)));
			iTween.ShakePosition(collider.transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
			collider.transform.root.GetComponent<Battle>().PlayerHP -= Damage;
			playElectric();
			if (!isCeasing) {
				hitCount++;
				// Once the count reaches the limit, the chain retracts and the count restarts;
				// with HitLimit 5, the fifth hit retracts it.
				if (hitCount >= HitLimit) {
					CeaseTwirling();
					hitCount = 0;
				}
			}
			if (collider.transform.root.GetComponent<Battle>().PlayerHP <= 0 && !collider.transform.root.GetComponent<Battle>().Over) {
				collider.transform.root.GetComponent<Battle>().GameOver(true);
				CeaseTwirling();
			}
		}
	}
	#endregion
	
	#region Coroutines
	private IEnumerator cHitExplode(Vector3 atPos) {
		if (eXplode != null) {
			// The upper bound is drawn again each time the loop condition is checked, so the
			// number of bursts varies from hit to hit.
			for (int i = 0; i < NGUITools.RandomRange(2, 4); i++) {
				Transform eChainBladeHit = NGUITools.AddChild(transform.root.GetComponent<Battle>().mPanel, eXplode).transform;
				// Each burst is shifted along x by its index times a random 0.10–0.23, so the
				// first burst sits exactly at the hit point.
				eChainBladeHit.position = atPos + new Vector3(i * NGUITools.RandomRange(10, 23) / 100f, 0f, 0f);
				eChainBladeHit.localEulerAngles = new Vector3(0f, 0f, NGUITools.RandomRange(0, 360));
				for (int j = 0; j < eChainBladeHit.childCount; j++) {
					if (eChainBladeHit.GetChild(j).GetComponent<ParticleSystem>() != null) {
						// Calling Stop before Play restarts the particle system from the start
						// even if it is still playing.
						eChainBladeHit.GetChild(j).GetComponent<ParticleSystem>().Stop();
						eChainBladeHit.GetChild(j).GetComponent<ParticleSystem>().Play();
					}
				}
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
	#endregion
	
	#region Sound
	private void playElectric() {
		// The clip is loaded from Resources again on every hit.
		electricSound = (AudioClip)Resources.Load("Sounds/boss10/electric", typeof(AudioClip));
		if (electricSound != null) {
			NGUITools.PlaySound(electricSound, Util.utilizer.soundSize);
		}
	}
	#endregion
}
