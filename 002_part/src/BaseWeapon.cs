/*
 * Runs one weapon in a battle: its level sets its damage, upgrade cost and stock, it moves by x
 * and y speeds, and it settles what happens when it touches something. Initialize calls LevelUp,
 * then finds the "WeaponCore" and "Panel" children and may schedule the object's destruction after
 * LifeTime. Unity's trigger and collision callbacks send each contact one of three ways: enemy
 * contact goes to causeDamage and ReactToEnemy, a "HitArea" contact takes player HP, and contact
 * with another weapon goes to onContactWithWeapons, which picks kunaiReact or shurikenReact by
 * weaponForm. IgnoreList holds instance IDs so the same enemy or weapon is not handled twice, and
 * split seeds the pieces it spawns with entries in that list.
 */
using UnityEngine;
using System;


public class BaseWeapon : BaseItem {

	//Encoder
	private string encodeCurrentInStock;
	/// <summary>
	/// Enscript fills and reads these strings, together with the currentInStock one declared just
	/// above.
	/// </summary>
	private string encodeLevel;
	private string encodeStock;
	
	//enum attribute

	public enum BonusStatsTypes{
		/// <summary>
		/// These name the four slots of mBonusStats. Each slot is read as a percentage, since every
		/// formula divides it by 100f.
		/// </summary>
		Attack,
		Coin,
		Stock,
		Exp
	}
	
	public WeaponForm weaponForm;
	public enum WeaponForm{
		Shuriken,
		Kunai,
		Slash,
		Bomb,
		Shield,
		ChainBlade

	}
	public WeaponType weaponType;
	public enum WeaponType{
		SwipeToShoot,
		SwipeToSlice,
		TouchToShoot,
		TouchToExplode,
		Defend
	}
	public WeaponEffects weaponEffect;
	public enum WeaponEffects{
		None,
		Frozen,
		Explosive
	}
	
	public WeaponID weaponId = WeaponID.Generic;
	public enum WeaponID{
		Shuriken,
		MultiShuriken,
		Kunai,
		Slash,
		Bomb,
		Shuriken50,
		Shuriken99,
		KunaiExplode,
		ShurikenIce,
		ShurikenPo,
		ShurikenSplit8,
		KunaiExplode2,
		KunaiExplode3,
		MultiKunai1_3,
		MultiKunai1_5,
		MultiKunai2_3,
		MultiKunai2_5,
		MultiKunai3_3,
		MultiKunai3_5,
		MultiShuriken50,
		MultiShuriken99,
		Generic,
		ShurikenTornado,

		ShurikenComet,
		Kunai2,
		Kunai3,
		Bomb1,
		Kunai1,
		Kunai501,
		KunaiExplode21,
		KunaiExplode31,
		MultiKunai2_31,
		MultiKunai2_32,
		MultiKunai2_51,
		MultiKunai2_52,
		MultiKunai3_51,
		MultiKunai3_52,
		MultiKunai3_53,
		MultiShuriken501,
		MultiShuriken502,
		MultiShuriken503,
		Shuriken1,
		Shuriken501,
		ShurikenComet1,
		ShurikenComet2,
		ShurikenPo1,
		ShurikenPo2,
		ShurikenPo3,
		MultiShuriken001,
		ShurikenGiant,
		ShurikenZigzag,
		ShurikenGiant2,
		ShurikenGiant3,
		ShurikenZigzag2,
		ShurikenZigzag3,
		HomingMissile,
		HomingMissile2,
		HomingMissile3
	}

	//local variable
	private int level = 1;
	/// <summary>
	/// Damage returns this only when Level is above 1. At level 1 the getter works the value out
	/// each time it is read.
	/// </summary>
	private int mUpgradeCost;
	private int mDamage;

