/*
 * Fills one shop slot for an event item, using widgets assigned to the public fields. SetUp hides
 * the state widgets and initializes the item. It then sets the avatar and the star rating, and
 * shows one state: owned, locked by player level, or unlocked but not owned. A null item shows
 * only the empty background. The rating reuses the GridStars children, adding missing stars over
 * frames in a coroutine or hiding extra ones. ShowPowerupEffect and ShowPurchaseEffect play
 * particles under ePowerup and ePurchased.
 */
using UnityEngine;
using System.Collections;

public class ShopEventItem : MonoBehaviour {
	// Frequently used GameObject.
	public GameObject SprtBgNormal = null;
	public GameObject SprtBgEmpty = null;
	public GameObject SprtLock = null;
	public GameObject SprtLevel = null;
	
	public UISprite SprtCostIcon = null;
	public UISprite SprtItemAvatar = null;
	public UISprite SprtWeaponGraphicEffect = null;

	public UILabel TxtUnlockLevel = null;
	public UILabel TxtCurrentInStock = null;
	public UILabel TxtLevel = null;
	public UILabel TxtCost = null;

	public UIGrid GridStars = null;
	public Transform ePowerup = null;
	public Transform ePurchased = null;
	
	// Preload item. (Passed data.)
	public GameObject EventItem = null;
	
	// Start has been taken over by this method.
	public void SetUp (GameObject eventItem) {
		// The widget fields must be assigned before this call, because setupWidgets reads them
		// even when eventItem is null.
		this.EventItem = eventItem;
		setupWidgets ();
		if (this.EventItem != null) {
			// To make sure the EventItem has been initialized.
			this.EventItem.GetComponent<BaseItem>().InitializeItem();

			NGUITools.SetActive(this.SprtItemAvatar.gameObject, true);

			// First, replace the Avatar.
			UISprite eventItemAvatar = this.EventItem.GetComponent<BaseItem>().Avatar;

			this.SprtItemAvatar.spriteName = eventItemAvatar.spriteName;
			this.SprtItemAvatar.MakePixelPerfect();
			// Avatars wider than 170 pixels after MakePixelPerfect are forced to 170 by 170;
			// narrower ones keep their native size.
			if(this.SprtItemAvatar.GetComponent<UISprite>().width > 170) {
				this.SprtItemAvatar.GetComponent<UISprite>().width = 170;
				this.SprtItemAvatar.GetComponent<UISprite>().height = 170;
			}
			if(this.EventItem.GetComponent<BaseWeapon>() != null) {
				// Kunai are tilted 45 degrees on z; other weapons are set back to 0 so a slot set
				// up again does not keep an earlier tilt.
				if(this.EventItem.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai) {
					this.SprtItemAvatar.transform.localEulerAngles = new Vector3(0, 0, 45f);
				}
				else {
					this.SprtItemAvatar.transform.localEulerAngles = new Vector3(0, 0, 0);
				}
			}

			// Second, show out the Rate.
			this.setRate (eventItem);
			
			// Third,	check out the unlock status.
			// Owned.
			if(this.EventItem.GetComponent<BaseItem>().PlayerOwned) {
				NGUITools.SetActive(this.SprtBgNormal, true);

				// Allied weapon(s).
				if(this.EventItem.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon) {
					NGUITools.SetActive(this.SprtLevel, true);
					NGUITools.SetActive(this.TxtLevel.gameObject, true);
					this.TxtLevel.text = this.EventItem.GetComponent<BaseWeapon>().Level.ToString();
				}
				
				// Support item(s).
				else if(this.EventItem.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.SupportItem) {
					NGUITools.SetActive(this.TxtCurrentInStock.gameObject, true);
					this.TxtCurrentInStock.text = this.EventItem.GetComponent<BaseSupportItem>().Stock.ToString();
				}

				// Special - Level appearance.
				if(this.EventItem.GetComponent<BaseWeapon>() != null &&
				   this.EventItem.GetComponent<BaseWeapon>().Level > 1) {
					if(this.EventItem.GetComponent<BaseWeapon>().Level < 15) {
						this.SprtWeaponGraphicEffect.spriteName = "lv" + this.EventItem.GetComponent<BaseWeapon>().Level.ToString();
					}
					else {
						this.SprtWeaponGraphicEffect.spriteName = "lv15";
					}
					this.SprtWeaponGraphicEffect.MakePixelPerfect();
					NGUITools.SetActive(this.SprtWeaponGraphicEffect.gameObject, true);
				}
			}
			// Not unlocked.
			else if(Util.utilizer.playerData.Level < this.EventItem.GetComponent<BaseItem>().UnlockLevel) {
				NGUITools.SetActive(this.SprtLock, true);
				NGUITools.SetActive(this.TxtUnlockLevel.gameObject, true);
				NGUITools.SetActive(this.SprtBgEmpty, true);
				
				// Change the transparency of this Avatar.
				this.SprtItemAvatar.alpha = 0.5f;
				this.TxtUnlockLevel.text = this.EventItem.GetComponent<BaseItem>().UnlockLevel.ToString();
			}
			// Unlocked.
			else {
				// Stock text is written for every unlocked item but only made visible for support
				// items; ally weapons show their cost instead.
				NGUITools.SetActive(this.SprtBgEmpty, true);

				// Support item(s).
				if(this.EventItem.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.SupportItem) {
					NGUITools.SetActive(this.TxtCurrentInStock.gameObject, true);
				}
				// Allied weapon(s).
				else if(this.EventItem.GetComponent<BaseItem>().ItemType == BaseItem.ItemTypes.AllyWeapon) {
					NGUITools.SetActive(this.SprtCostIcon.gameObject, true);
					NGUITools.SetActive(this.TxtCost.gameObject, true);
					this.TxtCost.text = this.EventItem.GetComponent<BaseItem>().Cost.ToString();
				}

				// Show item's stock.
				this.TxtCurrentInStock.text = this.EventItem.GetComponent<BaseItem>().Stock.ToString();
			}
		}
		// Empty item.
		else {
			NGUITools.SetActive(SprtBgEmpty, true);
		}
	}
	
