/*
 * Runs the screen shown before a battle: it displays the character, the equipped weapons and
 * support items, and a quest countdown. Start fills the weapon slots and then the item slots in
 * one chain of staggered coroutines, and only at the end of that chain are the buttons wired.
 * Because that chain first waits 0.3 s, caculateTimeQuest (the last call in Start) has already set
 * gameSettings before any click handler can run. Quests come from a timer: saved paused time is
 * turned into whole quests on entry, and OnGUI then ticks the remaining time once per wall-clock
 * second up to MAX_QUEST. Every handler that leaves the screen first saves the counter text
 * through SaveTimeQuestPause.
 */
using UnityEngine;
using System.Collections;

public class Prepare : BasicScreen {

	/// <summary>
	/// Upper bound for MyQuests that the countdown refills towards; it is also the denominator
	/// shown in TxtQuestNum.
	/// </summary>
	private const int MAX_QUEST = 5;

	public GameObject mPanel;
	public GameObject btnBack;
	public GameObject btnChangeNinja;

	public GameObject btnBattle;

	/// <summary>
	/// Each item button has children found by name, "SprtItem" and "TxtItemStock", which
	/// cSetItemSlots switches on when the slot holds stock.
	/// </summary>
	public GameObject btnItem1;
	public GameObject btnItem2;
	public GameObject btnItem3;
	
	/// <summary>
	/// Each weapon button has a child named "SprtWepDeco" that shows the level badge.
	/// </summary>
	public GameObject btnWeapon1;
	public GameObject btnWeapon2;
	public GameObject btnWeapon3;
	
	/// <summary>
	/// Turned on only when the matching weapon slot is filled; nothing here turns it off again.
	/// </summary>
	public GameObject WepInfo1;
	public UILabel TxtWepLevel1;
	public UILabel TxtWepDamage1;
	public UISprite SprtWepAvatar1;

	public GameObject WepInfo2;
	public UILabel TxtWepLevel2;
	public UILabel TxtWepDamage2;
	public UISprite SprtWepAvatar2;
	
	public GameObject WepInfo3;
	public UILabel TxtWepLevel3;
	public UILabel TxtWepDamage3;
	public UISprite SprtWepAvatar3;

	public UILabel TxtCounter;
	public UILabel TxtQuestNum;

	/// <summary>
	/// Opens the consumable shop popup through OnPlusClick.
	/// </summary>
	public GameObject BtnPlus;

	public UISprite SprtCharacterIcon;

	/// <summary>
	/// Set by checkMyQuest: true while MyQuests is below MAX_QUEST, so OnGUI advances the timer.
	/// </summary>
	private bool isCountingDown;
	/// <summary>
	/// The DateTime second seen on the last tick; OnGUI advances the timer only when the current
	/// second differs from it.
	/// </summary>
	private int lastSecond;
	/// <summary>
	/// Seconds already elapsed in the current countdown cycle, from 0 up to
	/// MainMenu.COUNTDOWN_SECONDS.
	/// </summary>
	private int startTime;

	/// <summary>
	/// Assigned in caculateTimeQuest and used by every exit handler to save the counter.
	/// </summary>
	private GameSettings gameSettings;	

	void Start() {
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Prepare Screen");
		Init();
		Util.utilizer.showInfoBar();
		setupWidgets ();
		// Only starts a coroutine that yields before doing any work, so the caculateTimeQuest call
		// below runs first.
		setWeaponSlots();
		caculateTimeQuest ();
	}

	private void setupWidgets () {
		// Uses the shop icon sprite of the current character, not its avatar.
		SprtCharacterIcon.spriteName = Util.utilizer.playerData.Character.SprtIconInShop.spriteName;
		SprtCharacterIcon.MakePixelPerfect ();
	}

	private void setWeaponSlots() {
		StartCoroutine (cSetWeaponSlots ());
	}

