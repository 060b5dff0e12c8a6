/*
 * Drives one soul projectile of Boss6: Raise lights it in the ring, Attack flies it along a random
 * arc down to the player's row, where hit deals Damage, and Sleep disables it. Boss6 sets Damage
 * before calling Attack. canHit decides whether arrival still deals damage, and CanBeHit decides
 * whether an ally weapon or explosion can shoot the soul down, which puts it to sleep.
 */
using UnityEngine;
using System.Collections;

public class Boss6Ki : BaseEnemy {
	
	public ParticleSystem eGlow0;
	public ParticleSystem eXplode0;
	public GameObject SoulCore;
	public Collider Cldr;
	
	private bool canHit = true;
	private float kiEmissionRate;
	
	public void Raise () {
		canHit = true;
		if(eGlow0 != null){
			// An emission rate of zero falls back to 20; Attack reuses the same rate times ten.
			if(kiEmissionRate == 0){
				kiEmissionRate = 20;
			}
			eGlow0.emissionRate = kiEmissionRate;
			eGlow0.Play();
		}
		if(eXplode0 != null){
			eXplode0.Stop();
		}
		if(SoulCore != null){
			NGUITools.SetActiveSelf(SoulCore.gameObject, true);
		}
	}
	
	/// <summary>
	/// Disables both its damage and its collider, so a sleeping soul neither hits nor can be hit.
	/// </summary>
	public void Sleep(){
		canHit = false;
		CanBeHit = false;
		Cldr.enabled = false;
		if(eGlow0 != null){
			eGlow0.emissionRate = 0;
			eGlow0.Stop();
		}
		if(SoulCore != null){
			NGUITools.SetActiveSelf(SoulCore.gameObject, false);
		}
	}
	
	public void Attack(){
		StartCoroutine(cAttack());
	}
	
	IEnumerator cAttack(){
		CanBeHit = true;
		Cldr.enabled = true;
		if(eGlow0 != null){
			eGlow0.emissionRate = kiEmissionRate * 10f;
			eGlow0.Play();
		}
		
		// determine initial pos and direction
		
		float currentXPos = transform.localPosition.x;
		
		float direction = 1.0f;
		
		// Waiting one frame lets x change after Boss6 reparents the soul. Leftward motion aims
		// left, rightward aims right, and no motion aims away from centre.
		yield return null; // let the game determine the position
		
		if(currentXPos - transform.localPosition.x > 0) {
			direction = -1.0f;
		} else if(currentXPos - transform.localPosition.x < 0) {
			direction = 1.0f;
		} else if(transform.localPosition.x > 0) {
			direction = 1.0f;
		} else {
			direction = -1.0f;
		}
		
		Vector3 startPos = transform.localPosition;
		
		float localX = startPos.x + direction * NGUITools.RandomRange(20, 70);
		float localY = startPos.y + NGUITools.RandomRange(50, 100);
		
		Vector3 jumpPos = startPos;
		jumpPos.x = localX;
		jumpPos.y = localY;
		jumpPos.z = 0;
		
		// The midpoint overshoots past the jump point by half its x offset and drops by a sixth of
		// |y + 600|. Example: y 180 gives 180 - 130 = 50.
		float midX1 = localX + ((localX - startPos.x) / 2f);
		float midY1 = localY - Mathf.Abs(localY + 600) / 6f;
		
		Vector3 midPos1 = startPos;
		midPos1.x = midX1;
		midPos1.y = midY1;
		midPos1.z = 0;
		
		Vector3 endPos = startPos;
		// endPos.x falls between -300 and 300; y is the hit area's row, or -600 without a Battle.
		endPos.x = 300 - NGUITools.RandomRange(0, 600);
		endPos.z = 0;
		
		if(transform.root.GetComponent<Battle>() != null){
			GameObject hitArea = transform.root.GetComponent<Battle>().HitArea;
			if(hitArea != null){
				endPos.y = hitArea.transform.parent.parent.transform.localPosition.y;
			}
		}
		else{
			endPos.y = -600;
		}
		
		
		// The soul flies start, then jump, then mid, then end, linearly over 1.2 s, and hit is
		// called on arrival.
		iTween.MoveTo(gameObject, iTween.Hash("movetopath", false, "path", new Vector3[]{startPos, jumpPos, midPos1, endPos}, 
                                              "time", 1.2f, "easetype", "linear", "islocal", true,
		                                      "position", endPos, "oncomplete", "hit", "oncompletetarget", this.gameObject));
	}
	
	private void hit(){
		// A soul put to sleep before arrival has canHit false and deals no damage.
		if(canHit){
			if(eXplode0 != null){
				eXplode0.Stop();
				eXplode0.Play();
			}
			if(transform.root.GetComponent<Battle>() != null){
				transform.root.GetComponent<Battle>().PlayerHP -= Damage;
					iTween.ShakePosition(transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
				if(transform.root.GetComponent<Battle>().PlayerHP <= 0 && ! transform.root.GetComponent<Battle>().Over){
					transform.root.GetComponent<Battle>().GameOver(true);
				}
			}
			Sleep();
		}
	}
	
	private void OnTriggerEnter(Collider collider){
		onWeaponCollided(collider.gameObject);
	}
	
	private void OnCollisionEnter(Collision collider){
		onWeaponCollided(collider.gameObject);
	}
	
	private void onWeaponCollided(GameObject collider){
		// Because && binds before ||, this accepts an ally-weapon item or any explosion.
		if(collider.GetComponent<BaseItem>() != null && collider.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon ||
			collider.GetComponent<BaseExplosion>() != null){
			if(CanBeHit){
				Sleep();
				if(collider.GetComponent<BaseWeapon>() != null){
					collider.GetComponent<BaseWeapon>().ReactToEnemy(gameObject);
				}
			}
		}
	}
}
