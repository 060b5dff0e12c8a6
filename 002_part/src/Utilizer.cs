/*
 * Acts as the shared MonoBehaviour that drives UI screen navigation, screen-cover and loading
 * overlays, notice and info pads, the scrolling background with its ambient effects and background
 * music, plus small geometry and unit helpers. getScreen lazily loads screen prefabs from
 * Resources. switchScreen slides and fades the clicked screen's root out and destroys it, then
 * instantiates the target a third of the way into the move and slides it in, keeping a back stack
 * in each screen's BasicScreen.previousIDs. Switch state lives in goTargetScreen, goCurrentScreen,
 * goClickedButton and callOnShown, and each switch overwrites it. NGUI and iTween tweens call back
 * into this object by method name (enablePanel, immediateDestroy, hideScreenCover,
 * resetDimCoverDepth, disableLoading), so those names must stay unchanged.
 */
using UnityEngine;
using System;
using System.Collections;
using MiniJSON;

//This top-level class is made to handle tasks of these kinds:
//- Functions that are general to the game and are not monitored by the Game class
//- Functions that are general to the game and are concerned about the stats of the servers, internet connection, mobile devices
//- Functions that are general to the game and are concerned about update, such as updating the game screen, updating the game info contents, parsing info .properties file ...
public class Utilizer : MonoBehaviour 
{
	
	//the global camera used by all game objects
	public Camera WorldCamera;
	/// <summary>
	/// Corners of the camera view in world space, refreshed by retrieveScreenStats and then split
	/// into top, right, bottom and left.
	/// </summary>
	private Vector3 topRight, bottomLeft;
	
	//the game objects play and own the UI screens - one of them will be enabled and the remaining ones are disabled
	public GameObject goTargetScreen, goCurrentScreen;
	//caches the UI button being pressed
	private GameObject goClickedButton;
	
	//object used to send HTTP requests to the server
	private WWW www;
	
	//boundaries and dimension of the screen in world units
	public float top, right, bottom, left, height, width;
	public float pixelRatio;
	
	//the screens/popups to be enabled and added to the scene
	public GameObject InfoBar,
						ItemChooser,
						LuxuryShop,
						MainMenu,
						Prepare,
						Profile,
						Shop,
						Result,
						pConsumableShop,
						pInvite,
						pMailBox,
						pNoticeBoard,
						pOptions,
						pPowerupWeapon,
						pSimpleNoticePad,
						pFloatingInfoPad,
						Battle,
						pLoading,
						DimCover;
	
	/// <summary>
	/// Full-screen texture tinted by showScreenCover and FlashScreen; its tweens report back to
	/// this object by method name.
	/// </summary>
	public UITexture ScreenCover;
	public GameObject MovingBackground, pNewBattleStage, pPause, pGameOver, pContinueConfirm, pLevelSelector, StartGame, ShopNinja, pGenericConfirm;
	
	/// <summary>
	/// Each value selects one texture from Textures and one ambient effect in ChangeBackground.
	/// </summary>
	public enum BackgroundID{
		Garden,
		Night,
		WinterRoad,
		SpringField
	};
	
	public WeaponPackage weaponPackage;
	public ItemPackage itemPackage;
	public EnemyPackage enemyPackage;
	public BattleData battleData;
	public PlayerData playerData;
	public CharacterPackage characterPackage;
	
	//external services
	public DirectTap DirectTapAd;
	
	//Ambient effect shape collection
	public GameObject Ambient;
	
	//others
	public GameObject AmbFireflies;
	public GameObject AmbLeaves;
	public GameObject AmbRain;
	public GameObject AmbSakura;
	public GameObject AmbSnow;
	
	public AudioSource BgmAudioSource;
	/// <summary>
	/// Set before the fade starts in PlayBGM and StopBGM; a running fade-out reads it to stop early
	/// when the music is started again.
	/// </summary>
	[HideInInspector] public bool BgmIsPlaying = false;
	
	public bool SoundOn
	{
		get {return mSoundOn;}
		set {mSoundOn = value;}
	}
	
	public bool BgmOn
	{
		get {return mBgmOn;}
		set {mBgmOn = value;}
	}
	
	private bool mSoundOn;
	private bool mBgmOn;
	
	/// <summary>
	/// Last speed passed to moveBackground, stored before the scaling applied for the
	/// MovingBackground component.
	/// </summary>
	[HideInInspector] public float BackgroundSpeed;
	
	//screen fading, moving durations
	float screenFadeDuration = 0.5f;
	/// <summary>
	/// Slide duration for screen switches; the new screen is instantiated after a third of it (0.5
	/// s gives about 0.167 s), while the old one is still sliding out.
	/// </summary>
	public float defaultMovingTime = 0.5f;
	/// <summary>
	/// Hold time before hideScreenCover starts fading the cover; showScreenCover overwrites it on
	/// every call, so it reflects the latest caller.
	/// </summary>
	public float screenFadeDelay = 1.0f;
	
	//sound level
	[HideInInspector] public float soundSize = 1.0f;
	/// <summary>
	/// Multiplier for every volume step written by fadeAudio, so a fade-in ends at musicSize rather
	/// than full volume.
	/// </summary>
	[HideInInspector] public float musicSize = 1.0f;
	[HideInInspector] public string Language = "en";
	
	// cached notice and info pads
	GameObject simpleNoticePad, floatingInfoPad;
	
	//name of the method to be called when a screen is shown
	string callOnShown;
	
	void Start()
	{
		
	}
	
	public void setupCamera(Camera camera)
	{
		
	}
	
	//retrieve stats of the screen: its boundaries and dimension
	public void retrieveScreenStats(Camera camera)
	{
		//get the dimension of the screen
		topRight = camera.ViewportToWorldPoint (new Vector3(1f,1f,0));
		bottomLeft = camera.ViewportToWorldPoint (new Vector3(0,0,0));
		top = topRight.y;
		right = topRight.x;
		bottom = bottomLeft.y;
		left = bottomLeft.x;
		
		// Abs keeps both sizes positive; with the example above, height is 2 and width about 3.56.
		height = Mathf.Abs(top - bottom);
		width = Mathf.Abs(left - right);
	}
	
