/*
 * Pause popup. Setup finds its child widgets by name, syncs three toggles with the current
 * weather, sound and music state, and hooks the click handlers. Each toggle handler flips its
 * setting on Util.utilizer, updates its checkbox and saves the settings. Quit ends the battle
 * through GameOver(false). Continue closes the popup and has the parent screen's Resume called.
 */
using UnityEngine;

public class pPause : BasicScreen {
	private GameObject btnQuit, btnContinue, cbxWeather, cbxSound, cbxMusic;
	private UIPopUp uiPopup;
    
	private GameSettings gameSettings;
	
    /// <summary>
    /// gameSettings is fetched before the handlers are hooked, because every toggle handler saves
    /// through it.
    /// </summary>
    public void Setup() {
		gameSettings = Util.utilizer.GetComponent<GameSettings>();
		
		setupWidgets();
		
		UIEventListener.Get(btnQuit).onClick += OnQuitClick;
		UIEventListener.Get(btnContinue).onClick += OnContinueClick;
		UIEventListener.Get(cbxWeather.gameObject).onClick += switchWeather;
		UIEventListener.Get(cbxSound.gameObject).onClick += switchSound;
		UIEventListener.Get(cbxMusic.gameObject).onClick += switchMusic;
    }
	
	private void setupWidgets() {
		uiPopup = GetComponent<UIPopUp>();
		
		// These lookups expect children named BtnQuit, BtnContinue, CbxWeather, CbxSound and
		// CbxMusic under this popup.
		btnQuit = Util.utilizer.FindChildByName(transform, "BtnQuit").gameObject;
		btnContinue = Util.utilizer.FindChildByName(transform, "BtnContinue").gameObject;
		cbxWeather = Util.utilizer.FindChildByName(transform, "CbxWeather").gameObject;
		cbxSound = Util.utilizer.FindChildByName(transform, "CbxSound").gameObject;
		cbxMusic = Util.utilizer.FindChildByName(transform, "CbxMusic").gameObject;
		
		// The toggles are inverted: checked means off. Weather is checked when Ambient is
		// inactive, and sound or music is checked when its volume is 0.
		cbxWeather.GetComponent<UIToggle>().value = !Util.utilizer.Ambient.activeSelf;
		
		if (Util.utilizer.soundSize > 0) {
			cbxSound.GetComponent<UIToggle>().value = false;
		} else {
			cbxSound.GetComponent<UIToggle>().value = true;
		}
		
		if (Util.utilizer.musicSize > 0) {
			cbxMusic.GetComponent<UIToggle>().value = false;
		} else {
			cbxMusic.GetComponent<UIToggle>().value = true;
		}
	}
	
	private void switchSound(GameObject go) {
		// The switch is only on or off. Any positive volume goes to 0, and 0 goes back to 0.75
		// rather than to an earlier level.
		if (Util.utilizer.soundSize > 0) {
			Util.utilizer.soundSize = 0;
			cbxSound.GetComponent<UIToggle>().value = true;
		} else {
			Util.utilizer.soundSize = 0.75f;
			cbxSound.GetComponent<UIToggle>().value = false;
		}
		
		gameSettings.SaveGameSettings();
	}
	
	private void switchMusic(GameObject go) {
		if (Util.utilizer.musicSize > 0) {
			Util.utilizer.musicSize = 0;
			cbxMusic.GetComponent<UIToggle>().value = true;
		} else {
			Util.utilizer.musicSize = 0.75f;
			cbxMusic.GetComponent<UIToggle>().value = false;
		}
		
		// Applies the new volume to a music track that is already playing.
		if (Util.utilizer.BgmIsPlaying && Util.utilizer.BgmAudioSource != null) {
			Util.utilizer.BgmAudioSource.volume = Util.utilizer.musicSize;	
		}
		
		gameSettings.SaveGameSettings();
	}
	
	private void switchWeather(GameObject go) {
		// After DisplayWeather, the checkbox is set from Ambient's actual state rather than the
		// requested one.
		Util.utilizer.DisplayWeather(!Util.utilizer.Ambient.activeSelf);
		
		if (Util.utilizer.Ambient.activeSelf) {
			cbxWeather.GetComponent<UIToggle>().value = false;
		} else {
			cbxWeather.GetComponent<UIToggle>().value = true;
		}
		
		gameSettings.SaveGameSettings();
	}
	
	private void OnQuitClick(GameObject go) {
		if (CanClick) {
			CanClick = false;
		
			// Quit acts only while the battle is Paused; otherwise CanClick stays false and later
			// clicks are ignored. Time scale is restored to 1 before GameOver runs.
			if (uiPopup.ParentScreen.GetComponent<Battle>().Paused) {
				Time.timeScale = 1;
				
				uiPopup.ParentScreen.GetComponent<Battle>().CanShoot = false;
				uiPopup.ParentScreen.GetComponent<Battle>().Paused = false;
				uiPopup.ParentScreen.GetComponent<Battle>().GameOver(false);

				GetComponent<UIPopUp>().OnClose(go);
			}
		}
	}
	
	private void OnContinueClick(GameObject go) {
		if (CanClick) {
			CanClick = false;
			
			// Setting the close callback before OnClose makes the popup call Resume on the parent
			// screen when it closes.
			uiPopup.OnCloseCaller = uiPopup.ParentScreen;
			uiPopup.OnCloseCallBack = "Resume";
			uiPopup.OnClose(go);
		}
	}
}
