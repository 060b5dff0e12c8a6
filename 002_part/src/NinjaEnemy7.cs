/*
 * Drives a ninja that appears in place, drifts down with the background and throws a set number of
 * attacks spread over its stay before leaving. WakeUp resets stats and starts an entry coroutine.
 * The entry tween calls attack, which arms gwtw for Update's drift and starts the cAttack timer
 * loop. Update only moves the ninja, and the exit is decided in cAttack.
 */
using UnityEngine;
using System.Collections;

public class NinjaEnemy7 : BaseEnemy
{
	private AudioClip 									throwingSound;
	public bool IsDisciple;
	
	private void WakeUp()
	{
		this.setNinjaStats();
		
		if (!this.InSquad)
			StartCoroutine(this.casualAppear());
		else
			StartCoroutine(this.squadAppear());
	}
	
	private void setNinjaStats()
	{
		this.IsReadyToSpawn = false;
		this.SpawnMilestone = 0f;
		
		this.EnemyName = this.enemyRate.ToString() + " " + this.EnemyName;
		
		this.CurrentHP = this.HP;
		// Disappear("move") leaves at moveSpeed * 4; unset, the ninja never left.
		this.moveSpeed = this.baseMoveSpeed;
		
		this.weaponForce.y = -100f;
		
		this.ChangeAvatar(this.AvatarName, false);
	}
	
	private IEnumerator casualAppear()
	{
		yield return new WaitForSeconds(NGUITools.RandomRange(10, 20) / 10f);
		
		Vector3 appearPos = transform.localPosition;
		
		if (this.IsDisciple)
			appearPos.y = NGUITools.RandomRange(50, 150);
		else
			appearPos.y = NGUITools.RandomRange(350, 450);
		
		// Appears at an x in -260..260. The tween target equals the current position, so the ninja
		// does not travel.
		appearPos.x = 260 - NGUITools.RandomRange(0, 520);
		
		transform.localPosition = appearPos;
		
		Appear(transform.localPosition, iTween.Hash("easetype", "linear", "islocal", true, "position", appearPos, "oncomplete", "attack"));
		
		yield return new WaitForSeconds(0.1f);
	}

	private IEnumerator squadAppear()
	{
		yield return new WaitForSeconds(1.5f);
		
		Vector3 appearPos = transform.localPosition;
		
		// Squad members appear on their formation spot after a fixed 1.5 s.
		Appear(transform.localPosition, iTween.Hash("easetype", "linear", "islocal", true, "position", appearPos, "oncomplete", "attack"));
		
		yield return new WaitForSeconds(0.1f);
	}
	
	private void attack()
	{
		this.gwtw = true;
		this.CanBeHit = true;
		
		ShowShadow(1f, true, true, 0, 0.5f);
		
		StartCoroutine("cAttack");
	}
	
	private IEnumerator cAttack()
	{
		// Spreads AttackRate throws over AppearDuration. For example, a duration of 4 and a rate
		// of 3 give a 1 s delay, throws at 1, 2 and 3 s, and the exit at 4 s, plus any frozen
		// time.
		float attackDelay = this.AppearDuration / (this.AttackRate + 1);
		int attackTurns = this.AttackRate;
		
		while (attackTurns > 0)
		{
			yield return new WaitForSeconds(attackDelay);
			
			// Wait until unfrozen
			while (this.Frozen)
				yield return null;
			
			// A turn skipped while dead or unable to attack is not counted, so the loop waits
			// another delay and retries. With an AttackRate of 0 or less, the loop never runs and
			// no exit is triggered here.
			if (this.CurrentHP > 0 && this.CanAttack)
			{
				this.Attack(-1, 0, -20, true);
				
				attackTurns--;
				
				if (attackTurns <= 0)
				{
					yield return new WaitForSeconds(attackDelay);
					
					// Wait until unfrozen
					while (this.Frozen)
						yield return null;
					
					if (this.CurrentHP > 0 && this.CanAttack)
					{
						// Disappear
						this.gwtw = false;
						this.CanBeHit = false;
						Disappear("move");
					}
				}
			}
		}
		
		yield break;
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
			}
			
			transform.Translate(this.gwtwForce * Vector3.down * Time.deltaTime / 12f, Space.Self);
		}
	}
	
	private void playSwoosh()
	{
		if (this.throwingSound == null)
			this.throwingSound = (AudioClip)Resources.Load("Sounds/enemy_throw", typeof(AudioClip));
		
		if (this.throwingSound != null)
			NGUITools.PlaySound(this.throwingSound, 0.8f * Util.utilizer.soundSize);
	}
}
