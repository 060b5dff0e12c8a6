using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Main : MonoBehaviour {
	public static int BATTLE_COUNT = 0;
	private Camera mainCamera;
	private bool quitConfirming = false;
	private int diamond_old;
	private float currentTimeScale = 1f;
	private string debugText = string.Empty;

	// Use this for initialization
	void Start ()
	{
		GoogleAnalytics.instance.SetVersion("Android " + Util.CurrentVersion);
		StartCoroutine("instantiate");
	}
	
	IEnumerator instantiate()
	{
		Util.utilizer.showScreenCover(new Color(0f,0f,0f,1f));
		yield return null;
		
		#if !UNITY_EDITOR
		Util.ninjaPlugin = new AppCCloud()
	          .On(AppCCloud.API.Data)
	          .On(AppCCloud.API.Gamers)
	          .On(AppCCloud.API.Purchase)
	          .On(AppCCloud.API.Push)
	          .On(AppCCloud.API.Reward)
	          .Start();
		#endif
		
		Util.utilizer.switchScreen(null, BasicScreen.ScreenID.StartGame, false);
		
		yield return new WaitForSeconds(1.2f);
		
		Util.utilizer.hideScreenCover();
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (Application.platform == RuntimePlatform.Android)
	    {
	        if (Input.GetKeyUp(KeyCode.Escape))
	        {
              OnQuitGame();
	        }
	    }
	}
	
	private void OnQuitGame()
	{
		if(Util.utilizer!=null && Util.utilizer.InfoBar!=null)
		{
			TapjoyPlugin.HideDisplayAd ();
			if(!quitConfirming)
			{
				if(Util.utilizer.goTargetScreen!=null && Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().CanClick)
				{
					if(Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().screenID==BasicScreen.ScreenID.MainMenu || Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().screenID==BasicScreen.ScreenID.StartGame)
					{
						if(!Util.CheckRooted())
						{
							if(Util.utilizer.DirectTapAd!=null)
							{
								Util.utilizer.DirectTapAd.ShowFinishScreen(true);
							}
						}
						else
						{
							if(Application.systemLanguage == SystemLanguage.Japanese 
							   || ((System.DateTime.Now.Hour-System.DateTime.UtcNow.Hour)==9
							   || Util.utilizer.Language.Equals("ja")))
							{
								#if !UNITY_EDITOR
								Util.ninjaPlugin.Ad.ShowCutinViewFinish_Android();
								#endif
							}
						}
						showGameExitConfirm();
					}
					else if(Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().screenID == BasicScreen.ScreenID.Battle)
					{
						if(Util.utilizer.goTargetScreen.GetComponent<Battle>().LevelSelector!=null)
						{
							Util.utilizer.goTargetScreen.GetComponent<Battle>().LevelSelector.GetComponent<LevelSelector>().SwitchBack();
						}
						else if(!Util.utilizer.goTargetScreen.GetComponent<Battle>().Paused && !Util.utilizer.goTargetScreen.GetComponent<Battle>().Over && Util.utilizer.goTargetScreen.GetComponent<Battle>().BattleStarted)
						{
							Util.utilizer.goTargetScreen.GetComponent<Battle>().Pause();
						}
					}
					else if(Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().screenID != BasicScreen.ScreenID.Result)
					{
						Util.utilizer.switchScreen(Util.utilizer.goTargetScreen, BasicScreen.ScreenID.Generic, true);
					}
				}
			}
		}
	}
	
	private void showGameExitConfirm()
	{
		quitConfirming = true;
		currentTimeScale = Time.timeScale;
		Time.timeScale = 0.5f;
		
		GameObject nGenericConfirm = NGUITools.AddChild(Util.utilizer.InfoBar.transform.parent.gameObject, Util.utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm));
		nGenericConfirm.GetComponent<UIPopUp>().ParentScreen = gameObject;
		nGenericConfirm.GetComponent<UIPopUp>().OnCloseCaller = gameObject;
		nGenericConfirm.GetComponent<UIPopUp>().OnCloseCallBack = "onQuitCanceled";
		nGenericConfirm.GetComponent<GenericConfirm>().SetUp(null,LanguageManager.Instance.GetTextValue("message.exit"), gameObject, "onQuitConfirmed",false);
	}
	
	private void onQuitConfirmed()
	{
		Application.Quit();
	}
	
	private void onQuitCanceled()
	{
		Time.timeScale = currentTimeScale;
		quitConfirming = false;
	}
	
	void Awake()
	{
		Application.RegisterLogCallback(CaptureLog);
	}
	
	void CaptureLog (string condition, string stacktrace, LogType type)
	{
		string time = "------------------------------------------------------------------------------\r\n";
		debugText = time + type + " " + Time.realtimeSinceStartup + "\r\n" + condition + "\r\n" + stacktrace + debugText;
		if(type== LogType.Exception)
		{
			Debug.LogError ("EXCEPTION: " + debugText);
		}
	}
	
	void OnTapJoyDiamondEarned(int numDiamond)
    {
		if(Util.checkNetwork(Util.utilizer.goTargetScreen))
		{
			diamond_old = Util.utilizer.playerData.Diamond;
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "[TapJoy] Earn " + numDiamond + " Diamond", "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);
			try
			{
				StartCoroutine(Util.updateDiamond(gameObject, numDiamond,"OnTapJoyDiamondUpdated", numDiamond, "onDiamondUpdateFailed"));
			}
			catch
			{
				Util.utilizer.playerData.Diamond += numDiamond;
				Util.utilizer.GetComponent<GameSettings>().SavePlayerProperties();
			}
		}
		else
		{
			Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().CanClick = true;
		}	
	}
	
	void OnTapJoyDiamondUpdated(int numDiamond)
	{
		StartCoroutine(Util.sendLogDiamond("[TapJoy] Earn " + numDiamond + " Diamond", diamond_old, "Buy Diamond"));
	}
	
	void onDiamondUpdateFailed()
	{
		Util.utilizer.HideLoading();
		
		if(Util.utilizer.goTargetScreen.GetComponent<BasicScreen>()!=null)
		{
			Util.utilizer.goTargetScreen.GetComponent<BasicScreen>().CanClick = true;
		}
	}
}
