/*
 * Runs a falling cart enemy that drifts down with the scrolling background and blows up either
 * when it is killed or when it reaches the Battle's hit area. appear places the cart and turns on
 * the drift flag gwtw. Update then moves it each frame and watches for death or arrival. Both
 * paths go through explode, whose argument chooses between damaging other enemies and damaging the
 * player. explode also fades the panel and keeps the object for one more second so its particles
 * can play.
 */
using UnityEngine;
using System.Collections;

public class ExplosionCart1 : BaseEnemy {
	public GameObject Explosion;
	public float ExplosionRange = 125;
	private GameObject sprtSlash;
	private GameObject eFlames;
	private GameObject eExplosionRing;
	private GameObject panel;
	private AudioClip explodingSound;
	/// <summary>
	/// Cleared on the first explode, so the death check in Update fires only once.
	/// </summary>
	private bool selfControl = true;
	
	private void WakeUp () {
		setupWidgets();
		setNinjaStats();
		StartCoroutine(appear());
	}
	
	private void setupWidgets () {
		eXplode = Util.utilizer.FindChildByName(transform, "eXplode");
		eFlames = Util.utilizer.FindChildByName(transform, "eFlames").gameObject;
		eExplosionRing = Util.utilizer.FindChildByName(transform, "eExplosionRing").gameObject;
		panel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
	}

	private void setNinjaStats () {
		IsReadyToSpawn = false;
		SpawnMilestone = 0;
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;
	}
	
	private IEnumerator appear () {
		// Starts above the view at y 800 with x in -150..150; 6 of the 11 possible rolls flip the
		// avatar.
		transform.localPosition = new Vector3(150 - NGUITools.RandomRange(0, 300), 800, 0f);
		int randNum = NGUITools.RandomRange(0, 10);
		if (randNum > 5) {
		} else {
			flipAvatar();
		}
		gwtw = true;
		Util.utilizer.fadeInPanel(panel, 0.1f, 0);
		yield return new WaitForSeconds(0.1f);
		ShowShadow();
		CanBeHit = true;
	}

	private void flipAvatar () {
		Vector3 toScale = Util.utilizer.FindChildByName(transform, "SprtAvatar").localScale;
		toScale.x *= -1;	
		Util.utilizer.FindChildByName(transform, "SprtAvatar").localScale = toScale;
	}

	private void explode (bool willAffectEnemies) {
		selfControl = false;
		CanBeHit = false;
		gwtw = false;
		((ParticleSystem)eXplode.GetComponent<ParticleSystem>()).Play();
		eExplosionRing.GetComponent<ParticleSystem>().Play();
		eFlames.GetComponent<ParticleSystem>().emissionRate = 0;
		
		// The panel vanishes almost at once, and AutoDestroy then keeps the object alive for one
		// more second.
		TweenAlpha ta = TweenAlpha.Begin(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 0.01f, 0);
		ta.to = 0;
		ta.callWhenFinished = "AutoDestroy";
		ta.eventReceiver = gameObject;
				
		if (willAffectEnemies) {
			// Killed by the player: Damage is passed to a BaseExplosion of radius ExplosionRange
			// centred on the cart.
			causingExplosionDamage();
		} else {
			// Reached the hit area: the collider is turned off, the bar shakes, and Damage is
			// taken off PlayerHP, ending the game at zero or below.
			if (GetComponent<Collider>() != null) {
				GetComponent<Collider>().enabled = false;
			}
			iTween.ShakePosition(transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
			if (!transform.root.GetComponent<Battle>().Over) {
				transform.root.GetComponent<Battle>().PlayerHP -= Damage;
				if(transform.root.GetComponent<Battle>().PlayerHP <= 0){
					transform.root.GetComponent<Battle>().GameOver(true);
				}
			}
		}
		playExplode();
	}

	private void causingExplosionDamage () {
		if (Explosion != null) {
			GameObject newEx = NGUITools.AddChild(panel, Explosion);
			newEx.GetComponent<BaseExplosion>().Range = ExplosionRange;
			newEx.GetComponent<BaseExplosion>().Damage = Damage;
			newEx.GetComponent<BaseExplosion>().Duration = 0.05f;
			newEx.GetComponent<BaseExplosion>().Explode();
		}
	}
		
	private void AutoDestroy () {
		Destroy(gameObject, 1f);
	}
	
	private void Update () {
		repositionZ();
		if (selfControl && CurrentHP <= 0) {
			selfControl = false;
			explode(true);	
		}
		if (gwtw) {
			if (Util.utilizer.MovingBackground != null) {
				if (Util.utilizer.BackgroundSpeed > 0f) {
					gwtw = true;
				}
				// Drift speed is background speed minus gwtwFactor, plus Speed while not frozen,
				// floored at 0. For example, 10 − 4 + 2 = 8 gives 8/12 ≈ 0.67 units per second
				// downward. Once the speed reaches 0 the drift stops for good, because only appear
				// sets gwtw.
				gwtwForce = Util.utilizer.BackgroundSpeed - gwtwFactor;
				if (!Frozen)	
					gwtwForce += Speed;
				if (gwtwForce < 0f)
					gwtwForce = 0f;
				if (gwtwForce == 0) {
					// stoppeddd
					gwtw = false;
				}
			}
			transform.Translate(Vector3.down * gwtwForce * Time.deltaTime/12, Space.Self);
			if (transform.root.GetComponent<Battle>() != null && transform.root.GetComponent<Battle>().HitArea != null) {
				// Triggers 0.12 units above the hit area's world y; clearing CanAttack limits it
				// to a single hit.
				if (transform.position.y - 0.12f <= transform.root.GetComponent<Battle>().HitArea.transform.position.y) {
					if (CurrentHP > 0 && CanAttack) {
						CanAttack = false;
						explode(false);
					}
				}
			}
		}
	}

	private void playExplode () {
		if (explodingSound == null) {
			explodingSound = (AudioClip) Resources.Load("Sounds/boss_3_ground", typeof(AudioClip));
		}
		if (explodingSound != null) {
			NGUITools.PlaySound(explodingSound, 0.8f*Util.utilizer.soundSize);
		} else {
		}
	}
}