	/// <summary>
	/// Slot i is drawn only when WeaponsInUse has more than i entries. Each weapon prefab is looked
	/// up by ID in weaponPackage. The short waits spread the work over several frames, and the
	/// weapon buttons are wired only after all three slots are drawn.
	/// </summary>
	private IEnumerator cSetWeaponSlots () {
		yield return new WaitForSeconds(0.3f);
		if (Util.utilizer.playerData.WeaponsInUse.size > 0) {
			GameObject wepResource1 = Util.utilizer.weaponPackage.GetWeapon(Util.utilizer.playerData.WeaponsInUse [0].ID, BaseItem.ItemTypes.AllyWeapon);
			NGUITools.SetActive(SprtWepAvatar1.gameObject, true);
			SprtWepAvatar1.spriteName = wepResource1.GetComponent<BaseItem> ().Avatar.spriteName;
			SprtWepAvatar1.MakePixelPerfect();
			// Badge rule: level 1 shows no badge, levels 2 to 14 use "lv" plus the level (level 7
			// gives "lv7"), and level 15 or higher is clamped to "lv15".
			if(wepResource1.GetComponent<BaseWeapon>().Level > 1)
			{
				GameObject wepDeco1 = Util.utilizer.FindChildByName(btnWeapon1.transform, "SprtWepDeco").gameObject;
				NGUITools.SetActive(wepDeco1, true);
				if(wepResource1.GetComponent<BaseWeapon>().Level < 15) {
					wepDeco1.GetComponent<UISprite>().spriteName = "lv"+wepResource1.GetComponent<BaseWeapon>().Level.ToString();
				}
				else {
					wepDeco1.GetComponent<UISprite>().spriteName = "lv15";
				}
				wepDeco1.GetComponent<UISprite>().MakePixelPerfect();
			}
			
			NGUITools.SetActive(WepInfo1, true);
			NGUITools.SetActive(TxtWepLevel1.gameObject, true);
			TxtWepLevel1.text = wepResource1.GetComponent<BaseWeapon>().Level.ToString();
			
			NGUITools.SetActive(TxtWepDamage1.gameObject, true);
			TxtWepDamage1.text = wepResource1.GetComponent<BaseWeapon>().Damage.ToString();

			// Kunai avatars are turned 45 degrees about the z axis; other forms keep the rotation
			// they have.
			if(wepResource1.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai) {
				SprtWepAvatar1.transform.localEulerAngles = new Vector3(0, 0, 45);
			}
		}
		
		yield return new WaitForSeconds(0.05f);
		
		if (Util.utilizer.playerData.WeaponsInUse.size > 1) {
			GameObject wepResource2 = Util.utilizer.weaponPackage.GetWeapon(Util.utilizer.playerData.WeaponsInUse [1].ID, BaseItem.ItemTypes.AllyWeapon);
			NGUITools.SetActive(SprtWepAvatar2.gameObject, true);
			SprtWepAvatar2.spriteName = wepResource2.GetComponent<BaseItem> ().Avatar.spriteName;
			SprtWepAvatar2.MakePixelPerfect();
			if(wepResource2.GetComponent<BaseWeapon>().Level > 1)
			{
				GameObject wepDeco2 = Util.utilizer.FindChildByName(btnWeapon2.transform, "SprtWepDeco").gameObject;
				NGUITools.SetActive(wepDeco2, true);
				if(wepResource2.GetComponent<BaseWeapon>().Level < 15) {
					wepDeco2.GetComponent<UISprite>().spriteName = "lv"+wepResource2.GetComponent<BaseWeapon>().Level.ToString();
				}
				else {
					wepDeco2.GetComponent<UISprite>().spriteName = "lv15";
				}
				wepDeco2.GetComponent<UISprite>().MakePixelPerfect();
			}
			
			NGUITools.SetActive(WepInfo2, true);
			NGUITools.SetActive(TxtWepLevel2.gameObject, true);
			TxtWepLevel2.text = wepResource2.GetComponent<BaseWeapon>().Level.ToString();
			
			NGUITools.SetActive(TxtWepDamage2.gameObject, true);
			TxtWepDamage2.text = wepResource2.GetComponent<BaseWeapon>().Damage.ToString();

			if(wepResource2.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai) {
				SprtWepAvatar2.transform.localEulerAngles = new Vector3(0, 0, 45);
			}
		}
		
		yield return new WaitForSeconds(0.05f);

		// The third slot is drawn by a separate method because it can be locked, and it is redrawn
		// after a slot purchase.
		updateLastWeaponSlot ();

		UIEventListener.Get(btnWeapon1.gameObject).onClick += new UIEventListener.VoidDelegate(OnWep1Click);
		UIEventListener.Get(btnWeapon2.gameObject).onClick += new UIEventListener.VoidDelegate(OnWep2Click);
		UIEventListener.Get(btnWeapon3.gameObject).onClick += new UIEventListener.VoidDelegate(OnWep3Click);
		
		yield return new WaitForSeconds(0.05f);
		
		// Item slots start only after the weapon slots are done. The back, change-ninja, battle
		// and plus buttons are wired at the end of that chain, about 0.6 s after Start, and do not
		// respond before then.
		StartCoroutine (cSetItemSlots ());
	}

