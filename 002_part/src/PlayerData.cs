using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Xml = System.Xml;
using IDictionary = System.Collections.IDictionary;

/// <summary>
/// Stores the characters and the items that the player owns, as well as overall presentation data such as level, attack,
/// highscores, etc.
/// </summary>
[AddComponentMenu("Game/Data/Player/PlayerData")]
public class PlayerData : MonoBehaviour {

	// stats
    private int mLevel = 1;
    
    /// <summary>
    /// Zero until a character is assigned. The Character setter and LevelUp then recompute it from
    /// level, base HP and the character's HP bonus.
    /// </summary>
    private int mHP = 0;
    
    private int mBaseHp = 360;
	
	private int mBaseMana = 0;
    
    private float mAttack = 0;
    
    private float mBaseAttack = 1f;
    
    private int mExpBase = 150;
    
    private int mExpTotal = 0;
    
    private int mCoin = 0;
    
    private int mDiamond = 0;
    
    private int mNumWeaponSlots = 2;
    
    private NinjaCharacter mCharacter = null;
    
    private BetterList<PlayerWeapon> mPlayerWeapons = new BetterList<PlayerWeapon>();
    
    private BetterList<PlayerWeapon> mWeaponsInUse = new BetterList<PlayerWeapon>();
    
    private BetterList<PlayerItem> mPlayerItems = new BetterList<PlayerItem>();
    
    private BetterList<PlayerItem> mItemsInUse = new BetterList<PlayerItem>();
    
    private bool levelingInProcess = false;
    
    private GameSettings gameSettings;

    /// <summary>
    /// HP grows linearly by this amount per level; see GetHpAtLevel.
    /// </summary>
    private int hpFactor = 40;

    /// <summary>
    /// Attack grows linearly by this amount per level; see GetAttackAtLevel.
    /// </summary>
    private float attackFactor = 0.02f;

    /// <summary>
    /// Used as 1/expFactorA inside GetExpAtLevel, which gives 100.
    /// </summary>
    private float expFactorA = 0.01f; /*1%*/
    
    private float expFactorB = 0.05f;/*5%*/

    private BetterList<NinjaCharacter.NinjaIDs> mCharactersOwned = new BetterList<NinjaCharacter.NinjaIDs>();

    private int mBestScore = 0;

    private int mScoreMax = 0;

    private int mBestKills = 0;

    private int mTotalBossKills = 0;

    private int mBestCoinRecord = 0;

    private int mTotalQuestCount = 0;

    private int mStagePassed = 0;

    [HideInInspector]
    public bool TutBattleDone = false;

    [HideInInspector]
    public bool TutShopWeaponDone = false;

    [HideInInspector]
    public bool TutWeaponRateDone = false;

    [HideInInspector]
    public bool TutSkillDone = false;

    [HideInInspector]
    public bool TutBattleMaxItemDone = false;

    [HideInInspector]
    public bool TutLockedWeaponSlotDone = false;

    [HideInInspector]
    public bool TutShoppingDone = false;

    [HideInInspector]
    public bool TutResetStatsDone = false;

    [HideInInspector]
    public int NumNewEventWeapons = 0;

    [HideInInspector]
    public int NumNewShopWeapons = 0;

    [HideInInspector]
    public int NumNewItems = 0;

    /// <summary>
    /// The encode* strings hold a base64 copy of the matching stat while the app is paused, and are
    /// decoded back on resume.
    /// </summary>
    private string encodeExpTotal;

    private string encodeHp;

    private string encodeCoin;

    private string encodeDiamond;

    private string encodeNumWeaponSlots;

    private string encodeTotalQuestCount;

    private string encodeStagePassed;

    private int addedDiamond = 0;

    private int addedCoin = 0;

    private int addedExp = 0;

    private int killedBoss = 0;

    private int usedQuest = 0;

    /// <summary>
    /// Default of 5 until something sets MyQuests.
    /// </summary>
    private int myQuests = 5;

    public BaseWeapon.WeaponID defaultWeaponID;

    public NinjaCharacter.NinjaIDs defaultCharacter;

