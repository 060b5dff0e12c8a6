/*
 * Presents a scrollable grid from which the player picks a weapon or support item for one
 * equipment slot. Start waits half a second, fades in the panel, builds an info board and then
 * fills the grid one cell per frame from the player's data. Clicking a filled cell moves a single
 * shared highlight sprite onto it, shows its details and records it as LastClickedItem. Select
 * writes that choice into the in-use list at SlotIndex and switches screens, while Cancel returns
 * to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemChooser : BasicScreen {
	
	/// <summary>
	/// Index into the player's in-use weapon or item list that a choice replaces; for items a
	/// negative value means no slot is matched or updated.
	/// </summary>
	public int SlotIndex;
	public BaseItem.ItemTypes ShopItemType = BaseItem.ItemTypes.AllyWeapon;
	
	/// <summary>
	/// RowSize × ColumnSize is the minimum number of grid cells, and RowSize is also the multiple
	/// to which larger counts are padded.
	/// </summary>
	public int RowSize = 3;
	public int ColumnSize = 4;
	
	private GameObject sprtTitleItem, sprtTitleWeapon;
	private GameObject itemInfoBoard;
	public GameObject TxtNoContents;
	private GameObject grid;
	public GameObject LastClickedItem;
	
	private BetterList<GameObject> weaponList, itemList, ninjaList;
	private int lastClickIndex = 0;
	
	public GameObject ShopWeaponResource;
	public GameObject ShopItemResource;
	/// <summary>
	/// A single highlight sprite, created during grid setup and then reparented onto whichever cell
	/// is selected.
	/// </summary>
	private UISprite sprtSelectedBg;
	
	public GameObject ShopPanel;
	public GameObject BtnCancel, BtnSelect;
	
	#region Monobehaviors
	
	void Start(){
		Init();
		StartCoroutine(cStart());
	}
	
	/// <summary>
	/// setupWidgets runs before the delay so the right title is already showing when the panel
	/// fades in, and it finds sprtTitleItem, which loadResources needs.
	/// </summary>
	IEnumerator cStart(){
		setupWidgets();
		
		yield return new WaitForSeconds(0.5f);
		
		Util.utilizer.fadeInPanel(ShopPanel, Util.utilizer.defaultMovingTime / 2, 0);
		loadResources();
	}	

	private void setupWidgets() {
		
		UIEventListener.Get(BtnCancel.gameObject).onClick += OnCancelClick;
		UIEventListener.Get(BtnSelect.gameObject).onClick += OnSelectClick;
		
		sprtTitleItem = Util.utilizer.FindChildByName(transform, "SprtTitleItem").gameObject;
		sprtTitleWeapon = Util.utilizer.FindChildByName(transform, "SprtTitleWeapon").gameObject;
		
		switch(ShopItemType) {
		case BaseItem.ItemTypes.AllyWeapon:
			NGUITools.SetActive(sprtTitleWeapon, true);
			break;
		case BaseItem.ItemTypes.SupportItem:
			NGUITools.SetActive(sprtTitleItem, true);
			break;
		case BaseItem.ItemTypes.NinjaCharacter:
			break;
		}
	}

	private void loadResources() {
		
		// The info board is parented beside the title sprites, raised to y 375 and added to Panels
		// with the screen's other panels.
		itemInfoBoard = NGUITools.AddChild(sprtTitleItem.transform.parent.gameObject, 
		                   (GameObject)Resources.Load("Prefabs/Object/ItemInfoBoard"));
		itemInfoBoard.GetComponent<ItemInfoBoard>().ShopItemType = ShopItemType;
		itemInfoBoard.GetComponent<ItemInfoBoard>().SetupWidgets();
		
		Vector3 ibPos = itemInfoBoard.transform.localPosition;
		ibPos.y = 375.0f;
		itemInfoBoard.transform.localPosition = ibPos;
		Util.utilizer.fadeInPanel(itemInfoBoard, 0.1f, 0.1f);
		
		GetComponent<BasicScreen>().Panels.Add(itemInfoBoard);
		
		
		grid = Util.utilizer.FindChildByName(transform, "Grid").gameObject;
		
		// Prefabs assigned in the inspector are used as they are; Resources is loaded only when
		// the field is empty.
		switch(ShopItemType) {
		case BaseItem.ItemTypes.AllyWeapon:
			NGUITools.SetActive(sprtTitleWeapon, true);
			
			if(ShopWeaponResource == null) {
				ShopWeaponResource = (GameObject)Resources.Load("Prefabs/Object/ShopWeapon");
			}
			StartCoroutine(cSetupGridWeapons());
			break;
		case BaseItem.ItemTypes.SupportItem:
			NGUITools.SetActive(sprtTitleItem, true);
			
			if(ShopItemResource == null)
			{
				ShopItemResource = (GameObject)Resources.Load("Prefabs/Object/ShopItem");
			}
			StartCoroutine(cSetupGridItems());
			break;
		case BaseItem.ItemTypes.NinjaCharacter:
			break;
		}
	}

	
	IEnumerator cSetupGridWeapons() {
		
		// With no owned weapons only the empty message shows and no cells or handlers are created,
		// so LastClickedItem stays null and Select does nothing.
		if(Util.utilizer.playerData.PlayerWeapons.size < 1) {
			NGUITools.SetActive(TxtNoContents, true);
			yield break;
		}
		
		List<GameObject> weaponList = new List<GameObject>();
		for (int i = 0; i < Util.utilizer.playerData.PlayerWeapons.size; i++) {
			weaponList.Add(Util.utilizer.weaponPackage.GetWeapon(Util.utilizer.playerData.PlayerWeapons[i].ID, 
																BaseItem.ItemTypes.AllyWeapon));
		}
		

		weaponList.Sort(new WeaponListComparer());
		int numSlots = 0;
		
		// A short list still fills one full page, and a longer one is rounded up to whole rows.
		// With the defaults 3 and 4, 5 weapons give 12 cells, 13 weapons give 3 × CeilToInt(13/3)
		// = 15 cells, and exactly 12 give 3 × 4 = 12.
		if(((float) weaponList.Count / (float)(ColumnSize * RowSize)) < 1) {
			numSlots = ColumnSize * RowSize;
		} else {
			numSlots = RowSize * Mathf.CeilToInt(weaponList.Count / ((float)RowSize));
		}
		
		UISprite shopWeaponBg = Util.utilizer.FindChildByName(ShopWeaponResource.transform, "SprtBgNormal").GetComponent<UISprite>();

		// One cell is added per frame, with Reposition after each, so the grid fills in
		// progressively. Cells past the weapon count are blanks set up with null and get no click
		// handler.
		for (int i = 0; i < numSlots; i++) {
			GameObject shopWeapon = NGUITools.AddChild(grid, ShopWeaponResource);
			shopWeapon.AddComponent<UIDragScrollView>();
			if(i < weaponList.Count) {
				shopWeapon.GetComponent<BaseShopWeapon>().SetUp(weaponList[i]);
				// The cell holding the weapon already in this slot gets the highlight and is shown
				// on the info board. The highlight uses the cell background's sprite name with
				// "_s" appended and depth -1 so it sits behind the cell content.
				if(weaponList[i].GetComponent<BaseWeapon>().weaponId == Util.utilizer.playerData.WeaponsInUse[SlotIndex].ID) {
					sprtSelectedBg = NGUITools.AddWidget<UISprite>(shopWeapon);
					sprtSelectedBg.atlas = shopWeaponBg.atlas;
					sprtSelectedBg.spriteName = shopWeaponBg.spriteName + "_s";
					sprtSelectedBg.depth = -1;
					sprtSelectedBg.MakePixelPerfect();
					
					SetItemInfoBoard(shopWeapon, weaponList[i]);
				}
				
				UIEventListener.Get(shopWeapon.gameObject).onClick += OnGridWeaponClick;
			} else {
				shopWeapon.GetComponent<BaseShopWeapon>().SetUp(null);
			}
			grid.GetComponent<UIGrid>().Reposition();
			yield return null;
		}
	}
	
	IEnumerator cSetupGridItems() {
		
		if(Util.utilizer.playerData.PlayerItems.size < 1) {
			NGUITools.SetActive(TxtNoContents, true);
			yield break;
		}
		
		int numSlots = 0;
		
		// The cell count comes from the number of owned items, but the contents come from the
		// itemPackage.Items array by position; cells past that array's length are blank.
		if(((float)Util.utilizer.playerData.PlayerItems.size / (float)(ColumnSize * RowSize)) < 1) {
			numSlots = ColumnSize * RowSize;
		} else {
			numSlots = RowSize * Mathf.CeilToInt(Util.utilizer.playerData.PlayerItems.size / ((float)RowSize));
		}
		
		UISprite shopSupportItemBg = Util.utilizer.FindChildByName(ShopItemResource.transform, "SprtBgNormal").GetComponent<UISprite>();

		for (int i = 0; i < numSlots; i++) {
			GameObject shopItem = NGUITools.AddChild(grid, ShopItemResource);
			shopItem.AddComponent<UIDragScrollView>();
			// The highlight is always created on the first cell, then moved by cSetSelectedBgPos
			// to the cell matching the slot's current item, if one matches.
			if(i == 0) {
				sprtSelectedBg = NGUITools.AddWidget<UISprite>(shopItem);
				sprtSelectedBg.atlas = shopSupportItemBg.atlas;
				sprtSelectedBg.spriteName = shopSupportItemBg.spriteName + "_s";
				sprtSelectedBg.depth = -1;
				sprtSelectedBg.MakePixelPerfect();
			}
			if(i < Util.utilizer.itemPackage.Items.Length) {
				shopItem.GetComponent<BaseShopSupportItem>().SetUp(Util.utilizer.itemPackage.Items[i]);
				if(SlotIndex >= 0)
				{
					if(Util.utilizer.itemPackage.Items[i].GetComponent<BaseSupportItem>().ItemID == Util.utilizer.playerData.ItemsInUse[SlotIndex].ID)
					{
						StartCoroutine(cSetSelectedBgPos(shopItem));
						SetItemInfoBoard(shopItem, Util.utilizer.itemPackage.Items[i]);
					}
				}
				else if (i == 0) {
					SetItemInfoBoard(shopItem, Util.utilizer.itemPackage.Items[0]);
				}
				UIEventListener.Get(shopItem.gameObject).onClick += OnGridItemClick;
			} else {
				shopItem.GetComponent<BaseShopSupportItem>().SetUp(null);
			}
			grid.GetComponent<UIGrid>().Reposition();
			yield return null;
		}
	}

	
	#endregion 
	
	
	#region Purposing functions
	
	/// <summary>
	/// Does nothing until loadResources has created the board. For support items the Select button
	/// is enabled only when stock is above zero; for weapons it is left as it is.
	/// </summary>
	public void SetItemInfoBoard(GameObject item, GameObject derivedObject)
	{
		if(itemInfoBoard != null && itemInfoBoard.GetComponent<ItemInfoBoard>() != null) {
			LastClickedItem = item;
			itemInfoBoard.GetComponent<ItemInfoBoard>().SetItemInfoBoard(item, derivedObject, 0);
			if(item.GetComponent<BaseShopSupportItem>() != null) {
				if(item.GetComponent<BaseShopSupportItem>().SupportItem.GetComponent<BaseSupportItem>().Stock > 0)
					NGUITools.SetActive(BtnSelect, true);
				else
					NGUITools.SetActive(BtnSelect, false);
			}
		}
	}
	
	/// <summary>
	/// Only ever enables Select, for a last-clicked support item that has stock; LastClickedItem
	/// must already be set. It then persists the player properties through GameSettings.
	/// </summary>
	public void UpdateCoinInfo() {
		
		if(LastClickedItem.GetComponent<BaseShopSupportItem>() != null) {
			if(LastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem != null && 
				LastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem.GetComponent<BaseSupportItem>().Stock > 0) {
				NGUITools.SetActive(BtnSelect, true);
			}
		}
		GameSettings settings = Util.utilizer.GetComponent<GameSettings>();
		settings.SavePlayerProperties();
	}
	
	#endregion 
	
	
	#region UI Message Handlers
	
	private void OnGridWeaponClick(GameObject go) {
		
		if(CanClick) {
			// The highlight moves only for cells holding a weapon, but the info board is updated
			// either way.
			if(go.GetComponent<BaseShopWeapon>().Weapon != null){
				StartCoroutine(cSetSelectedBgPos(go));
			}
			SetItemInfoBoard(go, go.GetComponent<BaseShopWeapon>().Weapon);
		}
	}

	private void OnGridItemClick(GameObject go) {
		
		if (CanClick) {
			
			if(go.GetComponent<BaseShopSupportItem>().SupportItem != null) {
				StartCoroutine(cSetSelectedBgPos(go));
				
				if(go.GetComponent<BaseShopSupportItem>().SupportItem.GetComponent<BaseSupportItem>().Stock > 0)
					NGUITools.SetActive(BtnSelect, true);
				else
					NGUITools.SetActive(BtnSelect, false);
			}
			SetItemInfoBoard(go, go.GetComponent<BaseShopSupportItem>().SupportItem);
		}
	}
	
	IEnumerator cSetSelectedBgPos(GameObject go) {
		
		// Reparenting keeps the world position, so x and y are zeroed to centre the highlight on
		// the new cell while z is kept. MakePixelPerfect is called one frame after the move.
		if(sprtSelectedBg != null) {
			sprtSelectedBg.transform.parent = go.transform;
			Vector3 goPos = sprtSelectedBg.transform.localPosition;
			goPos.x = goPos.y = 0;
			sprtSelectedBg.transform.localPosition = goPos;
			
			yield return null;
			
			sprtSelectedBg.MakePixelPerfect();
		}
	}
	
	private void OnCancelClick(GameObject go){
		
		if(CanClick) {
			Util.utilizer.switchScreen(go, ScreenID.MainMenu, true, System.String.Empty, true);
		}
	}

	private void OnSelectClick(GameObject go){
		
		// Nothing is chosen until a cell is clicked when no cell matched the slot's current one.
		if (CanClick && LastClickedItem != null) {
			// Clearing CanClick blocks further clicks while the selection is applied and the
			// screen switches.
			CanClick = false;
			
			switch(ShopItemType) {
			case BaseItem.ItemTypes.AllyWeapon:
				onWeaponSelected(go);
				break;
			case BaseItem.ItemTypes.SupportItem:
				onItemSelected(go);
				break;
			case BaseItem.ItemTypes.NinjaCharacter:
				break;
			}
		}
	}

	
	void onWeaponSelected(GameObject go) {
		
		// The new entry carries only the weapon's ID and Level and replaces the entry at SlotIndex
		// through UpdateWeaponsInUse.
		PlayerWeapon playerWeapon = (PlayerWeapon)ScriptableObject.CreateInstance("PlayerWeapon");
		if(LastClickedItem.GetComponent<BaseShopWeapon>() != null) {
			playerWeapon.ID = LastClickedItem.GetComponent<BaseShopWeapon>().Weapon.GetComponent<BaseWeapon>().weaponId;
			playerWeapon.Level = LastClickedItem.GetComponent<BaseShopWeapon>().Weapon.GetComponent<BaseWeapon>().Level;
		
			Util.utilizer.playerData.UpdateWeaponsInUse((PlayerWeapon)Util.utilizer.playerData.WeaponsInUse[SlotIndex], playerWeapon);
			Util.utilizer.switchScreen(go, ScreenID.Generic, true, System.String.Empty, true);
		}
	}

	void onItemSelected(GameObject go) {
		
		PlayerItem playerItem = (PlayerItem)ScriptableObject.CreateInstance("PlayerItem");
		if(LastClickedItem.GetComponent<BaseShopSupportItem>() != null) {
			playerItem.ID = LastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem.GetComponent<BaseSupportItem>().ItemID;
			playerItem.CurrentInStock = LastClickedItem.GetComponent<BaseShopSupportItem>().SupportItem.GetComponent<BaseSupportItem>().Stock;
			
			// An item with no stock, or a chooser with no slot, changes nothing, but the screen
			// still switches to Generic.
			if(SlotIndex > -1 && playerItem.CurrentInStock > 0)
			{
				Util.utilizer.playerData.UpdateItemsInUse(Util.utilizer.playerData.ItemsInUse[SlotIndex], playerItem);
			}

			Util.utilizer.switchScreen(go, ScreenID.Generic, true, System.String.Empty, true);
		}
	}
	
	#endregion 
	
}