	/// <summary>
	/// Three cases: a third weapon is equipped and is drawn like slots 1 and 2; the slot is still
	/// locked (NumWeaponSlots below 3) and shows the lockpad; or the slot is unlocked but empty and
	/// the avatar is hidden.
	/// </summary>
	private void updateLastWeaponSlot () {
		if(Util.utilizer.playerData.WeaponsInUse.size > 2) {
			GameObject wepResource3 = Util.utilizer.weaponPackage.GetWeapon(Util.utilizer.playerData.WeaponsInUse [2].ID, BaseItem.ItemTypes.AllyWeapon);
			NGUITools.SetActive(SprtWepAvatar3.gameObject, true);
			SprtWepAvatar3.spriteName = wepResource3.GetComponent<BaseItem> ().Avatar.spriteName;
			SprtWepAvatar3.MakePixelPerfect();
			if(wepResource3.GetComponent<BaseWeapon>().Level > 1)
			{
				GameObject wepDeco3 = Util.utilizer.FindChildByName(btnWeapon3.transform, "SprtWepDeco").gameObject;
				NGUITools.SetActive(wepDeco3, true);
				if(wepResource3.GetComponent<BaseWeapon>().Level < 15) {
					wepDeco3.GetComponent<UISprite>().spriteName = "lv"+wepResource3.GetComponent<BaseWeapon>().Level.ToString();
				}
				else {
					wepDeco3.GetComponent<UISprite>().spriteName = "lv15";
				}
				wepDeco3.GetComponent<UISprite>().MakePixelPerfect();
			}
			
			NGUITools.SetActive(WepInfo3, true);
			NGUITools.SetActive(TxtWepLevel3.gameObject, true);
			TxtWepLevel3.text = wepResource3.GetComponent<BaseWeapon>().Level.ToString();
			
			NGUITools.SetActive(TxtWepDamage3.gameObject, true);
			TxtWepDamage3.text = wepResource3.GetComponent<BaseWeapon>().Damage.ToString();

			if(wepResource3.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai) {
				SprtWepAvatar3.transform.localEulerAngles = new Vector3(0, 0, 45);
			}
		}
		else if(Util.utilizer.playerData.NumWeaponSlots < 3) {
			NGUITools.SetActive(SprtWepAvatar3.gameObject, true);
			SprtWepAvatar3.spriteName = "lockpad";
			SprtWepAvatar3.MakePixelPerfect();
			// The flag is set inside cShowLockedSlotTut, so the locked-slot tutorial is queued
			// only until it has once been shown and saved.
			if(!Util.utilizer.playerData.TutLockedWeaponSlotDone) {
				StartCoroutine(cShowLockedSlotTut(btnWeapon3));
			}
			
		}
		else {
			NGUITools.SetActive(SprtWepAvatar3.gameObject, false);
		}
	}
	
