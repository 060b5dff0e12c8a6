/*
 * Runs a boss enemy that splits into a rotating ring of soul projectiles and loops through moving,
 * a soul barrage and a charged slash. After a delayed appearance, standStill waits a random,
 * Speed-scaled time and then moves, casts, or attacks while moving; each branch ends by calling
 * standStill again or by re-appearing. Souls are created once into soulsHolder and reparented
 * between the ring's slots and the boss's parent as they are launched and recalled. The ring's
 * rotation speed is eased to mark each phase, and isOnKi, cleared after enough distinct weapon
 * hits, decides whether the charged slash lands.
 */
using UnityEngine;
using System.Collections;

public class Boss6 : BaseEnemy {
	
	private enum forms {
		Normal,
		SoulAttack,
		SlashPrepare,
		Slash
	}
	
	/// <summary>
	/// The slash deals Damage times the sum of this and SoulDamageMultiplier.
	/// </summary>
	public float SlashDamageMultiplier = 2.5f;
	/// <summary>
	/// Raised by spawnLevel * 2 in setup; it sets both the ring's slot count and the size of
	/// soulsHolder.
	/// </summary>
	public int NumSouls = 6;
	/// <summary>
	/// Total multiplier shared among all souls in a barrage, not applied per soul.
	/// </summary>
	public float SoulDamageMultiplier = 1.2f;
	/// <summary>
	/// The radius of the divided souls from this Boss.
	/// </summary>
	public int SoulsRingRadius = 180;
	/// <summary>
	/// The number of on-ki hits that must be made in order to interrupt Boss6's slash.
	/// </summary>
	public int OnKiHitLimit = 5;
	/// <summary>
	/// The duration that Boss6 charges its souls before slashing.
	/// </summary>
	public float OnKiDuration = 1.5f;
	
	private GameObject soulsRing;
	private GameObject sprtWhiteForm;
	private GameObject sprtCursedHand;
	/// <summary>
	/// x and y are a local position; z is used as the z rotation angle, not as depth.
	/// </summary>
	private Vector3 cursedHandUp = new Vector3(-50, 120, 0);
	private Vector3 cursedHandDown = new Vector3(-55, 155, -165);
	private GameObject sprtSlash;
	private GameObject soulResource;
	/// <summary>
	/// Filled up to NumSouls on the first soulDivideFrom call and reused after that.
	/// </summary>
	private BetterList<GameObject> soulsHolder = new BetterList<GameObject>();
	private GameObject eSoulsKi;
	private GameObject eHandOnFlames;
	private GameObject eSlash;
	private float soulsKiEmissionRate;
	/// <summary>
	/// Instance IDs of weapons that have already hit during this charge, so each weapon counts
	/// once.
	/// </summary>
	private BetterList<int> onKiHitObjects = new BetterList<int>();
	/// <summary>
	/// Overwritten in setupSoulsRing with ten times the magnitude of the resting ring speed.
	/// </summary>
	private float onKiSoulSpeed = 20f;
	private int onKiHitCount;
	/// <summary>
	/// Passed to ShowShadow on wake and set to false after the first appearance.
	/// </summary>
	private bool isInitial = true;
	private Vector3 cursedHandScale;
	private float soulInitSpeed;
	
	private Vector3 initPos;
	/// <summary>
	/// While true, move chains into itself instead of standStill; cReform clears it.
	/// </summary>
	private bool isAttacking = false;
	/// <summary>
	/// True during a charge; if it is still true when the charge ends, the slash proceeds.
	/// </summary>
	private bool isOnKi = false;
	
	
	
	
	// Use this for initialization
	private void WakeUp () {
		// setup must run first, because it raises NumSouls before the ring builds its slots.
		setup();
		setupSoulsRing();
		StartCoroutine(cWake());
	}
	
