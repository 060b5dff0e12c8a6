/*
 * Revival prompt. Setup builds the localized message and hooks the two buttons. Each button sends
 * its choice to the popup's parent screen and then closes the popup. CanClick gates both buttons,
 * so only the first click counts.
 */
using UnityEngine;

public class pContinueConfirm : BasicScreen {
    public GameObject BtnQuit, BtnContinue;
    public UILabel TxtTitle;
	
	private UIPopUp uiPopup;

	/// <summary>
	/// Must run before any click, because the handlers use uiPopup. Each call adds the handlers
	/// once more.
	/// </summary>
	public void Setup() {
		string msg = LanguageManager.Instance.GetTextValue("message.confirm_revival");
		// The placeholder is replaced with the stone's localized name wrapped in an NGUI color
		// tag, [36FF24] to [-].
		msg = msg.Replace("[name_revival_stone]", "[36FF24]" + LanguageManager.Instance.GetTextValue("name.revival_stone") + "[-]");
        TxtTitle.text = msg;
		
		if (BtnQuit != null) UIEventListener.Get(BtnQuit).onClick += onQuit;
		if (BtnContinue != null) UIEventListener.Get(BtnContinue).onClick += onContinue;
		
		uiPopup = GetComponent<UIPopUp>();
	}
	
	private void onQuit(GameObject go) {
		if (CanClick) {
			CanClick = false;
			uiPopup.ParentScreen.SendMessage("OnFinalTouch", go, SendMessageOptions.DontRequireReceiver);
			uiPopup.OnClose(go);
		}
	}
	
	private void onContinue(GameObject go) {
		if (CanClick) {
			CanClick = false;
			uiPopup.ParentScreen.SendMessage("OnRevive", SendMessageOptions.DontRequireReceiver);
			uiPopup.OnClose(go);
		}
	}
}