	private float ySpeed;
	private float xSpeed;
	private float ySpeedLimit;
	private float xSpeedLimit;
	/// <summary>
	/// Cleared once a weapon is spent, so contacts that come later do nothing.
	/// </summary>
	private bool canCauseDamage = true;
	/// <summary>
	/// Restocking uses recovered and recoveryTimeCount as a two-step timer, and LevelUp resets
	/// both.
	/// </summary>
	private bool recovered;
	private float recoveryTimeCount;
	/// <summary>
	/// Cleared when the weapon stops. kunaiReact and shurikenReact use it so that only the first
	/// stop is handled.
	/// </summary>
	private bool selfControl = true;

	//other
	public int BaseUpgradeCost;
	public int BaseDamage;
	public float DamageGrowFactor;
	public float UpgradeCostIncreaseFactor;


	public float MinSpeed = 50;
	public float MaxSpeed = 400;
	public float RecoveryDuration;
	public float LifeTime;
	public int MaxChain;
	/// <summary>
	/// Counts chain hops made by getNextChainedTarget, and chainedAttack compares it against
	/// MaxChain.
	/// </summary>
	private int hitTargetCount;

	//spawn
	public float DelayBetweenShots;
	public Vector3 ScaleInBattle = new Vector3(0.6f,0.6f,1);
	public int NumberOfShots = 1;

	//Additional Feature
	public bool WillSeparateWhenHit;
	public int NumberOfPieces;
	/// <summary>
	/// Pieces take this share of the parent's Damage as their BaseDamage. For example, Damage 30 ×
	/// 0.5 gives 15.
	/// </summary>
	public float PieceDamageMultiplier = 0.5f;
	public float PieceSpeed = 20;
	[HideInInspector]
	public bool HitTarget;

	//Sound
	private AudioClip clink;
	private AudioClip hitEnemySound;

	//Gameobjects
	protected GameObject weaponCore;
	public GameObject Piece;
	[HideInInspector]
	public GameObject mPanel;
	[HideInInspector]
	public GameObject Owner;
	//graphics
	public GameObject[] Trails;
	public GameObject[] DisposableTrails;

	//useful info
	[HideInInspector]
	public Vector3 LastPos;

	private int[] mBonusStats = new int[4];
	/// <summary>
	/// Instance IDs of enemies already hit, and of weapons or owners that a split piece must pass
	/// through.
	/// </summary>
	public BetterList<int> IgnoreList = new BetterList<int>();
	public ParticleSystem eHitEnemy;

	/**********************************/
	/************scripting*************/
	/**********************************/
	
	public void Enscript(bool value){
		// True passes currentInStock, level and mStock, each with its string field, by ref to the
		// Base64 encode helper. False passes the same three pairs to the decode helper.
		if(value){
			Util.endcodeBase64(ref currentInStock,ref encodeCurrentInStock);
			Util.endcodeBase64(ref level,ref encodeLevel);
			Util.endcodeBase64(ref mStock,ref encodeStock);
		}else{
			Util.decodeBase64(ref currentInStock,ref encodeCurrentInStock);
			Util.decodeBase64(ref level,ref encodeLevel);
			Util.decodeBase64(ref mStock,ref encodeStock);
		}
	}
	
	/**********************************/
	/************unity go**************/
	/**********************************/

	public int[] BonusStats{
		get{return mBonusStats;}
		set{mBonusStats = value;}
	}

	/**********************************/
	/************accessors*************/
	/**********************************/
	public int Level{
		get{ return level;}
		set{ level=value;}
	}
	public int UpgradeCost{
		get{ return mUpgradeCost;}
		set{ mUpgradeCost=value;}
	}
	public float RatedDamage{
		get{
			// Rate comes from BaseItem. For example, BaseDamage 20 and Rate 5 give 20 + 20×5/10 =
			// 30.
			return BaseDamage + (float)BaseDamage*Rate/10;
		}
	}
	public int Damage{
		// At level 1 the value is computed from the current BaseDamage, so writes to the setter
		// are not seen. For example, RatedDamage 30 with an Attack bonus of 10 gives ceil(30 + 3)
		// = 33.
		get{if(Level==1)return Mathf.CeilToInt((RatedDamage + (RatedDamage*BonusStats[(int)BonusStatsTypes.Attack]/100f))); return mDamage;}
		set{ mDamage=value;}
	}
	public float XSpeed{
		get{ return xSpeed;}
		set{ xSpeed=value;}
	}
	public float YSpeed{
		get{ return ySpeed;}
		set{ ySpeed=value;}
	}
	public float XSpeedLimit{
		get{ return xSpeedLimit;}
		set{ xSpeedLimit=value;}
	}
	public float YSpeedLimit{
		get{ return ySpeedLimit;}
		set{ ySpeedLimit=value;}
	}
	public bool CanCauseDamage{
		get{ return canCauseDamage;}
		set{ canCauseDamage=value;}
	}
	public bool SelfControl{
		get{ return selfControl;}
		set{ selfControl=value;}
	}
	/**********************************/
	/*********public methods***********/
	/**********************************/


