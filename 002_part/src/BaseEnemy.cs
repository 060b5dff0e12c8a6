/*
 * Base behaviour for battle enemies. It keeps an enemy's stats, which Grow scales once by level,
 * and it plays entrances, exits, attacks, hit reactions and deaths through iTween paths and NGUI
 * tweens, picked by the integer manner fields. Appear records the spawn position, and Disappear
 * mirrors it for the exit. Attack starts a coroutine that spawns weapon prefabs next to the enemy.
 * Die pays out coins, items and ki through the Battle component on the transform root, then fades
 * out and ends in AutoDestroy. Most methods find children by name each time ("SprtAvatar",
 * "Panel", "HPBar", effect children), and Freeze toggles Frozen, which sync waits on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseEnemy : MonoBehaviour {
    #region Enums
    public enum EnemyID {
        RangedNinja0,
        RangedNinja1,
        SwordNinja0,
        SwordNinja1,
        ShortSwordNinja0,
        ShortSwordNinja1,
        BossPet,
        Thief1,
        NinjaSquad1,
        NinjaSquad2,
        NinjaSquad3,
        RangedNinja3,
        RangedNinja4,
        ShieldNinja1,
        ExplosionCart1,
        Frog,
        ShieldNinja2,
        TreasureChest,
        NinjaSquad4,
        NinjaSquad5,
        NinjaSquad6,
        NinjaSquad7,
        NinjaSquad8,
        NinjaSquad9,
        NinjaSquad10,
        NinjaSquad1a,
        NinjaSquad2a,
        NinjaSquad3a,
        NinjaSquad4a,
        NinjaSquad5a,
        NinjaSquad6a,
        NinjaSquad7a,
        NinjaSquad8a,
        NinjaSquad9a,
        NinjaSquad10a,
        NinjaSquad11a,
        NinjaSquad12a,
        NinjaSquad13a,
        NinjaSquad14a,
        NinjaSquad15a,
        NinjaSquad16a,
        BossSquad1,
        BossSquad2,
        BossSquad3,
        BossSquad4,
        BossSquad5,
        Boss1,
        Boss2,
        Boss3,
        Boss4,
        Boss5,
        Boss6,
        Boss7,
        Boss8,
        Boss9,
        Boss10,
        Boss11,
    }
    public enum EnemyType {
        Ranged,         // Stops at random range, and then throw weapon at player. Originally, don't take additional input position.
        MeleeStop,      // Jump onto the field and then stay within same spot and attack in rate time. Originally, don't take additional input position.
        MeleeMoving,    // Attack from a distant position and then move along with horizontal position of player with slower speed.
        Squad,          // Less often. Kamikaze. Execute x times only. Cannot be killed. Eliminate shadows of player.
    }
    /// <summary>
    /// Of these rates, only Boss changes behaviour in this class: it gains damage growth in Grow,
    /// skips the 1.2 HP boost, ignores the frozen tint in IsHit and plays the boss defeat sound in
    /// DieManner 2.
    /// </summary>
    public enum EnemyRate {
        S,
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,  // Only this rate can be a target of TargetLanding
        Boss,
    }
    #endregion

    #region Unique
    /// <summary>
    /// Defaults to the lowest ordinary rate, so an enemy counts as non-boss unless the inspector
    /// sets Boss.
    /// </summary>
    public EnemyRate enemyRate = EnemyRate.I;
    public EnemyID enemyID;     // This ID should be arranged just like the Meta
    #endregion

    #region Inspector
    public string EnemyName = string.Empty;
    public EnemyType enemyType;
    #endregion
    #region Private Components
    private string mAvatarName;
    private int mLevel;
    private int mCurrentHP;
    private int mHP;
    private int mDamage;
    private float mDefense;

    // Makes the weapon spawns in more twisted way.
    private int mAttackSpeed;

    // Let enemy automatically disappear (when it goes out of screen) or let the call from battle system.
    private bool mAutoDisappear;

    // Sets the duration to appear in the scene.
    private float mAppearDuration;

    // Sets the milestone that use to count to spawn an enemy
    private float spawnMilestone;

    private float spawnDelay;

    // Attack methods are many forms.
    private int mAttackManner;
    // Appear methods are many forms.
    private int mAppearManner;
    // Die methods are many forms.
    private int mDieManner;
    #endregion
    #region Private Conditions

    /// <summary>
    /// Starts true; this class only stores it through IsReadyToSpawn and never reads it itself.
    /// </summary>
    private bool isReadyToSpawn = true;

    private bool mCanAttack = true;
    /// <summary>
    /// Starts false, so the collider stays as authored until something assigns CanBeHit, whose
    /// setter also switches the collider.
    /// </summary>
    private bool mCanBeHit = false;
    private bool mFrozen = false;
    #endregion
    #region Private GameObjects
    /// <summary>
    /// Objects tied to this enemy; Die disables their colliders and destroys them, so they do not
    /// outlive it.
    /// </summary>
    protected BetterList<GameObject> boundDisciples = new BetterList<GameObject>();
    private GameObject mainPanel;
    private UISprite sprtAvatar;
    private GameObject weapon;
    /// <summary>
    /// Created on the first ShowShadow call as a sibling of the avatar sprite; until then
    /// HideShadow does nothing.
    /// </summary>
    protected UISprite shadow;
    #endregion
    #region Private Audios
    private AudioClip dyingSound;
    private AudioClip jumpSound;
    private AudioClip swooshSound;
    private AudioClip iceFrostSound;
    #endregion
    #region Private Numeric Values
    /// <summary>
    /// Grow raises this by 0.1 for each spawnLevel before applying it, so a second Grow call
    /// compounds on the first.
    /// </summary>
    public float HPGrowthFactor = 0.1f;
    public float DamageGrowthFactor = 0.1f;
    /// <summary>
    /// Grow clamps Speed to this ceiling after adding the spawnLevel bonus.
    /// </summary>
    protected float maxSpeed = 1.7f;
    #endregion
    #region Private Vectors
    /// <summary>
    /// Only the y component is used: rangeAttack copies it into each thrown weapon's YSpeed.
    /// </summary>
    protected Vector3 weaponForce = new Vector3(0, -40, 0);
    #endregion
    #region Private Coins
    private GameObject coinResource;
    #endregion
    #region Protected Numeric Values
    protected float baseMoveSpeed = 600;
    /// <summary>
    /// Speed handed to iTween by the string overload of Jump; Disappear("move") uses four times
    /// this value.
    /// </summary>
    protected float moveSpeed;
    /// <summary>
    /// Seconds used by Fade "in"/"die" and by Colorize; Die overwrites it (0.6 or 1.5) before
    /// fading, so death fades last longer.
    /// </summary>
    protected float fadeDuration = .1f;
    /// <summary>
    /// Derived in Grow from Level; it adds extra shots per volley and extra Speed.
    /// </summary>
    protected int spawnLevel;
    #endregion
    #region Protected Vectors
    /// <summary>
    /// Set by Appear; Disappear with AppearManner 1 exits toward the mirrored x of this point.
    /// </summary>
    protected Vector3 spawnPos;
    #endregion
    #region Protected Floats
    /// <summary>
    /// Horizontal offset and sideways speed of the weapon being spawned, recomputed for every shot
    /// in rangeAttack.
    /// </summary>
    protected float angleFactor = 0;
    protected float gwtwFactor = .8f;
    #endregion
    #region Protected Booleans
    /// <summary>
    /// Cleared by Freeze and set again by cFrozen when the freeze ends.
    /// </summary>
    protected bool gwtw = false;
    #endregion
    #region Protected Force
    protected float gwtwForce = 0;
    #endregion

    #region Protected GameObjects
    private GameObject mHpBar;

    /// <summary>
    /// Optional ice effect object: Freeze activates it, and Die sends it IceBreak if the enemy dies
    /// frozen.
    /// </summary>
    public GameObject eIceFrost {
        get;
        set;
    }

    protected Transform eHit;
    protected Transform eXplode;
    #endregion

    #region Public variables
    /// <summary>
    /// Returns the child named "Panel" and caches it; without such a child it falls back to this
    /// enemy's own object, and that fallback is not cached, so the search repeats on every access.
    /// </summary>
    protected GameObject mPanel {
        get {
            if (mainPanel == null) {
                if (Util.utilizer.FindChildByName(this.transform, "Panel") != null) {
                    mainPanel = Util.utilizer.FindChildByName(this.transform, "Panel").gameObject;
                } else {
                    return this.gameObject; // Give this in order to avoid the null reference.
                }
            }
            return mainPanel;
        } 
        set {
            mainPanel = value;
        }
    }
    public bool InSquad = false;

    /// <summary>
    /// The getter re-reads the sprite name from the avatar whenever one is found, so it follows
    /// sprite changes made elsewhere; the setter swaps the sprite through ChangeAvatar.
    /// </summary>
    public string AvatarName
    {
        get
        {
            if (SprtAvatar != null) {
                mAvatarName = SprtAvatar.spriteName;
            }
            return mAvatarName;
        }
        set
        {
            ChangeAvatar(value);
            mAvatarName = value;
        }
    }
    public int Level
    {
        get { return this.mLevel; }
        set { this.mLevel = value; }
    }
    public int HP;
    public int CurrentHP
    {
        get { return this.mCurrentHP; }
        set { this.mCurrentHP = value; }
    }
    public int Damage;
    public int AttackRate; // Times of attack. 3 times * enemySpawner.AttackFactor = 3 times * 2 inGame = 6 times.
    public float Defense
    {
        get { return mDefense; }
        set { mDefense = value; }
    }

    /// <summary>
    /// Seconds rangeAttack waits between shots; at 0 every shot of a volley spawns in the same
    /// frame.
    /// </summary>
    public float ShotDelay;
    public float AppearDuration;
    /// <summary>
    /// 1 moves in along an iTween path with a fade, 2 burrows in; Disappear("move") also branches
    /// on this to choose the matching exit.
    /// </summary>
    public int AppearManner;
    /// <summary>
    /// 1 throws the given weapon (or a random one per shot when -1), 2 picks one weapon for the
    /// whole volley, 3 and others do nothing.
    /// </summary>
    public int AttackManner;
    /// <summary>
    /// Only 1 reacts with a colour flash in IsHit; other values just update the HP bar and hit
    /// particles.
    /// </summary>
    public int IsHitManner;
    /// <summary>
    /// 1 and 2 shake, tint and fade out over different durations, 3 only makes the enemy
    /// unhittable, and any other value leaves it on screen.
    /// </summary>
    public int DieManner;
    public float Speed = 1;
    /// <summary>
    /// Base number of shots per volley; rangeAttack fires ShotMultiplier + spawnLevel, and 0 or
    /// less fires nothing.
    /// </summary>
    public int ShotMultiplier = 1;
    public bool AutoDisappear;

    // Experience points that it is dropped when player is precise enough 
    public int ExpDrop;
    private int mCurrentExpDrop;
    public int CurrentExpDrop
    {
        get { return mCurrentExpDrop; }
        set { mCurrentExpDrop = value; }
    }

    public int Point;

    // Dropped coins when the enemy is defeated. Each bronze is worth 3 bronze. 3 bronze will be automatically converted into 1 silver when the battle is finished.
    public int CoinDrop;
    private int mCurrentCoinDrop;
    public int CurrentCoinDrop
    {
        get { return mCurrentCoinDrop; }
        set { mCurrentCoinDrop = value; }
    }

    // The rate that how often the item will drop over 1000.
    public int DiamondDropRate;
    /// <summary>
    /// Each read rolls the dice in dropDiamonds and may spawn a diamond, so reading it twice can
    /// yield two drops.
    /// </summary>
    public int DiamondDrop
    {
        get { return dropDiamonds(); }
    }

    // Ki that it was dropped when player is precise enough. Kills the minimum ki.
    public int KiDrop = 1;

    /// <summary>
    /// Each entry is granted once on death by dropItems, which also bumps its stock.
    /// </summary>
    public BaseSupportItem.ItemIDs[] ItemsDrop;
    public GameObject[] Weapons;
    public int WeaponStack; // How many weapons will be spawned.
    public Color HitColor;
    /// <summary>
    /// Tint applied by Freeze and by frozen-effect hits in IsHit.
    /// </summary>
    public Color FrozenColor = new Color(.6f, .67f, .99f, 1);
    public Color DieColor;

    // Prevents the player from taking damage from the enemy for the duration period when it's been hit.
    // This value is mCanBeHit. Alpha value will be adjusted accordingly as well.
    public bool CanBeHit
    {
        get { return this.mCanBeHit; }
        // Enables or disables the collider to match, and when hits are turned off it destroys any
        // running TweenColor on the avatar so a pending hit flash stops mid-way.
        set { 
            this.mCanBeHit = value;
            if (gameObject.GetComponent<Collider>() != null)
            {
                gameObject.GetComponent<Collider>().enabled = value;
            }
            if (!mCanBeHit && Util.utilizer.FindChildByName(this.transform, "SprtAvatar") != null
                && Util.utilizer.FindChildByName(this.transform, "SprtAvatar").GetComponent<TweenColor>() != null)
            {
                Destroy((UnityEngine.Object) Util.utilizer.FindChildByName(this.transform, "SprtAvatar").GetComponent<TweenColor>());
            }
        }
    }
    public bool Frozen
    {
        get { return mFrozen; }
        set { mFrozen = value; }
    }

    public bool CanAttack
    {
        get { return mCanAttack; }
        set { mCanAttack = value; }
    }
    /// <summary>
    /// Searches for the "HPBar" child on every read and caches what it finds; without one it
    /// returns whatever was last assigned.
    /// </summary>
    protected GameObject HPBar
    {
        get
        {
            if (Util.utilizer.FindChildByName(this.transform, "HPBar") != null)
            {
                mHpBar = Util.utilizer.FindChildByName(this.transform, "HPBar").gameObject;
            }
            return mHpBar;
        }
        set
        {
            mHpBar = value;
        }
    }
    /// <summary>
    /// Returns the assigned sprite if there is one; otherwise it looks up the "SprtAvatar" child's
    /// UISprite on each access without storing it.
    /// </summary>
    protected UISprite SprtAvatar
    {
        get
        {
            if (sprtAvatar == null)
            {
                return Util.utilizer.FindChildByName(this.transform, "SprtAvatar").GetComponent<UISprite>();
            }
            return sprtAvatar;
        }
        set
        {
            sprtAvatar = value;
        }
    }
    public bool IsReadyToSpawn {
        get { return this.isReadyToSpawn; }
        set {
            this.isReadyToSpawn = value;
        }
    }
    public float SpawnDelay {
        get { return this.spawnDelay; }
        set { this.spawnDelay = value; }
    }
    public float SpawnMilestone {
        get { return this.spawnMilestone; }
        set { this.spawnMilestone = value; }
    }


    #endregion Public variables

    #region Methods
    /// <summary>
    /// Scales the authored stats in place by level, so it should run once per spawn; a level below
    /// 1 is treated as 1.
    /// </summary>
    public void Grow(int level) {
        this.Level = level;
        if (Level < 1) {
            Level = 1;
        }
        // Integer division makes this a slow step: levels 1–74 give 0, 75–154 give 1 and 155 gives
        // 2, since (155/5+1)/16 = 32/16.
        spawnLevel = (Level / 5 + 1) / 16;
        this.HPGrowthFactor += (.1f * spawnLevel);

        // Damage growth is raised only for Bosses
        if (enemyRate == EnemyRate.Boss) {
            this.DamageGrowthFactor += .0005f * spawnLevel;
        }

        // Adjust HP, Damage by level
        this.HP += (int)(HP * HPGrowthFactor * Level);
        // Damage grows with the square of Level: Damage 10, factor 0.1, Level 10 adds
        // (int)(10*0.1*100) = 100, giving 110.
        this.Damage += (int)(Damage * DamageGrowthFactor * Level * Level);
        this.Speed = Speed + spawnLevel * .15f;
        if (Speed > maxSpeed) {
            Speed = maxSpeed;
        }

        // Coins and experience grow 3% of their base per level: CoinDrop 10 at Level 10 gains
        // (int)(10*0.03*10) = 3, giving 13.
        this.CoinDrop += (int)(CoinDrop * .03f * Level);
        this.ExpDrop += (int)(ExpDrop * .03f * Level);

        // I'd rather adjust the enemy's hit point to appropriate level.
        if (enemyRate != EnemyRate.Boss)
        {
            // Non-boss example: HP 100, factor 0.1, Level 10 becomes 100+100 = 200 and then 240
            // here.
            this.HP = (int)(HP * 1.2f);
        }

        // Enemy's hit point is automatically added up to it's current.
        this.CurrentHP = this.HP;
    }

    /// <summary>
    /// Draws a dark, flattened copy of the avatar sprite under it; does nothing when there is no
    /// "SprtAvatar" child.
    /// </summary>
    protected void ShowShadow(float xScale = 1, bool initial = false, bool willFadeIn = true, float yPos = 0, float yScale = 0.5f)
    {
        if (Util.utilizer.FindChildByName(this.transform, "SprtAvatar") != null)
        {
            bool overrideShadow = false;
            if (shadow == null)
            {
                // The shadow is added as a sibling of the avatar, so it moves with the avatar's
                // parent but not with the avatar's own scale.
                shadow = NGUITools.AddWidget<UISprite>(Util.utilizer.FindChildByName(this.transform, "SprtAvatar").transform.parent.gameObject);
            }
            else
            {
                // An existing shadow keeps its position; a yPos of 0 means "keep the current
                // height" rather than a literal 0.
                overrideShadow = true;

                if (yPos == 0)
                {
                    yPos = shadow.transform.localPosition.y;
                }
            }
            shadow.atlas = Util.utilizer.FindChildByName(this.transform, "SprtAvatar").GetComponent<UISprite>().atlas;
            shadow.depth = Util.utilizer.FindChildByName(this.transform, "SprtAvatar").GetComponent<UISprite>().depth - 1;
            shadow.spriteName = AvatarName;
            shadow.MakePixelPerfect();

            if (initial)
            {
                // First-time setup: the shadow is drawn behind everything, starts fully
                // transparent and uses the avatar's pivot until it is re-pivoted below.
                shadow.depth = -1;
                this.shadow.name = "Shadow";
                shadow.color = new Color(0, 0, 0, 0);
                shadow.pivot = Util.utilizer.FindChildByName(this.transform, "SprtAvatar").GetComponent<UISprite>().pivot;

                Vector3 localPosAdjustment = Util.utilizer.FindChildByName(this.transform, "SprtAvatar").transform.localPosition;
                localPosAdjustment.z += 1; // Let shadow to be one level behind.

                if (yPos == 0)
                {
                    // With no explicit yPos, the shadow drops by one twentieth of the avatar's y
                    // scale: a y scale of 200 gives 10 units lower.
                    localPosAdjustment.y -= Util.utilizer.FindChildByName(this.transform, "SprtAvatar").transform.localScale.y / 20;
                }
                else
                {
                    localPosAdjustment.y = yPos;
                }


                // Only a newly created shadow is placed; an existing one keeps the spot it already
                // has.
                if (!overrideShadow)
                {
                    shadow.transform.localPosition = localPosAdjustment;
                }
                shadow.pivot = UIWidget.Pivot.Bottom;

                Vector3 scale = shadow.transform.localScale;
                scale.y = scale.y * yScale; // Causes shadow effect.
                shadow.transform.localScale = scale;
            }

            NGUITools.SetActive(shadow.gameObject, true);

            // An xScale of -1 mirrors the shadow, which is how flipBody and ChangeAvatar keep it
            // facing the same way as the body.
            Vector3 reflectionEffect = shadow.transform.localScale;
            reflectionEffect.x = reflectionEffect.x * xScale;

            shadow.transform.localScale = reflectionEffect;

            // The shadow settles at 30% opacity, either by a 0.1-second fade or at once.
            if (willFadeIn)
            {
                TweenAlpha ta = TweenAlpha.Begin(shadow.gameObject, 0.1f, 0.3f);
                ta.to = 0.3f;
            }
            else
            {
                shadow.alpha = 0.3f;
            }
        }
    }

    /// <summary>
    /// Hides the shadow after delay seconds, optionally fading; skipped when no shadow was ever
    /// created.
    /// </summary>
    protected void HideShadow(bool willFadeOut = true, float delay = 0)
    {
        if (shadow != null)
        {
            StartCoroutine(hideShadow(delay, willFadeOut));
        }
    }
    
    /// <summary>
    /// The 0.11-second wait outlasts the 0.1-second fade, so the shadow is only deactivated once it
    /// is invisible.
    /// </summary>
    IEnumerator hideShadow(float delay, bool willFadeOut)
    {
        yield return new WaitForSeconds(delay);

        if (willFadeOut)
        {
            TweenAlpha ta = TweenAlpha.Begin(shadow.gameObject, 0.1f, 0);
            ta.to = 0;
            yield return new WaitForSeconds(0.11f);
        }
        else
        {
            yield return new WaitForSeconds(0);
        }

        NGUITools.SetActive(shadow.gameObject, false);
    }

    /// <summary>
    /// Swaps the avatar sprite and rebuilds the shadow; setting the same name only re-applies the
    /// pixel-perfect size.
    /// </summary>
    protected void ChangeAvatar(string avatarName, bool willShowShadow = true)
    {
        if (Util.utilizer.FindChildByName(this.transform, "SprtAvatar") != null)
        {
            GameObject avatar = Util.utilizer.FindChildByName(this.transform, "SprtAvatar").gameObject;
            if (avatar.GetComponent<UISprite>() != null)
            {
                UISprite sprtAvatar = avatar.GetComponent<UISprite>();
                if (avatarName != sprtAvatar.spriteName)
                {
                    sprtAvatar.spriteName = avatarName;
                    sprtAvatar.MakePixelPerfect();
                    float xScale = 1;
                    // A mirrored avatar is flipped back to positive x, and -1 is passed on to
                    // ShowShadow as its xScale.
                    if (avatar.transform.localScale.x < 0)
                    {
                        avatar.transform.localScale = new Vector3(-1 * avatar.transform.localScale.x, avatar.transform.localScale.y, avatar.transform.localScale.z);
                        xScale = -1;
                    }

                    if (willShowShadow)
                        ShowShadow(xScale, true, false);
                }
                else
                {
                    sprtAvatar.MakePixelPerfect();
                }
            }
        }
    }
    /// <summary>
    /// Mirrors the given body horizontally while the enemy is alive; dead enemies keep their
    /// facing.
    /// </summary>
    protected void flipBody(GameObject body, bool willFlipShadow = false)
    {
        if (this.CurrentHP > 0)
        {
            Vector3 scale = body.transform.localScale;
            scale.x = scale.x * -1;
            body.transform.localScale = scale;
            if (willFlipShadow)
            {
                ShowShadow(-1, false, false);
            }
        }
    }
    /// <summary>
    /// Jump the specified position toPos, oncompleted Method and yRange. This is a little more simplified version of Jump.
    /// </summary>
    /// <param name="position">Position.</param>
    /// <param name="oncomplete">Oncomplete.</param>
    /// <param name="yRange">Y range.</param>
    protected void Jump(Vector3 toPos, string oncomplete, int yRange = 70) {
        // Builds a three-point arc for iTween: the middle point sits 1/2.2 of the way toward
        // toPos, e.g. from x 0 to x 220 it sits at x 100.
        Vector3 localPos = transform.localPosition;
        localPos.x += (toPos.x - transform.localPosition.x) / 2.2f;

        // Now following 'z' also parabola.
        if (toPos.y > transform.localPosition.y) {
            // The arc's peak is 50–90 units (yRange ±20) above the higher of the two ends, so
            // jumps up or down both rise first.
            localPos.y = toPos.y + NGUITools.RandomRange(yRange - 20, yRange + 20);
        } else {
            localPos.y += NGUITools.RandomRange(yRange - 20, yRange + 20);
        }

        // The iTween completion callback named by oncomplete is sent to this enemy's object.
        SimpleMove (transform.localPosition, iTween.Hash ("movetopath", false, "path", new Vector3[] { transform.localPosition, localPos, toPos }, "speed", this.moveSpeed, "easetype", "linear", "islocal", true, "position", toPos, "oncomplete", oncomplete, "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Arc jump that reuses the caller's iTween table, adding the path itself; used by Burrow and
    /// by subclasses with their own options.
    /// </summary>
    protected void Jump(Vector3 toPos, Hashtable hash, bool isLocal = true, int yRange = 70) {
        // This is the same table the caller passed, so the keys added and removed below change the
        // caller's table too.
        Hashtable ht = hash;
        Vector3 zero = transform.localPosition;
        Vector3 localPos = zero;
        if (isLocal) {
            localPos.x += (toPos.x - transform.localPosition.x) / 3;

            // Now following 'z' also parabola.
            if (toPos.y > transform.localPosition.y) {
                localPos.y = toPos.y + NGUITools.RandomRange(yRange - 20, yRange + 20);
            } else {
                localPos.y += NGUITools.RandomRange(yRange - 20, yRange + 20);
            }

            if (ht["islocal"] != null) {
                ht.Remove("islocal");
            }
            ht.Add("islocal", isLocal);
        } else {
            // In world space the arc starts from the world position and rises only 0.05–0.09
            // units, matching world-scale coordinates.
            zero = transform.position;
            localPos.x += (toPos.x - zero.x) / 3;
            if (toPos.y > zero.y) {
                localPos.y = toPos.y + NGUITools.RandomRange(5, 9) / 100f;
            } else {
                localPos.y += NGUITools.RandomRange(5, 9) / 100f;
            }
        }

        // All Hashtables should be adjusted appropriately.
        if (ht["movetopath"] == null) {
            ht.Add("movetopath", false);
        }
        if (ht["path"] != null) {
            ht.Remove("path");
        }
        // When both time and speed are given, speed is dropped so the move takes the requested
        // time.
        if (ht["time"] != null && ht["speed"] != null) {
            ht.Remove("speed");
        }

        // "path" is always replaced, so a path supplied by the caller is ignored in favour of this
        // arc.
        ht.Add("path", new Vector3[] { zero, localPos, toPos });
        SimpleMove(zero, ht);
    }
    /// <summary>
    /// "in" fades the panel in; "out" and "die" fade it to zero and then call AutoDestroy, "out"
    /// over 0.2 seconds and "die" over fadeDuration.
    /// </summary>
    protected void Fade(string method) {
        switch (method) {
            case "in":
                Util.utilizer.fadeInPanel(this.mPanel, fadeDuration, 0);
                break;
            case "out":
                // Hits are turned off first so an enemy that is leaving cannot be struck while it
                // fades.
                CanBeHit = false;
                TweenAlpha ta = TweenAlpha.Begin(mPanel, .2f, 0);
                ta.to = 0;
                // The tween invokes AutoDestroy on this object by name when the fade completes.
                ta.callWhenFinished = "AutoDestroy";
                ta.eventReceiver = gameObject;
                break;
            case "die":
                TweenAlpha ta2 = TweenAlpha.Begin(mPanel, fadeDuration, 0);
                ta2.to = 0;
                ta2.callWhenFinished = "AutoDestroy";
                ta2.eventReceiver = gameObject;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Tweens the avatar's colour over fadeDuration; with willReset it snaps back to white when the
    /// tween ends, which gives a hit flash.
    /// </summary>
    protected void Colorize(Color toColor, bool willReset) {
        Transform avatar = Util.utilizer.FindChildByName(this.transform, "SprtAvatar");
        if (avatar != null) {
            TweenColor tc = TweenColor.Begin(avatar.gameObject, this.fadeDuration, toColor);
            if (willReset) {
                tc.callWhenFinished = "ResetColor";
                tc.eventReceiver = gameObject;
            }
        }
    }
    /// <summary>
    /// Sets the avatar sprite straight to white with no tween; used as the Colorize callback and
    /// when a freeze ends.
    /// </summary>
    protected void ResetColor() {
        Transform avatar = Util.utilizer.FindChildByName(this.transform, "SprtAvatar");
        if (avatar != null) {
            avatar.GetComponent<UISprite>().color = Color.white;
        }
    }
    /// <summary>
    /// Teleports to the start point before handing the hash to iTween.MoveTo, so every move begins
    /// from a known local position.
    /// </summary>
    protected void SimpleMove(Vector3 fromLocalPos, Hashtable hash) {
        transform.localPosition = fromLocalPos;
        iTween.MoveTo(gameObject, hash);
    }

    /// <summary>
    /// "in" needs a hash holding a Vector3 "position" and hops there from underground; "out"
    /// ignores the hash, so null is accepted.
    /// </summary>
    protected void Burrow(string method, Hashtable hash) {
        switch (method) {
            case "in":
                Fade("in");
                // The landing spot is jittered by -5 to +5 in x and lowered by 10–20 units from
                // the requested position.
                Vector3 position = (Vector3)hash["position"];
                BurrowEffectAt(position);
                Vector3 localPos = position;
                localPos.x += 5 - NGUITools.RandomRange(0, 10);
                localPos.y -= NGUITools.RandomRange(10, 20);
                Hashtable attributes = hash;
                if (hash["speed"] != null) {
                    hash.Remove("speed");
                }
                if (hash["time"] == null) {
                    hash.Add("time", .2f);
                }

                // attributes is the same table as hash: speed has been removed and time defaults
                // to 0.2 seconds, so Jump moves by time.
                Jump(localPos, attributes);
                break;
            case "out":
                // A random start delay of 0–0.2 seconds keeps several enemies from burrowing out
                // in sync.
                float delay = NGUITools.RandomRange(0, 20) / 100f;
                Vector3 localPosition = transform.localPosition;
                localPosition.x += 10 - NGUITools.RandomRange(0, 20);
                localPosition.y += NGUITools.RandomRange(10, 20);
                BurrowEffectAt(localPosition);
                Fade("out"); // Disappear

                Jump(localPosition, iTween.Hash("delay", delay, "time", .2f, "easetype", "linear", "islocal", true, "position", localPosition));
                break;
        }
    }
    /// <summary>
    /// Plays the "eBurrowSmoke" child particle system where that child sits, if the enemy has one.
    /// </summary>
    protected void BurrowEffectAt(Vector3 pos) {
        if (Util.utilizer.FindChildByName(this.transform, "eBurrowSmoke") != null) {
            ParticleSystem eBurrowSmoke = Util.utilizer.FindChildByName(this.transform, "eBurrowSmoke").GetComponent<ParticleSystem>();
            eBurrowSmoke.Play();
        }
    }
    /// <summary>
    /// Smoke plus a fade-out that ends in AutoDestroy, without the hop that Burrow("out") adds.
    /// </summary>
    protected void burrowOut(Vector3 pos) {
        BurrowEffectAt(pos);
        Fade("out"); // Disappear
    }
    /// <summary>
    /// Reached as a tween callback; the object is removed two seconds after the fade finishes.
    /// </summary>
    private void AutoDestroy() {
        Destroy(this.gameObject, 2f);
    }

    /// <summary>
    /// Hurts the player only while this enemy is alive, and only when a Battle sits on the root.
    /// </summary>
    protected void causeDamage(float damageMultiplier = 1) {
        if (this.CurrentHP > 0) {
            if (Util.utilizer.FindChildByName(this.transform, "eHitTarget") != null) {
                Util.utilizer.FindChildByName(this.transform, "eHitTarget").GetComponent<ParticleSystem>().Stop();
                Util.utilizer.FindChildByName(this.transform, "eHitTarget").GetComponent<ParticleSystem>().Play();
            }
            if (transform.root.GetComponent<Battle>() != null) {
                // The damage is truncated to an int: Damage 25 with multiplier 1.5 takes 37 HP.
                transform.root.GetComponent<Battle>().PlayerHP -= (int)(Damage * damageMultiplier);
                iTween.ShakePosition(transform.root.GetComponent<Battle>().CharacterBar, iTween.Hash("time", 1, "ignoretimescale", false, "x", 3, "y", 3, "islocal", true));
                // The Over check keeps GameOver from being called a second time when several hits
                // land after HP reaches 0.
                if (transform.root.GetComponent<Battle>().PlayerHP <= 0 && !transform.root.GetComponent<Battle>().Over) {
                    transform.root.GetComponent<Battle>().GameOver(true);
                }
            }
        }
    }

    /// <summary>
    /// Method that limits appear method of subClasses.
    /// </summary>
    /// <param name="fromLocalPos">From local position.</param>
    /// <param name="hash">iTween Key/Value Pair.</param>
    public void Appear(Vector3 fromLocalPos, Hashtable hash) {
        // Stored first so Disappear can later compute the mirrored exit point.
        spawnPos = fromLocalPos;
        // Manner 1 fades in at half of fadeDuration while moving along the hash and plays the jump
        // sound; manner 2 burrows in; any other value leaves the enemy where it is.
        switch (this.AppearManner) {
            case 1:
                Util.utilizer.fadeInPanel(this.mPanel, fadeDuration / 2, 0);
                SimpleMove(fromLocalPos, hash);
                playJump();
                break;
            case 2:
                Burrow("in", hash);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Disappear it the specified manner and willSelfDestroy.
    /// </summary>
    /// <param name="manner">Manner.</param>
    /// <param name="willSelfDestroy">If set to <c>true</c> will self destroy.</param>
    public void Disappear(string manner, bool willSelfDestroy = true) {
        // "move" leaves the way the enemy came, chosen by AppearManner; "die" fades out and
        // self-destructs.
        switch (manner) {
            case "move":
                // Random delay of 0, 0.1 or 0.2 seconds, shared by the shadow hide and the exit
                // move.
                float delayDisappear = NGUITools.RandomRange(0, 2) / 10f;
                HideShadow(false, delayDisappear);
                if (AppearManner == 1) {
                    Vector3 outPos = spawnPos;
                    // The exit point mirrors the spawn x and rises 200–300 above the current
                    // height, at four times moveSpeed.
                    outPos.x = -spawnPos.x;
                    outPos.y = transform.localPosition.y + NGUITools.RandomRange(200, 300);
                    if (willSelfDestroy) {
                        // iTween calls Fade("out") on arrival, which ends in AutoDestroy; the
                        // other branch just leaves the enemy at outPos.
                        SimpleMove(transform.localPosition, iTween.Hash("position", outPos, "delay", delayDisappear, "easetype", "linear", "speed", moveSpeed * 4f, "islocal", true, "oncomplete", "Fade", "oncompleteparams", "out"));
                    } else {
                        SimpleMove(transform.localPosition, iTween.Hash("position", outPos, "delay", delayDisappear, "easetype", "linear", "speed", moveSpeed * 4f, "islocal", true));
                    }
                } else if (AppearManner == 2) {
                    if (willSelfDestroy) {
                        Burrow("out", null); // Vanish by one of themselves.
                    } else {
                        Burrow("out", null);
                    }
                }
                break;
            case "die":
                // Uses fadeDuration, which Die has already set before calling this.
                Fade("die");
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// x and y are offsets from the enemy when isLocal is true, or a world position otherwise;
    /// nothing fires once the battle is over or when there are no weapons.
    /// </summary>
    public void Attack(int weaponID, float x = 0, float y = -20, bool isLocal = true) {
        switch (AttackManner) {
            case 1:
                if (this.Weapons.Length > 0 && this.transform.root.GetComponent<Battle>() != null && !this.transform.root.GetComponent<Battle>().Over) {
                    StartCoroutine(rangeAttack(weaponID, false, x, y, isLocal));
                }
                break;
            case 2:
                if (this.Weapons.Length > 0) {
                    if (weaponID == -1) {
                        // A -1 is resolved here once, so every shot of a manner-2 volley uses the
                        // same weapon.
                        weaponID = NGUITools.RandomRange(0, Weapons.Length - 1);
                    }
                    if (this.transform.root.GetComponent<Battle>() != null && !this.transform.root.GetComponent<Battle>().Over) {
                        StartCoroutine(rangeAttack(weaponID, true, x, y, isLocal));
                    }
                }
                break;
            case 3:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Spawns ShotMultiplier + spawnLevel weapons under the enemy's parent, so they do not follow
    /// the enemy's later movement; skilled does not change this routine.
    /// </summary>
    private IEnumerator rangeAttack(int weaponID, bool skilled, float x, float y, bool isLocal) {
        if (this.ShotMultiplier > 0) {
            playSwoosh();
            int wepID = 0;
            // Example: ShotMultiplier 3 at spawnLevel 1 fires 4 shots, spaced by ShotDelay.
            for (int i = 0; i < this.ShotMultiplier + spawnLevel; i++) {
                if (weaponID == -1) {
                    wepID = NGUITools.RandomRange(0, this.Weapons.Length - 1);
                } else {
                    wepID = weaponID;
                }
                weapon = NGUITools.AddChild(this.transform.parent.gameObject, this.Weapons[wepID]);

                weapon.GetComponent<BaseWeapon>().Initialize(1);
                if (weapon.GetComponent<BaseWeapon>().weaponForm != BaseWeapon.WeaponForm.Slash) {
                    // Every form except Slash is shrunk to 60% scale.
                    weapon.transform.localScale = new Vector3(.6f, .6f, 1);
                }
                weapon.GetComponent<BaseWeapon>().BaseDamage = Damage;
                weapon.GetComponent<BaseWeapon>().YSpeed = weaponForce.y;

                // Shots fan out: shot 0 goes straight for an odd multiplier or 6–8 to one side for
                // an even one, and later shots alternate between -(6–8) and +(6–8).
                if (i != 0) {
                    this.angleFactor = NGUITools.RandomRange(6, 8);
                    if (i % 2 == 1) {
                        this.angleFactor *= -1;
                    }
                } else {
                    if (ShotMultiplier % 2 == 0) {
                        this.angleFactor = NGUITools.RandomRange(6, 8);
                    } else {
                        this.angleFactor = 0;
                    }
                }
                // Any nonzero x offset replaces the fan with a random spread of -4 to +4.
                if (x != 0) {
                    this.angleFactor = 4 - NGUITools.RandomRange(0, 8);
                }
                // The horizontal spawn offset is five times the angle factor, e.g. 7 gives 35
                // units to the side.
                if (isLocal) {
                    Vector3 weaponLocalPos = this.transform.localPosition;
                    weaponLocalPos.x += x + angleFactor * 5;
                    weaponLocalPos.y += y;
                    weaponLocalPos.z = -10;
                    weapon.transform.localPosition = weaponLocalPos;
                } else {
                    // In world mode the weapon is placed at (x, y) and keeps its own z, then
                    // nudged in local x by the same fan offset.
                    weapon.transform.position = new Vector3(x, y, weapon.transform.position.z);
                    weapon.transform.localPosition += new Vector3(angleFactor * 5, 0, 0);
                }

                weapon.GetComponent<BaseWeapon>().XSpeed = angleFactor;
                if ((weapon.GetComponent<BaseWeapon>().weaponId) != BaseWeapon.WeaponID.Slash) {
                    // Non-Slash weapons point along their velocity: the core and the effects child
                    // are rotated from the angle the utility derives from YSpeed and XSpeed.
                    float fixedAngle = Util.utilizer.DistanceToAngleInDegree(weapon.GetComponent<BaseWeapon>().YSpeed, weapon.GetComponent<BaseWeapon>().XSpeed);
                    Util.utilizer.FindChildByName(weapon.transform, "WeaponCore").localEulerAngles = new Vector3(0, 0, fixedAngle - 90);
                    if (Util.utilizer.FindChildByName(weapon.transform, "Effects") != null) {
                        Vector3 effectsAngle = Util.utilizer.FindChildByName(weapon.transform, "Effects").localEulerAngles;
                        effectsAngle.z += fixedAngle + 90;
                        Util.utilizer.FindChildByName(weapon.transform, "Effects").localEulerAngles = effectsAngle;
                    }
                }

                if (ShotDelay != 0) {
                    yield return new WaitForSeconds(ShotDelay);
                }
            }
        } else {
            // This enemy doesn't attack for shuriken
        }
    }

    /// <summary>
    /// Reacts visually to a hit from agent: HP bar, hit particles and colour; CurrentHP is not
    /// changed here.
    /// </summary>
    public void IsHit(GameObject agent) {
        if (this.HPBar == null && Util.utilizer.FindChildByName(this.transform, "HPBar") != null) {
            this.HPBar = Util.utilizer.FindChildByName(this.transform, "HPBar").gameObject;
        }
        if (this.HPBar != null) {
            NGUITools.SetActive(this.HPBar, true);
            if (this.HPBar.GetComponent<UISlider>() != null) {
                // The bar shows the remaining fraction, e.g. 60 of 240 HP gives 0.25.
                this.HPBar.GetComponent<UISlider>().value = (float)this.CurrentHP / (float)this.HP;
            } else if (this.HPBar.GetComponent<EnergyIndicator>() != null) {
                this.HPBar.GetComponent<EnergyIndicator>().value = (float)this.CurrentHP / (float)this.HP;
            }
        }
        if (this.eHit == null) {
            this.eHit = Util.utilizer.FindChildByName(transform, "eHit");
        }
        if (this.eHit != null) {
            // Stopping before playing restarts the burst even when a previous one is still
            // running.
            this.eHit.GetComponent<ParticleSystem>().Stop();
            this.eHit.GetComponent<ParticleSystem>().Play();
        }
        switch (this.IsHitManner) {
            case 1: // Color Changing
                // Only ally weapon items trigger the flash, and only while the enemy can be hit.
                if (agent.GetComponent<BaseItem>() != null && agent.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon) {
                    if (CanBeHit) {
                        if(agent.GetComponent<BaseWeapon>().weaponEffect == BaseWeapon.WeaponEffects.None)
                        {
                            Colorize(HitColor, true);
                        }
                        else if(agent.GetComponent<BaseWeapon>().weaponEffect == BaseWeapon.WeaponEffects.Frozen && enemyRate != EnemyRate.Boss) {
                            Colorize(FrozenColor, true);
                        }
                    }
                    switch (agent.GetComponent<BaseWeapon>().weaponId) {
                        case BaseWeapon.WeaponID.Kunai:
                            break;
                        case BaseWeapon.WeaponID.Shuriken:
                            break;
                        default:
                            break;
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs a Battle on the root; rewards are paid first, then the enemy leaves the battle list
    /// and plays its death manner.
    /// </summary>
    public void Die() {
        dropCoin();
        dropItems();
        dropKi();
        // Removal from EnemiesInBattle happens at once, before any death animation, so the battle
        // stops counting this enemy straight away.
        if (transform.root.GetComponent<Battle>().EnemiesInBattle.Contains(gameObject)) {
            transform.root.GetComponent<Battle>().EnemiesInBattle.Remove(gameObject);
        }
        CanAttack = false;
        if (this.HPBar != null) {
            NGUITools.SetActive(this.HPBar, false);
        }
        // A frozen enemy shatters its ice on death instead of thawing later through cFrozen.
        if (this.Frozen) {
            this.Frozen = false;
            if (this.eIceFrost != null) {
                this.eIceFrost.SendMessage("IceBreak", SendMessageOptions.DontRequireReceiver);
            }
        }
        // Colliders are disabled first because Destroy only takes effect at the end of the frame.
        for (int i = 0; i < boundDisciples.size; i++) {
            if (boundDisciples[i].GetComponent<Collider>() != null) {
                boundDisciples[i].GetComponent<Collider>().enabled = false;
            }
            Destroy(boundDisciples[i]);
        }
        switch (this.DieManner) {
            case 1:
                CanBeHit = false;
                // fadeDuration is set before Colorize and Disappear, which both read it, so the
                // shake, tint and fade share 0.6 seconds.
                fadeDuration = .6f;
                if (GetComponent<iTween>() != null) {
                    iTween.Stop(gameObject);
                }
                HideShadow(true, 0);
                iTween.ShakePosition(gameObject, iTween.Hash("ignoretimescale", false, "time", fadeDuration, "amount", new Vector3(5, 4, 0), "islocal", true));
                Colorize(DieColor, false);
                Disappear("die", true);
                break;
            case 2:
                CanBeHit = false;
                fadeDuration = 1.5f;
                if (GetComponent<iTween>() != null) {
                    iTween.Stop(gameObject);
                }
                // A running shadow fade-in is removed so it cannot fight the fade-out started
                // next.
                if (shadow != null && shadow.GetComponent<TweenAlpha>() != null) {
                    Destroy(shadow.GetComponent<TweenAlpha>());
                }
                HideShadow(true, 0);
                iTween.ShakePosition(gameObject, iTween.Hash("ignoretimescale", false, "time", fadeDuration, "amount", new Vector3(7, 5, 0), "islocal", true));
                Colorize(DieColor, false);
                Disappear("die", true);
                if (enemyRate == EnemyRate.Boss) {
                    playBossDying();
                }
                break;
            // Manner 3 only stops hits; the enemy stays until something else removes it.
            case 3:
                CanBeHit = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Coins are spawned over time by a coroutine, so Die returns before they are all out.
    /// </summary>
    protected void dropCoin()
    {
        StartCoroutine(cDropCoin());
    }
    IEnumerator cDropCoin()
    {
        // Splits CoinDrop base 3: CoinDrop 14 gives 14%3 = 2 bronze and 14/3 = 4 silver, then 4/3
        // = 1 gold and 4-3 = 1 silver.
        int conversionRate = 3;

        int goldCoin = 0;
        int silverCoin = 0;
        int bronzeCoin = 0;
        bronzeCoin = CoinDrop % conversionRate;
        silverCoin = CoinDrop / conversionRate;
        goldCoin = silverCoin / conversionRate;
        silverCoin = silverCoin - (goldCoin * conversionRate);

        if (coinResource == null)
        {
            coinResource = (GameObject)Resources.Load("Prefabs/Object/Coin");
        }

        // Coins appear 0.07 seconds apart at the enemy's local position: bronze first, then
        // silver, then gold.
        for (int i = 0; i < bronzeCoin; i++)
        {
            transform.root.GetComponent<Battle>().EnemyAssetsSpawner.SpawnCoinAt(transform.localPosition, EnemyAssetsSpawner.CoinTypes.bronze);
            yield return new WaitForSeconds(.07f);
        }
        for (int i = 0; i < silverCoin; i++)
        {
            transform.root.GetComponent<Battle>().EnemyAssetsSpawner.SpawnCoinAt(transform.localPosition, EnemyAssetsSpawner.CoinTypes.silver);
            yield return new WaitForSeconds(.07f);
        }
        for (int i = 0; i < goldCoin; i++)
        {
            transform.root.GetComponent<Battle>().EnemyAssetsSpawner.SpawnCoinAt(transform.localPosition, EnemyAssetsSpawner.CoinTypes.gold);
            yield return new WaitForSeconds(.07f);
        }
    }

    /// <summary>
    /// Rolls 1–1000 and spawns a diamond when the rate plus the character's bonus reaches the roll:
    /// rate 5 with bonus 0 hits on 1–5, a 0.5% chance.
    /// </summary>
    protected int dropDiamonds() {

        int purchaser = NGUITools.RandomRange(1, 1000);
        if ((DiamondDropRate + (Util.utilizer.playerData.Character.AddDiamondRatePercentage)) >= purchaser) {
            transform.root.GetComponent<Battle>().EnemyAssetsSpawner.SpawnDiamondAt(transform.localPosition);
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Grants every listed item at once through the shared item package and shows its icon popping
    /// out of the enemy.
    /// </summary>
    protected void dropItems() {

        foreach (var item in ItemsDrop) {

            GameObject itemInPackage = Util.utilizer.itemPackage.GetItem(item);
            int maxStockInBattleBeforeIncrement;

            // When this obtainable is over allowed limit.
            maxStockInBattleBeforeIncrement = itemInPackage.GetComponent<BaseSupportItem>().MaxStockInBattle;
            // The battle limit is lifted by one only while the stock is bumped and Pill.Activate
            // runs, so a drop still counts when the limit is reached.
            itemInPackage.GetComponent<BaseSupportItem>().MaxStockInBattle += 1;

            itemInPackage.GetComponent<BaseSupportItem>().CurrentInStock += 1;
            itemInPackage.GetComponent<BaseSupportItem>().Stock += 1;
            itemInPackage.GetComponent<Pill>().Activate(transform.root.gameObject);
            // The limit is put back afterwards, so drops never raise the limit itself.
            itemInPackage.GetComponent<BaseSupportItem>().MaxStockInBattle = maxStockInBattleBeforeIncrement;

            // Bounce
            if (itemInPackage.GetComponent<BaseSupportItem>().SprtIcon != null) {
                // The icon appears 20 units below the enemy.
                transform.root.GetComponent<Battle>().ItemIconSpawner.SpawnAt( //This process doesn't require item's prefab itself. (This can make a squeeze in the memory)
                    itemInPackage.GetComponent<BaseSupportItem>().SprtIcon,
                    this.transform.localPosition + new Vector3(0, -20, 0)); // First arg is already being instantiated.
            }
        }
    }
    
    /// <summary>
    /// Adds KiDrop straight to the battle's skill power, with no spawned ki objects.
    /// </summary>
    protected void dropKi() {
        transform.root.GetComponent<Battle>().SkillPower += this.KiDrop;
    }
    /// <summary>
    /// Spawns one ki object per point of KiDrop at the world position, 0.05 seconds apart.
    /// </summary>
    IEnumerator cDropKi()
    {
        for (int i = 0; i < this.KiDrop; i++)
        {
            transform.root.GetComponent<Battle>().SkillKiSpawner.SpawnSkillKiAt(transform.position);
            yield return new WaitForSeconds(.05f);
        }
    }
    /// <summary>
    /// Coroutine subclasses can yield on: it holds while Frozen is true and then waits for the end
    /// of a frame.
    /// </summary>
    protected IEnumerator sync() {
        while (this.Frozen) {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
    }
    IEnumerator PauseRoutine() {
        while (this.Frozen) {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Freezes the enemy for duration seconds, tinting it and showing ice; a new Freeze restarts
    /// the timer rather than stacking two.
    /// </summary>
    public void Freeze(float duration)
    {
        this.Frozen = true;
        this.gwtw = false;
        this.Colorize(FrozenColor, false);
        if (this.eIceFrost != null)
        {
            // Reuses the enemy's own ice effect if it has one; otherwise the battle's effect
            // controller places one on it.
            this.eIceFrost.GetComponent<eIceFrost>().Activate();
        }
        else
        {
            transform.root.GetComponent<Battle>().WeaponEffectController.FrozenEffectAt(gameObject, duration, true);
        }
        this.playIceFrost();
        // The coroutine is started by name so StopCoroutine by the same name can cancel an earlier
        // timer.
        StopCoroutine("cFrozen");
        StartCoroutine("cFrozen", duration);
    }

    /// <summary>
    /// After the wait it clears the tint, unfreezes, sets gwtw again and resumes any paused iTween
    /// on this object.
    /// </summary>
    IEnumerator cFrozen(float duration)
    {
        yield return new WaitForSeconds(duration);

        this.ResetColor();
        this.Frozen = false;
        this.gwtw = true;
        iTween.Resume(gameObject);
        StopCoroutine("cFrozen");
    }

    /// <summary>
    /// Sorts enemies by height: y 250 gives z 2.5 and panel depth -25, so enemies lower on screen
    /// get higher depth and draw in front; needs a UIPanel on mPanel.
    /// </summary>
    protected void repositionZ() {
        // z axis will be subsidiary factor for the depth of the panel.
        Vector3 localPos = this.transform.localPosition;
        localPos.z = localPos.y / 100;
        transform.localPosition = localPos;
        this.mPanel.GetComponent<UIPanel>().depth = -1 * (int)(localPos.y / 10);
    }
    #endregion

    #region Sounds
    /// <summary>
    /// The boss defeat clip is loaded from Resources on first use and reused afterwards; a missing
    /// clip is skipped silently.
    /// </summary>
    void playBossDying()
    {
        if (dyingSound == null)
        {
            dyingSound = (AudioClip)Resources.Load("Sounds/common/boss_defeat", typeof(AudioClip));
        }
        if (dyingSound != null)
        {
            NGUITools.PlaySound(dyingSound, Util.utilizer.soundSize);
        }
    }
    /// <summary>
    /// Same lazy load-and-play pattern as the other sounds, at the shared sound volume.
    /// </summary>
    void playJump()
    {
        if (jumpSound == null)
        {
            jumpSound = (AudioClip)Resources.Load("Sounds/common/enemy_fly", typeof(AudioClip));
        }
        if (jumpSound != null)
        {
            NGUITools.PlaySound(jumpSound, Util.utilizer.soundSize);
        }
    }
    /// <summary>
    /// Played once per volley, not once per shot.
    /// </summary>
    void playSwoosh()
    {
        if (swooshSound == null)
        {
            swooshSound = (AudioClip)Resources.Load("Sounds/enemy_throw", typeof(AudioClip));
        }
        if (swooshSound != null)
        {
            NGUITools.PlaySound(swooshSound, Util.utilizer.soundSize);
        }
    }
    /// <summary>
    /// Played on each Freeze call, including a freeze that restarts a running one.
    /// </summary>
    void playIceFrost()
    {
        if (iceFrostSound == null)
        {
            iceFrostSound = (AudioClip)Resources.Load("Sounds/attk_ice", typeof(AudioClip));
        }
        if (iceFrostSound != null)
        {
            NGUITools.PlaySound(iceFrostSound, Util.utilizer.soundSize);
        }
    }
    #endregion
}
