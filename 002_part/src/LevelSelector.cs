/*
 * Popup for choosing a stage. Setup builds one LevelShortcut per checkpoint and shows the bonus
 * button only when bonus data is given. Checkpoint and first-stage choices tell the parent Battle
 * which menu to show and use up a quest. The bonus choice opens a BonusStageSelector with the
 * stored JSON, and back closes the popup and then switches to the Prepare screen. Each handler
 * clears CanClick, so only one action runs.
 */
using UnityEngine;
using System.Collections;

public class LevelSelector : BasicScreen {

    // WIDGETS
    public GameObject LevelShortcut;
    public GameObject GridOfCheckpoints;
    public GameObject BtnFirstStage;
    public GameObject BtnStageBonus;
    public GameObject BtnBack;
    public GameObject SprtCheckBonus;

    string events = string.Empty;
	
    /// <summary>
    /// The bonus button and its handler appear only when bonusData is non-null; the string is
    /// stored for cOpenBonusStage.
    /// </summary>
    public void Setup(string bonusData) {
        for (int i=0; i<Util.utilizer.battleData.Checkpoints.Length; i++) {
            GameObject newLevelShortcut = NGUITools.AddChild(GridOfCheckpoints, LevelShortcut);
            newLevelShortcut.GetComponent<LevelShortcut>().Setup(Util.utilizer.battleData.Checkpoints[i]);
            // The click comes from each shortcut's BtnStagePorter child, so the handler reads the
            // level from the button's parent.
            UIEventListener.Get(Util.utilizer.FindChildByName(newLevelShortcut.transform, "BtnStagePorter").gameObject).onClick += OnCheckpointClick;
        }

        if (bonusData != null) {
            events = string.Empty;
            events += bonusData;
            NGUITools.SetActiveSelf(BtnStageBonus, true);
            UIEventListener.Get(BtnStageBonus.gameObject).onClick += OnBonusStage;
        }

        UIEventListener.Get(BtnFirstStage.gameObject).onClick += OnFirstStage;

        UIEventListener.Get(BtnBack.gameObject).onClick += OnBtnBackClicked;
    }

    /// <summary>
    /// Only levels above 0 start a stage and use up a quest. The popup closes whether or not a
    /// Battle was found.
    /// </summary>
    void OnCheckpointClick(GameObject go) {
        if (go.transform.parent.GetComponent<LevelShortcut>() != null && CanClick) {
            CanClick = false;
            if (GetComponent<UIPopUp>() != null && GetComponent<UIPopUp>().ParentScreen != null) {
                Battle battle = GetComponent<UIPopUp>().ParentScreen.GetComponent<Battle>();
                if (battle != null && go.transform.parent.GetComponent<LevelShortcut>().Level > 0) {
                    GoogleAnalytics.instance.TrackSession(true);
                    GoogleAnalytics.instance.TrackEvent("ClickBtn", "Select Stage " + go.transform.parent.GetComponent<LevelShortcut>().Level , "ClickBtn", 0);
                    GoogleAnalytics.instance.TrackSession(false);
                    battle.ShowMenus(go.transform.parent.GetComponent<LevelShortcut>().Level);
                    consumeQuestScrolls();
                }
            }

            if (GetComponent<UIPopUp>() != null) {
                GetComponent<UIPopUp>().OnClose(go);
            }

        }
    }

    /// <summary>
    /// Always starts stage 1.
    /// </summary>
    void OnFirstStage(GameObject go) {
        if (GetComponent<UIPopUp>() != null && CanClick) {
            CanClick = false;
            GetComponent<UIPopUp>().OnClose(go);
			
            if (GetComponent<UIPopUp>().ParentScreen != null) {
                Battle battle = GetComponent<UIPopUp>().ParentScreen.GetComponent<Battle>();
                if (battle != null) {
                    GoogleAnalytics.instance.TrackSession(true);
                    GoogleAnalytics.instance.TrackEvent("ClickBtn", "Select Stage 1" , "ClickBtn", 0);
                    GoogleAnalytics.instance.TrackSession(false);
                    battle.ShowMenus(1);
                    consumeQuestScrolls();
                }
            }
        }
    }

    /// <summary>
    /// When the network check fails, CanClick stays true so the player can try again.
    /// </summary>
    void OnBonusStage(GameObject go) {
        if (GetComponent<UIPopUp>() != null && CanClick) {
            if (Util.checkNetwork(gameObject)) {
                CanClick = false;
                GetComponent<UIPopUp>().OnClose(go);
    			
                if (GetComponent<UIPopUp>().ParentScreen != null) {
                    Battle battle = GetComponent<UIPopUp>().ParentScreen.GetComponent<Battle>();
                    if (battle != null) {
                        GoogleAnalytics.instance.TrackSession(true);
                        GoogleAnalytics.instance.TrackEvent("ClickBtn", "Select Stage Bonus" , "ClickBtn", 0);
                        GoogleAnalytics.instance.TrackSession(false);

                        StartCoroutine("cOpenBonusStage");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public entry point that runs the back button's handling.
    /// </summary>
    public void SwitchBack() {
        OnBtnBackClicked(BtnBack);
    }

    /// <summary>
    /// With a parent screen, closing the popup calls switchBack; without one, the popup simply
    /// closes.
    /// </summary>
    void OnBtnBackClicked(GameObject go) {
        if (GetComponent<UIPopUp>() != null && CanClick) {
            CanClick = false;
            if (GetComponent<UIPopUp>().ParentScreen != null) {
                GetComponent<UIPopUp>().OnCloseCaller = gameObject;
                GetComponent<UIPopUp>().OnCloseCallBack = "switchBack";
            }

            GetComponent<UIPopUp>().OnClose(go);
        }
    }

    /// <summary>
    /// Same quest bookkeeping as in BonusStageSelector: the pause time is saved at exactly 5
    /// remaining quests, then the counters are updated and saved.
    /// </summary>
    private void consumeQuestScrolls() {
        if (Util.utilizer.playerData.MyQuests == 5) {
            Util.utilizer.GetComponent<GameSettings>().SaveTimeQuestPause("19:59");
        }

        Util.utilizer.playerData.TotalQuestCount ++;
        Util.utilizer.playerData.UsedQuest ++;
        Util.utilizer.playerData.MyQuests --;

        Util.utilizer.GetComponent<GameSettings>().SavePlayerProperties();
    }

    private void switchBack() {
        Util.utilizer.switchScreen(GetComponent<UIPopUp>().ParentScreen, BasicScreen.ScreenID.Prepare, true, string.Empty, true);
    }

    /// <summary>
    /// The 0.5 s wait precedes creating the selector. setEvents is called in the same frame, before
    /// the selector's Start reads the data.
    /// </summary>
    IEnumerator cOpenBonusStage() {
        yield return new WaitForSeconds(.5f);
        GameObject bonusStageSelector = NGUITools.AddChild(GetComponent<UIPopUp>().ParentScreen,
                                                           (GameObject) Resources.Load("Prefabs/Popup/pBonusStageSelector"));
        bonusStageSelector.GetComponent<BonusStageSelector>().setEvents(events);
        bonusStageSelector.GetComponent<UIPopUp>().ParentScreen = GetComponent<UIPopUp>().ParentScreen;
    }

}