	/// <summary>
	/// A slot shows its sprite and stock label only when the looked-up item has stock above zero;
	/// empty or used-up slots stay as they are. Item handlers are wired after the three slots, and
	/// the screen's other buttons after a further wait.
	/// </summary>
	private IEnumerator cSetItemSlots () {
		if (Util.utilizer.playerData.ItemsInUse.size > 0) {
			GameObject itemResource1 = Util.utilizer.itemPackage.GetItem(Util.utilizer.playerData.ItemsInUse [0].ID);
			itemResource1.GetComponent<BaseItem>().InitializeItem();
			if ((itemResource1 != null)&&(itemResource1.GetComponent<BaseItem>().CurrentInStock > 0)) {
				GameObject itemAvatar1 = Util.utilizer.FindChildByName (btnItem1.transform, "SprtItem").gameObject;
				NGUITools.SetActive (itemAvatar1, true);
				itemAvatar1.GetComponent<UISprite>().spriteName = itemResource1.GetComponent<BaseItem> ().Avatar.spriteName;
				itemAvatar1.GetComponent<UISprite>().MakePixelPerfect();
				GameObject itemStock1 = Util.utilizer.FindChildByName (btnItem1.transform, "TxtItemStock").gameObject;
				NGUITools.SetActive (itemStock1, true);
				itemStock1.GetComponent<UILabel> ().text = itemResource1.GetComponent<BaseSupportItem>().CurrentInStock.ToString();

				// Only the first item slot can trigger the support-item tutorial.
				if(!Util.utilizer.playerData.TutBattleMaxItemDone) {
					StartCoroutine(cShowMaxItemTut(btnItem1));
				}
			}
		}


		yield return new WaitForSeconds (0.05f);

		if (Util.utilizer.playerData.ItemsInUse.size > 1) {
			GameObject itemResource2 = Util.utilizer.itemPackage.GetItem(Util.utilizer.playerData.ItemsInUse [1].ID);
			itemResource2.GetComponent<BaseItem>().InitializeItem();
			if ((itemResource2 != null)&&(itemResource2.GetComponent<BaseItem>().CurrentInStock > 0)) {
				GameObject itemAvatar2 = Util.utilizer.FindChildByName (btnItem2.transform, "SprtItem").gameObject;
				NGUITools.SetActive (itemAvatar2, true);
				itemAvatar2.GetComponent<UISprite>().spriteName = itemResource2.GetComponent<BaseItem> ().Avatar.spriteName;
				itemAvatar2.GetComponent<UISprite>().MakePixelPerfect();
				GameObject itemStock2 = Util.utilizer.FindChildByName (btnItem2.transform, "TxtItemStock").gameObject;
				NGUITools.SetActive (itemStock2, true);
				itemStock2.GetComponent<UILabel> ().text = itemResource2.GetComponent<BaseSupportItem>().CurrentInStock.ToString();
			}
		}

		yield return new WaitForSeconds (0.05f);

		if (Util.utilizer.playerData.ItemsInUse.size > 2) {
			GameObject itemResource3 = Util.utilizer.itemPackage.GetItem(Util.utilizer.playerData.ItemsInUse [2].ID);
			itemResource3.GetComponent<BaseItem>().InitializeItem();
			if ((itemResource3 != null)&&(itemResource3.GetComponent<BaseItem>().Stock > 0)) {
				GameObject itemAvatar3 = Util.utilizer.FindChildByName (btnItem3.transform, "SprtItem").gameObject;
				NGUITools.SetActive (itemAvatar3, true);
				itemAvatar3.GetComponent<UISprite>().spriteName = itemResource3.GetComponent<BaseItem> ().Avatar.spriteName;
				itemAvatar3.GetComponent<UISprite>().MakePixelPerfect();
				GameObject itemStock3 = Util.utilizer.FindChildByName (btnItem3.transform, "TxtItemStock").gameObject;
				NGUITools.SetActive (itemStock3, true);
				itemStock3.GetComponent<UILabel> ().text = itemResource3.GetComponent<BaseSupportItem>().CurrentInStock.ToString();
			}
		}
		
		UIEventListener.Get(btnItem1.gameObject).onClick += new UIEventListener.VoidDelegate(OnItem1Click);
		UIEventListener.Get(btnItem2.gameObject).onClick += new UIEventListener.VoidDelegate(OnItem2Click);
		UIEventListener.Get(btnItem3.gameObject).onClick += new UIEventListener.VoidDelegate(OnItem3Click);
		
		yield return new WaitForSeconds(0.05f);

		UIEventListener.Get(btnBack.gameObject).onClick += new UIEventListener.VoidDelegate(OnBackClick);
		UIEventListener.Get(btnChangeNinja.gameObject).onClick += new UIEventListener.VoidDelegate(OnChangeNinjaClick);
		UIEventListener.Get(btnBattle.gameObject).onClick += new UIEventListener.VoidDelegate(OnBattleClick);
		UIEventListener.Get(BtnPlus.gameObject).onClick += new UIEventListener.VoidDelegate(OnPlusClick);
	}

