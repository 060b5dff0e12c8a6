/*
 * Saves and restores the player's profile, progress, inventory, settings and a paused quest
 * countdown through Unity PlayerPrefs, partly via the PlayerPrefsX array helpers. Save methods
 * read the shared Util.utilizer.playerData and Util.utilizer objects and write each group under
 * fixed keys. The matching load methods write the values back into those same objects. Many groups
 * are stored as int arrays whose meaning depends only on position, so a save method and its loader
 * must keep the same order. When a key is missing, the loaders either keep the existing field
 * value or use a default.
 */
using UnityEngine;
using System;

public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// Stores the ID through SetPlayerID, so it is saved as an array, while the name and avatar are
    /// saved as plain PlayerPrefs strings.
    /// </summary>
    public void SavePlayerBaseInfo(string playerID, string playerName, string playerAvatar)
    {
        SetPlayerID(playerID);

        PlayerPrefs.SetString("PlayerName", playerName);
        PlayerPrefs.SetString("PlayerAvatar", playerAvatar);
    }


    public void SetPlayerID(string playerID)
    {
        // The ID is saved as a one-element array, and GetPlayerID reads back only element 0.
        PlayerPrefsX.SetStringArray("PlayerID", new string[] { playerID });
    }

    public string GetPlayerID()
    {
        string[] playerID = PlayerPrefsX.GetStringArray("PlayerID");

        // When no ID has been saved, GetStringArray returns an empty array and the method returns
        // an empty string.
        if (playerID.Length > 0)
            return playerID[0];
        else
            return string.Empty;

    }


    public string GetPlayerName()
    {
        return PlayerPrefs.GetString("PlayerName", string.Empty);
    }

    public string GetPlayerAvatar()
    {
        return PlayerPrefs.GetString("PlayerAvatar", string.Empty);
    }


    public void SavePlayerStages()
    {
        // This is a one-element array; LoadPlayerStats reads only index 0 into StagePassed.
        PlayerPrefsX.SetIntArray("StagePassed", new int[]
		   {
			    Util.utilizer.playerData.StagePassed,
		   });
    }


    public void SavePlayerProperties()
    {

        // The positions are fixed: LoadPlayerStats reads index 0 as ExpTotal through index 9 as
        // NumWeaponSlots. A new field must be appended at the end and read at the same index on
        // load.
        PlayerPrefsX.SetIntArray("PlayerProperties", new int[]
		   {
			    Util.utilizer.playerData.ExpTotal,
			    Util.utilizer.playerData.Coin,
			    Util.utilizer.playerData.Diamond,
			    Util.utilizer.playerData.AddedDiamond,
			    Util.utilizer.playerData.AddedCoin,
			    Util.utilizer.playerData.AddedExp,

			    Util.utilizer.playerData.KilledBoss,
			    Util.utilizer.playerData.UsedQuest,
			    Util.utilizer.playerData.MyQuests,
                                        Util.utilizer.playerData.NumWeaponSlots
		   });

        // LoadPlayerStats reads indices 0 to 4 unconditionally; ScoreMax at index 5 is read only
        // when the stored array is long enough.
        PlayerPrefsX.SetIntArray("PlayerRecords", new int[]
                               {
			    Util.utilizer.playerData.BestScore,
			    Util.utilizer.playerData.BestKills,
			    Util.utilizer.playerData.BestCoinRecord,

			    Util.utilizer.playerData.TotalBossKills,
			    Util.utilizer.playerData.TotalQuestCount,
                       	    Util.utilizer.playerData.ScoreMax
		   });

    }

    public void SetTimeSavePlayerProperties()
    {
        // The stamp comes from the culture-dependent DateTime.ToString output. The code removes
        // "/" plus the year, puts the year and a dash in front, and then turns the remaining
        // slashes into dashes, so the final shape depends on the current culture's date format.
        string currYear = DateTime.UtcNow.Year.ToString();
        string timeSavePlayerProperties = DateTime.UtcNow.ToString();
        timeSavePlayerProperties = timeSavePlayerProperties.Replace("/" + currYear, string.Empty);
        timeSavePlayerProperties = currYear + "-" + timeSavePlayerProperties;
        timeSavePlayerProperties = timeSavePlayerProperties.Replace("/", "-");

        PlayerPrefsX.SetStringArray("TimeSavePlayerProperties", new string[] { timeSavePlayerProperties });
    }

    public string GetTimeSavePlayerProperties()
    {
        // This placeholder is returned when no stamp has been saved yet.
        string timeSavePlayerProperties = "0000-00-00 00:00:00";

        if (PlayerPrefsX.GetStringArray("TimeSavePlayerProperties").Length > 0)
            timeSavePlayerProperties = PlayerPrefsX.GetStringArray("TimeSavePlayerProperties")[0];

        return timeSavePlayerProperties;
    }

    public void SaveNotifications()
    {
        PlayerPrefs.SetInt("NumNewShopWeapons", Util.utilizer.playerData.NumNewShopWeapons);
        PlayerPrefs.SetInt("NumNewEventWeapons", Util.utilizer.playerData.NumNewEventWeapons);
    }

    public void SaveWeapons()
    {
        // These three lists run in parallel: entry i of each belongs to the same weapon, and
        // LoadPlayerAssets matches them by index.
        BetterList<int> weaponIDs = new BetterList<int>();
        BetterList<int> weaponLevels = new BetterList<int>();
        BetterList<String> weaponStats = new BetterList<String>();

        for (int i = 0; i < Util.utilizer.playerData.PlayerWeapons.size; i++)
        {
            weaponIDs.Add((int)Util.utilizer.playerData.PlayerWeapons[i].ID);
            weaponLevels.Add(Util.utilizer.playerData.PlayerWeapons[i].Level);

            string statsString = string.Empty;
            // Every stat gets a comma after it, including the last one, so stats 3 and 5 become
            // "3,5,". The loader splits with RemoveEmptyEntries, which drops the empty trailing
            // piece.
            for (int j = 0; j < Util.utilizer.playerData.PlayerWeapons[i].BonusStats.Length; j++)
            {
                statsString += Util.utilizer.playerData.PlayerWeapons[i].BonusStats[j];
                if (j < Util.utilizer.playerData.PlayerWeapons[i].BonusStats.Length)
                {
                    statsString += ",";
                }

            }
            weaponStats.Add(statsString);
        }

        // When the player owns no weapons, nothing is written, and the three keys keep whatever
        // they held before.
        if (weaponIDs.size > 0)
        {
            PlayerPrefsX.SetIntArray("PlayerWeaponIDs", weaponIDs.ToArray());
            PlayerPrefsX.SetIntArray("PlayerWeaponLevels", weaponLevels.ToArray());
            PlayerPrefsX.SetStringArray("PlayerWeaponStats", weaponStats.ToArray());
        }




        // Save Current WeaponInUse   
        BetterList<int> weaponInUseIDs = new BetterList<int>();

        // Only IDs are stored for weapons in use; on load they are rebuilt as fresh PlayerWeapon
        // instances that carry no level or stats.
        for (int i = 0; i < Util.utilizer.playerData.WeaponsInUse.size; i++)
        {
            weaponInUseIDs.Add((int)Util.utilizer.playerData.WeaponsInUse[i].ID);
        }

        if (weaponInUseIDs.size > 0)
        {
            PlayerPrefsX.SetIntArray("PlayerWeaponInUse", weaponInUseIDs.ToArray());
        }

    }

    public void SaveItems()
    {
        // Save item and its number in stock to player prefs
        BetterList<int> itemIDs = new BetterList<int>();
        BetterList<int> itemStocks = new BetterList<int>();

        // IDs and stock counts are stored as parallel arrays matched by index, and both are
        // written only when at least one item exists.
        for (int i = 0; i < Util.utilizer.playerData.PlayerItems.size; i++)
        {
            itemIDs.Add((int)Util.utilizer.playerData.PlayerItems[i].ID);
            itemStocks.Add(Util.utilizer.playerData.PlayerItems[i].CurrentInStock);
        }

        if (itemIDs.size > 0)
        {
            PlayerPrefsX.SetIntArray("PlayerItemIDs", itemIDs.ToArray());
            PlayerPrefsX.SetIntArray("PlayerItemStock", itemStocks.ToArray());
        }


        // Save value of item-in-use list in player pref
        BetterList<int> itemInUseIDs = new BetterList<int>();

        for (int i = 0; i < Util.utilizer.playerData.ItemsInUse.size; i++)
        {
            itemInUseIDs.Add((int)Util.utilizer.playerData.ItemsInUse[i].ID);
        }

        // Written even when empty, so items used up are not put back in use at the next load.
        PlayerPrefsX.SetIntArray("PlayerItemsInUse", itemInUseIDs.ToArray());

    }


    public void SaveCharacters()
    {
        // Save Owned Character IDs
        BetterList<int> characterIds = new BetterList<int>();

        // The owned-character list is written even when it is empty, so an empty list replaces the
        // earlier stored one.
        for (int i = 0; i < Util.utilizer.playerData.CharactersOwned.size; i++)
        {
            characterIds.Add((int)Util.utilizer.playerData.CharactersOwned[i]);
        }
        PlayerPrefsX.SetIntArray("PlayerCharacterIDs", characterIds.ToArray());

        //Save Current Character ID
        PlayerPrefsX.SetIntArray("CharacterID", new int[] { (int)Util.utilizer.playerData.Character.NinjaID });
    }

    public void SaveGameSettings()
    {
        // The weather flag is the current active state of the Ambient object, not a separate
        // setting field.
        PlayerPrefsX.SetBool("WeatherOn", Util.utilizer.Ambient.activeSelf);
        PlayerPrefs.SetFloat("SoundSize", Util.utilizer.soundSize);
        PlayerPrefs.SetFloat("MusicSize", Util.utilizer.musicSize);
        PlayerPrefs.SetString("Language", Util.utilizer.Language);

    }

    public void SavePlayerTutorials()
    {
        PlayerPrefsX.SetBool("TutBattleDone", Util.utilizer.playerData.TutBattleDone);
        PlayerPrefsX.SetBool("TutShopWeaponDone", Util.utilizer.playerData.TutShopWeaponDone);
        PlayerPrefsX.SetBool("TutWeaponRateDone", Util.utilizer.playerData.TutWeaponRateDone);
        PlayerPrefsX.SetBool("TutSkillDone", Util.utilizer.playerData.TutSkillDone);
        PlayerPrefsX.SetBool("TutLockedWeaponSlotDone", Util.utilizer.playerData.TutLockedWeaponSlotDone);
        PlayerPrefsX.SetBool("TutShoppingDone", Util.utilizer.playerData.TutShoppingDone);
        PlayerPrefsX.SetBool("TutBattleMaxItemDone", Util.utilizer.playerData.TutBattleMaxItemDone);
        PlayerPrefsX.SetBool("TutResetStatsDone", Util.utilizer.playerData.TutResetStatsDone);
    }


    /// <summary>
    /// Restores tutorial flags, counters, records, stage progress and notification counts. A
    /// tutorial flag that was never saved loads as false, and every other field keeps its current
    /// value when its key is missing.
    /// </summary>
    public void LoadPlayerStats()
    {
        //Load Player Tutorials
        Util.utilizer.playerData.TutBattleDone = PlayerPrefsX.GetBool("TutBattleDone", false);
        Util.utilizer.playerData.TutShopWeaponDone = PlayerPrefsX.GetBool("TutShopWeaponDone", false);
        Util.utilizer.playerData.TutWeaponRateDone = PlayerPrefsX.GetBool("TutWeaponRateDone", false);
        Util.utilizer.playerData.TutSkillDone = PlayerPrefsX.GetBool("TutSkillDone", false);
        Util.utilizer.playerData.TutBattleMaxItemDone = PlayerPrefsX.GetBool("TutBattleMaxItemDone", false);
        Util.utilizer.playerData.TutLockedWeaponSlotDone = PlayerPrefsX.GetBool("TutLockedWeaponSlotDone", false);
        Util.utilizer.playerData.TutShoppingDone = PlayerPrefsX.GetBool("TutShoppingDone", false);
        Util.utilizer.playerData.TutResetStatsDone = PlayerPrefsX.GetBool("TutResetStatsDone", false);

        //Load Player Properties
        int[] playerProperties = PlayerPrefsX.GetIntArray("PlayerProperties");

        // A non-empty array must hold at least 10 entries, because indices 0 to 9 are read without
        // any further length check.
        if (playerProperties.Length > 0)
        {
            Util.utilizer.playerData.ExpTotal = playerProperties[0];
            Util.utilizer.playerData.Coin = playerProperties[1];
            Util.utilizer.playerData.Diamond = playerProperties[2];
            Util.utilizer.playerData.AddedDiamond = playerProperties[3];
            Util.utilizer.playerData.AddedCoin = playerProperties[4];
            Util.utilizer.playerData.AddedExp = playerProperties[5];
            Util.utilizer.playerData.KilledBoss = playerProperties[6];
            Util.utilizer.playerData.UsedQuest = playerProperties[7];
            Util.utilizer.playerData.MyQuests = playerProperties[8];
            Util.utilizer.playerData.NumWeaponSlots = playerProperties[9];
        }

        int[] playerRecords = PlayerPrefsX.GetIntArray("PlayerRecords");

        if (playerRecords.Length > 0)
        {
            Util.utilizer.playerData.BestScore = playerRecords[0];
            Util.utilizer.playerData.BestKills = playerRecords[1];
            Util.utilizer.playerData.BestCoinRecord = playerRecords[2];

            Util.utilizer.playerData.TotalBossKills = playerRecords[3];
            Util.utilizer.playerData.TotalQuestCount = playerRecords[4];

            // An array of exactly five entries loads ScoreMax as 0 rather than keeping the current
            // value.
            if (playerRecords.Length > 5)
                Util.utilizer.playerData.ScoreMax = playerRecords[5];
            else
                Util.utilizer.playerData.ScoreMax = 0;
        }


        // A missing key leaves StagePassed unchanged.
        int[] stagePassed = PlayerPrefsX.GetIntArray("StagePassed");
        if (stagePassed.Length > 0)
        {
            Util.utilizer.playerData.StagePassed = stagePassed[0];
        }

        // Notification counts default to 0 when never saved.
        Util.utilizer.playerData.NumNewShopWeapons = PlayerPrefs.GetInt("NumNewShopWeapons", 0);
        Util.utilizer.playerData.NumNewEventWeapons = PlayerPrefs.GetInt("NumNewEventWeapons", 0);
    }


    public void LoadPlayerAssets()
    {

        // These empty initial arrays are replaced straight away by the PlayerPrefsX reads.
        int[] weaponIDs = new int[] { };
        int[] weaponLevels = new int[] { };
        string[] weaponStats = new string[] { };

        //Load Owned Weapons
        weaponIDs = PlayerPrefsX.GetIntArray("PlayerWeaponIDs");
        weaponLevels = PlayerPrefsX.GetIntArray("PlayerWeaponLevels");
        weaponStats = PlayerPrefsX.GetStringArray("PlayerWeaponStats");

        Util.utilizer.playerData.PlayerWeapons.Clear();
        // The weapon ID array sets the count. The levels array must be at least as long, because
        // weaponLevels[i] is read without a check, while a missing stats entry just leaves
        // BonusStats untouched.
        for (int i = 0; i < weaponIDs.Length; i++)
        {
            PlayerWeapon playerWeapon = ScriptableObject.CreateInstance("PlayerWeapon") as PlayerWeapon;
            playerWeapon.ID = (BaseWeapon.WeaponID)weaponIDs[i];
            playerWeapon.Level = weaponLevels[i];

            if (i < weaponStats.Length)
            {
                // For "3,5," the split gives {"3","5"}, so BonusStats[0]=3 and BonusStats[1]=5.
                // BonusStats must already hold at least as many slots as stored values.
                string[] bonusStatStringArray = weaponStats[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < bonusStatStringArray.Length; j++)
                {
                    playerWeapon.BonusStats[j] = Convert.ToInt32(bonusStatStringArray[j]);
                }
            }
            Util.utilizer.playerData.PlayerWeapons.Add(playerWeapon);
        }




        int[] itemIDs = new int[] { };
        int[] itemStocks = new int[] { };

        //Load Owned  Items
        itemIDs = PlayerPrefsX.GetIntArray("PlayerItemIDs");
        itemStocks = PlayerPrefsX.GetIntArray("PlayerItemStock");

        // Items are rebuilt from the parallel ID and stock arrays, so itemStocks must have an
        // entry for every ID.
        Util.utilizer.playerData.PlayerItems.Clear();
        for (int i = 0; i < itemIDs.Length; i++)
        {
            PlayerItem playerItem = ScriptableObject.CreateInstance("PlayerItem") as PlayerItem;
            playerItem.ID = (BaseSupportItem.ItemIDs)itemIDs[i];
            playerItem.CurrentInStock = itemStocks[i];

            Util.utilizer.playerData.PlayerItems.Add(playerItem);
        }



        // Weapons in use are new instances that carry only an ID, separate from the objects in
        // PlayerWeapons.
        int[] weaponsInUseIDs = PlayerPrefsX.GetIntArray("PlayerWeaponInUse");
        Util.utilizer.playerData.WeaponsInUse.Clear();
        for (int i = 0; i < weaponsInUseIDs.Length; i++)
        {
            PlayerWeapon weaponInUse = ScriptableObject.CreateInstance("PlayerWeapon") as PlayerWeapon;
            weaponInUse.ID = (BaseWeapon.WeaponID)weaponsInUseIDs[i];
            Util.utilizer.playerData.WeaponsInUse.Add(weaponInUse);
        }


        // Load Current Item In Use
        int[] itemUsedIDs = PlayerPrefsX.GetIntArray("PlayerItemsInUse");

        // An empty stored array clears the in-use list. SaveItems writes this key even when it is
        // empty, so the cleared state survives a reload.
        Util.utilizer.playerData.ItemsInUse.Clear();
        for (int i = 0; i < itemUsedIDs.Length; i++)
        {
            PlayerItem itemInUse = ScriptableObject.CreateInstance("PlayerItem") as PlayerItem;
            itemInUse.ID = (BaseSupportItem.ItemIDs)itemUsedIDs[i];
            Util.utilizer.playerData.ItemsInUse.Add(itemInUse);
        }


        //Load Owned Characters
        int[] characterIDs = new int[] { };

        characterIDs = PlayerPrefsX.GetIntArray("PlayerCharacterIDs");
        // Stored ints are cast back to NinjaIDs; any value that was saved is accepted without
        // checking it.
        Util.utilizer.playerData.CharactersOwned.Clear();
        for (int i = 0; i < characterIDs.Length; i++)
        {
            Util.utilizer.playerData.CharactersOwned.Add((NinjaCharacter.NinjaIDs)characterIDs[i]);
        }

        //Load Current Character
        int[] characterID = new int[] { (int)Util.utilizer.playerData.defaultCharacter };
        // The code starts from defaultCharacter and replaces it with the stored ID only when one
        // exists.
        if (PlayerPrefsX.GetIntArray("CharacterID").Length > 0)
            characterID[0] = PlayerPrefsX.GetIntArray("CharacterID")[0];

        // The chosen ID is resolved through characterPackage, and the NinjaCharacter component on
        // the result becomes the active character.
        NinjaCharacter currentCharacter = Util.utilizer.characterPackage.GetCharacter((NinjaCharacter.NinjaIDs)characterID[0]).GetComponent<NinjaCharacter>();
        Util.utilizer.playerData.Character = currentCharacter;


    }


    public void LoadGameSettings()
    {
        // Weather defaults to on when it has never been saved.
        bool weatherOn = PlayerPrefsX.GetBool("WeatherOn", true);
        Util.utilizer.DisplayWeather(weatherOn);

        // Missing sound and music values fall back to the values already in memory, so those
        // values act as the defaults.
        Util.utilizer.soundSize = PlayerPrefs.GetFloat("SoundSize", Util.utilizer.soundSize);
        Util.utilizer.musicSize = PlayerPrefs.GetFloat("MusicSize", Util.utilizer.musicSize);

        Util.utilizer.Language = PlayerPrefs.GetString("Language", LanguageManager.Instance.GetSystemLanguage());

        // A stored empty string also falls back to the system language, not only a missing key.
        if (Util.utilizer.Language == string.Empty)
            Util.utilizer.Language = LanguageManager.Instance.GetSystemLanguage();


        // The resolved values are written straight back, so the defaults chosen here become stored
        // values. The weather flag is read from the Ambient state as it stands after
        // DisplayWeather ran.
        SaveGameSettings();
        LanguageManager.Instance.ChangeLanguage(Util.utilizer.Language);
    }

    public void SaveTimeQuestPause(string timeText)
    {
        // The text is expected as "mm:ss". For "20:00", -1 is stored as the counted value and no
        // pause stamp is written.
        if (!timeText.Equals("20:00"))
        {
            string[] m_Time = timeText.Split(':');
            // Stores the seconds already counted, not the seconds left: "15:30" means 930 seconds
            // left, so the value is COUNTDOWN_SECONDS minus 930.
            int second = MainMenu.COUNTDOWN_SECONDS - (Convert.ToInt32(m_Time[0]) * 60 + Convert.ToInt32(m_Time[1]));

            // The pause moment is stored as a local DateTime in ToBinary form so FromBinary can
            // restore it exactly.
            PlayerPrefsX.SetStringArray("TimeQuestPause", new string[] { DateTime.Now.ToBinary().ToString() });
            PlayerPrefsX.SetIntArray("TimeCounting", new int[] { second });
        }
        else
        {
            PlayerPrefsX.SetIntArray("TimeCounting", new int[] { -1 });
        }
    }

    /// <summary>
    /// Returns the seconds counted before the pause plus the real seconds since the pause. It
    /// returns 0 when the stored count is -1 or missing.
    /// </summary>
    public int GetTimeQuestPause()
    {
        int[] secondArray = PlayerPrefsX.GetIntArray("TimeCounting");
        int second = -1;

        if (secondArray.Length <= 0)
        {
            second = -1;
        }
        else
        {
            second = secondArray[0];
        }

        if (second >= 0)
        {
            string[] timeQuestPauseString = new string[] { string.Empty };
            timeQuestPauseString = PlayerPrefsX.GetStringArray("TimeQuestPause");

            DateTime timeQuestPause = DateTime.Now;
            // Without a stored stamp, the pause time is taken as now, so only the stored count is
            // returned.
            if (timeQuestPauseString.Length > 0)
                timeQuestPause = DateTime.FromBinary(Convert.ToInt64((timeQuestPauseString[0])));

            // With 300 stored seconds and a pause 120 seconds ago, the result is 420.
            int timeTotal = (int)DateTime.Now.Subtract(timeQuestPause).TotalSeconds;

            return timeTotal + second;
        }

        return 0;
    }
}
