/*
 * Drives a boss enemy through a loop of entrance, idle and attack moves, chained by coroutines and
 * by iTween completion callbacks named as strings on this GameObject. Setup parks the boss high
 * above the field, then drops it in with a ground shock, and it stands up into an idle state. The
 * idle state waits, then picks at random a ranged slash, a jump, a blade-raising jump or a fury
 * charge. The fury charge ends in melee hits and a heavy final slash, then flies the boss off the
 * top and calls appear again to restart the cycle. Shared flags onFurious, CanBeHit and the hit
 * counter link this cycle to the trigger handler, which lets ally weapons cut the fury short.
 */
using UnityEngine;
using System.Collections;

public class Boss11 : BaseEnemy {
	public GameObject Body;
	public GameObject Panel;
	public GameObject BackBlades;
	public GameObject SprtBlades;
	public GameObject SprtSlash;
	public GameObject CrackPos;
	
	/// <summary>
	/// Ally-weapon hits taken while onFurious is set; it is only reset when it reaches
	/// OnFuriousHitLimit, so a lower count carries into the next fury window.
	/// </summary>
	private int onFuriousHitCount;
	
	/// <summary>
	/// Split by cSmashDown into a 4/5 charge phase and a 1/5 burst phase; at the default 1.5 that
	/// gives 1.2 s then 0.3 s.
	/// </summary>
	public float FuriousDuration = 1.5f;
	
	/// <summary>
	/// Local position saved before the boss is moved off screen, used as the landing point when
	/// InSquad.
	/// </summary>
	private Vector3 initPos;
	
	public AnimationBreathing aBreathing;
	
	public Boss11BladesController BladesController;
	
	public GameObject FuriousEyes;
	public GameObject FuriousKi;
	public GameObject FuryBurst;
	public GameObject FuriousCharge;
	public GameObject FuriousFinalSlash;
	public GameObject FuriousHit;
	
	public string avatarNamePrefix;
	
	/// <summary>
	/// Damage factor passed to causeDamage by the final slash, against 1 for each of the two
	/// earlier melee hits.
	/// </summary>
	public float SmashMultiplier = 4f;
	
	/// <summary>
	/// Open window in which ally hits are counted; the trigger handler clears it to cancel the
	/// fury, and cSmashDown clears it itself once the charge phase ends.
	/// </summary>
	private bool onFurious;
	
	/// <summary>
	/// True until the first stand-up, so the entrance burst and the shadow offset happen only on
	/// the first landing.
	/// </summary>
	private bool isInitial = true;
	
	/// <summary>
	/// Number of counted hits needed to break a fury charge.
	/// </summary>
	public int OnFuriousHitLimit = 7;
	
	private enum behaviors {
		StandStill,
		Slash,
		BladeUp,
		SmashDown,
		Jump
	}
	
	private void WakeUp() {
		setup();
	}
	
	private void setup() {
		// Prefixes the rank onto the display name, so this must run only once per instance.
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		
		CurrentHP = HP;
		
		HPBar = Util.utilizer.FindChildByName(transform,"HPBar").gameObject;
		
		// Drops the last character of AvatarName; frame names are then built by appending a code,
		// so a name like "abc0" yields "abc" and frames "abc0", "abc10", "abc20".
		avatarNamePrefix = AvatarName.Substring(0,AvatarName.Length-1);
		
		moveSpeed = baseMoveSpeed*7f;
		
		// Falling speed given to the blades spawned in cBladesInTheAir.
		weaponForce.y = -40f;
		
		initPos = transform.localPosition;
		
		// Parks the boss at local y 900, above the field, before the timed entrance.
		transform.localPosition = new Vector3(0f,900f,transform.localPosition.z);
		
		StartCoroutine(cAppear());
		
	}
	
	private IEnumerator cAppear() {
		yield return new WaitForSeconds(2f);
		
		// Fades the panel in over 0.4 s as the drop begins.
		TweenAlpha.Begin(Panel,0.4f,1f);
		
		appear();
	}
	