    /// <summary>
    /// On pause each listed stat is encoded into its string field, and on resume it is decoded back
    /// from the same field. Each decode must pair with the same field it was encoded from, so a
    /// stat added to one branch needs the same pair in the other branch.
    /// </summary>
    private void OnApplicationPause(bool value)
    {
        if(value) {
            Util.endcodeBase64(ref mHP, ref encodeHp);

            Util.endcodeBase64(ref mExpTotal, ref encodeExpTotal);

            Util.endcodeBase64(ref mCoin, ref encodeCoin);

            Util.endcodeBase64(ref mDiamond, ref encodeDiamond);

            Util.endcodeBase64(ref mNumWeaponSlots, ref encodeNumWeaponSlots);

            Util.endcodeBase64(ref mTotalQuestCount, ref encodeTotalQuestCount);

            Util.endcodeBase64(ref mStagePassed, ref encodeStagePassed);
        } else {
            Util.decodeBase64(ref mHP, ref encodeHp);

            Util.decodeBase64(ref mExpTotal, ref encodeExpTotal);

            Util.decodeBase64(ref mCoin, ref encodeCoin);

            Util.decodeBase64(ref mDiamond, ref encodeDiamond);

            Util.decodeBase64(ref mNumWeaponSlots, ref encodeNumWeaponSlots);

            Util.decodeBase64(ref mTotalQuestCount, ref encodeTotalQuestCount);

            Util.decodeBase64(ref mStagePassed, ref encodeStagePassed);
        }
    }

    /// <summary>
    /// The player's character experience level.
    /// </summary>
    public int Level
    {
        get { return mLevel; }
        set { mLevel = value; }
    }
    
    /// <summary>
    /// The player's base health points.
    /// </summary>
    public int BaseHP
    {
        get { return mBaseHp;}
        set { mBaseHp = value; }
    }
    
    /// <summary>
    /// The player's total health points.
    /// </summary>
    public int HP
    {
        get { return mHP; }
        set 
        { 
            mHP = value; 
            // Zero or negative HP is never stored. It falls back to BaseHP, 360 by default, rather
            // than clamping to 0.
            if (mHP <= 0)
            {
                mHP = BaseHP;   
            }
        }
    }
	
	/// <summary>
    /// The player's base mana.
    /// </summary>
    public int BaseMana
    {
        get { return mBaseMana;}
        set { mBaseMana = value; }
    }

    /// <summary>
    /// The player's base attack.
    /// </summary>
    public float Attack
    {
        get { return mAttack; }
        set
        { 
            mAttack = value; 
            // Negative attack is clamped to 0.
            if (mAttack < 0)
            {
                mAttack = 0;
            }
        }
    }

    /// <summary>
    /// The bonus attack, extra attack due to character ability/weapon ability/items. 
    /// </summary>
    public float AttackBonus
    {
        get 
        { 
            if (mCharacter == null)
            {
                return 0;
            }
            return Character.AddAttackPercentage; 
        }
    }
    
    /// <summary>
    /// The base experience required to gain another level after the 2nd level.
    /// </summary>
    public int ExpBase
    {
        get { return mExpBase; }
        set { mExpBase = value; }
    }
    
    /// <summary>
    /// The total experience that has been gained up to present.
    /// </summary>
    public int ExpTotal
    {
        get { return mExpTotal; }
        set 
        { 
            mExpTotal = value;
        }
    }
    
    /// <summary>
    /// The experience required to go to the next level.
    /// </summary>
    public int ExpNeeded
    {
        get 
        {
            return GetExpAtLevel(Level + 1);
        }
    }
    
    /// <summary>
    /// The player's current coins.
    /// </summary>
    public int Coin
    {
        get { return mCoin; }
        set { mCoin = value; }
    }
    
    /// <summary>
    /// The player's current diamonds
    /// </summary>
    public int Diamond
    {
        get { return mDiamond; }
        set { mDiamond = value; }
    }
    
    /// <summary>
    /// The number of slots the player has for the weapons.
    /// </summary>
    public int NumWeaponSlots
    {
        get { return mNumWeaponSlots; }
        set { mNumWeaponSlots = value; }
    }
    
