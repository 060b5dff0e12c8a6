/*
 * Top bar that shows the player's level, coins and diamonds and opens the consumable shop from its
 * two plus buttons. Start finds the three text children by name and hooks the buttons, so it must
 * run before Update, which rewrites the labels from Util.utilizer.playerData every frame.
 */
using UnityEngine;

public class InfoBar : MonoBehaviour
{
	GameObject txtLevel;
	GameObject txtCoin;
	GameObject txtDiamond;

	public GameObject BtnDiamondPlus;
	public GameObject BtnCoinPlus;

	void Start () {
		txtLevel = Util.utilizer.FindChildByName (transform, "TxtLevel").gameObject;
		txtCoin = Util.utilizer.FindChildByName (transform, "TxtCoin").gameObject;
		txtDiamond = Util.utilizer.FindChildByName (transform, "TxtDiamond").gameObject;

		UIEventListener.Get (BtnDiamondPlus).onClick += OnDiamondPlus;
		UIEventListener.Get (BtnCoinPlus).onClick += OnCoinPlus;
	}

	void OnDiamondPlus (GameObject go) {
		// Acts only when the current target screen has a BasicScreen that accepts clicks; clicks
		// on that screen are switched off before the popup is built.
		if (Util.utilizer.goTargetScreen.GetComponent<BasicScreen>() != null && Util.utilizer.goTargetScreen.GetComponent<BasicScreen> ().CanClick) {
			Util.utilizer.DismissNotice ();
			Util.utilizer.DismissInfoPad ();
			Util.utilizer.goTargetScreen.GetComponent<BasicScreen> ().CanClick = false;

			// The shop is added under this bar's parent, linked to the target screen as its parent
			// screen, and told not to re-enable that screen on close; ShopType then selects the
			// diamond shop.
			GameObject popup = NGUITools.AddChild (transform.parent.gameObject, Util.utilizer.getScreen (BasicScreen.ScreenID.ConsumableShop));
			popup.GetComponent<UIPopUp> ().ParentScreen = Util.utilizer.goTargetScreen;
			popup.GetComponent<UIPopUp> ().WillEnableParentOnClose = false;

			popup.GetComponent<ConsumableShop> ().ShopType = BaseItem.ItemTypes.Diamond;
		}
	}

	void OnCoinPlus (GameObject go) {
		// Same steps as OnDiamondPlus, differing only in ShopType Coin.
		if (Util.utilizer.goTargetScreen.GetComponent<BasicScreen>() != null && Util.utilizer.goTargetScreen.GetComponent<BasicScreen> ().CanClick) {
			Util.utilizer.DismissNotice ();
			Util.utilizer.DismissInfoPad ();
			Util.utilizer.goTargetScreen.GetComponent<BasicScreen> ().CanClick = false;

			GameObject popup = NGUITools.AddChild (transform.parent.gameObject, Util.utilizer.getScreen (BasicScreen.ScreenID.ConsumableShop));
			popup.GetComponent<UIPopUp> ().ParentScreen = Util.utilizer.goTargetScreen;
			popup.GetComponent<UIPopUp> ().WillEnableParentOnClose = false;

			popup.GetComponent<ConsumableShop> ().ShopType = BaseItem.ItemTypes.Coin;
		}
	}

	void Update () {
		txtLevel.GetComponent<UILabel> ().text = Util.utilizer.playerData.Level.ToString ();
		txtCoin.GetComponent<UILabel> ().text = Util.utilizer.playerData.Coin.ToString ();
		txtDiamond.GetComponent<UILabel> ().text = Util.utilizer.playerData.Diamond.ToString ();
	}
}
