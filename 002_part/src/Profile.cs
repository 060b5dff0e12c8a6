/*
 * Shows a read-only profile screen: on Start it logs a view, hides the info bar, wires the child
 * "BtnBack" button back to the main menu, and fills the labels and sprites from playerData.
 */
using UnityEngine;

public class Profile : BasicScreen {
	public UILabel txtBestScore;
	public UILabel txtBestGoldRecord;
	public UILabel txtBestKills;
	public UILabel txtBossKills;
	public UILabel txtCoin;
	public UILabel txtDiamond;
	public UILabel txtLevel;
	public UILabel txtQuestCount;
	public UILabel txtHp;
	public UISlider sldExpProgress;
	public UISprite SprtCharacterAvatar;
	public UISprite SprtName;

	void Start() {
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Profile Screen");
		// The analytics session is opened and closed right away, so only the view is logged.
		GoogleAnalytics.instance.TrackSession(false);

		Init();
		Util.utilizer.hideInfoBar();
		
		GameObject myBackButton = Util.utilizer.FindChildByName(transform, "BtnBack").gameObject;
		UIEventListener.Get(myBackButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnBackClick);

		setup();
	}

	private void setup () {
		SprtCharacterAvatar.spriteName = Util.utilizer.playerData.Character.Avatar.spriteName;
		SprtCharacterAvatar.MakePixelPerfect ();

		SprtName.spriteName = Util.utilizer.playerData.Character.SprtName.spriteName;
		SprtName.MakePixelPerfect ();

		txtBestScore.text = Util.utilizer.playerData.ScoreMax.ToString();
		txtBestGoldRecord.text = Util.utilizer.playerData.BestCoinRecord.ToString();
		txtBestKills.text = Util.utilizer.playerData.BestKills.ToString();
		txtBossKills.text = Util.utilizer.playerData.TotalBossKills.ToString();
		txtCoin.text = Util.utilizer.playerData.Coin.ToString();
		txtDiamond.text = Util.utilizer.playerData.Diamond.ToString();
		txtLevel.text = Util.utilizer.playerData.Level.ToString();
		txtQuestCount.text = Util.utilizer.playerData.TotalQuestCount.ToString();
		txtHp.text = Util.utilizer.playerData.HP.ToString();

		// Progress within the current level is (ExpTotal − exp at level) / (ExpNeeded − exp at
		// level). Example: base 100, total 150 and needed 300 give 50/200 = 0.25 on the slider.
		float exp = Util.utilizer.playerData.ExpTotal - Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level);
		float expF = Util.utilizer.playerData.ExpNeeded - Util.utilizer.playerData.GetExpAtLevel(Util.utilizer.playerData.Level);
		float expP = exp / expF;
		sldExpProgress.value = expP;
	}

	/// <summary>
	/// CanClick is checked before returning to the main menu but is not cleared here.
	/// </summary>
	private void OnBackClick (GameObject go) {
		if (CanClick) {
			Util.utilizer.switchScreen(go, ScreenID.MainMenu, true, string.Empty, true);
		}
	}
}
