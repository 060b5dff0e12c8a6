/*
 * Drives a ninja that flies in on an arc, drifts down with the scrolling background and slashes
 * the player once on reaching the hit area. WakeUp first finds the child widgets and resets stats,
 * then starts one of two entry coroutines. The entry tween's oncomplete calls attack, which sets
 * gwtw so that Update starts the descent. A strike starts from Update's height check or from
 * OnTriggerEnter. Both clear CanAttack first, so only one of them fires. The slash fade ends in
 * reform, which sends a living ninja away.
 */
using UnityEngine;
using System.Collections;

public class NinjaEnemy3 : BaseEnemy
{
	private AudioClip 									slashingSound;
	private string 										avatarNamePrefix;
	private GameObject 									sprtSlash;
	private GameObject 									eSlash;
	private GameObject 									body;
	public bool IsDisciple;
	
	private void WakeUp()
	{
		this.setupWidgets();
		
		this.setNinjaStats();
		
		if (!this.InSquad)
			StartCoroutine(this.appear());
		else
			StartCoroutine(this.squadAppear());
	}
	
	private void setupWidgets()
	{
		this.sprtSlash = Util.utilizer.FindChildByName(this.transform, "SprtSlash").gameObject;
		
		this.eSlash = Util.utilizer.FindChildByName(this.transform, "eSlash").gameObject;
		
		this.body = Util.utilizer.FindChildByName(this.transform, "Body").gameObject;
	}
	
	private void setNinjaStats()
	{
		this.IsReadyToSpawn = false;
		this.SpawnMilestone = 0f;
		// Drops the last character, so an AvatarName such as "x1" gives "x". cAttack and reform
		// then add "2" or "1" to switch poses. AvatarName needs at least one character, or
		// Substring throws.
		this.avatarNamePrefix = this.AvatarName.Substring(0, this.AvatarName.Length - 1);
		// Prefixes the rate, so a rate of 3 and the name Ninja become "3 Ninja". Each call adds
		// another prefix.
		this.EnemyName = this.enemyRate.ToString() + " " + this.EnemyName;
		
		this.CurrentHP = this.HP;
		this.moveSpeed = this.baseMoveSpeed;
		
		this.ChangeAvatar(this.AvatarName, false);
	}
	
	private IEnumerator appear()
	{
		// RandomRange(10, 20) / 10f staggers the entry by about 1.0 to 2.0 seconds.
		yield return new WaitForSeconds(NGUITools.RandomRange(10, 20) / 10f);
		
		// A roll above 5 picks the right edge. Otherwise the ninja starts at the left edge, where
		// its body is flipped to face inward.
		float randNum = NGUITools.RandomRange(1, 10);
		Vector3 initPos = transform.localPosition;
		
		if (randNum > 5f)
		{
			// Appear from the right
			initPos.x = 550;
		}
		else
		{
			// Appear from the left
			initPos.x = -550;
			
			this.flipBody(this.body, false);
		}
		
		// Disciples start in a low band (50 to 150). Others start high (450 to 550).
		if (this.IsDisciple)
			initPos.y = NGUITools.RandomRange(50, 150);
		else
			initPos.y = NGUITools.RandomRange(450, 550);
		
		transform.localPosition = initPos;
		
		Vector3 toLocalPos = transform.localPosition;
		// Landing x lies in -300..300, and landing y is 100 to 200 below the start.
		toLocalPos.x = 300 - NGUITools.RandomRange(0, 600);
		toLocalPos.y -= NGUITools.RandomRange(100, 200);
		
		Vector3 midPoint = transform.localPosition;
		midPoint.y += 30;
		// The control point is halfway in x and 30 above the start. For example, start x 550 and
		// landing x -100 give a midpoint x of -100 + 650/2 = 225.
		midPoint.x = toLocalPos.x + ((transform.localPosition.x - toLocalPos.x) / 2);
		
		// When the tween ends, iTween calls attack by name, which begins the descent.
		Appear(transform.localPosition, iTween.Hash("movetopath", false, "path", new Vector3[]{transform.localPosition, midPoint, toLocalPos}, "speed", this.moveSpeed * 8, "easetype", "linear", "islocal", true, "position", toLocalPos, "oncomplete", "attack"));
		
		yield return new WaitForSeconds(0.1f);
		
		// Hits are only accepted 0.1 s after the entry begins.
		this.CanBeHit = true;
	}
	
	private IEnumerator squadAppear()
	{
		// Squad members wait a fixed 1.5 s. They then enter from a side edge 100 to 200 units
		// higher and land back on their formation position.
		yield return new WaitForSeconds(1.5f);
		
		float randNum = NGUITools.RandomRange(1, 10);
		Vector3 initPos = transform.localPosition;
		
		if (randNum > 5f)
		{
			// Appear from the right
			initPos.x = 550;
		}
		else
		{
			// Appear from the left
			initPos.x = -550;
			
			this.flipBody(this.body, false);
		}
		
		initPos.y += NGUITools.RandomRange(100, 200);
		
		Vector3 toLocalPos = transform.localPosition;
		
		Vector3 midPoint = initPos;
		midPoint.y += 30;
		midPoint.x = toLocalPos.x + ((initPos.x - toLocalPos.x) / 2);
		
		// The transform is not moved to initPos first. Appear receives initPos as the start of the
		// path.
		Appear(initPos, iTween.Hash("movetopath", false, "path", new Vector3[]{initPos, midPoint, toLocalPos}, "speed", this.moveSpeed * 8, "easetype", "linear", "islocal", true, "position", toLocalPos, "oncomplete", "attack"));
		
		yield return new WaitForSeconds(0.1f);
		
		this.CanBeHit = true;
	}
	
