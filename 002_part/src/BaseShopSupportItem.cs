/*
 * Fills one shop slot from a support item and switches its child widgets to match. SetUp first
 * calls setupWidgets, which finds the named children once and caches them in the private fields.
 * setupWidgets also fades the avatar in and hides every state widget. SetUp then turns on only the
 * widgets for one state: empty slot, locked by player level, or unlocked with stock shown.
 * ShowPurchaseEffect reads the cached ePurchased, so SetUp must run first.
 */
using UnityEngine;

public class BaseShopSupportItem : MonoBehaviour {
	// Private frequently used GameObject.
	private GameObject sprtBgNormal = null;
	private GameObject sprtBgEmpty = null;
	private GameObject sprtLock = null;
	private GameObject sprtItemAvatar = null;
	private GameObject txtUnlockLevel = null;
	private GameObject txtCurrentInStock = null;
	private GameObject ePurchased = null;

	// Preload item. (Passed data.)
	public GameObject SupportItem;
	
	/// <summary>
	/// A null supportItem gives the empty state; otherwise the item's BaseItem supplies avatar,
	/// unlock level and stock.
	/// </summary>
	public void SetUp (GameObject supportItem) {
		this.SupportItem = supportItem;
		setupWidgets ();
		if (this.SupportItem != null) {
			NGUITools.SetActive(this.sprtItemAvatar, true);
			// First, replace the Avatar.
			UISprite supportItemAvatar = this.SupportItem.GetComponent<BaseItem>().Avatar;
			
			this.sprtItemAvatar.GetComponent<UISprite>().spriteName = supportItemAvatar.spriteName;
			this.sprtItemAvatar.GetComponent<UISprite>().MakePixelPerfect();
			
			// Second,	check out the unlock status.
			// Not unlocked.
			if(Util.utilizer.playerData.Level < this.SupportItem.GetComponent<BaseItem>().UnlockLevel) {
				NGUITools.SetActive(this.sprtLock, true);
				NGUITools.SetActive(this.txtUnlockLevel, true);
				NGUITools.SetActive(this.sprtBgEmpty, true);
				
				// Change the transparency of this Avatar.
				TweenAlpha avatarTween = this.sprtItemAvatar.GetComponent<TweenAlpha>();
				// The tween started in setupWidgets drives alpha toward 1, so it is disabled here
				// to keep the half-transparent look set below.
				if(avatarTween != null) {
					avatarTween.enabled = false;
				}
				this.sprtItemAvatar.GetComponent<UISprite>().alpha = 0.5f;
				// Show item's unlock level.
				if(this.txtUnlockLevel.GetComponent<UILabel>() != null) {
					this.txtUnlockLevel.GetComponent<UILabel>().text = this.SupportItem.GetComponent<BaseItem>().UnlockLevel.ToString();
				}
				// Removing the collider stops the locked slot from receiving NGUI clicks; it is
				// destroyed rather than disabled, so a later SetUp on the same object does not
				// bring it back.
				if(GetComponent<BoxCollider>() != null) {
					Destroy(GetComponent<BoxCollider>());
				}
			}
			// Unlocked.
			else {
				NGUITools.SetActive(this.sprtBgNormal, true);
				NGUITools.SetActive(this.txtCurrentInStock, true);
				// Show item's stock.
				if(this.txtCurrentInStock.GetComponent<UILabel>() != null) {
					this.txtCurrentInStock.GetComponent<UILabel>().text = this.SupportItem.GetComponent<BaseItem>().Stock.ToString();
				}
			}
		}
		// Empty item.
		else {
			NGUITools.SetActive(this.sprtBgEmpty, true);
		}
	}

	// After all, let's see how to find out all the widgets that we gonna use.
	private void setupWidgets () {
		// Each lookup runs only while its field is null, so repeated SetUp calls reuse the cached
		// children.
		if (this.sprtBgNormal == null) {
			this.sprtBgNormal = Util.utilizer.FindChildByName (this.transform, "SprtBgNormal").gameObject;
		}
		
		if (this.sprtBgEmpty == null) {
			this.sprtBgEmpty = Util.utilizer.FindChildByName (this.transform, "SprtBgEmpty").gameObject;
		}
		
		if (this.sprtLock == null) {
			this.sprtLock = Util.utilizer.FindChildByName (this.transform, "SprtLock").gameObject;
		}
		
		if (this.sprtItemAvatar == null) {
			this.sprtItemAvatar = Util.utilizer.FindChildByName (this.transform, "SprtItemAvatar").gameObject;
		}
		
		if (this.txtUnlockLevel == null) {
			this.txtUnlockLevel = Util.utilizer.FindChildByName (this.transform, "TxtUnlockLevel").gameObject;
		}
		
		if (this.txtCurrentInStock == null) {
			this.txtCurrentInStock = Util.utilizer.FindChildByName (this.transform, "TxtCurrentInStock").gameObject;
		}
		
		if (this.ePurchased == null) {
			this.ePurchased = Util.utilizer.FindChildByName(this.transform, "ePurchased").gameObject;
		}

		// The avatar fades to full opacity over 0.8 seconds, and every state widget is switched
		// off so SetUp starts from a blank slot.
		TweenAlpha.Begin (this.sprtItemAvatar, 0.8f, 1f);
		
		NGUITools.SetActive (this.sprtLock, false);
		NGUITools.SetActive (this.sprtBgNormal, false);
		NGUITools.SetActive (this.sprtBgEmpty, false);
		NGUITools.SetActive (this.txtUnlockLevel, false);
		NGUITools.SetActive (this.txtCurrentInStock, false);
	}

	public void ShowPurchaseEffect() {
		// Only the particle system on the child named "ring" under ePurchased is played, and only
		// when that child is found.
		if (Util.utilizer.FindChildByName (this.ePurchased.transform, "ring") != null) {
			Util.utilizer.FindChildByName (this.ePurchased.transform, "ring").gameObject.GetComponent<ParticleSystem>().Play ();
		}
	}
}
