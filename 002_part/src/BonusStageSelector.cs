/*
 * Popup that lists the bonus stages described by a JSON string passed in through setEvents. Start
 * parses the string, builds a BonusStageItem for each entry in "dat" and registers it as a popup
 * effect, or shows a "no stages" label. Choosing an entry hands it to the Battle and uses up one
 * quest. Back reopens the LevelSelector with the same JSON so its bonus button can be shown again.
 */
using UnityEngine;
using System.Collections;

using MiniJSON;

public class BonusStageSelector : BasicScreen {

    [HideInInspector]
    public string events = string.Empty;

    public GameObject ListStages;
    public GameObject BtnBack;
    public GameObject BonusStageResource;
    public GameObject TxtNoBonusStages;

    int numStages = 1;

    /// <summary>
    /// Must be called before Start runs. LevelSelector calls it right after creating this popup,
    /// and Unity runs Start later, before the object's first update.
    /// </summary>
    public void setEvents(string e) {
        events = string.Empty;
        events += e;
    }

    // Use this for initialization
    void Start() {
        StartCoroutine("cGetData");
    }

    void setup() {
        UIEventListener.Get(BtnBack.gameObject).onClick += OnBtnBackClicked;
    }
    
	/// <summary>
	/// The back button is hooked only at the end, after the list has been built or the empty label
	/// shown.
	/// </summary>
	IEnumerator cGetData() {

        if (!events.Equals(string.Empty) && events != null) {
            IDictionary data = (IDictionary) Json.Deserialize(events);
            IList dat = (IList) data["dat"];

            if (dat != null) {
                if (dat.Count > 0) {
                    // The popup's Effects array is resized to one slot per stage, and each slot is
                    // filled with the new entry below.
                    System.Array.Resize<GameObject>(ref GetComponent<UIPopUp>().Effects, dat.Count);
                    for (int i=0; i<dat.Count; i++) {
                        IDictionary eventNew = (IDictionary) dat[i];
                        GameObject bonusStage = NGUITools.AddChild(ListStages, BonusStageResource);
                        NGUITools.SetActive(bonusStage, true);

                        string bonusStageName = eventNew["bonus_name"].ToString();
                        // On a Japanese locale the name comes from "bonus_name_ja"; otherwise
                        // "bonus_name" is used.
                        if (Util.utilizer.Language == "ja") {
                            bonusStageName = eventNew["bonus_name_ja"].ToString();
                        }

                        // Each field is read as a string and converted, so a missing key or a
                        // non-numeric value throws and stops the coroutine.
                        bonusStage.GetComponent<BonusStageItem>().Setup(
                                                                        (BonusStage.Types) System.Convert.ToInt32(eventNew["type_bonus"].ToString()),
                                                                        bonusStageName,
                                                                        System.Convert.ToInt32(eventNew["stage_duration"].ToString()),
                                                                        System.Convert.ToInt32(eventNew["spawn_interval"].ToString()),
                                                                        System.Convert.ToInt32(eventNew["base_hp"].ToString()),
                                                                        System.Convert.ToInt32(eventNew["base_coin_drop"].ToString()),
                                                                        System.Convert.ToInt32(eventNew["rare_drop_rate"].ToString()),
                                                                        System.Convert.ToSingle(eventNew["staying_duration"].ToString()),
                                                                        System.Convert.ToInt32(eventNew["time_end"].ToString()));
                        UIEventListener.Get(bonusStage).onClick += OnBonusStageSelected;
                        GetComponent<UIPopUp>().Effects[i] = bonusStage;
                    }

                    // Waits one frame before the grid lays out the new children.
                    yield return null;

                    ListStages.GetComponent<UIGrid>().Reposition();
                } else {
                    NGUITools.SetActive(TxtNoBonusStages, true);
                }
            } else {
                NGUITools.SetActive(TxtNoBonusStages, true);
            }
        } else {
            NGUITools.SetActive(TxtNoBonusStages, true);
        }

        setup();
    }

    /// <summary>
    /// CanClick makes this run only once. It closes the popup, sends the Battle to menu 0, sets up
    /// the chosen stage and then uses up a quest.
    /// </summary>
    void OnBonusStageSelected(GameObject go) {
        if (CanClick) {
            CanClick = false;
            GetComponent<UIPopUp>().OnClose(go);
            transform.root.GetComponent<Battle>().ShowMenus(0);

            if (go.GetComponent<BonusStageItem>() != null) {
                transform.root.GetComponent<Battle>().setupBonusStage(go.GetComponent<BonusStageItem>());
            }

            consumeQuestScrolls();
        }
    }

    void OnBtnBackClicked(GameObject go) {
        if (CanClick) {
            CanClick = false;
            GetComponent<UIPopUp>().OnClose(go);
            StartCoroutine("cOpenLevelSelector");
        }
    }

    /// <summary>
    /// The 0.5 s wait precedes creating the LevelSelector under the same parent screen.
    /// </summary>
    IEnumerator cOpenLevelSelector() {
        yield return new WaitForSeconds(.5f);

        GameObject levelSelector = NGUITools.AddChild(GetComponent<UIPopUp>().ParentScreen, Util.utilizer.pLevelSelector);
        levelSelector.GetComponent<UIPopUp>().ParentScreen = GetComponent<UIPopUp>().ParentScreen;
        levelSelector.GetComponent<LevelSelector>().Setup(events);
    }


    /// <summary>
    /// When exactly 5 quests remain before the decrement, a quest pause time is saved first. The
    /// counters are then updated and the player properties saved.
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

}
