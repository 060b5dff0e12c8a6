/*
 * Drives a ninja that enters, drifts down with the scrolling background and slashes the player,
 * then leaps back up to strike again. AppearManner chooses the entry: 1 flies in on an arc from a
 * side edge, and any other value pops up where the ninja is placed. The entry tween calls attack,
 * Update descends and starts cAttack at the hit area, and the slash fade calls reform. For a
 * living ninja, reform runs prepareForCounterattack, whose tween ends in readyToAttack and re-arms
 * gwtw and CanAttack. The loop ends only when the descent force reaches 0 or the ninja dies.
 */
using UnityEngine;
using System.Collections;

public class NinjaEnemy5 : BaseEnemy
{
	private AudioClip 									slashingSound;
	private string 										avatarNamePrefix;
	public GameObject 									sprtSlash;
	public GameObject 									eSlash;
	public GameObject 									Body;
	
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
		// These fields are public so they can be set in the Inspector. Children are searched only
		// for the ones left null.
		if (this.sprtSlash == null)
			this.sprtSlash = Util.utilizer.FindChildByName(this.transform, "SprtSlash").gameObject;
		
		if (this.eSlash == null)
			this.eSlash = Util.utilizer.FindChildByName(this.transform, "eSlash").gameObject;
	}
	
	private void setNinjaStats()
	{
		this.IsReadyToSpawn = false;
		this.SpawnMilestone = 0f;
		this.avatarNamePrefix = this.AvatarName.Substring(0, this.AvatarName.Length - 1);
		this.EnemyName = this.enemyRate.ToString() + " " + this.EnemyName;
		
		this.CurrentHP = this.HP;
		this.moveSpeed = this.baseMoveSpeed;
		
		this.ChangeAvatar(this.AvatarName, false);
	}
	
	private IEnumerator appear()
	{
		yield return new WaitForSeconds(NGUITools.RandomRange(10, 20) / 10f);
		
		float randNum = NGUITools.RandomRange(1, 10);
		Vector3 toLocalPos;
		
		if (this.AppearManner == 1)
		{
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
				
				this.flipBody(this.Body, false);
			}
			
			// Starts 150 to 250 high, then lands 50 to 150 lower at an x in -300..300.
			initPos.y = 300 - NGUITools.RandomRange(50, 150);
			
			transform.localPosition = initPos;
			
			toLocalPos = transform.localPosition;
			toLocalPos.x = 300 - NGUITools.RandomRange(0, 600);
			toLocalPos.y -= NGUITools.RandomRange(50, 150);
		}
		else
		{
			if (randNum > 5f)
			{
				// Appear from the right
			}
			else
			{
				this.flipBody(this.Body, false);
			}
			
			// Any other manner places the ninja at x -300..300, y 50..150, and lands on that same
			// point. The path is therefore just a 30-unit hop up and back.
			transform.localPosition = new Vector3(300 - NGUITools.RandomRange(0, 600), NGUITools.RandomRange(50, 150), transform.localPosition.z);
			
			toLocalPos = transform.localPosition;
		}
		
		Vector3 midPoint = transform.localPosition;
		midPoint.y += 30;
		// The midpoint x is halfway between start and landing. For the in-place entry both are
		// equal, so only the 30-unit lift remains.
		midPoint.x = toLocalPos.x + ((transform.localPosition.x - toLocalPos.x) / 2);
		
		Appear(transform.localPosition, iTween.Hash("movetopath", false, "path", new Vector3[]{transform.localPosition, midPoint, toLocalPos}, "speed", this.moveSpeed * 8, "easetype", "linear", "islocal", true, "position", toLocalPos, "oncomplete", "attack"));
		
		yield return new WaitForSeconds(0.1f);
		
		this.CanBeHit = true;
	}
	
	private IEnumerator squadAppear()
	{
		yield return new WaitForSeconds(1.5f);
		
		float randNum = NGUITools.RandomRange(1, 10);
		Vector3 toLocalPos = transform.localPosition;
		Vector3 initPos = transform.localPosition;
		
		if (this.AppearManner == 1)
		{
			if (randNum > 5f)
			{
				// Appear from the right
				initPos.x = 550;
			}
			else
			{
				// Appear from the left
				initPos.x = -550;
				
				this.flipBody(this.Body, false);
			}
			
			// Formation entry starts anywhere from 50 below to 50 above the formation height.
			initPos.y += 100 - NGUITools.RandomRange(50, 150);
		}
		else
		{
			if (randNum > 5f)
			{
				// Appear from the right
			}
			else
			{
				this.flipBody(this.Body, false);
			}
			
			// Other manners start and end on the formation point, giving the same in-place hop.
			initPos = transform.localPosition;
		}
		
		Vector3 midPoint = initPos;
		midPoint.y += 30;
		midPoint.x = toLocalPos.x + ((initPos.x - toLocalPos.x) / 2);
		
		Appear(initPos, iTween.Hash("movetopath", false, "path", new Vector3[]{initPos, midPoint, toLocalPos}, "speed", this.moveSpeed * 8, "easetype", "linear", "islocal", true, "position", toLocalPos, "oncomplete", "attack"));
		
		yield return new WaitForSeconds(0.1f);
		
		this.CanBeHit = true;
	}
	
	/// <summary>
	/// Mirrors the SprtAvatar child and the slash sprite by negating their x scale. A second call
	/// restores both.
	/// </summary>
	private void flipAvatar()
	{
		Vector3 oeScale = Util.utilizer.FindChildByName(transform, "SprtAvatar").localScale;
		oeScale.x *= (-1f);
		Util.utilizer.FindChildByName(transform, "SprtAvatar").localScale = oeScale;
		
		Vector3 eeScale = this.sprtSlash.transform.localScale;
		eeScale.x *= (-1f);
		this.sprtSlash.transform.localScale = eeScale;
	}
	
	private void attack()
	{
		this.gwtw = true;
		
		ShowShadow(1f, true, true, 0, 0.5f);
	}
	
	private IEnumerator cAttack(GameObject target)
	{
		while (this.Frozen)
			yield return null;
		
		this.ChangeAvatar(this.avatarNamePrefix + "2", true);
		
		NGUITools.SetActive(this.sprtSlash, true);
		this.sprtSlash.GetComponent<UISprite>().MakePixelPerfect();
		
		// Resets alpha to 1 because the previous strike's fade left the sprite invisible.
		if (this.sprtSlash.GetComponent<UISprite>() != null)
			this.sprtSlash.GetComponent<UISprite>().alpha = 1f;
		
		// A 0.27 s fade whose end calls reform by name, so every strike leads to the next leap.
		TweenAlpha mta2 = TweenAlpha.Begin(this.sprtSlash, 0.27f, 0f);
		mta2.to = 0f;
		mta2.callWhenFinished = "reform";
		mta2.eventReceiver = gameObject;
		
		if (this.eSlash.GetComponent<ParticleSystem>() != null)
		{
			this.eSlash.GetComponent<ParticleSystem>().Stop();
			this.eSlash.GetComponent<ParticleSystem>().Play();
		}
		
		if (target.transform.root.GetComponent<Battle>() != null)
		{
			if (target.transform.root.GetComponent<Battle>().CanBeHit && target.transform.root.GetComponent<Battle>().PlayerHP > 0)
			{
				// Each strike subtracts Damage again, so repeated counterattacks keep draining the
				// player's HP.
				target.transform.root.GetComponent<Battle>().PlayerHP = target.transform.root.GetComponent<Battle>().PlayerHP - this.Damage;
				
				// Remain time, Ignore timescales, X factor, Y factor, Relative to Parent or not
				iTween.ShakePosition(target.transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
				
				if (target.transform.root.GetComponent<Battle>().PlayerHP <= 0 && !transform.root.GetComponent<Battle>().Over)
					target.transform.root.GetComponent<Battle>().GameOver(true);
			}
		}
		
		yield return new WaitForSeconds(0);
	}
	
	private void reform()
	{
		this.ChangeAvatar(this.avatarNamePrefix + "1", true);
		
		// A surviving ninja does not leave after striking. It leaps back up for another pass.
		if (this.CurrentHP > 0)
			this.prepareForCounterattack();
	}
	
	private void prepareForCounterattack()
	{
		Vector3 intermediatePosition = transform.localPosition;
		
		// Jumps to an x in -200..200 and 150 to 250 higher. For example, from (100, -50) with
		// rolls of 300 and 200, the target is (-100, 150) and the midpoint is (0, 160).
		float toX = 200 - NGUITools.RandomRange(0, 400);
		float toY = intermediatePosition.y + NGUITools.RandomRange(150, 250);
			
		intermediatePosition.x = toX;
		intermediatePosition.y = toY;
			
		Vector3 midPoint = intermediatePosition;
		midPoint.y += 10;
		midPoint.x = intermediatePosition.x + ((transform.localPosition.x - intermediatePosition.x) / 2);
			
		// A fixed 0.2 s leap. oncompletetarget sends readyToAttack back to this object.
		this.SimpleMove(transform.localPosition, iTween.Hash("movetopath", false, "path", new Vector3[]{transform.localPosition, midPoint, intermediatePosition}, "time", 0.2f, "easetype", "linear", "islocal", true, "position", intermediatePosition, "oncomplete", "readyToAttack", "oncompletetarget", this.gameObject));
	}
	
	private void readyToAttack()
	{
		// Both flags must be set again: Update needs gwtw to descend and CanAttack to strike.
		this.gwtw = true;
		this.CanAttack = true;
	}
	
	private void Update()
	{
		this.repositionZ();
		
		if (this.gwtw)
		{
			if (Util.utilizer.MovingBackground != null)
			{
				this.gwtwForce = Util.utilizer.BackgroundSpeed - this.gwtwFactor;
				
				if (gwtwForce < 0)
					gwtwForce = 0;
				
				if (gwtwForce == 0)
				{
					this.gwtw = false;
					
					// Clears CanBeHit as the ninja leaves, so no hit lands during the exit.
					this.CanBeHit = false;
					
					Disappear("move");
				}
			}
			
			transform.Translate(this.gwtwForce * Vector3.down * Time.deltaTime / 12f, Space.Self);
			
			if (transform.root.GetComponent<Battle>() != null)
			{
				if (transform.root.GetComponent<Battle>().HitArea != null)
				{
					// Strikes once its world y is within 0.12 of the hit area's y, as long as the
					// ninja is alive and armed.
					if (transform.position.y - 0.12f <= transform.root.GetComponent<Battle>().HitArea.transform.position.y)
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
		if (this.slashingSound == null)
			this.slashingSound = (AudioClip)Resources.Load("Sounds/enemy_throw", typeof(AudioClip));
		
		if (this.slashingSound != null)
			NGUITools.PlaySound(this.slashingSound, 0.8f * Util.utilizer.soundSize);
		else
			Debug.Log("Error playing 'enemy_throw' sound");
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.name == "HitArea")
		{
			// Both this trigger and Update clear CanAttack before starting cAttack, so each pass
			// runs one strike.
			if (this.CurrentHP > 0 && this.CanAttack)
			{
				this.CanAttack = false;
				
				this.gwtw = false;
				
				StartCoroutine(this.cAttack(collider.gameObject));
			}
		}
	}
}
