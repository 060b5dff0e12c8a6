using UnityEngine;
using Xunit;

// The ninja shop (the main menu's and Prepare's BtnChangeNinja) and the luxury shop.
public class ShopNinjaTests
{
	static void Has(string text, string part)
	{
		Assert.True(text.Contains(part), "missing \"" + part + "\" in:\n" + text);
	}

	// No button in the code opens the luxury shop (code-notes-B §3.14): the test switches to it by its screen id from
	// the shop, as the code's own switchScreen would, which is its only way in.
	[Fact]
	public void TheLuxuryShopSwitchedToByItsScreenIdOpensTheConsumableShopAndItsBackReturnsToTheShop()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ShopTests.ToShop(game);
			Util.utilizer.switchScreen(game.Host.Find("Shop(Clone)"), BasicScreen.ScreenID.LuxuryShop);
			Assert.True(game.Host.WaitUntil(() => game.CanClick("LuxuryShop"), 3f), game.Show());
			Assert.Null(game.Host.Find("Shop(Clone)"));

			game.Do("tap BtnDiamondShop", "wait 1");
			Has(game.Show(), "[popup pConsumableShop]");
			game.Do("tap pConsumableShop(Clone)/BtnBack", "wait 2");
			Assert.DoesNotContain("pConsumableShop", game.Show());

			game.Do("tap BtnBack", "wait 4");
			Assert.True(game.CanClick("Shop"), game.Show());
			Assert.Null(game.Host.Find("LuxuryShop(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
