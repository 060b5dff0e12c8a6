/*
 * A boss enemy that first appears through five fading copies of its avatar, then loops from a
 * defensive pause into a ranged slash, a random jump or a charged melee leap at the player's hit
 * area. Player weapon hits raise a counter; crossing AgroStartHit and AgroWarnHit raises
 * agroLevel, tints eAgro and enlarges the warning, and crossing AgroInsaneHit sets onInsane and
 * breaks into madlySlash. Update lowers agroLevel one step per AgroCooldownDuration without new
 * hits and sets Defense from onDefensive. Most steps run as coroutines, and Jump and the slash
 * tweens are handed the next method by its name string, so renaming those methods breaks the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Boss5 : BaseEnemy {
	private enum Form {Defensive, ShurikenSlashing, KunaiSlashing}
	public int AgroStartHit = 5;
	public int AgroWarnHit = 10;
	public int AgroInsaneHit = 15;
	public float AgroCooldownDuration = 1f;
	private GameObject agroWarning;
	private GameObject sprtSlash1, sprtSlash2;
	private GameObject eMetalCrash, eAgro;
	private GameObject eSlash1, eSlash2, eCharge;
	
	private AudioClip soundAgro, soundSlashHit;
	
	private bool isInitial = true;
	private bool onDefensive, onAgro, onInsane, onMeleePrepare;
	private int onAgroHitCount, agroLevel;
	private float agroCooldownMileStone;
	public float MeleeChargeTime = 1f;
	public int MeleeChargeHitLimit = 4;
	private int meleeChargeHitCount;
	private float meleePrepareEmissionRate;
	public float InsaneDamageMultiplier;
	/// <summary>
	/// Local position taken in setup before the boss is moved; a boss in a squad is put back here,
	/// others are placed at y 250.
	/// </summary>
	Vector3 initPos;
	/// <summary>
	/// Weapon objects that have already counted toward agro, so one weapon object adds to
	/// onAgroHitCount only on its first contact.
	/// </summary>
	BetterList<GameObject> weaponHitList = new BetterList<GameObject>();
	private void WakeUp() {
		setup();
	}
	
	private void setup() {
		// Puts enemyRate in front of the name each time setup runs, so a second call would add the
		// prefix again.
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;
		weaponForce.y = -25f;
		angleFactor = 5f;
		
		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		sprtSlash1 = Util.utilizer.FindChildByName(transform, "SprtSlash1").gameObject;
		sprtSlash2 = Util.utilizer.FindChildByName(transform, "SprtSlash2").gameObject;
		agroWarning = Util.utilizer.FindChildByName(transform, "AgroWarning").gameObject;
		eSlash1 = Util.utilizer.FindChildByName(transform, "eSlash1").gameObject;
		eSlash2 = Util.utilizer.FindChildByName(transform, "eSlash2").gameObject;
		eAgro = Util.utilizer.FindChildByName(transform, "eAgro").gameObject;
		eCharge = Util.utilizer.FindChildByName(transform, "eCharge").gameObject;
		// Saved so jump(1) can restore the charge particle rate after OnTriggerEnter sets it to 0
		// on a finished charge.
		meleePrepareEmissionRate = eCharge.GetComponent<ParticleSystem>().emissionRate;
		
		//reset stats to workable stats
		moveSpeed = 9f*baseMoveSpeed;
		initPos = transform.localPosition;
		ShowShadow(1f, isInitial, true, 0f, 0.5f);
		if (InSquad) {
			transform.localPosition = initPos;
		}else {
			transform.localPosition = new Vector3(0, 250, transform.localPosition.z);
		}
		StartCoroutine(cAppear());
	}
	
	private IEnumerator cAppear() {
		// NGUITools.RandomRange includes both ends, so the wait is 20..25 tenths, 2.0 to 2.5
		// seconds.
		yield return new WaitForSeconds(NGUITools.RandomRange(20, 25)/10f);
		for (int i=0; i<5; i++) {
			UISprite clone = NGUITools.AddWidget<UISprite>(transform.parent.gameObject);
			// RandomRange(0, 1)*1200 picks 0 or 1200, so each copy starts at x 600 or -600, with y
			// between -50 and 600.
			clone.transform.localPosition = new Vector3(600-NGUITools.RandomRange(0, 1)*1200, 600-NGUITools.RandomRange(0, 650), transform.localPosition.z);
			clone.atlas = SprtAvatar.atlas;
			clone.spriteName = SprtAvatar.spriteName;
			clone.pivot = UIWidget.Pivot.Bottom;
			clone.MakePixelPerfect();
			clone.alpha = 0.5f;
			// The midpoint mirrors the boss's world x, which makes each copy swing across the
			// screen before it reaches the avatar.
			Vector3 midPos = new Vector3(transform.position.x*-1, 0.8f -NGUITools.RandomRange(0, 10)/10f, transform.position.z);
			// Each copy moves in 0.6 seconds, then destroyClone is called on this object with the
			// copy as its argument.
			iTween.MoveTo(clone.gameObject, iTween.Hash("movetopath", false, "path", new Vector3[] {clone.transform.position, midPos, SprtAvatar.transform.position},  "time", 0.6f, "easetype", "linear", "position", SprtAvatar.transform.position, "oncomplete", "destroyClone", "oncompletetarget", gameObject, "oncompleteparams", clone.gameObject));
			yield return new WaitForSeconds(fadeDuration);
		}
	}
	
	private void destroyClone(GameObject clone) {
		GameObject.Destroy(clone, 0.2f);
		// Only the first copy to arrive starts the fade-in, because isInitial is cleared here and
		// the later copies skip it.
		if (isInitial) {
			isInitial = false;
			animate();
		}
	}
	
	private void animate() {
		StopCoroutine("cAnimate");
		StartCoroutine(cAnimate());
	}
	
	private IEnumerator cAnimate() {
		// Fades in the child named Panel over 4*fadeDuration, and defend waits the same time so
		// the boss is visible before it can act.
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform, "Panel").gameObject, 4*fadeDuration, 0);
		yield return new WaitForSeconds(4*fadeDuration);
		defend();
	}
	
	#region defend
	private void defend() {
		// Resets the pose each loop: it can be hit, it is defensive (Update gives Defense 0.5),
		// and any insane state ends.
		CanBeHit = true;
		onDefensive = true;
		onInsane = false;
		changeForm(Form.Defensive);
		isInitial = false;
		repositionZ();
		// Undoes the random rotation that showSlash applies while insane, and the offsets that
		// showSlashEffects adds up.
		sprtSlash1.transform.localEulerAngles = new Vector3(0, 0, 0);
		sprtSlash2.transform.localEulerAngles = new Vector3(0, 0, 0);
		eSlash1.transform.localPosition = new Vector3(0, 0, eSlash1.transform.localPosition.z);
		eSlash2.transform.localPosition = new Vector3(0, 0, eSlash2.transform.localPosition.z);
		if (eAgro.GetComponent<ParticleSystem>() != null) {
			eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0);
			eAgro.GetComponent<ParticleSystem>().Stop();
		}
		StopCoroutine("cDefend");
		StartCoroutine(cDefend());
	}
	
	private IEnumerator cDefend() {
		// With Speed 1 the pause is 0.8 to 1.6 seconds; a higher Speed shortens it.
		float delay = NGUITools.RandomRange(8, 16)/(10f*Speed);
		yield return new WaitForSeconds(delay);
		while (transform.root.GetComponent<Battle>().Over) {
			yield return null;
		}
		if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null && !transform.root.GetComponent<Battle>().Over) {
			onDefensive = false;
			// RandomRange(0, 10) gives 11 values, so 6 of 11 lead to attack and the rest to jump
			// with manner 0 or 1.
			if (NGUITools.RandomRange(0, 10)>4) { //attack!
				onAgroHitCount = 0;
				attack();
			}else { //jump elsewhere and get ready to slash by anime!
				jump(NGUITools.RandomRange(0, 1));
			}
		}
	}
	#endregion
	
	
	#region madly slash
	private void madlySlash() {
		//interrupt any defend cancellations or attack chance
		StopAllCoroutines();
		onDefensive = false;
		Vector3 nextPos = transform.localPosition;
		// x falls in -260..260; y comes from the local position of the hit area's grandparent, or
		// -600 without a Battle.
		nextPos.x = 260-NGUITools.RandomRange(0, 520);
		if (transform.root.GetComponent<Battle>() !=null) {
			GameObject hitArea = transform.root.GetComponent<Battle>().HitArea;
			if (hitArea != null) {
				nextPos.y = hitArea.transform.parent.parent.transform.localPosition.y;
			}
		}else {
			nextPos.y = -600;
		}
		// Adds a third of the avatar's height so the slash lands around the middle of the target,
		// not at its feet.
		nextPos.y += SprtAvatar.transform.localScale.y/3f; //middle adjustment
		//get a near hit area near the character and slash
		Jump(nextPos, "meleeSlash", 70);
	}
	#endregion
	
	#region jump
	private void jump(int manner) {
		if (manner == 0) { // jump randomly to another area
			Vector3 nextPos = transform.localPosition;
			nextPos.x = 260-NGUITools.RandomRange(0, 520);
			// y falls in -100..350 (400 minus 50..500); the boss then goes back to defend.
			nextPos.y = 400-NGUITools.RandomRange(50, 500);
			Jump(nextPos, "defend", 70);
		}else { // get prepare to madly charge near the character
			//show up charge effect at current position
			//charge for x time
			//show target next location
			//jump there fast
			onMeleePrepare = true;
			meleeChargeHitCount = 0;
			if (eCharge.GetComponent<ParticleSystem>() !=null) {
				eCharge.GetComponent<ParticleSystem>().Stop();
				eCharge.GetComponent<ParticleSystem>().emissionRate = meleePrepareEmissionRate;
				eCharge.GetComponent<ParticleSystem>().Play();
			}
			StopCoroutine("cMeleeCharge");
			StartCoroutine(cMeleeCharge());
		}
	}
	
	private IEnumerator cMeleeCharge() {
		yield return new WaitForSeconds(MeleeChargeTime);
		//if not being interrupted
		if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null) {
			if (!transform.root.GetComponent<Battle>().Over) {
				// Still true only if the player did not break the charge in time, so the boss
				// leaps to the hit area and slashes.
				if (onMeleePrepare) {
					onMeleePrepare = false;
					meleeChargeHitCount = 0;
					if (eAgro.GetComponent<ParticleSystem>() !=null) {
						eAgro.GetComponent<ParticleSystem>().Play();
						eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0.4f);
					}
					Vector3 nextPos = transform.localPosition;
					nextPos.x = 260-NGUITools.RandomRange(0, 520);
					if (transform.root.GetComponent<Battle>() !=null) {
						GameObject hitArea = transform.root.GetComponent<Battle>().HitArea;
						if (hitArea != null) {
							nextPos.y = hitArea.transform.parent.parent.transform.localPosition.y;
						}
					}else {
						nextPos.y = -600;
					}
					nextPos.y += SprtAvatar.transform.localScale.y/3f; //middle adjustment
					Jump(nextPos, "meleeSlash", 70);
				}else {
					// The charge was broken, so it jumps to a random spot and defends again.
					jump(0); // jump away first
				}
			}else {
				defend();
			}
		}
	}
	#endregion
	
	
	private void attack() {
		if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null) {
			// 0 leads to the shuriken slash and Attack(1, ...), 1 to the kunai slash and Attack(0,
			// ...).
			int rand = NGUITools.RandomRange(0, 1);
			StopCoroutine("cAttack");
			StartCoroutine(cAttack(rand));
		}
	}
	
	private IEnumerator cAttack(int attackMethod) {
		switch (attackMethod) {
			case 0:
				shurikenSlash();
				// The short wait lets the slash sprite show before Attack runs.
				yield return new WaitForSeconds(0.01f);
				if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null) {
					Attack(1, 0, -20, true);
				}
				yield return new WaitForSeconds(0.4f);
				changeForm(Form.Defensive);
				yield return new WaitForSeconds(0.1f);
				defend();
				break;
			case 1:
				kunaiSlash();
				yield return new WaitForSeconds(0.01f);
				if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null) {
					Attack(0, 0, -20, true);
				}
				yield return new WaitForSeconds(0.4f);
				changeForm(Form.Defensive);
				yield return new WaitForSeconds(0.1f);
				defend();
				break;
		}
	}
	
	private void shurikenSlash() {
		if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null) {
			changeForm(Form.ShurikenSlashing);
			showSlash(1);
		}
	}
	
	private void kunaiSlash() {
		if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null) {
			changeForm(Form.KunaiSlashing);
			showSlash(2);
		}
	}
	
	private void meleeSlash() {
		StopCoroutine("cMeleeSlash");
		StartCoroutine(cMeleeSlash(NGUITools.RandomRange(0, 1)));
	}
	
	private IEnumerator cMeleeSlash(int slashManner) {
		// The loop compares an int with the float InsaneDamageMultiplier, so 3.5 gives four hits
		// at i = 0..3.
		if (onInsane) { //only applies to the 2nd halves
			for (int i=0; i<InsaneDamageMultiplier; i++) {
				//create crashing effect
				Vector3 crashPos = transform.localPosition;
				// Each hit jitters the boss by -5..5 on both axes and keeps the jitter, so the
				// offsets add up over the loop.
				crashPos.x += 5-NGUITools.RandomRange(0, 10);
				crashPos.y += 5-NGUITools.RandomRange(0, 10);
				transform.localPosition = crashPos;
				
				// i%2 switches between the shuriken and kunai slash on each hit.
				meleeHit((i%2));
				
				yield return new WaitForSeconds(NGUITools.RandomRange(8, 10)/100f);
			}
		}else {
			meleeHit(slashManner);
		}
		// After the hits, eAgro alpha drops to 0.125 and then to 0 before the boss jumps away.
		yield return new WaitForSeconds(0.15f);
		changeForm(Form.Defensive);
		if (eAgro.GetComponent<ParticleSystem>() !=null) {
			eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0.125f);
		}
		yield return new WaitForSeconds(0.1f);
		if (eAgro.GetComponent<ParticleSystem>() !=null) {
			eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0);
		}
		jump(0);
	}
	
	private void meleeHit(int slashManner) {
		// Does nothing once the player has no HP left, so a slash cannot hit again after the fatal
		// one.
		if (CurrentHP>0 && transform.root.GetComponent<Battle>() !=null && transform.root.GetComponent<Battle>().PlayerHP>0) {
			if (!transform.root.GetComponent<Battle>().Over) {
				switch (slashManner) {
					case 0: 
						showSlashEffects(1);
						shurikenSlash();
					break;
					case 1: 
						showSlashEffects(2);
						kunaiSlash();
					break;
				}
				//cool screen animation
				iTween.ShakePosition(transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
				//deal damage
				if (onInsane) {
					transform.root.GetComponent<Battle>().PlayerHP -= Damage;
				}else {
					transform.root.GetComponent<Battle>().PlayerHP -= (int)(Damage*MeleeChargeHitLimit/2f);
				}
				if (transform.root.GetComponent<Battle>().PlayerHP<=0) {
					transform.root.GetComponent<Battle>().GameOver(true);
				}
			}else {
				defend();
			}
		}
	}
	
	private void showSlashEffects(int slashId) {
		GameObject slashEffectRoot = eSlash1;
		// Any id other than 1 picks eSlash2.
		if (slashId != 1) {
			slashEffectRoot = eSlash2;
		}
		if (slashEffectRoot.GetComponent<ParticleSystem>() !=null) {
			// Moves the effect by -40..40 from where it is now, so offsets add up across hits
			// until defend puts it back to 0.
			slashEffectRoot.transform.localPosition = new Vector3(slashEffectRoot.transform.localPosition.x+40-NGUITools.RandomRange(0, 80), slashEffectRoot.transform.localPosition.y+40-NGUITools.RandomRange(0, 80), slashEffectRoot.transform.localPosition.z);
			slashEffectRoot.GetComponent<ParticleSystem>().Play();
		}
	}
	
	private void showSlash(int slashId) {
		GameObject slashSprt = sprtSlash1;
		if (slashId != 1) {
			slashSprt = sprtSlash2;
		}
		if (onInsane) {
			slashSprt.transform.localEulerAngles = new Vector3(0, 0, 45-NGUITools.RandomRange(0, 90));
		}
		if (slashSprt.GetComponent<UISprite>() !=null) {
			slashSprt.GetComponent<UISprite>().alpha = 1;
		}
		NGUITools.SetActive(slashSprt, true);
		// Fades the sprite to 0 in 0.3 seconds and then calls hideSlash1 or hideSlash2 by a name
		// built from slashId.
		TweenAlpha tweenFadeAway = TweenAlpha.Begin(slashSprt, 0.3f, 0f);
		tweenFadeAway.to = 0f;
		tweenFadeAway.callWhenFinished = "hideSlash"+slashId;
		tweenFadeAway.eventReceiver = gameObject;
	}
	
	private void hideSlash1() {
		NGUITools.SetActive(sprtSlash1, false);
	}
	
	private void hideSlash2() {
		NGUITools.SetActive(sprtSlash2, false);
	}
	
	private void changeForm(Form form) {
		string orgSpriteName = SprtAvatar.spriteName;
		// The avatar sprite name must end in one character for the form: Defensive adds 1,
		// ShurikenSlashing 2, KunaiSlashing 3, so "x1" becomes "x2" when shuriken slashing.
		orgSpriteName = orgSpriteName.Substring(0, orgSpriteName.Length-1);
		ChangeAvatar(orgSpriteName + ((int)form+1).ToString(), true);
	}
	
	private void showAgro() {
		NGUITools.SetActive(agroWarning, true);
		// Scale is 0.75 at level 1 and 1.0 at level 2, matching the sizes set in
		// resetAgroHitCount.
		agroWarning.transform.localScale = new Vector3(0.75f+(agroLevel-1)*2.5f/10f, 0.75f+(agroLevel-1)*2.5f/10f, 1);
	}
	
	private void hideAgro() {
		NGUITools.SetActive(agroWarning, false);
	}
	
	/// <summary>
	/// The parameter hides the field of the same name. On a drop to a lower level the counter is
	/// set to that level's threshold, so with the default 5/10/15, falling to level 1 leaves the
	/// count at 5.
	/// </summary>
	private void resetAgroHitCount(int agroLevel) {
		switch (agroLevel) {
			case 0:
				onAgroHitCount = 0;
				agroWarning.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			break;
			case 1:
				onAgroHitCount = AgroStartHit;
				agroWarning.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			break;
			case 2:
				onAgroHitCount = AgroWarnHit;
				agroWarning.transform.localScale = new Vector3(1f, 1f, 1);
			break;
		}
	}
	
	private void OnTriggerEnter(Collider collider) {
		if (collider.GetComponent<BaseWeapon>() !=null &&
			collider.GetComponent<BaseWeapon>().ItemType == BaseItem.ItemTypes.AllyWeapon && 
			CanBeHit &&
			collider.GetComponent<BaseWeapon>().SelfControl
		) {
			// Insane hits neither add agro nor show the hit effect; they can still affect the
			// charge below.
			if (!onInsane) {
				transform.root.GetComponent<Battle>().EMCController.ShowAt(collider.transform.localPosition, true);
				//agro check
				if (!weaponHitList.Contains(collider.gameObject)) {
					weaponHitList.Add(collider.gameObject);
					onAgroHitCount++;
					//show agro warning and count as agro
					agroCooldownMileStone = Time.time;
					// With the defaults 5/10/15: hits 5 to 9 give level 1, 10 to 14 give level 2,
					// and hit 15 makes it insane.
					if (onAgroHitCount >= AgroStartHit && onAgroHitCount<AgroWarnHit) {
						onAgro = true;
						agroLevel = 1;
						if (eAgro.GetComponent<ParticleSystem>() !=null) {
							eAgro.GetComponent<ParticleSystem>().Play();
							eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0.125f);
						}
						showAgro();
					}
					if (onAgroHitCount >= AgroWarnHit && onAgroHitCount<AgroInsaneHit) {
						agroLevel = 2;
						if (eAgro.GetComponent<ParticleSystem>() !=null) {
							eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0.4f);
						}
						showAgro();
					}
					if (onAgroHitCount >= AgroInsaneHit && !onInsane) {
						onInsane = true;
						if (eAgro.GetComponent<ParticleSystem>() !=null) {
							eAgro.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, 0.8f);
						}
						madlySlash();
					}
				}
			}
			//charge slash
			if (onMeleePrepare) { 
				if (meleeChargeHitCount<MeleeChargeHitLimit) {
					meleeChargeHitCount++; 
				}
				// A bomb ends the charge at once whatever the count; setting the rate to 0 shows
				// that the charge is broken.
				if (meleeChargeHitCount>=MeleeChargeHitLimit || collider.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Bomb) { //enough charge time!
					meleeChargeHitCount = 0;
					onMeleePrepare = false;
					eCharge.GetComponent<ParticleSystem>().emissionRate = 0;
				}
			}
		}
	}
	
	private void Update() {
		if (CurrentHP>0) {
			//update the agro cooldown
			if (onAgro) {
				if (!onInsane) {
					// A milestone of 0 means no hit set it yet, so the cooldown starts from now.
					if (agroCooldownMileStone == 0) {
						agroCooldownMileStone = Time.time;
					}
					// Example with a 1 second cooldown: at level 2 with no hits, after 1 s it
					// drops to level 1 with count 5, and after another 1 s agro ends and the
					// warning is hidden.
					if (agroCooldownMileStone+AgroCooldownDuration<Time.time) {
						agroLevel--;
						if (agroLevel<=0) {
							onAgro = false;
							onAgroHitCount = 0;
							hideAgro();
						}else {
							resetAgroHitCount(agroLevel);
							agroCooldownMileStone = Time.time;
						}
					}
				}
			}
			//change def
			if (onDefensive) {
				Defense = 0.5f;
			}else {
				Defense = 0f;
			}
		}
	}
	
	private void playAgro() {
		if (soundAgro == null) {
			// Loaded on first use, then kept in the field for later calls.
			soundAgro = (AudioClip)Resources.Load("Sounds/boss_2_skill", typeof(AudioClip));
		}
		if (soundAgro != null) {
			NGUITools.PlaySound(soundAgro, 0.8f*Util.utilizer.soundSize);
		}
	}
}
