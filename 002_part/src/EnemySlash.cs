using UnityEngine;

/// <summary>
/// Runs an enemy projectile that waits Delay seconds and then moves itself every frame. Init finds
/// the Effects and eXplode children and starts the delay timer, and subclasses call it too. Ally
/// weapons that collide with it add to a hit count weighted by their rigidbody mass, and reaching
/// BreakLimit destroys it. A bomb destroys it at once. Hitting the player's area stops it, plays
/// the explosion, fades the panel, subtracts Damage and later stops all effect emission.
/// </summary>
public class EnemySlash : BaseWeapon {
	public float Delay; //<to achieve some 'wait a little bit and then send out' animation
	public int BreakLimit; //<how many hit the weapon can take before crashing
		
	protected GameObject effects;
	protected Transform eXplode;
	
	private int hitCount; //<record how many time a weapon has been hit, for BreakLimit
	private bool delayed = true, isBeingDestroyed = false;
	
	#region Basic
	private void Start() {
		Init();
	}
	
	/// <summary>
	/// Init expects a child named "Effects" that holds a child named "eXplode".
	/// </summary>
	protected void Init() {
		effects = Util.utilizer.FindChildByName(transform, "Effects").gameObject;
		eXplode = Util.utilizer.FindChildByName(effects.transform, "eXplode");
		Invoke("cancelDelay", Delay);
	}
	
	private void cancelDelay() {
		delayed = false;
	}
	
	private void Update() {
		if (SelfControl && !delayed && transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Paused) {
			// The projectile moves 20 × speed units per second; e.g. XSpeed 5 gives 100 local
			// units a second.
			transform.localPosition += new Vector3(Time.deltaTime * XSpeed * 20f, Time.deltaTime * YSpeed * 20f, 0f);
		}
		if (HitTarget) {
			XSpeed = 0f; YSpeed = 0f;
		}
	}
	#endregion
	
	#region Colliders and Triggers
	//<hit body/other weapon
	private void OnCollisionEnter(Collision collider) {
		// Once hitCount reaches BreakLimit, further ally collisions are ignored.
		if (hitCount < BreakLimit && collider.gameObject.GetComponent<BaseItem>() != null && collider.gameObject.GetComponent<BaseWeapon>() != null && collider.gameObject.GetComponent<BaseItem>().ItemType == ItemTypes.AllyWeapon) {
		//weapons that are hit are:
			if (collider.gameObject.GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Bomb) {
				if (collider.gameObject.GetComponent<Rigidbody>() != null) {
					// A body with mass 0.5 adds 5, so heavier weapons break it sooner; a mass
					// below 0.1 truncates to 0.
					hitCount += (int)(collider.gameObject.GetComponent<Rigidbody>().mass * 10f);
				} else hitCount++;
				transform.root.GetComponent<Battle>().EMCController.ShowAt(collider.contacts[0].point, false);
				if (hitCount >= BreakLimit) {
					selfDestroy();
				}
			} else if (!isBeingDestroyed) {
				//weapon is Bomb
				selfDestroy();
			}
		}
	}

	//<hit target:player
	private void OnTriggerEnter(Collider collider) {
		if (collider.name == "HitArea" && ItemType == ItemTypes.EnemyWeapon && CanCauseDamage && collider.transform.root.GetComponent<Battle>() != null && collider.transform.root.GetComponent<Battle>().PlayerHP > 0 && !collider.transform.root.GetComponent<Battle>().Over) {
			// Damage and the collider are switched off first, so one projectile can hurt the
			// player only once.
			CanCauseDamage = false;
			HitTarget = true;
			SelfControl = false;
			if (GetComponent<Collider>() != null) {
				GetComponent<Collider>().enabled = false;
			}
			if (eXplode != null) {
				if (eXplode.childCount > 0) {
					foreach (Transform child in eXplode.transform) {
						NGUITools.SetActive(child.gameObject, true);
						if (child.GetComponent<ParticleSystem>() != null) {
							child.GetComponent<ParticleSystem>().Stop();
							child.GetComponent<ParticleSystem>().Play();
						}
					}
				} else {
					// If eXplode has no children, its own particle system is restarted instead.
					eXplode.GetComponent<ParticleSystem>().Stop();
					eXplode.GetComponent<ParticleSystem>().Play();
				}
			}
			Util.utilizer.fadeOutPanel(mPanel, 0.5f, true, 0f);
			iTween.ShakePosition(collider.transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
			collider.transform.root.GetComponent<Battle>().PlayerHP -= Damage;
			if (collider.transform.root.GetComponent<Battle>().PlayerHP <= 0 && !collider.transform.root.GetComponent<Battle>().Over) {
				collider.transform.root.GetComponent<Battle>().GameOver(true);
			}
			//the hard-to-remove particle type "Emission" 
			if (Util.utilizer.FindChildByName(transform, "e1NonePersist") != null) {
				Util.utilizer.FindChildByName(transform, "e1NonePersist").GetComponent<ParticleSystem>().emissionRate = 0f;
			}
			// After 0.8s, new particles stop while the ones already emitted play out.
			Invoke("removeEmission", 0.8f);
		}
	}
	#endregion
	
	#region Private methods
	private void selfDestroy() {
		// Emission stops 0.2s later, while the panel fades and the trails are hidden.
		Invoke("removeEmission", 0.2f);
		SelfControl = false;
		isBeingDestroyed = true;
		if (GetComponent<Collider>() != null) {
			GetComponent<Collider>().enabled = false;
		}
		Util.utilizer.fadeOutPanel(mPanel, 0.2f, true, 0.05f);
		if (Trails != null && Trails.Length > 0) {
			for (int i = 0; i < Trails.Length; i++) {
				NGUITools.SetActive(Trails[i], false);
			}
		}
	}
	
	private void removeEmission() {
		if (effects != null) {
			for (int i = 0; i < effects.transform.childCount; i++) {
				if (effects.transform.GetChild(i).GetComponent<ParticleSystem>() != null) {
					effects.transform.GetChild(i).GetComponent<ParticleSystem>().emissionRate = 0f;
				}
			}
		}
	}
	#endregion
}