	/// <summary>
	/// Clearing CanClick makes any further tap ignored while the screen switches. The counter text
	/// is saved so the timer can resume from it later.
	/// </summary>
	private void OnBackClick (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			Util.utilizer.switchScreen(go, ScreenID.MainMenu, true, string.Empty, true);
		}
	}

	private void OnChangeNinjaClick (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			Util.utilizer.switchScreen(go, ScreenID.ShopNinja, false, string.Empty, true);
		}
	}

	/// <summary>
	/// When checkBlackApps is true the tap is dropped before CanClick is even checked.
	/// </summary>
	private void OnBattleClick (GameObject go) {
		if(Util.checkBlackApps())
		{
			return;
		}

		if (CanClick) {
			// At least one quest is needed to start a battle. Otherwise a notice is shown and
			// CanClick stays true, so the player can try again.
			if(Util.utilizer.playerData.MyQuests>0)
			{
				CanClick = false;
				GoogleAnalytics.instance.TrackSession(false);
				gameSettings.SaveTimeQuestPause(TxtCounter.text);
				Util.utilizer.switchScreen(go, ScreenID.Battle, false, string.Empty, false);
				// The info bar is hidden only on the way into battle; the other exits leave it
				// shown.
				Util.utilizer.hideInfoBar();
			}
			else
			{
				Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.not_enough_quest"), new Vector3(0f, 0f, 0f), mPanel);
			}
		}
	}

	/// <summary>
	/// An equipped slot opens ItemChooser for ally weapons at slot 0; an empty slot sends the
	/// player to the Shop instead.
	/// </summary>
	private void OnWep1Click (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			if(Util.utilizer.playerData.WeaponsInUse.size > 0) {
				GameObject itemChooser = Util.utilizer.switchScreen (go, ScreenID.ItemChooser, false, string.Empty, true);
				itemChooser.GetComponent<ItemChooser> ().ShopItemType = BaseItem.ItemTypes.AllyWeapon;
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = 0;
			} else {
				Util.utilizer.switchScreen (go, ScreenID.Shop, false, string.Empty, true);
			}
		}
	}
	
	private void OnWep2Click (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			if(Util.utilizer.playerData.WeaponsInUse.size > 1) {
				GameObject itemChooser = Util.utilizer.switchScreen (go, ScreenID.ItemChooser, false, string.Empty, true);
				itemChooser.GetComponent<ItemChooser> ().ShopItemType = BaseItem.ItemTypes.AllyWeapon;
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = 1;
			} else {
				Util.utilizer.switchScreen (go, ScreenID.Shop, false, string.Empty, true);
			}

		}
	}

	/// <summary>
	/// While NumWeaponSlots is 2 or less the third slot counts as locked, and the tap opens a
	/// purchase confirmation instead of the chooser.
	/// </summary>
	private void OnWep3Click (GameObject go) {
		if (CanClick) {
			if (Util.utilizer.playerData.NumWeaponSlots > 2) {
				gameSettings.SaveTimeQuestPause(TxtCounter.text);
				if(Util.utilizer.playerData.WeaponsInUse.size > 2) {
					CanClick = false;
					GoogleAnalytics.instance.TrackSession(false);
					GameObject itemChooser = Util.utilizer.switchScreen (go, ScreenID.ItemChooser, false, string.Empty, true);
					itemChooser.GetComponent<ItemChooser> ().ShopItemType = BaseItem.ItemTypes.AllyWeapon;
					itemChooser.GetComponent<ItemChooser> ().SlotIndex = 2;
				} else {
					Util.utilizer.switchScreen (go, ScreenID.Shop, false, string.Empty, true);
				}
			} else {
				CanClick = false;
				Util.utilizer.DismissInfoPad();
				// The tutorial coroutines and the info pad are stopped before the confirmation
				// popup is opened over them.
				StopCoroutine("cShowLockedSlotTut");
				StopCoroutine("cShowMaxItemTut");
				GameObject tempPopUp = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.GenericConfirm));
				tempPopUp.GetComponent<UIPopUp>().ParentScreen = this.gameObject;
				UISprite scrBackground = null;
				// The button's "Background" sprite is optional; when it is absent, null is passed
				// to SetUp.
				if(Util.utilizer.FindChildByName(go.transform, "Background")!=null)
				{
					scrBackground = Util.utilizer.FindChildByName(go.transform, "Background").GetComponent<UISprite>();
				}
				// The confirm popup calls back by method name, so renaming onWeaponSlotRequest
				// breaks the purchase flow.
				tempPopUp.GetComponent<GenericConfirm>().SetUp(scrBackground, LanguageManager.Instance.GetTextValue("message.confirm_purchase_wepslot"), this.gameObject, "onWeaponSlotRequest", false);
			}
		}
	}

	/// <summary>
	/// Always opens ItemChooser for support items. SlotIndex is 0 when ItemsInUse has an entry
	/// there and -1 when it has none.
	/// </summary>
	private void OnItem1Click (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			GameObject itemChooser = Util.utilizer.switchScreen (go, ScreenID.ItemChooser, false, string.Empty, true);
			itemChooser.GetComponent<ItemChooser> ().ShopItemType = BaseItem.ItemTypes.SupportItem;
			if (Util.utilizer.playerData.ItemsInUse.size > 0) {
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = 0;
			} else {
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = -1;
			}
		}
	}
	
	private void OnItem2Click (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			GameObject itemChooser = Util.utilizer.switchScreen (go, ScreenID.ItemChooser, false, string.Empty, true);
			itemChooser.GetComponent<ItemChooser> ().ShopItemType = BaseItem.ItemTypes.SupportItem;
			if (Util.utilizer.playerData.ItemsInUse.size > 1) {
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = 1;
			} else {
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = -1;
			}
		}
	}
	
	private void OnItem3Click (GameObject go) {
		if (CanClick) {
			CanClick = false;
			GoogleAnalytics.instance.TrackSession(false);
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
			GameObject itemChooser = Util.utilizer.switchScreen (go, ScreenID.ItemChooser, false, string.Empty, true);
			itemChooser.GetComponent<ItemChooser> ().ShopItemType = BaseItem.ItemTypes.SupportItem;
			if (Util.utilizer.playerData.ItemsInUse.size > 2) {
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = 2;
			} else {
				itemChooser.GetComponent<ItemChooser> ().SlotIndex = -1;
			}
		}
	}

	/// <summary>
	/// Named as a string by the GenericConfirm setup in OnWep3Click.
	/// </summary>
	private void onWeaponSlotRequest () {
		StartCoroutine(onWeaponSlotRequestToServer());
	}

	/// <summary>
	/// The network check comes first, then a local check that the player has at least 5000 coins. A
	/// request with method_id "17" follows. The coin balance the server returns in "dat" replaces
	/// the local value and is saved. If the request fails, only the loading overlay is hidden; on
	/// success it is hidden by onWeaponSlotRequestSuccess.
	/// </summary>
	private IEnumerator onWeaponSlotRequestToServer () {
		if(Util.checkNetwork(mPanel))
		{
			if(Util.utilizer.playerData.Coin >= 5000)
			{
				Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
				WWWForm form = new WWWForm();
				form.AddField("method_id","17");
				WWW www = Util.Execute(form, mPanel);
				yield return www;
				if(Util.checkRequest(www, mPanel))
				{
					System.Collections.IDictionary data = ( System.Collections.IDictionary)MiniJSON.Json.Deserialize(www.text);
					Util.utilizer.playerData.Coin = System.Convert.ToInt32(data["dat"]);
					Util.utilizer.GetComponent<GameSettings>().SavePlayerProperties();
					GoogleAnalytics.instance.TrackEvent("ClickBtn", "Unlock Slot Weapon", "ClickBtn", 0);
					StartCoroutine(onWeaponSlotRequestSuccess());
				}
				else
				{
					Util.utilizer.HideLoading();
				}
			}
			else
			{
				Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.not_enough_coin"), new Vector3(0f, 0f, 0f), mPanel);
			}
		}

	}

	/// <summary>
	/// After AddWeaponSlot, updateLastWeaponSlot redraws the third slot from the new NumWeaponSlots
	/// once 0.1 s has passed. Only then is the loading overlay removed.
	/// </summary>
	private IEnumerator onWeaponSlotRequestSuccess () {
		Util.utilizer.playerData.AddWeaponSlot ();
		Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.purchase_wepslot_success"), new Vector3(0f, 0f, 0f), mPanel);
		yield return new WaitForSeconds(0.1f);
		updateLastWeaponSlot ();
		Util.utilizer.HideLoading();
	}

	/// <summary>
	/// The flag is written after the delay, so stopping this coroutine during the wait leaves the
	/// tutorial pending for a later visit.
	/// </summary>
	private IEnumerator cShowMaxItemTut (GameObject target) {
		yield return new WaitForSeconds(1.0f);
		Util.utilizer.playerData.TutBattleMaxItemDone = true;
		Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
		Util.utilizer.ShowInfo(null, LanguageManager.Instance.GetTextValue("tutorial.title.support_item"), LanguageManager.Instance.GetTextValue("tutorial.content.support_item"), mPanel, target, 0f, null, string.Empty);
	}

	private IEnumerator cShowLockedSlotTut (GameObject target) {
		yield return new WaitForSeconds(0.5f);
		Util.utilizer.playerData.TutLockedWeaponSlotDone = true;
		Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
		Util.utilizer.ShowInfo(null, LanguageManager.Instance.GetTextValue("tutorial.title.weapon_lock_slot"), LanguageManager.Instance.GetTextValue("tutorial.content.weapon_lock_slot"), mPanel, target, 0f, null, string.Empty);
	}


	/// <summary>
	/// Turns the saved paused time into quests. With a countdown length C and timePause = 2C + r,
	/// two quests are credited, capped by the free room under MAX_QUEST, and the timer resumes with
	/// r seconds already elapsed. Example: MyQuests 4 and 3 quests earned gives emptySlot 1, so
	/// MyQuests becomes 5.
	/// </summary>
	private void caculateTimeQuest()
	{
		gameSettings = Util.utilizer.GetComponent<GameSettings>();
		
		int timePause = gameSettings.GetTimeQuestPause();
		
		// Integer division keeps whole countdown cycles only; the remainder carries into startTime
		// below.
		int quest = timePause/ MainMenu.COUNTDOWN_SECONDS;

		if (quest > 0)
		{
			// No room once MyQuests is at or above MAX_QUEST: scrolls bought above it are kept.
			int emptySlot = Mathf.Max(0, MAX_QUEST - Util.utilizer.playerData.MyQuests);

			if (quest > emptySlot)
			{
				quest = emptySlot;
			}

			Util.utilizer.playerData.MyQuests += quest;
			gameSettings.SavePlayerProperties();
		}
		
		startTime = timePause % MainMenu.COUNTDOWN_SECONDS;
		// Shown at once: the exits save it, and the label is empty until the first tick.
		TxtCounter.text = string.Format("{0:00}:{1:00}", (MainMenu.COUNTDOWN_SECONDS - startTime) / 60, (MainMenu.COUNTDOWN_SECONDS - startTime) % 60);

		// Sets isCountingDown and the quest label from the possibly updated MyQuests.
		checkMyQuest(); 

		// Seeding lastSecond makes the first tick wait for the next change of the wall-clock
		// second.
		lastSecond = System.DateTime.Now.Second;
	}
	
	/// <summary>
	/// As the main menu's: leaving the app saves the countdown, coming back credits the time away.
	/// </summary>
	void OnApplicationFocus(bool value)
	{
		if (value)
		{
			caculateTimeQuest();
		}
		else
		{
			// On losing focus the remaining time is stored as the displayed "mm:ss" text.
			gameSettings.SaveTimeQuestPause(TxtCounter.text);
		}
	}

	/// <summary>
	/// OnGUI can run more than once per frame, so a tick is counted only when the wall-clock second
	/// has changed. A stall that skips several seconds still advances startTime by one.
	/// </summary>
	void OnGUI()
	{
		// Calling checkMyQuest every pass restarts counting as soon as MyQuests drops below
		// MAX_QUEST elsewhere.
		checkMyQuest();

		if (isCountingDown)
		{
			if (lastSecond != System.DateTime.Now.Second) {
				lastSecond = System.DateTime.Now.Second;
				
				startTime += 1;
				
				int count = MainMenu.COUNTDOWN_SECONDS - startTime;
				int dSecond = Mathf.CeilToInt(count);
				// Example: 605 seconds left gives 10 minutes and 5 seconds, shown as "10:05".
				int sSecond = dSecond % 60;
				int sMinute = dSecond / 60;
				
				
				TxtCounter.text = string.Format("{0:00}:{1:00}", sMinute, sSecond); 

				// At zero one quest is added and saved, and the cycle restarts from startTime 0.
				// Counting stops here if the new total reaches MAX_QUEST.
				if (count == 0) {
					
					Util.utilizer.playerData.MyQuests ++;
					gameSettings.SavePlayerProperties();
					
					count = MainMenu.COUNTDOWN_SECONDS;
					
					startTime = 0;

					checkMyQuest(); 

				}
			}
		}
	}

	/// <summary>
	/// At or above the cap the timer stops and shows a fixed "20:00". The label can read above the
	/// cap, such as "7/5", because bought quests are kept.
	/// </summary>
	void checkMyQuest()
	{
		if (Util.utilizer.playerData.MyQuests < MAX_QUEST)
		{
			isCountingDown = true; 
		}
		else
		{
			isCountingDown = false; 

			TxtCounter.text = string.Format("{0:00}:{1:00}", 20, 0); 

		}

		TxtQuestNum.text = Util.utilizer.playerData.MyQuests.ToString() + "/" + MAX_QUEST.ToString();
	}

	/// <summary>
	/// Opens the consumable shop as a popup under mPanel, with WillEnableParentOnClose set to
	/// false.
	/// </summary>
	void OnPlusClick(GameObject go)
	{
		if (CanClick)
		{
			CanClick = false; 

			GameObject tempPopUp = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.ConsumableShop));
			tempPopUp.GetComponent<UIPopUp>().ParentScreen = this.gameObject;
			tempPopUp.GetComponent<UIPopUp>().WillEnableParentOnClose = false;
		}
	}
}
