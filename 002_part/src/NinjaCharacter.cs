/*
 * Describes a playable ninja as a BaseItem: which of three ninjas it is, its percentage bonuses,
 * and its shop and battle sprites.
 */
using UnityEngine;

public class NinjaCharacter : BaseItem {
	public enum NinjaIDs {
		Minarai,
		Takara,
		Kogeki
	}
	public NinjaIDs NinjaID;

	public float AddHpPercentage;
	public float AddAttackPercentage;
	public float AddCoinPercentage;
	public float AddExpPercentage;
	public float AddDiamondRatePercentage;

	public void Activate () {
	}

	// It's time for UI display.
	public UISprite SprtName;
	public UISprite SprtIconInShop;
	public UISprite SprtIconInBattle;
}
