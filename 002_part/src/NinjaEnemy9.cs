/*
 * Drives a shielded ninja that drops from above, strikes the player at the hit area and is removed
 * after sinking past it. WakeUp finds the panel and body, resets stats and runs appear, which
 * calls shieldUp after 0.1 s to attach the shield and start the gwtw descent. Update moves the
 * ninja down and starts cAttack at the hit area. The pass ends when the ninja sinks 0.2 below the
 * hit area, or when the battle is Over or flagged IsBossPart, and selfDisappear then removes it.
 * The shield is destroyed once HP drops to 0.
 */
using UnityEngine;
using System.Collections;

public class NinjaEnemy9 : BaseEnemy
{
	private string 										avatarNamePrefix;
	private GameObject 									sprtSlash;
	public Transform 									eStrike;
	private GameObject 									panel;
	public GameObject 									Shield;
	private GameObject 									shield;
	private AudioClip 									strikingSound;
	private GameObject 									body;
	
	private void WakeUp()
	{
		setupWidgets();
		
		setNinjaStats();
		
		StartCoroutine(appear());
	}
	
	private void setupWidgets()
	{
		panel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		
		body = Util.utilizer.FindChildByName(transform, "Body").gameObject;
	}
	
	private void setNinjaStats()
	{
		IsReadyToSpawn = false;
		
		SpawnMilestone = 0f;
		
		avatarNamePrefix = AvatarName.Substring(0, AvatarName.Length - 1);
		
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		
		CurrentHP = HP;
		moveSpeed = baseMoveSpeed;
		
		ChangeAvatar(AvatarName, false);
	}
	
	private IEnumerator appear()
	{
		if (!this.InSquad)
		{
			// A solo entry starts at an x in -150..150 and y 800, with no entry tween.
			this.transform.localPosition = new Vector3(150 - NGUITools.RandomRange(0, 300), 800f, 0f);
			
			int randNum = NGUITools.RandomRange(0, 10);
			
			// A roll of 6 to 10 sets spawnPos to the left edge. A roll of 0 to 5 flips the body
			// and sets the right edge.
			if (randNum > 5)
			{
				spawnPos = new Vector3(-550f, 0, 0);
			}
			else
			{
				flipBody(body, false);
				
				spawnPos = new Vector3(550, 0, 0);
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		
		CanBeHit = true;
		shieldUp();
	}
	
	private void shieldUp()
	{
		if (Shield != null)
		{
			// Shield is a prefab. Its copy becomes a child of the panel and is added to
			// boundDisciples.
			shield = NGUITools.AddChild(panel, Shield);
			boundDisciples.Add(shield);
			
			shield.transform.localPosition = new Vector3(0, -10, 30);
		}
		
		gwtw = true;
		
		// Fades the panel in over 0.1 s.
		Util.utilizer.fadeInPanel(panel, 0.1f, 0);
		
		ShowShadow(1f, true, true, 0, 0.5f);
	}
	
	private IEnumerator cAttack(GameObject target)
	{
		// Wait until unfrozen
		while (this.Frozen)
			yield return null;
		
		this.ChangeAvatar(this.avatarNamePrefix + "2", true);
		
		// Start Particle System if has one
		for (int i = 0; i < eStrike.childCount; i++)
		{
			if (eStrike.GetChild(i).GetComponent<ParticleSystem>() != null)
			{
				eStrike.GetChild(i).GetComponent<ParticleSystem>().Stop();
				eStrike.GetChild(i).GetComponent<ParticleSystem>().Play();
			}
		}
		
		if (target.transform.root.GetComponent<Battle>() != null)
		{
			if (target.transform.root.GetComponent<Battle>().CanBeHit && target.transform.root.GetComponent<Battle>().PlayerHP > 0)
			{
				target.transform.root.GetComponent<Battle>().PlayerHP = target.transform.root.GetComponent<Battle>().PlayerHP - Damage;
				
				// Remain time, Ignore timescales, X factor, Y factor, Relative to Parent or not
				iTween.ShakePosition(target.transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
				
				if (target.transform.root.GetComponent<Battle>().PlayerHP <= 0 && !transform.root.GetComponent<Battle>().Over)
					target.transform.root.GetComponent<Battle>().GameOver(true);
			}
		}
		
		// Holds the strike pose for 0.35 s and waits out any freeze, then returns to the pose
		// ending in 1.
		yield return new WaitForSeconds(0.35F);
		
		// Wait until unfrozen
		while (this.Frozen)
			yield return null;
		
		this.reform();
	}
	
	private void reform()
	{
		this.ChangeAvatar(this.avatarNamePrefix + "1", true);
	}
	
	private void Update()
	{
		repositionZ();
		
		if (gwtw)
		{
			if (Util.utilizer.MovingBackground != null)
			{
				gwtwForce = Util.utilizer.BackgroundSpeed - gwtwFactor;
				
				if (gwtwForce < 0)
					gwtwForce = 0;
			}
			
			transform.Translate(gwtwForce * Vector3.down * Time.deltaTime / 12f, Space.Self);
			
			if (transform.root.GetComponent<Battle>() != null)
			{
				if (transform.root.GetComponent<Battle>().HitArea != null)
				{
					if (transform.position.y - 0.12f <= transform.root.GetComponent<Battle>().HitArea.transform.position.y)
					{
						if (this.CurrentHP > 0)
						{
							if (this.CanAttack)
							{
								this.CanAttack = false;
								
								// gwtw stays set on both strike paths, so the ninja keeps sinking
								// and reaches the exit check below.
								StartCoroutine(this.cAttack(this.collider.gameObject));
							}
						}
					}
				}
			}
			
			// Sinking 0.2 below the hit area ends the pass: the shield is hidden, hits are refused
			// and removal follows in 0.8 s.
			if (transform.position.y <= transform.root.GetComponent<Battle>().HitArea.transform.position.y - 0.2f)
			{
				gwtw = false;
				CanBeHit = false;
				
				NGUITools.SetActive(this.shield, false);
				
				Invoke("selfDisappear", 0.8f);
			}
		}
		
		// Re-checks gwtw so that a ninja whose pass just ended above does not schedule
		// selfDisappear twice.
		if (gwtw)
		{
			// The Boss strikes one of his parts
			if (transform.root.GetComponent<Battle>().IsBossPart || transform.root.GetComponent<Battle>().Over)
			{
				gwtw = false;
				CanBeHit = false;
				
				NGUITools.SetActive(this.shield, false);
				
				Invoke("selfDisappear", 0.8f);
			}
		}
		
		// Runs every frame. The destroyed shield compares equal to null on later frames, so it is
		// destroyed once.
		if (CurrentHP <= 0 && shield != null)
			Destroy(shield);
	}
	
	private void playSwoosh()
	{
		if (this.strikingSound == null)
			this.strikingSound = (AudioClip)Resources.Load("Sounds/enemy_throw", typeof(AudioClip));
		
		if (this.strikingSound != null)
			NGUITools.PlaySound(this.strikingSound, 0.8f * Util.utilizer.soundSize);
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.name == "HitArea")
		{
			if (CurrentHP > 0 && CanAttack)
			{
				CanAttack = false;
				StartCoroutine(cAttack(collider.gameObject));
			}
		}
	}
	
	private void selfDisappear()
	{
		// Sets a 0.5 s fade before removal through the die path.
		fadeDuration = 0.5f;
		
		Disappear("die");
	}
}