	private void appear() {
		Vector3 bottomPos = new Vector3(0f,200f,transform.localPosition.z);
		
		// A squad boss lands back at its editor position; a lone boss lands centred at local y
		// 200.
		if (InSquad) {
			groundQuakeAt(initPos,"standUp");
		} else {
			groundQuakeAt(bottomPos,"standUp");
		}
	}
	
	/// <summary>
	/// The callback name travels through iTween as oncompleteparams into onGroundShock, which later
	/// hands it to the camera shake; it must name a method on this GameObject.
	/// </summary>
	private void groundQuakeAt(Vector3 pos,string callback) {
		ChangeAvatar(avatarNamePrefix+"20",false);
		
		// Moves at moveSpeed, which is 7x base after setup but still 15x base when arriving here
		// from the final slash's fly-off.
		iTween.MoveTo(gameObject,iTween.Hash(	"position",pos,
													"speed",moveSpeed,
													"islocal",true,
													"easetype","linear",
													"oncomplete","onGroundShock",
													"oncompletetarget",gameObject,
													"oncompleteparams",callback));
	}
	
	private void onGroundShock(string callback) {
		ChangeAvatar(avatarNamePrefix+"21",false);
		
		NGUITools.SetActive(BackBlades,true);
		
		
		if(isInitial && FuryBurst != null) {
			foreach(Transform t in FuryBurst.transform) {
				if(t.GetComponent<ParticleSystem>() != null) {
					t.GetComponent<ParticleSystem>().Play();
				}
			}
		} else {}
		
		showLandCracks();
		// The callback fires when the 1.3 s camera shake ends, so the boss stands up only after
		// the quake settles.
		iTween.ShakePosition(Util.utilizer.WorldCamera.gameObject,iTween.Hash("time",1.3f,
																			"x",0.01f,
																			"y",0.01f,
																			"islocal",true,
																			"oncomplete",callback,
																			"oncompletetarget",gameObject));
		
		playGroundShock();
	}
	
	private void standUp() {
		StartCoroutine(cStandUp());
	}
	
	private IEnumerator cStandUp() {
		NGUITools.SetActive(BackBlades,false);
		
		ChangeAvatar(avatarNamePrefix+"20",true);
		
		yield return new WaitForSeconds(0.1f);
		
		standStill();
		
		ShowShadow(1f,isInitial,true,0f,0.5f);
		
		// First landing only: shifts the shadow up by 20 after ShowShadow has placed it.
		if(isInitial && shadow != null) {
			shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x,shadow.transform.localPosition.y+20f,shadow.transform.localPosition.z);
		}
		