	//switch screens
	public GameObject switchScreen(GameObject clickedButton, BasicScreen.ScreenID targetID, bool switchingBack = false, string callOnShown = "", bool willEnableTargetOnFinish = true)
	{
		// Floating info and notice pads are dismissed first so they do not stay over the screen
		// being replaced.
		DismissInfoPad();
		DismissNotice();
		
		TapjoyPlugin.HideDisplayAd();
		
		// Stored for enablePanel, which sends this method name to the new screen's root once it
		// has finished sliding in.
		this.callOnShown = callOnShown;
		goClickedButton = clickedButton;
		
		//check if this function is called many times continuously or it is called for the 1st time
		if (goTargetScreen != null)
		{
			//if switching back, it demands that the goTargetScreen must be overwritten by the new screen pulled up from the stack
			if(goTargetScreen.GetComponent<BasicScreen>().screenID != getScreen(targetID).GetComponent<BasicScreen>().screenID)
			{
				// After a first switch, goTargetScreen holds the live instance created by
				// instantiateTargetScreen. The check above therefore compares the shown screen's
				// ID with the requested prefab's ID, and asking for the screen already shown
				// returns null without a transition. The pads are still dismissed, and callOnShown
				// and goClickedButton are still overwritten.
				goTargetScreen = getScreen(targetID);
				// StartCoroutine runs instantiateTargetScreen up to its first wait right away, so
				// the old screen's fade-out starts before goCurrentScreen is updated below. The
				// instantiation happens later and reads the updated goCurrentScreen.
				StartCoroutine(instantiateTargetScreen(switchingBack, willEnableTargetOnFinish));
				
				if(clickedButton != null)
				{
					// The clicked button's root is taken as the screen being left; when
					// clickedButton is null, goCurrentScreen keeps its earlier value and no
					// fade-out is started.
					goCurrentScreen = clickedButton.transform.root.gameObject;
					disablePanel(goCurrentScreen);
				}
				
				return goTargetScreen;
			}
			else
			{
				return null;
			}
		}
		else
		{
			// First switch: there is no earlier target, so the same steps run without the
			// same-screen check.
			goTargetScreen = getScreen(targetID);
			StartCoroutine(instantiateTargetScreen(switchingBack, willEnableTargetOnFinish));
			
			if(clickedButton != null)
			{
				goCurrentScreen = clickedButton.transform.root.gameObject;
				disablePanel(goCurrentScreen);
			}
			
			return goTargetScreen;
		}
	}
	
	//instanstiate and initialize the target screen by retrieving it from resource
	IEnumerator instantiateTargetScreen(bool switchingBack, bool willEnableTargetOnFinish = true)
	{
		// Only a clicked button identifies a screen to slide away; moveFadeOut destroys that root
		// when its move completes.
		if (goClickedButton != null)
		{
			StartCoroutine(moveFadeOut(switchingBack));
		}
		
		// Waiting a third of defaultMovingTime lets the old screen start leaving while it still
		// exists, since it is destroyed only at the end of the full move.
		yield return new WaitForSeconds(defaultMovingTime / 3);
		
		if (switchingBack)
		{
			// Going back builds the prefab returned by the current screen's getPreviousScreen, not
			// the targetID given to switchScreen.
			goTargetScreen = (GameObject)Instantiate(goCurrentScreen.GetComponent<BasicScreen>().getPreviousScreen());
			disablePanel(goTargetScreen);
			
			// previousIDs works as a stack with the newest entry at index 0, because the forward
			// branch inserts there, so removing index 0 pops the screen being returned to.
			// Example: going back from a screen whose stack is [Shop, MainMenu] leaves [MainMenu]
			// on the restored screen.
			goTargetScreen.GetComponent<BasicScreen>().previousIDs = goCurrentScreen.GetComponent<BasicScreen>().previousIDs;
			goTargetScreen.GetComponent<BasicScreen>().previousIDs.RemoveAt(0);
			yield return 0;
			// Coming back, the restored screen starts one world unit to the left and slides right
			// to the centre, mirroring the old screen moving right; the position is set one frame
			// after instantiation.
			goTargetScreen.transform.position = new Vector3(-1f, 0, 0.1f);
		}
		else
		{
			// Replaces the prefab reference with its clone, so from here on goTargetScreen is the
			// live screen, and it is the one compared on the next switchScreen call.
			goTargetScreen = (GameObject)Instantiate(goTargetScreen);
			disablePanel(goTargetScreen);
			
			//update the previous screen IDs
			if (goCurrentScreen != null)
			{
				// Copies the current screen's history, then pushes the current screen ID at the
				// front. Example: leaving Shop, whose stack is [MainMenu], gives the new screen
				// [Shop, MainMenu].
				for(int i = 0; i < goCurrentScreen.GetComponent<BasicScreen>().previousIDs.size; i++)
				{
					goTargetScreen.GetComponent<BasicScreen>().previousIDs.Add(goCurrentScreen.GetComponent<BasicScreen>().previousIDs[i]);
				}
				goTargetScreen.GetComponent<BasicScreen>().previousIDs.Insert(0, goCurrentScreen.GetComponent<BasicScreen>().screenID);
			}
			
			yield return 0;
			// A forward switch starts the new screen one unit to the right, opposite to the old
			// screen moving left.
			goTargetScreen.transform.position = new Vector3(1f, 0, 0.1f);
		}
		// Slides the new screen to the origin. When willEnableTargetOnFinish is false the enable
		// callback is skipped, so CanClick stays false as set by disablePanel.
		StartCoroutine(moveFadeIn(willEnableTargetOnFinish));
	}
	
	//move and fade a screen in the scene
	IEnumerator moveFadeIn(bool willEnableTargetOnFinish = true)
	{
		moveFadeIn(goTargetScreen, new Vector3(0, 0, 0), defaultMovingTime, true, willEnableTargetOnFinish);
		
		yield return 0;
	}
	
