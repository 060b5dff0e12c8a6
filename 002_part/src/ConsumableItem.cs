/*
 * Fills one shop entry's widgets from a cost, a quantity and an icon index, choosing the layout by
 * ItemType. Coin and diamond packs pick an avatar sprite named by a prefix plus the index. If the
 * atlas lacks that sprite, the index steps down until one is found. Both pack layouts also shift
 * the quantity label down by 50 each time they run.
 */
using UnityEngine;

public class ConsumableItem : MonoBehaviour {
	public UILabel TxtItemCost, TxtItemNum, TxtUnitIcon;
	public UISprite SprtAvatar, SprtUnitIcon;
	public GameObject SprtItemBg;
	
	public float ItemCost = 0;
	public int ItemNum = 0;
	
	public int Index = 0;
	
	public BaseItem.ItemTypes ItemType = BaseItem.ItemTypes.QuestScroll;
	
	/// <summary>
	/// Index is stored before dispatch. Quest scroll and coin costs are truncated to int, so 4.99
	/// becomes 4, while diamond packs keep the float for the price label. Any other ItemType leaves
	/// the widgets untouched.
	/// </summary>
	public void SetUp(float cost, int quantity, int avaIndex) {
		Index = avaIndex;
		
		switch (ItemType) {
		case BaseItem.ItemTypes.QuestScroll:
			setupQuestScrolls((int)cost, quantity);
			break;
		case BaseItem.ItemTypes.Coin:
			setupCoinPacks((int)cost, quantity, avaIndex);
			break;
		case BaseItem.ItemTypes.Diamond:
			setupDiamondPacks(cost, quantity, avaIndex);
			break;
		}
	}
	
	private void setupQuestScrolls(int cost, int quantity) {
		ItemCost = cost;
		ItemNum = quantity;
		
		NGUITools.SetActive(SprtAvatar.gameObject, true);
		NGUITools.SetActive(TxtItemCost.gameObject, true);
		NGUITools.SetActive(TxtItemNum.gameObject, true);
		NGUITools.SetActive(SprtUnitIcon.gameObject, true);
	
		TxtItemCost.text = cost.ToString();
		TxtItemNum.text = quantity.ToString();
	}
	
	private void setupCoinPacks(int cost, int quantity, int avaIndex) {
		ItemCost = cost;
		ItemNum = quantity;
		
		if (SprtAvatar.atlas.GetSprite("coin_item_" + avaIndex) == null) {
			// Get the highest level non-null sprite
			avaIndex = getHighestValueIcon(SprtAvatar.atlas, "coin_item_", avaIndex);
		}
		
		SprtAvatar.spriteName = "coin_item_" + avaIndex;
		SprtAvatar.MakePixelPerfect();
		
		NGUITools.SetActive(SprtAvatar.gameObject, true);
		NGUITools.SetActive(TxtItemCost.gameObject, true);
		NGUITools.SetActive(TxtItemNum.gameObject, true);
		NGUITools.SetActive(SprtUnitIcon.gameObject, true);
		NGUITools.SetActive(SprtItemBg.gameObject, true);
	
		TxtItemCost.text = cost.ToString();
		TxtItemNum.text = quantity.ToString();
		
		// Move the num coin text to the center
		TxtItemNum.transform.localPosition += new Vector3(0, -50, 0);
	}
	
	private void setupDiamondPacks(float cost, int quantity, int avaIndex) {
		ItemCost = cost;
		ItemNum = quantity;
		
		if (SprtAvatar.atlas.GetSprite("diamond_item_" + avaIndex) == null) {
			// Get the highest level non-null sprite
			avaIndex = getHighestValueIcon(SprtAvatar.atlas, "diamond_item_", avaIndex);
		}
		
		SprtAvatar.spriteName = "diamond_item_" + avaIndex;
		SprtAvatar.MakePixelPerfect();
		
		NGUITools.SetActive(SprtAvatar.gameObject, true);
		NGUITools.SetActive(TxtItemNum.gameObject, true);
		// Diamond packs show their price in TxtUnitIcon instead of TxtItemCost and SprtUnitIcon.
		NGUITools.SetActive(TxtUnitIcon.gameObject, true);
		NGUITools.SetActive(SprtItemBg.gameObject, true);
	
		// The label shift that follows is relative to the current position, so calling SetUp twice
		// on the same item moves the label 100 down, not 50.
		TxtItemNum.text = quantity.ToString();
		
		// Move the num coin text to the center
		TxtItemNum.transform.localPosition += new Vector3(0, -50, 0);
		
		// The price gets a dollar prefix and the float's default formatting, so 4.99 gives "$4.99"
		// and 5 gives "$5". That formatting depends on the current culture.
		TxtUnitIcon.text = "$" + cost.ToString();
	}
	
	
	/**
	 * Helper function for getting highest level non-null sprite.
	 * Usually happens when we previously have a deprecated item with an icon
	 * that doesn't exist anymore.
	 */
	private int getHighestValueIcon(UIAtlas atlas, string iconPrefix, int index) {
		// Walks downward one index per call. With sprites 0 to 3 and index 6, it checks 6, 5 and
		// 4, then returns 3. If nothing exists down to 0, it returns 0 even though that sprite is
		// missing as well.
		if (atlas.GetSprite(iconPrefix + index) == null) {
			if (index - 1 < 0) {
				return 0;
			}
			return getHighestValueIcon(atlas, iconPrefix, index - 1);
		} else {
			return index;
		}
	}

}