    /// <summary>
    /// The player's current character.
    /// </summary>
    public NinjaCharacter Character
    {
        get { return mCharacter; }
        // The new value must be non-null, because its AddHpPercentage is read below. The first
        // block only matters when a character was already set, and its results are overwritten
        // right after.
        set
        { 
            if (mCharacter != null)
            {
                HP = GetHpAtLevel(Level);
                Attack = GetAttackAtLevel(Level);
            }
            mCharacter = value;
            // Example at level 1 with AddHpPercentage 0.1: GetHpAtLevel gives 360+40=400, the
            // bonus is (int)40, and HP becomes 440. Abs makes a negative percentage add HP as
            // well.
            HP = GetHpAtLevel(Level) + (int)(Mathf.Abs(GetHpAtLevel(Level) * mCharacter.AddHpPercentage));;
            Attack = GetAttackAtLevel(Level) + AttackBonus;
        }
    }

    /// <summary>
    /// All the player's weapons. Includes weapons that the player has bought or received from a shop.
    /// </summary>
    public BetterList<PlayerWeapon> PlayerWeapons 
    { 
        get { return mPlayerWeapons; }
        set {mPlayerWeapons = value;} 
    }
    
    /// <summary>
    /// The player's weapons that are put into use. The player can swtich between weapons that are already in use during gameplay.
    /// </summary>
    public BetterList<PlayerWeapon> WeaponsInUse 
    { 
        get {return mWeaponsInUse;} 
        set {mWeaponsInUse = value;}
    }
    
    /// <summary>
    /// All the player's support items. Includes support items that the player has bought or received from a shop.
    /// </summary>
    public BetterList<PlayerItem> PlayerItems
    { 
        get { return mPlayerItems; }
        set {mPlayerItems = value;} 
    }
    
    /// <summary>
    /// The player's support items that are put into use
    /// </summary>
    public BetterList<PlayerItem> ItemsInUse 
    { 
        get {return mItemsInUse;}
        set {mItemsInUse = value;}
    }
    
    /// <summary>
    /// All the characters the player has unlocked so far.
    /// </summary>
    public BetterList<NinjaCharacter.NinjaIDs> CharactersOwned 
    { 
        get { return mCharactersOwned; }
        set { mCharactersOwned = value; }
    }
    
    /// <summary>
    /// Player's best score.
    /// </summary>
    public int BestScore 
    { 
        get { return mBestScore; }
        set { mBestScore = value; }
    }
	
	public int ScoreMax
    { 
        get { return mScoreMax; }
        set { mScoreMax = value; }
    }

    /// <summary>
    /// Player's best kills record (# enemies killed) in a match (experience match).
    /// </summary>
    public int BestKills 
    { 
        get { return mBestKills; }
        set { mBestKills = value; }
    }

    /// <summary>
    /// Total boss kills in all matches (excluding games/events where the player prematurely ended).
    /// </summary>
    public int TotalBossKills 
    { 
        get { return mTotalBossKills; }
        set { mTotalBossKills = value; }
    }

    /// <summary>
    /// Total coins collected in all matches (including games/events where the player prematurely ended).
    /// </summary>
    public int BestCoinRecord 
    { 
        get { return mBestCoinRecord; }
        set { mBestCoinRecord = value; }
    }

    public int TotalQuestCount 
    { 
        get { return mTotalQuestCount; }
        set { mTotalQuestCount = value; }
    }

    public int StagePassed 
    { 
        get { return mStagePassed; }
        set { mStagePassed = value; }
    }

    public int AddedCoin 
    { 
        get { return addedCoin; }
        set { addedCoin = value; }
    }

    public int AddedDiamond 
    {
        get { return addedDiamond; }
        set { addedDiamond = value; }
    }

    public int AddedExp
    { 
        get { return addedExp; }
        set { addedExp = value; }
    }

    public int KilledBoss 
    { 
        get { return killedBoss; }
        set { killedBoss = value; }
    }

    public int UsedQuest 
    { 
        get { return usedQuest; }
        set { usedQuest = value; }
    }

    public int MyQuests 
    { 
        get { return myQuests; }
        set { myQuests = value; }
    }

    /// <summary>
    /// Loading runs in a coroutine so that each step falls on a later frame than Start.
    /// </summary>
    void Start()
    {
        StartCoroutine(cStart());
    }