	private void setRate(GameObject item) {
		foreach (Transform starTemp in this.GridStars.transform) {
			// Stars hidden earlier by removeStars have alpha 0, so each is faded back to 1 here.
			NGUITools.SetActive (starTemp.gameObject, true);
			
			TweenAlpha.Begin (starTemp.gameObject, 0.1f, 1f);			
		}
		// With 5 star children and Rate 3, removeStars(2) hides the last two; with 2 children and
		// Rate 4, cAddStars(2) adds two. Equal counts call removeStars(0), which does nothing.
		if (this.GridStars.transform.childCount < item.GetComponent<BaseItem>().Rate) {
			// Where add the rest stars.
			StartCoroutine (cAddStars(item.GetComponent<BaseItem>().Rate - this.GridStars.transform.childCount));
		} else {
			removeStars (this.GridStars.transform.childCount - item.GetComponent<BaseItem>().Rate);
		}
	}

	IEnumerator cAddStars(int numStars) {
		for (int i = 0; i < numStars; i++) {
			// New stars copy atlas and sprite name from the first child, so the grid needs at
			// least one star before this runs.
			UISprite starSprite = this.GridStars.transform.GetChild(0).GetComponent<UISprite>();
			UISprite sprtStar = NGUITools.AddWidget<UISprite> (this.GridStars.gameObject);
			sprtStar.alpha = 0;

			// Triple ensure this widget will have right sprite atlas and spriteName.
			sprtStar.atlas = starSprite.atlas;
			sprtStar.spriteName = starSprite.spriteName;
			
			// Each new star starts invisible; after one frame it is sized and faded in over 0.1
			// seconds, so added stars appear one per frame.
			this.GridStars.Reposition ();
			
			// Wait a frame.
			yield return null;
			
			sprtStar.MakePixelPerfect ();
			
			TweenAlpha.Begin(sprtStar.gameObject, 0.1f, 1f);
		}
	}

	private void removeStars(int numStars) {
		for (int i = 0; i < numStars; i++) {
			// Hiding does not change childCount, so childCount - 1 - i walks back from the last
			// child, e.g. indices 4 then 3 for numStars 2.
			this.GridStars.transform.GetChild(this.GridStars.transform.childCount - 1 - (i)).GetComponent<UISprite>().alpha = 0;
			NGUITools.SetActive(this.GridStars.transform.GetChild(this.GridStars.transform.childCount - 1 - (i)).gameObject, false);
		}
	}

	// After all, let's see how to find out all the widget's that we gonna use.
	private void setupWidgets () {
		// The avatar fades in over 0.8 seconds, and the other state widgets are hidden so SetUp
		// can show only what its state needs.
		TweenAlpha.Begin (this.SprtItemAvatar.gameObject, 0.8f, 1f);
		
		NGUITools.SetActive (this.SprtCostIcon.gameObject, false);
		NGUITools.SetActive (this.SprtLock, false);
		NGUITools.SetActive (this.SprtBgNormal, false);
		NGUITools.SetActive (this.SprtBgEmpty, false);
		NGUITools.SetActive (this.SprtLevel, false);
		NGUITools.SetActive (this.TxtCost.gameObject, false);
		NGUITools.SetActive (this.TxtUnlockLevel.gameObject, false);
		NGUITools.SetActive (this.TxtCurrentInStock.gameObject, false);
		NGUITools.SetActive (this.TxtLevel.gameObject, false);
	}

	public void ShowPowerupEffect() {
		StartCoroutine (cShowPowerupEffect ());
	}

	IEnumerator cShowPowerupEffect() {
		// Playback starts 0.4 seconds after the call, on each direct child of ePowerup that has a
		// ParticleSystem.
		yield return new WaitForSeconds (0.4f);

		for (int i = 0; i < this.ePowerup.childCount; i ++) {
			if (this.ePowerup.GetChild (i).GetComponent<ParticleSystem>() != null) {
				this.ePowerup.GetChild (i).GetComponent<ParticleSystem>().Play ();
			}
		}
	}

	public void ShowPurchaseEffect() {
		// Unlike the delayed power-up effect, the purchase particles on the direct children of
		// ePurchased start at once.
		foreach (Transform child in this.ePurchased) {
			if (child.GetComponent<ParticleSystem>() != null) {
				child.GetComponent<ParticleSystem>().Play ();
			}
		}
	}
}
