/*
 * Runs the options popup, which edits the settings held on the shared Util.utilizer object. Start
 * loads the sliders, weather toggle, version label, language highlight and player ID from that
 * shared state, and hooks up the click handlers. OnGUI copies the slider values back on every GUI
 * event, so volume changes take effect at once. Save writes them out through GameSettings and
 * closes the popup. The credits run in a loop: animateCredits, the coroutine and fadeCredits each
 * start the next step, and fadeCredits hands back to animateCredits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Options : BasicScreen
{
	public GameObject btnDone;
	public GameObject sldSound;
	public GameObject sldMusic;
	
	public GameObject cbxWeatherOn;
	public GameObject btnCoinPlus;
	public GameObject btnWeaponModification;
	public GameObject BtnEn, BtnJp;	
	
	public GameObject SprtLangSelected;
	
	public GameObject Billboard ;
	public GameObject CreditsPanel ;
	
	public UILabel TxtVersion;
	
	private GameSettings gameSettings;
	private UIPopUp uiPopup;

	public UILabel TxtID;

	private static  Dictionary<string, int> lp ;
	
	// Use this for initialization
	private void Start()
	{
		GoogleAnalytics.instance.TrackSession(true);
        GoogleAnalytics.instance.TrackAppview("Options Screen");
        GoogleAnalytics.instance.TrackSession(false);
        setupWidgets();
		uiPopup = (UIPopUp)gameObject.GetComponent(typeof(UIPopUp));
		UIEventListener.Get(btnDone.gameObject).onClick += Save;
        UIEventListener.Get(cbxWeatherOn.gameObject).onClick += switchWeather;
        UIEventListener.Get(btnCoinPlus.gameObject).onClick += onCoinPlus;
        UIEventListener.Get(btnWeaponModification.gameObject).onClick += OnWeaponModificationClick;
		UIEventListener.Get(BtnEn.gameObject).onClick += OnLangEn ;
		UIEventListener.Get(BtnJp.gameObject).onClick += OnLangJp ;
		// Any language other than "ja" gets the English highlight.
		setBtnLang(Util.utilizer.Language);
		
				Panels.Add(CreditsPanel);
				
				// Starts the credits loop one second after opening.
				Invoke("animateCredits" , 1) ;


		gameSettings = Util.utilizer.GetComponent<GameSettings>() ;
		string playerID = gameSettings.GetPlayerID () ;
		// An empty ID or "registry" shows nothing. "Me_abc" shows as "ID: abc". Any other ID, such
		// as "xyz", shows as "ID: xyz".
		if (playerID == null || playerID.Length <= 0 || playerID.Equals("registry"))
		{
			playerID = string.Empty ;
		}
		else if (playerID.StartsWith("Me_"))
		{
			playerID = "ID: " + playerID.Substring(3) ;	// "Me_" を除く。
		}
		else if (playerID.Length > 0)
		{
			playerID = "ID: " + playerID ;
		}
		TxtID.text = playerID ;
	
	}

	private void setupWidgets() 
	{
		sldSound.GetComponent<UISlider>().value = Util.utilizer.soundSize;
		sldMusic.GetComponent<UISlider>().value = Util.utilizer.musicSize;
        cbxWeatherOn.GetComponent<UIToggle>().value = Util.utilizer.Ambient.activeSelf;
		TxtVersion.text = "v"+Util.CurrentVersion ;
	}

    private void switchWeather(GameObject go)
    {
        Util.utilizer.DisplayWeather(!Util.utilizer.Ambient.activeSelf);
        // Reads the ambient state back after switching, so the checkbox shows what DisplayWeather
        // actually left.
        cbxWeatherOn.GetComponent<UIToggle>().value = Util.utilizer.Ambient.activeSelf;
    }

    private void onCoinPlus(GameObject go)
    {
        // Each press adds 1000 coins and 10 diamonds, and raises the matching Added counters by
        // the same amounts.
        Util.utilizer.playerData.Coin += 1000;
        Util.utilizer.playerData.AddedCoin += 1000;
        Util.utilizer.playerData.Diamond +=10;
        Util.utilizer.playerData.AddedDiamond += 10;
    }

    private void OnWeaponModificationClick(GameObject go)
    {
        // CanClick is cleared before spawning, so repeated clicks cannot open more than one table.
        if (CanClick)
        {
            CanClick = false;
            // The table is parented to this popup's parent screen and given the same ParentScreen,
            // so it outlives this popup, which closes below.
            GameObject pwt = NGUITools.AddChild(GetComponent<UIPopUp>().ParentScreen, (GameObject)Resources.Load("Prefabs/Popup/pWeaponModificationTable"));
            pwt.GetComponent<UIPopUp>().ParentScreen = GetComponent<UIPopUp>().ParentScreen;
            pwt.GetComponent<WeaponModificationTable>().Setup();

			Util.utilizer.DismissInfoPad () ;
            uiPopup.OnClose(go);
        }
    }

	private void OnGUI() 
	{
		// OnGUI can run several times per frame, and the live values are pushed each time, so Save
		// only needs to persist them.
		Util.utilizer.soundSize = sldSound.GetComponent<UISlider>().value;
		Util.utilizer.musicSize = sldMusic.GetComponent<UISlider>().value;
		if(Util.utilizer.BgmIsPlaying && Util.utilizer.BgmAudioSource != null) 
		{
            Util.utilizer.BgmAudioSource.volume = Util.utilizer.musicSize;
		}
	}

	private void Save(GameObject go) 
	{
		gameSettings.SaveGameSettings();
		gameSettings.SavePlayerProperties();

        // Save persists settings and player properties before sending user info, then closes the
        // popup.
        Util.updateUserInfo(true, null, string.Empty);

		uiPopup.OnClose(go);
	}
	
	void OnLangEn(GameObject go) 
	{
		// Skips reloading the language when it is already selected.
		if( Util.utilizer.Language != "en" ) {
			
			LanguageManager.Instance.ChangeLanguage("en");
			Util.utilizer.Language = "en" ;
			setBtnLang("en") ;
			
		}
		
	}
	
	void OnLangJp(GameObject go) 
	{
		if( Util.utilizer.Language != "ja" ) {
			
			LanguageManager.Instance.ChangeLanguage("ja");
			Util.utilizer.Language = "ja" ;
			setBtnLang("ja") ;
			
		}
		
	}
	
	void setBtnLang(string lang)
	{
		
		TweenAlpha.Begin(SprtLangSelected, 0.1f,1f);
		
		switch(lang) {
			
			case "ja" :
				
				iTween.MoveTo(SprtLangSelected,iTween.Hash( "time" , 0.2f , "x" ,BtnJp.transform.localPosition.x , "y" ,BtnJp.transform.localPosition.y , "islocal",true));
			
				// The unselected button is dimmed to grey (88/255 per channel, full alpha), and
				// the selected one stays white.
				BtnEn.GetComponent<UISprite>().color = new Color(88 / 255.0f, 88 / 255.0f, 88 / 255.0f, 255 / 255.0f);
				BtnJp.GetComponent<UISprite>().color = Color.white;
			
			break;
			
			default :
				
				iTween.MoveTo(SprtLangSelected,iTween.Hash( "time" , 0.2f , "x" ,BtnEn.transform.localPosition.x , "y" ,BtnEn.transform.localPosition.y , "islocal",true));
			
				BtnEn.GetComponent<UISprite>().color = Color.white;
				BtnJp.GetComponent<UISprite>().color = new Color(88 / 255.0f, 88 / 255.0f, 88 / 255.0f, 255 / 255.0f);
				
			break ;	
			
		}
		
		
	}
	
	void animateCredits()
	{
		
			StartCoroutine(cAnimateCredits());
			
	}
	
	IEnumerator cAnimateCredits()
	{
		
		// Resets x and y to 0 but keeps z, so each pass of the loop scrolls from the same start.
		Billboard.transform.localPosition = new Vector3(0,0,Billboard.transform.localPosition.z);
			
			
			TweenAlpha.Begin(CreditsPanel, 0.8f, 1f);
			
			yield return new WaitForSeconds(0.5f);
			
			// Scrolls the billboard linearly to y = 1400 over 60 seconds. When it finishes, iTween
			// calls fadeCredits on this object.
			iTween.MoveTo(Billboard,iTween.Hash( "time" , 60 , "y" ,1400 , "easetype", "linear", "islocal",true,
													"oncomplete", "fadeCredits", "oncompletetarget", gameObject));
			
	
	}
	
	void fadeCredits()
	{
				
				TweenAlpha _ta = TweenAlpha.Begin (CreditsPanel, 0.8f, 0f);
				// When the fade-out ends, NGUI calls animateCredits by name on this object, which
				// starts the next pass.
				_ta.callWhenFinished = "animateCredits" ;
				_ta.eventReceiver = gameObject ;
				
	}
	
}