    IEnumerator cStart () 
    {
        // Waits one frame before reading Util.utilizer's GameSettings.
        yield return null;

        gameSettings = Util.utilizer.GetComponent<GameSettings>();
        // load game and player settings
        gameSettings.LoadGameSettings();
        // Stats and assets must be loaded before loadPlayerAssets and LevelUp read them below.
        gameSettings.LoadPlayerStats();
        gameSettings.LoadPlayerAssets();

        yield return null;

        // The version check runs as its own coroutine. This coroutine continues without waiting
        // for it.
        StartCoroutine(checkServer());

        yield return null;

        // load player's assets -- weapons and items that were purchased from the shop
        loadPlayerAssets();

        yield return null;

        // level up for max weapon slots
        LevelUp (0);
    }

    private void uploadDataToServer()
    {
        // A logged-in Facebook user syncs through FBManager. Otherwise the player is treated as a
        // guest.
        if(FB.IsLoggedIn) {
            if(Util.checkNetwork(null)) {
                FBManager.inst.getDataFacebook();
            }
        } else {
            // login by guest 
            string oldPid = gameSettings.GetPlayerID();
            // With no saved player ID, the guest gets the placeholder ID "registry" and a default
            // name and avatar before the upload.
            if(oldPid == null || oldPid.Length <= 0) {
                oldPid = "registry";
                gameSettings.SavePlayerBaseInfo(oldPid, "Guest", "http://images.example/avatars/default_512.png");
            }
            if(Util.checkNetwork(null))
                Util.updateUserInfo(true, null, string.Empty);
        }

        StartCoroutine(waitLoading());
    }

    /// <summary>
    /// Ensures the default weapon and default character are owned, then pushes the saved weapon,
    /// character and item state onto the scene objects.
    /// </summary>
    private void loadPlayerAssets()
    {
        // check for default weapons, if the player doesn't have them, add them to the collection
        bool addDefaultWeapon = true;

        GameObject weapon_default = Util.utilizer.weaponPackage.GetWeapon(this.defaultWeaponID, BaseItem.ItemTypes.AllyWeapon);

        for (int i = 0; i < PlayerWeapons.size; i ++ ) 
        {
            if (PlayerWeapons[i].ID == this.defaultWeaponID) 
            {
                addDefaultWeapon = false;
                break;
            }
        }

        // When the default weapon is missing, the in-use list is cleared first, so
        // UpdatePlayerWeapons can place the default weapon into a free slot.
        if(addDefaultWeapon) {
            WeaponsInUse.Clear();
            UpdatePlayerWeapons(weapon_default);
        } else {
            updateAllPlayerWeapons();
        }

        if(CharactersOwned.size > 0)
        {
            updatePlayerCharactersOwned();
        }
        else
        {
            AddPlayerCharacter(this.defaultCharacter);
        }

        updateAllPlayerItems();
    }

    IEnumerator waitLoading () 
    {
        yield return new WaitForSeconds(2);

    }

    #region Player Stats

    /// <summary>
    /// Adds experience to the player and raises the level as long as the total experience reaches the next level.
    /// </summary>
    /// <param name="expAdded">how much experience is gained from this level up.</param>
    public void LevelUp(int expAdded = 0)
    {
        if (levelingInProcess == false)
        {
            levelingInProcess = true;
            Level = 1;
        }

        // Negative experience is ignored and adds nothing.
        if (expAdded < 0)
        {
            return;
        }

        this.ExpTotal += expAdded;
            
        if (this.ExpTotal >= ExpNeeded)
        {
            Level += 1;
            LevelUp(0);
        }
        else
        {
            // Character must already be set here, because its AddHpPercentage is read without a
            // null check.
            HP = GetHpAtLevel(Level) + (int)(Mathf.Abs(GetHpAtLevel(Level) * Character.AddHpPercentage));;
            Attack = GetAttackAtLevel(Level) + AttackBonus;
            levelingInProcess = false;
        }
    }

    /// <summary>
    /// Gets the required experience for a particular player character level.
    /// The required experience for level n is: [ExpBase*(n-1) * (1+1/(1+(n-1+1/expFactorA)*expFactorB))^(n-1-1)]
    /// Level 1 returns 0 because no experience is needed.
    /// </summary>
    /// <param name="level">the level</param>
    /// <returns></returns>
    public int GetExpAtLevel(int level)
    {
        // Level 1 or below needs no experience.
        if (level <= 1)
        {
            return 0;
        }
        // Example: level 2 gives 150*1*x^0 = 150. For level 3, (2+100)*0.05 = 5.1, so x = 1+1/6.1
        // ≈ 1.1639, and 150*2*1.1639 truncates to 349. The result is a threshold on ExpTotal,
        // which is compared directly against it.
        return (int)(ExpBase * (level-1) * Mathf.Pow(1 + 1/(1+(level-1+1/expFactorA) * expFactorB), level-1-1));
    }

