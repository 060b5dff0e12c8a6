/*
 * Fills a shop's item-detail panel from a clicked shop slot and the item data object behind it,
 * and runs the purchase, upgrade, reset and unlock actions for that item. SetupWidgets must run
 * first: it finds the background sprite and wires the buttons to the handlers that suit
 * ShopItemType. SetItemInfoBoard then chooses which buttons, labels, rating stars and bonus lines
 * show, based on ShopItemType, ownership, unlock level and rate, and stores the slot in
 * lastClickedItem for the handlers. The weapon handlers open confirm popups, and support items are
 * bought with coins through a server request or with diamonds through Util.updateDiamond. The root
 * BasicScreen's CanClick flag is cleared while a popup or request is pending, and the purchase
 * paths set it back when they finish or fail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class ItemInfoBoard : MonoBehaviour {
	/// <summary>
	/// Buttons are wired once in SetupWidgets; SetItemInfoBoard only toggles which of them are
	/// visible for the current item.
	/// </summary>
	public GameObject btnItemReset, btnItemBuy, btnItemUpgrade, btnUnlock;
	public GameObject sprtItemAvatar, sprtItemDeco, sprtItemEffect, sprtItemDamage, sprtItemEffectUnit, sprtLevel, sprtOwned, sprtMaxUse;
	public GameObject sprtUnitCostIcon;
	public GameObject txtItemDesc, txtItemCost, txtItemEffect, txtItemLevel, txtItemName, txtItemOwnedQuantity;
	/// <summary>
	/// SetupWidgets overwrites this with the child named "ItemInfoBg", so any value assigned
	/// beforehand is replaced.
	/// </summary>
	public GameObject itemInfoBg;
	/// <summary>
	/// Holds one star sprite per rate point. It needs at least one child, because cAddStars copies
	/// its atlas and sprite from child 0.
	/// </summary>
	public UIGrid	GridStars;

	/// <summary>
	/// Popup prefabs that the weapon handlers instantiate under this board's parent.
	/// </summary>
	public GameObject WeaponPurchaseConfirmResource;
	public GameObject WeaponResetConfirmResource;
	public GameObject WeaponUnlockConfirmResource;

	GameObject simpleNoticePad;

	/// <summary>
	/// Four stacked labels that setStatsList fills with the attack, coin, stock and exp bonuses, in
	/// that order.
	/// </summary>
	public UILabel TxtItemBonus1, TxtItemBonus2, TxtItemBonus3, TxtItemBonus4;

	/// <summary>
	/// Chooses both the button wiring in SetupWidgets and the branch in SetItemInfoBoard;
	/// NinjaCharacter does nothing in either.
	/// </summary>
	public BaseItem.ItemTypes ShopItemType = BaseItem.ItemTypes.AllyWeapon;
	/// <summary>
	/// The shop slot last passed to SetItemInfoBoard with a non-null item. Every handler reads its
	/// slot component from here, so it is null until the first such call.
	/// </summary>
	public GameObject	lastClickedItem;

	/// <summary>
	/// Each call adds the handlers again with +=, so calling it twice would make each click run its
	/// handler twice.
	/// </summary>
	public void SetupWidgets() {
		itemInfoBg = Util.utilizer.FindChildByName(transform,"ItemInfoBg").gameObject;
		switch (ShopItemType) {
		case BaseItem.ItemTypes.AllyWeapon:
			UIEventListener.Get(btnItemBuy.gameObject).onClick += OnWeaponPurchase;
			UIEventListener.Get(btnItemUpgrade.gameObject).onClick += OnWeaponUpgrade;
			UIEventListener.Get(btnItemReset.gameObject).onClick += OnWeaponReset;
			UIEventListener.Get(btnUnlock.gameObject).onClick += OnWeaponUnlock;
			break;
		case BaseItem.ItemTypes.SupportItem:
			UIEventListener.Get(btnItemBuy.gameObject).onClick += OnItemPurchase;
			break;
		case BaseItem.ItemTypes.NinjaCharacter:
			break;
		}

		// User info is refreshed only when the network check, which is given the parent object,
		// succeeds.
		if (Util.checkNetwork(transform.parent.gameObject))
		{
			Util.updateUserInfo(true, null, string.Empty);
		}
	}

	/// <summary>
	/// item is the shop slot and is remembered for the handlers; derivedObject is the data object
	/// that carries BaseItem, plus BaseWeapon or BaseSupportItem. A shopType of 0 selects the
	/// regular background sprite, and any other value selects the "lux" one.
	/// </summary>
	public void SetItemInfoBoard(GameObject item, GameObject derivedObject, int shopType = 0) {
		// A null item blanks the board: every child is hidden except the background, and
		// lastClickedItem keeps its previous value.
		if (item == null) {
			NGUITools.SetActiveChildren(gameObject, false);
			NGUITools.SetActiveSelf(itemInfoBg, true);
			return;
		}
		lastClickedItem = item;
		if (shopType == 0) {
			itemInfoBg.GetComponent<UISprite>().spriteName = "item_info_board";
			itemInfoBg.GetComponent<UISprite>().MakePixelPerfect();
		} else {
			itemInfoBg.GetComponent<UISprite>().spriteName = "lux_item_info_board";
			itemInfoBg.GetComponent<UISprite>().MakePixelPerfect();
		}

		NGUITools.SetActive(sprtItemAvatar, true);
		sprtItemAvatar.GetComponent<UISprite>().spriteName = derivedObject.GetComponent<BaseItem>().Avatar.spriteName;
		sprtItemAvatar.GetComponent<UISprite>().MakePixelPerfect();
		// MakePixelPerfect restores native size. Anything wider than 170 is forced to a 170x170
		// square whatever its aspect, so a 200x120 avatar becomes 170x170.
		if (sprtItemAvatar.GetComponent<UISprite>().width > 170) {
			sprtItemAvatar.GetComponent<UISprite>().width = 170;
			sprtItemAvatar.GetComponent<UISprite>().height = 170;
		}

		NGUITools.SetActive(txtItemName, true);		
		// NGUI colour tag put in front of the name and closed by "[-]"; diamond-priced items get a
		// different tag.
		string txtNameColor = "[EDE8AF]";
		if (derivedObject.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Diamond) {
			txtNameColor = "[36FF24]";
		}
		txtItemName.GetComponent<UILabel>().text = txtNameColor
													+ derivedObject.GetComponent<BaseItem>().Name
													+ "[-]";
		if (txtItemOwnedQuantity != null) NGUITools.SetActive(txtItemOwnedQuantity, true);
		if (txtItemEffect != null) NGUITools.SetActive(txtItemEffect, true);

		// Stars update before the type switch, so they change for every item type, NinjaCharacter
		// included.
		setRate(derivedObject);
		switch (ShopItemType) {
		case BaseItem.ItemTypes.AllyWeapon:
			// Kunai avatars are tilted 45 degrees. Other weapons reset to 0 because the same
			// avatar sprite is reused from item to item.
			if (derivedObject.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai) {
				sprtItemAvatar.transform.localEulerAngles = new Vector3(0, 0, 45);
			} else {
				sprtItemAvatar.transform.localEulerAngles = new Vector3(0, 0, 0);
			}

			// Level 1 hides the decoration, levels 2 to 14 use "lv" plus the level, and 15 or
			// higher clamps to "lv15". For example, level 7 gives "lv7" and level 18 gives "lv15".
			if (derivedObject.GetComponent<BaseWeapon>().Level > 1) {
				NGUITools.SetActive(sprtItemDeco, true);
				if (derivedObject.GetComponent<BaseWeapon>().Level < 15) {
					sprtItemDeco.GetComponent<UISprite>().spriteName = "lv" + derivedObject.GetComponent<BaseWeapon>().Level;
				} else {
					sprtItemDeco.GetComponent<UISprite>().spriteName = "lv15";
				}
				sprtItemDeco.GetComponent<UISprite>().MakePixelPerfect();
			} else {
				NGUITools.SetActive(sprtItemDeco, false);
			}
			
			NGUITools.SetActive(sprtItemDamage, true);
			NGUITools.SetActive(sprtMaxUse, true);
			txtItemOwnedQuantity.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Stock.ToString();
			// Unrated weapons show plain damage. Rated ones split it into upgraded base plus
			// bonus: base 40 with damage 52 shows "40+12".
			if (derivedObject.GetComponent<BaseItem>().Rate < 1) {
				txtItemEffect.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseWeapon>().Damage.ToString();
			} else {
				txtItemEffect.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseWeapon>().GetUpgradedBaseDamage()
															+ "+"
															+ (derivedObject.GetComponent<BaseWeapon>().Damage - derivedObject.GetComponent<BaseWeapon>().GetUpgradedBaseDamage());
			}

			txtItemDesc.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Description;
			txtItemDesc.GetComponent<UILabel>().color = Color.white;

			// Three states follow: owned, locked by unlock level, or available to buy.
			if (derivedObject.GetComponent<BaseWeapon>().PlayerOwned) {
				sprtItemAvatar.GetComponent<UISprite>().alpha = 1f;
				NGUITools.SetActive(btnItemUpgrade, true);
				// Only rated weapons offer a reset. In that case the cost icon and label are
				// hidden and the reset guide note may appear.
				if (derivedObject.GetComponent<BaseItem>().Rate < 1) {
					NGUITools.SetActive(btnItemReset, false);
				} else {
					NGUITools.SetActive(btnItemReset, true);
					NGUITools.SetActive(sprtUnitCostIcon, false);
					NGUITools.SetActive(txtItemCost, false);
					showResetStatsNote();
				}
				NGUITools.SetActive(sprtLevel, true);
				NGUITools.SetActive(txtItemLevel, true);
				NGUITools.SetActive(btnItemBuy, false);
				NGUITools.SetActive(btnUnlock, false);
				sprtUnitCostIcon.GetComponent<UISprite>().spriteName = "coins";
				sprtUnitCostIcon.GetComponent<UISprite>().MakePixelPerfect();
				txtItemLevel.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseWeapon>().Level.ToString();
				// From level 20 up, the upgrade button and its cost are hidden.
				if (derivedObject.GetComponent<BaseWeapon>().Level > 19) {
					NGUITools.SetActive(btnItemUpgrade, false);
					NGUITools.SetActive(txtItemCost, false);
					NGUITools.SetActive(sprtUnitCostIcon, false);
				}
				setStatsList(derivedObject, TxtItemBonus1, TxtItemBonus2, TxtItemBonus3, TxtItemBonus4);
				//desc
				int check = 0;
				for (int i = 0; i < derivedObject.GetComponent<BaseWeapon>().BonusStats.Length; i ++) {
					check += derivedObject.GetComponent<BaseWeapon>().BonusStats[i];
				}
				if (check == 0) {
					NGUITools.SetActive(txtItemDesc, true);
					txtItemDesc.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Description;
				} else {
					NGUITools.SetActive(txtItemDesc, false);
				}
			} else if (derivedObject.GetComponent<BaseItem>().UnlockLevel > Util.utilizer.playerData.Level) {
				sprtItemAvatar.GetComponent<UISprite>().alpha = 0.4f;
				NGUITools.SetActive(btnItemReset, false);
				NGUITools.SetActive(btnItemBuy, false);
				NGUITools.SetActive(sprtUnitCostIcon, false);
				NGUITools.SetActive(txtItemCost, false);				
				NGUITools.SetActive(btnItemUpgrade, false);
				NGUITools.SetActive(sprtLevel, false);
				NGUITools.SetActive(txtItemLevel, false);
				NGUITools.SetActive(btnUnlock, true);
				NGUITools.SetActive(txtItemDesc, true);
				txtItemDesc.GetComponent<UILabel>().color = new Color(252f/255f, 50f/255f, 64f/255f, 1f);
				string desc = LanguageManager.Instance.GetTextValue("desc.wep_locked");
				desc = desc.Replace("[lv]", derivedObject.GetComponent<BaseItem>().UnlockLevel.ToString());
				txtItemDesc.GetComponent<UILabel>().text = desc;
				unsetBonusStats(TxtItemBonus1.gameObject, TxtItemBonus2.gameObject,
								TxtItemBonus3.gameObject, TxtItemBonus4.gameObject);
			} else {
				// Unowned but unlocked weapon: only the buy button shows. A rated weapon hides its
				// description behind the unidentified-stats text and may trigger the rate guide
				// note.
				sprtItemAvatar.GetComponent<UISprite>().alpha = 1f;
				NGUITools.SetActive(btnItemReset, false);
				NGUITools.SetActive(btnUnlock, false);
				NGUITools.SetActive(btnItemBuy, true);
				NGUITools.SetActive(txtItemDesc, true);
				NGUITools.SetActive(btnItemUpgrade, false);
				NGUITools.SetActive(sprtLevel, false);
				NGUITools.SetActive(txtItemLevel, false);
				unsetBonusStats(TxtItemBonus1.gameObject, TxtItemBonus2.gameObject,
								TxtItemBonus3.gameObject, TxtItemBonus4.gameObject);
				if (derivedObject.GetComponent<BaseItem>().Rate > 0) {
					txtItemDesc.GetComponent<UILabel>().color = new Color(222f/255f, 124f/255f, 64f/255f, 1f);
					txtItemDesc.GetComponent<UILabel>().text = LanguageManager.Instance.GetTextValue("desc.unidentified_stats");
					showRateNote();
				} else
					txtItemDesc.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Description;
			}
			break;
		case BaseItem.ItemTypes.SupportItem:
			NGUITools.SetActive(btnItemReset, false);
			NGUITools.SetActive(btnItemUpgrade, false);
			NGUITools.SetActive(sprtItemEffect, true);
			NGUITools.SetActive(sprtOwned, true);
			NGUITools.SetActive(sprtLevel, false);
			NGUITools.SetActive(txtItemLevel, false);
			NGUITools.SetActive(txtItemDesc, true);
			txtItemOwnedQuantity.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Stock.ToString();
			// An EffectAmount of 0 hides the effect. Values below 1 are shown as a truncated
			// percent beside the unit sprite, so 0.25 gives "+25" and 0.333 gives "+33". Values of
			// 1 or more are shown as they are after a "+".
			if (derivedObject.GetComponent<BaseSupportItem>().EffectAmount == 0f) {
				NGUITools.SetActive(sprtItemEffect, false);
				NGUITools.SetActive(sprtItemEffectUnit, false);
				NGUITools.SetActive(txtItemEffect, false);
			} else if (derivedObject.GetComponent<BaseSupportItem>().EffectAmount < 1f) {
				NGUITools.SetActive(sprtItemEffectUnit, true);
				txtItemEffect.GetComponent<UILabel>().text = "+"+(int)(derivedObject.GetComponent<BaseSupportItem>().EffectAmount * 100);
				Vector3 tmpUnitPosi = sprtItemEffectUnit.transform.localPosition;
				// Places the unit sprite 48 units per character after the first, plus 10. For
				// "+25" (length 3) that is label x + 48*2 + 10 = label x + 106.
				tmpUnitPosi.x = txtItemEffect.transform.localPosition.x + 48 * (txtItemEffect.GetComponent<UILabel>().text.Length - 1) + 10f;
				sprtItemEffectUnit.transform.localPosition = tmpUnitPosi;
			} else {
				NGUITools.SetActive(sprtItemEffectUnit, false);
				txtItemEffect.GetComponent<UILabel>().text = "+"+derivedObject.GetComponent<BaseSupportItem>().EffectAmount;
			}
			txtItemDesc.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Description;
			
			// Locked support items are dimmed and show the unlock button with the "[lv]" text
			// instead of a price.
			if (derivedObject.GetComponent<BaseItem>().UnlockLevel > Util.utilizer.playerData.Level) {
				sprtItemAvatar.GetComponent<UISprite>().alpha = 0.4f;
				NGUITools.SetActive(btnItemBuy, false);
				NGUITools.SetActive(sprtUnitCostIcon, false);
				NGUITools.SetActive(txtItemCost, false);
				NGUITools.SetActive(btnUnlock, true);
				string desc = LanguageManager.Instance.GetTextValue("desc.wep_locked");
				desc = desc.Replace("[lv]", derivedObject.GetComponent<BaseItem>().UnlockLevel.ToString());
				txtItemDesc.GetComponent<UILabel>().text = desc;
			} else {
				NGUITools.SetActive(sprtUnitCostIcon, true);
				NGUITools.SetActive(txtItemCost, true);
				NGUITools.SetActive(btnItemBuy, true);
				NGUITools.SetActive(btnUnlock, false);
				txtItemCost.GetComponent<UILabel>().text = derivedObject.GetComponent<BaseItem>().Cost.ToString();
				// Any cost unit other than Coin gets the "crystal" icon.
				if (derivedObject.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Coin) {
					sprtUnitCostIcon.GetComponent<UISprite>().spriteName = "coins";
				} else {
					sprtUnitCostIcon.GetComponent<UISprite>().spriteName = "crystal";
				}
				sprtUnitCostIcon.GetComponent<UISprite>().MakePixelPerfect();
				// Moves the icon left of the cost label by the label's printed width plus 5. A
				// label at x 100 printed 60 wide puts the icon at x 35.
				Vector3 tmpCostIconPos = sprtUnitCostIcon.transform.localPosition;
				tmpCostIconPos.x = txtItemCost.transform.localPosition.x
									- txtItemCost.GetComponent<UILabel>().printedSize.x - 5;
				sprtUnitCostIcon.transform.localPosition = tmpCostIconPos;				
			}
			break;
		case BaseItem.ItemTypes.NinjaCharacter:
			break;
		}

	}

	/// <summary>
	/// Reactivates every existing star and fades it to full, then adds or hides stars to match
	/// Rate. With 3 children, Rate 5 adds 2 and Rate 1 hides the last 2; equal counts call
	/// removeStars(0), which does nothing. Stars are only hidden, never destroyed, so the grid's
	/// child count only grows.
	/// </summary>
	void setRate(GameObject item) {
		foreach (Transform child in GridStars.transform) {
			NGUITools.SetActive(child.gameObject, true);
			TweenAlpha.Begin(child.gameObject, 0.1f, 1.0f);
		}
		if (GridStars.transform.childCount < item.GetComponent<BaseItem>().Rate) {
			StartCoroutine(cAddStars(item.GetComponent<BaseItem>().Rate - GridStars.transform.childCount));
		} else {
			removeStars(GridStars.transform.childCount - item.GetComponent<BaseItem>().Rate);
		}
	}

	/// <summary>
	/// Adds one star per frame, cloned from child 0's atlas and sprite. Each new star starts
	/// invisible, the grid is repositioned, and after one frame it is sized and faded in.
	/// </summary>
	IEnumerator cAddStars(int numStars) {
		for (int i = 0; i < numStars; i ++) {
			UISprite _starSprite = GridStars.transform.GetChild(0).GetComponent<UISprite>();
			UISprite _newStar = NGUITools.AddWidget<UISprite>(GridStars.gameObject);
			_newStar.alpha = 0;
			_newStar.atlas = _starSprite.atlas;
			_newStar.spriteName = _starSprite.spriteName;
			GridStars.Reposition();
			yield return null;
			_newStar.MakePixelPerfect();
			TweenAlpha.Begin(_newStar.gameObject, 0.1f, 1.0f);
		}
	}
	
	/// <summary>
	/// Deactivation does not change childCount, so the index walks backward from the last child.
	/// With 5 children, removing 2 hides indices 4 and 3.
	/// </summary>
	void removeStars(int numStars) {
		for (int i = 0; i < numStars; i ++) {
			GridStars.transform.GetChild(GridStars.transform.childCount - 1 - i).GetComponent<UISprite>().alpha = 0;
			NGUITools.SetActive(GridStars.transform.GetChild(GridStars.transform.childCount - 1 - i).gameObject, false);
		}
	}

	/// <summary>
	/// BonusStats indices 0 to 3 map to attack, coin, stock and exp, so at least four entries are
	/// read. A non-zero value shows with a "+" in green when positive and a fixed tint when
	/// negative. Each shown line pushes the next label 25 units down, and a hidden line passes its
	/// position on, so visible lines stack without gaps. With attack 0 and coin 5, the coin line
	/// takes stat1's spot and stat3 sits 25 below it.
	/// </summary>
	void setStatsList(GameObject wep, UILabel stat1, UILabel stat2, UILabel stat3, UILabel stat4)
	{
		//attack
		if (wep.GetComponent<BaseWeapon>().BonusStats[0] != 0) {
			NGUITools.SetActive(stat1.gameObject, true);
			stat1.text = LanguageManager.Instance.GetTextValue("name.attack") + " ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[0] > 0) {
				stat1.color = Color.green;
				stat1.text += "+";
			} else {
				stat1.color = new Color(242f/255f, 104f/255f, 64f/255f, 1f);
			}
			stat1.text += wep.GetComponent<BaseWeapon>().BonusStats[0]+"%";

			stat2.transform.localPosition = stat1.transform.localPosition - new Vector3(0f, 25f, 0f);
		} else {
			NGUITools.SetActive(stat1.gameObject, false);
			stat2.transform.localPosition = stat1.transform.localPosition;
		}
		
		//coin
		if (wep.GetComponent<BaseWeapon>().BonusStats[1] != 0) {
			NGUITools.SetActive(stat2.gameObject, true);
			stat2.text = LanguageManager.Instance.GetTextValue("name.coin") + " ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[1] > 0) {
				stat2.color = Color.green;
				stat2.text += "+";
			} else {
				stat2.color = new Color(242f/255f, 104f/255f, 64f/255f, 1f);
			}
			stat2.text += wep.GetComponent<BaseWeapon>().BonusStats[1]+"%";
			
			stat3.transform.localPosition = stat2.transform.localPosition - new Vector3(0f, 25f, 0f);
		} else {
			NGUITools.SetActive(stat2.gameObject, false);
			stat3.transform.localPosition = stat2.transform.localPosition;
		}
		
		//stock
		if (wep.GetComponent<BaseWeapon>().BonusStats[2] != 0) {
			NGUITools.SetActive(stat3.gameObject, true);
			stat3.text = LanguageManager.Instance.GetTextValue("name.stock") + " ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[2] > 0) {
				stat3.color = Color.green;
				stat3.text += "+";
			} else {
				stat3.color = new Color(242f/255f, 104f/255f, 64f/255f, 1f);
			}
			stat3.text += wep.GetComponent<BaseWeapon>().BonusStats[2]+"%";
			
			stat4.transform.localPosition = stat3.transform.localPosition - new Vector3(0f, 25f, 0f);
		} else {
			NGUITools.SetActive(stat3.gameObject, false);
			stat4.transform.localPosition = stat3.transform.localPosition;
		}
		
		//exp
		if (wep.GetComponent<BaseWeapon>().BonusStats[3] != 0) {
			NGUITools.SetActive(stat4.gameObject, true);
			stat4.text = LanguageManager.Instance.GetTextValue("name.exp") + " ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[3] > 0) {
				stat4.color = Color.green;
				stat4.text += "+";
			} else {
				stat4.color = new Color(242f/255f, 104f/255f, 64f/255f, 1f);
			}
			stat4.text += wep.GetComponent<BaseWeapon>().BonusStats[3]+"%";
		} else {
			NGUITools.SetActive(stat4.gameObject, false);
		}
	}

	void unsetBonusStats(GameObject stat1, GameObject stat2, GameObject stat3, GameObject stat4) {
		NGUITools.SetActive(stat1, false);
		NGUITools.SetActive(stat2, false);
		NGUITools.SetActive(stat3, false);
		NGUITools.SetActive(stat4, false);
	}

	/// <summary>
	/// CanClick is cleared here, and this handler does not set it back.
	/// </summary>
	void OnWeaponUpgrade(GameObject go) {
		if (transform.root.GetComponent<BasicScreen>().CanClick) {
			transform.root.GetComponent<BasicScreen>().CanClick = false;
		
			// Closes any open info pad, such as a guide note, before the popup appears.
			Util.utilizer.DismissInfoPad();
			//build weapon upgradeconfirm popup
			GameObject curPopUp = NGUITools.AddChild(transform.parent.gameObject, Util.utilizer.getScreen(BasicScreen.ScreenID.PowerUpWeapon));
			curPopUp.GetComponent<UIPopUp>().ParentScreen = transform.root.gameObject;
			curPopUp.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
			// The slot may be a regular weapon slot or an event slot; if it has neither component,
			// the popup opens without SetUp.
			if (lastClickedItem.GetComponent<BaseShopWeapon>() != null) {
				curPopUp.GetComponent<WeaponPowerUp>().SetUp(lastClickedItem.GetComponent<BaseShopWeapon>().Weapon);
			} else if (lastClickedItem.GetComponent<ShopEventItem>() != null) {
				curPopUp.GetComponent<WeaponPowerUp>().SetUp(lastClickedItem.GetComponent<ShopEventItem>().EventItem);
			}
		}
	}

	/// <summary>
	/// Same flow as upgrade, but it uses the purchase prefab and passes this board's GameObject and
	/// an empty string to SetUp.
	/// </summary>
	void OnWeaponPurchase(GameObject go) {
		if (transform.root.GetComponent<BasicScreen>() != null) {
		if (transform.root.GetComponent<BasicScreen>().CanClick) {
			transform.root.GetComponent<BasicScreen>().CanClick = false;
		
			Util.utilizer.DismissInfoPad();
			//build weapon purchaseconfirm popup
			GameObject curPopUp = NGUITools.AddChild(transform.parent.gameObject, WeaponPurchaseConfirmResource);
			if (lastClickedItem.GetComponent<BaseShopWeapon>() != null) {
				curPopUp.GetComponent<WeaponPurchase>().SetUp(lastClickedItem.GetComponent<BaseShopWeapon>().Weapon, gameObject, string.Empty);
			} else if (lastClickedItem.GetComponent<ShopEventItem>() != null) {
				curPopUp.GetComponent<WeaponPurchase>().SetUp(lastClickedItem.GetComponent<ShopEventItem>().EventItem, gameObject, string.Empty);
			}
			curPopUp.GetComponent<UIPopUp>().ParentScreen = transform.root.gameObject;
			curPopUp.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
		}
		}
	}

	/// <summary>
	/// Same flow, using the reset prefab and WeaponReset.
	/// </summary>
	void OnWeaponReset(GameObject go) {
		if (transform.root.GetComponent<BasicScreen>() != null) {
		if (transform.root.GetComponent<BasicScreen>().CanClick) {
			transform.root.GetComponent<BasicScreen>().CanClick = false;

			Util.utilizer.DismissInfoPad();
			//build weapon resetstats popup
			GameObject curPopUp = NGUITools.AddChild(transform.parent.gameObject, WeaponResetConfirmResource);
			if (lastClickedItem.GetComponent<BaseShopWeapon>() != null) {
				curPopUp.GetComponent<WeaponReset>().SetUp(lastClickedItem.GetComponent<BaseShopWeapon>().Weapon, gameObject, string.Empty);
			} else if (lastClickedItem.GetComponent<ShopEventItem>() != null) {
				curPopUp.GetComponent<WeaponReset>().SetUp(lastClickedItem.GetComponent<ShopEventItem>().EventItem, gameObject, string.Empty);
			}
			curPopUp.GetComponent<UIPopUp>().ParentScreen = transform.root.gameObject;
			curPopUp.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
		}
		}
	}

	/// <summary>
	/// Same flow, using the unlock prefab and WeaponUnlock.
	/// </summary>
	void OnWeaponUnlock(GameObject go) {
		if (transform.root.GetComponent<BasicScreen>() != null) {
		if (transform.root.GetComponent<BasicScreen>().CanClick) {
			transform.root.GetComponent<BasicScreen>().CanClick = false;

			Util.utilizer.DismissInfoPad();
			//build weapon unlock popup
			GameObject curPopUp = NGUITools.AddChild(transform.parent.gameObject, WeaponUnlockConfirmResource);
			if (lastClickedItem.GetComponent<BaseShopWeapon>() != null) {
				curPopUp.GetComponent<WeaponUnlock>().SetUp(lastClickedItem.GetComponent<BaseShopWeapon>().Weapon, gameObject, string.Empty);
			} else if (lastClickedItem.GetComponent<ShopEventItem>() != null) {
				curPopUp.GetComponent<WeaponUnlock>().SetUp(lastClickedItem.GetComponent<ShopEventItem>().EventItem, gameObject, string.Empty);
			}
			curPopUp.GetComponent<UIPopUp>().ParentScreen = transform.root.gameObject;
			curPopUp.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
		}
		}
	}

	void OnItemPurchase(GameObject go) {
		// Returns before CanClick is touched when Util.checkBlackApps returns true.
		if (Util.checkBlackApps()) return;//check black apps

		if (transform.root.GetComponent<BasicScreen>() != null) {
		if (transform.root.GetComponent<BasicScreen>().CanClick)
		{
			transform.root.GetComponent<BasicScreen>().CanClick = false;
		
			// Assumes the last slot is a support-item slot.
			GameObject itemInfo = lastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem;
			// Starts from the coin notice and switches to the diamond one for diamond items. Any
			// other cost unit leaves isEnough false, so the coin notice is shown.
			string notice = LanguageManager.Instance.GetTextValue("notice.not_enough_coin");
			bool isEnough = false;
			
			if (itemInfo.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Coin) {
				isEnough = (Util.utilizer.playerData.Coin >= itemInfo.GetComponent<BaseItem>().Cost);
			} else if (itemInfo.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Diamond) {
				isEnough = (Util.utilizer.playerData.Diamond >= itemInfo.GetComponent<BaseItem>().Cost);
				notice = LanguageManager.Instance.GetTextValue("notice.not_enough_diamond");
			}
			
			if (isEnough) {
				GameObject curPopUp = NGUITools.AddChild(transform.parent.gameObject, Util.utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm));
				curPopUp.GetComponent<GenericConfirm>().FixedQuantity = false;
				// The callback is named by string: coin items use onItemPurchaseRequest, and the
				// else branch, reached only by diamond items, uses
				// onConsummableItemPurchaseRequest.
				string callback = "onItemPurchaseRequest";
				if (itemInfo.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Coin) {
					// Integer division caps the quantity the player can afford: 250 coins at cost
					// 60 allows 4.
					curPopUp.GetComponent<GenericConfirm>().ItemQuantityMax = Util.utilizer.playerData.Coin / itemInfo.GetComponent<BaseSupportItem>().Cost;
				} else {
					curPopUp.GetComponent<GenericConfirm>().ItemQuantityMax = Util.utilizer.playerData.Diamond / itemInfo.GetComponent<BaseSupportItem>().Cost;
					callback = "onConsummableItemPurchaseRequest";
				}
				
				curPopUp.GetComponent<GenericConfirm>().SetUp(itemInfo.GetComponent<BaseSupportItem>().Avatar,
											                  LanguageManager.Instance.GetTextValue("message.purchase_item"),
											                  gameObject, callback, false);
				curPopUp.GetComponent<UIPopUp>().ParentScreen = transform.root.gameObject;
				curPopUp.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
			} else {
				// Not enough funds: show the notice and restore clicking at once, since no popup
				// is pending.
				Util.utilizer.ShowNotice(notice,
			                         		new Vector3(0, transform.localPosition.y, 0),
			                         		transform.parent.gameObject);
				transform.root.GetComponent<BasicScreen>().CanClick = true;
				
				Util.utilizer.HideLoading();
			}
		}
		}
	}

	/// <summary>
	/// Called with the chosen quantity after a coin purchase is confirmed.
	/// </summary>
	void onItemPurchaseRequest(int itemQuantity) {
		StartCoroutine(onItemPurchaseRequestToServer(itemQuantity));
	}

	/// <summary>
	/// Every exit path hides loading and sets CanClick back to true.
	/// </summary>
	IEnumerator onItemPurchaseRequestToServer(int itemQuantity) {
		if (Util.checkNetwork(transform.parent.gameObject))
		{
			Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);

			// The request value is the negated total cost, or 0 if the item is not found in
			// itemPackage.Items by ItemID. Cost 60 with quantity 3 sends -180.
			int valueCoin = 0;
			GameObject supportItem = lastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem;
			for (int i=0; i<Util.utilizer.itemPackage.Items.Length; i++) {
				if(Util.utilizer.itemPackage.Items[i].GetComponent<BaseSupportItem>().ItemID == supportItem.GetComponent<BaseSupportItem>().ItemID) {
                    valueCoin -= supportItem.GetComponent<BaseSupportItem>().Cost * itemQuantity;
					break;
				}
			}
			
			WWWForm form = new WWWForm();
			form.AddField("method_id", "18");
			form.AddField("value", valueCoin);
			WWW www = Util.Execute(form, transform.parent.gameObject);
			yield return www;
			
			if (Util.checkRequest(www, transform.parent.gameObject))
			{
				// The response's "dat" field becomes the new coin balance, which is saved before
				// the items are updated.
				var data = (IDictionary) Json.Deserialize(www.text);
				Util.utilizer.playerData.Coin = System.Convert.ToInt32(data["dat"]);
				Util.utilizer.GetComponent<GameSettings> ().SavePlayerProperties ();

                Util.utilizer.playerData.UpdatePlayerItems(supportItem, itemQuantity);
				lastClickedItem.GetComponent<BaseShopSupportItem>().ShowPurchaseEffect();

				Util.utilizer.HideLoading();
				transform.root.GetComponent<BasicScreen>().CanClick = true;

				if (transform.root.GetComponent<Shop>() != null) {
					transform.root.GetComponent<Shop>().UpdateCoinInfo();
				}

				// The slot and the board are redrawn from the same support item, so the stock
				// shown reflects the purchase.
				lastClickedItem.GetComponent<BaseShopSupportItem>().SetUp(supportItem);
				SetItemInfoBoard(lastClickedItem, supportItem);
				GoogleAnalytics.instance.TrackSession(true);
				GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy "+supportItem.GetComponent<BaseSupportItem>().Name , "ClickBtn", 0);
				GoogleAnalytics.instance.TrackSession(false);
			}
			else
			{
				Util.utilizer.HideLoading();
				transform.root.GetComponent<BasicScreen>().CanClick = true;
			}
		}
		else
		{
			Util.utilizer.HideLoading();
			transform.root.GetComponent<BasicScreen>().CanClick = true;
		}
	}

	/// <summary>
	/// Bundles the item, quantity and slot so the diamond flow keeps its target even if
	/// lastClickedItem changes before the callback.
	/// </summary>
	class TinyShopItem
	{
		public GameObject Item;
		public int Quantity;
		public GameObject ShopSlotObject;
	}

	/// <summary>
	/// Diamond balance taken before the purchase, used later by updatePurchasedItem for the diamond
	/// log.
	/// </summary>
	int diamond_old;
	void onConsummableItemPurchaseRequest(int quantity) {
		diamond_old = Util.utilizer.playerData.Diamond;
		
		GameObject item = lastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem;
		int valueCrystal = item.GetComponent<BaseItem>().Cost * quantity;
		
		TinyShopItem tempShopItem = new TinyShopItem();
		tempShopItem.Item = item;
		tempShopItem.Quantity = quantity;
		tempShopItem.ShopSlotObject = lastClickedItem;
		Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
		// Sends the negated total (cost 10 times quantity 3 gives -30), naming updatePurchasedItem
		// for success and onUpdateFailed for failure.
		StartCoroutine(Util.updateDiamond(gameObject, -valueCrystal, "updatePurchasedItem", tempShopItem, "onUpdateFailed"));
	}
	
	/// <summary>
	/// Mirrors the coin success path but reads the slot from the bundle rather than
	/// lastClickedItem, and logs the diamond change with a fixed label.
	/// </summary>
	void updatePurchasedItem(TinyShopItem item) {
		//update player item list
		Util.utilizer.playerData.UpdatePlayerItems(item.Item, item.Quantity);
		
		item.ShopSlotObject.GetComponent<BaseShopSupportItem>().ShowPurchaseEffect();
		
		//show item's effect
		item.ShopSlotObject.GetComponent<BaseShopSupportItem>().SetUp(item.Item);
		SetItemInfoBoard(item.ShopSlotObject, item.Item);
		
		StartCoroutine(Util.sendLogDiamond("Buy Revival Stone", diamond_old, "Shop"));
		
		Util.utilizer.HideLoading();
		transform.root.GetComponent<BasicScreen>().CanClick = true;
	}
	
	void onUpdateFailed() {
		Util.utilizer.HideLoading();
		transform.root.GetComponent<BasicScreen>().CanClick = true;
	}

	#region guide
	void showRateNote() {
		// The flag is set only when the guide's callback runs, so the note can reappear on each
		// selection until then.
		if (!Util.utilizer.playerData.TutWeaponRateDone) {
			StartCoroutine(cShowRateNote());
		}
	}
	IEnumerator cShowRateNote() {
		yield return new WaitForSeconds(1f);
		// Points the guide at the avatar and names saveTutRateNote as the callback that records
		// completion.
		Util.utilizer.ShowInfo(null, LanguageManager.Instance.GetTextValue("tutorial.title.weapon_rate"), LanguageManager.Instance.GetTextValue("tutorial.content.weapon_rate"), gameObject, sprtItemAvatar, 0, gameObject, "saveTutRateNote");
	}
	void saveTutRateNote() {
		Util.utilizer.playerData.TutWeaponRateDone = true;
		Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
	}

	void showResetStatsNote() {
		// Same pattern as the rate note, but it points at the reset button and saves
		// TutResetStatsDone.
		if (!Util.utilizer.playerData.TutResetStatsDone) {
			StartCoroutine(cShowResetStatsNote());
		}
	}
	IEnumerator cShowResetStatsNote() {
		yield return new WaitForSeconds(1f);
		Util.utilizer.ShowInfo(null, LanguageManager.Instance.GetTextValue("tutorial.title.reset_stats"), LanguageManager.Instance.GetTextValue("tutorial.content.reset_stats"), gameObject, btnItemReset, 0, gameObject, "saveTutResetNote");
	}
	void saveTutResetNote() {
		Util.utilizer.playerData.TutResetStatsDone = true;
		Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
	}
	#endregion guide
}
