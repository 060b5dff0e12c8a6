using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class manage how the battle in the game will run
/// </summary>
public class Battle : BasicScreen
{
    /// <summary>
    /// Time scale which define how fast will the ninja move after a while. The higher it is, the faster it will act.
    /// </summary>
    private const float TIME_FACTOR = 10;

    /// <summary>
    /// Events data from server
    /// </summary>
    private string              eventData;

    /// <summary>
    /// Bonus data from server
    /// </summary>
    private string              bonusData;
    private BonusStageItem      bonusStageItem;

    // Encoded Variables
    private string              encodeKills;
    private string              encodeSkillPower ;
    private string              encodePlayerHP;
    private string              encodeScore;
    private string              encodeBosses;
    private string              encodeCoin;
    private string              encodeDiamond;
    private string              encodeExpGained;
    private string              encodeCurrentInStock;
    private string              encodeLevel;
    private string              encodeStock;

    /// <summary>
    /// The weapon that is equipped for battle.
    /// </summary>
    public GameObject            WeaponInUse;

    /// <summary>
    /// The current weapon data
    /// </summary>
    private PlayerWeapon         mWeaponInUse;

    /// <summary>
    /// List of weapons that was equipped for battle.
    /// </summary>
    private BetterList<PlayerWeapon>        mPlayerWeaponsInUse = new BetterList<PlayerWeapon>();

    /// <summary>
    /// List of items that was equipped for battle.
    /// </summary>
    private BetterList<PlayerItem>          mPlayerItemsInUse   = new BetterList<PlayerItem>();

    /// <summary>
    /// Amount of weapon stock consumed per use.
    /// </summary>
    private float                           mPlayerConsummingRate = 1;

    /// <summary>
    /// Time at which the current weapon stock boost ends.
    /// </summary>
    private float                           mWeaponStockBoostEnd;

    /// <summary>
    /// List of items that are in a player's item slot.
    /// </summary>
    private BetterList<GameObject>          mItemList;

    /// <summary>
    /// The top menu top.
    /// </summary>
    public GameObject            topMenu;

    /// <summary>
    /// The battle's bottom menu.
    /// </summary>
    public GameObject            bottomMenu;

    /// <summary>
    /// The progress bar shows current HP level of your ninja.
    /// </summary>
    public GameObject            pbHp;

    /// <summary>
    /// The touch area to access item pack
    /// </summary>
    public GameObject            btnCharacter;

    /// <summary>
    /// The touch area to access weapon pack
    /// </summary>
    public GameObject            btnWeapons;

    /// <summary>
    /// The touch area to access pause popup
    /// </summary>
    public GameObject            btnPause;

    /// <summary>
    /// The touch area that player can drag to weapon slot 1
    /// </summary>
    public GameObject            btnWeapon1;

    /// <summary>
    /// The touch area that player can drag to weapon slot 2
    /// </summary>
    public GameObject            btnWeapon2;

    /// <summary>
    /// The touch area that player can drag to weapon slot 3
    /// </summary>
    public GameObject            btnWeapon3;

    /// <summary>
    /// The touch area that player can drag to item slot 1
    /// </summary>
    public GameObject            btnItem1;

    /// <summary>
    /// The touch area that player can drag to item slot 2
    /// </summary>
    public GameObject            btnItem2;

    /// <summary>
    /// The touch area that player can drag to item slot 3
    /// </summary>
    public GameObject            btnItem3;
    
    public GameObject            txtNumItem1;
    public GameObject            txtNumItem2;
    public GameObject            txtNumItem3;
    public GameObject            txtScore;
    public GameObject            txtKills;
    public GameObject            txtCoin;
    public GameObject            txtWeaponAmount;
    public GameObject            txtWeaponLevel;
    public GameObject            itemPack;
    public GameObject            weaponPack;

    /// <summary>
    /// This bar show player's current skill power while battle
    /// </summary>
    public GameObject            sldMana;
    public GameObject            sldWeaponAmount;
    public GameObject            CharacterBar;
    public GameObject            HitArea;

    /// <summary>
    /// Icon that show player selected character
    /// </summary>
    public UISprite     SprtCharacterIcon;

    /// <summary>
    /// This panel acts as a base panel for other objects.
    /// </summary>
    public GameObject            mPanel;

    /// <summary>
    /// The white effect (barely seen) which show player has just activated a boost for weapon.
    /// </summary>
    public GameObject            SkillBarWhite;    
    public GameObject            WeaponStockBarWhite;
    public GameObject            EnemySpawner;
    public GameObject            Controllers;

    /// <summary>
    /// Bonus Stage object depends on the scene
    /// </summary>
    public BonusStage            BonusStage;

    /// <summary>
    /// Game's clock to set duration time.
    /// </summary>
    public DigitalClock          Clock;

    /// <summary>
    /// Popups that appear while battle can be accessed to
    /// </summary>
    private GameObject           pausePopupResource;
    private GameObject           bossPartPopupResource;
    private GameObject           gameOverPopupResource;
    private GameObject           continueConfirmPopupResource;
    private GameObject           newStagePopupResource;

    /// <summary>
    /// Popup actual object
    /// </summary>
    private GameObject           pausePopup;
    private GameObject           bossPartPopup;
    private GameObject           gameOverPopup;
    private GameObject           continueConfirmPopup;
    private GameObject           newStagePopup;

    /// <summary>
    /// This is the root for NGUI. Not really used in the game though.
    /// </summary>
    private UIRoot               mRoot;

    public GameObject            LevelSelector;

    /// <summary>
    /// Boss information widgets.
    /// </summary>
    public GameObject            BossInfo;
    public UILabel               BossName;
    public UILabel               BossLevel;
    public UILabel               BossHp;
    public UILabel               BossDamage;
    public UILabel               BossSpeed;

    /// <summary>
    /// Weapon objects assigned to the weapon slots.
    /// </summary>
    private GameObject           goWeapon1;
    private GameObject           goWeapon2;
    private GameObject           goWeapon3;

    /// <summary>
    /// Item objects assigned to the item slots.
    /// </summary>
    private GameObject           goItem1;
    private GameObject           goItem2;
    private GameObject           goItem3;

    private bool                 itemPackIsOpen;
    private bool                 weaponPackIsOpen;

    /// <summary>
    /// Ratio between the virtual screen size and the real screen size.
    /// </summary>
    private float                widthScale;
    private float                heightScale;

    // Touch tracking for up to 4 fingers
    private bool[]               isValidShot = new bool[4];
    private bool[]               uiTouch     = new bool[4];
    private int[]                touchIDs    = {-1, -1, -1, -1};
    private float[]              timeDown    = new float[4];
    private float[]              xDown       = new float[4];
    private float[]              yDown       = new float[4];
    private float[]              xUp         = new float[4];
    private float[]              yUp         = new float[4];
    private float[]              timePassed  = new float[4];
    private Vector3[]            startPos    = new Vector3[4];
    private Vector3[]            endPos      = new Vector3[4];

    private int                  actualStagesPassed = 0;
    private int                  mapLevel           = 1;
    private int                  stageLevel         = 1;

    /// <summary>
    /// The stage goal.
    /// </summary>
    private int                  stageGoal;

    /// <summary>
    /// The total kills.
    /// </summary>
    private int                  totalKills;
    
    /// <summary>
    /// Next battle stage currently loads
    /// </summary>
    private float                newStageStartTime;
 
    /// <summary>
    /// Time that battle stage requires till boss part begins
    /// </summary>
    private float                timeTillBoss;
    
    // These variables will be updated and shown after each battle
    private int                  playerHP;
    private int                  score;
    private int                  kills;
    private int                  bosses;
    private int                  coin;
    private int                  diamond;
    private int                  expGained;

    /// <summary>
    /// The current accumulated skill power.
    /// </summary>
    private int                  skillPowerCount;

    /// <summary>
    /// The skill power total, it is number of skill power player can stock and use.
    /// </summary>
    private int                  skillPowerTotal = 150;
    private int                  skillPowerLevel = 0; //There are 3 levels -> 50, 100, 150 (total)
    public GameObject            btnSkill1;
    public GameObject            effectSkill1;
    public GameObject            btnSkill2;
    public GameObject            effectSkill2;
    public GameObject            btnSkill3;
    public GameObject            effectSkill3;

    /// <summary>
    /// If player has this skill which the power is reached, this will be allow to be used.
    /// </summary>
    private bool[]               skillAvailabilities = new bool[3]; //same as skillCostLevels
    
    /// <summary>
    /// Skill power needed to reach each skill level.
    /// </summary>
    private int[]                skillCostLevels     = {50, 100, 150};
    private GameObject[]         skillButtons        = new GameObject[3];
    public GameObject            SkillIcon;
    public ParticleSystem        eSkillIconActive;
    public UISprite              SprtSkillIcon;
    private string               skillIconPrefix;

    /// <summary>
    /// The battle ready, it will set to true after a while.
    /// </summary>
    private bool                 battleReady = false;

    /// <summary>
    /// Will be set to when battle has just started
    /// </summary>
    [HideInInspector]
    public bool                  BattleStarted = false;

    /// <summary>
    /// Only used once, when we want to switch screen.
    /// </summary>
    private bool                 finalTouch = false;
    
    /// <summary>
    /// determine whether battle has paused
    /// </summary>
    private bool                 mPaused = false;

    /// <summary>
    /// determine whether battle has over
    /// </summary>
    private bool                 mOver = false;

    /// <summary>
    /// If this is the case, player can use a weapon.
    /// </summary>
    private bool                 mCanShoot = false;
    
    /// <summary>
    /// Whether the current stage is in its boss part.
    /// </summary>
    private bool                 mIsBossPart = false;

    /// <summary>
    /// This boolean define whether player is temporary invincible.
    /// </summary>
    private bool                 mCanBeHit = true;

    /// <summary>
    /// The base background speed.
    /// </summary>
    private float                baseBackgroundSpeed = 4;

    /// <summary>
    /// The current background speed.
    /// </summary>
    private float                backgroundSpeed;

    /// <summary>
    /// The enemy spawn factor, it reduce the delay between each enemy.
    /// </summary>
    private float enemySpawnFactor = 1.5f;

    /// <summary>
    /// The enemy spawn milestones.
    /// </summary>
    private BetterList<float>    enemySpawnMilestones;

    /// <summary>
    /// The enemy is readys.
    /// </summary>
    private BetterList<bool>     enemyIsReadys;

    /// <summary>
    /// List of enemies in the current stage
    /// </summary>
    private BetterList<GameObject> enemyList            = new BetterList<GameObject>();
    
    /// <summary>
    /// The latest enemy has just appeared.
    /// </summary>
    private GameObject              latestEnemy;
    
    /// <summary>
    /// The stage boss which is in the current stage.
    /// </summary>
    private GameObject              stageBoss;

    /// <summary>
    /// Bosses count, when it reach 0 then you can start new battle stage
    /// </summary>
    private int                     numStageBosses;

    /// <summary>
    /// The sounds that play when ninja is hit by something.
    /// </summary>
    private AudioClip               dyingSound;