	private void setup(){
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;
		sprtSlash = Util.utilizer.FindChildByName(transform, "SprtSlash").gameObject;
		sprtWhiteForm = Util.utilizer.FindChildByName(transform, "SprtWhiteForm").gameObject;
		sprtCursedHand = Util.utilizer.FindChildByName(transform, "SprtCursedHand").gameObject;
		soulsRing = Util.utilizer.FindChildByName(transform, "SoulsRing").gameObject;
		eSoulsKi = Util.utilizer.FindChildByName(transform, "eSoulsKi").gameObject;
		eHandOnFlames = Util.utilizer.FindChildByName(transform, "eHandOnFlames").gameObject;
		eSlash = Util.utilizer.FindChildByName(transform, "eSlash").gameObject;
		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;
		soulResource = (GameObject) Resources.Load("Prefabs/Object/Enemy/Boss6Ki");
		if(eSoulsKi.GetComponent<ParticleSystem>() != null){
			soulsKiEmissionRate = eSoulsKi.GetComponent<ParticleSystem>().emissionRate;
		}
		// Example: spawnLevel 2 gives 6 + 4 = 10 souls.
		NumSouls += spawnLevel * 2;
		moveSpeed = baseMoveSpeed / 2;
		initPos = transform.localPosition;
		if(shadow == null){
			shadow = NGUITools.AddWidget<UISprite>(Util.utilizer.FindChildByName(transform, "SprtAvatar").transform.parent.parent.gameObject);
		}
		if(InSquad){
			transform.localPosition = initPos;
		}
		else{
			// Bosses outside a squad start at the top centre, 300 to 350 units up.
			Vector3 destination = new Vector3(0, NGUITools.RandomRange(300, 350), 0);
			transform.localPosition = destination;
		}
		cursedHandScale = sprtCursedHand.transform.localScale;
	}
	
	private void setupSoulsRing(){
		for(int i = 0; i < NumSouls; i++){
			GameObject soul = NGUITools.AddChild(soulsRing);
			soul.name = "SoulKi";
		  
			// Slots are evenly spaced starting straight up; with 6 souls they sit at 90, 150, 210
			// and so on degrees.
			float theta = i * 360f / NumSouls;
			theta += 90; //To make it facing up
			
			soul.transform.localPosition = new Vector3(SoulsRingRadius * Mathf.Cos(Mathf.PI * theta / 180), SoulsRingRadius * Mathf.Sin(Mathf.PI * theta / 180), 0);
		}
		
		// For even counts the ring turns by half a slot spacing (30 degrees for 6 souls), so no
		// slot sits straight up.
		if(NumSouls % 2 == 0){
			soulsRing.transform.localEulerAngles = new Vector3(0, 0, 180f / NumSouls);
		}
		
		AnimationSimpleRotate animation = soulsRing.AddComponent<AnimationSimpleRotate>();
		animation.rotateDirection = AnimationSimpleRotate.RotateDirection.backward;
		// Halves the default speed and flips its sign; soulInitSpeed is the resting speed that
		// every phase eases back to.
		animation.rotateSpeed /= -2;
		soulInitSpeed = animation.rotateSpeed;
		onKiSoulSpeed = Mathf.Abs(animation.rotateSpeed * 10f);
	}
	
	private IEnumerator cWake(){
		yield return new WaitForSeconds(1.2f);
		appearAt(transform.localPosition);
		ShowShadow(1, isInitial, true, -180, 0.5f);
	}
	
	private void appearAt(Vector3 pos){
		StartCoroutine(cAppear(pos));
	}
	
	/// <summary>
	/// Shows the Normal form, bursts the soul particles at triple emission for a second, spawns the
	/// souls, fades the panel in, and then enters the behaviour loop.
	/// </summary>
	private IEnumerator cAppear(Vector3 pos){
		yield return new WaitForSeconds(1.0f);
		changeForm (forms.Normal);
		if(transform.localPosition != pos){
			transform.localPosition = pos;
		}
		isInitial = false;
		if(eSoulsKi.GetComponent<ParticleSystem>() != null){
			eSoulsKi.GetComponent<ParticleSystem>().emissionRate = soulsKiEmissionRate * 3;
			eSoulsKi.GetComponent<ParticleSystem>().Play();
		}
		yield return new WaitForSeconds(1.0f);
		if(eSoulsKi.GetComponent<ParticleSystem>() != null){
			eSoulsKi.GetComponent<ParticleSystem>().emissionRate = soulsKiEmissionRate;
		}
		soulDivideFrom(transform.localPosition);
		Util.utilizer.fadeInPanel(Util.utilizer.FindChildByName(transform,"Panel").gameObject, 0.7f, 0f);
		
		yield return new WaitForSeconds(1.0f);
		standStill();
	}
	
	private void soulDivideFrom(Vector3 pos){
		for(int i = 0; i < soulsRing.transform.childCount; i++){
			GameObject ki;
			// The loop covers the ring's slots, whose count equals NumSouls, so later calls reuse
			// soulsHolder[i] instead of instantiating.
			if(soulsHolder.size < NumSouls){
				ki = NGUITools.AddChild(this.transform.parent.gameObject, soulResource);
				soulsHolder.Add(ki);
			}
			else{
				ki = soulsHolder[i];
			}
			
			// The soul is placed 60 units above the boss in the parent's space, then attached to
			// its slot; Unity keeps its world position, so the tween flies it from the boss to the
			// slot centre.
			ki.transform.parent = this.transform.parent;
			ki.transform.localPosition = this.transform.localPosition + new Vector3(0, 60, 0);
			ki.transform.parent = soulsRing.transform.GetChild(i).transform;
			iTween.MoveTo(ki, iTween.Hash("time", 2.0f, "position", Vector3.zero, "islocal", true));
			ki.GetComponent<Boss6Ki>().Raise();
		}
		
		// The soul list is handed to boundDisciples only while that list is empty, so it is
		// assigned once.
		if(boundDisciples.size < 1){
			boundDisciples = soulsHolder;
		}
	}
	
