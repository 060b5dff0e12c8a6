/*
 * Runs the main menu screen: Start wires the buttons, credits quests earned while away, loads the
 * ranking list and fetches pending quests from the server. A once-per-second countdown in OnGUI
 * adds one quest every COUNTDOWN_SECONDS until MAX_QUEST is held. The remaining time is saved when
 * the app loses focus and when leaving for the Profile, Shop or Prepare screens. Ranking data goes
 * from switchMode to getRankingData, which parses JSON from a cached file or a server reply, then
 * to createRankingList, which builds one row per entry and starts loadAvatar for it. MODE picks
 * the ranking array and is shared by the arrow handlers, the parser and the share message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// ReSharper disable UseStringInterpolation

//MainMenu Screen
public class MainMenu : BasicScreen
{
	/// <summary>
	/// Seconds needed to earn one quest; 1200 / 60 gives the 20:00 that checkMyQuest writes when
	/// the cap is reached. That literal is separate and does not follow this value.
	/// </summary>
	public static int COUNTDOWN_SECONDS = 1200;
	//Initial variables
	private const string		TOP_FRIENDS 	= "Top Friends";
	private const string		TOP_WORLD 		= "Top World";
	private const string		TOP_ALL 		= "All time record";
	private const int			MAX_QUEST		= 5; 
	
	public GameObject	RankingBg;
	public GameObject 	btnProfile, btnInvite, btnMailbox, btnOptions, btnShop, btnChangeNinja, btnStartQuest, btnPlus;
	public GameObject	mPanel;
	/// <summary>
	/// The grid that ranking rows are added to; clipperPanel below is the scroll view around it,
	/// reset before and after each build.
	/// </summary>
	private GameObject 	rankingList;
	private GameObject	clipperPanel;
	private UILabel 	txtQuestNum, txtCounter;
	private GameObject 	txtRankingDesc;
	private GameObject 	rnkClock;
	public UISprite 	SprtCharacterIcon;
	public GameObject	MailboxNotifIcon, MailboxNotifNum;
	public GameObject	ShopNotifIcon, ShopNotifNum;
	public GameObject 	rankingTitleLocal, rankingTitleWorld, rankingTitleAllTime;
	private GameObject	BtnConnectFB;
	
	/// <summary>
	/// Ranking array chosen from the parsed reply by MODE; createRankingList iterates it, so
	/// getRankingData must set it before starting that coroutine.
	/// </summary>
	private IList userRanking;

	private GameSettings			gameSettings;
	/// <summary>
	/// Every row GameObject made by createRankingList; the rows are destroyed at the start of the
	/// next build.
	/// </summary>
	private BetterList<GameObject>	tmp_item;
	/// <summary>
	/// The UserItem of each row in the current build, recreated on every build.
	/// </summary>
	private BetterList<UserItem>	tmp_listItem;
	
	/// <summary>
	/// Current ranking view, one of the TOP_ constants; null until Start calls switchMode.
	/// </summary>
	private string			MODE;
	/// <summary>
	/// Seconds already elapsed in the current quest countdown, from 0 up to COUNTDOWN_SECONDS.
	/// </summary>
	private int				startTime;
	private bool			isCountingDown;
	/// <summary>
	/// Seconds field of the clock at the last countdown tick; OnGUI advances startTime only when
	/// this changes.
	/// </summary>
	private int 			lastSecond;

	public GameObject		loading;
	
	/// <summary>
	/// Server list filled by cGetMyQuest and handed to the mailbox popup; null until the first
	/// successful request.
	/// </summary>
	private IList usersSendQuest;
	/// <summary>
	/// Diamond total before a reward is applied, kept so OnTapJoyDiamondUpdated can log the old
	/// value.
	/// </summary>
	private int	diamond_old;
	
	//Initialize components and default states of the screen
	void Start()
	{
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Main Screen");
		
		// Must be set before caculateTimeQuest and switchMode, which both read it.
		gameSettings = Util.utilizer.GetComponent<GameSettings>();
		
		// Created before switchMode, because createRankingList reads its size.
		tmp_item  = new BetterList<GameObject>();
		Util.utilizer.playerData.LevelUp(0);
		Util.utilizer.showInfoBar();
		
		// setup looks up txtQuestNum and txtCounter, so it must run before caculateTimeQuest,
		// whose checkMyQuest writes to both labels.
		setup();
		
		caculateTimeQuest();
		
		Util.utilizer.PlayBGM();
		
		// Starts the first ranking load in the Top Friends view.
		switchMode(TOP_FRIENDS);
		
		getMyQuest();

		Util.utilizer.moveBackground(1f);

		// check update
		if(Util.compareVersion(Util.CurrentVersion, Util.VersionOnStore)<0){
			Util.showPopUpCheckUpdate();
		}
		
		// Added only when absent, so returning to this screen does not stack a second component.
		if(GetComponent<TapJoy>()==null){
			gameObject.AddComponent<TapJoy>();
		}
	}
	
	//Add event handlers and init properties
	private void setup()
	{
		rankingList = Util.utilizer.FindChildByName(transform, "RankingList").gameObject;
		clipperPanel = Util.utilizer.FindChildByName(transform, "ClippedPanel").gameObject;
		// Fades the ranking panel in over half the default moving time.
		Util.utilizer.fadeInPanel(clipperPanel, Util.utilizer.defaultMovingTime/2, 0f);

		rnkClock = Util.utilizer.FindChildByName(transform, "RnkClock").gameObject;
		rnkClock.SetActive(true);
		
		UIEventListener.Get(btnProfile.gameObject).onClick 			+= OnProfileClick;
		UIEventListener.Get(btnInvite.gameObject).onClick   		+= OnInviteClick;
		UIEventListener.Get(btnMailbox.gameObject).onClick  		+= OnMailboxClick;
		UIEventListener.Get(btnOptions.gameObject).onClick			+= OnOptionsClick;
		UIEventListener.Get(btnShop.gameObject).onClick				+= OnShopClick;
		UIEventListener.Get(btnChangeNinja.gameObject).onClick		+= OnChangeNinjaClick;
		UIEventListener.Get(btnStartQuest.gameObject).onClick		+= OnStartQuestClick;
		UIEventListener.Get(btnPlus.gameObject).onClick				+= OnPlusClick;
		
		BtnConnectFB = Util.utilizer.FindChildByName(transform, "BtnConnectFB").gameObject;
		UIEventListener.Get(BtnConnectFB.gameObject).onClick 		+= OnFBClick;

		String playerID = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();
		// A player ID that is null, empty, starts with "Me_" or equals "registry" counts as not
		// connected: the connect button stays visible and the login callback is registered.
		if(playerID == null || playerID.Length == 0 || playerID.StartsWith("Me_") || playerID.Equals("registry")){
			BtnConnectFB.gameObject.SetActive(true);
			initFacebook();
		}
		else{
			BtnConnectFB.gameObject.SetActive(false);
			BtnConnectFB = null;
			Destroy(BtnConnectFB);
		}
		
		GameObject btnArrowLeft  = Util.utilizer.FindChildByName(transform, "BtnArrowLeft").gameObject;
		UIEventListener.Get(btnArrowLeft.gameObject).onClick	+= OnArrowLeftClick;
		GameObject btnArrowRight = Util.utilizer.FindChildByName(transform, "BtnArrowRight").gameObject;
		UIEventListener.Get(btnArrowRight.gameObject).onClick  += OnArrowRightClick;
		
		GameObject txtQuestNumObj 	= Util.utilizer.FindChildByName(transform, "TxtQuestNum").gameObject;
		txtQuestNum 				= txtQuestNumObj.GetComponent<UILabel>();
		GameObject txtCounterObj 	= Util.utilizer.FindChildByName(transform, "TxtCounter").gameObject;
		txtCounter 					= txtCounterObj.GetComponent<UILabel>();
		txtRankingDesc 				= Util.utilizer.FindChildByName(transform, "TxtRankingDesc").gameObject;
		
		SprtCharacterIcon.spriteName = Util.utilizer.playerData.Character.SprtIconInShop.spriteName;
		SprtCharacterIcon.MakePixelPerfect();

		// The shop badge shows the sum of new shop weapons and new event weapons.
		setShopNotification(Util.utilizer.playerData.NumNewShopWeapons + Util.utilizer.playerData.NumNewEventWeapons);
		
		// Invoke finds the method by its name string and runs it 1.5 s later, so renaming
		// showShoppingTut silently stops the tutorial.
		Invoke("showShoppingTut",1.5f);
	}
	
	//Initialize Facebook state 
	private void initFacebook()
	{
		// callWhenFinished names authFacebookFinished below as a string, so the two must stay in
		// step if either is renamed.
		FBManager.inst.eventReceiver 	= this.gameObject;
		FBManager.inst.callWhenFinished = "authFacebookFinished";
	}
	
	//Caculate current remaining time and number of quests that user can receive till now
	private void caculateTimeQuest()
	{
		// The stored pause value is used as elapsed seconds. Example: 2500 gives 2 whole quests
		// and a remainder of 100.
		int timeQuestPause  = gameSettings.GetTimeQuestPause();
		int quests          = timeQuestPause / COUNTDOWN_SECONDS;
		if ( quests > 0 )
		{
			// The refill is capped so MyQuests never passes MAX_QUEST. Example: holding 4 with 3
			// earned adds only 1, and holding more than MAX_QUEST (bought) adds none.
			int min = Mathf.Max(0, MAX_QUEST-Util.utilizer.playerData.MyQuests);
			if(quests > min){
				quests = min;
			}
			Util.utilizer.playerData.MyQuests += quests;
			gameSettings.SavePlayerProperties();
		}
		// The remainder carries partial progress. With 100 here, the first tick makes startTime
		// 101 and the label shows 1200 - 101 = 1099 s, which is 18:19.
		startTime = timeQuestPause % COUNTDOWN_SECONDS;
		checkMyQuest();
		// Seeds lastSecond, so the first tick waits for the clock's next second change instead of
		// firing at once.
		lastSecond = System.DateTime.Now.Second;
	}
	
	//Main game loop
	void OnGUI()
	{
		// OnGUI can run several times per frame; calling checkMyQuest on each call keeps the quest
		// label and countdown flag current.
		checkMyQuest();
		if (isCountingDown) 
		{	
			// Each change of the clock's seconds field counts as one second, however long it has
			// been since the previous call.
			if (lastSecond != System.DateTime.Now.Second)
			{
				lastSecond = System.DateTime.Now.Second;
				startTime++;
				// Example: startTime 101 gives 1099, so seconds = 1099 % 60 = 19 and minutes =
				// 1099 / 60 = 18.
				int currentTime     = COUNTDOWN_SECONDS - startTime;
				int totalTime       = Mathf.CeilToInt(currentTime);
				int seconds         = totalTime % 60;
				int minutes         = totalTime / 60;
				txtCounter.text = string.Format("{0:00}:{1:00}", minutes, seconds);
				
				// When the countdown reaches zero, one quest is added and saved and the timer
				// restarts from 0; checkMyQuest then stops the countdown if the cap has been
				// reached.
				if ( currentTime == 0 )
				{
					Util.utilizer.playerData.MyQuests++;	
					gameSettings.SavePlayerProperties();
					currentTime     = COUNTDOWN_SECONDS;
					startTime       = 0;
					checkMyQuest();
				}
			}
		}
	}
	
	//Check whether the user reach 5 quests
	private void checkMyQuest()
	{
		// The countdown runs only below the cap; at or above it the counter is frozen at 20:00.
		if(Util.utilizer.playerData.MyQuests < MAX_QUEST)
		{
			isCountingDown = true;	
		}
		else
		{
			isCountingDown = false;
			txtCounter.text = string.Format("{0:00}:{1:00}", 20, 0);
		}
		// Shows held quests over the cap, e.g. "3/5", and can read above 5 when more are held.
		txtQuestNum.text = Util.utilizer.playerData.MyQuests.ToString() + "/" + MAX_QUEST.ToString();
	}

	//Save the current timer when app is paused or minimized
	void OnApplicationFocus(bool value)
	{
		// On regaining focus, quests earned while away are credited and the timer position is
		// recomputed.
		if (value)
		{
			caculateTimeQuest();
		}
		else
		{
			// Stores the displayed remaining time text, e.g. "18:19"; caculateTimeQuest reads it
			// back through GetTimeQuestPause.
			gameSettings.SaveTimeQuestPause(txtCounter.text);
		}
	}
	
	//Switch mode between Top Friends, Top World, Top All and refresh the data ranking list accordingly
	private void switchMode(string currentMode)
	{
		// Stops every coroutine on this component: pending ranking loads, row builds, avatar
		// downloads and cGetMyQuest. A slower earlier load therefore cannot fill rows for the old
		// mode.
		StopAllCoroutines();
		MODE = currentMode;
		switch (MODE)
		{
			case TOP_FRIENDS:
			{
				NGUITools.SetActive(rankingTitleLocal, true);
				NGUITools.SetActive(rankingTitleWorld, false);
				NGUITools.SetActive(rankingTitleAllTime, false);
				NGUITools.SetActive(txtRankingDesc, true);
				rnkClock.SetActive(true);
				break;
			}
			case TOP_WORLD:
			{
				NGUITools.SetActive(rankingTitleWorld, true);
				NGUITools.SetActive(rankingTitleLocal, false);
				NGUITools.SetActive(rankingTitleAllTime, false);
				NGUITools.SetActive(txtRankingDesc, true);
				rnkClock.SetActive(true);
				GoogleAnalytics.instance.TrackEvent("ClickBtn", "Top World Record", "View", 0);
				break;
			}
			case TOP_ALL:
			{
				NGUITools.SetActive(rankingTitleAllTime, true);
				NGUITools.SetActive(rankingTitleWorld, false);
				NGUITools.SetActive(rankingTitleLocal, false);
				NGUITools.SetActive(txtRankingDesc, false);
				rnkClock.SetActive(false);
				GoogleAnalytics.instance.TrackEvent("ClickBtn", "All Time Record", "View", 0);
				break;
			}
		}

		String playerID = gameSettings.GetPlayerID();
		// The online path needs a non-empty ID other than "registry", a network, FB.IsLoggedIn and
		// a friend list. Otherwise the cached path runs, and it chains to the online path
		// afterwards.
		if(playerID != null && playerID.Length > 0 && !playerID.Equals("registry") && Util.checkNetwork(null) && FB.IsLoggedIn && FBManager.inst.ListFriendFB != null){
			StartCoroutine(getRankingData(false));
		}
		else{
			StartCoroutine(getRankingData(true));
		}
	}
	
	void LoginSuccessCallback(FBResult result)
	{
		NGUITools.SetActive(loading, true);
	}

    //Login/logout Facebook completed 
    void authFacebookFinished(FBResult result)
	{
		
		// On success the connect button is hidden, the loading indicator is cleared and the
		// current view is reloaded through switchMode(MODE); otherwise a cancel notice is shown.
		if(FB.IsLoggedIn){
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "FB Connect In MainMenu Scr", "ClickBtn",0);
			GoogleAnalytics.instance.TrackSession(false);
			BtnConnectFB.gameObject.SetActive(false);
			BtnConnectFB = null;
			Destroy(BtnConnectFB);
			NGUITools.SetActive(loading, false);
			switchMode(MODE);
			
		}
		else{
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.facebookcancel"), Vector3.zero,mPanel);
	  		return;
		}
	}

	//Load again ranking list data when user logout
    void reloadDataWhenLoginFacebook(){
        // Runs by name when the Invite popup closes. The null check is needed because
        // authFacebookFinished may already have cleared BtnConnectFB.
        if(FB.IsLoggedIn){
        	if(BtnConnectFB != null){
            	BtnConnectFB.gameObject.SetActive(false);
        	}
            BtnConnectFB = null;
            Destroy(BtnConnectFB);
			switchMode(MODE);
        }
    }
	
	//Login/Logout handler
    private void OnFBClick(GameObject go){
		// Login starts only when clicks are allowed and a network is present.
		if(CanClick && Util.checkNetwork(null)){
			FBManager.inst.Login();
		}
	}

	//Profile button handler
	private void OnProfileClick(GameObject go)
	{
		if (CanClick)
		{
			GoogleAnalytics.instance.TrackSession(false);
			Util.utilizer.switchScreen(go, BasicScreen.ScreenID.Profile, false,string.Empty,true);
			// Saving the counter text on leaving lets caculateTimeQuest resume the countdown when
			// the menu opens again.
			gameSettings.SaveTimeQuestPause(txtCounter.text);
		}
	}
	
	//Invite button handler
	private void OnInviteClick(GameObject go)
	{
		if (CanClick)
		{
			// CanClick is cleared before the popup opens, so the other handlers here ignore clicks
			// until something sets it back.
			CanClick = false;
			GameObject screen = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.Invite));
			screen.GetComponent<UIPopUp>().ParentScreen = gameObject;
			String playerID = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();
			// Same not-connected test as setup; only then is the ranking reloaded when the popup
			// closes.
			if(playerID == null || playerID.Length == 0 || playerID.StartsWith("Me_") || playerID.Equals("registry")){
				screen.GetComponent<UIPopUp>().OnCloseCallBack = "reloadDataWhenLoginFacebook";
				screen.GetComponent<UIPopUp>().OnCloseCaller = this.gameObject;
			}
		}
	}
	
	//Mailbox button handler
	private void OnMailboxClick(GameObject go)
	{
		if (CanClick)
		{
			CanClick = false;
			GameObject screen = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.MailBox));
			// Passes the last fetched list, which is still null if cGetMyQuest has not succeeded
			// yet.
			screen.GetComponent<MailBox>().usersSendQuest = usersSendQuest; 
			screen.GetComponent<UIPopUp>().ParentScreen = gameObject;
			// Closing the mailbox calls getMyQuest by name, which refreshes the mailbox badge.
			screen.GetComponent<UIPopUp>().OnCloseCallBack = "getMyQuest";
			screen.GetComponent<UIPopUp>().OnCloseCaller = this.gameObject;
		}
	}
	
	//Options button handler
	private void OnOptionsClick(GameObject go)
	{
		if (CanClick)
		{
			CanClick = false;
			GameObject screen = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.Options));
			screen.GetComponent<UIPopUp>().ParentScreen = gameObject;
		}
	}
	
	//Shop button handler
	private void OnShopClick(GameObject go)
	{
		if (CanClick)
		{
			GoogleAnalytics.instance.TrackSession(false);
			Util.utilizer.switchScreen(go, BasicScreen.ScreenID.Shop, false,string.Empty,true);
			gameSettings.SaveTimeQuestPause(txtCounter.text);
		}
	}
	
	//Character button handler
	private void OnChangeNinjaClick(GameObject go)
	{
		if (CanClick)
		{
			GoogleAnalytics.instance.TrackSession(false);
			Util.utilizer.switchScreen(go, BasicScreen.ScreenID.ShopNinja, false,string.Empty,true);
		}
	}
	
	//Start Quest button handler
	private void OnStartQuestClick(GameObject go)
	{
		if (CanClick)
		{
			GoogleAnalytics.instance.TrackSession(false);
			Util.utilizer.switchScreen(go, BasicScreen.ScreenID.Prepare, false,string.Empty,true);
			gameSettings.SaveTimeQuestPause(txtCounter.text);
		}
	}
	
	//Plus button handler
	private void OnPlusClick(GameObject go)
	{
		if (CanClick)
		{
			CanClick = false;
			GameObject screen = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.ConsumableShop));
			screen.GetComponent<UIPopUp>().ParentScreen = gameObject;
			// Keeps this screen disabled when the consumable shop closes.
			screen.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
		}
	}
	
	//Left arrow handler - Switch from top all -> top friends -> top world
	private void OnArrowLeftClick(GameObject go)
	{
		if (CanClick)
		{
			// Cycles friends → all → world → friends; if MODE matches no case, nothing happens.
			switch (MODE)
			{
				case TOP_FRIENDS:
				{
					switchMode(TOP_ALL);
					break;
				}
				case TOP_WORLD:
				{
					switchMode(TOP_FRIENDS);
					break;
				}
				case TOP_ALL:
				{
					switchMode(TOP_WORLD);
					break;
				}
			}
		}       
	}
	
	//Right arrow handler - Switch from top friends -> top world -> top all
	private void OnArrowRightClick(GameObject go)
	{
		if (CanClick)
		{
			// Cycles friends → world → all → friends, the reverse of the left arrow.
			switch (MODE)
			{
				case TOP_FRIENDS:
				{
					switchMode(TOP_WORLD);
					break;
				}
				case TOP_WORLD:
				{
					switchMode(TOP_ALL);
					break;
				}
				case TOP_ALL:
				{
					switchMode(TOP_FRIENDS);
					break;
				}
			}
		}
	}

    //Retrieve all rank that user see and then, call API to get rank results from server
	private IEnumerator getRankingData(bool isPanelOld)
	{
		// Each ranking load also refreshes the mailbox badge.
		getMyQuest();
		// Waits 2 seconds before reading any data.
		yield return new WaitForSeconds(2);
	    string data = string.Empty;
		if(isPanelOld){
			// Cached path: the last raw reply written to the "rank" file below.
			data = Util.readStringFromFile("rank");
		}
		else if(Util.checkNetwork(null) && FB.IsLoggedIn && FBManager.inst.ListFriendFB != null){
			WWWForm form = new WWWForm();
	        form.AddField("method_id", "8");                            	//Call Rank Friends method
	        // The player's own ID is always listed first, so the string is never shorter than the
	        // three characters cut below. Example: own "A" and friends "B", "C" build "'A' , 'B' ,
	        // 'C' , ", which is trimmed to "'A' , 'B' , 'C'".
	        string friends = "'" + FBManager.inst.UserFB.ID + "' , ";		//Add myself into friend list
	        for (int i = 0; i < FBManager.inst.ListFriendFB.Count; i++)
	        {
	            UserItem friend = FBManager.inst.ListFriendFB[i];
	            friends = friends + "'" + friend.ID + "' , ";
	        }
	        friends = friends.Substring(0, friends.Length - 3);             //Cut the last chars ', '
	        form.AddField("friends", friends);
	        WWW www = Util.Execute(form, null);
	        yield return www;
	        // On a failed request data stays empty, nothing is rebuilt and the rows already shown
	        // remain.
	        if (Util.checkRequest(www, mPanel)) 
	        {
	            data = www.text;
				// The raw reply becomes the cache for the next cached load.
				Util.writeStringToFile(data, "rank");
	        }
		}
		if(data != null && data.Length > 0){
	        var response = (IDictionary)MiniJSON.Json.Deserialize(data);
	        var dat = (IDictionary)response["dat"];
			// time_reset_rank is parsed as whole seconds and turned into localized text by
			// convertTimeResetRank.
			txtRankingDesc.GetComponent<UILabel>().text = convertTimeResetRank(Convert.ToInt32(dat["time_reset_rank"].ToString()));
	        // Uses MODE as it is now, not as it was when the load started.
	        switch (MODE)                                                   //Save corresponding rank array results to displayme
	        {
	            case TOP_FRIENDS:
	            {
	                userRanking = (IList)dat["top_friends"];
	                break;
	            }
	            case TOP_WORLD:
	            {
	                userRanking = (IList)dat["top_world"];
	                break;
	            }
	            case TOP_ALL:
	            {
	                userRanking = (IList)dat["top_all"];
	                break;
	            }
	        }
	        StartCoroutine(createRankingList(isPanelOld));
		}
		else if(isPanelOld){
			StartCoroutine(getRankingData(false));
		}
	}

	//Display all data have been called in steps from previous method
	private IEnumerator createRankingList(bool isPanelOld)
	{
		clipperPanel.GetComponent<UIScrollView>().ResetPosition();
		tmp_listItem = null;
		tmp_listItem = new BetterList<UserItem>();
	    // Rows from the previous build are destroyed and the grid is laid out again before new
	    // rows are added.
	    if (tmp_item.size > 0)
	    {
	        for (int i = 0; i < tmp_item.size; i++)
	        {
	            NGUITools.Destroy(tmp_item[i]);
	        }
	        rankingList.GetComponent<UIGrid>().Reposition();
	    }
		
		// Name that marks the player's own position row in the server data; that row is shown
		// differently below.
		string YOUR_POSITION		= "Your Position";
	    int rankingPosition = 1;                       					//init position rank label
	    for (int k = 0; k < userRanking.Count; k++)
	    {
	        var user				= (IDictionary)userRanking[k];
			string avatar			= user["user_avatar"].ToString();
			string mID				= user["user_id"].ToString();
			string name				= user["user_name"].ToString();
			string score			= String.Empty;
	        
			if(name.Equals(YOUR_POSITION)){
				avatar				= gameSettings.GetPlayerAvatar();
			}
			
	        // Row types used in the switch further down: 0 waiting, 1 send, 2 button hidden, 3
	        // share.
	        int canSend             = 2; 									//default: consider all friends have sent lives to me
	        if(MODE.Equals (TOP_ALL)){ 										//top all	
	    		score				= user["score_max"].ToString();	
	        }
	        else{ 															//top friends || world
	    		score				= user["best_score"].ToString();	
	        }
	        // In cached mode the player's own row is matched by the saved player ID; online it is
	        // matched by the manager's user ID.
	        if(isPanelOld && mID.Equals(gameSettings.GetPlayerID())){		//compare with my facebook id
	            canSend 			= 3;    								//option will appear: "share best record"
	        }
	        else if(!isPanelOld && mID.Equals(FBManager.inst.UserFB.ID)){	//compare with my facebook id
	            canSend 			= 3;    								//option will appear: "share best record"
	        }
	        else if(FBManager.inst.ListFriendFB != null){ 					//compare with my facebook friends
	            for (int j = 0; j < FBManager.inst.ListFriendFB.Count; j++)
	            {
	                UserItem user_tmp     = FBManager.inst.ListFriendFB[j];
	                if (mID.Equals(user_tmp.ID))                            //it is a friend
	                {
	                    canSend = System.Convert.ToInt32(user["can_send"].ToString());    //option will appear: "send lives" or "waiting" depended on server
	                    break;
	                }
	            }
	        }  
			
			// The row prefab is loaded from Resources and added under the grid, one instance per
			// entry.
			GameObject rankingListItem		= (GameObject)Resources.Load("Prefabs/Object/RankingListItem");
			GameObject mRankingListItem   	= NGUITools.AddChild(rankingList, rankingListItem);
            
			rankingList.GetComponent<UIGrid>().Reposition();
	        
	        tmp_item.Add(mRankingListItem);
            if (mRankingListItem.GetComponent<UserItem>() == null){
            	mRankingListItem.AddComponent("UserItem");
            }
            UserItem item = mRankingListItem.GetComponent<UserItem>();	
            item.ID   		= mID;
            item.Name 		= name;
            item.Score  	= score;
            item.Avatar    	= avatar;
			item.Position	= ""+rankingPosition;
            item.Type    	= canSend;
			// For the marker row the server's score field holds the player's position, so it moves
			// into Position; Score is cleared, and the name comes from the saved settings.
			if(name.Equals(YOUR_POSITION)){
				item.Name 		= gameSettings.GetPlayerName();
            	item.Score  	= String.Empty;
            	item.Position  	= score;
			}
            
			tmp_listItem.Add(item);
			
			StartCoroutine(loadAvatar(mRankingListItem, avatar, isPanelOld, mID));
			
	        GameObject goTxtRankingPos      = Util.utilizer.FindChildByName(mRankingListItem.transform, "TxtPlayerPos").gameObject;
			GameObject goSprtRankingPos		= Util.utilizer.FindChildByName(mRankingListItem.transform, "SprtPlayerPos").gameObject;
			// Rows 1–3 get the three position sprites, the marker row gets my_pos, and other rows
			// show the number. The counter also counts the marker row.
			if(rankingPosition == 1){
				NGUITools.SetActive(goSprtRankingPos.gameObject, true);
				UISprite sprtRankingPos      = goSprtRankingPos.GetComponent<UISprite>();
				sprtRankingPos.spriteName	 = "rnk_position_1";
			}
			else if(rankingPosition == 2){
				NGUITools.SetActive(goSprtRankingPos.gameObject, true);
				UISprite sprtRankingPos      = goSprtRankingPos.GetComponent<UISprite>();
				sprtRankingPos.spriteName	 = "rnk_position_2";
			}
			else if(rankingPosition == 3){
				NGUITools.SetActive(goSprtRankingPos.gameObject, true);
				UISprite sprtRankingPos      = goSprtRankingPos.GetComponent<UISprite>();
				sprtRankingPos.spriteName	 = "rnk_position_3";
			}
			else if(name.Equals(YOUR_POSITION)){
				NGUITools.SetActive(goSprtRankingPos.gameObject, true);
				UISprite sprtRankingPos      = goSprtRankingPos.GetComponent<UISprite>();
				sprtRankingPos.spriteName	 = "my_pos";
			}
			else{
				NGUITools.SetActive(goTxtRankingPos.gameObject, true);
				UILabel txtRankingPos    = goTxtRankingPos.GetComponent<UILabel>();
				txtRankingPos.text	     = String.Empty+rankingPosition;
			}		
			rankingPosition++;
	        GameObject goRankingItemBackground	= Util.utilizer.FindChildByName(mRankingListItem.transform, "RankingItemBackground").gameObject;
			GameObject goPlayerName			= Util.utilizer.FindChildByName(mRankingListItem.transform, "TxtPlayerName").gameObject;
			UILabel txtPlayerName			= goPlayerName.GetComponent<UILabel>();
			if(name.Equals(YOUR_POSITION)){
				txtPlayerName.color		   = Color.white;
				txtPlayerName.text 		   = LanguageManager.Instance.GetTextValue("your_position");
				goRankingItemBackground.SetActive(false);
				GameObject sprtPlayerBg    = Util.utilizer.FindChildByName(mRankingListItem.transform, "SprtPlayerBg").gameObject;
				NGUITools.SetActive(sprtPlayerBg, true);
			}
			else{
				txtPlayerName.text 		   = name;
				// With more than 50 entries, the second-to-last row has no background. Example:
				// with 52 entries that is k = 50.
				if(userRanking.Count>50 && k==userRanking.Count-2){
					goRankingItemBackground.SetActive(false);
				}
				else{
					goRankingItemBackground.SetActive(true);
				}
			}
			
			GameObject goPlayerScore 			= Util.utilizer.FindChildByName(mRankingListItem.transform, "TxtPlayerPoint").gameObject;
			UILabel txtPlayerScore				= goPlayerScore.GetComponent<UILabel>();
			if(name.Equals(YOUR_POSITION)){
	            // The marker row's score label copies font, size and colour from the position
	            // label, so its position figure matches the other rows' numbers.
	            txtPlayerScore.trueTypeFont	   = null;
				txtPlayerScore.bitmapFont  	   = goTxtRankingPos.GetComponent<UILabel>().bitmapFont;
				txtPlayerScore.fontSize		   = goTxtRankingPos.GetComponent<UILabel>().fontSize;
				txtPlayerScore.color 		   = goTxtRankingPos.GetComponent<UILabel>().color;
				txtPlayerScore.text 		   = score;
			}
			else{
				txtPlayerScore.text 		   = score;
			}
			
			
			//Send lives button handler with waiting/send lives/share best record
	        GameObject goBtnSend           	= Util.utilizer.FindChildByName(mRankingListItem.transform, "BtnSend").gameObject;
            GameObject BgSend				= Util.utilizer.FindChildByName(mRankingListItem.transform, "BgSend").gameObject;
            GameObject BgShare				= Util.utilizer.FindChildByName(mRankingListItem.transform, "BgShare").gameObject;
	        GameObject BgWait				= Util.utilizer.FindChildByName(mRankingListItem.transform, "BgWait").gameObject;
            // Switches the send button's backgrounds and collider for the row type; type 2
            // deactivates the whole button.
            switch (canSend)
            {
	            case 0:	//waiting
	            {
	            	NGUITools.SetActive(BgWait, true);
	            	NGUITools.SetActive(BgSend, false);
	            	NGUITools.SetActive(BgShare, false);
					if(goBtnSend.GetComponent<BoxCollider>() != null){
	            		goBtnSend.GetComponent<BoxCollider>().enabled = false;
					}
	                break;
	            }
	            case 1: //send lives
	            {
	            	NGUITools.SetActive(BgSend, true);
	            	NGUITools.SetActive(BgWait, false);
	            	NGUITools.SetActive(BgShare, false);
					if(goBtnSend.GetComponent<BoxCollider>() != null){
	            		goBtnSend.GetComponent<BoxCollider>().enabled = true;
					}
			        break;
	            }
	            case 2:
	            {
	                goBtnSend.SetActive(false);
					break;
	            }
	            case 3: //share best record
	            {
	                NGUITools.SetActive(BgSend, false);
	            	NGUITools.SetActive(BgWait, false);
	            	NGUITools.SetActive(BgShare, true);
					if(goBtnSend.GetComponent<BoxCollider>() != null){
	            		goBtnSend.GetComponent<BoxCollider>().enabled = true;
					}
	                break;
	            }
            }
	        UIEventListener.Get(goBtnSend.gameObject).onClick += onBtnSendClick;
	        // Yields one frame per row, so a long list builds across frames and switchMode can
	        // stop it partway through.
	        yield return 0;
	    }
		// A cached build is always followed by an online fetch that replaces it.
		if(isPanelOld){
			StartCoroutine(getRankingData(false));
		}
		clipperPanel.GetComponent<UIScrollView>().ResetPosition();
	}

	//Load avatar of a user
	private IEnumerator loadAvatar(GameObject mRankingListItem, string avatar, bool isPanelOld, string mID)
	{
		// For the marker row this is the saved player avatar; otherwise it is the URL from the
		// entry.
		WWW wwwImage = new WWW(avatar);
		yield return wwwImage;
		// Target texture sized to the download; it is replaced by the default avatar when that is
		// used.
		Texture2D tex     = new Texture2D(wwwImage.texture.width, wwwImage.texture.height, TextureFormat.RGBA32, false);
		// An 8x8 result is treated as no usable image, the same size isErrorImage checks.
		if (wwwImage.texture.width == 8 && wwwImage.texture.height == 8)
		{
			if(isPanelOld){
				string playerID = gameSettings.GetPlayerID();
				// Cached mode tries a local copy whose path is built from the player ID and the
				// entry ID.
				avatar		= Application.persistentDataPath+"/"+playerID+"_"+mID+"_ava.png";
				wwwImage = new WWW(avatar);
				yield return wwwImage;
				if(wwwImage.texture.width == 8 && wwwImage.texture.height == 8){
					tex = Resources.Load("Textures/avatar50") as Texture2D;
				}
				else{
					wwwImage.LoadImageIntoTexture(tex);
				}
			}
			else{
				tex     = Resources.Load("Textures/avatar50") as Texture2D;
			}
		}
		else
		{
			wwwImage.LoadImageIntoTexture(tex);
		}
		// Online mode passes every texture, the default avatar included, to saveTextureToFile
		// under the entry ID.
		if(!isPanelOld){
			Util.saveTextureToFile(tex, mID+"_ava.png");
		}
		GameObject goPlayerAvatar   = Util.utilizer.FindChildByName(mRankingListItem.transform, "TexPlayerAvatar").gameObject;
		UITexture   ut              = goPlayerAvatar.GetComponent<UITexture>();
		Material    mMat;
		// A new material is made for each row, so setting mainTexture changes only this row's
		// avatar and not others sharing the original material.
		if (ut.material == null)
		{
			mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
		}
		else
		{
			mMat = new Material(ut.material);
		}
		ut.material = mMat;
		mMat.mainTexture = tex;
	}
	
	//Get quests information: From whom? What is the type of quest?
	private void getMyQuest()
	{
		if(Util.checkNetwork(mPanel)){
			StartCoroutine(cGetMyQuest());
		}
	}
	
	private IEnumerator cGetMyQuest(){
		WWWForm form = new WWWForm();
        form.AddField("method_id", "6");                            //Check my life method
        WWW www = Util.Execute(form, mPanel);
        yield return www;
        if (Util.checkRequest(www, mPanel)) 
        {
            var data = (IDictionary)MiniJSON.Json.Deserialize(www.text);
            // The entries in dat are kept for the mailbox, and their count drives the badge.
            usersSendQuest 	= (IList)data["dat"];
            setMailboxNotification(usersSendQuest.Count);
        }
	}

	//Set number of quest notification
	private void setMailboxNotification(int notifNum)
	{
		// A count of zero or less hides the badge.
		if(notifNum > 0){
			NGUITools.SetActive(MailboxNotifIcon, true);
			NGUITools.SetActive(MailboxNotifNum, true);
			MailboxNotifNum.GetComponent<UILabel>().text = notifNum.ToString();
		}
		else{
			NGUITools.SetActive(MailboxNotifIcon, false);
			NGUITools.SetActive(MailboxNotifNum, false);
		}
	}
	
	//Set number of new weapon notification
	private void setShopNotification(int notifNum)
	{
		if(notifNum > 0){
			NGUITools.SetActive(ShopNotifIcon, true);
			NGUITools.SetActive(ShopNotifNum, true);
			ShopNotifNum.GetComponent<UILabel>().text = notifNum.ToString();
		}
		else{
			NGUITools.SetActive(ShopNotifIcon, false);
			NGUITools.SetActive(ShopNotifNum, false);
		}
	}
	
	//Send life handle to a friend: Waiting, Send or Share happs
	private void onBtnSendClick(GameObject go){
		if(CanClick){
			// Clearing CanClick blocks re-entry while the handler runs; it is restored after the
			// switch.
			CanClick = false;
			// Relies on the row layout: the button's parent carries the row's UserItem.
			UserItem user = go.transform.parent.GetComponent<UserItem>();
			if(Util.checkNetwork(mPanel)){
				switch (user.Type)
	            {
		            case 0:	//waiting
		            {
		                break;
		            }
		            case 1: //send lives
		            {
						GoogleAnalytics.instance.TrackEvent("ClickBtn", "Send Quest", "ClickBtn", 0);
						// The send coroutine runs after this handler returns and CanClick is
						// restored.
						StartCoroutine(Util.sendQuestToFriend(mPanel, go));
				        break;
		            }
		            case 2:	//deleted
		            {
		                break;
		            }
		            case 3: //share best record
		            {
		                GoogleAnalytics.instance.TrackEvent("ClickBtn", "Ranking Share FB", "ClickBtn", 0);
		                string message = LanguageManager.Instance.GetTextValue("message.fb_share_score");
						// Fills the localized template's placeholders; for the marker row,
						// Position holds the player's position.
						message        = message.Replace("[user_name]", user.Name);
		                message        = message.Replace("[user_position]", user.Position);
		                message        = message.Replace("[ranking_mode]", MODE);
		
		                string scoredesc = " ";
		                // The marker row's Score is empty, so its description stays a single
		                // space.
		                if (user.Score.Length > 0)
		                {
		                    scoredesc = LanguageManager.Instance.GetTextValue("name.score") + ": " + user.Score;
		                }  
	                    FB.Feed
	                    (
	                        link: "https://apps.facebook.com/ninjalegend/",
	                        linkName: LanguageManager.Instance.GetTextValue("name.ninja_legend"),
	                        linkCaption: message,
	                        linkDescription: scoredesc,
	                        picture: "https://images.example/share_icon_512.png",
	                        callback: publishCompleted
	                    );
		                break;
		            }
	            }
			}
			CanClick = true;
		}
	}

	//Display friendly message to a user when sharing completed
	private void publishCompleted(FBResult result){
		// A reply with no "cancelled" key, or one whose value is not "true"/"True", shows the
		// success notice; a cancelled share shows nothing.
		var rs = (IDictionary)MiniJSON.Json.Deserialize(result.Text);
		if(rs["cancelled"]!=null){
			if(rs["cancelled"].ToString().Equals("true") || rs["cancelled"].ToString().Equals("True")){
			}
			else{
				Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.share_success"), Vector3.zero,mPanel);
			}
		}
		else{
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.share_success"), Vector3.zero,mPanel);
		}
	}
	
	//Hide scree cover when the screen has been initiated completely
	private void hideScreenCover(){
		Util.utilizer.hideScreenCover();
	}
	
	//Notify shopping tips to user  when he finish second play
	private void showShoppingTut()
	{
		if (CanClick)
		{
			// Shows only once, for a player with coins. The done flag is saved before the info
			// popup opens.
			if(!Util.utilizer.playerData.TutShoppingDone && Util.utilizer.playerData.Coin > 0){
				Util.utilizer.playerData.TutShoppingDone = true;
				Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
				Util.utilizer.ShowInfo(null, LanguageManager.Instance.GetTextValue("tutorial.title.shopping"), LanguageManager.Instance.GetTextValue("tutorial.content.shopping"), mPanel, btnShop, 0f, null,string.Empty);
	        }
		}
	}

	//Check if an avatar image is error or not
	public static bool isErrorImage(Texture tex)
	{
	    // True only for a non-null, unnamed 8x8 texture with bilinear filtering, aniso level 1,
	    // repeat wrap and zero mip bias.
	    return tex && tex.name == string.Empty && tex.height == 8 && tex.width == 8 && tex.filterMode == FilterMode.Bilinear && tex.anisoLevel == 1 && tex.wrapMode == TextureWrapMode.Repeat && tex.mipMapBias == 0;
	}
	
	//Convert time from minius to string corresponding to the language of user
	private string convertTimeResetRank(int time)
	{
		// The input is in seconds (DAY = 86400). Examples: 172800 gives "time.days" with 2; 90000
		// gives "time.day"; 5400 gives "time.hours" with 1 and 30; 120 gives 2 minutes; 60 or less
		// gives "time.a_minute".
		string result = string.Empty;
		int DAY			= 60*60*24;
		int HOUR		= 60*60;
		int MINUTE		= 60;
		if(time > DAY)
		{
			int day 	= time/DAY;
			if(day>1){
				result = LanguageManager.Instance.GetTextValue("time.days");
				result = result.Replace("[day_reset]", day.ToString());
			}
			else{
				result = LanguageManager.Instance.GetTextValue("time.day");
			}
		}
		else if (time == DAY)
		{
			result = LanguageManager.Instance.GetTextValue("time.a_day");
		}
		else if (time > HOUR)
		{
			int hour	= time/HOUR;
			int minute	= (time%HOUR)/MINUTE;
			result = LanguageManager.Instance.GetTextValue("time.hours");
			result = result.Replace("[hour_reset]", hour.ToString());
			result = result.Replace("[minute_reset]", minute.ToString());
		}
		else if(time == HOUR)
		{		
			result = LanguageManager.Instance.GetTextValue("time.a_hour");
		}
		else if (time > MINUTE)
		{
			int minute	= time/MINUTE;
			result = LanguageManager.Instance.GetTextValue("time.minutes");
			result = result.Replace("[minute_reset]", minute.ToString());
		}
		else
		{
			result = LanguageManager.Instance.GetTextValue("time.a_minute");
		}
		return result;
	}

    //Increase the diamonds of the current user when he earns them in Top offers  
	private void OnTapJoyDiamondEarned(int numDiamond)
	{
		// The diamond shop, opened over the main menu (which then takes no clicks), credits the points through its own TapJoy.
		if (!CanClick) return;
		// Without a network the reward is not applied, and only clicking is re-enabled through the
		// BasicScreen component.
		if (Util.checkNetwork(mPanel))
		{
			// Kept for the log call in OnTapJoyDiamondUpdated.
			diamond_old = Util.utilizer.playerData.Diamond;
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "[TapJoy] Earn "+numDiamond+" Diamond", "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);	
			try{
		        // The success and failure methods below are passed by name as strings, so renaming
		        // them breaks the callback.
		        StartCoroutine(Util.updateDiamond(this.gameObject, numDiamond, "OnTapJoyDiamondUpdated", numDiamond, "onDiamondUpdateFailed"));
			}catch {//update local
			    // If starting the update throws, the diamonds are credited locally and saved.
			    Util.utilizer.playerData.Diamond += numDiamond;
				Util.utilizer.GetComponent<GameSettings>().SavePlayerProperties();
			}
		}
		else
		{
			GetComponent<BasicScreen>().CanClick = true;
		}
	}

	//Log history diamond recently earned of a user
	private void OnTapJoyDiamondUpdated(int numDiamond)
	{
		StartCoroutine(Util.sendLogDiamond( "[TapJoy] Earn "+numDiamond+" Diamond", diamond_old, "Buy Diamond" ));
	}
	
	//Notify result when increasing diamond of user happens failed
	private void onDiamondUpdateFailed()
	{
		// Hides the loading indicator and re-enables clicks on this screen.
		Util.utilizer.HideLoading();
		CanClick = true;
		if (GetComponent<BasicScreen>() != null)
		{
			GetComponent<BasicScreen>().CanClick = true;
		}
	}
}
