/*
 * Drives one weapon slot in the shop UI. SetUp first resets the slot through setupWidgets, which
 * finds any unassigned child widgets and hides them all. It then turns on only the widgets that
 * match the weapon's state: owned (level badge, in-use mark, level effect), locked by player level
 * (unlock level), or buyable (price). A null weapon shows just the empty background. The star row
 * is made to match the item's Rate, and powerup and purchase particle effects play when asked.
 */
using UnityEngine;
using System.Collections;

public class BaseShopWeapon : MonoBehaviour {

	public GameObject sprtBgNormal;
	public GameObject sprtBgLocked;
	public GameObject sprtBgEmpty;
	public GameObject sprtCoin;
	public GameObject sprtBuy;
	public GameObject sprtLevel;
	public GameObject sprtLocked;
	public GameObject sprtWeaponAvatar;
	public GameObject sprtWeaponEffect;
	public GameObject sprtInUse;

	public GameObject txtPrice;
	public GameObject txtLevel;
	public GameObject txtUnlockLevel;

	public UIGrid GridStars;

	public Transform ePowerup;
	public Transform ePurchased;

	public GameObject Weapon;

	/// <summary>
	/// Meant to be called again when the slot is reused. The slot depends on setupWidgets running
	/// first, so widgets shown by an earlier call do not stay visible.
	/// </summary>
	public void SetUp(GameObject weapon){
		this.Weapon = weapon;
		this.setupWidgets();

		if(Weapon != null){
			this.Weapon.GetComponent<BaseItem>().InitializeItem();

			NGUITools.SetActive(this.sprtWeaponAvatar , true);
			UISprite _sprite = this.Weapon.GetComponent<BaseItem>().Avatar;
			this.sprtWeaponAvatar.GetComponent<UISprite>().spriteName = _sprite.spriteName;
			this.sprtWeaponAvatar.GetComponent<UISprite>().MakePixelPerfect();
			// After MakePixelPerfect, any width above 170 forces a 170 by 170 box whatever the
			// sprite's proportions, so 200x100 becomes 170x170.
			if(this.sprtWeaponAvatar.GetComponent<UISprite>().width > 170){
				this.sprtWeaponAvatar.GetComponent<UISprite>().width = 170;
				this.sprtWeaponAvatar.GetComponent<UISprite>().height = 170;
			}
			// The angle is set in both branches, so a reused slot that last showed a Kunai returns
			// to 0 degrees.
			if(this.Weapon.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai){
				this.sprtWeaponAvatar.transform.localEulerAngles = new Vector3(0 ,0 ,45);
			}else{
				this.sprtWeaponAvatar.transform.localEulerAngles = new Vector3(0 ,0 ,0);
			}

			setRate(weapon);

			if(this.Weapon.GetComponent<BaseItem>().PlayerOwned){
				this.sprtWeaponAvatar.GetComponent<UISprite>().alpha = 1;
				NGUITools.SetActive(this.sprtBgNormal, true);
				NGUITools.SetActive(this.sprtLevel, true);
				NGUITools.SetActive(this.txtLevel, true);

				// The in-use mark shows if weaponId matches the ID of any entry in WeaponsInUse.
				// Nothing turns it off here; setupWidgets already hid it.
				for(int i=0; i<Util.utilizer.playerData.WeaponsInUse.size; i++){
					if(this.Weapon.GetComponent<BaseWeapon>().weaponId == Util.utilizer.playerData.WeaponsInUse[i].ID){
						NGUITools.SetActive(this.sprtInUse, true);
					}
				}

				if(this.txtLevel.GetComponent<UILabel>() != null){
					this.txtLevel.GetComponent<UILabel>().text = this.Weapon.GetComponent<BaseWeapon>().Level.ToString();
				}
				// The effect sprite is used only above level 1. Levels 2 to 14 map to their own
				// name, so level 7 gives "lv7", and level 15 or higher shares "lv15".
				if(this.Weapon.GetComponent<BaseWeapon>().Level > 1){
					if(this.Weapon.GetComponent<BaseWeapon>().Level < 15)
						this.sprtWeaponEffect.GetComponent<UISprite>().spriteName = "lv" + this.Weapon.GetComponent<BaseWeapon>().Level.ToString();
					else
						this.sprtWeaponEffect.GetComponent<UISprite>().spriteName = "lv15";
					this.sprtWeaponEffect.GetComponent<UISprite>().MakePixelPerfect();
					NGUITools.SetActive(this.sprtWeaponEffect , true);
				}
			}else{
				// An unowned weapon is locked while the player's level is below UnlockLevel:
				// player level 5 against UnlockLevel 8 shows the lock and "8". Otherwise it shows
				// the buy button and Cost. Both branches fade the avatar to 0.4 alpha over 0.8
				// seconds.
				if(Util.utilizer.playerData.Level < this.Weapon.GetComponent<BaseItem>().UnlockLevel){
					TweenAlpha.Begin(this.sprtWeaponAvatar , 0.8f , 0.4f);
					NGUITools.SetActive(this.sprtLocked, true);
					NGUITools.SetActive(this.txtUnlockLevel, true);
					NGUITools.SetActive(this.sprtBgLocked, true);

					if(this.txtUnlockLevel.GetComponent<UILabel>() != null)
						this.txtUnlockLevel.GetComponent<UILabel>().text = this.Weapon.GetComponent<BaseItem>().UnlockLevel.ToString();
				}else{
					TweenAlpha.Begin(this.sprtWeaponAvatar , 0.8f , 0.4f);
					NGUITools.SetActive(this.sprtBgLocked, true);
					NGUITools.SetActive(this.sprtBuy, true);
					NGUITools.SetActive(this.sprtCoin, true);
					NGUITools.SetActive(this.txtPrice, true);

					if(this.txtPrice.GetComponent<UILabel>() != null)
						this.txtPrice.GetComponent<UILabel>().text = this.Weapon.GetComponent<BaseItem>().Cost.ToString();
				}
			}
		}else{
			// With no weapon, the slot is switched off and back on at its own level, then only the
			// empty background is shown.
			NGUITools.SetActive(this.gameObject, false);
			NGUITools.SetActiveSelf(this.gameObject, true);
			NGUITools.SetActive(this.sprtBgEmpty , true);
		}
	}