	public void SetStats(int[] stats){
		// Copies at most four entries. A shorter input leaves the remaining slots as they were,
		// and extra entries are ignored.
		for(int i=0;i<BonusStats.Length;i++){
			if(i < stats.Length){
				BonusStats[i] = stats[i];
			}
		}
	}
	public void Initialize(int level){
		LevelUp(level);
		ItemEffectType = ItemEffectTypes.Damage;
		// When a WeaponCore child exists, its UISprite is resized pixel-perfect. The same check
		// also decides whether the panel fades in.
		Transform weaponCoreTransform = Util.utilizer.FindChildByName(this.transform,"WeaponCore");
		if(weaponCoreTransform!=null){
			weaponCore = weaponCoreTransform.gameObject;
			if(weaponCore.GetComponent<UISprite>()!=null)
				weaponCore.GetComponent<UISprite>().MakePixelPerfect();
		}
		// Falls back to this object as the panel. That keeps mPanel non-null for the later fade
		// calls and the depth setting.
		if(Util.utilizer.FindChildByName(this.transform,"Panel")!=null){
			mPanel = Util.utilizer.FindChildByName(this.transform,"Panel").gameObject;
		}else{
			mPanel = gameObject;
		}
		if(mPanel.GetComponent<UIPanel>()!=null){
			mPanel.GetComponent<UIPanel>().depth = 100;
		}
		if(weaponCore!=null)
		Util.utilizer.fadeInPanel(mPanel,0.15f);

		// Any LifeTime above zero schedules destruction. Zero or less leaves the lifetime
		// unlimited.
		if(LifeTime > 0)
			Destroy(gameObject,LifeTime);
	}
	/// <summary>
	/// The argument can only raise Level, never lower it. An argument of 0, as split passes, also
	/// skips resetting Damage. For example, Level 3, BaseDamage 20, Rate 5 and DamageGrowFactor 0.1
	/// give afterUpgrade 30, increment 30×0.1×9 = 27 and Damage 57 before the Attack bonus.
	/// BaseUpgradeCost 100 with factor 0.5 gives UpgradeCost 100 + 100×0.5×9 = 550.
	/// </summary>
	public void LevelUp(int level){
		if(level!=0)
			Damage = BaseDamage;
		UpgradeCost = BaseUpgradeCost;
		if(level>Level)
			Level = level;
		if(Level>1){
			float afterUpgrade = (float)BaseDamage + ((float)BaseDamage) * Rate/10;
			float increment = afterUpgrade * DamageGrowFactor * Level * Level ;
			float dmg = afterUpgrade + increment;
			Damage = Mathf.CeilToInt((dmg + (dmg*BonusStats[(int)BonusStatsTypes.Attack]/100f)));
		}
		UpgradeCost = (int)(BaseUpgradeCost + BaseUpgradeCost * UpgradeCostIncreaseFactor * Level * Level);
		// Stock is BaseStock raised by the Stock bonus percentage and then rounded up.
		Stock = Mathf.CeilToInt((BaseStock + (BaseStock*BonusStats[(int)BonusStatsTypes.Stock]/100f)));
		InitializeItem();
		// Clearing the timer here means the first restock needs Time.time to pass
		// RecoveryDuration.
		recovered = false;
		recoveryTimeCount = 0;
	}
	public void LevelUp(){
		LevelUp(level);
	}