    /// <summary>
    /// Gets the total health points at a particular level, whether player has levelled up yet or not.
    /// </summary>
    /// <param name="level">The level to get the total health</param>
    /// <returns></returns>
    public int GetHpAtLevel(int level)
    {
        // Example: level 5 gives 360 + 5*40 = 560.
        return BaseHP + level*hpFactor;
    }
    /// <summary>
    /// Gets the total attack points at a particular level, whether player has levelled up yet or not.
    /// </summary>
    /// <param name="level">The level to get the total attack points</param>
    /// <returns></returns>
    public float GetAttackAtLevel(int level)
    {
        // Example: level 5 gives 1 + 5*0.02 = 1.1.
        return mBaseAttack + level * this.attackFactor;
    }
    #endregion

    #region Handle Assets in Scene

    /// <summary>
    /// Copies each owned weapon's saved bonus stats and level onto its scene object. Then it syncs
    /// the in-use copies and marks the weapons owned. Every owned ID must exist in the weapon
    /// package as an ally weapon.
    /// </summary>
    public void updateAllPlayerWeapons()
    {
        for (int i = 0; i < PlayerWeapons.size; i ++)
        {
            GameObject weapon = Util.utilizer.weaponPackage.GetWeapon(PlayerWeapons[i].ID, BaseItem.ItemTypes.AllyWeapon);
            weapon.GetComponent<BaseWeapon>().SetStats(PlayerWeapons[i].BonusStats);
            weapon.GetComponent<BaseWeapon>().LevelUp(PlayerWeapons[i].Level);
        }
        updateWeaponsOwned();
    }

    /// <summary>
    /// First pushes saved stock onto the scene items. Then it rebuilds PlayerItems with one entry
    /// per item in the package, in package order, including items with zero stock. The rebuilt list
    /// is saved.
    /// </summary>
    private void updateAllPlayerItems()
    {
        BetterList<PlayerItem> listItems = new BetterList<PlayerItem>();

        for (int i = 0; i < PlayerItems.size; i ++)
        {
            GameObject itemObj = Util.utilizer.itemPackage.GetItem(PlayerItems[i].ID);
            itemObj.GetComponent<BaseSupportItem>().Stock = PlayerItems[i].CurrentInStock;
        }

        for (int i = 0; i < Util.utilizer.itemPackage.Items.Length; i++) {
            PlayerItem item = (PlayerItem)ScriptableObject.CreateInstance("PlayerItem");
            item.ID = Util.utilizer.itemPackage.Items[i].GetComponent<BaseSupportItem>().ItemID;
            item.CurrentInStock = Util.utilizer.itemPackage.Items[i].GetComponent<BaseSupportItem>().Stock;
            listItems.Add(item);
        }

        PlayerItems = listItems;
        
        gameSettings = Util.utilizer.GetComponent<GameSettings>();
        gameSettings.SaveItems();
    }

    /// <summary>
    /// Updates the player weapons.
    /// </summary>
    /// <param name="weapon">the weapon.</param>
    public void UpdatePlayerWeapons(GameObject weapon )
    {
        bool weaponIsNew = true;

        // The in-use list receives this new instance, not the entry stored in PlayerWeapons. The
        // two copies are kept in step by ID in updateWeaponsOwned.
        PlayerWeapon newWeapon = (PlayerWeapon)ScriptableObject.CreateInstance("PlayerWeapon");
        newWeapon.ID = weapon.GetComponent<BaseWeapon>().weaponId;
        newWeapon.Level = weapon.GetComponent<BaseWeapon>().Level;
        newWeapon.BonusStats = weapon.GetComponent<BaseWeapon>().BonusStats;

        for (int i = 0; i < PlayerWeapons.size; i ++)
        {
            if (PlayerWeapons[i].ID == weapon.GetComponent<BaseWeapon>().weaponId)
            {
                weaponIsNew = false;
                PlayerWeapons[i].Level = weapon.GetComponent<BaseWeapon>().Level;
                PlayerWeapons[i].BonusStats = weapon.GetComponent<BaseWeapon>().BonusStats;
            }
        }
        // Only a first-time purchase sets the scene weapon to level 1 and marks it owned.
        if (weaponIsNew)
        {
            PlayerWeapons.Add(newWeapon);
            weapon.GetComponent<BaseWeapon>().LevelUp(1);
            weapon.GetComponent<BaseWeapon>().PlayerOwned = true;
        }
        
        
        // put the new weapon in use automatically, if there are enough slots
        if (PlayerWeapons.size <= NumWeaponSlots && WeaponsInUse.size < PlayerWeapons.size)
        {
            WeaponsInUse.Add(newWeapon);
        }
        
        gameSettings =  Util.utilizer.GetComponent<GameSettings>();
        gameSettings.SaveWeapons();
    }