	/// <summary>
	/// Any field left unassigned is looked up by child name; the price label's child is named
	/// "TxtCoin". The fields must be set before the hide calls below, which expect every widget and
	/// GridStars to be present.
	/// </summary>
	private void setupWidgets(){
		if(this.sprtBgNormal == null) this.sprtBgNormal = Util.utilizer.FindChildByName(this.transform , "SprtBgNormal").gameObject;
		if(this.sprtBgLocked == null) this.sprtBgLocked = Util.utilizer.FindChildByName(this.transform , "SprtBgLocked").gameObject;
		if(this.sprtBgEmpty == null) this.sprtBgEmpty = Util.utilizer.FindChildByName(this.transform , "SprtBgEmpty").gameObject;
		if(this.sprtCoin == null) this.sprtCoin = Util.utilizer.FindChildByName(this.transform , "SprtCoin").gameObject;
		if(this.sprtBuy == null) this.sprtBuy = Util.utilizer.FindChildByName(this.transform , "SprtBuy").gameObject;
		if(this.sprtLevel == null) this.sprtLevel = Util.utilizer.FindChildByName(this.transform , "SprtLevel").gameObject;
		if(this.sprtLocked == null) this.sprtLocked = Util.utilizer.FindChildByName(this.transform , "SprtLocked").gameObject;
		if(this.sprtWeaponAvatar == null) this.sprtWeaponAvatar = Util.utilizer.FindChildByName(this.transform , "SprtWeaponAvatar").gameObject;
		if(this.sprtWeaponEffect == null) this.sprtWeaponEffect = Util.utilizer.FindChildByName(this.transform , "SprtWeaponEffect").gameObject;
		if(this.sprtInUse == null) this.sprtInUse = Util.utilizer.FindChildByName(this.transform , "SprtInUse").gameObject;

		if(this.txtPrice == null) this.txtPrice = Util.utilizer.FindChildByName(this.transform , "TxtCoin").gameObject;
		if(this.txtLevel == null) this.txtLevel = Util.utilizer.FindChildByName(this.transform , "TxtLevel").gameObject;
		if(this.txtUnlockLevel == null) this.txtUnlockLevel = Util.utilizer.FindChildByName(this.transform , "TxtUnlockLevel").gameObject;

		if(this.ePowerup == null) this.ePowerup = Util.utilizer.FindChildByName(this.transform , "ePowerup");
		if(this.ePurchased == null) this.ePurchased = Util.utilizer.FindChildByName(this.transform , "ePurchased");


		// Fades the avatar back to full alpha so a slot that showed a locked or buyable weapon is
		// not left dim when it later shows an owned one.
		TweenAlpha.Begin(this.sprtWeaponAvatar , 0.8f , 1);


		NGUITools.SetActive(this.sprtWeaponAvatar, false);
		NGUITools.SetActive(this.sprtLocked, false);
		NGUITools.SetActive(this.sprtBgLocked, false);
		NGUITools.SetActive(this.sprtBgNormal, false);
		NGUITools.SetActive(this.sprtBgEmpty, false);
		NGUITools.SetActive(this.sprtBuy, false);
		NGUITools.SetActive(this.sprtCoin, false);
		NGUITools.SetActive(this.sprtWeaponEffect, false);
		NGUITools.SetActive(this.txtUnlockLevel, false);
		NGUITools.SetActive(this.txtPrice, false);
		NGUITools.SetActive(this.sprtLevel, false);
		NGUITools.SetActive(this.sprtInUse, false);
		NGUITools.SetActive(this.txtLevel, false);
		NGUITools.SetActive(this.GridStars.gameObject, false);
	}

