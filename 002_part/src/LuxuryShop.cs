/*
 * Shop screen with a back button to the Shop screen and a button that opens the consumable shop on
 * top.
 */
using UnityEngine;

public class LuxuryShop : BasicScreen {
	
	void Start(){
		Init();
		Util.utilizer.hideInfoBar();
		
		GameObject btnBack = Util.utilizer.FindChildByName(transform, "BtnBack").gameObject;
		UIEventListener.Get(btnBack.gameObject).onClick += OnBackClick;
		
		GameObject btnDiamondShop = Util.utilizer.FindChildByName(transform, "BtnDiamondShop").gameObject;
		UIEventListener.Get(btnDiamondShop.gameObject).onClick += OnDiamondShopClick;
	}
	
	void OnBackClick(GameObject go){
		
		if(CanClick) {
			Util.utilizer.switchScreen(go, ScreenID.Shop, true, System.String.Empty, true);
		}
	}
	
	void OnDiamondShopClick(GameObject go){
		
		if(CanClick) {
			// The consumable shop is instantiated over this screen at z 0.1 rather than switched
			// to, so this screen stays loaded.
			Instantiate(Util.utilizer.getScreen(ScreenID.ConsumableShop), 
				new Vector3(0, 0, 0.1f), Quaternion.identity);		
		}	
	}
}