    /// <summary>
    /// Updates the weapons in use: this will remove unavailable weapons and synchronize playerWeapons with weaponsInUse.
    /// </summary>
    private void updateWeaponsOwned()
    {
        for (int i = 0; i < PlayerWeapons.size; i++)
        {
            for (int j = 0; j < WeaponsInUse.size; j++)
            {
                if (WeaponsInUse[j].ID == PlayerWeapons[i].ID)
                {
                    WeaponsInUse[j].Level = PlayerWeapons[i].Level;
                    WeaponsInUse[j].BonusStats = PlayerWeapons[i].BonusStats;
                }
            }
            
            GameObject weapon = Util.utilizer.weaponPackage.GetWeapon(PlayerWeapons[i].ID, BaseItem.ItemTypes.AllyWeapon);
            weapon.GetComponent<BaseWeapon>().PlayerOwned = true;
        }
        
        // Only one trailing entry is dropped per call.
        if (WeaponsInUse.size > NumWeaponSlots)
        {
            WeaponsInUse.RemoveAt(WeaponsInUse.size-1);
        }
    }

    /// <summary>
    /// Updates the weapons in use. If the replacement is already in use, then the current weapon is swtiched out with the replacement.
    /// If the replacement is not already in use, then the replacement takes the position of the current weapon. 
    /// </summary>
    /// <param name="currentWeapon">The current weapon.</param>
    /// <param name="replacement">The replacement weapon.</param>
    public void UpdateWeaponsInUse(PlayerWeapon currentWeapon, PlayerWeapon replacement)
    {
        if (currentWeapon.ID == replacement.ID)
        {
            return;
        }
        int replacementIndex = -1;
        for (int j = 0; j < WeaponsInUse.size; j++)
        {
            if (WeaponsInUse[j].ID == replacement.ID)
            {
                replacementIndex = j;
                break;
            }
        }
            
        for (int i = 0; i < WeaponsInUse.size; i++)
        {
            if (WeaponsInUse[i].ID == currentWeapon.ID)
            {
                WeaponsInUse[i] = replacement;
                if (replacementIndex != -1)
                {
                    WeaponsInUse[replacementIndex] = currentWeapon;
                }

                gameSettings =  Util.utilizer.GetComponent<GameSettings>();
                gameSettings.SaveWeapons();

                return;
            }
        }
    }
    
