/*
 * Walks the ninja shop's cycle, a diamond purchase, Select and Back, and the luxury shop's round
 * trip through the consumable shop. It checks the displayed text, the saved PlayerPrefs arrays and
 * which screen takes clicks.
 */
using UnityEngine;
using Xunit;
using static TestGame;

// The ninja shop (the main menu's and Prepare's BtnChangeNinja) and the luxury shop.
public class ShopNinjaTests
{
	/// <summary>
	/// Reads the sprite name of the character icon on the given screen's clone; the screen must
	/// already be loaded.
	/// </summary>
	static string Icon(TestGame game, string screen)
	{
		return game.Host.Find(screen + "(Clone)/SprtCharacterIcon").GetComponent<UISprite>().spriteName;
	}

	// Back and Select go back through switchScreen(Generic, true), whose getScreen loads the Battle view; Prepare shows
	// the icon.
	[Fact]
	public void PrevAndNextCycleTheNinjasBuyingOneSpendsTheDiamondsSelectMakesItThePlayersAndBackReturnsToTheScreenItCameFrom()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ShopTests.Earn(game, 5);	// 55 diamonds
			// BtnClose dismisses the main menu's news before the ninja shop button is tapped.
			game.Do("tap BtnClose", "wait 1", "tap BtnChangeNinja", "wait 3");
			string shop = game.Show();
			Has(shop, "[screen ShopNinja]\n  TxtDiamond: 55\n  TxtDesc: An apprentice ninja.\n  buttons: BtnBack BtnDiamondPlus BtnPrev BtnNext");
			game.Do("tap BtnNext", "wait 1");
			Has(game.Show(), "TxtDesc: A ninja with a nose for treasure. Earns extra coins.\n  TxtBonusStat1: +20\n  TxtCost: 50\n  buttons: BtnBack BtnDiamondPlus BtnPrev BtnNext BtnBuy");
			// Two more Nexts wrap back to the apprentice, so the cycle holds three ninjas.
			game.Do("tap BtnNext", "wait 1", "tap BtnNext", "wait 1");
			Has(game.Show(), "TxtDesc: An apprentice ninja.");
			game.Do("tap BtnPrev", "wait 1");
			Has(game.Show(), "TxtDesc: A fierce ninja. Deals extra damage.\n  TxtBonusStat1: +20\n  TxtCost: 80");
			// A second Prev reaches the treasure ninja. Buying it for 50 of the 55 diamonds leaves
			// 5 and adds its ID 1 after the apprentice's 0.
			game.Do("tap BtnPrev", "wait 1", "tap BtnBuy", "wait 1");
			Has(game.Show(), "[popup pGenericConfirm]\n  TxtMessage: ");
			game.Do("tap BtnConfirm", "wait 2");
			Assert.Equal(5, Util.utilizer.playerData.Diamond);
			Assert.Equal(new[] { 0, 1 }, PlayerPrefsX.GetIntArray("PlayerCharacterIDs"));
			Has(game.Show(), "TxtDiamond: 5\n  TxtDesc: A ninja with a nose for treasure. Earns extra coins.");
			Has(game.Show(), "buttons: BtnBack BtnDiamondPlus BtnPrev BtnNext BtnSelect");

			game.Do("tap BtnSelect", "wait 3");
			// Select saves the chosen ID alone as CharacterID, and the main menu's icon follows
			// it.
			Assert.Equal(new[] { 1 }, PlayerPrefsX.GetIntArray("CharacterID"));
			Assert.True(game.CanClick("MainMenu"), game.Show());
			Assert.Equal("icon_takara", Icon(game, "MainMenu"));

			game.Do("tap BtnStartQuest", "wait 3");
			Assert.Equal("icon_takara", Icon(game, "Prepare"));
			game.Do("tap BtnChangeNinja", "wait 3", "tap BtnBack", "wait 3");
			Assert.True(game.CanClick("Prepare"), game.Show());
			Assert.Null(game.Host.Find("ShopNinja(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheShopsLuxuryButtonOpensTheLuxuryShopWhichOpensTheConsumableShopAndItsBackReturnsToTheShop()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ShopTests.ToShop(game);
			game.Do("tap BtnLuxuryShop");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("LuxuryShop"), 3f), game.Show());
			Assert.Null(game.Host.Find("Shop(Clone)"));

			game.Do("tap BtnDiamondShop", "wait 1");
			Has(game.Show(), "[popup pConsumableShop]");
			// The path picks the popup's own Back, since the luxury shop has a BtnBack too.
			game.Do("tap pConsumableShop(Clone)/BtnBack", "wait 2");
			Assert.DoesNotContain("pConsumableShop", game.Show());

			game.Do("tap BtnBack", "wait 4");
			Assert.True(game.CanClick("Shop"), game.Show());
			Assert.Null(game.Host.Find("LuxuryShop(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
