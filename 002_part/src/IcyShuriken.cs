/*
 * A shuriken that freezes what it hits. On its first valid enemy contact it damages the enemy,
 * plays the frost effect and freezes the enemy for FreezeDuration seconds, then disables its own
 * collider.
 */
using UnityEngine;
/// <summary>
/// Icy shuriken.
/// </summary>
public class IcyShuriken : Shuriken {
	/// <summary>
	/// The freeze duration.
	/// </summary>
	public float FreezeDuration = 1;
	
	/// <summary>
	/// The icy effect.
	/// </summary>
	public ParticleSystem eFrosted;

	/// <summary>
	/// Freeze the specified target.
	/// </summary>
	/// <param name="target">Target.</param>
	private void freeze(GameObject target) {
		// Bosses and Squad enemies are never frozen. A running iTween is paused so the enemy's
		// path movement stops as well.
		if (target.GetComponent<BaseEnemy> () != null && target.GetComponent<BaseEnemy>().enemyRate != BaseEnemy.EnemyRate.Boss
		    && target.GetComponent<BaseEnemy>().enemyType != BaseEnemy.EnemyType.Squad) {
			if(target.GetComponent<iTween>() != null) {
				iTween.Pause(target);
			}
			target.GetComponent<BaseEnemy>().Freeze(FreezeDuration);
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	private void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.GetComponent<BaseEnemy> () != null) {
			if(ItemType != BaseItem.ItemTypes.EnemyWeapon && CanCauseDamage && collider.gameObject.GetComponent<BaseEnemy> ().CurrentHP > 0 && collider.gameObject.GetComponent<BaseEnemy> ().CanBeHit && !transform.root.GetComponent<Battle> ().Over && !IgnoreList.Contains(collider.gameObject.GetInstanceID())) {
				playHitEnemy ();
				// Clearing SelfControl makes the freeze and the damage happen only once per
				// shuriken.
				if (SelfControl) {
					SelfControl = false;
					freeze (collider.gameObject);
					if(eFrosted != null)
						eFrosted.Play();
					causeDamage (collider.gameObject);
				}
				ReactToEnemy (collider.gameObject);
				if(GetComponent<Collider>() != null) {
					GetComponent<Collider>().enabled = false;
				}
			}
		} else {
			// Contacts with objects named HitArea are ignored; other non-enemy contacts go to
			// onContactWithWeapons.
			if(collider.name == "HitArea") {
				return;
			}
			onContactWithWeapons(collider.gameObject);
		}
	}
}
