/*
 * Runs a boss that flashes in with lightning, then loops between a short random idle and one of
 * three moves: a kunai jump that vanishes and reappears elsewhere, a dash while a ghost clone
 * throws a shuriken, or a spinning chain blade. The kunai and dash moves return to standStill
 * through tween or iTween completion callbacks, and standStill schedules the next move. Sprite
 * frames are chosen by appending numbers to prefixes cut from configured sprite names. Clones are
 * kept in a reusable pool, and each clone calls pitchShurikenFrom by message.
 */
using UnityEngine;
using System.Collections;

public class Boss10 : BaseEnemy {
	private enum behaviors {
		StandStill,
		Attack,
		Twirl
	}

	/// <summary>
	/// Only the Twirl value is read back, in OnTriggerEnter, to decide whether hits count toward
	/// stopping the chain blade.
	/// </summary>
	private behaviors currentBehavior = behaviors.Attack;
	private GameObject panel;
	public GameObject SprtAvatarWhite;
	public GameObject Lightning;
	public GameObject Electric;
	public AnimationBreathing AniBreath;
	public GameObject ChainBase;
	public GameObject ChainBlade;
	/// <summary>
	/// Created from the ChainBlade prefab on the first twirl and reused by later twirls.
	/// </summary>
	private GameObject chainBlade;
    /// <summary>
    /// Each prefix is a sprite name minus its final character, so a name like "x0" gives "x", and
    /// "x" + "11" selects frame 11.
    /// </summary>
    private string avatarNamePrefix;
    private string avatarWhiteNamePrefix;
	private string electricSprtPrefix;

	private Vector3 initPos;

	public Color CloneColor;
	/// <summary>
	/// Starts with numClonesPreloaded entries and grows in cloneAttack whenever every clone is
	/// busy.
	/// </summary>
	private BetterList<GameObject> clones = new BetterList<GameObject>();
	private int numClonesPreloaded = 3;
	/// <summary>
	/// Number of ally-weapon hits during a twirl that stops it. A bomb hit fills the count at once.
	/// </summary>
	public int HitLimit = 3;
	private int hitCount = 0;

	public bool AnimatedMode = false;

	private bool isInitial = true;

	private void WakeUp() {
		setup();
	}

	/// <summary>
	/// Caches the panel, the sprite prefixes and the start position that every later step relies
	/// on, so it has to run before any attack.
	/// </summary>
	private void setup() {
		EnemyName = enemyRate.ToString() + " " + EnemyName;
		CurrentHP = HP;

		panel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		HPBar = Util.utilizer.FindChildByName(transform, "HPBar").gameObject;

		// AvatarName must be non-empty, because Substring with length -1 throws.
		avatarNamePrefix = AvatarName.Substring(0, AvatarName.Length-1);
		if (SprtAvatarWhite != null) {
			avatarWhiteNamePrefix = SprtAvatarWhite.GetComponent<UISprite>().spriteName.Substring(0, SprtAvatarWhite.GetComponent<UISprite>().spriteName.Length-1);
		} else {

		}
		if (Electric != null) {
			electricSprtPrefix = Electric.GetComponent<UISprite>().spriteName.Substring(0, Electric.GetComponent<UISprite>().spriteName.Length-1);
		} else {

		}

		initPos = transform.localPosition;

		// The kunai jump uses 0.6 of this speed, and the shuriken dash uses all of it.
		moveSpeed = 3f*baseMoveSpeed;
		weaponForce.y = -60f;

		StartCoroutine(cAppear());
	}

	/// <summary>
	/// Bosses outside a squad start at local (0, 360). With Lightning set, the boss appears 7
	/// animation frames into the bolt, and the bolt hides 4 frames later. At 15 fps these waits are
	/// about 0.47 s and 0.27 s.
	/// </summary>
	private IEnumerator cAppear() {
		StartCoroutine(cPreload());

		if (InSquad) {
			transform.localPosition = initPos;
		} else {
			transform.localPosition = new Vector3(0f, 360f, 0f);
		}

		yield return new WaitForSeconds(2f);

		playAppearSound();

		if (Lightning != null) {
			NGUITools.SetActive(Lightning, true);
			yield return new WaitForSeconds(7f/Lightning.GetComponent<UISpriteAnimation>().framesPerSecond);
			appear();
			ShowShadow(1f, isInitial, true, 0f, 0.5f);
			isInitial = false;
			yield return new WaitForSeconds(4f/Lightning.GetComponent<UISpriteAnimation>().framesPerSecond);
			NGUITools.SetActive(Lightning, false);
		} else {
			appear();
			ShowShadow(1f, isInitial, true, 0f, 0.5f);
			isInitial = false;
		}
	}