    /// <summary>
    /// Updates the player items that are used in battle. Adding a new support item automatically restocks already owned support items.
    /// </summary>
    /// <param name="supportItem">The support item being updated.</param>
    /// <param name="quantityAdded">The quantity added.</param>
    /// 
    public void UpdatePlayerItems(GameObject supportItem, int quantityAdded)
    {
        // quantityAdded may be negative when stock is consumed. An item whose stock drops below 1
        // is unequipped below.
        supportItem.GetComponent<BaseSupportItem>().Stock = supportItem.GetComponent<BaseSupportItem>().Stock+quantityAdded;
        
        
        
        bool itemIsNew = true;

        PlayerItem newItem = (PlayerItem)ScriptableObject.CreateInstance("PlayerItem");
        newItem.ID = supportItem.GetComponent<BaseSupportItem>().ItemID;
        newItem.CurrentInStock = supportItem.GetComponent<BaseSupportItem>().Stock;

        for (int i = 0; i < PlayerItems.size; i ++)
        {
            if (PlayerItems[i].ID == supportItem.GetComponent<BaseSupportItem>().ItemID)
            {
                PlayerItems[i].CurrentInStock = supportItem.GetComponent<BaseSupportItem>().Stock;
                break;
            }
        }
        

        for (int i = 0; i < ItemsInUse.size; i ++)
        {
            if (ItemsInUse[i].ID == supportItem.GetComponent<BaseSupportItem>().ItemID)
            {
                itemIsNew = false;
                if(supportItem.GetComponent<BaseSupportItem>().Stock < 1){
					ItemsInUse.RemoveAt(i);
				}
				break;
            }
        }
        // At most 3 support items are equipped at once, and only ones in stock: an enemy's drop, used at once
        // (BaseEnemy.dropItems), left an item the player does not own equipped at 0.
        if (itemIsNew && ItemsInUse.size < 3 && newItem.CurrentInStock > 0)
        {
            ItemsInUse.Add(newItem);
        }

        autoAddItemsInUse();
        
        gameSettings =  Util.utilizer.GetComponent<GameSettings>();
        gameSettings.SaveItems();
    }

    /// <summary>
    /// Fills empty equip slots with items in stock that are not yet equipped, in PlayerItems order.
    /// It recurses while fewer than 3 are equipped and more items are in stock than equipped.
    /// </summary>
    private void autoAddItemsInUse()
    {
		int itemOnStock = 0;
		for(int i = 0; i < PlayerItems.size; i ++){
			if(PlayerItems[i].CurrentInStock > 0){
				++itemOnStock;
			}
		}
		if (ItemsInUse.size < 3 && ItemsInUse.size < itemOnStock){
			itemOnStock = 0;
			for (int i = 0; i < PlayerItems.size; i ++)
	        {
				BaseSupportItem.ItemIDs itemID = PlayerItems[i].ID;
				for (int j = 0; j < ItemsInUse.size; j ++)
		        {
					if(itemID == ItemsInUse[j].ID){
						// (ItemIDs)(-1) serves as a marker for an item that is already equipped,
						// so it is not added twice.
						itemID = (BaseSupportItem.ItemIDs)(-1);
						break;
					}
				}
				if(PlayerItems[i].CurrentInStock > 0){
					++itemOnStock;
					if(itemID != (BaseSupportItem.ItemIDs)(-1) && ItemsInUse.size < 3){
						PlayerItem newItem = (PlayerItem)ScriptableObject.CreateInstance("PlayerItem");
		                newItem.ID = itemID;
		                newItem.CurrentInStock = PlayerItems[i].CurrentInStock;
		                ItemsInUse.Add(newItem);
					}
				}
			}
			if (ItemsInUse.size < 3 && ItemsInUse.size < itemOnStock){
				autoAddItemsInUse();
			}
		}
    }

    /// <summary>
    /// Updates the items in use. If the replacement is already in use, then the current item is swtiched out with the replacement.
    /// If the replacement is not already in use, then the replacement takes the position of the current item. 
    /// </summary>
    /// <param name="currentItem">The current item.</param>
    /// <param name="replacement">The replacement item.</param>
    public void UpdateItemsInUse(PlayerItem currentItem, PlayerItem replacement)
    {
        if (currentItem.ID == replacement.ID)
        {
            return;
        }
        int replacementIndex = -1;
        for (int j = 0; j < ItemsInUse.size; j++)
        {
            if (ItemsInUse[j].ID == replacement.ID)
            {
                replacementIndex = j;
                break;
            }
        }
        for (int i = 0; i < ItemsInUse.size; i++)
        {
            if (ItemsInUse[i].ID == currentItem.ID)
            {
                ItemsInUse[i] = replacement;
                if (replacementIndex != -1)
                {
                    ItemsInUse[replacementIndex] = currentItem;
                }
                gameSettings =  Util.utilizer.GetComponent<GameSettings>();
                gameSettings.SaveItems();                
                return;
            }
        }
    }