	//move a screen in the scene and fade it in
	void moveFadeIn(GameObject movingObject, Vector3 destinationPosition, float movingTime = 0.5f, bool willDisablePanel = false, bool willEnableTargetOnFinish = true)
	{
		if(willDisablePanel)
		{
			disablePanel(movingObject);
		}
		
		// fadeInPanel halves its time again, so with movingTime 0.5 the alpha tween lasts about
		// 0.167 s after a 0.1 s delay, well inside the 0.5 s move.
		fadeInPanel(movingObject, movingTime / 1.5f, 0.1f);
		
		if(willEnableTargetOnFinish)
		{
			// iTween calls enablePanel on this GameObject with the moved screen when the move
			// ends; that restores CanClick and sends callOnShown.
			iTween.MoveTo (movingObject, iTween.Hash("time", movingTime, "position", destinationPosition, "oncomplete", "enablePanel", "oncompleteparams", movingObject, "oncompletetarget", gameObject));
		}
		else
		{
			iTween.MoveTo (movingObject, iTween.Hash("time", movingTime, "position", destinationPosition));
		}
	}
	
	//move a screen in the scene and fade it out
	IEnumerator moveFadeOut(bool switchingBack)
	{
		Vector3 destinationPos;
		// Leaving forward sends the old screen one unit left, and going back sends it one unit
		// right; MoveBy makes these offsets relative to where the screen stands.
		if(switchingBack)
		{
			destinationPos = new Vector3(1f, 0, 0.1f);
		}
		else
		{
			destinationPos = new Vector3(-1f, 0, 0.1f);
		}
		
		// The root of the clicked button is faded, made unclickable, slid away and destroyed
		// through immediateDestroy when the move completes.
		moveFadeOut(goClickedButton.transform.root.gameObject, destinationPos, true, defaultMovingTime, true);
		
		yield return 0;
	}
	
	//move a screen in the scene and fade it out
	void moveFadeOut(GameObject movingObject, Vector3 movingAmount, bool willDestroyObject, float movingTime = 0.5f, bool willDisablePanel = false)
	{
		if(movingObject.gameObject != null)
		{
			// fadeOutPanel receives movingTime / 1.5, about 0.333 s for a 0.5 s move, and shortens
			// parts of it further.
			fadeOutPanel(movingObject, movingTime / 1.5f);
			
			if(willDisablePanel)
			{
				disablePanel(movingObject);
			}
			
			if (willDestroyObject)
			{
	            // immediateDestroy is looked up by name on this GameObject when the move ends.
	            iTween.MoveBy(movingObject.gameObject, iTween.Hash("time", movingTime, "amount", movingAmount, "oncomplete", "immediateDestroy", "oncompletetarget", gameObject, "oncompleteparams", movingObject.gameObject));
	        }
			else
			{
				// Without destruction the whole hierarchy root is moved, not only the given
				// object.
				iTween.MoveBy (movingObject.transform.root.gameObject, iTween.Hash("time", movingTime, "amount", movingAmount));
			}
		}
	}
	
	//fade a panel in the scene
	public void fadeInPanel(GameObject fadingPanel, float fadeInTime, float delay = 0)
	{
		// A root without its own UIPanel is faded through its first descendant named "Panel" in
		// depth-first order; if neither exists, the tween goes on the object itself.
		if(fadingPanel.GetComponent<UIPanel>() == null && FindChildByName(fadingPanel.transform, "Panel") != null)
		{
			fadingPanel = FindChildByName(fadingPanel.transform, "Panel").gameObject;
		}
		
		TweenAlpha tw = TweenAlpha.Begin (fadingPanel, fadeInTime / 2, 1f);
		tw.delay = delay;
		tw.to = 1f;
	}
	
	//fade a panel in the scene
	public void fadeOutPanel(GameObject fadingObject, float fadeOutTime, bool willDestroyObject = false, float delay = 0)
	{
		// Each entry in the screen's Panels list is faded first, with half the time and a delay
		// growing by 0.01 s per index, so panel 3 starts 0.03 s after panel 0.
		if(fadingObject.GetComponent<BasicScreen>() != null && fadingObject.GetComponent<BasicScreen>().Panels.size > 0)
		{
			for(int i = 0; i < fadingObject.GetComponent<BasicScreen>().Panels.size; i ++)
			{
				fadeOutPanel(fadingObject.GetComponent<BasicScreen>().Panels[i], fadeOutTime / 2, willDestroyObject, delay + i * 0.01f);
			}
		}
		
		if(fadingObject.GetComponent<UIPanel>() == null && FindChildByName(fadingObject.transform, "Panel") != null)
		{
			fadingObject = FindChildByName(fadingObject.transform, "Panel").gameObject;
		}
		
		Transform tfTemp;
		// Clipped panels get the full fadeOutTime, twice as long as the main panel. Example:
		// fadeOutTime 0.333 gives 0.333 s for "ClippedPanel" and for each child of
		// "ClippedPanels", and 0.167 s for the main panel.
		tfTemp = FindChildByName(fadingObject.transform, "ClippedPanel");
		
		if(tfTemp != null)
		{
			TweenAlpha twTemp = TweenAlpha.Begin (tfTemp.gameObject, fadeOutTime, 0f);
			twTemp.delay = delay;
			twTemp.to = 0f;
		}
		
		tfTemp = FindChildByName(fadingObject.transform, "ClippedPanels");
		
		if(tfTemp != null)
		{
			for(int i = 0; i < tfTemp.childCount; i ++)
			{
				TweenAlpha tweenClippedTemp = TweenAlpha.Begin (tfTemp.GetChild(i).gameObject, fadeOutTime, 0f);
				tweenClippedTemp.delay = delay;
				tweenClippedTemp.to = 0f;
			}
		}
		
		// Main fade, on whichever object the "Panel" lookup above selected.
		TweenAlpha tw = TweenAlpha.Begin (fadingObject, fadeOutTime / 2, 0f);
		tw.delay = delay;
		tw.to = 0f;
	}
	