	private void attack()
	{
		this.gwtw = true;
		
		ShowShadow(1f, true, true, 0, 0.5f);
	}
	
	private IEnumerator cAttack(GameObject target)
	{
		// Holds the strike while Frozen. The caller has already cleared CanAttack, so no second
		// strike can start meanwhile.
		while (this.Frozen)
			yield return null;
		
		this.ChangeAvatar(this.avatarNamePrefix + "2", true);
		
		NGUITools.SetActive(this.sprtSlash, true);
		this.sprtSlash.GetComponent<UISprite>().MakePixelPerfect();
		
		// Fades the slash to invisible over 0.4 s, then calls reform by name on this object.
		TweenAlpha mta = TweenAlpha.Begin(this.sprtSlash, 0.4f, 0f);
		mta.to = 0f;
		mta.callWhenFinished = "reform";
		mta.eventReceiver = gameObject;
		
		if (this.eSlash.GetComponent<ParticleSystem>() != null)
		{
			// Stop then Play restarts the effect from its beginning, even if an earlier burst is
			// still running.
			this.eSlash.GetComponent<ParticleSystem>().Stop();
			this.eSlash.GetComponent<ParticleSystem>().Play();
		}
		
		if (target.transform.root.GetComponent<Battle>() != null)
		{
			// Damage lands only while the player can be hit and still has HP. Game over fires once
			// HP reaches 0, unless the Battle on this enemy's own root is already Over.
			if (target.transform.root.GetComponent<Battle>().CanBeHit && target.transform.root.GetComponent<Battle>().PlayerHP > 0)
			{
				target.transform.root.GetComponent<Battle>().PlayerHP = target.transform.root.GetComponent<Battle>().PlayerHP - this.Damage;
				
				if (target.transform.root.GetComponent<Battle>().PlayerHP <= 0 && !transform.root.GetComponent<Battle>().Over)
					target.transform.root.GetComponent<Battle>().GameOver(true);
			}
		}
		
		yield return new WaitForSeconds(0);
	}
	
	private void reform()
	{
		this.ChangeAvatar(this.avatarNamePrefix + "1", true);
		
		// A ninja killed during the strike keeps its shadow and is not sent away here.
		if (this.CurrentHP > 0)
		{
			this.HideShadow(true, 0f);
			
			Disappear("move");
		}
	}
	
	private void Update()
	{
		this.repositionZ();
		
		if (this.gwtw)
		{
			if (Util.utilizer.MovingBackground != null)
			{
				// Descent force is background speed minus gwtwFactor, floored at 0. At 0 the ninja
				// stops and leaves without striking.
				this.gwtwForce = Util.utilizer.BackgroundSpeed - this.gwtwFactor;
				
				if (gwtwForce < 0)
					gwtwForce = 0;
				
				if (gwtwForce == 0)
				{
					this.gwtw = false;
					
					Disappear("move");
				}
			}
			
			transform.Translate(this.gwtwForce * Vector3.down * Time.deltaTime / 12f, Space.Self);
			
			if (transform.root.GetComponent<Battle>() != null)
			{
				if (transform.root.GetComponent<Battle>().HitArea != null)
				{
					// Strikes once its world y is within 0.1 of the hit area's y. Here the target
					// is the enemy's own collider, so Battle is looked up on the enemy's own root.
					if (transform.position.y - 0.1f <= transform.root.GetComponent<Battle>().HitArea.transform.position.y)
					{
						if (this.CurrentHP > 0)
						{
							if (this.CanAttack)
							{
								this.CanAttack = false;
								
								this.gwtw = false;
								
								StartCoroutine(this.cAttack(this.collider.gameObject));
							}
						}
					}
				}
			}
		}
	}
	
	private void playSwoosh()
	{
		// Loads the clip on first use and reuses it after that. It plays at 0.8 times the global
		// sound size.
		if (this.slashingSound == null)
			this.slashingSound = (AudioClip)Resources.Load("Sounds/enemy_throw", typeof(AudioClip));
		
		if (this.slashingSound != null)
			NGUITools.PlaySound(this.slashingSound, 0.8f * Util.utilizer.soundSize);
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// Only a collider named HitArea starts a strike.
		if (collider.name == "HitArea")
		{
			if (this.CurrentHP > 0 && this.CanAttack)
			{
				this.CanAttack = false;
				
				this.gwtw = false;
				
				StartCoroutine(this.cAttack(collider.gameObject));
			}
		}
	}
}
