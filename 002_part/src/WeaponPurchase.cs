/*
 * Shows a purchase popup for one weapon and handles buying it from the server. SetUp copies the
 * weapon's cost, picture, star rating, damage and bonus stats into the labels and wires the two
 * buttons. OnConfirm checks the player's coins or diamonds and the network, then starts
 * updateWeaponData. That coroutine posts the purchase and copies the returned currency and bonus
 * stats into player data and the weapon. It then saves, refreshes the shop and the caller's info
 * board, and closes the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class WeaponPurchase : BasePopupConfirm
{
	public UISprite SprtAvatar;
	public UISprite SprtCostIcon;
	public UILabel TxtCost;
	public UILabel TxtDamage;
	public UILabel TxtDesc;
	public UILabel TxtLevel;
	public UILabel TxtMaxUse;
	public UILabel TxtName;
	public UILabel TxtStat1;
	public UILabel TxtStat2;
	public UILabel TxtStat3;
	public UILabel TxtStat4;
	public UIGrid GridStars;

	/// <summary>
	/// Object that gets the onPurchase message, and whose ItemInfoBoard is refreshed after a
	/// successful purchase.
	/// </summary>
	GameObject caller;
	string onPurchase;
	GameObject weapon;
	/// <summary>
	/// Cost cached by SetUp; OnConfirm compares it with the player's balance and sends it to the
	/// caller.
	/// </summary>
	int weaponCost;

	/// <summary>
	/// Must run before either button is clicked, because OnConfirm and updateWeaponData read the
	/// weapon and caller stored here.
	/// </summary>
	public void SetUp(GameObject weapon, GameObject caller, string onPurchase)
	{
		this.weapon = weapon;
		this.caller = caller;
		this.onPurchase = onPurchase;

		weaponCost = weapon.GetComponent<BaseWeapon>().Cost;
		SprtAvatar.spriteName = weapon.GetComponent<BaseWeapon>().Avatar.spriteName;
		SprtAvatar.MakePixelPerfect();
		// Kunai avatars are tilted 45 degrees; every other form is reset to 0, so a reused popup
		// does not keep an earlier tilt.
		if (weapon.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai) {
			SprtAvatar.transform.localEulerAngles = new Vector3(0f, 0f, 45f);
		} else {
			SprtAvatar.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}

		setRate(weapon);

		TxtCost.text = weapon.GetComponent<BaseWeapon>().Cost.ToString();
		// If CostUnit is neither Coin nor Diamond, the icon keeps whatever sprite it already had.
		if (weapon.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Coin) {
			SprtCostIcon.spriteName = "coins";
		} else if (weapon.GetComponent<BaseItem>().CostUnit == BaseItem.CostUnits.Diamond) {
			SprtCostIcon.spriteName = "crystal";
		}
		SprtCostIcon.MakePixelPerfect();

		Vector3 localTemp = SprtCostIcon.transform.localPosition;
		// Must follow the cost text assignment, since printedSize comes from that text. For a
		// printed width of 40, the icon's x becomes -40/2 - 5 = -25, just left of the centred
		// number.
		localTemp.x = -TxtCost.printedSize.x / 2 - 5f;
		SprtCostIcon.transform.localPosition = localTemp;

		// Rated weapons show upgraded base damage plus the extra part, e.g. base 20 and Damage 26
		// give "20+6".
		if (weapon.GetComponent<BaseItem>().Rate > 0) {
			TxtDamage.text = weapon.GetComponent<BaseWeapon>().GetUpgradedBaseDamage()+"+"+(weapon.GetComponent<BaseWeapon>().Damage - weapon.GetComponent<BaseWeapon>().GetUpgradedBaseDamage());
		} else {
			TxtDamage.text = weapon.GetComponent<BaseWeapon>().Damage.ToString();
		}

		TxtDesc.text = weapon.GetComponent<BaseWeapon>().Description.ToString();
		TxtLevel.text = weapon.GetComponent<BaseWeapon>().Level.ToString();
		TxtMaxUse.text = weapon.GetComponent<BaseWeapon>().Stock.ToString();
		TxtName.text = weapon.GetComponent<BaseWeapon>().Name.ToString();

		// When all four bonuses are zero, only the first stat label is changed; the others keep
		// their previous state.
		if ((weapon.GetComponent<BaseWeapon>().BonusStats[0] + weapon.GetComponent<BaseWeapon>().BonusStats[1] + weapon.GetComponent<BaseWeapon>().BonusStats[2] + weapon.GetComponent<BaseWeapon>().BonusStats[3]) == 0) {

			NGUITools.SetActive(TxtStat1.gameObject, true);
			if (weapon.GetComponent<BaseItem>().Rate > 0) {
				// Rated weapons with no bonuses yet show the unidentified-stats text in orange;
				// unrated ones get an empty, faded label.
				TxtStat1.color = new Color(222/255f, 124/255f, 64/255f, 1f);
				TxtStat1.text = LanguageManager.Instance.GetTextValue("desc.unidentified_stats");
			} else {
				TxtStat1.color = new Color(1f, 1f, 1f, 0.4f);
				TxtStat1.text = "";
			}
		} else {	
			setStatsList(weapon, TxtStat1, TxtStat2, TxtStat3, TxtStat4);
		}

		// Handlers are added with +=, so calling SetUp again on the same popup adds a second pair.
		UIEventListener.Get(BtnCancel).onClick += new UIEventListener.VoidDelegate(OnCancel);
		UIEventListener.Get(BtnConfirm).onClick += new UIEventListener.VoidDelegate(OnConfirm);
	}

	/// <summary>
	/// Shows every existing star, then adds or hides stars to match Rate. With 3 stars and Rate 5,
	/// two are added; with Rate 1, the last two are hidden.
	/// </summary>
	void setRate(GameObject item)
	{
		foreach (Transform child in GridStars.transform) {
			NGUITools.SetActive(child.gameObject, true);
			TweenAlpha.Begin(child.gameObject, 0.1f, 1f);
		}
		if (GridStars.transform.childCount < item.GetComponent<BaseItem>().Rate) {
			StartCoroutine(cAddStars(item.GetComponent<BaseItem>().Rate - GridStars.transform.childCount));
		} else {
			removeStars(GridStars.transform.childCount - item.GetComponent<BaseItem>().Rate);
		}
	}

	/// <summary>
	/// Clones the first star's atlas and sprite, so the grid needs at least one child. It waits one
	/// frame after repositioning before sizing and fading in each new star.
	/// </summary>
	IEnumerator cAddStars(int numStars)
	{
		for (int i = 0; i < numStars; i++) {
			UISprite starSprite = GridStars.transform.GetChild(0).GetComponent<UISprite>();
			UISprite sprtStar = NGUITools.AddWidget<UISprite>(GridStars.gameObject);
			sprtStar.alpha = 0f;
			sprtStar.atlas = starSprite.atlas;
			sprtStar.spriteName = starSprite.spriteName;
			GridStars.Reposition();
			yield return null;
			sprtStar.MakePixelPerfect();
			TweenAlpha.Begin(sprtStar.gameObject, 0.1f, 1f);
		}
	}

	void removeStars(int numStars)
	{
		for (int a = 0; a < numStars; a++) {
			// Counts back from the last child, so the stars kept visible are the first ones in the
			// grid.
			GridStars.transform.GetChild(GridStars.transform.childCount-1-a).GetComponent<UISprite>().alpha = 0;
			NGUITools.SetActive(GridStars.transform.GetChild(GridStars.transform.childCount-1-a).gameObject, false);
		}
	}

	/// <summary>
	/// Each non-zero bonus shows its label and puts the next label 30 units lower. A zero bonus
	/// hides its label and hands its position to the next one, so visible lines stack without gaps.
	/// With bonuses {0,5,-3,0}, the coin line takes the first slot and the stock line sits 30 below
	/// it. The four blocks must run in order, since each one reads the previous label's position.
	/// </summary>
	void setStatsList(GameObject wep, UILabel stat1, UILabel stat2, UILabel stat3, UILabel stat4)
	{
		if (wep.GetComponent<BaseWeapon>().BonusStats[0] != 0) {
			NGUITools.SetActive(stat1.gameObject, true);
			stat1.text = LanguageManager.Instance.GetTextValue("name.attack")+" ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[0] > 0) {
				// Positive values are green with an explicit "+"; negative values are orange-red
				// and carry their own minus sign.
				stat1.color = Color.green;
				stat1.text += "+";
			} else {
				stat1.color = new Color(242/255f, 104/255f, 64/255f, 1);
			}
			stat1.text += wep.GetComponent<BaseWeapon>().BonusStats[0] + "%";
			stat2.transform.localPosition = stat1.transform.localPosition - new Vector3 (0f, 30f, 0f);
		} else {
			NGUITools.SetActive(stat1.gameObject, false);
			stat2.transform.localPosition = stat1.transform.localPosition;
		}

		if (wep.GetComponent<BaseWeapon>().BonusStats[1] != 0) {
			NGUITools.SetActive(stat2.gameObject, true);
			stat2.text = LanguageManager.Instance.GetTextValue("name.coin")+" ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[1] > 0) {
				stat2.color = Color.green;
				stat2.text += "+";
			} else {
				stat2.color = new Color(242/255f, 104/255f, 64/255f, 1);
			}
			stat2.text += wep.GetComponent<BaseWeapon>().BonusStats[1] + "%";
			stat3.transform.localPosition = stat2.transform.localPosition - new Vector3 (0f, 30f, 0f);
		} else {
			NGUITools.SetActive(stat2.gameObject, false);
			stat3.transform.localPosition = stat2.transform.localPosition;
		}

		if (wep.GetComponent<BaseWeapon>().BonusStats[2] != 0) {
			NGUITools.SetActive(stat3.gameObject, true);
			stat3.text = LanguageManager.Instance.GetTextValue("name.stock")+" ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[2] > 0) {
				stat3.color = Color.green;
				stat3.text += "+";
			} else {
				stat3.color = new Color(242/255f, 104/255f, 64/255f, 1);
			}
			stat3.text += wep.GetComponent<BaseWeapon>().BonusStats[2] + "%";
			stat4.transform.localPosition = stat3.transform.localPosition - new Vector3 (0f, 30f, 0f);
		} else {
			NGUITools.SetActive(stat3.gameObject, false);
			stat4.transform.localPosition = stat3.transform.localPosition;
		}

		if (wep.GetComponent<BaseWeapon>().BonusStats[3] != 0) {
			NGUITools.SetActive(stat4.gameObject, true);
			stat4.text = LanguageManager.Instance.GetTextValue("name.exp")+" ";
			if (wep.GetComponent<BaseWeapon>().BonusStats[3] > 0) {
				stat4.color = Color.green;
				stat4.text += "+";
			} else {
				stat4.color = new Color(242/255f, 104/255f, 64/255f, 1);
			}
			stat4.text += wep.GetComponent<BaseWeapon>().BonusStats[3] + "%";
		} else {
			NGUITools.SetActive(stat4.gameObject, false);
		}
	}

	/// <summary>
	/// Closes only this popup and re-enables the parent popup instead of closing it.
	/// </summary>
	void OnCancel(GameObject go)
	{
		if (GetComponent<UIPopUp>() != null) {
			GetComponent<UIPopUp>().WillCloseParentPopup = false;
			GetComponent<UIPopUp>().WillEnableParentOnClose = true;
			GetComponent<UIPopUp>().OnClose(go);
		}
	}

	void OnConfirm(GameObject go)
	{
		// When Util.checkBlackApps returns true, the confirm acts as a cancel and nothing is
		// bought.
		if (Util.checkBlackApps ()) {
			OnCancel(go);
			return;
		}

		// CanClick blocks repeat clicks while a purchase is in progress. Here it is reset only on
		// the not-enough-funds path, and only when the root has a BasicScreen.
		if (CanClick) {
			CanClick = false;		
			if (GetComponent<UIPopUp>() != null) {
				string errorMessage = LanguageManager.Instance.GetTextValue ("notice.not_enough_coin");
				bool check = false;
				if (weapon.GetComponent<BaseItem> ().CostUnit == BaseItem.CostUnits.Coin) {
					check = (Util.utilizer.playerData.Coin >= weaponCost);
				} else if (weapon.GetComponent<BaseItem> ().CostUnit == BaseItem.CostUnits.Diamond) {
					errorMessage = LanguageManager.Instance.GetTextValue ("notice.not_enough_diamond");
					check = (Util.utilizer.playerData.Diamond >= weaponCost);
				}

				if (check == true) {
					Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
					if (Util.checkNetwork(transform.parent.gameObject)) {
						GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();
						string playerID = gameSettings.GetPlayerID();
						if (playerID != null && playerID.Length > 0) {
							if (weapon.GetComponent<BaseWeapon>() != null) {
								// The request starts only if the weapon's id matches one in the
								// ally weapon list; the loop stops at the first match.
								List<GameObject> weapons = Util.utilizer.weaponPackage.GetWeaponsOfSide(BaseItem.ItemTypes.AllyWeapon);

								for (int i = 0;i < weapons.Count;i++) {
									if (weapons[i].GetComponent<BaseWeapon>().weaponId == weapon.GetComponent<BaseWeapon>().weaponId) {
										StartCoroutine(updateWeaponData(weapon));
										break;
									}
								}
							} else if (transform.root.GetComponent<BasicScreen>() != null) {
								transform.root.GetComponent<BasicScreen>().CanClick = true;
								Util.utilizer.HideLoading();
							}
						} else {
							Util.utilizer.ShowNotice("PlayerID is null.", new Vector3(0f, transform.localPosition.y, 0f), transform.parent.gameObject);
							if (transform.root.GetComponent<BasicScreen>() != null) {
								transform.root.GetComponent<BasicScreen>().CanClick = true;
								Util.utilizer.HideLoading();
							}
						}
					} else if (transform.root.GetComponent<BasicScreen>() != null) {
						transform.root.GetComponent<BasicScreen>().CanClick = true;
						Util.utilizer.HideLoading();
					}
				} else {
					Util.utilizer.ShowNotice(errorMessage, new Vector3(0f, transform.localPosition.y, 0f), transform.parent.gameObject);
					if (transform.root.GetComponent<BasicScreen>() != null) {
						transform.root.GetComponent<BasicScreen>().CanClick = true;
						Util.utilizer.HideLoading();
						CanClick = true;
					}
				}
				// Sent on every path inside this block, including the not-enough-funds one, before
				// the server request has finished.
				caller.SendMessage(onPurchase, weaponCost, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Saves the diamond balance before the request, so the diamond log can report the old value
	/// next to the new one.
	/// </summary>
	IEnumerator updateWeaponData(GameObject weapon)
	{
		int diamond_old = Util.utilizer.playerData.Diamond;

#region "GET INFO"
		int weapon_id = Convert.ToInt32(weapon.GetComponent<BaseWeapon>().weaponId);
#endregion

#region "SEND REQUEST"
		WWWForm form = new WWWForm();
		form.AddField("method_id", "3");
		form.AddField("weapon_id", weapon_id); 
		WWW www = Util.Execute(form, this.gameObject);
		yield return www;
		if (Util.checkRequest(www, this.gameObject)) {
			if (caller.GetComponent<ItemInfoBoard>() != null) {
				caller.GetComponent<ItemInfoBoard>().lastClickedItem.SendMessage("ShowPurchaseEffect", SendMessageOptions.DontRequireReceiver);
			}

			GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();

#region "PARSE NEW DATA"
			IDictionary response = (IDictionary)Json.Deserialize(www.text);
			IList dat = (IList)response["dat"];
			// Each entry overwrites coin, diamonds and bonuses, so with several entries the last
			// one wins.
			for (int i = 0; i < dat.Count; i++) {
				IDictionary data = (IDictionary)dat[i];
				Util.utilizer.playerData.Coin = Convert.ToInt32(data["coin"].ToString());
				Util.utilizer.playerData.Diamond = Convert.ToInt32(data["current_diamond"].ToString());
				string statsString = data["bonus"].ToString();
				char[] splitter = { ',' };
				// A bonus string of "5,0,-3,2" fills BonusStats with 5, 0, -3 and 2. Empty parts
				// are dropped before indexing, so "5,,3" fills only slots 0 and 1.
				string[] stats = statsString.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries);
				for (int s = 0; s < stats.Length; s++) {
					int stat = Convert.ToInt32(stats[s]);
					weapon.GetComponent<BaseWeapon>().BonusStats[s] = stat;
				}
			}

#endregion
			// The player's weapon is added and saved once the new bonuses are stored, so both
			// persist together.
			Util.utilizer.playerData.UpdatePlayerWeapons(weapon);
			// Raises the level by one after the player's weapon list is updated and before the
			// properties are saved.
			weapon.GetComponent<BaseWeapon>().LevelUp(1);
			gameSettings.SavePlayerProperties();
			//------ tracking
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy " + weapon.GetComponent<BaseWeapon>().Name, "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);
			StartCoroutine(Util.sendLogDiamond("Buy or Power up or Reset Weapon: "+weapon_id, diamond_old, "Shop"));

			if (transform.root.GetComponent<Shop>() != null) {
				transform.root.GetComponent<Shop>().UpdateCoinInfo();
			}

			if (caller.GetComponent<ItemInfoBoard>() != null) {
				// Rebuilds the clicked item and the info board from the updated weapon, so they
				// show the new bonuses and level.
				caller.GetComponent<ItemInfoBoard>().lastClickedItem.SendMessage("SetUp", weapon, SendMessageOptions.DontRequireReceiver);
				caller.GetComponent<ItemInfoBoard>().SetItemInfoBoard(caller.GetComponent<ItemInfoBoard>().lastClickedItem, weapon, 0);
			}			
			GetComponent<UIPopUp>().OnClose(gameObject);
		}
#endregion

		// Runs whether or not the request succeeded; after a failed request the popup stays open,
		// but loading is hidden and the screen accepts clicks again.
		if (transform.root.GetComponent<BasicScreen>() != null) {
			transform.root.GetComponent<BasicScreen>().CanClick = true;
			Util.utilizer.HideLoading();
		}
	}
}