	/// <summary>
	/// Leaves out Rate and the bonus stats. For example, BaseDamage 20, factor 0.1 and Level 3 give
	/// ceil(20 + 18) = 38.
	/// </summary>
	public int GetUpgradedBaseDamage(){
		if(Level > 1)
			return Mathf.CeilToInt(BaseDamage + BaseDamage * DamageGrowFactor * Level * Level);
		else return BaseDamage;
	}

	public void Upgrade(){
		LevelUp(level + 1); 
	}
	
	/// <summary>
	/// Meant to be called again and again. Once RecoveryDuration has passed since
	/// recoveryTimeCount, one call sets recovered. The next call adds one unit, without going past
	/// Stock, and restarts the timer.
	/// </summary>
	public void Restocking(){
		if(recovered){
			recovered = false;
			recoveryTimeCount = Time.time;
			if(CurrentInStock < Stock){
				CurrentInStock += 1;
			}
		}else{
			if( RecoveryDuration + recoveryTimeCount < Time.time)
				recovered = true;
		}
	}


	/// <summary>
	/// A Defense value in (0, 1] is taken as a fraction of Damage. For example, Damage 40 and
	/// Defense 0.25 give 40 − 10 = 30. Any other Defense is subtracted as a flat amount, and a
	/// result of 0 or less becomes NGUITools.RandomRange(0,1). The final hit is scaled by the
	/// player's Attack and then truncated.
	/// </summary>
	protected void causeDamage(GameObject target, int additionalDamage = 0){
		if(target.GetComponent<BaseEnemy>()!=null){
			float rawDefense = target.gameObject.GetComponent<BaseEnemy>().Defense;
			
			int damage = 0;
			
			if(rawDefense <= 1 && rawDefense > 0){
				damage = Damage + additionalDamage - (int)(rawDefense * Damage);
			}else{
				damage = Damage + additionalDamage - (int)rawDefense;
				if(damage<=0)
					damage = NGUITools.RandomRange(0,1);
			}
			target.gameObject.GetComponent<BaseEnemy>().CurrentHP -= (int)((float)damage * Util.utilizer.playerData.Attack);			
			
			
			
			// On a kill, HP is clamped to 0 and rewards go to the root Battle. Exp and coin
			// bonuses apply one after another: ExpDrop 10 with AddExpPercentage 0.2 gives 12, and
			// an Exp bonus of 50 then gives 18. Bosses count toward Bosses and trigger Dethrone,
			// and all other enemies count as Kills.
			if(target.gameObject.GetComponent<BaseEnemy>().CurrentHP <= 0){
				target.gameObject.GetComponent<BaseEnemy>().CurrentHP = 0;
				if(transform.root.GetComponent<Battle>()!=null){
					transform.root.GetComponent<Battle>().Score += target.GetComponent<BaseEnemy>().Point;					
					
					int expGetted = target.GetComponent<BaseEnemy>().ExpDrop;
					expGetted += Mathf.CeilToInt(expGetted*Util.utilizer.playerData.Character.AddExpPercentage);
					expGetted += Mathf.CeilToInt(expGetted*BonusStats[(int)BonusStatsTypes.Exp]/100f);
					transform.root.GetComponent<Battle>().ExpGained += expGetted;
					
					int coinGetted = target.GetComponent<BaseEnemy>().CoinDrop;
					coinGetted += Mathf.CeilToInt(coinGetted*Util.utilizer.playerData.Character.AddCoinPercentage);
					coinGetted += Mathf.CeilToInt(coinGetted*BonusStats[(int)BonusStatsTypes.Coin]/100f);
					transform.root.GetComponent<Battle>().Coin += coinGetted;
					transform.root.GetComponent<Battle>().Diamond += target.GetComponent<BaseEnemy>().DiamondDrop;
					if(target.gameObject.GetComponent<BaseEnemy>().enemyRate == BaseEnemy.EnemyRate.Boss){
						transform.root.GetComponent<Battle>().Bosses ++;
						transform.root.GetComponent<Battle>().Dethrone();
					}else{
						transform.root.GetComponent<Battle>().Kills ++;
					}
				}
				target.gameObject.GetComponent<BaseEnemy>().Die();				
				target.SendMessage("onDead",SendMessageOptions.DontRequireReceiver);
			}else{
				target.gameObject.GetComponent<BaseEnemy>().IsHit(gameObject);
			}
		}
	}