    /// <summary>
    /// List of swishe sounds when a weapon is used.
    /// </summary>
    private BetterList<AudioClip>   swisheSounds = new BetterList<AudioClip>();
    
    /// <summary>
    /// List of enemies who has not died or gone through the background yet.
    /// </summary>
    public BetterList<GameObject>   EnemiesInBattle = new BetterList<GameObject>();
    private AudioSource             mStageBossMusic { get; set;}
    private AudioClip               mBossBgm { get; set;}
    private AudioClip               mBonusStageBgm { get; set;}

    /// <summary>
    /// Resource prefab for skill count item.
    /// </summary>
    public GameObject               SkillResource1;

    /// <summary>
    /// Resource prefab for skill count item.
    /// </summary>
    public GameObject               SkillResource2;

    /// <summary>
    /// Resource prefab for skill count item.
    /// </summary>
    public GameObject               SkillResource3;
    
    /// <summary>
    /// The revival stone item whihc is used for continuing if players failed battle.
    /// </summary>
    private GameObject              revivalStone;
    
    /// <summary>
    /// When player has just recovered a part of heart.
    /// </summary>
    public GameObject               eHPRecovery;

    // These are all object managers
    public EnemyAssetsSpawner         EnemyAssetsSpawner;
    public ItemIconSpawner            ItemIconSpawner;
    public WeaponSpawner              WeaponSpawner;
    public SkillKiSpawner             SkillKiSpawner;
    public eMetalCrashController      EMCController;
    public eWeaponSpecialEffectController  WeaponEffectController;
    public HomingMissile              HomingMissile;

    void Start()
    {
        CanClick = false;
        GoogleAnalytics.instance.TrackSession(true);
        GoogleAnalytics.instance.TrackAppview("Battle Screen");
        initBattle();

        Util.utilizer.ShowLoading();
        //Initiate this variables for later "percent calculations"
        widthScale =  800.0f / Screen.width;
        heightScale = 1200.0f / Screen.height;

        UICamera.genericEventHandler = gameObject;
        setupWidgets();
        setupPlayer();
        setEventListeners();

        //Hide weapon and item slots
        btnWeapon1.SetActive(false);
        btnWeapon2.SetActive(false);
        btnWeapon3.SetActive(false);
        btnItem1.SetActive(false);
        btnItem2.SetActive(false);
        btnItem3.SetActive(false);
        
        StartCoroutine("loadResources");

        GameSettings gameSetting = Util.utilizer.GetComponent<GameSettings>();
        gameSetting.SetTimeSavePlayerProperties();
    }

    /// <summary>
    /// Resets the battle counters.
    /// </summary>
    void initBattle()
    {
        score = 0;
        kills = 0;
        bosses = 0;
        coin = 0;
        diamond = 0;
        expGained = 0;
        skillPowerTotal = 150;
        skillPowerCount = 0;
        skillPowerLevel = 0;
    }

    /// <summary>
    /// If user is pressing home button or entering sleep mode in the middle of battle, pauses battle and save battle info.
    /// There are some data that will be encoded for safety reasons.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    private void OnApplicationPause(bool value)
    {
        if (value) // paused
        {
            // Counters are encoded when the app goes to the background and decoded when it
            // returns; both lists must stay in the same order and cover the same fields.
            Util.endcodeBase64(ref kills, ref encodeKills);
            Util.endcodeBase64(ref skillPowerCount, ref encodeSkillPower);
            Util.endcodeBase64(ref coin, ref encodeCoin);
            Util.endcodeBase64(ref playerHP, ref encodePlayerHP);
            Util.endcodeBase64(ref score, ref encodeScore);
            Util.endcodeBase64(ref bosses, ref encodeBosses);
            Util.endcodeBase64(ref diamond, ref encodeDiamond);
            Util.endcodeBase64(ref expGained, ref encodeExpGained);
        }
        else //resume
        {
            Util.decodeBase64(ref kills, ref encodeKills);
            Util.decodeBase64(ref skillPowerCount, ref encodeSkillPower);
            Util.decodeBase64(ref coin, ref encodeCoin);
            Util.decodeBase64(ref playerHP, ref encodePlayerHP);
            Util.decodeBase64(ref score, ref encodeScore);
            Util.decodeBase64(ref bosses, ref encodeBosses);
            Util.decodeBase64(ref diamond, ref encodeDiamond);
            Util.decodeBase64(ref expGained, ref encodeExpGained);
        }

        if (WeaponInUse != null)
        {
            if (WeaponInUse.GetComponent<BaseWeapon>() != null)
            {
                WeaponInUse.GetComponent<BaseWeapon>().Enscript(value);
            }
        }
    }

    /// <summary>
    /// All weapon that will be in use for battle.
    /// </summary>
    /// <value>The player weapons in use.</value>
    public BetterList<PlayerWeapon> PlayerWeaponsInUse
    {
        get { return mPlayerWeaponsInUse; }
        set { mPlayerWeaponsInUse = value; }
    }

    /// <summary>
    /// All items that will be in use for battle.
    /// </summary>
    /// <value>The player items in use.</value>
    public BetterList<PlayerItem> PlayerItemsInUse
    {
        get { return mPlayerItemsInUse; }
        set { mPlayerItemsInUse = value; }
    }

    /// <summary>
    /// The rate of how much weapon will be used.
    /// </summary>
    /// <value>The player consumming rate.</value>
    public float PlayerConsummingRate
    {
        get { return mPlayerConsummingRate; }
        set { mPlayerConsummingRate = value; }
    }

    /// <summary>
    /// The current map level.
    /// </summary>
    /// <value>The map level.</value>
    public int MapLevel
    {
        get { return mapLevel; }
        set { mapLevel = value; }
    }

    /// <summary>
    /// The current stage level.
    /// </summary>
    /// <value>The stage level.</value>
    public int StageLevel
    {
        get { return stageLevel; }
        set { stageLevel = value; }
    }

    /// <summary>
    /// This is the ninja HP (max HP defined in playerData class in Util object).
    /// </summary>
    /// <value>The player H.</value>
    public int PlayerHP
    {
        get { return playerHP; }
        set { 
            if (value > playerHP) //Mean we got a heart recovery
            {
                if (eHPRecovery != null && eHPRecovery.GetComponent<ParticleSystem>() != null) {
                    eHPRecovery.GetComponent<ParticleSystem>().Play();
                }
            }

            // HP is capped at the player's maximum, and the recovery effect plays for any rise
            // even if the cap cuts it.
            if (value > Util.utilizer.playerData.HP) {
                playerHP = Util.utilizer.playerData.HP;
            }
            else{
                playerHP = value;
            }
            pbHp.GetComponent<EnergyIndicator>().value = (float)playerHP / (float)Util.utilizer.playerData.HP; 
        }
    }

    /// <summary>
    /// The player's score.
    /// </summary>
    /// <value>The score.</value>
    public int Score
    {
        get { return score; }
        set { score = value; }
    }