	public float DistanceToAngleInDegree(float dy, float dx)
	{
		// Any dy of 0 returns 0, whatever the sign of dx.
		if(dy == 0f)
		{
			return 0f;
		}
		
		// With dx of 0, the division gives positive or negative infinity and Atan returns plus or
		// minus 90 degrees. Atan alone covers only -90 to 90, so the shift below is needed for the
		// left half-plane.
		float angle = Mathf.Atan(dy / dx);
		float result = angle * 180 / Mathf.PI;
		
		//check if dx is negative, result will shift the degree to 180 degree => result will lie in the range 180 - 360
		if(dx < 0)
		{
			// Example: dy 1 and dx -1 give -45 from Atan, shifted to 135.
			result += 180f;
		}
		
		//convert the result to be the range -180/180 instead
		if(Mathf.Abs(result) > 180)
		{
			// Example: dy -1 and dx -1 give 45 from Atan, then 225, which wraps to -135, so
			// results stay between -180 and 180.
			result -= 360f;
		}
		
		return result;
	}
	
	//check child by name
	public Transform FindChildByName(Transform target, string name)
	{
		// Depth-first search that checks the node itself before its children and returns the first
		// match, so a repeated name is found in the earliest branch. Returns null when nothing
		// matches.
		if (target.name == name) {
			return target;
		}
		
		for (int i = 0; i < target.childCount; i ++) {
			Transform searchedTransform = FindChildByName(target.GetChild(i), name);
			if (searchedTransform != null)
			{
				return searchedTransform;
			}
		}
		
		return null;
	}
	
	public void showInfoBar()
	{
		// Activates the bar first so that AnimationInfoBar.Show runs on an active object;
		// hideInfoBar leaves activation to that component.
		NGUITools.SetActiveSelf(InfoBar, true);
		InfoBar.GetComponent<AnimationInfoBar>().Show();
	}
	
	public void hideInfoBar()
	{
		InfoBar.GetComponent<AnimationInfoBar>().Hide();
	}
	
	public void moveBackground(float speed) {
		if(MovingBackground.GetComponent<MovingBackground>() != null)
		{
			BackgroundSpeed = speed;
			// The speed is divided by a fixed constant before it reaches the component. If
			// MovingBackground has no such component, nothing changes, BackgroundSpeed included.
			MovingBackground.GetComponent<MovingBackground>().SetSpeed(speed / 31.415928f);
		}
	}
	
	//Get response from HTTP request
	public WWW getWWW(string fromURL)
	{
		// StartCoroutine runs retrieveData up to its first yield at once, so the www returned here
		// is the request just created and still in progress; callers must wait on it or poll
		// isDone. A later call replaces the shared field.
		StartCoroutine(retrieveData(fromURL));
		return www;
	}
	
	IEnumerator retrieveData(string fromURL)
	{
		www = new WWW(fromURL);
		
		//Wait for website response
		yield return www;
		
		//retrieve data from the response: by a loop of 10 seconds
		float elapsedTime = 0.0f;
	    // After yield return www, the request is normally finished, so this loop only runs while
	    // isDone is still false; it gives up after 10 s of accumulated frame time.
	    while (www.isDone == false)
	    {
	        elapsedTime += Time.deltaTime;
	        if (elapsedTime >= 10.0f)
	        {
	            break;
	        }
	        yield return null;
	    }
		
		//if the request has not been completed or there is error in that... then it fails
	    if (www.isDone == false || string.IsNullOrEmpty(www.error) == false)
	    {
	        yield break;
	    }
	}
	
	//-----------------------SCREEN COVER FLICKERING BETWEEN SCREENS EMPLOYMENT ------------------//
	public void showScreenCover(Color color, float totalDuration = 0.5f, float fadingDelay = 1.0f, bool isInOut = true)
	{
		NGUITools.SetActive(ScreenCover.gameObject, true);
		screenFadeDelay = fadingDelay;
		
		// A totalDuration of 0 keeps the previous fade-out length for hideScreenCover, while the
		// colour tween below still uses 0.
		if (totalDuration != 0f)
		{
			screenFadeDuration = totalDuration;
		}
		
		if (ScreenCover != null)
		{
			if (isInOut)
			{
				// In-out mode tints over half the duration, then hideScreenCover fades the cover
				// out after screenFadeDelay. Example: ShowLoadingScreen with isInOut gives 0.4 s
				// to black, a 1 s hold and a 0.8 s fade-out.
				TweenColor tw = TweenColor.Begin (ScreenCover.gameObject, totalDuration / 2, color);
				tw.delay = 0;
				tw.callWhenFinished = "hideScreenCover";
				tw.eventReceiver = gameObject;
			}
			else
			{
				// One-way mode reaches the colour over the full duration and stays there until
				// something calls hideScreenCover.
				TweenColor tw = TweenColor.Begin (ScreenCover.gameObject, totalDuration, color);
				tw.delay = 0;
			}
		}
	}
	
	public void hideScreenCover()
	{
		if (ScreenCover != null)
		{
			// Ends the sequence through resetDimCoverDepth, which also hides DimCover and the
			// loading panel.
			TweenAlpha tw = TweenAlpha.Begin (ScreenCover.gameObject, screenFadeDuration, 0f);
			tw.delay = screenFadeDelay;
			tw.callWhenFinished = "resetDimCoverDepth";
			tw.eventReceiver = gameObject;
		}
	}
	
	void resetDimCoverDepth()
	{
		// Resets DimCover's z and depth to 0 and deactivates it, then hides pLoading; ScreenCover
		// is left active.
		Vector3 tfDimPos = DimCover.transform.localPosition;
		tfDimPos.z = 0f;
		
		DimCover.transform.localPosition = tfDimPos;
		DimCover.GetComponent<UITexture>().depth = 0;
		DimCover.SetActive(false);
		
		NGUITools.SetActive(ScreenCover.gameObject, true);
		
		HideLoading();
	}
	
