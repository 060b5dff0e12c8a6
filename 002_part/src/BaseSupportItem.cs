/*
 * Support item data with an ID, the stat field it affects and an effect amount; Consume spends one
 * unit and reports the item to player data.
 */
using UnityEngine;

public class BaseSupportItem : BaseItem {

	public enum ItemIDs {
		Generic,
		Rice1,
		Rice2,
		Rice3,
		
		MaxStock1,
		MaxStock2,
		MaxStock3,
		
		SkillEnergy1,
		SkillEnergy2,
		SkillEnergy3,
		RevivalStone
	}
	public ItemIDs ItemID = ItemIDs.Rice1;

	public enum SupportFields {
		HP,
		SP,
		WeaponCurrentStock,
		Passive
	}
	public SupportFields SupportField;
	public float EffectAmount;
	
	// Frequently used inner configs.
	public UISprite SprtIcon;

	public void Consume() {
		// Nothing changes when CurrentInStock is zero; otherwise both counters drop by one before
		// the package's item for this ItemID is passed on.
		if (this.CurrentInStock > 0) {
			this.Stock --;
			this.CurrentInStock --;

			GameObject itemConsumed = Util.utilizer.itemPackage.GetItem(this.ItemID);
			Util.utilizer.playerData.UpdatePlayerItems (itemConsumed, 0);
		}
	}
}