	protected void onContactWithWeapons(GameObject collider){
		if(collider.gameObject.GetComponent<BaseWeapon>()!=null){
			// Reacts only when this weapon can still damage, the two ItemTypes differ, and the
			// other weapon is not in IgnoreList.
			if(CanCauseDamage && ItemType != collider.gameObject.GetComponent<BaseItem>().ItemType ){ //Not damage if same type as the other
				if(!IgnoreList.Contains(collider.gameObject.GetInstanceID())){ //No contact with weapons you have encounter before
				switch(weaponForm){
				case WeaponForm.Kunai:
					kunaiReact(collider.gameObject);
					break;
				case WeaponForm.Shuriken:
					// A shuriken that can chain reacts like a kunai when it touches another
					// weapon.
					if(MaxChain != 0)
						kunaiReact(collider.gameObject);
					else
						shurikenReact(collider.gameObject);
					break;
				case WeaponForm.Bomb:
					// A bomb switches off enemy weapons other than shields and chain blades and
					// fades them out. The other weapon's CanCauseDamage is cleared only while that
					// weapon is still self-controlled.
					if(CanCauseDamage)
						if(collider.gameObject.GetComponent<BaseWeapon>()!=null )
							if(collider.gameObject.GetComponent<BaseWeapon>().ItemType == ItemTypes.EnemyWeapon && collider.gameObject.GetComponent<BaseWeapon>().weaponForm != WeaponForm.Shield && collider.gameObject.GetComponent<BaseWeapon>().weaponForm != WeaponForm.ChainBlade){
							if(collider.gameObject.GetComponent<BaseWeapon>().SelfControl)
								collider.gameObject.GetComponent<BaseWeapon>().CanCauseDamage = false;
							if(GetComponent<Collider>()!=null)
								collider.gameObject.GetComponent<Collider>().enabled = false;
							Util.utilizer.fadeOutPanel(collider.gameObject.GetComponent<BaseWeapon>().mPanel,0.2f,true,0.05f);
						}
					break;
				default:
					break;
				}
				}
			}
		}
	}

	void OnTriggerEnter(Collider collider){
		if(collider.gameObject.GetComponent<BaseEnemy>()!=null){
			// Only player-side weapons that can still damage hit an enemy that is alive and
			// hittable while the battle is running. The enemy is added to IgnoreList before damage
			// is dealt, so each weapon hits a given enemy at most once.
			if(ItemType != ItemTypes.EnemyWeapon && CanCauseDamage && collider.gameObject.GetComponent<BaseEnemy>().CurrentHP > 0 && collider.gameObject.GetComponent<BaseEnemy>().CanBeHit && !transform.root.GetComponent<Battle>().Over && !IgnoreList.Contains(collider.gameObject.GetInstanceID())){
				IgnoreList.Add(collider.gameObject.GetInstanceID()); //ignore hit enemies
				playHitEnemy();
				causeDamage(collider.gameObject);
				ReactToEnemy(collider.gameObject);
				if(eHitEnemy != null){
					eHitEnemy.Stop();
					eHitEnemy.Play();
				}
			}
		}else if(collider.name == "HitArea"){
			if(ItemType == ItemTypes.EnemyWeapon && ItemEffectType == ItemEffectTypes.Damage && CanCauseDamage)
				if(collider.transform.root.GetComponent<Battle>()!=null)
					if(collider.transform.root.GetComponent<Battle>().PlayerHP > 0 && !collider.transform.root.GetComponent<Battle>().Over){
							// A chain blade stays active and can hit the player again. Every other
							// weapon removes its collider and fades out after one hit.
							if(weaponForm != WeaponForm.ChainBlade){
								CanCauseDamage = false;
							HitTarget = true;
							SelfControl = false;
							if(GetComponent<Collider>()!=null)
								Destroy(GetComponent<Collider>());
							Util.utilizer.fadeOutPanel(mPanel,0.4f,true);
						}
						collider.transform.root.GetComponent<Battle>().PlayerHP -= Damage;
						iTween.ShakePosition(collider.transform.root.GetComponent<Battle>().CharacterBar,iTween.Hash("time",1,"ignoretimescale",false,"x",3,"y",3,"islocal",true));
						if(collider.transform.root.GetComponent<Battle>().PlayerHP <= 0){
								collider.transform.root.GetComponent<Battle>().GameOver(true);
							}
						}
		}else
			onContactWithWeapons(collider.gameObject);
	}

