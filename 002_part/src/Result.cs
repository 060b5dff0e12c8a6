/*
 * Shows the end-of-battle results screen. It fills the stat labels, animates the level bar from
 * the pre-battle experience to the new total, and plays a level-up effect for each level crossed.
 * Start finds the widgets and launches cCalculateExp, which parses the JSON in events after a
 * short pause. The bar animation then chains itself level by level and ends by calling runEvent.
 * runEvent applies bonus events (an EXP bonus reruns cCalculateExp with isRunEvent set, while coin
 * bonuses are applied by showEvents), then shows newly unlocked weapons in a popup, sometimes
 * after a user-info update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Result : BasicScreen
{
	/// <summary>
	/// Event ids compared with the event_id field of each parsed event; EVENT_COIN is applied in
	/// showEvents and EVENT_EXP in runEvent.
	/// </summary>
	const int EVENT_COIN = 1;
	const int EVENT_EXP = 2;
	public GameObject panel;
	GameObject btnDone;
	GameObject btnFacebook;
	GameObject btnTwitter;
	GameObject btnLine;
	GameObject btnMail;
	GameObject txtKills;
	GameObject txtBosses;
	GameObject txtCoin;
	GameObject txtDiamond;
	GameObject txtTotalScore;
	GameObject txtLevel;
	GameObject pbLevelProgress;
	UILabel txtExp;

	GameObject pUnlockedItemsResource;
	public GameObject ShopWeaponResource;
	public GameObject UnlockedPanel;
	public GameObject HpField, TxtCurrentHp, TxtPreviousHp, SprtArrow;
	public GameObject EventGroup, Event1, Event2;
	public GameObject EventContent1, EventContent2;
	public GameObject TypeEvent1;

	public GameObject LevelUpEffects, SprtLevelUp, SprtLevelProgressWhite, SprtLevelUpWhite, LevelUpText;
	AudioClip levelUpSound;

	/// <summary>
	/// Level before this screen's LevelUp(0) call; cInterpolateExpProgress increments it once per
	/// animated level-up until it reaches playerData.Level.
	/// </summary>
	int previousLevel;
	/// <summary>
	/// Fraction of the new level already filled, used as the final target of the bar animation.
	/// </summary>
	float currentSliderValue;
	int numLevelsIncreased;

	int mTotalScore = 0;

	/// <summary>
	/// Seconds that cCalculateExp scales by bar distance and divides by numLevelsIncreased + 2 to
	/// get each bar segment's duration.
	/// </summary>
	float totalLevelUpAnimationTime = 5f;
	/// <summary>
	/// Weapons unlocked by the levels gained and not yet owned; collected in cCalculateExp and
	/// handed to the popup by showUnlockedItems.
	/// </summary>
	List<GameObject> unlockedWeapons = new List<GameObject>();

	[HideInInspector]
	public int diamond_old = -9999;

	/// <summary>
	/// Start reads these to fill the labels and compute the experience animation, so they need
	/// their values before the first frame.
	/// </summary>
	[HideInInspector]
	public int ExpGained = 0, Kills = 0, Bosses = 0, Coin = 0, Diamond = 0, Score = 0;

	/// <summary>
	/// Raw JSON holding a dat list of objects with event_id and value fields; it is parsed in
	/// cCalculateExp.
	/// </summary>
	[HideInInspector]
	public string events = string.Empty;

	IList eventsData = new ArrayList();
	/// <summary>
	/// Nesting counter for runEvent: showEvents runs only when the counter goes from 0 to 1, and
	/// the unlocked-items step runs only when it returns to 0.
	/// </summary>
	int countRepeat = 0;

	#region getter/setter

	private string encodeExpGained;
	private string encodeKills;
	private string encodeBosses;
	private string encodeCoin;
	private string encodeDiamond;
	private string encodeScore;

	/// <summary>
	/// When the app pauses, each stat is passed by reference with its matching string field to
	/// Util.endcodeBase64; on resume the same pairs go to Util.decodeBase64.
	/// </summary>
	void OnApplicationPause(bool value)
	{
		if (value) {
			Util.endcodeBase64(ref Kills, ref encodeKills);
			Util.endcodeBase64(ref ExpGained, ref encodeExpGained);
			Util.endcodeBase64(ref Bosses, ref encodeBosses);
			Util.endcodeBase64(ref Coin, ref encodeCoin);
			Util.endcodeBase64(ref Diamond, ref encodeDiamond);
			Util.endcodeBase64(ref Score, ref encodeScore);
		} else {
			Util.decodeBase64(ref Kills, ref encodeKills);
			Util.decodeBase64(ref ExpGained, ref encodeExpGained);
			Util.decodeBase64(ref Bosses, ref encodeBosses);
			Util.decodeBase64(ref Coin, ref encodeCoin);
			Util.decodeBase64(ref Diamond, ref encodeDiamond);
			Util.decodeBase64(ref Score, ref encodeScore);
		}
	}

	/// <summary>
	/// Replaces any previous event JSON with e; cCalculateExp reads it after its pause.
	/// </summary>
	public void setEvents(string e)
	{
		events = string.Empty;
		events += e;
	}
	#endregion

	static Dictionary<string, int> lq;
    // Use this for initialization
    void Start ()
    {
		// Hides the screen cover after 1.2 seconds, running alongside the rest of Start.
		StartCoroutine("cStart");
        Init();

        Util.utilizer.hideInfoBar();

        // Widgets must be found before the slider reset, listener and stats below, since those use
        // the fields set here.
        getWidgets();
        pbLevelProgress.GetComponent<UISlider>().value = 0.0f;
        setEventListeners();
        setStats();

        // Passing false means the bar animation calls runEvent when it finishes.
        StartCoroutine(cCalculateExp(false));
    }

	IEnumerator cStart()
	{
		
		yield return new WaitForSeconds(1.2f);
		Util.utilizer.hideScreenCover();
	}

    private void getWidgets()
    {
        btnDone = Util.utilizer.FindChildByName(this.transform, "BtnDone").gameObject;
        txtKills = Util.utilizer.FindChildByName(this.transform, "TxtKills").gameObject;
        txtBosses = Util.utilizer.FindChildByName(this.transform, "TxtBoss").gameObject;
        txtCoin = Util.utilizer.FindChildByName(this.transform, "TxtCoins").gameObject;
        txtDiamond = Util.utilizer.FindChildByName(this.transform, "TxtDiamonds").gameObject;
        txtTotalScore = Util.utilizer.FindChildByName(this.transform, "TxtTotalScore").gameObject;

        txtLevel = Util.utilizer.FindChildByName(this.transform, "TxtLevel").gameObject;
        pbLevelProgress = Util.utilizer.FindChildByName(this.transform, "PbLevelProgress").gameObject;

        // The popup prefab is loaded once and kept in the field.
        if(pUnlockedItemsResource == null)
        {
            pUnlockedItemsResource = (GameObject)Resources.Load("Prefabs/Popup/pUnlockedItems");
        }

        txtExp = Util.utilizer.FindChildByName(this.transform, "TxtExp").GetComponent<UILabel>();

        // Both HP labels start with the current HP, and the current one is animated per level
        // later. The arrow is placed 20 units right of the previous label's printed width, and the
        // current label 20 units right of the arrow: a previous label at x 0 with width 40 puts
        // the arrow at 60, and an arrow 30 wide puts the current label at 110.
        if(TxtPreviousHp != null)
        {
            TxtPreviousHp.GetComponent<UILabel>().text = Util.utilizer.playerData.HP.ToString();
            TxtCurrentHp.GetComponent<UILabel>().text = Util.utilizer.playerData.HP.ToString();
            
            Vector3 arrow = SprtArrow.transform.localPosition;
            arrow.x = TxtPreviousHp.transform.localPosition.x + TxtPreviousHp.GetComponent<UILabel>().printedSize.x + 20;
            SprtArrow.transform.localPosition = arrow;

            Vector3 hpCurr = TxtCurrentHp.transform.localPosition;
            hpCurr.x = SprtArrow.transform.localPosition.x + SprtArrow.GetComponent<UISprite>().width + 20;
            TxtCurrentHp.transform.localPosition = hpCurr;
        }
    }

    private void setEventListeners()
    {
        UIEventListener.Get(btnDone.gameObject).onClick += OnDoneClick;
    }

    private void setStats()
    {
        txtKills.GetComponent<UILabel>().text = Kills.ToString();
        txtBosses.GetComponent<UILabel>().text = Bosses.ToString();
        txtCoin.GetComponent<UILabel>().text = Coin.ToString();
        txtDiamond.GetComponent<UILabel>().text = Diamond.ToString();
        txtTotalScore.GetComponent<UILabel>().text = Score.ToString();
    }

    IEnumerator cCalculateExp(bool isRunEvent)
    {
        // Read before LevelUp(0) so the difference afterwards counts the levels gained.
        previousLevel = Util.utilizer.playerData.Level;

		// Experience before this battle's gain, measured from the start of the current level. At
		// level 3, with levels starting at 100 and 200, ExpTotal 180 and ExpGained 50 give 130,
		// which is 30 into the level and a starting slider value of 0.3.
		int previousExp = Util.utilizer.playerData.ExpTotal - ExpGained;
        int previousLevelExp = Mathf.Abs(previousExp - Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level));        
        float previousSliderValue = (float)previousLevelExp / ((float)Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level + 1) - (float)Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level));
        pbLevelProgress.GetComponent<UISlider>().value = previousSliderValue;

        // numLevelsIncreased is how much Level changed across the LevelUp(0) call.
        Util.utilizer.playerData.LevelUp(0);
        numLevelsIncreased = Util.utilizer.playerData.Level - previousLevel;

        // Each pass checks level previousLevel + i + 1, so every level from previousLevel + 1 up
        // to the new level is covered. Weapons the player doesn't own are added to the list; those
        // priced in coins count as new shop weapons and the rest as new event weapons.
        for(int i = 0; i < numLevelsIncreased; i++)
        {
            List<GameObject> singleLevelUnlockedWeapons = new List<GameObject>();
            singleLevelUnlockedWeapons = Util.utilizer.weaponPackage.GetWeaponsUnlocked(Util.utilizer.playerData.Level - numLevelsIncreased + i + 1);

            for (int j = 0; j < singleLevelUnlockedWeapons.Count; j++)
            {
                GameObject weap = singleLevelUnlockedWeapons[j];
                if(!weap.GetComponent<BaseItem>().PlayerOwned)
                {
                    unlockedWeapons.Add(weap);
                    if (weap.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Coin)
                        Util.utilizer.playerData.NumNewShopWeapons++;
                    else
                        Util.utilizer.playerData.NumNewEventWeapons++;
                }
            }
        }

        // The label shows the old level; cInterpolateExpProgress advances it as each level-up is
        // animated.
        txtLevel.GetComponent<UILabel>().text = previousLevel.ToString();
		// Progress within the new level: 80 of 100 gives currentSliderValue 0.8 and the text
		// 80/100.
		float expCurrentAtLevelX = ((Util.utilizer.playerData.ExpTotal) - Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level));
		float expAtLevelX = (Util.utilizer.playerData.ExpNeeded - Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level));
		currentSliderValue = expCurrentAtLevelX / expAtLevelX;

        txtExp.text = expCurrentAtLevelX + "/" + expAtLevelX;

		// Events are parsed only after this pause, so eventsData is still empty during it.
		yield return new WaitForSeconds (0.7f);
		// Null or empty events leave eventsData unchanged. A missing dat key casts to null, and
		// runEvent then does nothing.
		if (events != null && !events.Equals (string.Empty)) {
			IDictionary data = (IDictionary)MiniJSON.Json.Deserialize (events);
		
			eventsData = (IList)data ["dat"];

		}
	
		// Duration is the bar distance times totalLevelUpAnimationTime divided by
		// numLevelsIncreased + 2. From 0.3 with one level gained, that is 0.7 × 5 / 3 ≈ 1.17 s,
		// and chained segments reuse this duration. With no level gained, going from 0.3 to 0.8
		// takes 0.5 × 5 / 2 = 1.25 s.
		if(numLevelsIncreased > 0)
		{
			StartCoroutine(cInterpolateExpProgress(previousSliderValue, 1.0f, Mathf.Abs(1.0f - previousSliderValue) * totalLevelUpAnimationTime/(numLevelsIncreased + 2), isRunEvent));
		}
		else if(ExpGained > 0)
		{
            StartCoroutine(cInterpolateExpProgress(previousSliderValue, currentSliderValue, Mathf.Abs(currentSliderValue - previousSliderValue) * totalLevelUpAnimationTime / (numLevelsIncreased + 2), isRunEvent));
		}
		else if(ExpGained == 0 && eventsData != null && eventsData.Count > 0)
		{
				showEvents ();
		}
    }

    private void showUnlockedItems()
    {
        // The popup is created only when something was unlocked, but the unlocked panel fades in
        // either way.
        if(unlockedWeapons.Count > 0)
        {
            GameObject obj = NGUITools.AddChild(panel, pUnlockedItemsResource);
            obj.GetComponent<UIPopUp>().ParentScreen = gameObject;
            // The popup receives this same list object.
            obj.GetComponent<pUnlockedItems>().UnlockedItemsList = unlockedWeapons;
        }

        if(UnlockedPanel != null) TweenAlpha.Begin(UnlockedPanel, 0.2f, 1.0f);
    }
    
    private void OnDoneClick(GameObject go)
    {
		if(CanClick){
        // On every fifth press of Done, counted across battles by BATTLE_COUNT, a full-screen view
        // is shown when the utilizer has a DirectTap component.
        Main.BATTLE_COUNT++;
		if(Main.BATTLE_COUNT % 5 == 0 && Util.utilizer.GetComponent<DirectTap>() != null){
			Util.utilizer.GetComponent<DirectTap>().ShowFullScreen(false);
		}
		if(diamond_old >= 0){
			StartCoroutine(Util.sendLogDiamond("Kill boss", diamond_old, "Battle"));
		}
        if(UnlockedPanel!= null) TweenAlpha.Begin(UnlockedPanel, 0.2f, 0.0f);
        Util.utilizer.switchScreen(go, ScreenID.MainMenu , false);
		}
    }

    /// <summary>
    /// Moves the slider from init to goal over factor seconds, one step per frame. A goal of 1.0
    /// means a level was crossed: the HP text animates to the next level's value, previousLevel
    /// advances, and the level-up effect plays. Another segment then starts, filling the bar again
    /// if more levels remain and otherwise stopping at currentSliderValue. Any other goal ends the
    /// chain, and after one second runEvent is called unless isRunEvent is set.
    /// </summary>
    IEnumerator cInterpolateExpProgress(float init, float goal, float factor, bool isRunEvent)
    {
        float pointInTime = 0;
        while (pointInTime <= factor)
        {
            pbLevelProgress.GetComponent<UISlider>().value = Mathf.Lerp(init, goal, pointInTime / factor);
            pointInTime += Time.deltaTime;
            yield return 0;
        }

        if (goal == 1.0f)
        {
            if (HpField != null) NGUITools.SetActive(HpField, true);

            StartCoroutine(cInterpolateTextIncrement(Util.utilizer.playerData.GetHpAtLevel(previousLevel), Util.utilizer.playerData.GetHpAtLevel(previousLevel + 1), 0.4f, TxtCurrentHp.GetComponent<UILabel>()));

            previousLevel ++;

            levelUpAnimation();
      
            txtLevel.GetComponent<UILabel>().text = previousLevel.ToString();
            if (previousLevel < Util.utilizer.playerData.Level)
            {
                StartCoroutine(cInterpolateExpProgress(0.0f, 1.0f, factor, isRunEvent));
            }
            else
            {
                StartCoroutine(cInterpolateExpProgress(0.0f, currentSliderValue, factor, isRunEvent));
            }

            
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            if (!isRunEvent)
            {
                runEvent();
            }
        }
    }

	/// <summary>
	/// Counts a label from init to goal over factor seconds, rounding each step up: going from 100
	/// to 120 shows 110 at the midpoint.
	/// </summary>
	IEnumerator cInterpolateTextIncrement(float init, float goal, float factor, UILabel uiLabel){
		float pointInTime = 0.0f;
		while (pointInTime <= factor)
		{
            uiLabel.text = Mathf.CeilToInt(Mathf.Lerp(init, goal, pointInTime / factor)).ToString();
			pointInTime += Time.deltaTime;
			yield return 0;
		}
		// Sets the exact final value, since the last loop step can stop short of goal.
		uiLabel.text = ((int)goal).ToString() ;
	}
    
    #region Level up animation

    /// <summary>
    /// Can run once per level in quick succession. Running tweens are cleared and the sprites reset
    /// to full alpha and their start position before each new fade, and particle children are
    /// stopped and replayed so they restart.
    /// </summary>
    void levelUpAnimation()
    {
        if(SprtLevelUp != null)
        {
			if(SprtLevelUp.GetComponent<TweenAlpha>() != null) DestroyImmediate(SprtLevelUp.GetComponent<TweenAlpha>());
            iTween.Stop(LevelUpText);
            NGUITools.SetActive(LevelUpText, true);
            SprtLevelUp.transform.localPosition = new Vector3(SprtLevelUp.transform.localPosition.x, 0.0f, SprtLevelUp.transform.localPosition.z);
            SprtLevelUp.GetComponent<UISprite>().alpha = 1.0f;
            SprtLevelUpWhite.GetComponent<UISprite>().alpha = 1.0f;
            SprtLevelProgressWhite.GetComponent<UISprite>().alpha = 1.0f;

            TweenAlpha t1 = TweenAlpha.Begin(SprtLevelUp, 0.5f, 0.0f);
            t1.delay = 0.3f;
            TweenAlpha t2 = TweenAlpha.Begin(SprtLevelUpWhite, 0.2f, 0.0f);
            t2.delay = 0.15f;
            TweenAlpha t3 = TweenAlpha.Begin(SprtLevelProgressWhite, 0.2f, 0.0f);
            t3.delay = 0.1f;

            moveLevelUpText("up");
            playLevelUpSound();
        }

        if(LevelUpEffects!= null)
        {
            for(int i = 0; i < LevelUpEffects.transform.childCount; i++)
            {
                if(LevelUpEffects.transform.GetChild(i).GetComponent<ParticleSystem>() != null)
                {
                    LevelUpEffects.transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
                    LevelUpEffects.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
                }
            }
        }
    }

    void moveLevelUpText(string direction)
    {
        switch (direction)
        {
            case "up":
                // When the rise ends, iTween calls moveLevelUpText on this object with down, so
                // the text rises to y 40 and settles at y 20; any other direction does nothing.
                iTween.MoveTo(LevelUpText, iTween.Hash("time", 0.15f, "y", 40, "islocal", true, "easetype", "linear", "oncomplete", "moveLevelUpText", "oncompleteparams", "down", "oncompletetarget", gameObject));
                break;
            case "down":
                iTween.MoveTo(LevelUpText, iTween.Hash("time", 0.15f, "y", 20, "islocal", true, "easetype", "linear"));
                break;
        }
    }

    void playLevelUpSound()
    {
        // Loaded on first use and reused; it plays at 0.8 of the user's sound level.
        if(levelUpSound == null)
        {
            levelUpSound = (AudioClip)Resources.Load("Sounds/lvl_up", typeof(AudioClip));
        }

        if(levelUpSound != null)
        {
            NGUITools.PlaySound(levelUpSound, 0.8f * Util.utilizer.soundSize);
        }
    }
    #endregion

   

    #region Event

    
    /// <summary>
    /// Does nothing when eventsData is null. With events, it applies EXP bonuses (coin bonuses are
    /// applied in showEvents). Once countRepeat is back to 0 it shows the unlocked items, waiting
    /// for a user-info update with showUnlockedItems as its callback when the network is available.
    /// With an empty list, it shows the unlocked items first and then updates the user info.
    /// </summary>
    void runEvent()
    {
        if (eventsData != null)
		{ 
            if (eventsData.Count > 0)
            {
                countRepeat ++;
                if (countRepeat == 1)
                {
                    showEvents();
                }

                for (int i = 0; i < eventsData.Count; i++)
                {
                    IDictionary dataObj = (IDictionary)eventsData[i];
                    int eventID = System.Convert.ToInt32(dataObj["event_id"].ToString());
                    int eventValue = System.Convert.ToInt32(dataObj["value"].ToString());
                    switch (eventID)
                    {
                        case EVENT_EXP:
                            showEventExpIncrement(eventValue);
                            break;
                        case EVENT_COIN:
                            break;
                    }
                }

                countRepeat --;
                if (countRepeat == 0)
                {
                    if((Util.checkNetwork(null)))
                    {
                        Util.updateUserInfo(true, gameObject, "showUnlockedItems");
                    }
                    else
                    {
                        showUnlockedItems();
                    }
                }
            }
            else
            {
                showUnlockedItems();

                if((Util.checkNetwork(null)))
                {

                Util.updateUserInfo(true);
                    
                }
            }
        }

	}

    /// <summary>
    /// Fills the event slots. A single event goes to Event1, with the coin sprite if it is a coin
    /// bonus; with two events, the EXP event goes to Event1 and the coin event to Event2. Any other
    /// count only shows the group and its effects. Coin bonuses are applied here.
    /// </summary>
    void showEvents()
    {
        NGUITools.SetActiveSelf(EventGroup, true);

        if (eventsData.Count == 1)
        {

            for (int i = 0; i < eventsData.Count; i++)
            {
                IDictionary dataObj = (IDictionary)eventsData[i];
                int eventID = System.Convert.ToInt32(dataObj["event_id"].ToString());
                string contentText = dataObj["value"].ToString();

                NGUITools.SetActiveSelf(Event1, true);

                EventContent1.GetComponent<UILabel>().text = contentText;

                if(eventID == EVENT_COIN)
                {
                    TypeEvent1.GetComponent<UISprite>().spriteName = "coins";
                    TypeEvent1.GetComponent<UISprite>().MakePixelPerfect();
                }

                if(eventID == EVENT_COIN) showEventCoinIncrement(System.Convert.ToInt32(contentText));
            }
        }
        else if(eventsData.Count == 2)
        {
            for (int i = 0; i < eventsData.Count; i++)
            {
                IDictionary dataObj = (IDictionary)eventsData[i];
                int eventID = System.Convert.ToInt32(dataObj["event_id"].ToString());
                string contentText = dataObj["value"].ToString();
                switch (eventID)
                {
                    case EVENT_EXP:
                        NGUITools.SetActiveSelf(Event1, true);
                        EventContent1.GetComponent<UILabel>().text = contentText;
                        break;
                    case EVENT_COIN:
                        NGUITools.SetActiveSelf(Event2, true);
                        EventContent2.GetComponent<UILabel>().text = contentText;
                        showEventCoinIncrement(System.Convert.ToInt32(contentText));
                        break;
                }
            }
            
        }
        animateEventLayout();
    }

    void showEventExpIncrement(int eventValue)
    {
		// Uses integer math: 50 gained with a value of 20 gives a bonus of 10, and 33 with 10
		// gives 3. ExpGained is replaced by the bonus, so cCalculateExp, started with isRunEvent
		// true, animates the bar from before the bonus to after it.
		ExpGained = ExpGained * eventValue / 100;
		Util.utilizer.playerData.AddedExp += ExpGained;
        Util.utilizer.playerData.ExpTotal += ExpGained;
 
        StartCoroutine(cCalculateExp(true));
    }

    void showEventCoinIncrement(int eventValue)
    {
        // The bonus is a percentage of Coin. With 150 coins and value 20, the label counts from
        // 150 to 180 over 1.5 s and 30 is added to the player's coins and AddedCoin; the Coin
        // field itself stays 150.
        int init = Coin;
		int goal = init + Coin * eventValue / 100;

        StartCoroutine(cInterpolateTextIncrement(init, goal, 1.5f, txtCoin.GetComponent<UILabel>()));       

        Util.utilizer.playerData.Coin += (goal - init);
		Util.utilizer.playerData.AddedCoin += (goal - init);
    }

    void animateEventLayout()
    {
        // Plays the ParticleSystem of each child of the Effects object, if that object exists.
        Transform effects = Util.utilizer.FindChildByName(EventGroup.transform, "Effects");
        if(effects != null)
        {
            for (int i = 0; i < effects.childCount; i++)
            {
                effects.GetChild(i).GetComponent<ParticleSystem>().Play();
            }
        }
        
    }
    #endregion

	class TinyEvent{
		string events;
	}
}