	/// <summary>
	/// Adds one clone every 0.5 s, so three clones exist after about 1 s.
	/// </summary>
	private IEnumerator cPreload() {
		int i=0;

		while (i < numClonesPreloaded) {
			loadClone();

			yield return new WaitForSeconds(0.5f);

			i++;
		}
	}
	/// <summary>
	/// The sprite goes under the boss's parent rather than the boss, at depth -10 and one unit
	/// further in z. It is named from the pool size after adding, so the first clone gets "#1".
	/// </summary>
	private GameObject loadClone() {
		GameObject clone = NGUITools.AddSprite(transform.parent.gameObject, SprtAvatar.atlas, SprtAvatar.spriteName).gameObject;

		clone.GetComponent<UISprite>().depth =  -10;
		clone.GetComponent<UISprite>().color = CloneColor;
		clone.GetComponent<UISprite>().pivot = SprtAvatar.pivot;
		clone.GetComponent<UISprite>().MakePixelPerfect();
		clone.transform.position = SprtAvatar.transform.position + new Vector3(0f, 0f, 1f);

		Boss10Clone b10c = clone.AddComponent<Boss10Clone>();
		b10c.Owner = this.gameObject;
		b10c.Avatar = SprtAvatar.gameObject;
		b10c.AvatarNamePrefix = avatarNamePrefix;

		clones.Add(clone);

		clone.name = EnemyName + "'s clone #" + clones.size;

		return clone;
	}

	/// <summary>
	/// standStill runs at once rather than after the 0.15 s panel fade-in. When the fade ends,
	/// startingBlink shows the avatar and fades the white overlay.
	/// </summary>
	private void appear() {
		electricAura(1);

		TweenAlpha mta = TweenAlpha.Begin(panel, 0.15f, 1f);
		mta.callWhenFinished = "startingBlink";
		mta.eventReceiver = this.gameObject;

		standStill();
	}

	private void startingBlink() {
		NGUITools.SetActiveSelf(SprtAvatar.gameObject, true);
		TweenAlpha.Begin(SprtAvatarWhite, 0.2f, 0f);
	}

	/// <summary>
	/// Restores CanBeHit, which the kunai jump turns off. The animated path skips the Battle
	/// checks, so it also works when no Battle sits at the root.
	/// </summary>
	private void standStill() {
        CanBeHit = true;

		currentBehavior = behaviors.StandStill;

        repositionZ();

        if (shadow != null) {
        	NGUITools.SetActive(shadow.gameObject, true);
        }
        ChangeAvatar(avatarNamePrefix+"0", true);

		if (AniBreath != null) {
			AniBreath.Animate();
		} else {

		}

		if (AnimatedMode || transform.root.GetComponent<Battle>() == null) {
			StartCoroutine(cAniStandStill());
		} else {
			StartCoroutine(cStandStill());
		}
	}

	private IEnumerator cStandStill() {
		// A roll of 5 with Speed 1 waits 0.5 s. A higher Speed shortens every idle.
		float delay = NGUITools.RandomRange(4, 7) / (10f*Speed);
		yield return new WaitForSeconds(delay);

		// Below 10 twirls, below 70 throws a shuriken, and anything higher throws kunai. If
		// CurrentHP is 0 or less, no move starts and the loop stops here.
		int rand = NGUITools.RandomRange(0, 100);
		if (rand < 10) {
			if (CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
				// Holds the move while the battle's Over flag is set, then continues once it
				// clears.
				while (transform.root.GetComponent<Battle>().Over) {
					yield return null;
				}
				if (!transform.root.GetComponent<Battle>().Over) {
					// Twirls only while the local y is below 350; higher up it throws a shuriken
					// instead.
					if (transform.localPosition.y+600f < 950f) {
							twirl();
						} else {
							if (AniBreath != null) {
								AniBreath.Animate();
							}
							shurikenShot();
					}
                }
			}
		} else if (rand < 70) {
			if (AniBreath != null) {
				AniBreath.Animate();
			}
			if (CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
				while (transform.root.GetComponent<Battle>().Over) {
					yield return null;
				}
				if (!transform.root.GetComponent<Battle>().Over) {
					shurikenShot();
                }
			}
		} else {
			if (AniBreath != null) {
				AniBreath.Animate();
			}
			if (CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
				while (transform.root.GetComponent<Battle>().Over) {
					yield return null;
				}
				if (!transform.root.GetComponent<Battle>().Over) {
					kunaiShot();
                }
			}
		}
	}