		isInitial = false;
		
	}
	
	private void standStill() {
		
		// Reopens the boss to hits; the fury hit counter also depends on this flag.
		CanBeHit = true;
		
		ChangeAvatar(avatarNamePrefix+"0",true);
		
		StartCoroutine(cStandStill());
	}
	
	private IEnumerator cStandStill() {
		
		if(aBreathing != null) {
			aBreathing.Animate();
		}
		
		// Chosen before the wait so the move is fixed early; below 30 ranged slash, 30 to 39 jump,
		// 40 to 59 blade-up, otherwise smash down, roughly a 30/10/20/40 percent split.
		int rand = NGUITools.RandomRange(0,99);
		
		// The integer roll is divided by a float, so a roll of 9 at Speed 1 waits 0.9 s, and a
		// higher Speed shortens the pause.
		yield return new WaitForSeconds(NGUITools.RandomRange(6,12)/(10f*Speed));
		
		// Holds the boss idle, checking every frame, while the battle reports Over.
		while (transform.root.GetComponent<Battle>().Over) {
			yield return null;
		}
		
		if(rand < 30) {
			if(CurrentHP > 0) {
				if(transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over) {
					distanceSlash();
				}
			}
			
		} else if(rand < 40) {
			if(CurrentHP > 0) {
				if(transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over) {
					// Sets 8x base speed for the jump; the value stays in moveSpeed for later
					// moves that read it.
					moveSpeed = baseMoveSpeed*8f;
					jump("standStill");
				}
			}
			
		} else if(rand < 60) {
			if(CurrentHP > 0) {
				if(transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over) {
					bladeUp();
				}
			}
			
		} else {
			if(CurrentHP > 0) {
				if(transform.root.GetComponent<Battle>() != null && !transform.root.GetComponent<Battle>().Over) {
					smashDown();
				}
			}
			
		}
	}
	
	/// <summary>
	/// Used for both the plain jump and the blade-up jump; the callback name is what Jump calls on
	/// landing.
	/// </summary>
	private void jump(string callback) {
		if(aBreathing != null) {
			aBreathing.Stop();
		} else {}
		
		Vector3 jumpToPos = transform.localPosition;
		
		// Picks x from 240 minus 0..480, i.e. between -240 and 240, and y between 0 and 240,
		// keeping the landing inside a central band.
		jumpToPos.x = 240-NGUITools.RandomRange(0,480);
		jumpToPos.y = NGUITools.RandomRange(0,240);
		
		NGUITools.SetActive(BackBlades,false);
		
		ChangeAvatar(avatarNamePrefix+"20",true);
		
		Jump(jumpToPos,callback,200);
	}
	
	private void distanceSlash() {
		StartCoroutine(cDistanceSlash());
		
		if(aBreathing != null) {
			aBreathing.Stop();
		} else {}
	}
	
	private IEnumerator cDistanceSlash() {
		ChangeAvatar(avatarNamePrefix+"10",true);
		
		yield return new WaitForSeconds(0.4f);
		
		// Each step after a wait rechecks HP and the Battle component so a boss killed mid-move
		// does not keep attacking.
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"11",true);
			showSlash();
			// Fires the ranged attack at the moment the slash frame appears, 0.4 s after the
			// wind-up frame.
			Attack(0,0f,-20f,true);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"0",true);
			flipBody(Body,false);
			standStill();
		}
	}
	
	private void showSlash() {
		if(SprtSlash != null) {
			NGUITools.SetActive(SprtSlash,true);
			
			// Resets alpha first because a previous slash tween left the sprite at 0.
			SprtSlash.GetComponent<UISprite>().alpha = 1f;
			
			// Sprite stays fully visible for 0.1 s, then fades out over 0.15 s.
			TweenAlpha slash = TweenAlpha.Begin(SprtSlash,0.15f,0f);
			slash.delay = 0.1f;
			
			playSlash();
		} else {}
	}
	
	private void bladeUp() {
		jump("bladeSettle");
	}
	
	/// <summary>
	/// Landing callback of bladeUp's jump: shows the back blades, cracks the ground, starts a 2 s
	/// easing-in shake and hands control to BladesController.
	/// </summary>
	private void bladeSettle() {
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"21",true);
			
			NGUITools.SetActive(BackBlades,true);
			
			showLandCracks();
			
			iTween.ShakePosition(Util.utilizer.WorldCamera.gameObject,iTween.Hash("time",2f,
																				"x",0.01f,
																				"y",0.01f,
																				"easetype","easeInQuad",
																				"islocal",true));
			 if(BladesController != null) {
				BladesController.BladesUp();
			} else {}
		}
	}
	
	private void bladeUnsettle() {
		StartCoroutine(cBladeUnsettle());
	}
	
	/// <summary>
	/// Drops the blade pose and returns to idle after 0.2 s.
	/// </summary>
	private IEnumerator cBladeUnsettle() {
		ChangeAvatar(avatarNamePrefix+"20",true);
		NGUITools.SetActive(BackBlades,false);
		
		yield return new WaitForSeconds(0.2f);
		
		standStill();
	}
	
	private void flingBlades() {
		ChangeAvatar(avatarNamePrefix+"30",true);
	}
	
	private void bladesInTheAir() {
		StartCoroutine(cBladesInTheAir());
	}
	
	/// <summary>
	/// Drops six copies of Weapons[1] 0.1 s apart, about 0.6 s in total, from x between -250 and
	/// 250 and y 800 to 900, above the view.
	/// </summary>
	private IEnumerator cBladesInTheAir() {
		for(int i = 0;i < 6;i++) {
			GameObject weapon = NGUITools.AddChild(transform.parent.gameObject,Weapons[1]);
			
			Vector3 randPos = weapon.transform.localPosition;
			
			randPos.x = 250-NGUITools.RandomRange(0,500);
			randPos.y = NGUITools.RandomRange(800,900);
			
			weapon.transform.localPosition = randPos;
			
			weapon.GetComponent<BaseWeapon>().Initialize(1);
			
			// Only non-Slash forms are shrunk to 0.6 scale.
			if(weapon.GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Slash) {
				weapon.transform.localScale = new Vector3(0.6f,0.6f,1f);
			}
			
			weapon.GetComponent<BaseWeapon>().BaseDamage = Damage;
			// Uses the -40 set in setup as the fall speed.
			weapon.GetComponent<BaseWeapon>().YSpeed = weaponForce.y;
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void smashDown() {
		if(aBreathing != null) {
			aBreathing.Stop();
		} else {}
		
		ChangeAvatar(avatarNamePrefix+"10",true);
		
		// A 3 s easing-in shake runs under the whole charge phase of cSmashDown.
		iTween.ShakePosition(Util.utilizer.WorldCamera.gameObject,iTween.Hash("time",3f,
																			"x",0.015f,
																			"y",0.015f,
																			"easetype","easeInQuad",
																			"islocal",true));
		
		StartCoroutine(cSmashDown());
	}
	
	
	private IEnumerator cSmashDown() {
		
		// Opens the window in which the trigger handler counts ally hits.
		onFurious = true;
		
		playKi();
		
		yield return new WaitForSeconds(0.2f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			TweenColor.Begin(SprtAvatar.gameObject,1f,new Color(0f,0f,0f,1f));
			
			if(FuriousEyes != null) {
				foreach(Transform t in FuriousEyes.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Play();						
					}
				}
			} else {}
			
			if(FuriousKi != null) {
				foreach(Transform t in FuriousKi.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Play();
						// Turns the ki effect by body facing: scale.x 1 gives a y angle of 300,
						// scale.x -1 gives 420.
						t.localEulerAngles = new Vector3(t.transform.localEulerAngles.x,360f-Body.transform.localScale.x*60f,t.localEulerAngles.z);
					}
				}
			} else {}
		}
		
		yield return new WaitForSeconds(FuriousDuration-FuriousDuration/5f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			// onFurious false here means the hit limit was reached during the charge: the boss
			// recovers and returns to idle instead of charging.
			if(!onFurious) {
				TweenColor.Begin(SprtAvatar.gameObject,0.1f,new Color(1f,1f,1f,1f));
				TweenAlpha.Begin(Panel,0.1f,1f);
				
				standStill();
				
				if(FuriousEyes != null) {
					foreach(Transform t in FuriousEyes.transform) {
						if(t.GetComponent<ParticleSystem>() != null) {
							t.GetComponent<ParticleSystem>().Stop();						
						}
					}
				} else {}
				
				if(FuriousKi != null) {
					foreach(Transform t in FuriousKi.transform) {
						if(t.GetComponent<ParticleSystem>() != null) {
							t.GetComponent<ParticleSystem>().Stop();
						}
					}
				} else {}
				
				yield break;
			}
			
			// Closes the window so hits during the burst and dash no longer count.
			onFurious = false;
			
			if(FuryBurst != null) {
				foreach(Transform t in FuryBurst.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Play();
					}
				}
			} else {}
		}
		
		yield return new WaitForSeconds(FuriousDuration/5f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			if(FuriousEyes != null) {
				foreach(Transform t in FuriousEyes.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Stop();						
					}
				}
			} else {}
			
			if(FuriousKi != null) {
				foreach(Transform t in FuriousKi.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Stop();
					}
				}
			} else {}
			
			TweenAlpha.Begin(Panel,0.1f,0f);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			// Targets a world position near the bottom centre, x between -0.1 and 0.1 and y -1,
			// reached in 0.2 s before the melee combo starts.
			Vector3 playerPos = transform.position;
			playerPos.x = (100-NGUITools.RandomRange(0,200))/1000f;
			playerPos.y = -1f;
			iTween.MoveTo(gameObject,iTween.Hash("time",0.2f,
												"position",playerPos,
												"oncomplete","meleeSlash",
												"oncompletetarget",gameObject));
			
			yield return new WaitForSeconds(0.05f);
			
			if(FuriousCharge != null) {
				foreach(Transform t in FuriousCharge.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Play();
					}
				}
			} else {}
			
			// The panel was faded out just before the dash; it fades back in 0.05 s after the dash
			// begins, while the boss is still moving.
			TweenAlpha.Begin(Panel,0.05f,1f);
		}
	}
	
	private void meleeSlash() {
		// Keeps the avatar near-black through the combo; finalMeleeSlash copies this tint onto the
		// blade sprite.
		TweenColor.Begin(SprtAvatar.gameObject,0.1f,new Color(0.1f,0.1f,0.1f,1f));
		
		StartCoroutine(cMeleeSlash());
	}
	
	private IEnumerator cMeleeSlash() {
		if(FuriousEyes != null) {
			foreach(Transform t in FuriousEyes.transform) {
				if(t.GetComponent<ParticleSystem>() != null) {
					t.GetComponent<ParticleSystem>().Play();
				}
			}
		} else {}
		
		ChangeAvatar(avatarNamePrefix+"10",true);
		
		yield return new WaitForSeconds(0.2f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"11",true);
			
			causeDamage(1f);
			
			if(FuriousHit != null) {
				foreach(Transform t in FuriousHit.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						// Stop before Play restarts the effect from the beginning for each hit.
						t.GetComponent<ParticleSystem>().Stop();
						t.GetComponent<ParticleSystem>().Play();
					}
				}
			} else {}
			
			showSlash();
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"0",true);
			
			flipBody(Body,false);
			
			ChangeAvatar(avatarNamePrefix+"10",true);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"11",true);
			
			causeDamage(1f);
			
			if(FuriousHit != null) {
				foreach(Transform t in FuriousHit.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Stop();
						t.GetComponent<ParticleSystem>().Play();
					}
				}
			} else {}
			
			showSlash();
			
			if(FuriousEyes != null) {
				foreach(Transform t in FuriousEyes.transform) {
					if(t.GetComponent<ParticleSystem>() != null) {
						t.GetComponent<ParticleSystem>().Stop();
					}
				}
			} else {}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"10",true);
			
			flipBody(Body,false);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"20",true);
		}
		
		yield return new WaitForSeconds(0.05f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			// Jumps in place; landing calls finalMeleeSlash.
			Jump(transform.localPosition,"finalMeleeSlash",150);
		}
	}
	
	private void finalMeleeSlash() {
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			ChangeAvatar(avatarNamePrefix+"21",true);
			
			NGUITools.SetActive(SprtBlades,true);
			
			// Matches the blade sprite to the avatar's current dark tint.
			SprtBlades.GetComponent<UISprite>().color = SprtAvatar.color;
			
			StartCoroutine(cFinalMeleeSlash());
		}
	}
	
	private IEnumerator cFinalMeleeSlash() {
		if(FuriousFinalSlash != null) {
			foreach(Transform t in FuriousFinalSlash.transform) {
				if(t.GetComponent<ParticleSystem>() != null) {
					t.GetComponent<ParticleSystem>().Play();
				}
			}
		} else {}
		
		// Heaviest hit of the cycle, scaled by SmashMultiplier, 4 by default.
		causeDamage(SmashMultiplier);
		
		iTween.ShakePosition(Util.utilizer.WorldCamera.gameObject,iTween.Hash("time",1f,
																			"x",0.01f,
																			"y",0.01f,
																			"easetype","easeInQuad",
																			"islocal",true));
		
		playFinalSlash();
		
		yield return new WaitForSeconds(0.5f);
		
		if(CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			// Sets 15x base speed for the fly-off; appear's next drop reuses this value.
			moveSpeed = baseMoveSpeed*15f;
			
			NGUITools.SetActive(SprtBlades,false);
			
			// Flies back to local y 900; calling appear on arrival drops the boss in again and
			// restarts the cycle.
			iTween.MoveTo(gameObject,iTween.Hash("y",900,
												"speed",moveSpeed,
												"islocal",true,
												"easetype","easeOutQuad",
												"oncomplete","appear",
												"oncompletetarget",gameObject));
			
			TweenColor.Begin(SprtAvatar.gameObject,0.5f,new Color(1f,1f,1f,1f));
		}
	}
	
	/// <summary>
	/// One-argument form of ChangeAvatar with the flag fixed to true.
	/// </summary>
	private void changeAvatar(string avatarName) {
		ChangeAvatar(avatarName,true);
	}
	
	private void showLandCracks() {
		// Parents the crack effect to the moving background's parent rather than to the boss, so
		// it stays on the ground when the boss moves.
		GameObject oCrack = NGUITools.AddChild(Util.utilizer.MovingBackground.transform.parent.gameObject
												,Resources.Load("Prefabs/Object/Effect/eLandCracks") as GameObject);
		
		if(Util.utilizer.FindChildByName(oCrack.transform,"SprtAvatar") != null) {
			// Depth -100 draws the cracks behind other sprites.
			Util.utilizer.FindChildByName(oCrack.transform,"SprtAvatar").GetComponent<UISprite>().depth = -100;
		} else {}
		
		
		oCrack.transform.position = CrackPos.transform.position;
		
		oCrack.AddComponent<eLandCracks>();
		
		// Cracks stay fully visible for 2 s, then fade out over 3 s.
		TweenAlpha fade = TweenAlpha.Begin(oCrack,3f,0f);
		fade.delay = 2f;
	}
	
	private void OnTriggerEnter(Collider collider) {
        if (collider.GetComponent<BaseItem>() != null) {
            // Counts only ally weapons, and only while the boss can be hit and the fury window is
            // open.
            if (collider.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon && CanBeHit && onFurious) {
                onFuriousHitCount++;
				
				// With the default limit, the seventh counted hit cancels the charge and resets
				// the count.
				if(onFuriousHitCount >= OnFuriousHitLimit) {
					onFurious = false;
					onFuriousHitCount = 0;
				}
            }
        }
    }
	
	private void playGroundShock() {
		// Each sound helper loads its clip by resource path and stays silent if the clip is not
		// found.
		AudioClip clip = Resources.Load("Sounds/boss_3_ground", typeof(AudioClip)) as AudioClip;
		if(clip != null) {
			NGUITools.PlaySound(clip,Util.utilizer.soundSize);
		} else {}
	}
	
	private void playSlash() {
		AudioClip clip = Resources.Load("Sounds/common/epic_slash", typeof(AudioClip)) as AudioClip;
		if(clip != null) {
			NGUITools.PlaySound(clip,Util.utilizer.soundSize);
		} else {}
	}
	
	private void playFinalSlash() {
		AudioClip clip = Resources.Load("Sounds/boss11/big_stab", typeof(AudioClip)) as AudioClip;
		if(clip != null) {
			NGUITools.PlaySound(clip,Util.utilizer.soundSize);
		} else {}
	}
	
	private void playKi() {
		AudioClip clip = Resources.Load("Sounds/boss11/power_load", typeof(AudioClip)) as AudioClip;
		if(clip != null) {
			NGUITools.PlaySound(clip,Util.utilizer.soundSize);
		} else {}
	}
}