	private void standStill(){
		changeForm(forms.Normal);
		repositionZ();
		// Eases the ring back to resting speed, makes the boss hittable and sets Defense to 0.85.
		StartCoroutine(cInterpolateCastingSpeed(soulsRing.GetComponent<AnimationSimpleRotate>(), soulInitSpeed, 0.4f));
		CanBeHit = true;
		Defense = 0.85f;
		StartCoroutine(cStandStill());
	}
	
	private IEnumerator cStandStill(){
		// Example: Speed 1 waits 0.2 to 0.5 seconds; a higher Speed shortens the wait.
		yield return new WaitForSeconds(NGUITools.RandomRange(2, 5) / (10 * Speed));
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null){
			while(transform.root.GetComponent<Battle>().Over){
				yield return null;
			}
			if(!transform.root.GetComponent<Battle>().Over){
				// Low rolls move, the next band casts, and the rest launch souls while moving.
				int randomBehavior = NGUITools.RandomRange(0, 10);
				if(randomBehavior < 2){
					move();
				}
				else if(randomBehavior < 4){
					cast();
				}
				else{
					attack();
					move();
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the Boss6 to a random location on screen.
	/// </summary>
	private void move(){
		// x falls between -200 and 200, y between 0 and 300; z is kept.
		Vector3 destination = new Vector3(200 - NGUITools.RandomRange(0, 400), NGUITools.RandomRange(0, 300), transform.localPosition.z);
		string onComplete = string.Empty;
		// iTween calls the named method on arrival, so these strings must match the method names;
		// while attacking, the boss keeps hopping until isAttacking clears.
		if(isAttacking){
			onComplete = "move";	
		}
		else{
			onComplete = "standStill";
		}
		iTween.MoveTo(this.gameObject, iTween.Hash("speed", this.moveSpeed, "islocal", true, "position", destination, "oncomplete",  onComplete, "oncompletetarget", this.gameObject));
	}
	
	private void attack(){
		isAttacking = true;
		StartCoroutine(cAttack());
	}
	
	private IEnumerator cAttack(){
		// The ring spins up to three times resting speed before the souls are released.
		StartCoroutine(cInterpolateCastingSpeed(soulsRing.GetComponent<AnimationSimpleRotate>(), soulInitSpeed * 3, 0.4f));
		yield return new WaitForSeconds(0.7f);
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null){
			if(!transform.root.GetComponent<Battle>().Over){
				changeForm(forms.SoulAttack);
				// Each soul is detached from its slot and launched 0.05 seconds after the previous
				// one. Example: Damage 10, multiplier 1.2 and 6 souls give 12 / 6 = 2 per soul.
				for(int i = 0; i < soulsHolder.size; i++){
					soulsHolder[i].transform.parent = this.transform.parent;
					// Each soul carries its share of SoulDamageMultiplier times Damage, at least 1.
					if((int) (SoulDamageMultiplier * Damage / NumSouls) > 0){
						soulsHolder[i].GetComponent<Boss6Ki>().Damage = (int) (SoulDamageMultiplier * Damage / NumSouls);
					}
					else{
						soulsHolder[i].GetComponent<Boss6Ki>().Damage = 1;
					}
					soulsHolder[i].GetComponent<Boss6Ki>().Attack();
					yield return new WaitForSeconds(0.05f);
				}
				// The boss takes full damage during the recovery window until the next standStill.
				Defense = 0;
				StartCoroutine(cReform());
			}
			else{
				standStill();
			}
		}
		
	}
	
	private IEnumerator cReform(){
		yield return new WaitForSeconds(0.7f);
		changeForm (forms.Normal);
		yield return new WaitForSeconds(1.0f);
		// A boss that died meanwhile has its souls destroyed (BaseEnemy.Die): it re-forms no more.
		if(CurrentHP <= 0) yield break;
		soulDivideFrom(transform.localPosition);
		yield return new WaitForSeconds(1.0f);
		isAttacking = false;
	}
	
	private void cast(){
		// Resets the hit count so a new charge needs a full OnKiHitLimit of new hits.
		isOnKi = true;
		onKiHitCount = 0;
		changeForm (forms.SlashPrepare);
		StartCoroutine(cCasting());
	}
	
	private IEnumerator cCasting(){
		AnimationSimpleRotate ringRotateAnimation = soulsRing.GetComponent<AnimationSimpleRotate>();
		// The ring spins up to onKiSoulSpeed over OnKiDuration; the extra 0.1 second lets that
		// easing finish.
		StartCoroutine(cInterpolateCastingSpeed(ringRotateAnimation, onKiSoulSpeed, OnKiDuration));
		yield return new WaitForSeconds(OnKiDuration + 0.1f);
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null){
			if(!transform.root.GetComponent<Battle>().Over){
				TweenAlpha.Begin(sprtWhiteForm, 0.2f, 0);
				// isOnKi still true means fewer than OnKiHitLimit distinct weapons struck the boss
				// during the charge.
				if(isOnKi){
					isOnKi = false;
					onKiHitObjects.Clear();
					for(int i = 0; i < soulsHolder.size; i++){
						// Souls are pulled out of the ring to a point 60 units above the boss.
						soulsHolder[i].transform.parent = this.transform.parent;
						iTween.MoveTo(soulsHolder[i], iTween.Hash("time", 0.5f, "position", this.transform.localPosition + new Vector3(0, 60, 0), "islocal", true));
					}
				
					// The hand is raised, shown at half scale and grown to full scale over 0.18
					// seconds.
					sprtCursedHand.transform.localPosition = new Vector3((float) cursedHandUp.x, (float) cursedHandUp.y, 0);
					sprtCursedHand.transform.localEulerAngles = new Vector3(0, 0, (float) cursedHandUp.z);
					NGUITools.SetActiveSelf(sprtCursedHand, true);
					sprtCursedHand.transform.localScale = cursedHandScale / 2;
					TweenAlpha.Begin(sprtCursedHand, 0.2f, 1.0f);
					iTween.ScaleTo(sprtCursedHand, iTween.Hash("time", 0.18f, "scale", cursedHandScale, "islocal", true, "easetype", "easeinquad"));
					if(eHandOnFlames.GetComponent<ParticleSystem>() != null){
						eHandOnFlames.GetComponent<ParticleSystem>().Stop();
						eHandOnFlames.GetComponent<ParticleSystem>().Play();
					}
					
					yield return new WaitForSeconds(0.6f);
					if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over){
						// The ring slows to rest and the souls go to sleep, so they cannot deal or
						// take hits.
						StartCoroutine(cInterpolateCastingSpeed(soulsRing.GetComponent<AnimationSimpleRotate>(), soulInitSpeed, 0.4f));
						for(int i = 0; i < soulsHolder.size; i++){
							soulsHolder[i].GetComponent<Boss6Ki>().Sleep();
						}
					}
					yield return new WaitForSeconds(0.4f);
					if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over){
						float destination;
						// The dive target sits 200 units above the hit area's grandparent, or at
						// -400 without one; on arrival iTween calls slash.
						if(transform.root.GetComponent<Battle>() != null){
							GameObject hitArea = transform.root.GetComponent<Battle>().HitArea;
							if(hitArea != null){
								destination = hitArea.transform.parent.parent.transform.localPosition.y + 200;
							}
							else{
								destination = -400;
							}
						}
						else{
							destination = -400;
						}
						iTween.MoveTo(gameObject, iTween.Hash("time", 0.25f, "y", destination, "islocal", true, "easetype", "easeInQuad", "oncomplete", "slash", "oncompletetarget", this.gameObject));
					}
				}
				else{
					// The charge was interrupted by hits, so the boss goes back to the loop
					// without slashing.
					isOnKi = false;
					standStill();
				}
			}
			else{
				standStill();
			}
		}
	}

	private void slash(){
		if(CurrentHP > 0){
			changeForm(forms.Slash);
			if(eSlash.GetComponent<ParticleSystem>() != null){
				eSlash.GetComponent<ParticleSystem>().Play();
			}
			if(transform.root.GetComponent<Battle>() != null){
				// Example: Damage 10 gives 10 * (2.5 + 1.2) = 37 damage after truncation.
				transform.root.GetComponent<Battle>().PlayerHP -= (int) (Damage * (SlashDamageMultiplier + SoulDamageMultiplier));
				iTween.ShakePosition(transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
				// The Over check makes sure GameOver is triggered only once.
				if(transform.root.GetComponent<Battle>().PlayerHP <= 0 && ! transform.root.GetComponent<Battle>().Over){
					transform.root.GetComponent<Battle>().GameOver(true);
				}
				Util.utilizer.FlashScreen( new Color(1.0f, 1.0f, 1.0f, 0.2f), 0.1f, -900);
			}
		}
	}
	
	/// <summary>
	/// Runs when the hand's fade-out, set up in changeForm Slash, finishes; it resets the sprites
	/// for the next cast and re-appears at the top, which restarts cAppear.
	/// </summary>
	private void slashFinished(){
		CanBeHit = false;
		NGUITools.SetActiveSelf(sprtCursedHand, false);
		NGUITools.SetActiveSelf(sprtSlash, false);
		sprtCursedHand.GetComponent<UISprite>().alpha = 0;
		sprtSlash.GetComponent<UISprite>().alpha = 1;
		Util.utilizer.fadeOutPanel(Util.utilizer.FindChildByName(transform,"Panel").gameObject, 0.5f, false, 0.2f);
		eSoulsKi.GetComponent<ParticleSystem>().Stop();
		appearAt(new Vector3(0, NGUITools.RandomRange(300, 350), 0));
	}
	
	/// <summary>
	/// Lerps from the current speed to maxSpeed over factor seconds. Example: easing 5 to 50 over
	/// 1.5 s gives 27.5 at 0.75 s. If the speed already equals the target, the loop runs once at t
	/// = 1.
	/// </summary>
	private IEnumerator cInterpolateCastingSpeed(AnimationSimpleRotate ringRotateAnimation, float maxSpeed, float factor){
		float pointInTime = 0;
		float initSpeed = ringRotateAnimation.rotateSpeed;
		if(initSpeed == maxSpeed){
			pointInTime = factor;
		}
		while(pointInTime <= factor){
			if(ringRotateAnimation != null){
				ringRotateAnimation.rotateSpeed = Mathf.Lerp(initSpeed, maxSpeed, pointInTime / factor);
			}
			pointInTime += Time.deltaTime;
			yield return 0;
		}
	}
	
	private void changeForm(forms form){
		// Drops the last character of AvatarName and appends the form's digit from 1 to 4.
		string avatarName = AvatarName.Substring(0, AvatarName.Length - 1);
		switch(form){
		case forms.Normal :
			ChangeAvatar(avatarName + 1, true);
			break;
		case forms.SoulAttack :
			ChangeAvatar(avatarName + 2, true);
			break;
		case forms.SlashPrepare :
			ChangeAvatar(avatarName + 3, true);
			NGUITools.SetActiveSelf(sprtWhiteForm, true);
			TweenAlpha.Begin(sprtWhiteForm, 0.6f, 1);
			break;
		case forms.Slash :
			ChangeAvatar(avatarName + 4, true);
			sprtCursedHand.transform.localPosition = new Vector3((float) cursedHandDown.x, (float) cursedHandDown.y, 0);
			sprtCursedHand.transform.localEulerAngles = new Vector3(0, 0, (float) cursedHandDown.z);
			NGUITools.SetActiveSelf(sprtCursedHand, true);
			if(eHandOnFlames.GetComponent<ParticleSystem>() != null){
				eHandOnFlames.GetComponent<ParticleSystem>().Stop();
			}
			TweenAlpha attackHand = TweenAlpha.Begin(sprtCursedHand, 0.2f, 0);
			// The fade's completion calls slashFinished by name on this object.
			attackHand.callWhenFinished = "slashFinished";
			attackHand.eventReceiver = this.gameObject;
			NGUITools.SetActiveSelf(sprtSlash, true);
			TweenAlpha.Begin(sprtSlash, 0.17f, 0);
			break;
		}
	}
	
	private void OnTriggerEnter(Collider collider){
		// Hits count only while the boss is charging and hittable, and only from ally weapons.
		if(collider.GetComponent<BaseItem>() != null && collider.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon && CanBeHit && isOnKi){
			if(!onKiHitObjects.Contains(collider.gameObject.GetInstanceID())){
				onKiHitCount ++;
				onKiHitObjects.Add(collider.gameObject.GetInstanceID());
				// Reaching the limit clears isOnKi, which cCasting reads to cancel the slash.
				if(onKiHitCount >= OnKiHitLimit){
					isOnKi = false;
					onKiHitCount = 0;
					onKiHitObjects.Clear();
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(transform.root.GetComponent<Battle>() != null){
			if(transform.root.GetComponent<Battle>().Over){
				// While the battle is over, z is set to 300; otherwise it is kept at 0.
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 300); //Make fixed to screen and above bars
			}
			else{
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
			}
		}
	}
}