	private IEnumerator cAniStandStill() {
		yield return new WaitForSeconds(NGUITools.RandomRange(4, 7) / (10f*Speed));

		int rand = NGUITools.RandomRange(0, 100);
		if (rand < 10) {
			if (CurrentHP > 0) {
				if (transform.localPosition.y+600f < 950f) {
						twirl();
					} else {
						if (AniBreath != null) {
							AniBreath.Animate();
						}
						shurikenShot();
				}
			}
		} else if (rand < 70) {
			if (AniBreath != null) {
				AniBreath.Animate();
			}
			if (CurrentHP > 0) {
				shurikenShot();
			}
		} else {
			if (AniBreath != null) {
				AniBreath.Animate();
			}
			if (CurrentHP > 0) {
				kunaiShot();
			}
		}
	}

	private void kunaiShot() {
		currentBehavior = behaviors.Attack;

		StartCoroutine(cKunaiShot());
	}

	/// <summary>
	/// Shows wind-up frame 10 for 0.2 s, then becomes unhittable, jumps 40 to 45 units up and fades
	/// out while firing a triple shot. The white overlay flashes frame 10. Reaching the jump target
	/// calls onKunaiShotFinished. If the battle is over instead, it returns straight to standStill.
	/// </summary>
	private IEnumerator cKunaiShot() {
		ChangeAvatar(avatarNamePrefix+"10", true);

		yield return new WaitForSeconds(0.2f);

		CanBeHit = false;
		if (CurrentHP > 0 && transform.root.GetComponent<Battle>() != null) {
			if (!transform.root.GetComponent<Battle>().Over) {
				ChangeAvatar(avatarNamePrefix+"11", true);

				Vector3 jumpPos = new Vector3(transform.localPosition.x, transform.localPosition.y+NGUITools.RandomRange(40, 45), transform.localPosition.z);

				HideShadow(true, 0f);
				Jump(jumpPos, iTween.Hash("speed", moveSpeed*0.6f, "position", jumpPos, "time", 0.8f, "oncomplete", "onKunaiShotFinished", "oncompletetarget", this.gameObject), true, 150);

				TweenAlpha mta = TweenAlpha.Begin(panel, 0.2f, 0f);
				mta.delay = 0.1f;

				// Triples this shot. pitchShurikenFrom sets the multiplier back to 1.
				ShotMultiplier = 3;
				Attack(0, 0f, -50f, true);
				yield return new WaitForSeconds(0.07f);
				changeAvatarWhite(10);
				TweenAlpha mtaw = TweenAlpha.Begin(SprtAvatarWhite, 0.15f, 0f);
				mtaw.delay = 0.05f;
			} else {
				standStill();
            }
		}
	}

	private void onKunaiShotFinished() {
		StartCoroutine(cKunaiShotFinished());
	}

	/// <summary>
	/// After 0.5 to 0.8 s, reappears at x from -240 to 240 and y from 100 to 400. It then fades the
	/// panel in, and standStill runs when the fade finishes, which makes the boss hittable again.
	/// </summary>
	private IEnumerator cKunaiShotFinished() {
		yield return new WaitForSeconds(NGUITools.RandomRange(5, 8)/10f);

		Vector3 appearPos = new Vector3(240-NGUITools.RandomRange(0, 480), NGUITools.RandomRange(100, 400), transform.localPosition.z);
		transform.localPosition = appearPos;
		ChangeAvatar(avatarNamePrefix+"0", true);

		TweenAlpha mta = TweenAlpha.Begin(panel, 0.2f, 1f);
		mta.delay = 0f;
		mta.callWhenFinished = "standStill";
		mta.eventReceiver = this.gameObject;
	}

	private void shurikenShot() {
		currentBehavior = behaviors.Attack;

		// Uses the same random range as the kunai reappearance.
		Vector3 targetPos = new Vector3(240-NGUITools.RandomRange(0, 480), NGUITools.RandomRange(100, 400), transform.localPosition.z);

		// Uses frame 20 when the target is level with the boss or to its right, and frame 21 when
		// it is to the left.
		if (targetPos.x >= transform.localPosition.x) {
			ChangeAvatar(avatarNamePrefix+"20", true);
			changeAvatarWhite(20);
		} else {
			ChangeAvatar(avatarNamePrefix+"21", true);
			changeAvatarWhite(21);
		}

		TweenAlpha.Begin(SprtAvatarWhite, 0.2f, 0f);

		// Runs before the move starts, so the clone takes the boss's current avatar position as
		// its throwing spot.
		cloneAttack();
		SimpleMove(transform.localPosition, iTween.Hash("position", targetPos, "speed", moveSpeed, "oncomplete", "standStill", "oncompletetarget", this.gameObject, "islocal", true));
	}

