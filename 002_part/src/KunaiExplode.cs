using UnityEngine;
using System.Collections;

/// <summary>
/// Kunai explode.
/// </summary>
public class KunaiExplode : Kunai {
	/// <summary>
	/// The explosion damage.
	/// </summary>
	public float ExplosionDamage = 1.1f;
	/// <summary>
	/// The explosion range.
	/// </summary>
	public float ExplosionRange = 100;
	/// <summary>
	/// The is exploded.
	/// </summary>
	private bool isExploded = false;
	/// <summary>
	/// The is exploding.
	/// </summary>
	private bool isExploding = false;
	/// <summary>
	/// The e xplode.
	/// </summary>
	public Transform eXplode;
	/// <summary>
	/// The collider original size.
	/// </summary>
	private Vector3 colliderOriginalSize;

	/// <summary>
	/// The effected enemies.
	/// </summary>
	private BetterList<int> effectedEnemies = new BetterList<int>();

	/// <summary>
	/// The collider enabled.
	/// </summary>
	private bool colliderEnabled = true;


	/// <summary>
	/// Explode this instance.
	/// </summary>
	private void explode() {
		// Explodes once only; later hits fall through to normal damage.
		if (!isExploded) {
			isExploded = true;
			isExploding = true;
			// The box collider's size and enabled state are saved so it can be rebuilt after the
			// blast.
			colliderOriginalSize = GetComponent<BoxCollider> ().size;
			colliderEnabled = GetComponent<BoxCollider> ().enabled;
			Destroy (GetComponent<BoxCollider> ());
			SphereCollider exploding = gameObject.AddComponent<SphereCollider> ();
			// ExplosionRange is used directly as the sphere radius, in the kunai's local units.
			exploding.radius = ExplosionRange;
			
			foreach (Transform explosion in eXplode) {
				if(explosion.GetComponent<ParticleSystem>() != null) {
					explosion.GetComponent<ParticleSystem>().Play();
				}
			}
			
			StartCoroutine (cCausingExplosionDamage ());
		}
	}
	/// <summary>
	/// Ces the causing explosion damage.
	/// </summary>
	private IEnumerator cCausingExplosionDamage() {
		// The blast sphere is live for only 0.05 seconds.
		yield return new WaitForSeconds (0.05f);

		isExploding = false;
		Destroy (GetComponent<SphereCollider> ());
		// The box is rebuilt only if it was enabled, so a kunai that had already hit stays without
		// a hit area.
		if(colliderEnabled) {
			BoxCollider kunaiCollider = gameObject.AddComponent<BoxCollider> ();
			kunaiCollider.size = colliderOriginalSize;
		}
	}

	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	private void OnCollisionEnter(Collision collider) {
		// Weapons of the same item type do not set each other off.
		if (collider.gameObject.GetComponent<BaseWeapon> () != null && collider.gameObject.GetComponent<BaseItem>().ItemType != ItemType) {
			explode ();
			onContactWithWeapons (collider.gameObject);
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	private void OnTriggerEnter(Collider collider) {
		if (!transform.root.GetComponent<Battle> ().Over && !IgnoreList.Contains(collider.gameObject.GetInstanceID())) {
			if (collider.GetComponent<BaseEnemy> () != null) {
				if(CanCauseDamage && collider.gameObject.GetComponent<BaseEnemy> ().CurrentHP > 0 && collider.gameObject.GetComponent<BaseEnemy> ().CanBeHit) {
					explode();
					// During the blast each enemy takes Damage times ExplosionDamage once, so 20
					// times 1.1 gives 22.
					if(isExploding) {
						if(!effectedEnemies.Contains (collider.gameObject.GetInstanceID())) {
							effectedEnemies.Add(collider.gameObject.GetInstanceID());
							causeDamage (collider.gameObject, (int)(Damage * ExplosionDamage));
						}
					} else {
						causeDamage(collider.gameObject);
					}
					ReactToEnemy(collider.gameObject);
					playHitEnemy();
				}
			} else if (collider.gameObject.GetComponent<BaseWeapon> () != null && collider.gameObject.GetComponent<BaseItem>().ItemType != ItemType) {
				explode ();
				onContactWithWeapons (collider.gameObject);
			}
		}
	}
}
