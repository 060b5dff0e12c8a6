/*
 * Exercises the shop screen from the main menu: browsing sub-shops and tabs, buying weapons for
 * coins or diamonds, powering up, resetting bonus stats, the unlock popup, and buying support
 * items by quantity. Earn and ToShop are shared with the other test classes; they bring the player
 * to a known coin and diamond count and into a clickable shop. Tap, Board and Stars read the
 * results. Checks compare the shown text with the expected figures and with PlayerPrefs arrays,
 * whose entries line up by position with the owned weapons or items.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// The shop (main menu's BtnShop): its sub-shops and tabs, buying, powering up, resetting and unlocking weapons, and
// buying support items, against the server stand-in's table.
public class ShopTests
{
	/// <summary>Options' coin button (+1000 coins, +10 diamonds a tap), synced to the server by Done: the game's own way
	/// to get more than a new player's 500 coins and 5 diamonds.</summary>
	internal static void Earn(TestGame game, int taps)
	{
		game.Do("tap BtnOptions", "wait 1");
		// Each tap adds 1000 coins and 10 diamonds, so three taps give a new player 3500 coins and
		// 35 diamonds.
		for (int i = 0; i < taps; i++) game.Do("tap BtnCoinPlus");
		Assert.Equal("", game.Do("tap BtnDone", "wait 2"));
	}

	/// <summary>From the main menu (its news closed) into the shop, once its weapon grid is filled.</summary>
	internal static void ToShop(TestGame game)
	{
		// The news board, when showing, is closed first; the shop then gets a fixed 4 s before it
		// must take clicks.
		if (game.Host.Find("pNoticeBoard(Clone)") != null) game.Do("tap BtnClose", "wait 1");
		Assert.Equal("", game.Do("tap BtnShop", "wait 4"));
		Assert.True(game.CanClick("Shop"), game.Show());
	}

	static void Tap(TestGame game, string name, float seconds = 1f)
	{
		// Do's reply must be empty for both the tap and the wait.
		Assert.Equal("", game.Do("tap " + name, "wait " + seconds));
	}

	static string Board(TestGame game)
	{
		// Keeps only the lines of Show that begin with two spaces and TxtItem, the info board's
		// fields, in their order.
		return string.Join("\n", game.Show().Split('\n').Where(l => l.StartsWith("  TxtItem")));
	}

	static int Stars(TestGame game)
	{
		// Counts only the star sprites active in the hierarchy, so a weapon's rank shows as its
		// number of lit stars.
		return game.Host.Find("ItemInfoBoard(Clone)/GridStars").GetComponentsInChildren<UISprite>().Count(s => s.gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheSubShopsAndTabsListTheirItemsACellFillsTheBoardAndTheTabAndRateTutorialsShowOnce()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ToShop(game);
			string shop = game.Show();
			Has(shop, "TxtCoin: 500\n  TxtLevel: 1\n  TxtCoin: 7000\n  TxtCoin: 12000\n  TxtCoin: 22000");	// Shuriken owned, then the three for sale
			Has(shop, "TxtItemName: [EDE8AF]Shuriken[-]\n  TxtItemEffect: 10\n  TxtItemOwnedQuantity: 30\n  TxtItemLevel: 1");
			Has(shop, "BtnUpgrade");
			Assert.DoesNotContain("BtnBuy", shop);
			// The weapon types tutorial shows on the first visit, and its done flag is already
			// set.
			Has(shop, "[info pFloatingInfoPad]\n  TxtName: Weapon Types");
			Assert.True(PlayerPrefsX.GetBool("TutShopWeaponDone", false));

			Tap(game, "BtnKunaiShop", 2);
			Tap(game, "ShopWeapon(Clone)#1");
			shop = game.Show();
			Has(shop, "TxtCoin: 1500\n  TxtCoin: 6000");
			Assert.Equal("  TxtItemName: [EDE8AF]Kunai[-]\n  TxtItemEffect: 15\n  TxtItemOwnedQuantity: 20\n  TxtItemDesc: A throwing knife that hits hard.", Board(game));
			Has(shop, "BtnBuy");
			Assert.Equal(0, Stars(game));

			Tap(game, "BtnMiscShop", 2);
			Has(game.Show(), "TxtCoin: 8000\n  TxtCoin: 15000");

			Tap(game, "BtnShopEvent", 3);
			shop = game.Show();
			Has(shop, "TxtDiamond: 5\n  TxtCost: 10\n  TxtCost: 15\n  TxtUnlockLevel: 5");
			Has(shop, "TxtItemName: [36FF24]Shuriken ★[-]\n  TxtItemEffect: 12+2\n  TxtItemOwnedQuantity: 35\n  TxtItemDesc: Bonus stats are revealed when you buy it.");
			Assert.Equal(1, Stars(game));
			Has(shop, "[info pFloatingInfoPad]\n  TxtName: Weapon Rank");
			Assert.False(PlayerPrefsX.GetBool("TutWeaponRateDone", false));
			Tap(game, "pFloatingInfoPad(Clone)");	// it stays until tapped
			Assert.True(PlayerPrefsX.GetBool("TutWeaponRateDone", false));
			Tap(game, "ShopEventItem(Clone)#3");
			Has(game.Show(), "TxtItemDesc: Unlocks at level 5.");
			Has(game.Show(), "BtnUnlock");
			Assert.Equal(2, Stars(game));

			Tap(game, "BtnShopItem", 3);
			shop = game.Show();
			// A new player owns none of the ten support items.
			Assert.Equal(10, shop.Split('\n').Count(l => l == "  TxtCurrentInStock: 0"));
			Assert.Equal("  TxtItemName: [EDE8AF]Small Rice Ball[-]\n  TxtItemEffect: +25\n  TxtItemOwnedQuantity: 0\n  TxtItemDesc: Restores a little HP.\n  TxtItemCost: 100", Board(game));
			Has(shop, "BtnBuy");

			Tap(game, "BtnBack", 2);
			// Back and a second visit to the event tab check that the rank tutorial, once tapped
			// away, does not show again.
			ToShop(game);
			Tap(game, "BtnShopEvent", 3);
			Assert.DoesNotContain("pFloatingInfoPad", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void BuyingAWeaponSpendsWhatTheServerAnswersOwnsItAtLevelOneWithItsBonusStatsAndSavesItButNotWithTooLittleCoin()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Earn(game, 1);	// 1500 coins, 15 diamonds
			ToShop(game);

			Tap(game, "ShopWeapon(Clone)#2");	// ShurikenIce, 7000 coins
			Tap(game, "BtnBuy");
			Has(game.Show(), "[popup pWeaponPurchase]\n  TxtName: Ice Shuriken\n  TxtLevel: 1\n  TxtDamage: 14\n  TxtMaxUse: 25");
			Tap(game, "BtnConfirm", 0.3f);
			// Ice Shuriken costs 7000 of the 1500 coins, so the purchase is refused, and Cancel
			// leaves the owned IDs and coins as they were.
			Has(game.Show(), "TxtContent: Not enough coins.");
			Tap(game, "BtnCancel");
			Assert.Equal(new[] { 0 }, PlayerPrefsX.GetIntArray("PlayerWeaponIDs"));
			Assert.Equal(1500, Util.utilizer.playerData.Coin);

			Tap(game, "BtnKunaiShop", 2);
			Tap(game, "ShopWeapon(Clone)#1");	// Kunai, 1500 coins
			Tap(game, "BtnBuy");
			// Kunai at 1500 spends all the coins and is saved as ID 2 at level 1, after the
			// Shuriken.
			Tap(game, "BtnConfirm", 2);
			string shop = game.Show();
			Assert.DoesNotContain("pWeaponPurchase", shop);
			Has(shop, "TxtCoin: 0\n  TxtLevel: 1\n  TxtCoin: 6000");	// the cell shows the level now
			Has(shop, "TxtItemLevel: 1");
			Has(shop, "BtnUpgrade");
			Assert.Equal(new[] { 0, 2 }, PlayerPrefsX.GetIntArray("PlayerWeaponIDs"));
			Assert.Equal(new[] { 1, 1 }, PlayerPrefsX.GetIntArray("PlayerWeaponLevels"));

			Tap(game, "BtnShopEvent", 3);
			Tap(game, "BtnBuy");	// Shuriken1, 10 diamonds, one star
			Tap(game, "BtnConfirm", 2);
			Assert.Equal(5, Util.utilizer.playerData.Diamond);
			BaseWeapon bought = Util.utilizer.weaponPackage.GetWeapon(BaseWeapon.WeaponID.Shuriken1, BaseItem.ItemTypes.AllyWeapon).GetComponent<BaseWeapon>();
			Assert.True(bought.PlayerOwned);
			// At least one bonus stat must be nonzero.
			Assert.NotEqual(0, bought.BonusStats.Sum(b => b == 0 ? 0 : 1));
			Has(game.Show(), "TxtDiamond: 5");
			Assert.Equal(new[] { 0, 2, 41 }, PlayerPrefsX.GetIntArray("PlayerWeaponIDs"));
			// Each owned weapon's bonus stats are stored as one comma-joined string with a
			// trailing comma, at the weapon's index in PlayerWeaponIDs.
			Assert.Equal(string.Join(",", bought.BonusStats) + ",", PlayerPrefsX.GetStringArray("PlayerWeaponStats")[2]);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void PowerUpPreviewsTheNextLevelAndItsPriceAndConfirmingRaisesTheLevelAndSavesIt()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ToShop(game);
			Tap(game, "BtnUpgrade");
			Has(game.Show(), "[popup pPowerupWeapon]\n  TxtLevel: 1\n  TxtDmg: 10\n  TxtMaxNum: 30\n  TxtLevel: 2\n  TxtDmg: 14\n  TxtMaxNum: 30\n  TxtUpgradePrice: 150");
			// Confirming takes the 150 price from 500 coins, leaving 350, and Shuriken's damage
			// goes from 10 to 14.
			Tap(game, "BtnConfirm", 2);
			string shop = game.Show();
			Assert.DoesNotContain("pPowerupWeapon", shop);
			Has(shop, "TxtCoin: 350\n  TxtLevel: 2");
			Has(shop, "TxtItemEffect: 14\n  TxtItemOwnedQuantity: 30\n  TxtItemLevel: 2");
			Assert.Equal(new[] { 2 }, PlayerPrefsX.GetIntArray("PlayerWeaponLevels"));
			Assert.Equal(2, Util.utilizer.weaponPackage.GetWeapon(BaseWeapon.WeaponID.Shuriken, BaseItem.ItemTypes.AllyWeapon).GetComponent<BaseWeapon>().Level);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ResettingAWeaponChargesItsCostInThousandsOfCoinsAndStoresAndShowsTheNewBonusStats()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Earn(game, 10);	// 10500 coins, 105 diamonds
			ToShop(game);
			Tap(game, "BtnShopEvent", 3);
			Tap(game, "BtnBuy");	// Shuriken1, 10 diamonds
			Tap(game, "BtnConfirm", 2);
			BaseWeapon weapon = Util.utilizer.weaponPackage.GetWeapon(BaseWeapon.WeaponID.Shuriken1, BaseItem.ItemTypes.AllyWeapon).GetComponent<BaseWeapon>();
			// A copy is kept so that the later comparison still holds the old values if the array
			// is changed in place.
			int[] before = (int[])weapon.BonusStats.Clone();

			Tap(game, "BtnReset");
			Has(game.Show(), "[popup pWeaponReset]\n  TxtCoin: 10500");
			Has(game.Show(), "TxtCost: 10000");
			Tap(game, "BtnConfirm");
			Has(game.Show(), "[popup pGenericConfirm]");
			// The reset asks twice; the second BtnConfirm belongs to the generic confirmation,
			// above the reset popup's own.
			Tap(game, "BtnConfirm#2", 2);
			// 10500 coins less the 10000 cost leave 500.
			Assert.Equal(500, Util.utilizer.playerData.Coin);
			Has(game.Show(), "[popup pWeaponReset]\n  TxtCoin: 500");
			Assert.NotEqual(before, weapon.BonusStats);
			// Index 1 is Shuriken1, the second owned weapon after the Shuriken.
			Assert.Equal(string.Join(",", weapon.BonusStats) + ",", PlayerPrefsX.GetStringArray("PlayerWeaponStats")[1]);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void AWeaponAboveThePlayersLevelShowsUnlockWhosePopupTellsTheLevelAndCloses()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ToShop(game);
			Tap(game, "BtnShopEvent", 3);
			Tap(game, "ShopEventItem(Clone)#3");	// KunaiExplode21, level 5
			// The player is at level 1, so this weapon offers Unlock instead of Buy.
			Tap(game, "BtnUnlock");
			Has(game.Show(), "[popup pWeaponUnlock]\n  TxtName: Exploding Kunai II ★★\n  TxtDesc: Unlocks at level 5.");
			Tap(game, "BtnConfirm", 2);
			Assert.DoesNotContain("pWeaponUnlock", game.Show());
			Assert.True(game.CanClick("Shop"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void SupportItemsAreBoughtByTheQuantityForCoinsOrDiamondsAndTheirStockIsSaved()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ToShop(game);
			Tap(game, "BtnShopItem", 3);
			Tap(game, "BtnBuy");	// Rice1, 100 coins
			Tap(game, "BtnPlus", 0);
			Tap(game, "BtnPlus", 0.1f);
			// Two Plus taps raise the quantity from 1 to 3.
			Has(game.Show(), "[popup pGenericConfirm]\n  TxtMessage: How many do you want to buy?\n  QuantityOnSelector: 3");
			Tap(game, "BtnConfirm", 2);
			// Three at 100 coins each take 300 of the 500.
			Has(game.Show(), "TxtCoin: 200\n  TxtCurrentInStock: 3");
			Has(game.Show(), "TxtItemOwnedQuantity: 3");

			Tap(game, "ShopItem(Clone)#10");	// RevivalStone, 2 diamonds
			Tap(game, "BtnBuy");
			Tap(game, "BtnPlus", 0);
			Tap(game, "BtnPlus", 0.1f);	// 5 diamonds buy at most 2
			Tap(game, "BtnConfirm", 2);
			// Two Revival Stones at 2 diamonds each take 4 of the 5.
			Has(game.Show(), "TxtDiamond: 1");
			// Stock is indexed by item, with Rice1 first and RevivalStone tenth; the in-use list
			// holds 1 and 10 for the two items bought.
			Assert.Equal(new[] { 3, 0, 0, 0, 0, 0, 0, 0, 0, 2 }, PlayerPrefsX.GetIntArray("PlayerItemStock"));
			Assert.Equal(new[] { 1, 10 }, PlayerPrefsX.GetIntArray("PlayerItemsInUse"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
	// A saved game with four items in stock and one in use: a purchase fills the free slots from the stock, up to the three.
	[Fact]
	public void APurchaseFillsTheFreeItemSlotsFromTheStockButNoMoreThanThree()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			// The prefs are written between two main-menu visits and take effect through the
			// restart that follows.
			PlayerPrefsX.SetIntArray("PlayerItemStock", new[] { 1, 1, 1, 1, 0, 0, 0, 0, 0, 0 });
			PlayerPrefsX.SetIntArray("PlayerItemsInUse", new[] { 1 });
			game.Restart();
			game.ToMainMenu();
			ToShop(game);
			Tap(game, "BtnShopItem", 3);
			Tap(game, "BtnBuy");	// Rice1
			Tap(game, "BtnConfirm", 2);
			// With item 1 already in use, the purchase adds items 2 and 3 from the stock, and the
			// fourth stocked item stays out of the three slots.
			Assert.Equal(new[] { 1, 2, 3 }, PlayerPrefsX.GetIntArray("PlayerItemsInUse"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