    /// <summary>
    /// Removes from player items; for testing purposes only.
    /// </summary>
    /// <param name="itemId">The item identifier.</param>
    public void RemoveFromPlayerItems(BaseSupportItem.ItemIDs itemId)
    {
        // Removes only the first entry with the given ID.
        for (int i = 0; i < PlayerItems.size; i ++)
        {
            if (PlayerItems[i].ID == itemId)
            {
                PlayerItems.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Updates the characters owned from playerData. Automatically toggles PlayerOwned to true for those characters that are currently owned.
    /// </summary>
    public void updatePlayerCharactersOwned()
    {
        for (int i = 0; i < CharactersOwned.size; i ++)
        {
            GameObject character = Util.utilizer.characterPackage.GetCharacter(CharactersOwned[i]);
            character.GetComponent<NinjaCharacter>().PlayerOwned = true;
        }
    }
    /// <summary>
    /// Adds a new playable character. This allows a player to play as this character. Toggles the character's playerOwned status to true.
    /// </summary>
    /// <param name="characterID">The character id.</param>
    public void AddPlayerCharacter(NinjaCharacter.NinjaIDs characterID)
    {
        for (int i = 0; i < CharactersOwned.size; i ++)
        {
            if (characterID == CharactersOwned[i])
            {
                return;
            }
        }
        CharactersOwned.Add(characterID);
        GameObject character = Util.utilizer.characterPackage.GetCharacter(characterID);
        character.GetComponent<NinjaCharacter>().PlayerOwned = true;
        
        // switch character if it's the first character added
        if (CharactersOwned.size == 1)
        {
            Character = character.GetComponent<NinjaCharacter>();
        }
        gameSettings = Util.utilizer.GetComponent<GameSettings>();
        gameSettings.SaveCharacters();          
    }

    /// <summary>
    /// Switches the character and saves the new character.
    /// </summary>
    /// <param name="newCharacter">New character.</param>
    public void SwitchCharacter(NinjaCharacter newCharacter)
    {
        // Character must already be set. Picking the same character again does not save.
        if (newCharacter.NinjaID == Character.NinjaID)
        {
            return;
        }
        this.Character = newCharacter;
        gameSettings.SaveCharacters();          
    }

    /// <summary>
    /// Used to add a slot in the UI when the player levels up, and add a weapon into the use the very first time the slot is unlocked.
    /// </summary>
    public void AddWeaponSlot()
    {
        if (NumWeaponSlots < 3)
        {
            NumWeaponSlots = NumWeaponSlots + 1;
        }
        else
        {
            return;
        }
        gameSettings.SavePlayerProperties();
            
        if (PlayerWeapons.size > WeaponsInUse.size)
        {
            for (int i = 0; i < PlayerWeapons.size; i ++)
            {
                bool addWeapon = true;
                for (int j = 0; j < WeaponsInUse.size; j ++)
                {
                    if (PlayerWeapons[i].ID == WeaponsInUse[j].ID)
                    {
                        addWeapon = false;
                    }
                }
                if (addWeapon)
                {
                    PlayerWeapon score = (PlayerWeapon)ScriptableObject.CreateInstance("PlayerWeapon");
                    score.ID = PlayerWeapons[i].ID;
                    score.Level = PlayerWeapons[i].Level;
                    WeaponsInUse.Add(score);
                    gameSettings.SaveWeapons();
                    break;
                }
            }
        }
    }
    #endregion



    /// <summary>
    /// Checks version in the server is up to date.
    /// </summary>
    IEnumerator checkServer () 
    {
        if(Util.checkNetwork(null)) {
            string url = "https://androidquery.appspot.com/api/market?app=com.belteto.ninjalegend";

            WWW www = new WWW(url);
            yield return www;

            if(www.error == null) {
                // get version from server
                IDictionary response = (IDictionary)MiniJSON.Json.Deserialize(www.text);
                Util.VersionOnStore = response["version"].ToString();
            } else {
                // cannot contact to server
                Util.VersionOnStore = Util.CurrentVersion;
            }
        } else {
            Util.VersionOnStore = Util.CurrentVersion;
        }

        // A build older than the store version never uploads.
        if(Util.compareVersion(Util.CurrentVersion, Util.VersionOnStore) >= 0) {  // compare version on server and client
            // a build newer than the store version uses the test servers
            if(Util.compareVersion(Util.CurrentVersion, Util.VersionOnStore) > 0) {
                Util.BASE_URL = Util.BASE_URL_TEST;
                Util.SERVER_URL = Util.SERVER_TEST;
            }
            uploadDataToServer();
        }
    }
}