	//------------------------------------ LOADING CONTROL ------------------------------------//
	//show loading screen: no need loading screen animation... just show it up and wait for the following action
	public void ShowLoadingScreen(GameObject caller = null, string callback = "", bool isInOut = false, float loadingDuration = 1f)
	{
		if(isInOut)
		{
			// With isInOut, the cover clears itself after loadingDuration. Otherwise it stays
			// black, and screenFadeDelay becomes 0 for the next hideScreenCover.
			showScreenCover(Color.black, 0.8f, loadingDuration);
		}
		else
		{
			showScreenCover(Color.black, 0.5f, 0f, false);
		}
		// The loading panel fades in over 0.5 s in both modes.
		ShowLoading(caller, callback, 0.5f, 0f);
	}
	
	public void ShowLoading(GameObject caller = null, string callback = "", float duration = 0.5f, float delay = 0f)
	{
		// Alpha is reset to 0 so every call fades in from transparent, even if the panel is still
		// visible from an earlier call.
		pLoading.GetComponent<UIPanel>().alpha = 0f;
		
		Vector3 childPos = pLoading.transform.localPosition;
		childPos.z = -1000f;
		pLoading.transform.localPosition = childPos;
		NGUITools.SetActiveSelf(pLoading, true);
		
		TweenAlpha tw = TweenAlpha.Begin (pLoading, duration, 1f);
		tw.delay = delay;
		
		if(caller != null)
		{
			// The callback fires after duration only; the tween delay is not added to the wait.
			// With DontRequireReceiver, a caller without that method is passed over silently.
			StartCoroutine(cShowLoadingCallBack(duration, caller, callback));
		}
	}
	
	IEnumerator cShowLoadingCallBack(float waitTime, GameObject caller, string callback)
	{
		yield return new WaitForSeconds(waitTime);
		
		caller.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
	}
	
	public void HideLoading()
	{
		// disableLoading is called by name when the 0.3 s fade ends, and it deactivates the panel.
		TweenAlpha tw = TweenAlpha.Begin (pLoading, 0.3f, 0f);
		tw.delay = 0;
		tw.callWhenFinished = "disableLoading";
		tw.eventReceiver = gameObject;
	}
	
	void disableLoading()
	{
		NGUITools.SetActiveSelf(pLoading, false);
	}
	
	public void FlashScreen(Color color, float duration, float flashCoverLocalZ = -900)
	{
		// Also sets the fade-out length used by any later hideScreenCover to 0.001 s.
		screenFadeDuration = 0.001f;
		NGUITools.SetActive(ScreenCover.gameObject, true);
		
		if (ScreenCover != null)
		{
			// The current cover colour is captured, the new colour is applied instantly, and the
			// tween returns to the captured colour over duration. ignoreTimeScale lets it run
			// while Time.timeScale is 0.
			Color fadeBackColor = ScreenCover.color;
			
			ScreenCover.color = color;
			TweenColor tw = TweenColor.Begin (ScreenCover.gameObject, duration, fadeBackColor);
			tw.callWhenFinished = "resetDimCoverDepth";
			tw.ignoreTimeScale = true;
			tw.eventReceiver = gameObject;
		}
	}
	
	//==========================================================================================================================
	//==========================================================================================================================
	//All screens accessing method and switching screen in-out main methods will be defined from here
	//==========================================================================================================================
	//Get the pointer of the next screen and return to the caller
	public GameObject getScreen(BasicScreen.ScreenID ID)
	{
		// Each case loads its prefab from Resources the first time and caches it in the matching
		// field, so a prefab assigned in the Inspector is used as it is. The result is a prefab,
		// not an instance: switchScreen instantiates it, and ShowNotice and ShowInfo add it as a
		// child.
		switch(ID)
		{
		case BasicScreen.ScreenID.MainMenu:
			if (MainMenu == null)
			{
				MainMenu = (GameObject)Resources.Load("Prefabs/UI/MainMenu");
			}
			return MainMenu;
		case BasicScreen.ScreenID.Prepare:
			if (Prepare == null)
			{
				Prepare = (GameObject)Resources.Load("Prefabs/UI/Prepare");
			}
			return Prepare;
		case BasicScreen.ScreenID.ItemChooser:
			if (ItemChooser == null)
			{
				ItemChooser = (GameObject)Resources.Load("Prefabs/UI/ItemChooser");
			}
			return ItemChooser;
		case BasicScreen.ScreenID.Shop:
			if (Shop == null)
			{
				Shop = (GameObject)Resources.Load("Prefabs/UI/Shop");
			}
			return Shop;
		case BasicScreen.ScreenID.LuxuryShop:
			if (LuxuryShop == null)
			{
				LuxuryShop = (GameObject)Resources.Load("Prefabs/UI/LuxuryShop");
			}
			return LuxuryShop;
		case BasicScreen.ScreenID.Profile:
			if (Profile == null)
			{
				Profile = (GameObject)Resources.Load("Prefabs/UI/Profile");
			}
			return Profile;
		case BasicScreen.ScreenID.Result:
			if (Result == null)
			{
				Result = (GameObject)Resources.Load("Prefabs/UI/Result");
			}
			return Result;
		case BasicScreen.ScreenID.NoticeBoard:
			if (pNoticeBoard == null)
			{
				pNoticeBoard = (GameObject)Resources.Load("Prefabs/Popup/pNoticeBoard");
			}
			return pNoticeBoard;
		case BasicScreen.ScreenID.Invite:
			if (pInvite == null)
			{
				pInvite = (GameObject)Resources.Load("Prefabs/Popup/pInvite");
			}
			return pInvite;
		case BasicScreen.ScreenID.MailBox:
			if (pMailBox == null)
			{
				pMailBox = (GameObject)Resources.Load("Prefabs/Popup/pMailBox");
			}
			return pMailBox;
		case BasicScreen.ScreenID.Options:
			if (pOptions == null)
			{
				pOptions = (GameObject)Resources.Load("Prefabs/Popup/pOptions");
			}
			return pOptions;
		case BasicScreen.ScreenID.ConsumableShop:
			if (pConsumableShop == null)
			{
				pConsumableShop = (GameObject)Resources.Load("Prefabs/Popup/pConsumableShop");
			}
			return pConsumableShop;
		case BasicScreen.ScreenID.PowerUpWeapon:
			if (pPowerupWeapon == null)
			{
				pPowerupWeapon = (GameObject)Resources.Load("Prefabs/Popup/pPowerupWeapon");
			}
			return pPowerupWeapon;
		case BasicScreen.ScreenID.SimpleNoticePad:
			if (pSimpleNoticePad == null)
			{
				pSimpleNoticePad = (GameObject)Resources.Load("Prefabs/Popup/pSimpleNoticePad");
			}
			
			return pSimpleNoticePad;
		case BasicScreen.ScreenID.StartGame:
			if (StartGame == null)
			{
				StartGame = (GameObject)Resources.Load("Prefabs/UI/StartGame");
			}
			
			return StartGame;
			
		case BasicScreen.ScreenID.ShopNinja:
			if (ShopNinja == null)
			{
				ShopNinja = (GameObject)Resources.Load("Prefabs/UI/ShopNinja");
			}
			
			return ShopNinja;
		
		case BasicScreen.ScreenID.GenericConfirm:
			if (pGenericConfirm == null)
			{
				pGenericConfirm = (GameObject)Resources.Load("Prefabs/Popup/pGenericConfirm");
			}
			
			return pGenericConfirm;
			
		case BasicScreen.ScreenID.FloatingInfoPad:
			if (pFloatingInfoPad == null)
			{
				pFloatingInfoPad = (GameObject)Resources.Load("Prefabs/Popup/pFloatingInfoPad");
			}
			
			return pFloatingInfoPad;
		// Every ID without its own case, not only Battle, returns the Battle prefab.
		default:
			if (Battle == null)
			{
				Battle = (GameObject)Resources.Load("Prefabs/UI/Battle");
			}
			
			return Battle;
		}
	}
	
