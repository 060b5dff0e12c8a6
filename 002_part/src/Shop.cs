/*
 * Runs the shop screen, which has three sub-shops: coin-priced support items, coin-priced ally
 * weapons split into shuriken, kunai and misc tabs, and diamond-priced event weapons. Start waits,
 * loads prefabs, wires the buttons and calls switchSubShop. switchSubShop tweens the chosen grid
 * in and fades the old one out. Its iTween completion runs cSwitchingCompleted, which builds a new
 * item info board and hides the old panel. Each grid is filled by its own coroutine the first time
 * it is empty, and one highlight sprite per grid moves between slots on clicks. The inherited
 * CanClick flag is cleared while a switch or rebuild runs and set again at its end, and the
 * handlers check it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shop : BasicScreen {

	public GameObject MainPanel;

	
	/// <summary>
	/// Cost unit of the sub-shop shown before the latest switchSubShop call. The coin weapon grid
	/// and the diamond event grid share the AllyWeapon type, so switchSubShop reads this to tell
	/// which of them is being dismissed.
	/// </summary>
	private BaseItem.CostUnits previousCostUnit;
	/// <summary>
	/// Cost unit of the sub-shop now shown. Only switchSubShop assigns it; SetItemInfoBoard changes
	/// the currency display without touching it, so the sub-shop buttons keep comparing against the
	/// grid actually shown.
	/// </summary>
	private BaseItem.CostUnits currentCostUnit;

	public BaseItem.ItemTypes ShopItemType = BaseItem.ItemTypes.AllyWeapon;						// in Inspector
	/// <summary>
	/// Sub-shop chosen by the latest switchSubShop call, or -1 before the first call;
	/// cSwitchingCompleted builds the board for it.
	/// </summary>
	private BaseItem.ItemTypes lastSubShop = (BaseItem.ItemTypes)(-1);
	/// <summary>
	/// Sub-shop replaced by the latest switch. It is -1 on the first switch from cStart, which
	/// tells cSwitchingCompleted to select the first entry instead of restoring a highlight, and to
	/// skip hiding a previous panel.
	/// </summary>
	private BaseItem.ItemTypes replacedSubShop = (BaseItem.ItemTypes)(-1);

	private GameObject txtCoin;
	public UILabel TxtDiamond;
	public GameObject BtnShopItem;
	public GameObject BtnShopEvent;
	public GameObject BtnShopWeapon;
	public GameObject BtnCoinPlus;
	public GameObject BtnDiamondPlus;
	public UISprite SprtCostUnitIcon;
	public GameObject ShopWeaponNotifIcon;
	public GameObject ShopWeaponNotifNum;
	public GameObject ShopEventNotifIcon;
	public GameObject ShopEventNotifNum;
	
	
	/// <summary>
	/// Grid sizing for the slot counts: a list shorter than RowSize * ColumnSize still gets a full
	/// page of slots, and a longer list is rounded up to a multiple of RowSize.
	/// </summary>
	public int RowSize = 3;
	public int ColumnSize = 4;

	private GameObject itemInfoBoard;
	public GameObject ItemInfoBoardResource;

	public GameObject GridBg;
	public GameObject TxtNoContents;

	private GameObject gridItems;
	private GameObject gridWeapons;
	private GameObject gridEventItems;
	private GameObject panelItems;
	private GameObject panelWeapons;
	private GameObject panelEventItems;
	/// <summary>
	/// Slot whose item was last sent to the board by SetItemInfoBoard.
	/// </summary>
	[HideInInspector]public GameObject LastClickedItem;

	private List<GameObject> weaponList;
	private BetterList<GameObject> itemList;
	private BetterList<GameObject> ninjaList;
	private List<GameObject> shurikenList;
	private List<GameObject> kunaiList;
	private List<GameObject> miscList;
	/// <summary>
	/// Starts empty and is replaced by loadEventItems during cStart.
	/// </summary>
	private List<GameObject> listEventItems = new List<GameObject>();	// event items

	public GameObject ShopWeaponResource;
	public GameObject ShopItemResource;
	public GameObject ShopEventItemResource;

	public GameObject BtnShurikenShop;
	public GameObject BtnKunaiShop;
	public GameObject BtnMiscShop;
	/// <summary>
	/// Weapon tab whose background switchTabState last set to cell_buy; the tab handlers ignore
	/// clicks on it.
	/// </summary>
	private GameObject currentTab;

	/// <summary>
	/// One highlight sprite per grid. It is created on the first slot when the grid is filled and
	/// reparented to whichever slot is clicked. Null means nothing is selected, which
	/// cSwitchingCompleted treats as an empty grid.
	/// </summary>
	private UISprite sprtItemSelectedBg;
	private UISprite sprtWeaponSelectedBg;
	private UISprite sprtEventSelectedBg;



	// Use this for initialization
	void Start () {
		// Session tracking starts here and is ended in OnBackClick.
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Shop Screen");
		
		Init();
		Util.utilizer.hideInfoBar();
		// The rest of the setup runs in a coroutine so it can wait between steps.
		StartCoroutine(cStart());
	}

	IEnumerator cStart() {
		
		// A short delay comes before any widget is touched; every later step in cStart depends on
		// setupWidgets having found the panels and grids.
		yield return new WaitForSeconds(0.5f);
		loadResources();
		// loading event items
		loadEventItems();
		setupWidgets();
		// The tab buttons are switched on here. switchSubShop turns them off whenever the coin
		// weapon grid is dismissed, and cSwitchingCompleted turns them back on when that grid
		// returns.
		NGUITools.SetActive(BtnShurikenShop, true);
		NGUITools.SetActive(BtnKunaiShop, true);
		NGUITools.SetActive(BtnMiscShop, true);
		GameObject btnBack = Util.utilizer.FindChildByName(transform, "BtnBack").gameObject;
		UIEventListener.Get(btnBack.gameObject).onClick +=OnBackClick;
		GameObject btnLuxuryShop = Util.utilizer.FindChildByName(transform, "BtnLuxuryShop").gameObject;
		UIEventListener.Get(btnLuxuryShop.gameObject).onClick +=OnLuxuryShopClick;
		yield return new WaitForSeconds(0.1f);
		// First switch: -1 as the current sub-shop means nothing is being replaced.
		// currentCostUnit has not been assigned yet, so it still holds the enum's default (zero)
		// value, and that value decides which AllyWeapon grid opens first.
		switchSubShop((BaseItem.ItemTypes)(-1), ShopItemType, currentCostUnit);

		// The badges first show the stored counts of new weapons and new event weapons.
		setShopWeaponNotification(Util.utilizer.playerData.NumNewShopWeapons);
		setShopEventNotification(Util.utilizer.playerData.NumNewEventWeapons);
		yield return new WaitForSeconds(0.8f);
		
		// After 0.8 s the weapon count is cleared and saved, so the badge is only seen briefly on
		// entry. The event count stays until the event sub-shop is opened.
		Util.utilizer.playerData.NumNewShopWeapons = 0;
		Util.utilizer.GetComponent<GameSettings>().SaveNotifications();
		setShopWeaponNotification(Util.utilizer.playerData.NumNewShopWeapons);
	}
	
	
	/// <summary>
	/// Each prefab falls back to a Resources path only when its Inspector field is empty, so an
	/// assigned prefab takes precedence.
	/// </summary>
	private void loadResources() {
		
		if (ItemInfoBoardResource == null) {
			ItemInfoBoardResource = (GameObject)Resources.Load ("Prefabs/Object/ItemInfoBoard");
		}
		
		if (ShopWeaponResource == null) {
			ShopWeaponResource = (GameObject)Resources.Load ("Prefabs/Object/ShopWeapon");
		}
			
		if (ShopItemResource == null) {
			ShopItemResource = (GameObject)Resources.Load ("Prefabs/Object/ShopItem");
		}
		
		if (ShopEventItemResource == null) {
			ShopEventItemResource = (GameObject)Resources.Load ("Prefabs/Object/ShopEventItem");
		}
	}
	
	// load event items
	private void loadEventItems() {
		// Event items are the weapons whose cost type is Diamond.
		listEventItems = Util.utilizer.weaponPackage.GetWeaponsOfCostType(BaseItem.CostUnits.Diamond, false, false);
	}

	/// <summary>
	/// Looks up the named children and hooks the button handlers. It must run before switchSubShop,
	/// which uses the panels, grids and txtCoin found here.
	/// </summary>
	private void setupWidgets() {

		txtCoin = Util.utilizer.FindChildByName(transform, "TxtCoin").gameObject;

		UIEventListener.Get(BtnShopItem.gameObject).onClick +=OnSubShopItemClick;
		UIEventListener.Get(BtnShopWeapon.gameObject).onClick +=OnSubShopWeaponClick;
		UIEventListener.Get(BtnShopEvent.gameObject).onClick +=OnSubShopEventClick;
		
		txtCoin.GetComponent<UILabel>().text = Util.utilizer.playerData.Coin.ToString();

		panelItems = Util.utilizer.FindChildByName(gameObject.transform, "ClippedPanelItems").gameObject;
		panelWeapons = Util.utilizer.FindChildByName(gameObject.transform, "ClippedPanelWeapons").gameObject;
		panelEventItems = Util.utilizer.FindChildByName(gameObject.transform, "ClippedPanelEventItems").gameObject;

		// Each clipped panel holds a child named Grid, which the setup coroutines fill.
		gridItems = Util.utilizer.FindChildByName(panelItems.transform, "Grid").gameObject;
		gridWeapons = Util.utilizer.FindChildByName(panelWeapons.transform, "Grid").gameObject;
		gridEventItems = Util.utilizer.FindChildByName(panelEventItems.transform, "Grid").gameObject;

		// Shuriken is the initial tab, matching the Shuriken form that switchSubShop builds when
		// the weapon grid is empty.
		currentTab = BtnShurikenShop;
		UIEventListener.Get(BtnShurikenShop.gameObject).onClick +=OnShurikenTabClicked;
		UIEventListener.Get(BtnKunaiShop.gameObject).onClick +=OnKunaiTabClicked;
		UIEventListener.Get(BtnMiscShop.gameObject).onClick +=OnMiscTabClicked;

		UIEventListener.Get(BtnCoinPlus.gameObject).onClick +=OnCoinPlus;
		UIEventListener.Get(BtnDiamondPlus.gameObject).onClick +=OnDiamondPlus;
	}

	/// <summary>
	/// Creates a new board on each switch, parents it next to the coin label and places it at local
	/// y 237. switchSubShop destroys the previous board.
	/// </summary>
	private void addItemInfoBoard(BaseItem.ItemTypes shopItemType) {

		itemInfoBoard = NGUITools.AddChild(txtCoin.transform.parent.gameObject, ItemInfoBoardResource);
		itemInfoBoard.GetComponent<ItemInfoBoard>().ShopItemType = shopItemType;
		itemInfoBoard.GetComponent<ItemInfoBoard>().SetupWidgets();
		Vector3 pos = itemInfoBoard.transform.localPosition;
		pos.y = 237;
		itemInfoBoard.transform.localPosition =  pos;
	}

	/// <summary>
	/// Swaps the visible sub-shop. chosenSubShop and priceUnit pick the grid: SupportItem uses the
	/// items grid, AllyWeapon with Coin the weapon grid, and AllyWeapon with Diamond the event
	/// grid. currentSubShop together with the previous cost unit identifies the grid to dismiss.
	/// The new grid is tweened and faded in, the old one faded out, and the tween's completion
	/// calls switchingCompleted.
	/// </summary>
	private void switchSubShop(BaseItem.ItemTypes currentSubShop, BaseItem.ItemTypes chosenSubShop, BaseItem.CostUnits priceUnit) {

		lastSubShop = chosenSubShop;
		replacedSubShop = currentSubShop;

		// Saved before currentCostUnit is overwritten, because the dismissal checks below need the
		// old unit.
		previousCostUnit = currentCostUnit;

		currentCostUnit = priceUnit;
		switchCurrencyDisplay(currentCostUnit);

		GameObject subShopToBeDismissed = null;

		NGUITools.SetActive(TxtNoContents, false);

		// On a real switch the old board fades over 0.1 s and is destroyed at 0.12 s. The tween
		// below ends at about 0.17 s (0.07 s delay plus 0.1 s), so cSwitchingCompleted adds the
		// new board after the old one is gone.
		if (currentSubShop != (BaseItem.ItemTypes)(-1)) {

			itemInfoBoard.GetComponent<ItemInfoBoard>().ShopItemType = chosenSubShop;
			Util.utilizer.fadeOutPanel(itemInfoBoard, 0.1f, false);	// false is for not destroying the panel after the alpha value go to zero
			Destroy(itemInfoBoard, 0.12f); // this is to destroy the itemInfoBoard after 0.12 second
		}

		switch (chosenSubShop) {

		case BaseItem.ItemTypes.SupportItem:

			if (currentSubShop != (BaseItem.ItemTypes)(-1)) {
				
				// Leaving the coin weapon grid: its tabs are hidden and its centering is disabled
				// so it stops snapping while it fades out.
				if (currentSubShop == BaseItem.ItemTypes.AllyWeapon && previousCostUnit == BaseItem.CostUnits.Coin) {
					switchBackgroundStates(BtnShopWeapon);
					NGUITools.SetActive(BtnShurikenShop, false);
					NGUITools.SetActive(BtnKunaiShop, false);
					NGUITools.SetActive(BtnMiscShop, false);
					subShopToBeDismissed = panelWeapons;
					gridWeapons.GetComponent<UICenterOnChild>().enabled = false;
				}
				
				if (currentSubShop == BaseItem.ItemTypes.AllyWeapon && previousCostUnit == BaseItem.CostUnits.Diamond) {
					switchBackgroundStates(BtnShopEvent);
					subShopToBeDismissed = panelEventItems;
					gridEventItems.GetComponent<UICenterOnChild>().enabled = false;
				}


				// Moves the grid to local z -1. The completion passes the dismissed panel's
				// transform so that cSwitchingCompleted can deactivate it.
				iTween.MoveTo(gridItems, iTween.Hash("time", 0.1f,
				                  "z", -1,
				                  "islocal", true,
				                  "delay", 0.07f,
				                  "oncomplete", "switchingCompleted",
				                  "oncompletetarget", gameObject,
				                  "oncompleteparams", subShopToBeDismissed.transform));
			} else {

				// On the first switch this transform is never used, because cSwitchingCompleted
				// only deactivates it when replacedSubShop is set.
				iTween.MoveTo(gridItems, iTween.Hash("time", 0.1f,
				                  "z", -1,
				                  "islocal", true,
				                  "delay", 0.07f,
				                  "oncomplete", "switchingCompleted",
				                  "oncompletetarget", gameObject,
				                  "oncompleteparams", transform));
			}

			// The panel is activated before its fade-in so the fade is visible.
			NGUITools.SetActiveSelf(panelItems, true);
			Util.utilizer.fadeInPanel(panelItems, Util.utilizer.defaultMovingTime);

			// setting the scroll component to Drag Scroll
			if (GridBg.GetComponent<UIDragScrollView>() != null) {
				// Repointing the background's drag view makes drags on GridBg scroll whichever
				// panel is shown.
				GridBg.GetComponent<UIDragScrollView>().scrollView = panelItems.GetComponent<UIScrollView>();
			}
				
			switchBackgroundStates(BtnShopItem);

			// The items grid is built only once; later switches reuse its slots.
			if (gridItems.transform.childCount == 0) {
				StartCoroutine(cSetupGridItems());
			}

			break;
			
		case BaseItem.ItemTypes.AllyWeapon:

			// AllyWeapon is split by cost unit: Coin shows the weapon grid and Diamond the event
			// grid. Any other unit leaves both grids as they are.
			if (priceUnit == BaseItem.CostUnits.Coin) {
				
				if (currentSubShop != (BaseItem.ItemTypes)(-1)) {
					
					if (currentSubShop == BaseItem.ItemTypes.SupportItem) {
						switchBackgroundStates(BtnShopItem);
						subShopToBeDismissed = panelItems;
						gridItems.GetComponent<UICenterOnChild>().enabled = false;
					}
					
					if (currentSubShop == BaseItem.ItemTypes.AllyWeapon && previousCostUnit == BaseItem.CostUnits.Diamond) {
						switchBackgroundStates(BtnShopEvent);
						subShopToBeDismissed = panelEventItems;
						gridEventItems.GetComponent<UICenterOnChild>().enabled = false;
					}
					
					iTween.MoveTo(gridWeapons, iTween.Hash("time", 0.1f,
					                   "z", -1,
					                   "islocal", true,
					                   "delay", 0.07f,
					                   "oncomplete", "switchingCompleted",
					                   "oncompletetarget", gameObject,
					                   "oncompleteparams", subShopToBeDismissed.transform));
				} else {
					
					iTween.MoveTo(gridWeapons, iTween.Hash("time", 0.1f,
					                   "z", -1,
					                   "islocal", true,
					                   "delay", 0.07f,
					                   "oncomplete", "switchingCompleted",
					                   "oncompletetarget", gameObject,
					                   "oncompleteparams", panelWeapons.transform));
				}
				
				NGUITools.SetActiveSelf(panelWeapons, true);
				Util.utilizer.fadeInPanel(panelWeapons, Util.utilizer.defaultMovingTime);

				// setting the scroll component to Drag Scroll
				if (GridBg.GetComponent<UIDragScrollView>() != null) {
					GridBg.GetComponent<UIDragScrollView>().scrollView = panelWeapons.GetComponent<UIScrollView>();
				}
				
				switchBackgroundStates(BtnShopWeapon);
				
				// The weapon grid starts on the Shuriken form, matching the initial tab.
				if (gridWeapons.transform.childCount == 0) {
					StartCoroutine(cSetupGridWeapons(BaseWeapon.WeaponForm.Shuriken));
				}
			} else if (priceUnit == BaseItem.CostUnits.Diamond) {

				if (currentSubShop != (BaseItem.ItemTypes)(-1)) {
					
					if (currentSubShop == BaseItem.ItemTypes.SupportItem) {
						switchBackgroundStates(BtnShopItem);
						subShopToBeDismissed = panelItems;
						gridItems.GetComponent<UICenterOnChild>().enabled = false;
					}
					
					if (currentSubShop == BaseItem.ItemTypes.AllyWeapon && previousCostUnit == BaseItem.CostUnits.Coin) {
						switchBackgroundStates(BtnShopWeapon);
						NGUITools.SetActive(BtnShurikenShop, false);
						NGUITools.SetActive(BtnKunaiShop, false);
						NGUITools.SetActive(BtnMiscShop, false);
						subShopToBeDismissed = panelWeapons;
						gridWeapons.GetComponent<UICenterOnChild>().enabled = false;
					}
					
					iTween.MoveTo(gridEventItems, iTween.Hash("time", 0.1f,
					                   "z", -1,
					                   "islocal", true,
					                   "delay", 0.07f,
					                   "oncomplete", "switchingCompleted",
					                   "oncompletetarget", gameObject,
					                   "oncompleteparams", subShopToBeDismissed.transform));
				} else {
					
					iTween.MoveTo(gridEventItems, iTween.Hash("time", 0.1f,
					                   "z", -1,
					                   "islocal", true,
					                   "delay", 0.07f,
					                   "oncomplete", "switchingCompleted",
					                   "oncompletetarget", gameObject,
					                   "oncompleteparams", panelEventItems.transform));
				}
				
				NGUITools.SetActiveSelf(panelEventItems, true);
				Util.utilizer.fadeInPanel(panelEventItems, Util.utilizer.defaultMovingTime);

				// setting the scroll component to Drag Scroll
				if (GridBg.GetComponent<UIDragScrollView>() != null) {
					GridBg.GetComponent<UIDragScrollView>().scrollView = panelEventItems.GetComponent<UIScrollView>();
				}
				
				switchBackgroundStates(BtnShopEvent);
				
				// The event grid is also built only when it is empty.
				if (gridEventItems.transform.childCount == 0) {
					StartCoroutine(cSetupGridEventItems());
				}
			}
			
			break;
		}

		// The old panel is faded but not destroyed; cSwitchingCompleted deactivates it after the
		// tween.
		if (subShopToBeDismissed != null) {
			Util.utilizer.fadeOutPanel(subShopToBeDismissed, 0.1f, false);	// false is for not destroying the panel after the alpha value go to zero
		}
	}

	/// <summary>
	/// iTween's oncomplete message calls this method, which only starts the coroutine that finishes
	/// the switch.
	/// </summary>
	void switchingCompleted(Transform trPreviousSubShop) {

		StartCoroutine(cSwitchingCompleted(trPreviousSubShop));
	}

	/// <summary>
	/// Finishes a switch. It builds the board for lastSubShop and reselects the grid's current
	/// highlight, or shows TxtNoContents when the grid has none. It waits one frame before turning
	/// centering back on, hides the replaced panel, fades the board in and finally re-enables
	/// clicks.
	/// </summary>
	private IEnumerator cSwitchingCompleted(Transform trPreviousSubShop) {

		addItemInfoBoard(lastSubShop);

		if (replacedSubShop != (BaseItem.ItemTypes)(-1)) {

			switch (lastSubShop) {
			case BaseItem.ItemTypes.AllyWeapon:
				
				if (currentCostUnit == BaseItem.CostUnits.Coin) {
					
					NGUITools.SetActive(BtnShurikenShop, true);
					NGUITools.SetActive(BtnKunaiShop, true);
					NGUITools.SetActive(BtnMiscShop, true);

					if (sprtWeaponSelectedBg != null) {
						// The highlight's parent is the selected slot, so that slot's weapon goes
						// back onto the new board.
						SetItemInfoBoard(sprtWeaponSelectedBg.transform.parent.gameObject, sprtWeaponSelectedBg.transform.parent.GetComponent<BaseShopWeapon>().Weapon, 0);
						// Yielding WaitForSeconds(0) puts off re-enabling centering by one frame.
						yield return new WaitForSeconds(0);
						gridWeapons.GetComponent<UICenterOnChild>().enabled = true;
					} else {
						NGUITools.SetActive(TxtNoContents, true);
					}

				} else if (currentCostUnit == BaseItem.CostUnits.Diamond) {
					if (sprtEventSelectedBg != null) {
						
						// Event items use shop type 1 on the board; weapons and support items use
						// 0.
						SetItemInfoBoard(sprtEventSelectedBg.transform.parent.gameObject, sprtEventSelectedBg.transform.parent.GetComponent<ShopEventItem>().EventItem, 1);
						yield return new WaitForSeconds(0);
						gridEventItems.GetComponent<UICenterOnChild>().enabled = true;
					} else {
						NGUITools.SetActive(TxtNoContents, true);
					}
				}
				
				break;
			case BaseItem.ItemTypes.SupportItem:
				if (sprtItemSelectedBg != null) {
					
					SetItemInfoBoard(sprtItemSelectedBg.transform.parent.gameObject, sprtItemSelectedBg.transform.parent.GetComponent<BaseShopSupportItem>().SupportItem, 0);
					yield return new WaitForSeconds(0);
					gridItems.GetComponent<UICenterOnChild>().enabled = true;
				} else {
					NGUITools.SetActive(TxtNoContents, true);
				}
				break;
			}
			// Deactivates the panel that switchSubShop faded out.
			NGUITools.SetActiveSelf(trPreviousSubShop.gameObject, false);
		} else {

			// First switch: the board is filled from the grid's first entry rather than from a
			// highlight.
			switch (lastSubShop) {
			case BaseItem.ItemTypes.AllyWeapon:
				
				if (currentCostUnit == BaseItem.CostUnits.Coin) {
					// Reads the first slot and weaponList[0], so it expects cSetupGridWeapons to
					// have made at least one slot and a non-empty weaponList by this point.
					SetItemInfoBoard(gridWeapons.transform.GetChild(0).gameObject, weaponList[0], 0);

					yield return new WaitForSeconds(0);
					gridWeapons.GetComponent<UICenterOnChild>().enabled = true;
				} else if (currentCostUnit == BaseItem.CostUnits.Diamond) {
					// The diamond grid makes no board call here. cSetupGridEventItems calls
					// SetItemInfoBoard when it highlights its first slot, and that call only takes
					// effect once a board exists.
					yield return new WaitForSeconds(0);
					gridEventItems.GetComponent<UICenterOnChild>().enabled = true;
				}
				break;
			case BaseItem.ItemTypes.SupportItem:
				// Uses the first slot and the first entry of the item package.
				SetItemInfoBoard(gridItems.transform.GetChild(0).gameObject, Util.utilizer.itemPackage.Items[0], 0);

				yield return new WaitForSeconds(0);
				gridItems.GetComponent<UICenterOnChild>().enabled = true;
				break;
			}


		}

		Util.utilizer.fadeInPanel(itemInfoBoard, 0.2f);

		yield return new WaitForSeconds(0.1f);
		// Clicks come back 0.1 s into the board's fade-in, ending the lock set by the sub-shop
		// handler.
		CanClick = true;
	}
	
	/// <summary>
	/// Fills the weapon grid for one form, or with misc weapons when weaponForm is negative, as the
	/// misc tab sends. Clicks are blocked and the panel is faded out. Existing slots are reused and
	/// refilled and extra slots are added, then the panel fades back in and clicks return.
	/// </summary>
	private IEnumerator cSetupGridWeapons(BaseWeapon.WeaponForm weaponForm) {

		CanClick = false;
		
		TweenAlpha.Begin(panelWeapons, 0.05f, 0f);
		yield return new WaitForSeconds(0.05f);
		
		// The highlight is dropped so the first slot of the new list gets a fresh one below.
		if (sprtWeaponSelectedBg != null) {
			Destroy(sprtWeaponSelectedBg);
			sprtWeaponSelectedBg = null;
		}

		if ((int)weaponForm > -1) {
			weaponList = Util.utilizer.weaponPackage.GetAllyWeaponsOfForm(weaponForm, BaseItem.CostUnits.Coin, true, true);
		} else {
			weaponList = Util.utilizer.weaponPackage.GetAllyMiscWeapons(BaseItem.CostUnits.Coin, true, true);
		}

		// With no weapons the slots are left as they were and clicks are released at once.
		if (weaponList.Count < 1) {
			CanClick = true;
			yield break;
		}

		// The highlight copies the atlas and sprite name of the prefab's normal background, with
		// _s appended.
		UISprite shopWeaponBg = Util.utilizer.FindChildByName(ShopWeaponResource.transform, "SprtBgNormal").GetComponent<UISprite>();

		int numSlots = 0;

		// Example with RowSize 3 and ColumnSize 4: 5 weapons give 5/12 < 1, so 12 slots; 14
		// weapons give 3 * ceil(14/3) = 15 slots.
		if ((float)weaponList.Count / (float)(ColumnSize * RowSize) < 1) {
			numSlots = (ColumnSize * RowSize);
		} else {
			numSlots = RowSize * Mathf.CeilToInt ((float)weaponList.Count / (float)RowSize);
		}

		// seperate items for current grid child count & number of slots
		if (numSlots < gridWeapons.transform.childCount) {
			// The slot count never drops below the number of existing children, so slots left over
			// from a longer list are still visited and cleared with SetUp(null).
			numSlots = gridWeapons.transform.childCount;
		}

		for (int i = 0; i < numSlots; i++) {

			GameObject shopWeapon;

			if (i < gridWeapons.transform.childCount) {
				shopWeapon = gridWeapons.transform.GetChild(i).gameObject;
			} else {
				shopWeapon = NGUITools.AddChild(gridWeapons, ShopWeaponResource);
			}

			shopWeapon.AddComponent<UIDragScrollView>();

			if (i < weaponList.Count) {
				shopWeapon.GetComponent<BaseShopWeapon>().SetUp(weaponList[i]);

				// set the sprite selected for current shop item
				if (i == 0 && sprtWeaponSelectedBg == null) {
					
					// Only the first filled slot gets the highlight, and its weapon is shown on
					// the board at once.
					sprtWeaponSelectedBg = NGUITools.AddWidget<UISprite>(shopWeapon);
					sprtWeaponSelectedBg.atlas = shopWeaponBg.atlas;
					sprtWeaponSelectedBg.spriteName = shopWeaponBg.spriteName + "_s";
					sprtWeaponSelectedBg.depth = -1;
					sprtWeaponSelectedBg.MakePixelPerfect();
					SetItemInfoBoard(shopWeapon, weaponList[0], 0);
				}
				UIEventListener.Get(shopWeapon.gameObject).onClick += OnGridWeaponClick;
			} else {
				// Spare slots are set up empty and lose the click handler.
				shopWeapon.GetComponent<BaseShopWeapon>().SetUp(null);
				UIEventListener.Get(shopWeapon.gameObject).onClick -= OnGridWeaponClick;
			}

			gridWeapons.GetComponent<UIGrid>().Reposition();

			// Creating one slot per frame spreads the work across frames.
			yield return null;
		}

		// Resetting the scroll view, then turning centering off and back on after a short wait,
		// makes the grid settle again at its start.
		panelWeapons.GetComponent<UIScrollView>().ResetPosition();
		gridWeapons.GetComponent<UICenterOnChild>().enabled = false;

		yield return new WaitForSeconds(0.01f);

		gridWeapons.GetComponent<UICenterOnChild>().enabled = true;

		TweenAlpha.Begin(panelWeapons, 0.2f, 1f);
		yield return new WaitForSeconds(0.2f);
		CanClick = true;
		// The tutorial hint is checked half a second after the grid is ready.
		Invoke ("showSubShopWeaponInfo", 0.5f);
	}

	/// <summary>
	/// Builds the support item grid. Unlike the weapon and event grids it always adds new slots and
	/// never reuses them, does not touch CanClick and does not fade the panel. It relies on
	/// switchSubShop calling it only while the grid is empty.
	/// </summary>
	private IEnumerator cSetupGridItems() {

		UISprite shopItemBg = Util.utilizer.FindChildByName(ShopItemResource.transform, "SprtBgNormal").GetComponent<UISprite>();

		// An empty item package leaves the grid empty, and with no highlight cSwitchingCompleted
		// shows TxtNoContents on later switches.
		if (Util.utilizer.itemPackage.Items.Length < 1) {
			yield break;
		}

		int numSlots = 0;

		if ((float)Util.utilizer.itemPackage.Items.Length / (float)(ColumnSize * RowSize) < 1) {
			numSlots = (ColumnSize * RowSize);
		} else {
			numSlots = RowSize * Mathf.CeilToInt ((float)Util.utilizer.itemPackage.Items.Length / (float)RowSize);
		}

		for (int i = 0; i < numSlots; i++) {
			
			GameObject shopItem= NGUITools.AddChild(gridItems, ShopItemResource);
			shopItem.AddComponent<UIDragScrollView>();

			if (i < Util.utilizer.itemPackage.Items.Length) {

				shopItem.GetComponent<BaseShopSupportItem>().SetUp(Util.utilizer.itemPackage.Items[i]);

				// set the sprite selected for current shop item
				if (i == 0) {
					// The highlight goes on the first slot. cSwitchingCompleted fills the board
					// for it, not this method.
					sprtItemSelectedBg = NGUITools.AddWidget<UISprite>(shopItem);
					sprtItemSelectedBg.atlas = shopItemBg.atlas;
					sprtItemSelectedBg.spriteName = shopItemBg.spriteName + "_s";
					sprtItemSelectedBg.depth = -1;
					sprtItemSelectedBg.MakePixelPerfect();
				}
				
				UIEventListener.Get(shopItem.gameObject).onClick += OnGridItemClick;
			} else {
				shopItem.GetComponent<BaseShopSupportItem>().SetUp(null);
			}
			
			gridItems.GetComponent<UIGrid>().Reposition ();
			
			yield return null;
		}

	}

	/// <summary>
	/// Follows the flow of cSetupGridWeapons for the event list, with two differences: an empty
	/// list returns before clicks are blocked, and the slot count is not raised to the existing
	/// child count.
	/// </summary>
	private IEnumerator cSetupGridEventItems() {

		if (listEventItems.Count < 1) {
			yield break;
		}
		
		CanClick = false;
		
		TweenAlpha.Begin(panelEventItems, 0.05f, 0f);
		yield return new WaitForSeconds(0.05f);
		
		if (sprtEventSelectedBg != null) {
			Destroy(sprtEventSelectedBg);
			sprtEventSelectedBg = null;
		}

		UISprite shopEventItemBg = Util.utilizer.FindChildByName(ShopEventItemResource.transform, "SprtBgNormal").GetComponent<UISprite>();

		int numSlots = 0;
		
		// Same sizing rule as the weapon grid: under one page gives a full page, otherwise whole
		// rows.
		if ((float)listEventItems.Count / (float)(ColumnSize * RowSize) < 1) {
			numSlots = (ColumnSize * RowSize);
		} else {
			numSlots = RowSize * Mathf.CeilToInt ((float)listEventItems.Count / (float)RowSize);
		}
		
		for (int i = 0; i < numSlots; i++) {
			
			GameObject shopEventItem;
			
			if (i < gridEventItems.transform.childCount) {
				shopEventItem = gridEventItems.transform.GetChild(i).gameObject;
			} else {
				shopEventItem = NGUITools.AddChild(gridEventItems, ShopEventItemResource);
			}
			
			shopEventItem.AddComponent<UIDragScrollView>();
			
			if (i < listEventItems.Count) {
				shopEventItem.GetComponent<ShopEventItem>().SetUp(listEventItems[i]);
				
				// set the sprite selected for current shop item
				if (i == 0 && sprtEventSelectedBg == null) {
					
					sprtEventSelectedBg = NGUITools.AddWidget<UISprite>(shopEventItem);
					sprtEventSelectedBg.atlas = shopEventItemBg.atlas;
					sprtEventSelectedBg.spriteName = shopEventItemBg.spriteName + "_s";
					sprtEventSelectedBg.depth = -1;
					sprtEventSelectedBg.MakePixelPerfect();
					// The first event item goes to the board; SetItemInfoBoard ignores the call if
					// no board exists yet.
					SetItemInfoBoard(shopEventItem, listEventItems[0], 0);
				}
				UIEventListener.Get(shopEventItem.gameObject).onClick += OnGridEventClick;
			} else {
				shopEventItem.GetComponent<ShopEventItem>().SetUp(null);
				UIEventListener.Get(shopEventItem.gameObject).onClick -= OnGridEventClick;
			}
			
			gridEventItems.GetComponent<UIGrid>().Reposition();
			
			yield return null;
		}
		
		panelEventItems.GetComponent<UIScrollView>().ResetPosition();
		gridEventItems.GetComponent<UICenterOnChild>().enabled = false;
		
		yield return new WaitForSeconds(0.01f);
		
		gridEventItems.GetComponent<UICenterOnChild>().enabled = true;
		
		TweenAlpha.Begin(panelEventItems, 0.2f, 1f);
		yield return new WaitForSeconds(0.2f);
		CanClick = true;
		
		yield return null;
	}

	
	
	/// <summary>
	/// Shows an item on the board and picks the currency to display: Coin when the player owns it,
	/// Diamond when its UnlockLevel is above the player's level, otherwise the item's own CostUnit.
	/// Example: UnlockLevel 10 with player level 8 shows Diamond even for a coin item. Does nothing
	/// while no board exists, as between a board's destruction and cSwitchingCompleted.
	/// </summary>
	public void SetItemInfoBoard(GameObject item, GameObject derivedObject, int shopType = 0) {
		if (itemInfoBoard != null && itemInfoBoard.GetComponent<ItemInfoBoard>() != null) {
			
			LastClickedItem = item;
			itemInfoBoard.GetComponent<ItemInfoBoard>().SetItemInfoBoard(item, derivedObject, shopType);
			
			if (derivedObject.GetComponent<BaseItem>().PlayerOwned) {
				
				switchCurrencyDisplay(BaseItem.CostUnits.Coin);
			} else {
				
				if ((derivedObject.GetComponent<BaseItem>().UnlockLevel) > Util.utilizer.playerData.Level) {
					switchCurrencyDisplay(BaseItem.CostUnits.Diamond);
				} else {
					switchCurrencyDisplay(derivedObject.GetComponent<BaseItem>().CostUnit);
				}
			}
		}
	}

	public void UpdateCoinInfo() {
		// Refreshes the coin label, then saves the player properties.
		txtCoin.GetComponent<UILabel>().text = Util.utilizer.playerData.Coin.ToString();
		GameSettings gs = Util.utilizer.GetComponent<GameSettings>();
		gs.SavePlayerProperties();
	}

	
	// Weapon
	private void OnGridWeaponClick(GameObject go) {
		// Clicks on empty slots are ignored because their Weapon is null. Otherwise the highlight
		// moves to the slot and the board shows the weapon.
		if (CanClick) {
			Util.utilizer.DismissInfoPad();
			if (go.GetComponent<BaseShopWeapon>().Weapon != null) {
				StartCoroutine (cSetSelectedBgPos (go, sprtWeaponSelectedBg));
				SetItemInfoBoard(go, go.GetComponent<BaseShopWeapon>().Weapon, 0);
			}
		}
	}
	
	// Support Item
	private void OnGridItemClick(GameObject go) {
		if (CanClick) {
			Util.utilizer.DismissInfoPad();
			if (go.GetComponent<BaseShopSupportItem>().SupportItem != null) {
				StartCoroutine (cSetSelectedBgPos (go, sprtItemSelectedBg));
				SetItemInfoBoard(go, go.GetComponent<BaseShopSupportItem>().SupportItem, 0);
			}
		}
	}
	
	// Special Item
	private void OnGridEventClick(GameObject go) {
		if (CanClick) {
			Util.utilizer.DismissInfoPad();
			if (go.GetComponent<ShopEventItem>().EventItem != null) {
				StartCoroutine (cSetSelectedBgPos (go, sprtEventSelectedBg));

				SetItemInfoBoard(go, go.GetComponent<ShopEventItem>().EventItem, 1);

			}
		}
	}

	/// <summary>
	/// Reparents the grid's highlight under the clicked slot and centers it in x and y, keeping its
	/// z; pixel-perfect sizing waits one frame.
	/// </summary>
	private IEnumerator cSetSelectedBgPos(GameObject selectedItem, UISprite selectedBackground) {
		
		selectedBackground.transform.parent = selectedItem.transform;
		Vector3 goPos = selectedBackground.transform.localPosition;
		goPos.x = 0;
		goPos.y = 0;
		selectedBackground.transform.localPosition = goPos;

		yield return null;

		selectedBackground.MakePixelPerfect();
	}
	
	private void OnSubShopItemClick(GameObject go) {
		
		if (CanClick) {
			// Switches only when the items grid is not already shown.
			if (currentCostUnit != BaseItem.CostUnits.Coin || lastSubShop != BaseItem.ItemTypes.SupportItem) {
				CanClick = false;
				switchSubShop(lastSubShop, BaseItem.ItemTypes.SupportItem, BaseItem.CostUnits.Coin);
				Util.utilizer.DismissInfoPad();
			}
		}
	}
	
	private void OnSubShopWeaponClick(GameObject go) {

		if (CanClick) {
			if (currentCostUnit != BaseItem.CostUnits.Coin || lastSubShop != BaseItem.ItemTypes.AllyWeapon) {
				CanClick = false;
				switchSubShop(lastSubShop, BaseItem.ItemTypes.AllyWeapon, BaseItem.CostUnits.Coin);
				Util.utilizer.DismissInfoPad();
				// Opening the weapon sub-shop clears and saves its new-weapon count and hides the
				// badge.
				Util.utilizer.playerData.NumNewShopWeapons = 0;
				Util.utilizer.GetComponent<GameSettings>().SaveNotifications();
				setShopWeaponNotification(Util.utilizer.playerData.NumNewShopWeapons);
			}
		}
	}
	
	private void OnSubShopEventClick(GameObject go) {
		// Only the cost unit is checked, since Diamond is used only for the event grid.
		if (CanClick && currentCostUnit != BaseItem.CostUnits.Diamond) {
			CanClick = false;
			switchSubShop(lastSubShop, BaseItem.ItemTypes.AllyWeapon, BaseItem.CostUnits.Diamond);
			Util.utilizer.DismissInfoPad();
			Util.utilizer.playerData.NumNewEventWeapons = 0;
			Util.utilizer.GetComponent<GameSettings>().SaveNotifications();
			setShopEventNotification(Util.utilizer.playerData.NumNewEventWeapons);
		}
	}
	
	
	/// <summary>
	/// Flips one tab's background sprite. A name without "cell" becomes cell_buy and that tab
	/// becomes currentTab; a name with "cell" becomes btn_changeninja. The tab handlers call it on
	/// the old tab, then on the new one, so the two tabs swap looks.
	/// </summary>
	public void switchTabState(GameObject tab) {
		string tabSpriteName = Util.utilizer.FindChildByName(tab.transform, "Background").GetComponent<UISprite>().spriteName;
		if (!tabSpriteName.Contains("cell")) {
			tabSpriteName = "cell_buy";
			currentTab = tab;
		} else {
			tabSpriteName = "btn_changeninja";
		}
		
		Util.utilizer.FindChildByName(tab.transform, "Background").GetComponent<UISprite>().spriteName = tabSpriteName;
		Util.utilizer.FindChildByName(tab.transform, "Background").GetComponent<UISprite>().MakePixelPerfect();
	}
	
	private void OnLuxuryShopClick(GameObject go) {
		if (CanClick) {
			Util.utilizer.switchScreen(go, BasicScreen.ScreenID.LuxuryShop);
		}
	}

	private void OnBackClick(GameObject go) {
		
		if (CanClick) {

			// to retain the itemInfoBoard 
			if (itemInfoBoard != null) {
				GetComponent<BasicScreen>().Panels.Add(itemInfoBoard);
			}

			// Ends the session tracking started in Start.
			GoogleAnalytics.instance.TrackSession(false);
			Util.utilizer.switchScreen(gameObject, BasicScreen.ScreenID.MainMenu, true, "", true);
		}
	}

	private void OnShurikenTabClicked(GameObject go) {
		
		// Clicks on the tab already selected are ignored.
		if (CanClick && currentTab != go) {
			switchTabState(currentTab);
			switchTabState(BtnShurikenShop);
			
			StartCoroutine(cSetupGridWeapons(BaseWeapon.WeaponForm.Shuriken));
			Util.utilizer.DismissInfoPad();
		}
	}
	
	private void OnKunaiTabClicked(GameObject go) {
		
		if (CanClick && currentTab != go) {
			switchTabState(currentTab);
			switchTabState(BtnKunaiShop);

			StartCoroutine(cSetupGridWeapons(BaseWeapon.WeaponForm.Kunai));
			Util.utilizer.DismissInfoPad();
		}
	}

	private void OnMiscTabClicked(GameObject go) {
		
		if (CanClick && currentTab != go) {
			switchTabState(currentTab);
			switchTabState(BtnMiscShop);
			
			// Form -1 makes cSetupGridWeapons load misc weapons instead of a single form.
			StartCoroutine(cSetupGridWeapons((BaseWeapon.WeaponForm)(-1)));
			Util.utilizer.DismissInfoPad();
		}
	}

	private void OnCoinPlus(GameObject go) {
		if (CanClick) {

			CanClick = false;
			// Opens the consumable shop as a popup under MainPanel, with this screen as its parent
			// and close caller and Coin as its type. Clicks stay blocked after it opens.
			GameObject shopPanel = NGUITools.AddChild(MainPanel, Util.utilizer.getScreen(BasicScreen.ScreenID.ConsumableShop));
			shopPanel.GetComponent<UIPopUp>().ParentScreen = gameObject;
			shopPanel.GetComponent<UIPopUp>().OnCloseCaller = gameObject;
			shopPanel.GetComponent<ConsumableShop>().ShopType = BaseItem.ItemTypes.Coin;

			Util.utilizer.DismissInfoPad();
		}
	}

	private void OnDiamondPlus(GameObject go) {
		if (CanClick) {

			CanClick = false;
			GameObject shopPanel = NGUITools.AddChild(MainPanel, Util.utilizer.getScreen(BasicScreen.ScreenID.ConsumableShop));
			shopPanel.GetComponent<UIPopUp>().ParentScreen = gameObject;
			shopPanel.GetComponent<UIPopUp>().OnCloseCaller = gameObject;
			shopPanel.GetComponent<ConsumableShop>().ShopType = BaseItem.ItemTypes.Diamond;

			Util.utilizer.DismissInfoPad();
		}
	}

	private void showSubShopWeaponInfo() {
		// The weapon tabs tutorial is shown once, only while the kunai tab is active, and its done
		// flag is saved right away.
		if (!Util.utilizer.playerData.TutShopWeaponDone && BtnKunaiShop.activeSelf) {
			Util.utilizer.ShowInfo (null,
				LanguageManager.Instance.GetTextValue("tutorial.title.shop_weapon_tabs"),
			    LanguageManager.Instance.GetTextValue("tutorial.content.shop_weapon_tabs"),
			    BtnKunaiShop.transform.parent.gameObject, BtnKunaiShop);
			Util.utilizer.playerData.TutShopWeaponDone = true;
			Util.utilizer.GetComponent<GameSettings>().SavePlayerTutorials();
		}
	}

	/// <summary>
	/// Changes only the currency icon, the plus buttons and the labels. The parameter shadows the
	/// field, so the stored currentCostUnit stays as it is. Units other than Coin and Diamond
	/// change nothing.
	/// </summary>
	private void switchCurrencyDisplay(BaseItem.CostUnits currentCostUnit) {

		if (currentCostUnit == BaseItem.CostUnits.Coin) {
			SprtCostUnitIcon.spriteName = "coins";
			SprtCostUnitIcon.MakePixelPerfect();
			NGUITools.SetActive(BtnCoinPlus, true);
			NGUITools.SetActive(BtnDiamondPlus, false);
			NGUITools.SetActive(txtCoin, true);
			NGUITools.SetActive(TxtDiamond.gameObject, false);
			txtCoin.GetComponent<UILabel>().text = Util.utilizer.playerData.Coin.ToString();
		} else if (currentCostUnit == BaseItem.CostUnits.Diamond) {
			SprtCostUnitIcon.spriteName = "crystal";
			SprtCostUnitIcon.MakePixelPerfect();
			NGUITools.SetActive(BtnCoinPlus, false);
			NGUITools.SetActive(BtnDiamondPlus, true);
			NGUITools.SetActive(txtCoin, false);
			NGUITools.SetActive(TxtDiamond.gameObject, true);
			TxtDiamond.text = Util.utilizer.playerData.Diamond.ToString();
		}
	}

	/// <summary>
	/// The badge and its count are hidden when the count is zero or below.
	/// </summary>
	private void setShopWeaponNotification(int notifNum) {
		if (notifNum > 0) {
			NGUITools.SetActive(ShopWeaponNotifIcon, true);
			NGUITools.SetActive(ShopWeaponNotifNum, true);
			ShopWeaponNotifNum.GetComponent<UILabel>().text = notifNum.ToString();
		} else {
			NGUITools.SetActive(ShopWeaponNotifIcon, false);
			NGUITools.SetActive(ShopWeaponNotifNum, false);
		}
	}

	private void setShopEventNotification(int notifNum) {
		if (notifNum > 0) {
			NGUITools.SetActive(ShopEventNotifIcon, true);
			NGUITools.SetActive(ShopEventNotifNum, true);
			ShopEventNotifNum.GetComponent<UILabel>().text = notifNum.ToString();
		} else {
			NGUITools.SetActive(ShopEventNotifIcon, false);
			NGUITools.SetActive(ShopEventNotifNum, false);
		}
	}

	// Update is called once per frame
	void Update () {

		// Both labels are refreshed every frame, so balance changes show without an explicit call.
		if (txtCoin != null) {
			txtCoin.GetComponent<UILabel>().text = Util.utilizer.playerData.Coin.ToString();
		}

		if (TxtDiamond != null) {
			TxtDiamond.text = Util.utilizer.playerData.Diamond.ToString();
		}
	}
}
