using UnityEngine;

/// <summary>
/// Popup for a weapon above the player's level: shows the locked weapon and the level that unlocks
/// it. Weapons unlock by level, so Confirm and Cancel both just close it.
/// </summary>
public class WeaponUnlock : BasePopupConfirm
{
	public UISprite SprtAvatar;
	public UILabel TxtName;
	public UILabel TxtDesc;

	public void SetUp(GameObject weapon, GameObject caller, string onClose)
	{
		SprtAvatar.spriteName = weapon.GetComponent<BaseWeapon>().Avatar.spriteName;
		SprtAvatar.MakePixelPerfect();
		TxtName.text = weapon.GetComponent<BaseWeapon>().Name;
		TxtDesc.text = LanguageManager.Instance.GetTextValue("desc.wep_locked").Replace("[lv]", weapon.GetComponent<BaseItem>().UnlockLevel.ToString());

		UIEventListener.Get(BtnCancel).onClick += new UIEventListener.VoidDelegate(OnClose);
		UIEventListener.Get(BtnConfirm).onClick += new UIEventListener.VoidDelegate(OnClose);
	}

	void OnClose(GameObject go)
	{
		GetComponent<UIPopUp>().WillEnableParentOnClose = true;
		GetComponent<UIPopUp>().OnClose(go);
	}
}