	public void ChangeBackground(BackgroundID id)
	{
		//to make sure we turn on the cached background instead of the newly created
		NGUITools.SetActive(MovingBackground, true);
		
		// Only the ambient effect for the chosen background is turned on; effects enabled by
		// earlier calls are not turned off here.
		switch(id)
		{//load the req'ed background into memory
			case Utilizer.BackgroundID.Garden:
				Texture2D garden = Resources.Load<Texture2D>("Textures/main_bg_1");
				MovingBackground.GetComponent<UITexture>().mainTexture = garden;
				NGUITools.SetActive(AmbLeaves, true);
				break;
			case Utilizer.BackgroundID.Night:
				Texture2D night = Resources.Load<Texture2D>("Textures/main_bg_2");
				MovingBackground.GetComponent<UITexture>().mainTexture = night;
				// Night shows either rain or fireflies, chosen at random on each call.
				if (NGUITools.RandomRange(0,1)==1)
				{
					NGUITools.SetActive(AmbRain, true);
				}
				else
				{
					NGUITools.SetActive(AmbFireflies, true);
				}
				break;
			case Utilizer.BackgroundID.WinterRoad:
				Texture2D winterRoad = Resources.Load<Texture2D>("Textures/main_bg_3");
				MovingBackground.GetComponent<UITexture>().mainTexture = winterRoad;
				NGUITools.SetActive(AmbSnow, true);
				break;
			case Utilizer.BackgroundID.SpringField:
				Texture2D springField = Resources.Load<Texture2D>("Textures/main_bg_4");
				MovingBackground.GetComponent<UITexture>().mainTexture = springField;
				NGUITools.SetActive(AmbSakura, true);
				break;
			default:
				break;
		}
	}
	
	IEnumerator cLoadBackgroundFromBytes(GameObject movingBackground, byte[] bytes)
	{
		// The 1420 x 810 size is only a starting size; LoadImage resizes the texture to the
		// decoded image.
		Texture2D imgTexture = new Texture2D (1420, 810, TextureFormat.RGBA32, false);
		imgTexture.wrapMode = TextureWrapMode.Repeat;
		imgTexture.filterMode = FilterMode.Point;
		imgTexture.Apply ();
			
		// LoadImage returns a bool, not a yield instruction, so these two yields each wait one
		// frame before the texture is assigned.
		yield return imgTexture.LoadImage (bytes);
		yield return null;
		
		//set it as the bg		
		movingBackground.GetComponent<UITexture>().mainTexture = imgTexture;			
	}
	
	public void DisplayWeather(bool on)
	{
		if(on)
		{
			NGUITools.SetActiveSelf(Ambient, true);
		}
		else
		{
			NGUITools.SetActiveSelf(Ambient, false);
		}
	}
	
	//fade audio and finish with specified method
	public void FadeAudio(AudioSource audioSource, float duration, string method)
	{
		StartCoroutine(fadeAudio(audioSource, duration, method));
	}
	
	//fade a music in or out according to the specified method
	IEnumerator fadeAudio(AudioSource audioSource, float duration, string method)
	{
		// Ten steps of one tenth each, and every step waits duration / 10.
		float volumeGap = 10;
		
		switch (method)
		{
			case "in":
				// The cast applies before the multiplication, so any volume below 1 starts the
				// loop at 0. That gives 11 steps from 0 to musicSize, about 1.1 times duration in
				// total.
				for(int i = (int)audioSource.volume * 10; i <= 1 * 10; i ++)
				{
					audioSource.volume = i * 0.1f * musicSize;
					yield return new WaitForSeconds (duration/volumeGap);
				}
			break;
			
			case "out":
				// Here the product is cast, so a volume of 0.55 starts at step 5 and walks down to
				// 0 in six steps before Stop.
				for(int i = (int)(audioSource.volume * 10); i >= 0; i --)
				{
					audioSource.volume = i * 0.1f * musicSize;
					yield return new WaitForSeconds (duration/volumeGap);
					
					// The music was started again during the fade-out, so it is left playing.
					if (audioSource == BgmAudioSource && BgmIsPlaying)
					{
						yield break;
					}
				}
				
				audioSource.Stop();
			break;
		}
	}
	
