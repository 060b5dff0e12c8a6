/*
 * Applies area damage for a set time. Explode starts a coroutine that gives the object a sphere
 * trigger of radius Range, holds it for Duration seconds, then removes the collider and destroys
 * the object. While the trigger exists, each enemy that enters is damaged at most once, tracked by
 * instance ID in effectedEnemies. Kills add score, rewards and stage progress to the root Battle.
 * Other contacts go to onContactWithWeapons. Set Damage, Range and Duration before calling
 * Explode, because the coroutine reads them when it runs.
 */
using UnityEngine;
using System.Collections;

public class BaseExplosion : MonoBehaviour {
	private int mDamage;
	private float mRange;
	private float mDuration;
	public bool WillAffectEnemyWeapons = false;
	
	private BetterList<int> effectedEnemies = new BetterList<int>();
	
	public int Damage{
		get { return mDamage;}
		set { mDamage = value;}
	}
	public float Range{
		get { return mRange;}
		set { mRange = value;}
	}
	public float Duration{
		get { return mDuration;}
		set { mDuration = value;}
	}

	public void Explode() {
		StartCoroutine (cCausingExplosionDamage ());
	}

	private IEnumerator cCausingExplosionDamage() {
		// An existing collider is kept as it is, so Range only takes effect when the object has no
		// collider.
		if (GetComponent<Collider> () == null) {
			SphereCollider explodeCollider = gameObject.AddComponent<SphereCollider> ();
			explodeCollider.radius = Range;
			explodeCollider.isTrigger = true;
		}

		yield return new WaitForSeconds (Duration);

		// The collider is removed first so no more triggers fire during the 0.1 second delay
		// before the object itself is destroyed.
		if (GetComponent<Collider> () != null) {
			Destroy (GetComponent<Collider> ());
		}
		if (gameObject != null) {
			Destroy (gameObject, 0.1f);
		}
	}

	private void causeDamage(GameObject target, int additionalDamage = 0) { 
		if (target.GetComponent<BaseEnemy> () == null) {
			return;
		}
		
		if (target.GetComponent<BaseEnemy> ().CurrentHP <= 0) {
			return;
		}
		
		float enemyDefense = target.gameObject.GetComponent<BaseEnemy> ().Defense;
		int damageToTarget = 0;
		// A Defense in (0, 1] is a fraction: with Damage 40 and Defense 0.25, damage is 40 - 10 =
		// 30. Any other Defense is subtracted flatly: Defense 5 gives 35, and Defense 50 gives
		// -10, which falls back to a random value in the range 0 to 1.
		if (enemyDefense <= 1 && enemyDefense > 0) {
			damageToTarget = Damage + additionalDamage - (int)(enemyDefense * (Damage + additionalDamage));
		} else {
			damageToTarget = Damage - (int)enemyDefense + additionalDamage;
			if (damageToTarget <= 0) {
				damageToTarget = NGUITools.RandomRange (0, 1);
			}
		}
		
		// The result is scaled by the player's Attack and truncated to an int.
		target.gameObject.GetComponent<BaseEnemy> ().CurrentHP -= (int)(damageToTarget * Util.utilizer.playerData.Attack);
		
		if (target.gameObject.GetComponent<BaseEnemy> ().CurrentHP <= 0) { //Enemy killed
			if (transform.root.GetComponent<Battle> () != null) {
				transform.root.GetComponent<Battle> ().Score += target.GetComponent<BaseEnemy> ().Point;
				transform.root.GetComponent<Battle> ().ExpGained += target.GetComponent<BaseEnemy> ().ExpDrop;
				transform.root.GetComponent<Battle> ().Coin += target.GetComponent<BaseEnemy> ().CoinDrop; //gold
				transform.root.GetComponent<Battle> ().Diamond += target.GetComponent<BaseEnemy> ().DiamondDrop; //ruby
				
				if (target.gameObject.GetComponent<BaseEnemy> ().enemyRate == BaseEnemy.EnemyRate.Boss) { //Killed a boss
					transform.root.GetComponent<Battle> ().Bosses++;
					transform.root.GetComponent<Battle> ().Dethrone ();
				} else { //Killed a normal enemy
					transform.root.GetComponent<Battle> ().Kills++;
				}
				
				// Switches to the boss part once normal kills reach StageGoal, and only while not
				// already in it. A StageGoal of 0 never triggers the switch.
				if (transform.root.GetComponent<Battle> ().Kills >= transform.root.GetComponent<Battle> ().StageGoal && !transform.root.GetComponent<Battle> ().IsBossPart && transform.root.GetComponent<Battle> ().StageGoal != 0) {
					transform.root.GetComponent<Battle> ().IsBossPart = true;
					transform.root.GetComponent<Battle> ().BossPart ();
				}
			}
			target.gameObject.GetComponent<BaseEnemy> ().Die ();
		} else { //Enemy not killed
			target.gameObject.GetComponent<BaseEnemy> ().IsHit (gameObject); //when the enemy is hit, it flashes white
		}
	}

	private void OnTriggerEnter(Collider collider) {
		if (collider.GetComponent<BaseEnemy>() != null) {
			// An enemy ID is recorded only when damage is actually dealt, so an enemy that enters
			// while it cannot be hit is not marked.
			if(collider.gameObject.GetComponent<BaseEnemy> ().CurrentHP > 0 && collider.gameObject.GetComponent<BaseEnemy> ().CanBeHit && !transform.root.GetComponent<Battle> ().Over && !effectedEnemies.Contains(collider.gameObject.GetInstanceID())) {
				effectedEnemies.Add(collider.gameObject.GetInstanceID());
				causeDamage(collider.gameObject);
			
			}
		} else {
			onContactWithWeapons(collider.gameObject);
		}
	}

	private void OnCollisionEnter(Collision collider) {
		onContactWithWeapons (collider.gameObject);
	}

	private void onContactWithWeapons(GameObject go) {
		// Only enemy weapons that are not shields are stopped. Their self-control is turned off,
		// their collider is disabled while this explosion has a collider, their panel fades out,
		// and removeEmission is sent if they handle it.
		if (go.GetComponent<BaseWeapon>() != null && go.GetComponent<BaseWeapon>().ItemType == BaseItem.ItemTypes.EnemyWeapon && go.GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Shield) {
			if(go.GetComponent<BaseWeapon>().SelfControl) {
				go.GetComponent<BaseWeapon>().CanCauseDamage = false;
				go.GetComponent<BaseWeapon>().SelfControl = false;
			}
			if(GetComponent<Collider>() != null) {
				go.GetComponent<Collider>().enabled = false;
			}
			Util.utilizer.fadeOutPanel(go.GetComponent<BaseWeapon>().mPanel, 0.2f, true, 0.05f);
			go.SendMessage("removeEmission", SendMessageOptions.DontRequireReceiver);
		}
		
	}
}