	private void setRate(GameObject item){
		NGUITools.SetActive(this.GridStars.gameObject , true);
		// Every star is reactivated first, also those an earlier SetUp hid. With 5 children and
		// Rate 3, the last 2 are then hidden.
		foreach(Transform child in this.GridStars.transform){
			NGUITools.SetActive(child.gameObject, true);
			TweenAlpha.Begin(child.gameObject , 0.1f , 1);
		}
		if(this.GridStars.transform.childCount < item.GetComponent<BaseItem>().Rate){
			// The first child is the template for new stars, so it must exist before cloning
			// starts.
			StartCoroutine(cAddStars(item.GetComponent<BaseItem>().Rate - this.GridStars.transform.childCount));
		}else{
			// When childCount equals Rate the difference is 0 and no star is hidden.
			removeStars(this.GridStars.transform.childCount - item.GetComponent<BaseItem>().Rate);
		}
	}
	
	/// <summary>
	/// Each pass copies the atlas and sprite name from child 0, adds the star at alpha 0 and
	/// repositions the grid. It waits one frame before MakePixelPerfect and a 0.1 second fade in.
	/// With Rate 5 and 3 children, 2 stars are added over two frames.
	/// </summary>
	private IEnumerator cAddStars(int numStars){
		for(int i=0; i<numStars; i++){
			UISprite starSprite = this.GridStars.transform.GetChild(0).GetComponent<UISprite>();
			UISprite sprtStar = NGUITools.AddWidget<UISprite>(this.GridStars.gameObject);

			sprtStar.alpha = 0;
			sprtStar.atlas = starSprite.atlas;
			sprtStar.spriteName = starSprite.spriteName;

			this.GridStars.Reposition();
			yield return null;
			sprtStar.MakePixelPerfect();
			TweenAlpha.Begin(sprtStar.gameObject , 0.1f , 1);
		}
	}
	
	private void removeStars(int numStars){
		for(int i=0; i<numStars; i++){
			// Counts back from the end: i = 0 hides the last child and i = 1 the one before it.
			// Hiding does not remove children, so childCount stays the same through the loop.
			this.GridStars.transform.GetChild(this.GridStars.transform.childCount - 1 - i).GetComponent<UISprite>().alpha = 0;
			NGUITools.SetActive(this.GridStars.transform.GetChild(this.GridStars.transform.childCount - 1 - i).gameObject , false);
		}
	}

	public void ShowPowerupEffect(){
		StartCoroutine(cShowPowerupEffect());
	}

	/// <summary>
	/// Waits 0.1 seconds, then plays every ParticleSystem on a direct child of ePowerup. Children
	/// without one are skipped.
	/// </summary>
	private IEnumerator cShowPowerupEffect(){
		yield return new WaitForSeconds(0.1f);

		for(int i=0; i<this.ePowerup.childCount; i++){
			if(this.ePowerup.GetChild(i).GetComponent<ParticleSystem>() != null){
				this.ePowerup.GetChild(i).GetComponent<ParticleSystem>().Play();
			}
		}
	}

	public void ShowPurchaseEffect(){
		// Unlike the powerup effect, this plays at once with no delay. Only direct children of
		// ePurchased are checked.
		foreach(Transform child in this.ePurchased){
			if(child.GetComponent<ParticleSystem>() != null){
				child.GetComponent<ParticleSystem>().Play();
			}
		}
	}
}