	/// <summary>
	/// Only kunai and shuriken forms react. A treasure chest stops either form completely.
	/// Otherwise a kunai with MaxChain above 0 chains, and with no chain it keeps flying with its
	/// disposable trail hidden.
	/// </summary>
	public void ReactToEnemy(GameObject collider){
		switch(weaponForm){
		case WeaponForm.Kunai:
			if(collider.GetComponent<BaseEnemy>()!=null){
				removeDisposableTrail();
				if(collider.GetComponent<BaseEnemy>().enemyID == BaseEnemy.EnemyID.TreasureChest){
					if(GetComponent<Collider>()!=null)Destroy(GetComponent<Collider>());
					XSpeed = 0;
					YSpeed = 0;
					HitTarget = true;
					SelfControl = false;
					CanCauseDamage = false;
					Util.utilizer.fadeOutPanel(mPanel,0.1f,true,0.05f);
					removeTrail();
				}else{
					if(MaxChain > 0){
						chainedAttack();
					}
				}
			}
			break;
		case WeaponForm.Shuriken:
			if(collider.GetComponent<BaseEnemy>()!=null){
				if(collider.GetComponent<BaseEnemy>().enemyID == BaseEnemy.EnemyID.TreasureChest){
					if(GetComponent<Collider>()!=null)Destroy(GetComponent<Collider>());
					XSpeed = 0;
					YSpeed = 0;
					HitTarget = true;
					SelfControl = false;
					CanCauseDamage = false;
					Util.utilizer.fadeOutPanel(mPanel,0.1f,true,0.05f);
					removeTrail();
				}else{
					// Shuriken on enemies: MaxChain above 0 chains, below 0 passes through, and 0
					// stops the shuriken. It splits only if it still had a collider to destroy.
					if(MaxChain > 0){
						chainedAttack();
					}else if(MaxChain < 0){
						removeDisposableTrail();
					}else{
						SelfControl = false;
						XSpeed = 0;
						YSpeed = 0;
						HitTarget = true;
						CanCauseDamage = false;
						removeTrail();
						if(GetComponent<Collider>()!=null){
							Destroy(GetComponent<Collider>());
							if(WillSeparateWhenHit){
								Destroy(gameObject,0.1f);
								split(collider);
							}else{
								Util.utilizer.fadeOutPanel(mPanel,0.2f,true,0.05f);
							}
						}
					}
				}
			}
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// Non-trigger collisions are handled only as contact with another weapon.
	/// </summary>
	void OnCollisionEnter(Collision collider){
		onContactWithWeapons(collider.gameObject);
	}

	/// <summary>
	/// An enemy kunai stops on its first weapon contact, split or faded, and SelfControl keeps this
	/// from happening twice. A player kunai plays the clink and shows the EMC effect unless it hit
	/// a bomb, and it keeps flying. On either side, hitting a Shield or ChainBlade stops it.
	/// </summary>
	protected void kunaiReact(GameObject target){
		if(ItemType == ItemTypes.EnemyWeapon){
			if(SelfControl){
				SelfControl = false;
				CanCauseDamage = false;
				if(GetComponent<Collider>()!=null)
					GetComponent<Collider>().enabled = false;
				if(WillSeparateWhenHit){
					split(target);
					Destroy(gameObject,0.1f);
				}else{
					Util.utilizer.fadeOutPanel(mPanel,0.2f,true,0.05f);
				}
				playClink();
				removeTrail();
				iTween.Stop(gameObject,"Move");
			}
		}else{
			if(target.GetComponent<BaseWeapon>().weaponForm != WeaponForm.Bomb){
				playClink();
				transform.root.GetComponent<Battle>().EMCController.ShowAt(transform.position,false);

				removeDisposableTrail();
			}
		}

		if(target.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Shield || target.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.ChainBlade){
			SelfControl = false;
			if(GetComponent<Collider>()!=null)
				GetComponent<Collider>().enabled = false;
			if(WillSeparateWhenHit){
				split(target);
			}else{
				Util.utilizer.fadeOutPanel(mPanel,0.1f,true,0.1f);
			}
			removeTrail();
			iTween.Stop(gameObject,"Move");
		}
	}

	/// <summary>
	/// The clink and effect play only when the other weapon is a non-bomb enemy weapon. The stop
	/// branch runs on the first contact for either side.
	/// </summary>
	protected void shurikenReact(GameObject target){
		if(target.GetComponent<BaseWeapon>().weaponForm != WeaponForm.Bomb){
			if(target.GetComponent<BaseItem>().ItemType == ItemTypes.EnemyWeapon){
				playClink();
				transform.root.GetComponent<Battle>().EMCController.ShowAt(transform.position,false);
			}
		}
		if(SelfControl){
			SelfControl = false;
			if(GetComponent<Collider>()!=null){
				GetComponent<Collider>().enabled = false;
				if(WillSeparateWhenHit){
					Destroy(gameObject,0.1f);
					split(target);
				}else{
					Util.utilizer.fadeOutPanel(mPanel,0.2f,true,0.05f);
				}
			}
			removeTrail();
			iTween.Stop(gameObject,"Move");
		}
	}

	/// <summary>
	/// Once hitTargetCount reaches MaxChain, the weapon stops and fades. Until then each enemy hit
	/// sends it on to another target.
	/// </summary>
	protected void chainedAttack(){
		if(hitTargetCount >= MaxChain){
			if(GetComponent<Collider>()!=null)Destroy(GetComponent<Collider>());
			XSpeed = 0;
			YSpeed = 0;
			SelfControl = false;
			HitTarget = true;
			CanCauseDamage = false;
			Util.utilizer.fadeOutPanel(mPanel,0.1f,true,0.05f);
			removeTrail();
			iTween.Stop(gameObject,"Move");
		}else{
			getNextChainedTarget();
		}
	}

	/// <summary>
	/// Raises the hop count and stops any running MoveTo. It then tweens at speed 2.5 toward the
	/// first enemy in EnemiesInBattle that can be hit and is not in IgnoreList. The tween calls
	/// this method again when it completes, so the weapon keeps hopping. Null entries are removed
	/// from the list while scanning. If no target is found, no new tween starts.
	/// </summary>
	void getNextChainedTarget(){
		hitTargetCount++;
		iTween.Stop(gameObject,"MoveTo");
		BetterList<GameObject> list = transform.root.GetComponent<Battle>().EnemiesInBattle;
		for(int i=0;i<list.size;i++){
			if(list[i]!=null){
				if(list[i].GetComponent<BaseEnemy>().CanBeHit && !IgnoreList.Contains(list[i].GetInstanceID())){
					iTween.MoveTo(gameObject,iTween.Hash("speed",2.5f,"position",list[i].transform.position,"oncomplete","getNextChainedTarget","easetype","linear","oncompletetarget",gameObject));
					break;
				}
			}else{
				list.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Spawns NumberOfPieces copies of Piece as siblings at this weapon's local position. Each copy
	/// ignores the object that was hit, unless that object is a Shield, and also that weapon's
	/// Owner.
	/// </summary>
	protected void split(GameObject ignoredObject){
		int ignoredId = ignoredObject.GetInstanceID();
		int ownerId = -1;
		if(ignoredObject.GetComponent<BaseWeapon>()!=null)
			if(ignoredObject.GetComponent<BaseWeapon>().Owner!=null)
				ownerId = ignoredObject.GetComponent<BaseWeapon>().Owner.GetInstanceID();
		for(int i=0;i<NumberOfPieces;i++){
			GameObject go = NGUITools.AddChild(transform.parent.gameObject,Piece);
			go.transform.localPosition = transform.localPosition;
			if(go.GetComponent<BaseWeapon>()!=null){
				if(ignoredObject.GetComponent<BaseWeapon>()==null || ignoredObject.GetComponent<BaseWeapon>().weaponForm!=WeaponForm.Shield)
					go.GetComponent<BaseWeapon>().IgnoreList.Add(ignoredId);
				if(ownerId != -1){
					go.GetComponent<BaseWeapon>().IgnoreList.Add(ownerId);
				}
				// Initialize(0) keeps a fresh piece at level 1. Its Damage getter therefore reads
				// the BaseDamage set just after this call.
				go.GetComponent<BaseWeapon>().Initialize(0);
				go.GetComponent<BaseWeapon>().BaseDamage = (int)( (float) Damage * PieceDamageMultiplier);
				// Piece i gets its own sector plus a random offset. For example, 4 pieces give
				// sectors starting at 0, 90, 180 and 270 degrees. Adding 90 degrees to the
				// velocity angle makes a piece at rotation 0 travel along +Y, with XSpeed 0 and
				// YSpeed equal to PieceSpeed.
				float splittedAngle = i * 360f / NumberOfPieces + NGUITools.RandomRange(0,360 / NumberOfPieces);
				go.transform.localEulerAngles = new Vector3(0,0,splittedAngle);
				float angle = Mathf.PI * (splittedAngle + 90) / 180;
				go.GetComponent<BaseWeapon>().XSpeed = PieceSpeed * Mathf.Cos(angle);
				go.GetComponent<BaseWeapon>().YSpeed = PieceSpeed * Mathf.Sin(angle);
			}
		}
	}
	/// <summary>
	/// Hides both the lasting trails and the disposable trails.
	/// </summary>
	protected void removeTrail(){
		removeDisposableTrail();
		if(Trails.Length>0){
			for(int i=0;i<Trails.Length;i++){
				NGUITools.SetActive(Trails[i],false);
			}
		}
	}
	protected void removeDisposableTrail(){
		if(DisposableTrails.Length>0){
			for(int i=0;i<DisposableTrails.Length;i++){
				NGUITools.SetActive(DisposableTrails[i],false);
			}
		}
	}
	/// <summary>
	/// The speed is clamped to [MinSpeed, MaxSpeed] and the angle is in radians. For example, speed
	/// 500 at angle PI/2 gives XSpeed ≈ 0 and YSpeed 400.
	/// </summary>
	public void Shot(float speed, float angle){
		if(speed < MinSpeed)
			speed = MinSpeed;
		else if(speed > MaxSpeed)
			speed = MaxSpeed;
		XSpeed = speed * Mathf.Cos(angle);
		YSpeed = speed * Mathf.Sin(angle);
	}
	/**********************************/
	/***********sound methods**********/
	/**********************************/
	protected void playClink(){
		// Loaded once, with a random numbered suffix. This weapon therefore keeps the same clink
		// clip afterwards.
		if(clink == null){
			clink=(AudioClip)Resources.Load("Sounds/clink" + NGUITools.RandomRange(1,3),typeof(AudioClip));
		}
		if(clink!=null){
			NGUITools.PlaySound(clink,0.8f * Util.utilizer.soundSize);
		}
	}
	
	protected void playHitEnemy(){
		if(hitEnemySound == null){
			// Loaded lazily the first time a hit happens. If the load fails, no sound plays.
			hitEnemySound=(AudioClip)Resources.Load("Sounds/shu_hit");
		}
		if(hitEnemySound!=null){
			NGUITools.PlaySound(hitEnemySound,Util.utilizer.soundSize);
		}
	}

	void selfDestroy(){
		Destroy(gameObject);
	}
}