	public void PlayBGM()
	{
		// The flag keeps an already playing track from being restarted; the fade-in then raises
		// the volume in steps.
		if(!BgmIsPlaying && BgmAudioSource != null) 
		{
			BgmIsPlaying = true;
			BgmAudioSource.Play();
			FadeAudio(BgmAudioSource, 0.5f, "in");
		}
	}
	
	public void StopBGM()
	{
		if(BgmIsPlaying && BgmAudioSource != null) 
		{
			BgmIsPlaying = false;
			// The flag is cleared first, so a PlayBGM call during the fade-out can start the music
			// again and make the fade-out stop early.
			FadeAudio(BgmAudioSource, 0.5f, "out");
		}
	}
	
	public void ShowNotice(string text, Vector3 atPos, GameObject parent = null)
	{
		if (parent == null)
		{
			// Without a parent, the pad is attached under InfoBar.
			parent = InfoBar;
		}
		
		// One pad is created once and reused. It is hidden, made transparent and reparented, then
		// reactivated at the end, so each notice goes through deactivation and activation again.
		if (simpleNoticePad != null)
		{
			NGUITools.SetActiveSelf(simpleNoticePad, false);
			simpleNoticePad.GetComponent<UIPanel>().alpha = 0f;
			simpleNoticePad.transform.parent = parent.transform;
			
		}
		else
		{
			simpleNoticePad = NGUITools.AddChild(parent, getScreen(BasicScreen.ScreenID.SimpleNoticePad));
		}
		
		Vector3 noticePos = simpleNoticePad.transform.localPosition;
		// Only x and y come from atPos; the pad keeps its own z.
		noticePos.x = atPos.x;
		noticePos.y = atPos.y;
		simpleNoticePad.transform.localPosition = noticePos;
		
		// The pad gets the alternative setup only when the text equals the localised
		// "notice.not_enough_diamond" string.
		if(text.Equals(LanguageManager.Instance.GetTextValue("notice.not_enough_diamond")))
		{
			simpleNoticePad.GetComponent<SimpleNoticePad>().SetUp(true);
		}
		else
		{
			simpleNoticePad.GetComponent<SimpleNoticePad>().SetUp(false);
		}
		
		simpleNoticePad.GetComponent<SimpleNoticePad>().SetText(text);
		
		NGUITools.SetActiveSelf(simpleNoticePad, true);
	}
	
	public void ShowNotice(string text)
	{
		ShowNotice(text, Vector3.zero, null);
	}
	
