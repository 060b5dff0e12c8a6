using UnityEngine;
using Xunit;
using static TestGame;

// The main menu's ways out: its screens (Profile, Shop, ShopNinja, Prepare) and popups (Options, Mailbox, Invite, the
// quest plus button's consumable shop), and Android's back key on them (Main.OnQuitGame).
public class NavigationTests
{
	static void BackAtMainMenu(TestGame game, string left)
	{
		Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu") && game.Host.Find(left + "(Clone)") == null, 5f), game.Show());
	}

	// The back key switches back from a screen that takes clicks; under a popup the main menu takes none, so it does
	// nothing there (and asks no exit question).
	[Fact]
	public void TheMainMenusButtonsOpenTheirScreensAndPopupsAndTheBackKeyReturnsFromTheScreensOnly()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.Do("tap BtnProfile");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Profile"), 5f), game.Show());
			Has(game.Show(), "[screen Profile]\n  TxtLevel: 1\n  TxtHp: 400\n  TxtBestScore: 0\n  TxtBestGoldRecord: 0\n  TxtBestKills: 0\n  TxtBossKills: 0\n  TxtQuestCount: 0\n  TxtCoin: 500\n  TxtDiamond: 5\n  buttons: BtnBack");
			game.Do("tap BtnBack");
			BackAtMainMenu(game, "Profile");

			foreach (string[] screen in new[] { new[] { "BtnProfile", "Profile" }, new[] { "BtnShop", "Shop" }, new[] { "BtnChangeNinja", "ShopNinja" }, new[] { "BtnStartQuest", "Prepare" } })
			{
				game.Do("tap " + screen[0]);
				Assert.True(game.Host.WaitUntil(() => game.CanClick(screen[1]), 5f), game.Show());
				game.Do("wait 1", "key Escape");
				BackAtMainMenu(game, screen[1]);
			}

			foreach (string[] popup in new[] { new[] { "BtnOptions", "pOptions", "BtnDone" }, new[] { "BtnMailbox", "pMailBox", "BtnBack" }, new[] { "BtnInvite", "pInvite", "BtnBack" }, new[] { "BtnPlus", "pConsumableShop", "BtnBack" } })
			{
				game.Do("tap " + popup[0], "wait 2");
				Has(game.Show(), "[popup " + popup[1] + "]");
				game.Do("key Escape", "wait 1");
				Has(game.Show(), "[popup " + popup[1] + "]");
				Assert.DoesNotContain("pGenericConfirm", game.Show());
				Assert.Equal("", game.Do("tap " + popup[2]));
				BackAtMainMenu(game, popup[1]);
			}
			Assert.False(game.Host.Ended);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