	/// <summary>
	/// Activates only the first ready clone. If none is ready, it loads and fires a new one, so the
	/// pool never blocks an attack.
	/// </summary>
	private void cloneAttack() {
		for (int i=0;i<clones.size;i++) {
			if (clones[i].GetComponent<Boss10Clone>().IsReady) {
				clones[i].GetComponent<Boss10Clone>().Activate();
				return;
			}
		}

		GameObject clone = loadClone();
		clone.GetComponent<Boss10Clone>().Activate();
	}

	/// <summary>
	/// Called by a clone through SendMessage with the clone's world position. It resets the
	/// multiplier that the kunai shot raised to 3.
	/// </summary>
	private void pitchShurikenFrom(Vector3 pos) {
		ShotMultiplier = 1;
		Attack(1, pos.x, pos.y, false);
	}

	/// <summary>
	/// Does nothing unless both ChainBase and ChainBlade are assigned. In that case currentBehavior
	/// is left as it was.
	/// </summary>
	private void twirl() {
		if (ChainBase != null) {
			if (ChainBlade != null) {
                currentBehavior = behaviors.Twirl;

				if (chainBlade == null) {
					chainBlade = NGUITools.AddChild(ChainBase, ChainBlade);
				}
				chainBlade.GetComponent<EnemyChainBlade>().Owner = this.gameObject;
				chainBlade.GetComponent<EnemyChainBlade>().Activate();

				ChangeAvatar(avatarNamePrefix+"30", true);
			} else {

			}
		} else {

		}
	}

	/// <summary>
	/// Rebuilds the pixel-perfect size only when the frame changes. Alpha is always reset to 1, so
	/// the next TweenAlpha fades from fully visible.
	/// </summary>
	private void changeAvatarWhite(int state) {
		if (SprtAvatarWhite != null) {
			if (SprtAvatarWhite.GetComponent<UISprite>().spriteName != avatarWhiteNamePrefix+state) {
				SprtAvatarWhite.GetComponent<UISprite>().spriteName = avatarWhiteNamePrefix+state;
				SprtAvatarWhite.GetComponent<UISprite>().MakePixelPerfect();
			}
			SprtAvatarWhite.GetComponent<UISprite>().alpha = 1f;
		} else {

		}
	}

	private void electricAura(int index) {
		if (Electric != null) {
			StartCoroutine(cElectricAura(index));
		} else {

		}
	}

	/// <summary>
	/// Steps through frames 1, 2 and 3 every 1/15 s. After frame 3 the aura hides for 0.4 to 0.6 s,
	/// triggers any AnimationFlickering on the avatar and starts again at 1. Each step starts the
	/// next coroutine, so the cycle has no end.
	/// </summary>
	private IEnumerator cElectricAura(int index) {
		Electric.GetComponent<UISprite>().spriteName = electricSprtPrefix+index;
		Electric.GetComponent<UISprite>().MakePixelPerfect();
		yield return new WaitForSeconds(1/15f);

		if (index == 3) {
			NGUITools.SetActive(Electric, false);
			yield return new WaitForSeconds(NGUITools.RandomRange(20, 30) / 50f);
			electricAura(1);

			if (SprtAvatar.gameObject.GetComponent<AnimationFlickering>() != null) {
				SprtAvatar.gameObject.GetComponent<AnimationFlickering>().Activate();
			}

			NGUITools.SetActive(Electric, true);
		} else {
			electricAura(index+1);
		}
	}

	/// <summary>
	/// Counts only ally weapons, and only while the boss is hittable and twirling. With HitLimit 3,
	/// the third ordinary hit stops the blade and resets the count to 0. An ally weapon is expected
	/// to carry a BaseWeapon component.
	/// </summary>
	private void OnTriggerEnter(Collider collider) {
		if (collider.GetComponent<BaseItem>() != null) {
			if (collider.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon && CanBeHit) {
				if (currentBehavior == behaviors.Twirl) {
					if (collider.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Bomb) {
						hitCount = HitLimit;
					} else {
						hitCount++;
					}

					if (hitCount >= HitLimit) {
						currentBehavior = behaviors.StandStill;
						chainBlade.GetComponent<EnemyChainBlade>().CeaseTwirling();
						hitCount = 0;
	 				}
				}
			}
			
		}
	}

	private void playAppearSound() {
		// A clip missing from Resources is skipped and no sound plays.
		AudioClip audio = (AudioClip)Resources.Load("Sounds/boss10/boss_10_appear", typeof(AudioClip));
		if (audio != null) {
			NGUITools.PlaySound(audio, Util.utilizer.soundSize);
		} else {

		}
	}
}
