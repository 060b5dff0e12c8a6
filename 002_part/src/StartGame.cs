/*
 * Runs the start screen. Start checks for updates, sets the language, shows ads, wires the buttons
 * and picks a guest or linked layout from the saved player ID. It then makes itself FBManager's
 * receiver. Guest IDs go straight to the loading screen. Linked IDs log in to Facebook when online
 * and reach the loading screen through authFacebookFinished. The loading screen calls switchScreen
 * by name, which fetches news when online and then opens the main menu.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using Facebook;

public class StartGame : BasicScreen {

	GameObject progressBar;
	GameObject BtnStart;
	GameObject mPanel = null;

	string versionIOSAvailble = string.Empty;

	void Start () {
		DankDriver.Instance.StartTracking();
		// A negative comparison result brings up the update prompt.
		if (Util.compareVersion (Util.CurrentVersion, Util.VersionOnStore) < 0) {
			Util.showPopUpCheckUpdate();
		}

		// An empty language falls back to the system language.
		if(Util.utilizer.Language == string.Empty)
			Util.utilizer.Language = LanguageManager.Instance.GetSystemLanguage();

		// When CheckRooted is true, a banner is shown, from Nend for "ja" and AdMob otherwise; if
		// not, DirectTapAd icons are shown when present.
		if(Util.CheckRooted()){
			if(Util.utilizer.Language.Equals("ja")){
				NendPlugin.CreateBannerView(119336, "NEND_API_KEY_PLACEHOLDER", false);
			}else
			{
				AdMobPlugin.CreateBannerView("ADMOB_AD_UNIT_ID_PLACEHOLDER", AdMobPlugin.AdSize.Banner, false);
				AdMobPlugin.RequestBannerAd(true);
			}
		}
		else if (Util.utilizer.DirectTapAd != null)
		{
			Util.utilizer.DirectTapAd.ShowIcons(5, 10000, "'bottom'");
		}

		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("StartGame Screen");
		Init ();
		mPanel = Util.utilizer.FindChildByName (transform, "Panel").gameObject;
		
		BtnStart = Util.utilizer.FindChildByName (gameObject.transform, "BtnStart").gameObject;
		UIEventListener.Get (BtnStart.gameObject).onClick += OnStartClick;

		GameObject BtnConnectFB = Util.utilizer.FindChildByName (gameObject.transform, "BtnConnectFB").gameObject;
		UIEventListener.Get (BtnConnectFB.gameObject).onClick += OnFBClick;
		progressBar = Util.utilizer.FindChildByName (gameObject.transform, "ProgressBar").gameObject;
		// Stays hidden until a Facebook login starts.
		progressBar.SetActive (false);
		
		string player_id = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();

		Util.ninjaPlugin.Ad.RunExceptionHandler (player_id, Util.SERVER_URL);
		// The same guest test appears in OnStartClick; the two must stay in sync.
		if (player_id == null || player_id.Length == 0 || player_id.StartsWith("Me_") || player_id.Equals("registry"))
		{
			BtnConnectFB.gameObject.SetActive(true);
			Util.utilizer.FindChildByName(BtnStart.transform, "BgGuestPlay").gameObject.SetActive(true);
			Util.utilizer.FindChildByName(BtnStart.transform, "BgStart").gameObject.SetActive(false);
			Util.utilizer.FindChildByName(BtnStart.transform, "Text").gameObject.SetActive(false);
		}
		else
		{
			BtnConnectFB.gameObject.SetActive(false);
			BtnConnectFB = null;
			Util.utilizer.FindChildByName(BtnStart.transform, "BgStart").gameObject.SetActive(true);
			Util.utilizer.FindChildByName(BtnStart.transform, "Text").gameObject.SetActive(true);
			Util.utilizer.FindChildByName(BtnStart.transform, "BgGuestPlay").gameObject.SetActive(false);
		}

		// The receiver must be set before either button can call FBManager.Login, or results would
		// go elsewhere.
		initFacebook();
	}
	
	void initFacebook(){
		FBManager.inst.eventReceiver = gameObject;
		// SendMessage looks the method up by this exact string, so renaming authFacebookFinished
		// needs a change here too.
		FBManager.inst.callWhenFinished = "authFacebookFinished";

	}
	
	void OnStartClick (GameObject go)
	{
		if(CanClick)
		{
			// Cleared here so the start button acts only once; a cancelled Facebook login gives it back.
			CanClick = false;
			string player_id = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();
			if (player_id == null || player_id.Length == 0 || player_id.StartsWith("Me_")
				|| player_id.Equals("registry"))
			{
				GoogleAnalytics.instance.TrackEvent("ClickBtn", "Guest Play", "ClickBtn", 0);
				Util.utilizer.ShowLoadingScreen(gameObject, "switchScreen", false);
			}
			else
			{
				GoogleAnalytics.instance.TrackEvent("ClickBtn", "Start (With FB)", "ClickBtn", 0);
				if(Util.checkNetwork(mPanel)){
					FBManager.inst.Login();
					
				}
				else
				{
					// Offline players skip login and load the menu directly.
					progressBar.SetActive(false);
					Util.utilizer.ShowLoadingScreen(gameObject, "switchScreen", false);
				}
			}
		}
	}

	/// <summary>
	/// Called by name from the loading screen via the "switchScreen" argument.
	/// </summary>
	void switchScreen()
	{
		StartCoroutine (cSwitchScreen ());
	}
	
	IEnumerator cSwitchScreen()
	{
		// A zero wait still moves the rest to a later frame.
		yield return new WaitForSeconds (0.0f);
		if (Util.checkNetwork (null)) {
			StartCoroutine (getNews());
		}
		else{
			startMainMenu();

		}
	}
	
	void OnFBClick (GameObject go)
	{
		if(CanClick)
		{
			// CanClick is not cleared here, so the start button stays usable during this login.
			if(Util.checkNetwork(mPanel))
			{
				progressBar.SetActive(true);
				FBManager.inst.Login();
			}
		}
	}
	
	void authFacebookFinished(FBResult result){
		// Checks FB.IsLoggedIn rather than the result, because FBManager sends success and failure
		// alike.
		if(FB.IsLoggedIn)
		{
			reloadDataFBCallback();
		}
		else
		{
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.facebookcancel"), Vector3.zero,mPanel);
			CanClick = true;
		}
		// Hidden on both outcomes.
		progressBar.SetActive(false);
	}
	
	void reloadDataFBCallback()
	{
		GoogleAnalytics.instance.TrackEvent("ClickBtn", "FB Connect", "ClickBtn", 0);

		Util.utilizer.ShowLoadingScreen(gameObject, "switchScreen", false);
	}
	
	IEnumerator getNews()
	{
		WWWForm form = new WWWForm ();
		
		form.AddField ("method_id", "12");
		// The server only gets "ja" or "en"; other languages fall back to "en".
		if (Util.utilizer.Language.Equals ("ja")) {
			form.AddField ("language", "ja");
		} else {
			form.AddField ("language", "en");
		}
		
		WWW www = Util.Execute(form);
		
		yield return www;
		
		if (Util.checkRequest(www))
		{
			string data = www.text;
			
			IDictionary _response = (IDictionary)Json.Deserialize(data);
			IList _dat = (IList)_response["dat"];
			// News is saved and the notice board is created only when the list is non-empty and no
			// board already exists.
			if (_dat != null && _dat.Count > 0) {
				Util.writeStringToFile(data,"news");

				if(Util.utilizer.pNoticeBoard == null){
					Instantiate(Util.utilizer.getScreen(ScreenID.NoticeBoard), new Vector3(0, 0, 1), Quaternion.identity);
				}
			}
		}
		// Reached whether or not the request succeeded, so news failures never block the menu.
		startMainMenu();
	}

	void startMainMenu()
	{
		if (Util.utilizer.DirectTapAd != null)
		{
			Util.utilizer.DirectTapAd.DismissIcon();
		}
		
		if(Util.utilizer.Language.Equals("ja")){
			NendPlugin.HideBannerView();
		}else
		{
			AdMobPlugin.HideBannerView();
		}

		// A background is picked only when none is set yet.
		if(Util.utilizer.MovingBackground.GetComponent<UITexture>().mainTexture == null)
		{
			int RandomNumber = NGUITools.RandomRange(0,3);
			
			Utilizer.BackgroundID backgroundID;
			// Values 0, 1 and 2 map to the first three backgrounds; any other value gives
			// SpringField.
			if(RandomNumber == 0){
				backgroundID = Utilizer.BackgroundID.Garden;
			}else if(RandomNumber == 1){
				backgroundID = Utilizer.BackgroundID.Night;
			}else if(RandomNumber == 2){
				backgroundID = Utilizer.BackgroundID.WinterRoad;
			}else{
				backgroundID = Utilizer.BackgroundID.SpringField;
			}
			Util.utilizer.ChangeBackground(backgroundID);
		}
		
		// Pairs with the TrackSession(true) call in Start.
		GoogleAnalytics.instance.TrackSession(false);
		Util.utilizer.switchScreen (BtnStart, BasicScreen.ScreenID.MainMenu, false, "hideScreenCover");
	}
}
