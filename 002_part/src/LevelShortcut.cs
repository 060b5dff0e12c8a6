/*
 * Shows one checkpoint entry as either a playable button or a disabled one. Level N is playable
 * once StagePassed is at least N - 1; for example, StagePassed 3 unlocks levels 1 to 4.
 */
using UnityEngine;

public class LevelShortcut : MonoBehaviour {
	
	// DATA
	public int Level;
	
	// WIDGETS
	public GameObject BtnStagePorter;
	public GameObject btnStageDisable;
	public GameObject txtStageAvailable;
	public GameObject txtStageUnavailable;
	
	public void Setup(int level) {
		Level = level;
		setupWidgets();
		
		if (Util.utilizer.playerData.StagePassed >= Level - 1) {
			Level = level;
			NGUITools.SetActiveSelf(BtnStagePorter, true);
			txtStageAvailable.GetComponent<UILabel>().text = Level.ToString();
		} else {
			NGUITools.SetActiveSelf(btnStageDisable, true);
			txtStageUnavailable.GetComponent<UILabel>().text = Level.ToString();
		}
	}
	
	void setupWidgets() {
		
	}
}