	public void DismissNotice()
	{
		if (simpleNoticePad != null)
		{
			simpleNoticePad.SendMessage("autoDismiss", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void ShowInfo(UISprite avatar, string name, string desc, GameObject parent, GameObject goTarget, float fixedDuration = 4f, GameObject caller = null, string callback = "")
	{
		// Same reuse pattern as the notice pad; parent must not be null, because its transform is
		// used in both branches.
		if(floatingInfoPad != null)
		{
			floatingInfoPad.GetComponent<UIPanel>().alpha = 0f;
			floatingInfoPad.transform.parent = parent.transform;
		}
		else
		{
			floatingInfoPad = NGUITools.AddChild(parent, getScreen(BasicScreen.ScreenID.FloatingInfoPad));
		}
		
		NGUITools.SetActive(floatingInfoPad, true);
		
		Vector3 newPadPos = floatingInfoPad.transform.localPosition;
		// Targets above world y 0 get the pad below them with the arrow turned -90 degrees; the
		// others get it above with the arrow at 90. The offset is half the background height plus
		// 20.
		if(goTarget.transform.position.y > 0)
		{
			newPadPos.y = goTarget.transform.localPosition.y - floatingInfoPad.GetComponent<FloatingInfoPad>().SprtBg.height / 2f - 20f;
			floatingInfoPad.GetComponent<FloatingInfoPad>().SprtArrow.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
		}
		else
		{
			newPadPos.y = goTarget.transform.localPosition.y + floatingInfoPad.GetComponent<FloatingInfoPad>().SprtBg.height / 2f + 20f;
			floatingInfoPad.GetComponent<FloatingInfoPad>().SprtArrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
		}
		
		//suppose that the bg is the half of the actual width
		if(goTarget.transform.position.x - (floatingInfoPad.GetComponent<FloatingInfoPad>().SprtBg.width/800f) < -0.9f) //starting point of the panel is at world (-1, 0, 0.1f)
		{
			// A pad that would reach past -0.9 on the left is pinned instead. Example: a
			// background width of 400 makes the offset 0.5, so a target at x -0.5 gives -1.0,
			// below -0.9, and the pad's local x becomes 200 - 380 = -180.
			newPadPos.x = floatingInfoPad.GetComponent<FloatingInfoPad>().SprtBg.width/2f - 380f;
		}
		else if(goTarget.transform.position.x + (floatingInfoPad.GetComponent<FloatingInfoPad>().SprtBg.width/800f) > 0.9f) //starting point of the panel is at world (-1, 0, 0.1f)
		{
			// The right side mirrors this: a target past +0.9 puts the pad at 380 minus half the
			// width, +180 for width 400.
			newPadPos.x = 380f - floatingInfoPad.GetComponent<FloatingInfoPad>().SprtBg.width/2f;
		}
		else //within tolerable limit, then keep the x_position to be the same
		{
			newPadPos.x = goTarget.transform.localPosition.x;
		}
		
		floatingInfoPad.transform.localPosition = newPadPos;
		Vector3 newArrowPos = floatingInfoPad.GetComponent<FloatingInfoPad>().SprtArrow.transform.position;
		newArrowPos.x = goTarget.transform.position.x;
		newArrowPos.y = goTarget.transform.position.y;
		// The arrow is placed exactly on the target's world position. Its running iTween is
		// stopped before the move, and its floating animation is restarted from the new spot.
		iTween.Stop(floatingInfoPad.GetComponent<FloatingInfoPad>().SprtArrow);
		floatingInfoPad.GetComponent<FloatingInfoPad>().SprtArrow.transform.position = newArrowPos;
		floatingInfoPad.GetComponent<FloatingInfoPad>().SprtArrow.GetComponent<AnimationSimpleFloating>().Restart();
		
		floatingInfoPad.GetComponent<FloatingInfoPad>().ShowInfo(avatar, name, desc, fixedDuration, caller, callback);
	}
	
	public void DismissInfoPad()
	{
		if (floatingInfoPad != null)
		{
			if(floatingInfoPad.activeSelf)
			{
				// Only an active pad is asked to dismiss itself.
				floatingInfoPad.SendMessage("dismiss", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	//==========================================================================================================================
	//==========================================================================================================================
	//Some general tasks end here
	//==========================================================================================================================
	//Destroy the caller gameobject after moving to the end of the screen
	void immediateDestroy(GameObject objectToDestroy)
	{
		if (objectToDestroy != null)
		{
			// Called by iTween when moveFadeOut's move ends.
			Destroy(objectToDestroy);
			objectToDestroy = null;
		}
	}
	
	//Disable panel interactions' detection
	void disablePanel(GameObject panel)
	{
		// Both helpers act on the root's BasicScreen, so any object inside a screen can be passed;
		// objects whose root has no BasicScreen are ignored.
		if (panel.transform.root.GetComponent<BasicScreen>() != null)
		{
			panel.transform.root.GetComponent<BasicScreen>().CanClick = false;
		}
	}
	
	//Enable panel interactions' detection
	void enablePanel(GameObject panel)
	{
		if (panel.transform.root.GetComponent<BasicScreen>() != null)
		{
			panel.transform.root.GetComponent<BasicScreen>().CanClick = true;
			// Sends the callOnShown stored by the most recent switchScreen, so a second switch
			// started before this one finishes changes the method the earlier screen receives.
			panel.transform.root.gameObject.SendMessage(callOnShown, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//==========================================================================================================================
	//==========================================================================================================================
	// Game Quit function
	public void onQuitConfirmed()
	{
		Application.Quit();
	}
	
	// Game update function
	public void onGoToUpdate()
	{
		// Opens the store link before quitting.
		Application.OpenURL(Util.LinkPlayStore);
		Application.Quit();
	}
	
	// UserID request
	public static IEnumerator requestUserId()
	{
		//request user_id
		WWWForm form = new WWWForm();
		// Posts a form to Util.SERVER_URL with the method_id value passed as it stands.
		form.AddField("method_id", "21");
		
		WWW www = new WWW(Util.SERVER_URL, form);
		yield return www;
			
		// The body is parsed only when Util.checkRequest accepts the response; the records are in
		// the "dat" list of the JSON body.
		if(Util.checkRequest(www, null))
		{
			var response = Json.Deserialize(www.text) as IDictionary;
			var dat = response["dat"] as IList;
			
			/** First load current user_id if any **/
			string playerId = string.Empty;
			// Each record overwrites playerId, so the last record's user_id wins; an empty list
			// leaves it empty and nothing is saved.
			for (int i = 0; i < dat.Count; i++)
			{
				var data = dat[i] as IDictionary;
				playerId = data["user_id"].ToString();
			}
			
			if (!string.IsNullOrEmpty(playerId))
			{
				// The ID is stored in PlayerPrefs and passed as a guest profile to GameSettings on
				// the shared utilizer.
				PlayerPrefs.SetString("PlayerID", playerId);
				((Utilizer)Util.utilizer).GetComponent<GameSettings>().SavePlayerBaseInfo(playerId, "Guest", "http://images.example/avatars/guest_512.png");
			}
		}
	}
	
	/** spreading customized methods **/
	public GameObject GetClosestTarget(Vector3 from, BetterList<GameObject> listOfTargets)
	{
		// An empty list gives null.
		if(listOfTargets.size < 1)
		{
			return null;
		}
		
		GameObject candidate = null;
		float closestDistance = 0, thisDistance = 0;
		bool isNearest = false;
		
		for (int i = 0; i < listOfTargets.size; i++)
		{
			if (listOfTargets[i] != null)
			{
				// Only targets with a BaseEnemy whose CanBeHit is true are measured. On equal
				// distances the earlier target is kept, because the comparison is strictly
				// less-than.
				if(listOfTargets[i].GetComponent<BaseEnemy>() != null && listOfTargets[i].GetComponent<BaseEnemy>().CanBeHit)
				{
					thisDistance = Vector3.Distance(listOfTargets[i].transform.position, from);
					if(!isNearest)
					{
						closestDistance = thisDistance;
						candidate = listOfTargets[i];
						isNearest = true;
					}
					else
					{
						if(thisDistance < closestDistance)
						{
							closestDistance = thisDistance;
							candidate = listOfTargets[i];
						}
						else
						{
							continue;
						}
					}
				}
			}
			else
			{
				// Null entries are removed from the caller's list in place, and i is stepped back
				// so the element shifted into slot i is still checked.
				listOfTargets.RemoveAt(i);
				i--;
			}
		}
		
		return candidate;
	}
	
	public int PixelToDp(int pixel)
	{
		// Uses the Android baseline of 160 dpi per dp. Example: 320 px on a 320 dpi screen gives
		// 160 dp; the cast truncates any fraction.
		return (int)(pixel * 160f / Screen.dpi);
	}
	
	public int DpToPixel(int dp)
	{
		// Inverse of PixelToDp: 160 dp at 320 dpi gives 320 px.
		return (int)(dp * Screen.dpi / 160f);
	}
}