    /// <summary>
    /// This variable will be used to count how much skill level is obtained.
    /// </summary>
    /// <value>The skill power.</value>
    public int SkillPower
    {
        get { return skillPowerCount; }
        set { skillPowerCount = value;

            // Power is capped at skillPowerTotal (150), so extra gains beyond the top level are
            // dropped.
            if (skillPowerCount > skillPowerTotal) 
            { 
                skillPowerCount = skillPowerTotal;            
            }

            // The loop runs in ascending cost order, so skillPowerLevel ends on the highest cost
            // reached. Example: 120 power sets levels 0 and 1 available and leaves skillPowerLevel
            // at 1.
            for (int i = 0; i < skillCostLevels.Length; i++)
            {
                if (skillPowerCount >= skillCostLevels[i]) {
                    skillPowerLevel = i;
                    // A level already marked available does not replay its effects, so the gain
                    // particles and tutorial fire once per level until checkSkillPower clears it.
                    if (!skillAvailabilities[skillPowerLevel])
                    {
                        skillAvailabilities[skillPowerLevel] = true;
                        if (skillButtons[skillPowerLevel] != null) {
                            // The skill tutorial is shown only the first time any skill becomes
                            // usable, and the flag is saved before the popup so it never repeats.
                            if (!Util.utilizer.playerData.TutSkillDone) {
                                Util.utilizer.playerData.TutSkillDone = true;

                                Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
                                Util.utilizer.ShowInfo(null, LanguageManager.Instance.GetTextValue("tutorial.title.skill_active"), LanguageManager.Instance.GetTextValue("tutorial.content.skill_active"), skillButtons[skillPowerLevel].transform.parent.gameObject, skillButtons[skillPowerLevel]);
                            }
                            NGUITools.SetActiveSelf(skillButtons[skillPowerLevel], true);
                            Util.utilizer.FindChildByName(skillButtons[skillPowerLevel].transform, "eSkillGained").GetComponent<ParticleSystem>().Play();
                        }
                        eSkillIconActive.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Defines he number of ninja bosses will be added due to the battle stage formation.
    /// </summary>
    /// <value>The num stage bosses.</value>
    public int NumStageBosses {
        get{ return numStageBosses; }
        set{ numStageBosses = value; }
    }

    /// <summary>
    /// Enemies killed in the current battle.
    /// </summary>
    /// <value>The kills.</value>
    public int Kills
    {
        get { return kills; }
        set { kills = value; }
    }

    /// <summary>
    /// Bosses which are killed by player will be counted once killed.
    /// </summary>
    /// <value>The bosses.</value>
    public int Bosses
    {
        get { return bosses; }
        set { bosses = value; }
    }

    /// <summary>
    /// The coin which is collected while battle. Kills increased coin. Item drops also include coin
    /// </summary>
    /// <value>The coin.</value>
    public int Coin
    {
        get { return coin; }
        set { coin = value; }
    }

    /// <summary>
    /// The diamond which is collected while battle. Kills increased diamond.
    /// </summary>
    /// <value>The diamond.</value>
    public int Diamond
    {
        get { return diamond; }
        set { diamond = value; }
    }
    
    /// <summary>
    /// Player's exp has been gained. In another word, this is the ninja experience gained in each battle session.
    /// </summary>
    /// <value>The exp gained.</value>
    public int ExpGained
    {
        get { return expGained; }
        set { expGained = value; }
    }

    /// <summary>
    /// The stage goal.
    /// </summary>
    /// <value>The stage goal.</value>
    public int StageGoal
    {
        get { return stageGoal; }
        set { stageGoal = value; }
    }

    /// <summary>
    /// The stage duration.
    /// </summary>
    /// <value>The stage duration.</value>
    public float StageDuration
    {
        get { return Util.utilizer.battleData.StageDuration; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Battle"/> is paused.
    /// </summary>
    /// <value><c>true</c> if paused; otherwise, <c>false</c>.</value>
    public bool Paused
    {
        get { return mPaused; }
        set { mPaused = value; }
    }
    
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Battle"/> is over.
    /// </summary>
    /// <value><c>true</c> if over; otherwise, <c>false</c>.</value>
    public bool Over
    {
        get { return mOver; }
        set { mOver = value; }
    }
    
    // Used to check if player can use a weapon
    public bool CanShoot
    {
        get { return mCanShoot; }
        set { mCanShoot = value; }
    }
    
    // Used to check if current battle stage is boss's
    public bool IsBossPart
    {
        get { return mIsBossPart; }
        set { mIsBossPart = value; }
    }

    /// <summary>
    /// Determine whether the ninja can currently be damaged by enemies.
    /// </summary>
    /// <value><c>true</c> if this instance can be hit; otherwise, <c>false</c>.</value>
    public bool CanBeHit
    {
        get { return mCanBeHit; }
        set { mCanBeHit = value; }
    }

    /// <summary>
    /// Setting up battle widgets before battle started.
    /// </summary>
    void setupWidgets()
    {
        Util.utilizer.DimCover.GetComponent<UITexture>().color = NGUIMath.HexToColor(0x13303A44);

        SprtCharacterIcon.spriteName = Util.utilizer.playerData.Character.SprtIconInBattle.spriteName;
        SprtCharacterIcon.MakePixelPerfect();

        skillButtons[0] = btnSkill1;
        skillButtons[1] = btnSkill2;
        skillButtons[2] = btnSkill3;

        // The sprite name minus its last character is kept as a prefix, and its frame 0 is shown
        // first.
        skillIconPrefix = SprtSkillIcon.spriteName.Substring(0, SprtSkillIcon.spriteName.Length - 1);
        SprtSkillIcon.spriteName = skillIconPrefix+"0";
        SprtSkillIcon.MakePixelPerfect();

        eHPRecovery = Util.utilizer.FindChildByName(transform, "eHPRecovery").gameObject;
    }

    /// <summary>
    /// Setup player battle information.
    /// </summary>
    void setupPlayer()
    {
        PlayerHP = Util.utilizer.playerData.HP;
        PlayerWeaponsInUse = Util.utilizer.playerData.WeaponsInUse;
        for (int i = 0; i < Util.utilizer.playerData.ItemsInUse.size; i++){
            PlayerItem tmpItem = ScriptableObject.CreateInstance<PlayerItem>();
            tmpItem.ID = Util.utilizer.playerData.ItemsInUse[i].ID;
            tmpItem.CurrentInStock = Util.utilizer.playerData.ItemsInUse[i].CurrentInStock;
            PlayerItemsInUse.Add(tmpItem);
        }
    }

    public void setupBonusStage(BonusStageItem bonusStageItem) {
        this.bonusStageItem = bonusStageItem;
    }
    
    // Subscribe to events like when "pause" button clicked, when player activate hero skills
    void setEventListeners()
    {
        UIEventListener.Get(btnPause.gameObject).onClick += OnPauseClick;
        UIEventListener.Get(btnSkill1.gameObject).onClick += OnActivateSkill1;
        UIEventListener.Get(btnSkill2.gameObject).onClick += OnActivateSkill1;
        UIEventListener.Get(btnSkill3.gameObject).onClick += OnActivateSkill1;
    }

    /// <summary>
    /// Gets the wars info currently in server.
    /// </summary>
    /// <returns>The events.</returns>
    private IEnumerator getEvents() {
        WWWForm form = new WWWForm();
        form.AddField("method_id", "13");
        
        WWW www = Util.Execute(form);
        yield return www;
        
        if (Util.checkRequest(www)) {
            eventData = www.text;
            
        }
    }

    /// <summary>
    /// Gets the hourly bonus data from server.
    /// </summary>
    /// <returns>The bonus data.</returns>
    System.Collections.IEnumerator cGetBonusData()
    {
        WWWForm form = new WWWForm();
        form.AddField("method_id", "4");
        
        WWW www = Util.Execute(form);
        yield return www;
        
        if ( Util.checkRequest(www)) {
            IDictionary data = (IDictionary)MiniJSON.Json.Deserialize (www.text);
            IList dat = (IList) data["dat"];
            
            if (dat != null && dat.Count > 0) {
                bonusData = string.Empty;
                bonusData += www.text;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Load all battle resources (first time) including item, enemies, weapon which are put and placed in the battle.
    /// </summary>
    IEnumerator loadResources(){
        // The delays give the loading screen and the server requests time before the level
        // selector reads bonusData.
        yield return new WaitForSeconds(0.2f); //Delay time

        StartCoroutine("getEvents");
        StartCoroutine("cGetBonusData");
        yield return new WaitForSeconds(1f); //Delay time

        // Stage data is loaded only the first time the enemy package is created.
        if (Util.utilizer.enemyPackage == null) {
            GameObject enemyPackage = (GameObject)Resources.Load("Prefabs/Package/EnemyPackage");
            Util.utilizer.enemyPackage = enemyPackage.GetComponent<EnemyPackage>();
            yield return new WaitForSeconds(0.8f);
            Util.utilizer.battleData.LoadStagesData();
        }

        //Prespawn at the beginning
        EnemyAssetsSpawner.PrespawnCoin(100);
        EnemyAssetsSpawner.PrespawnDiamond(10);

        if (PlayerWeaponsInUse.size > 0)
        {
            mWeaponInUse = PlayerWeaponsInUse[0];
            WeaponInUse = Util.utilizer.weaponPackage.GetWeapon(mWeaponInUse.ID, BaseItem.ItemTypes.AllyWeapon);
            goWeapon1 = Util.utilizer.weaponPackage.GetWeapon(PlayerWeaponsInUse[0].ID, BaseItem.ItemTypes.AllyWeapon);

            Util.utilizer.FindChildByName(btnWeapons.transform, "SprtWeaponAvatar").GetComponent<UISprite>().spriteName = goWeapon1.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnWeapons.transform, "SprtWeaponAvatar").GetComponent<UISprite>().MakePixelPerfect();

            btnWeapon1.GetComponent<WeaponSlotListener>().AssignedWeapon = PlayerWeaponsInUse[0]; //Assign the weapon
            Util.utilizer.FindChildByName(btnWeapon1.transform, "Background").GetComponent<UISprite>().spriteName = goWeapon1.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnWeapon1.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();

            //Setup the first weapon; Init properties of weapon
            if (goWeapon1.GetComponent<BaseWeapon>() != null) {
                goWeapon1.GetComponent<BaseWeapon>().InitializeItem();
            }
        }
        //Check for additional weapon in slot 2
        if (PlayerWeaponsInUse.size > 1)
        {
            goWeapon2 = Util.utilizer.weaponPackage.GetWeapon(PlayerWeaponsInUse[1].ID, BaseItem.ItemTypes.AllyWeapon);
            btnWeapon2.GetComponent<WeaponSlotListener>().AssignedWeapon = PlayerWeaponsInUse[1]; //Assign the weapon
            Util.utilizer.FindChildByName(btnWeapon2.transform, "Background").GetComponent<UISprite>().spriteName = goWeapon2.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnWeapon2.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();

            //Init properties of weapon
            if (goWeapon2.GetComponent<BaseWeapon>() != null) {
                goWeapon2.GetComponent<BaseWeapon>().InitializeItem();
            }
        }
        //Check for additional weapon in slot 3
        if (PlayerWeaponsInUse.size > 2)
        {
            goWeapon3 = Util.utilizer.weaponPackage.GetWeapon(PlayerWeaponsInUse[2].ID, BaseItem.ItemTypes.AllyWeapon);
            btnWeapon3.GetComponent<WeaponSlotListener>().AssignedWeapon = PlayerWeaponsInUse[2]; //Assign the weapon
            Util.utilizer.FindChildByName(btnWeapon3.transform, "Background").GetComponent<UISprite>().spriteName = goWeapon3.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnWeapon3.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();

            //Init properties of weapon
            if (goWeapon3.GetComponent<BaseWeapon>() != null) {
                goWeapon3.GetComponent<BaseWeapon>().InitializeItem();
            }
        }

        if (Util.utilizer.playerData.NumWeaponSlots < 3) {
            UISprite wep3Avatar = Util.utilizer.FindChildByName(btnWeapon3.transform, "Background").GetComponent<UISprite>();
            wep3Avatar.spriteName = "lockpad";
            wep3Avatar.MakePixelPerfect();
        }

        if (PlayerItemsInUse.size > 0)
        {
            goItem1 = Util.utilizer.itemPackage.GetItem(PlayerItemsInUse[0].ID);
            goItem1.GetComponent<BaseItem>().InitializeItem();

            btnItem1.GetComponent<ItemSlotListener>().AssignedItem = goItem1;
            Util.utilizer.FindChildByName(btnItem1.transform, "Background").GetComponent<UISprite>().spriteName = goItem1.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnItem1.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();

            //Check for a revival stone obj
            if (PlayerItemsInUse[0].ID == BaseSupportItem.ItemIDs.RevivalStone) {
                revivalStone = goItem1;
            }
        }
        if (PlayerItemsInUse.size > 1) 
        {
            goItem2 = Util.utilizer.itemPackage.GetItem(PlayerItemsInUse[1].ID);
            goItem2.GetComponent<BaseItem>().InitializeItem();
            btnItem2.GetComponent<ItemSlotListener>().AssignedItem = goItem2;
            Util.utilizer.FindChildByName(btnItem2.transform, "Background").GetComponent<UISprite>().spriteName = goItem2.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnItem2.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();

            //Check for a revival stone obj
            if (PlayerItemsInUse[1].ID == BaseSupportItem.ItemIDs.RevivalStone) {
                revivalStone = goItem2;
            }
        }
        if (PlayerItemsInUse.size > 2) 
        {
            goItem3 = Util.utilizer.itemPackage.GetItem(PlayerItemsInUse[2].ID);
            goItem3.GetComponent<BaseItem>().InitializeItem();
            btnItem3.GetComponent<ItemSlotListener>().AssignedItem = goItem3;
            Util.utilizer.FindChildByName(btnItem3.transform, "Background").GetComponent<UISprite>().spriteName = goItem3.GetComponent<BaseItem>().Avatar.spriteName;
            Util.utilizer.FindChildByName(btnItem3.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();

            //Check for a revival stone obj
            if (PlayerItemsInUse[2].ID == BaseSupportItem.ItemIDs.RevivalStone)
            {
                revivalStone = goItem3;
            }
        }

        for (int i = 0; i < 3; i++) {
            swisheSounds.Add((AudioClip)Resources.Load ("Sounds/swishe" + (i+1), typeof(AudioClip)));
        }
    
        yield return new WaitForSeconds(0.5f);

        pausePopupResource           = Util.utilizer.pPause;
        gameOverPopupResource        = Util.utilizer.pGameOver;
        continueConfirmPopupResource = Util.utilizer.pContinueConfirm;
        newStagePopupResource        = Util.utilizer.pNewBattleStage;
        
        Util.utilizer.HideLoading();
        yield return new WaitForSeconds(0.2f);
        
        LevelSelector = NGUITools.AddChild(mPanel, Util.utilizer.pLevelSelector);
        LevelSelector.GetComponent<UIPopUp>().ParentScreen = gameObject;
        // bonusData stays null here if the bonus request has not finished or failed.
        LevelSelector.GetComponent<LevelSelector>().Setup(bonusData); //Send to parentScreen (Battle) since it contains bonusData

        CanClick = true;
        battleReady = true;
    }

    /// <summary>
    /// Shows at the beginning of battle when menu appear at the top and bottom of the screen, also setup some battle configs at the first time battle started
    /// </summary>
    /// <param name="levelToStart">Level to start.</param>
    public void ShowMenus(int levelToStart = 1) {
        StartCoroutine (cShowMenus (levelToStart));
    }

    /// <summary>
    /// Start showing top and bottom menu
    /// </summary>
    /// <param name="levelToStart">Level to start.</param>
    IEnumerator cShowMenus(int levelToStart = 1) {
        yield return new WaitForSeconds(0.5f);

        if (topMenu.GetComponent<UIAnchor> () != null) {
            StartCoroutine (InterpolateMovingTopMenu (0.15f, 0.0f, 0.2f));
        }
        if (bottomMenu.GetComponent<UIAnchor> () != null) {
            StartCoroutine (InterpolateMovingBottomMenu (-0.15f, 0.0f, 0.2f));
        }
        yield return new WaitForSeconds(0.5f);

        //Check tutorial for battle
        checkTutorial();
        while (Paused) {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
         
        BattleStarted = true;
        LoadStage(levelToStart); //Start stage and allow player hit
    }

    /// <summary>
    /// Check if this is the first time player visited battle screen. If true then tutorial will be shown.
    /// </summary>
    void checkTutorial() {
        if (!Util.utilizer.playerData.TutBattleDone) {
            CanShoot = false;
            Paused = true;
            GameObject pTutBattle = NGUITools.AddChild(mPanel, (GameObject)Resources.Load("Prefabs/Popup/pTutBattle"));
            pTutBattle.GetComponent<UIPopUp>().OnCloseCallBack = "Resume";
            pTutBattle.GetComponent<UIPopUp>().OnCloseCaller = gameObject;
            pTutBattle.GetComponent<pTutorial>().Setup();
        }
    }

    /// <summary>
    /// Resets the level data.
    /// </summary>
    void resetLevelData()
    {
        if (enemySpawnMilestones == null) {
            enemySpawnMilestones = new BetterList<float>();
        }

        if (enemyIsReadys == null) {
            enemyIsReadys = new BetterList<bool>();
        }

        enemyList.Clear();
        enemySpawnMilestones.Clear();
        enemyIsReadys.Clear();
    }

    /// <summary>
    /// Begin coroutine to start new battle stage.
    /// </summary>
    public void NextLevel()
    {
        StartCoroutine(cNextLevel());
    }

    /// <summary>
    /// Starting new battle stage but with initial delay time.
    /// </summary>
    IEnumerator cNextLevel()
    {
        yield return new WaitForSeconds(1.5f);
        // Stage changes wait while the battle is over, so a pending revive decision holds them.
        while (Over) { yield return null;}

        actualStagesPassed++;
        StageLevel++;
        LoadStage(StageLevel);      
        
        yield return new WaitForSeconds(2f);
        
        while (Over) { yield return null;}
        IsBossPart = false;
    }

    /// <summary>
    /// Loads the next battle stage.
    /// </summary>
    /// <param name="stage">Stage level to be loaded afterards</param>
    public void LoadStage(int stage)
    {
        StageLevel = stage;
        // Integer division: stages 1-4 give map level 0, stages 5-9 give 1, and so on.
        MapLevel = (StageLevel/5);
        StartCoroutine(loadLevelData(stage));
    }

    /// <summary>
    /// Load next battle stage and style of it.
    /// </summary>
    /// <returns>The level data.</returns>
    /// <param name="level">Battle stage level defined in database</param>
    IEnumerator loadLevelData(int level)
    {
        if (newStagePopup == null) {
            newStagePopup = NGUITools.AddChild(mPanel, newStagePopupResource);
        }

        // Levels of zero or below mean the bonus stage: no enemy list, no boss timer, and a
        // stopped background.
        if (level > 0) //Normal battle stage, not the bonus stage
        {
            yield return new WaitForSeconds(0.5f);
            // Every third stage passed (including the first, with 0 passed) the spawner is
            // replaced, which drops all enemies still parented to it.
            if (actualStagesPassed % 3 == 0) 
            {
                Destroy(EnemySpawner);
                EnemySpawner = null;
                EnemySpawner = NGUITools.AddChild(Controllers);
                EnemySpawner.name = "EnemySpawner";
            }
        }

        yield return new WaitForSeconds(1.1f);
        if (level > 0) //Normal battle stage, not the bonus stage
        {
            backgroundSpeed = baseBackgroundSpeed;
            // The background speeds up by 0.2 per map level and is capped at 5, so from map level
            // 5 on it stays at the cap.
            backgroundSpeed += MapLevel / 5f;
            if (backgroundSpeed > 5) {
                backgroundSpeed = 5;
            }
        }else{
            backgroundSpeed = 0;
        }

        Util.utilizer.StopBGM();
        if (GetComponent<AudioSource>() != null) {
            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().Play();
            Util.utilizer.FadeAudio(GetComponent<AudioSource>(), 0.5f, "in");
        }
        Util.utilizer.moveBackground(backgroundSpeed);
        yield return new WaitForSeconds(0.2f);

        if (level > 0) //Normal battle stage, not the bonus stage
        {
            resetLevelData();

            enemyList = Util.utilizer.battleData.GetUpdatedStageEnemies(level);      //Fetch stage enemies
            stageBoss = Util.utilizer.enemyPackage.GetStageBoss(level);              //Fetch new boss data
            if (stageBoss.GetComponent<BaseEnemy>() != null)
            {
                if (stageBoss.GetComponent<BaseNinjaSquad>() != null)
                {
                    // A ninja squad counts each member as a boss, so Dethrone must run once per
                    // member before the next stage loads.
                    NumStageBosses = stageBoss.GetComponent<BaseNinjaSquad>().NumMembers;
                }else{
                    NumStageBosses = 1;
                }
            }

            if (mBossBgm == null) {
                mBossBgm = (AudioClip)Resources.Load ("Sounds/music_boss", typeof(AudioClip)); //Load sounds/musis_boss
            }

            if (mBonusStageBgm == null) {
                mBonusStageBgm = (AudioClip)Resources.Load ("Sounds/music_bonus", typeof(AudioClip)); //Load sounds/musis_bonus
            }
        }
        
        CanShoot = true;
        
        if (level > 0) //Normal battle stage, not the bonus stage
        {
            if (newStagePopup.GetComponent<NewBattleStage> () != null) {
                NGUITools.SetActive (newStagePopup, true);
                newStagePopup.GetComponent<NewBattleStage> ().SetStageLevelText (level);
                newStagePopup.GetComponent<NewBattleStage> ().MoveIn ();
            }
            
            for(int i = 0; i < enemyList.size; i++)
            {
                enemySpawnMilestones.Add(0f);
                enemyIsReadys.Add(false);
            }
            IsBossPart = false;
            newStageStartTime = Time.time;
            // The boss part is scheduled after StageDuration; GameOver cancels it and cRevive
            // reschedules it with the time that was left.
            Invoke("BossPart", StageDuration);
            
        }else{
            //Wait till animation is finished
            yield return new WaitForSeconds(0.2f);
            NGUITools.SetActiveSelf(BonusStage.gameObject, true);
            BonusStage.SetupStage(bonusStageItem);
        }
    }

    /// <summary>
    /// Frequent methods but only works when BattleReady = true;
    /// </summary>
    void Update()
    {
        if (battleReady)
        {
            // AUTO UPDATE SCORE
            if (txtScore.GetComponent<UILabel>() != null)
            {
                txtScore.GetComponent<UILabel>().text = Score.ToString();
            }

            // AUTO UPDATE KILLS
            if (txtKills.GetComponent<UILabel>() != null)
            {
                txtKills.GetComponent<UILabel>().text = Kills.ToString();
            }
        
            // AUTO UPDATE COIN
            if (txtCoin.GetComponent<UILabel>() != null)
            {
                txtCoin.GetComponent<UILabel>().text = Coin.ToString();
            }

            // AUTO UPDATE WEAPON AMOUNT
            if (txtWeaponAmount.GetComponent<UILabel>() != null)
            {
                if (WeaponInUse != null && WeaponInUse.GetComponent<BaseWeapon>() != null)
                {
                    txtWeaponAmount.GetComponent<UILabel>().text = WeaponInUse.GetComponent<BaseWeapon>().CurrentInStock.ToString();
                }
            }

            // AUTO UPDATE WEAPON LEVEL
            if (txtWeaponLevel.GetComponent<UILabel>() != null)
            {
                if (WeaponInUse != null && WeaponInUse.GetComponent<BaseWeapon>() != null)
                {
                    txtWeaponLevel.GetComponent<UILabel>().text = WeaponInUse.GetComponent<BaseWeapon>().Level.ToString();
                }
            }

            // AUTO UPDATE ENERGY BAR FOR WEAPON
            if (sldWeaponAmount.GetComponent<EnergyIndicator>() != null)
            {
                if (WeaponInUse != null && WeaponInUse.GetComponent<BaseWeapon>() != null)
                {
                    sldWeaponAmount.GetComponent<EnergyIndicator>().value = (float)WeaponInUse.GetComponent<BaseWeapon>().CurrentInStock / (float)WeaponInUse.GetComponent<BaseWeapon>().Stock;
                }
            }

            // AUTO UPDATE ITEM STOCK
            if (PlayerItemsInUse.size > 0)
            {
                txtNumItem1.GetComponent<UILabel>().text = goItem1.GetComponent<BaseItem>().CurrentInStock.ToString();
                // An item slot whose stock reaches 0 is cleared so showItemPack stops showing its
                // button.
                if (goItem1.GetComponent<BaseItem>().CurrentInStock <= 0) {
                    PlayerItemsInUse[0] = null;
                    btnItem1.GetComponent<ItemSlotListener>().AssignedItem = null;
                }
            }
            //Item stock of second slot
            if (PlayerItemsInUse.size > 1)
            {
                txtNumItem2.GetComponent<UILabel>().text = goItem2.GetComponent<BaseItem>().CurrentInStock.ToString();
                if (goItem2.GetComponent<BaseItem>().CurrentInStock <= 0) {
                    PlayerItemsInUse[1] = null;
                    btnItem2.GetComponent<ItemSlotListener>().AssignedItem = null;
                }
            }
            //Item stock of third slot
            if (PlayerItemsInUse.size > 2)
            {
                txtNumItem3.GetComponent<UILabel>().text = goItem3.GetComponent<BaseItem>().CurrentInStock.ToString();
                if (goItem3.GetComponent<BaseItem>().CurrentInStock <= 0) {
                    PlayerItemsInUse[2] = null;
                    btnItem3.GetComponent<ItemSlotListener>().AssignedItem = null;
                }
            }

            // AUTO UPDATE MANA BAR
            if (sldMana.GetComponent<EnergyIndicator>() != null)
            {
                // The bar shows progress from the current level's cost toward the next one; at the
                // top level, or when power sits exactly on a cost, it shows power against the
                // current cost instead. Example: power 75 at level 0 gives (75-50)/(100-50) = 0.5.
                if (skillPowerCount - skillCostLevels[skillPowerLevel] > 0 && skillPowerLevel < 2 ) { //IF not higher than 3rd level
                    sldMana.GetComponent<EnergyIndicator>().value = ((float)skillPowerCount - (float)skillCostLevels[skillPowerLevel]) / ((float)skillCostLevels[skillPowerLevel + 1] - (float)skillCostLevels[skillPowerLevel]);
                }else{
                    // With zero power and level 0 this gives 0/50 = 0; at level 2 with 150 power
                    // it gives 1.
                    sldMana.GetComponent<EnergyIndicator>().value = (float)skillPowerCount / (float)skillCostLevels[skillPowerLevel];
                }
            }
        
            // WEAPON RESTOCK
            if (goWeapon1 != null && goWeapon1.GetComponent<BaseWeapon>() != null) {
                goWeapon1.GetComponent<BaseWeapon>().Restocking();
            }

            if (goWeapon2 != null && goWeapon2.GetComponent<BaseWeapon>() != null) {
                goWeapon2.GetComponent<BaseWeapon>().Restocking();
            }
            
            if (goWeapon3 != null && goWeapon3.GetComponent<BaseWeapon>() != null) {
                goWeapon3.GetComponent<BaseWeapon>().Restocking();
            }

            if (CanShoot && !Paused && Input.touchCount > 0) {
                for (int i = 0; i < Input.touchCount; i++) {
                    Touch touch = Input.GetTouch(i);

                    // Each finger keeps the slot it first took; a new finger takes the first free
                    // slot (-1). A fifth finger gets no slot and is ignored.
                    if (touch.fingerId == touchIDs[0]) {
                        touchReact(touch, 0);
                    }else if (touch.fingerId == touchIDs[1]) {
                        touchReact(touch, 1);
                    }else if (touch.fingerId == touchIDs[2]) {
                        touchReact(touch, 2);
                    }else if (touch.fingerId == touchIDs[3]) {
                        touchReact(touch, 3);
                    }else if (touchIDs[0] == -1) {
                        touchIDs[0] = touch.fingerId;
                        touchReact(touch, 0);
                    }else if (touchIDs[1] == -1) {
                        touchIDs[1] = touch.fingerId;
                        touchReact(touch, 1);
                    }else if (touchIDs[2] == -1) {
                        touchIDs[2] = touch.fingerId;
                        touchReact(touch, 2);
                    }else if (touchIDs[3] == -1) {
                        touchIDs[3] = touch.fingerId;
                        touchReact(touch, 3);
                    }
                }
            }
            
            if (!Paused && !Over && !IsBossPart) {
                // Each enemy type has its own timer. The first pass only records the start time;
                // when the delay plus enemySpawnFactor passes the enemy is flagged ready and is
                // spawned on the next frame.
                for (int i = 0; i < enemyList.size; i++)
                {
                    if (enemyIsReadys != null && enemyIsReadys.size > i)
                    {
                        // Enemies with no positive SpawnDelay are never spawned by this loop.
                        if (enemyList[i].GetComponent<BaseEnemy>().SpawnDelay > 0)
                        {
                            if (enemySpawnMilestones[i] == 0)
                            {
                                enemySpawnMilestones[i] = Time.time;
                            }
                            
                            if (enemyIsReadys[i])
                            {
                                enemyIsReadys[i] = false;
                                enemySpawnMilestones[i] = Time.time;
                                // After the first spawn the extra start-up delay of 1.5 s is
                                // removed, so later spawns wait only the enemy's own SpawnDelay.
                                enemySpawnFactor = 0;
                                SpawnEnemy(enemyList[i]);
                            }else if(enemySpawnMilestones[i] + enemyList[i].GetComponent<BaseEnemy>().SpawnDelay + enemySpawnFactor < Time.time) {
                                enemyIsReadys[i] = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// It contains two sub-functions: onPressed() and onReleased()
    /// </summary>
    /// <param name="touch">Touch.</param>
    /// <param name="touchID">Touch I.</param>
    void touchReact(Touch touch, int touchID)
    {
        switch (touch.phase) {
        case TouchPhase.Began: 
            isValidShot[touchID] = true;
            timeDown[touchID] = Time.time;
            // Touch positions are mapped to an 800x1200 virtual screen centred on the origin, so x
            // runs from -400 to 400 and y from -600 to 600.
            xDown[touchID] = touch.position.x * widthScale - 400;
            yDown[touchID] = touch.position.y * heightScale - 600;
            
            onPressed(touch, touchID);
            break;
            
        case TouchPhase.Moved: 
            // Holding longer than 1.5 s cancels the shot, matching the time limit in verifyShot.
            if (Time.time - timeDown[touchID] > 1.5f) {
                isValidShot[touchID] = false;
            }
            
            onMoved(touch, touchID);
            break;
            
        case TouchPhase.Stationary: 
            if (Time.time - timeDown[touchID] > 1.5f) {
                isValidShot[touchID] = false;
            }
            break;
            
        case TouchPhase.Ended: 
            // The slot is released on Ended only; a touch that ends another way keeps its slot.
            touchIDs[touchID] = -1;
            timePassed[touchID] = Time.time - timeDown[touchID];
            xUp[touchID] = touch.position.x * widthScale - 400;
            yUp[touchID] = touch.position.y * heightScale - 600;
            startPos[touchID] = new Vector3(xDown[touchID], yDown[touchID], -10);
            endPos[touchID] = new Vector3(xUp[touchID], yUp[touchID], -10);
            
            // Touches that started on the pause button or opened a pack do not also fire a weapon.
            if (isValidShot[touchID] && !uiTouch[touchID]) {
                playerAttack(xDown[touchID], yDown[touchID], xUp[touchID], yUp[touchID], timePassed[touchID], startPos[touchID], endPos[touchID]);
                
                isValidShot[touchID] = false;
            }

            onReleased(touch, touchID);
            uiTouch[touchID] = false;

            break;
        }
    }
    
    void onPressed(Touch touch, int touchID)
    {
        RaycastHit hit;
        hit = new RaycastHit();
        
        Ray ray = UICamera.mainCamera.ScreenPointToRay(touch.position);
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject.name == "BtnWeaponPack")
            {
                ToggleWeaponPack("on", null, touchID); //Show list of weapons availability
            }
            
            if (hit.collider.gameObject.name == "BtnItemPack")
            {
                ToggleItemPack("on", null, touchID); //Show list of items availability
            }

            if (hit.collider.gameObject.name == "BtnPause") {
                uiTouch[touchID] = true;
            }
        }
    }

    void onMoved(Touch touch, int touchID)
    {
        RaycastHit hit;
        Ray ray = UICamera.mainCamera.ScreenPointToRay(touch.position);
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject.GetComponent<WeaponSlotListener>() != null) {
                ToggleWeaponPack("off", hit.collider.gameObject.GetComponent<WeaponSlotListener>().AssignedWeapon, -1);
            }else if (hit.collider.gameObject.GetComponent<ItemSlotListener>() != null) {
                ToggleItemPack ("off", hit.collider.gameObject.GetComponent<ItemSlotListener> ().AssignedItem, -1);
            }
        }
    }

    void onReleased(Touch touch, int touchID)
    {
        RaycastHit hit;
        Ray ray = UICamera.mainCamera.ScreenPointToRay(touch.position);
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject.name == "BtnWeaponPack")
            {
                ToggleWeaponPack("off", null, touchID);
            }else if (hit.collider.gameObject.name == "BtnItemPack")
            {
                ToggleItemPack("off", null, touchID);
            }else if (hit.collider.gameObject.GetComponent<WeaponSlotListener>() != null) {
                ToggleWeaponPack("off", hit.collider.gameObject.GetComponent<WeaponSlotListener>().AssignedWeapon, touchID);
            }else if (hit.collider.gameObject.GetComponent<ItemSlotListener>() != null) {
                ToggleItemPack ("off", hit.collider.gameObject.GetComponent<ItemSlotListener> ().AssignedItem, touchID);
            }
        }

        ToggleItemPack ("off", null, touchID);
        ToggleWeaponPack("off", null, touchID);
    }
    
    /// <summary>
    /// Player attacks the enemies by using a weapon.
    /// </summary>
    /// 
    /// <param name="xDown">
    /// X start.
    /// </param>
    /// 
    /// <param name="yDown">
    /// Y start.
    /// </param>
    /// 
    /// <param name="xUp">
    /// X end.
    /// </param>
    /// 
    /// <param name="yUp">
    /// Y end.
    /// </param>
    /// 
    /// <param name="timePassed">
    /// Time passed.
    /// </param>
    /// 
    /// <param name="startPos">
    /// Start position.
    /// </param>
    /// 
    /// <param name="endPos">
    /// End position.
    /// </param>
    void playerAttack(float xDown, float yDown, float xUp, float yUp, float timePassed, Vector3 startPos, Vector3 endPos)
    {
        if (WeaponInUse.GetComponent<BaseWeapon>() != null && CanShoot)
        {
            // A Stock of 0 means the weapon has no ammo limit; otherwise at least one shot must
            // remain in CurrentInStock.
            if ((WeaponInUse.GetComponent<BaseWeapon>().Stock > 0 && WeaponInUse.GetComponent<BaseWeapon>().CurrentInStock > 0) || WeaponInUse.GetComponent<BaseWeapon>().Stock == 0) 
            {
                switch (WeaponInUse.GetComponent<BaseWeapon>().weaponType) {
                case BaseWeapon.WeaponType.SwipeToShoot:
                    swipeShoot(xUp - xDown, yUp - yDown, timePassed, startPos);
                    break;
                    
                case BaseWeapon.WeaponType.TouchToExplode:
                    touchExplodeAt(new Vector3(xUp, yUp, 0));
                    break;

                case BaseWeapon.WeaponType.TouchToShoot:
                    touchToShootAt(new Vector3(xUp, yUp, 0));
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Speed direction of a weapon.
    /// </summary>
    /// 
    /// <param name="dx">
    /// Horizontal distance.
    /// </param>
    /// 
    /// <param name="dy">
    /// Vertical distance.
    /// </param>
    /// 
    /// <param name="timePassed">
    /// Time passed.
    /// </param>
    /// 
    /// <param name="startPos">
    /// Start position.
    /// </param>
    void swipeShoot(float dx, float dy, float timePassed, Vector3 startPos)
    {
        float distance = Mathf.Sqrt(Mathf.Pow(dx, 2) + Mathf.Pow(dy, 2));
        // Speed is swipe length over duration scaled by TIME_FACTOR. Example: a 300-unit swipe
        // over 0.2 s gives 300 / (0.2*10) = 150.
        float speed = distance / (timePassed * TIME_FACTOR);
        float angle = Util.utilizer.DistanceToAngleInDegree(dy, dx);
        
        if (verifyShot(distance, timePassed)) {
            playWoosh();
            StartCoroutine(addThenMoveWeapon(speed, angle, startPos));
        }
    }
    
    /// <summary>
    /// Adds the shots of the weapon in use and moves them, spread around the swipe angle.
    /// </summary>
    /// <returns>The then move weapon.</returns>
    /// <param name="speed">Speed.</param>
    /// <param name="fixedAngle">Angle.</param>
    /// <param name="startPos">Start position.</param>
    IEnumerator addThenMoveWeapon(float speed, float fixedAngle, Vector3 startPos) 
    {
        if (WeaponInUse.GetComponent<BaseWeapon>().Stock != 0) {
            // The consumption rate is truncated to an int; MaximizeWeaponStock sets it to 0, so
            // shots cost nothing during that time.
            WeaponInUse.GetComponent<BaseWeapon>().CurrentInStock -= (int)PlayerConsummingRate;
        }

        for (int i = 0; i < WeaponInUse.GetComponent<BaseWeapon>().NumberOfShots; i++) 
        {
            GameObject weaponToAdd = NGUITools.AddChild(mPanel, WeaponInUse);
            weaponToAdd.GetComponent<BaseWeapon>().SetStats(mWeaponInUse.BonusStats);
            weaponToAdd.GetComponent<BaseWeapon>().Initialize(mWeaponInUse.Level);
            weaponToAdd.transform.localPosition = startPos;
            weaponToAdd.transform.localScale = weaponToAdd.GetComponent<BaseWeapon>().ScaleInBattle;

            // Shots fan out around the swipe direction in 12 degree steps, alternating sides.
            // Example: with 4 shots, i = 0,1,2,3 give offsets 0, -12, +12, -24.
            float weaponAngle = fixedAngle-90;
            if (i % 2 == 0) {
                weaponAngle += 12*(Mathf.CeilToInt((float)i/2));
            }else{
                weaponAngle -= 12*(Mathf.CeilToInt((float)i/2));
            }

            weaponToAdd.transform.localEulerAngles = new Vector3(0, 0, weaponAngle);
            // The sprite is rotated by angle-90 for its artwork, while the movement uses the swipe
            // angle converted to radians.
            moveWeapon(weaponToAdd, speed, Mathf.PI * (weaponAngle + 90) / 180);

            //Shoot delay
            yield return new WaitForSeconds(WeaponInUse.GetComponent<BaseWeapon>().DelayBetweenShots);
        }
    }
    

    /// <summary>
    /// Touch to explode at a point.
    /// </summary>
    /// <param name="explodePos">Explode position.</param>
    void touchExplodeAt(Vector3 explodePos){
        if (WeaponInUse.GetComponent<BaseWeapon>().Stock != 0) {
            WeaponInUse.GetComponent<BaseWeapon>().CurrentInStock -= (int)PlayerConsummingRate;
        }

        GameObject weaponToAdd = NGUITools.AddChild(mPanel, WeaponInUse);
        weaponToAdd.transform.localPosition = explodePos;
        weaponToAdd.transform.localScale = weaponToAdd.GetComponent<BaseWeapon>().ScaleInBattle;
        weaponToAdd.GetComponent<BaseWeapon>().SetStats(mWeaponInUse.BonusStats);
        weaponToAdd.GetComponent<BaseWeapon>().Initialize(mWeaponInUse.Level);
        if (weaponToAdd.GetComponent<Bomb>() != null) {
            weaponToAdd.GetComponent<Bomb>().StartCounting();
        }
    }

    /// <summary>
    /// Touch to fire homing missiles at a point.
    /// </summary>
    /// <param name="pos">Position.</param>
    void touchToShootAt(Vector3 pos){
        if (WeaponInUse.GetComponent<BaseWeapon>().Stock != 0) {
            WeaponInUse.GetComponent<BaseWeapon>().CurrentInStock -= (int)PlayerConsummingRate;
        }

        GameObject weaponToAdd = NGUITools.AddChild(mPanel, WeaponInUse);
        Destroy(weaponToAdd, 1f);
        weaponToAdd.transform.localPosition = pos;
        NGUITools.SetActive(weaponToAdd, true);

        HomingMissile.ExplodeAt(pos, WeaponInUse.GetComponent<BaseWeapon> ());
    }
    

    /// <summary>
    /// Check if the shot is not available. It could be the shot is too close or too far.
    /// </summary>
    /// <returns><c>true</c>, if shot is a valid one, <c>false</c> otherwise.</returns>
    /// <param name="distance">Distance.</param>
    /// <param name="time">Time in seconds since started</param>
    bool verifyShot(float distance, float time){
        // A shot needs at least 0.01 s and at most 1.5 s of touch time and 50 virtual units of
        // travel; taps and long holds throw nothing.
        if (time < 0.01f || time > 1.5f || distance < 50) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Move a weapon.
    /// </summary>
    /// <param name="weaponToMove">Weapon to move.</param>
    /// <param name="speed">Speed.</param>
    /// <param name="angle">Angle.</param>
    void moveWeapon(GameObject weaponToMove, float speed, float angle)
    {
        weaponToMove.GetComponent<BaseWeapon>().Shot(speed, angle);
    }

    /// <summary>
    /// Spawns the enemy.
    /// </summary>
    /// <returns>The enemy.</returns>
    /// <param name="enemyToSpawn">Enemy to spawn.</param>
    public GameObject SpawnEnemy(GameObject enemyToSpawn)
    {
        latestEnemy = NGUITools.AddChild(EnemySpawner, enemyToSpawn);

        if (latestEnemy.GetComponent<BaseEnemy>() != null) {
            latestEnemy.GetComponent<BaseEnemy>().Grow((StageLevel - 1) * 5); //Linear Method level up
            EnemiesInBattle.Add(latestEnemy);
        }

        if (latestEnemy.GetComponent<BaseNinjaSquad>() != null) {
            latestEnemy.GetComponent<BaseNinjaSquad> ().Grow ((StageLevel - 1) * 5); //Linear Method level up
        }
        latestEnemy.SendMessage("WakeUp", SendMessageOptions.DontRequireReceiver);

        return latestEnemy;
    }
    
    // After the battle stage duration, the boss part begins.
    public void BossPart() {
        if (!Over) {
            IsBossPart = true;
            Util.utilizer.moveBackground(0f); //Stop
            StartCoroutine(bossPart());
        }
    }

    //Boss appears
    IEnumerator bossPart() {
        yield return new WaitForSeconds(2f);
        while (Over) { yield return null; }

        if (GetComponent<AudioSource>() != null) {
            Util.utilizer.FadeAudio(GetComponent<AudioSource>(), 1.2f, "out");
        }
        
        if (stageBoss != null) {
            stageBoss = NGUITools.AddChild(mPanel, stageBoss);
            if (stageBoss.GetComponent<BaseNinjaSquad>() != null) {
                stageBoss.GetComponent<BaseNinjaSquad>().Grow((StageLevel - 1) * 5); //Linear Method level up
            }else{
                stageBoss.GetComponent<BaseEnemy>().Grow((StageLevel - 1) * 5); //Linear Method level up
                EnemiesInBattle.Add(stageBoss);
            }
            
            if (mStageBossMusic == null) {
                mStageBossMusic = gameObject.AddComponent<AudioSource>() as AudioSource;
            }

            //Bonus treasure
            if (stageBoss.GetComponent<TreasureChest>() != null) {
                mStageBossMusic.clip = mBonusStageBgm;
                mStageBossMusic.volume = Util.utilizer.musicSize;
                mStageBossMusic.Play();
        
            }else{
            //Boss
                mStageBossMusic.clip = mBossBgm; //load boss bgm
                mStageBossMusic.volume = Util.utilizer.musicSize;
                mStageBossMusic.Play();
                
            }

            stageBoss.SendMessage("WakeUp", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// During Boss Bttle, after stage boss die, the next level will be loaded.
    /// </summary>
    public void Dethrone() {
        // Extra calls after the count reaches 0 do nothing, so the next stage is started only
        // once.
        if(NumStageBosses > 0) {
            NumStageBosses--;
            if (NumStageBosses <= 0) {
                StartCoroutine(cNextLevel());
                Util.utilizer.FadeAudio(mStageBossMusic, 0.7f, "out");
            }
        }
    }

    /// <summary>
    /// Game has over when player run out of lives or battle stage is ended. Some special effect is loaded after this time.
    /// </summary>
    /// <param name="dead">determine whether ninja is dead through enemy attack (default) or not</param>
    public void GameOver(bool dead = true) {
        // A game over while paused is ignored, and only the first one counts until Over is cleared
        // by a revive.
        if (!Over && !Paused){
            Over = true;
            CanShoot = false;
            
            if (!IsBossPart){
                // Remaining time to the boss is stored so a revive can resume the stage where it
                // stopped; it never goes negative.
                timeTillBoss = StageDuration - (Time.time - newStageStartTime);
                if (timeTillBoss < 0){
                    timeTillBoss = 0;
                }
                CancelInvoke("BossPart");
            }

            // This also stops the menu, next-level and boss coroutines, so each path below must
            // restart what it needs.
            StopAllCoroutines();
            if (PlayerConsummingRate == 0) {
                StartCoroutine("cMaximizeWeaponStock", Mathf.Max(0f, mWeaponStockBoostEnd - Time.time));
            }
            Util.utilizer.moveBackground(0f); 
            
            if (pausePopup != null && pausePopup.GetComponent<UIPopUp>() != null) {
                pausePopup.GetComponent<UIPopUp>().OnClose(btnPause.gameObject);
            }
                
            if (dead) {
                StartCoroutine(cContinueConfirm ());

                //Play dying effects
                playDead();
            }else{
                if (GetComponent<AudioSource>() != null) {
                    Util.utilizer.FadeAudio(GetComponent<AudioSource>(), 1.5f, "out");
                }
                StartCoroutine(cEnd());
            }
        }
    }

    /// <summary>
    /// Game is over but is not allowed to continue
    /// </summary>
    IEnumerator cEnd() {
        yield return new WaitForSeconds(1f);
        gameOverPopup = NGUITools.AddChild(mPanel, gameOverPopupResource);
        yield return new WaitForSeconds(1.0f);
        Transform gameOverText2 = Util.utilizer.FindChildByName(gameOverPopup.transform, "TxtText2");
        if (gameOverText2 != null) {
            NGUITools.SetActive(gameOverText2.gameObject, true);
        }

        yield return new WaitForSeconds(0.2f);
        
        Transform gameOverPopupBg = Util.utilizer.FindChildByName(gameOverPopup.transform, "PopupBackground");
        if (gameOverPopupBg != null)
        {
            UIEventListener.Get(gameOverPopupBg.gameObject).onClick += OnFinalTouch;
        }
    }

    /// <summary>
    /// Saves the player battle's data.
    /// </summary>
    void savePlayerProperties() 
    {
        // Kills are added to a running total before the best-kill check, so the record uses the
        // whole run.
        totalKills += Kills;
        GameSettings gameSetting = Util.utilizer.GetComponent<GameSettings>();
        // Only a stage past the saved record updates it, and the record is set to the stage before
        // the current one, since the current stage was not cleared.
        if (StageLevel > Util.utilizer.playerData.StagePassed) {
            //Player only passed level when we update PlayerStages.
            Util.utilizer.playerData.StagePassed = StageLevel - 1;
            gameSetting.SavePlayerStages();
        }
        
        if (Util.utilizer.playerData.BestKills < totalKills) {
            Util.utilizer.playerData.BestKills = totalKills; //Update best kill count
        }
        
        if(Util.utilizer.playerData.BestCoinRecord < Coin) {
            Util.utilizer.playerData.BestCoinRecord = Coin; //Update best coin collected
        }

        //Update properties
        Util.utilizer.playerData.AddedExp += ExpGained;
        Util.utilizer.playerData.ExpTotal += ExpGained;
        Util.utilizer.playerData.Coin += Coin;
        Util.utilizer.playerData.AddedCoin += Coin;
        Util.utilizer.playerData.Diamond += Diamond;
        Util.utilizer.playerData.AddedDiamond += Diamond;

        //Best score
        if (Util.utilizer.playerData.BestScore < Score){
            Util.utilizer.playerData.BestScore = Score;
        }

        //Bosses update
        Util.utilizer.playerData.TotalBossKills += Bosses;
        Util.utilizer.playerData.KilledBoss += Bosses;
        gameSetting.SavePlayerProperties();
    }
    
    /// <summary>
    /// Checks if player is allowed to continue. Which means there are Revival Stone in the player item slot.
    /// </summary>
    IEnumerator cContinueConfirm() {
        yield return new WaitForSeconds(1f);

        // Continuing is offered only when a revival stone was equipped and still has stock;
        // otherwise the end popup is shown.
        if (revivalStone != null && revivalStone.GetComponent<BaseSupportItem>().CurrentInStock > 0) {
            continueConfirmPopup = NGUITools.AddChild(mPanel, continueConfirmPopupResource);
            continueConfirmPopup.GetComponent<UIPopUp>().ParentScreen = gameObject;
            continueConfirmPopup.GetComponent<pContinueConfirm>().Setup();
        }else{
            StartCoroutine(cEnd());
        }
    }

    /// <summary>
    /// Toggles the weapon pack on battle (just use this line to help searching)
    /// </summary>
    /// <param name="method">Method.</param>
    /// <param name="weaponChosen">Weapon chosen.</param>
    /// <param name="touchID">Touch I.</param>
    public void ToggleWeaponPack(string method, PlayerWeapon weaponChosen, int touchID)
    {
        switch (method) {
        case "on":
            if (btnWeapons.GetComponent<WeaponPackListener>() != null) {
                btnWeapons.GetComponent<WeaponPackListener>().FingerID = touchID;
            }
            uiTouch[touchID] = true;
            
            if (!weaponPackIsOpen)
            {
                weaponPackIsOpen = true;
                weaponPack.SetActive(true);
                iTween.Stop(weaponPack);
                iTween.ScaleTo(weaponPack, iTween.Hash("scale", new Vector3(1,1,1), "time", 0.05f, "easetype", "linear", "oncomplete", "showWeaponPack", "oncompletetarget", gameObject));
                TweenAlpha tween = TweenAlpha.Begin(weaponPack, 0.03f, 1);
                tween.delay = 0.01f;
            }
            break;
            
        case "off":
            StartCoroutine (uiTouchCooldown (touchID));

            if (btnWeapons.GetComponent<WeaponPackListener>() != null && weaponPackIsOpen) {
                // Only the finger that opened the pack closes it; -1 is used while dragging over a
                // slot so any touch can pick from it.
                if (touchID == btnWeapons.GetComponent<WeaponPackListener>().FingerID || touchID == -1) { //Any touch release
                    weaponPackIsOpen = false;
                    if (weaponChosen != null)
                    {
                        mWeaponInUse = weaponChosen;
                        WeaponInUse = Util.utilizer.weaponPackage.GetWeapon(mWeaponInUse.ID, BaseItem.ItemTypes.AllyWeapon);
                        //Show the icon of weapon being used
                        Util.utilizer.FindChildByName(btnWeapons.transform, "SprtWeaponAvatar").GetComponent<UISprite>().spriteName = Util.utilizer.FindChildByName(WeaponInUse.transform, "SprtAvatar").GetComponent<UISprite>().spriteName;
                        Util.utilizer.FindChildByName(btnWeapons.transform, "SprtWeaponAvatar").GetComponent<UISprite>().MakePixelPerfect();
                    }
                    
                    btnWeapon1.SetActive(false);
                    btnWeapon2.SetActive(false);
                    btnWeapon3.SetActive(false);
                    iTween.Stop(weaponPack);
                    iTween.ScaleTo(weaponPack, iTween.Hash("scale", new Vector3(0.01f,0.01f,1), "time", 0.05f, "easetype", "linear", "oncomplete", "hideWeaponPack", "oncompletetarget", gameObject));
                    TweenAlpha tween = TweenAlpha.Begin(weaponPack, 0.03f, 0);
                    tween.delay = 0.01f;
                    // -2 matches no finger slot and is not -1, so no touch can close the pack
                    // until it is opened again.
                    btnWeapons.GetComponent<WeaponPackListener>().FingerID = -2;
                }
            }
            break;
            
        default:
            break;
        }
    }

    /// <summary>
    /// Toggles the item pack on battle (same usage with weapon)
    /// </summary>
    /// <param name="method">Method.</param>
    /// <param name="itemChosen">Item chosen.</param>
    /// <param name="touchID">Touch I.</param>
    public void ToggleItemPack(string method, GameObject itemChosen, int touchID)
    {
        switch (method) {
        case "on":
            if (btnCharacter.GetComponent<ItemPackListener>() != null) {
                btnCharacter.GetComponent<ItemPackListener>().FingerID = touchID;
            }
            uiTouch[touchID] = true;
            
            if (!itemPackIsOpen)
            {
                itemPackIsOpen = true;
                itemPack.SetActive(true);
                iTween.Stop(itemPack);
                iTween.ScaleTo(itemPack, iTween.Hash("scale", new Vector3(1,1,1), "time", 0.05f, "easetype", "linear", "oncomplete", "showItemPack", "oncompletetarget", gameObject));
                TweenAlpha tween = TweenAlpha.Begin(itemPack, 0.03f, 1);
                tween.delay = 0.01f;
            }
            break;
            
        case "off":
            StartCoroutine (uiTouchCooldown (touchID));
            
            if (btnCharacter.GetComponent<ItemPackListener>() != null && itemPackIsOpen) {
                if (touchID == btnCharacter.GetComponent<ItemPackListener>().FingerID || touchID == -1) { //Any touch release
                    itemPackIsOpen = false;
                    
                    // use item: Active Items here
                    if (itemChosen != null)
                    {
                        // Passive items cannot be activated by hand; tapping one shows a notice
                        // instead.
                        if (itemChosen.GetComponent<BaseSupportItem> ().SupportField != BaseSupportItem.SupportFields.Passive) {
                            itemChosen.GetComponent<Pill> ().Activate (gameObject);
                        } else {
                            Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.passive_item"), new Vector3(0, 100, 0),HitArea.transform.parent.gameObject);
                        }
                    }
                    
                    btnItem1.SetActive(false);
                    btnItem2.SetActive(false);
                    btnItem3.SetActive(false);
                    iTween.Stop(itemPack);
                    iTween.ScaleTo(itemPack, iTween.Hash("scale", new Vector3(0.01f,0.01f,1), "time", 0.05f, "easetype", "linear", "oncomplete", "hideItemPack", "oncompletetarget", gameObject));
                    TweenAlpha tween = TweenAlpha.Begin(itemPack, 0.03f, 0);
                    tween.delay = 0.01f;
                    btnCharacter.GetComponent<ItemPackListener>().FingerID = -2;
                }
            }
            break;
            
        default:
            break;
        }
    }

    /// <summary>
    /// Touch cool down to weapon/item pack
    /// </summary>
    /// <returns>The touch cooldown.</returns>
    /// <param name="touchID">Touch I.</param>
    IEnumerator uiTouchCooldown (int touchID) {
        yield return new WaitForSeconds(0.0f);
        if (touchID != -1) {
            uiTouch [touchID] = false;
        }
    }

    /// <summary>
    /// Shows weapon pack background and button
    /// </summary>
    void showWeaponPack()
    {
        if (PlayerWeaponsInUse [0] != null && btnWeapon1 != null) {
            NGUITools.SetActiveSelf (btnWeapon1, true);
        }

        if (PlayerWeaponsInUse [1] != null && btnWeapon2 != null) {
            NGUITools.SetActiveSelf (btnWeapon2, true);
        }

        // When fewer than 3 slots are unlocked, slot 3 is still shown with its lockpad picture.
        if (PlayerWeaponsInUse [2] != null || Util.utilizer.playerData.NumWeaponSlots < 3) { //A locked slot 3 still shows its locked background
            if (btnWeapon3 != null) {
                NGUITools.SetActiveSelf (btnWeapon3, true);
            }
        }
    }

    /// <summary>
    /// Hides weapon pack
    /// </summary>
    void hideWeaponPack()
    {
        weaponPack.SetActive(false);
    }

    /// <summary>
    /// Shows item pack with buttons
    /// </summary>
    void showItemPack()
    {
        if (PlayerItemsInUse != null && PlayerItemsInUse.size > 0)
        {
            if (PlayerItemsInUse [0] != null && btnItem1 != null) {
                NGUITools.SetActiveSelf(btnItem1, true);
            }

            if (PlayerItemsInUse [1] != null && btnItem2 != null) {
                NGUITools.SetActiveSelf(btnItem2, true);
            }

            if (PlayerItemsInUse [2] != null && btnItem3 != null) {
                NGUITools.SetActiveSelf(btnItem3, true);
            }
        }
    }

    /// <summary>
    /// Hides item pack
    /// </summary>
    void hideItemPack()
    {
        itemPack.SetActive(false);
    }

    // Show pause popup when the pause button is clicked.
    void OnPauseClick(GameObject go) 
    {
        Pause();
    }

    /// <summary>
    /// Pause this instance.
    /// </summary>
    public void Pause() {
        // CanClick is cleared here and must be set again elsewhere before a second pause or resume
        // is accepted.
        if (CanClick && !Over) {
            CanClick = false;
            
            if (Paused) {
                Resume();
            }else{
                CanShoot = false;
                //The effect when pausing battle
                Time.timeScale = 0;
                Paused = true;

                if (IsBossPart && mStageBossMusic != null) {
                    mStageBossMusic.Pause ();
                } else {
                    GetComponent<AudioSource> ().Pause ();
                }
                
                // Any old popup is destroyed first, so only one pause popup exists.
                if (pausePopup == null) {
                    pausePopup = NGUITools.AddChild(mPanel, pausePopupResource);
                }else{
                    Destroy(pausePopup);
                    pausePopup = NGUITools.AddChild(mPanel, pausePopupResource);
                }
                pausePopup.GetComponent<UIPopUp>().ParentScreen = gameObject;
                pausePopup.GetComponent<pPause>().Setup(); //Set pause popup events
                
            }
        }
    }

    /// <summary>
    /// When Player resume, the background music is played again.
    /// </summary>
    public void Resume() {
        if (Paused){
            Paused = false;
            CanShoot = true;
            Time.timeScale = 1;
        }

        if (IsBossPart && mStageBossMusic != null) {
            mStageBossMusic.volume = Util.utilizer.musicSize;
            mStageBossMusic.Play ();
        } else {     
            GetComponent<AudioSource> ().volume = Util.utilizer.musicSize;
            GetComponent<AudioSource> ().Play ();
        }
    }

    /// <summary>
    /// Continue battle after failing by consuming a revival stone, Ninja HP will be fully restored.
    /// </summary>
    void OnRevive()
    {
        revivalStone.GetComponent<BaseSupportItem>().Consume();
        CanShoot = true;
        PlayerHP = Util.utilizer.playerData.HP;
        StartCoroutine(cRevive());
    }

    /// <summary>
    /// Resume the battle flow after a revive.
    /// </summary>
    IEnumerator cRevive()
    {
        yield return new WaitForSeconds(1.5f);

        Over = false;
        // If the death happened during the boss part, the boss timer is not restarted; if that
        // boss was already killed, the next stage is started directly.
        if (!IsBossPart) { 
            Invoke("BossPart", timeTillBoss);
            Util.utilizer.moveBackground(backgroundSpeed);
            if (GetComponent<AudioSource>() != null) {
                Util.utilizer.FadeAudio(GetComponent<AudioSource>(), 1.5f, "in");
            }
        }else if (NumStageBosses <= 0) { //The boss of this stage is already killed
            StartCoroutine(cNextLevel());
        }
    }

    /// <summary>
    /// Screen will be changed when player press anywhere. Battle details will all be updated on server.
    /// </summary>
    /// <param name="go">
    /// The game over popup background that was touched.
    /// </param>
    void OnFinalTouch (GameObject go)
    {
        // The flag makes the save and screen switch happen once even if the popup is tapped again.
        if (!finalTouch) {
            finalTouch = true;
            Util.utilizer.ShowLoadingScreen();

            //Stop mStageBossMusic
            if (mStageBossMusic != null && mStageBossMusic.isPlaying) {
                Util.utilizer.FadeAudio(mStageBossMusic, 0.5f, "out");
            }

            StartCoroutine(saveBattleData());
        }
    }

    /// <summary>
    /// Saves the battle data.
    /// </summary>
    /// <returns>The battle data.</returns>
    IEnumerator saveBattleData() {

        //Diamond check
        int diamond_old = Util.utilizer.playerData.Diamond;

        //Save  properties
        savePlayerProperties();
        yield return new WaitForSeconds(0.8f);
        
        //Load result screen
        GameObject resultScreen = Util.utilizer.switchScreen(gameObject, ScreenID.Result, false,"");
        if (resultScreen.GetComponent<Result>() != null) {
            resultScreen.GetComponent<Result>().ExpGained = ExpGained;
            resultScreen.GetComponent<Result>().Kills = totalKills;
            resultScreen.GetComponent<Result>().Bosses = Bosses;
            resultScreen.GetComponent<Result>().Coin = Coin;
            resultScreen.GetComponent<Result>().Diamond = Diamond;
            resultScreen.GetComponent<Result>().Score = Score;
            resultScreen.GetComponent<Result>().setEvents(eventData); //Events data (can be empty)

            if (Diamond > 0) {
                resultScreen.GetComponent<Result>().diamond_old = diamond_old;
            }
        }

        GoogleAnalytics.instance.TrackSession(false);
    }
    
    /// <summary>
    /// Interpolate the time effect with factor.
    /// </summary>
    /// <returns>The interpolate.</returns>
    /// <param name="init">Init.</param>
    /// <param name="goal">Goal.</param>
    /// <param name="factor">Factor.</param>
    IEnumerator Interpolate(float init, float goal, float factor){
        float pointInTime = 0;
        while(pointInTime <= factor)
        {
            // Time scale moves from init to goal over factor seconds of scaled time.
            Time.timeScale = Mathf.Lerp(init, goal, pointInTime / factor);
            pointInTime += Time.deltaTime;
            yield return 0;
        }
    }
    
    /// <summary>
    /// Interpolates the moving bottom menu at the bottom anchor.
    /// </summary>
    /// <returns>The moving bottom menu.</returns>
    /// <param name="init">Init.</param>
    /// <param name="goal">Goal.</param>
    /// <param name="factor">Factor.</param>
    IEnumerator InterpolateMovingBottomMenu(float init, float goal, float factor){
        float pointInTime = 0;
        while(pointInTime <= factor)
        {
            bottomMenu.GetComponent<UIAnchor>().relativeOffset.y = Mathf.Lerp(init, goal, pointInTime / factor);
            pointInTime += Time.deltaTime;
            yield return 0;
        }
        // The last value is set exactly, since the loop can stop short of goal.
        bottomMenu.GetComponent<UIAnchor>().relativeOffset.y = goal;
    }
    
    /// <summary>
    /// Interpolates the moving top menu at the top anchor.
    /// </summary>
    /// <returns>The moving top menu.</returns>
    /// <param name="init">Init.</param>
    /// <param name="goal">Goal.</param>
    /// <param name="factor">Factor.</param>
    IEnumerator InterpolateMovingTopMenu(float init, float goal, float factor){
        float pointInTime = 0;
        while(pointInTime <= factor)
        {
            topMenu.GetComponent<UIAnchor>().relativeOffset.y = Mathf.Lerp(init, goal, pointInTime / factor);
            pointInTime += Time.deltaTime;
            yield return 0;
        }
        topMenu.GetComponent<UIAnchor>().relativeOffset.y = goal;
    }
    
    /// <summary>
    /// Activates the skill1 (Only 1 option is currently available).
    /// </summary>
    /// <param name="go">Skills' button object in battle</param>
    void OnActivateSkill1(GameObject go) {
        if (!Over && !Paused){
            if (skillAvailabilities[0]) {
                skillAvailabilities[0] = false;
                // The setter re-runs the level scan after the cost is taken, so remaining higher
                // levels stay available if power still covers them.
                SkillPower -= skillCostLevels[0];
                
                if (SkillPower < 0) {
                    SkillPower = 0;
                }
                checkSkillPower();
                
                showButtonSkillEffects(go);
                
                if (SkillResource1 == null) {
                    SkillResource1 = (GameObject)Resources.Load("Prefabs/Object/Effect/SkillFire");
                }
                
                if (SkillResource1 != null)
                {
                    GameObject skillFire = NGUITools.AddChild(mPanel, SkillResource1);
                    if (skillFire.GetComponent<AudioSource>() != null) {
                        skillFire.GetComponent<AudioSource>().volume = Util.utilizer.soundSize;
                        skillFire.GetComponent<AudioSource>().Play();
                    }
                    // Skill damage is a random 0 to 5 plus half the player's maximum HP.
                    skillFire.GetComponent<SkillFire>().Damage = NGUITools.RandomRange(0, 5) + Util.utilizer.playerData.HP/2f;
                }
            }
        }
    }
    
    void OnActivateSkill2(GameObject go) {
        if (!Over && !Paused){
            if (skillAvailabilities[1]) {
                skillAvailabilities[1] = false;
                SkillPower -= skillCostLevels[0];
                
                if (SkillPower < 0) {
                    SkillPower = 0;
                }
                checkSkillPower();
                showButtonSkillEffects(go);
                
                if (SkillResource1 == null) {
                    SkillResource1 = (GameObject)Resources.Load("Prefabs/Object/Effect/SkillFire");
                }
                
                if (SkillResource1 != null) 
                {
                    GameObject skillFire = NGUITools.AddChild(mPanel, SkillResource1);
                    
                    if (skillFire.GetComponent<AudioSource>() != null) {
                        skillFire.GetComponent<AudioSource>().volume = Util.utilizer.soundSize;
                        skillFire.GetComponent<AudioSource>().Play();
                    }
                    
                    skillFire.GetComponent<SkillFire>().Damage = NGUITools.RandomRange(0, 5) + Util.utilizer.playerData.HP/2f;
                }
            }
        }
    }
    
    void OnActivateSkill3(GameObject go) {
        if (!Over && !Paused){
            if (skillAvailabilities[2]) {
                skillAvailabilities[2] = false;
                SkillPower -= skillCostLevels[0];
                
                if (SkillPower < 0) {
                    SkillPower = 0;
                }
                checkSkillPower();
            }
        }
    }
    
    void showButtonSkillEffects(GameObject button) {
        if (Util.utilizer.FindChildByName(button.transform, "eRing") != null) {
            Util.utilizer.FindChildByName(button.transform, "eRing").GetComponent<ParticleSystem>().Play();
        }
    }
    
    void checkSkillPower() {
        for (int i = 0; i < skillButtons.Length; i++) {
            // Any level whose cost is now above the current power loses availability and hides its
            // button; levels still affordable are left as they are.
            if (SkillPower < skillCostLevels[i]) {
                skillAvailabilities[i] = false;
                if (i == 0) {
                    eSkillIconActive.Stop ();
                }
                
                if (skillButtons[i] != null) {
                    NGUITools.SetActiveSelf(skillButtons[i], false);
                }
            }
        }
    }
    
    /// <summary>
    /// Maximizes the weapon stock. This will update an effect shown on the top of the screen.
    /// </summary>
    /// <param name="duration">Maximizing time in seconds.</param>
    public void MaximizeWeaponStock(float duration) {
        PlayerConsummingRate = 0;
        NGUITools.SetActive(WeaponStockBarWhite, true);
        
        //Unlimited ammo is effected by time.
        if (goWeapon1 != null && goWeapon1.GetComponent<BaseWeapon>() != null) {
            goWeapon1.GetComponent<BaseWeapon>().InitializeItem();
        }
        
        if (goWeapon2 != null && goWeapon2.GetComponent<BaseWeapon>() != null) {
            goWeapon2.GetComponent<BaseWeapon>().InitializeItem();
        }
        
        if (goWeapon3 != null && goWeapon3.GetComponent<BaseWeapon>() != null) {
            goWeapon3.GetComponent<BaseWeapon>().InitializeItem();
        }
        
        // Restarting the timer means a second boost extends the free-ammo time instead of ending
        // early.
        mWeaponStockBoostEnd = Time.time + duration;
        StopCoroutine("cMaximizeWeaponStock");
        StartCoroutine("cMaximizeWeaponStock", duration);
    }
    
    IEnumerator cMaximizeWeaponStock(float duration) {
        yield return new WaitForSeconds(duration);
        // The free-ammo time does not end while the battle is over.
        while (Over) { yield return null;}
        PlayerConsummingRate = 1;
        NGUITools.SetActive(WeaponStockBarWhite, false);
    }
    
    void playWoosh() {
        // The upper bound is size-1 because NGUITools.RandomRange includes both ends.
        NGUITools.PlaySound(swisheSounds[NGUITools.RandomRange(0,swisheSounds.size - 1)], 0.8f * Util.utilizer.soundSize);
    }
    
    void playDead() {
        if (dyingSound == null) {
            dyingSound = (AudioClip)Resources.Load ("Sounds/player_die", typeof(AudioClip));
        }
        if (dyingSound != null) {
            NGUITools.PlaySound(dyingSound, Util.utilizer.soundSize);
        }
    }

    /// <summary>
    /// Restore the normal background speed when the battle screen is destroyed.
    /// </summary>
    void OnDestroy() {
        //reset everything
        if (Util.utilizer.DimCover != null) {
            // Background movement is reset when the battle screen goes away, but only while
            // DimCover still exists.
            Util.utilizer.moveBackground(1f);
        }
    }
}
