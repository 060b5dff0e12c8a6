/*
 * Drives a bat enemy that flies from a start point along a random curve down to the player's line
 * and strikes once on arrival. It can instead glide to a fusion point and fade out. Its damage is
 * taken from an owner enemy, and a Boss4 owner is told about each strike and each death. The
 * flight's completion calls attack, which deals damage if the bat is still alive and then destroys
 * it either way.
 */
using UnityEngine;

public class Bat : BaseEnemy {
	public GameObject Owner;
	
	/// <summary>
	/// Set the first time CurrentHP drops to zero or below, so the owner's live-bat count is
	/// decremented only once.
	/// </summary>
	private bool incapable = false;
	
	void Start(){
		setup();
	}
	
	private void setup(){
		EnemyName		= enemyRate.ToString() + " " + EnemyName;
		CurrentHP 		= HP;
		
		eXplode 		= Util.utilizer.FindChildByName(transform, "eXplode");

		if (Owner != null && Owner.GetComponent<BaseEnemy>() != null){
			// Only when the owner has a BaseEnemy; the bat then deals half the owner's damage,
			// truncated, e.g. 25 becomes 12.
			Damage = (int) (Owner.GetComponent<BaseEnemy>().Damage/2f);
		}
		
		HPBar 			= Util.utilizer.FindChildByName(transform, "HPBar").gameObject;		
	}
	
	public void FuseAt(Vector3 fusionPos, float fuseTime){
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, fadeDuration*2f, 0);
		
		// When the move finishes, iTween calls fuse on this object, which fades the panel to zero
		// alpha over 0.2 seconds.
		iTween.MoveTo(gameObject, iTween.Hash("time", fuseTime, "position", fusionPos, "onComplete", "fuse", "islocal", true, "oncompletetarget", gameObject));
	}
	
	private void fuse(){
		GameObject panel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		
		TweenAlpha tween = TweenAlpha.Begin(panel, 0.2f, 0f);
		tween.to = 0f;
	}

	public void ChargeFrom(Vector3 startPos, float chargeTime){
		transform.localPosition = startPos;
		
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, fadeDuration*2f, 0);
		
		// The path first swings out to a random point 100 to 250 units from the start and then
		// curves down. For start (0,0), angle 0 and radius 200: control 1 is (300,-100), control 2
		// is (200,-240), and the end has a random x between -300 and 300.
		int randAngle = NGUITools.RandomRange(0, 360);
		int randRadius = NGUITools.RandomRange(100, 250);
		float randX = startPos.x + randRadius*Mathf.Cos(randAngle*Mathf.PI/180f);
		float randY = startPos.y + randRadius*Mathf.Sin(randAngle*Mathf.PI/180f);
		Vector3 randPos = startPos;
		randPos.x = randX;
		randPos.y = randY;
		
		float controlX = randX + (randX - startPos.x)/2f;
		float controlY = randY - Mathf.Abs(randY + 600f)/6f;
		Vector3 controlPos1 = startPos;
		controlPos1.x = controlX;
		controlPos1.y = controlY;
		
		float controlX2 = randX;
		float controlY2 = randY - 2*Mathf.Abs(randY + 600f)/5f;
		Vector3 controlPos2 = startPos;
		controlPos2.x = controlX2;
		controlPos2.y = controlY2;
		
		Vector3 despPos = startPos;
		despPos.x = 300 - NGUITools.RandomRange( 0, 600);
		
		// The end height is the local y of the hit area's parent's parent, or -600 if there is no
		// Battle at the root; if the Battle has no hit area, the end keeps the start's y.
		if (transform.root.GetComponent<Battle>() != null){
			GameObject hitArea 	= transform.root.GetComponent<Battle>().HitArea;
			if (hitArea != null){
				despPos.y 		= hitArea.transform.parent.parent.transform.localPosition.y;
			}
		} else {
			despPos.y = -600f;
		}
		
		SimpleMove(startPos, iTween.Hash("movetopath", false, "path", new Vector3[]{startPos, controlPos1, controlPos2, despPos}, "time", chargeTime,  "easetype", "linear", "islocal", true, "position", despPos, "oncomplete", "attack", "oncompletetarget", gameObject));
				
		// The bat can be hit as soon as the charge starts, not only when it arrives.
		CanBeHit= true;
	}
	
	private void attack(){
		if (Owner != null && CurrentHP > 0){
			if (Owner.GetComponent<Boss4>() != null){
				Owner.GetComponent<Boss4>().BatSlash();
			}
		}
		
		// Dead bats skip the explosion and the damage but still hide their HP bar and are
		// destroyed half a second later.
		if (CurrentHP > 0){

			if (eXplode.GetComponent<ParticleSystem>() != null) {
				eXplode.GetComponent<ParticleSystem>().Stop();
				eXplode.GetComponent<ParticleSystem>().Play();
				NGUITools.SetActive(Util.utilizer.FindChildByName(transform, "SprtAvatar").gameObject, false);
			}
					
			if (transform.root.GetComponent<Battle>() != null){
				transform.root.GetComponent<Battle>().PlayerHP -= Damage;
				iTween.ShakePosition(transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
				// The Over check stops GameOver from running again when several hits land after
				// the player's HP has already reached zero.
				if (transform.root.GetComponent<Battle>().PlayerHP <= 0 && !transform.root.GetComponent<Battle>().Over){
					transform.root.GetComponent<Battle>().GameOver(true);
				}
			}
		}
		
		NGUITools.SetActive(HPBar, false);
		Invoke("autoDestroy", 0.5f);
	}

	void autoDestroy(){
		Destroy(gameObject);
	}
	
	void Update(){
		if (CurrentHP <= 0 && !incapable){
			incapable = true;
			if (Owner != null && Owner.GetComponent<Boss4>() != null){
				Owner.GetComponent<Boss4>().NumBatAlive --;
				
				Owner.GetComponent<Boss4>().CheckBatState();
			}
		}
	}
	
	
	
}
