/*
 * Drives the consumable shop opened from the info bar's plus buttons. It covers a quest scroll
 * pack paid with diamonds, a coin pack, diamond packs through in-app billing (cancelled, or paid
 * and then refused) and free diamonds from the Tapjoy offer wall. Each test checks both the screen
 * and the saved PlayerProperties array, where index 1 holds coins, 2 diamonds and 8 quest scrolls.
 * Every page is opened through Open, so no tap lands before the shop reports CanClick.
 */
using UnityEngine;
using Xunit;

// The consumable shop (pConsumableShop): quest scrolls, coin packs, diamond packs through the billing stand-in, free diamonds.
public class ConsumableShopTests
{
	// Opens a page of the shop and waits for its packs to take taps.
	static void Open(TestGame game, string button)
	{
		game.Do("tap " + button);
		// The clone is null-checked first because the shop is not there as soon as the tap is
		// made; the screen dump is the failure message if it never becomes clickable.
		Assert.True(game.Host.WaitUntil(() => game.Host.Find("pConsumableShop(Clone)") != null && game.Host.Find("pConsumableShop(Clone)").GetComponent<ConsumableShop>().CanClick, 5f), game.Show());
	}

	[Fact]
	public void AQuestScrollPackSpendsItsDiamondsOnTheServerAndAddsTheScrollsWhichAreSaved()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			Open(game, "BtnPlus");
			// "#1" picks the first object of that name, here the shop's first pack.
			game.Do("tap ConsumableItem(Clone)#1", "wait 1");
			Assert.Contains("TxtMessage: Buy 2 quest scrolls?", game.Show());
			game.Do("tap BtnConfirm", "wait 2");

			string screen = game.Show();
			// A bought pack can take the count past the cap of 5: 7 is the earlier count plus the
			// pack's 2.
			Assert.Contains("TxtQuestNum: 7/5", screen);
			Assert.Contains("TxtDiamond: 4", screen);
			Assert.DoesNotContain("pConsumableShop", screen);
			// Index 8 of the saved array is the quest scroll count, so the purchase must also
			// reach the save.
			Assert.Equal(7, PlayerPrefsX.GetIntArray("PlayerProperties")[8]);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ACoinPackIsBoughtOnTheServerWhoseAnswerSetsCoinsAndDiamonds()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			Open(game, "BtnCoinPlus");
			game.Do("tap ConsumableItem(Clone)#1", "wait 1", "tap BtnConfirm", "wait 2");

			// The server's answer replaces coins and diamonds outright: the 5 diamonds from the
			// start (see the 5 checked below) drop to 0.
			Assert.Contains("[infobar InfoBar]\n  TxtLevel: 1\n  TxtCoin: 5500\n  TxtDiamond: 0", game.Show());
			Assert.Equal(new[] { 5500, 0 }, new[] { PlayerPrefsX.GetIntArray("PlayerProperties")[1], PlayerPrefsX.GetIntArray("PlayerProperties")[2] });
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void AnUnpaidDiamondPackAddsNothingAndShowsTheCancelledNotice()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			Open(game, "BtnDiamondPlus");
			// Pause and resume take the app to the purchase flow and back; with no payment marked,
			// the purchase returns cancelled.
			game.Do("tap ConsumableItem(Clone)#1", "pause", "resume", "wait 0.5");

			string screen = game.Show();
			Assert.Contains("TxtContent: " + LanguageManager.Instance.GetTextValue("notice.purchase_cancel"), screen);
			// A cancel must not be reported as the server refusal that the paid case below shows.
			Assert.DoesNotContain(LanguageManager.Instance.GetTextValue("Server_error_05"), screen);
			Assert.Equal(5, Util.utilizer.playerData.Diamond);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void APaidDiamondPackIsVerifiedWithTheServerWhichRefusesItSoNoDiamondsAreAdded()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			Open(game, "BtnDiamondPlus");
			game.Do("tap ConsumableItem(Clone)#2");
			// The second pack's product is marked paid before the app resumes, so the return goes
			// on to the server check.
			AndroidInAppPurchaseManager.instance.MarkPaidForTest("diamond15");
			// The shop closes as the answer comes: its notice shows while the shop fades out.
			game.Do("pause", "resume", "wait 0.1");

			string screen = game.Show();
			Assert.Contains("TxtContent: " + LanguageManager.Instance.GetTextValue("Server_error_05"), screen);
			// The refusal leaves the starting 5 diamonds untouched.
			Assert.Equal(5, Util.utilizer.playerData.Diamond);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheOfferWallClosesOnTheBackKeyAndItsPointsAreCreditedOnceThenTheShopTakesTaps()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			Open(game, "BtnDiamondPlus");
			game.Do("tap BtnGetDiamondFree", "wait 1");
			Assert.Contains("[offer wall open]", game.Show());
			// Three points are earned while the wall is open; the Escape key then closes it.
			TapjoyPlugin.EarnTapPointsForTest(3);
			game.Do("key Escape", "wait 2");

			string screen = game.Show();
			Assert.DoesNotContain("[offer wall open]", screen);
			// The points are credited once: 5 + 3 = 8, on screen and in the save.
			Assert.Contains("TxtDiamond: 8", screen);
			Assert.Equal(8, PlayerPrefsX.GetIntArray("PlayerProperties")[2]);
			game.Do("tap BtnBack");
			// The shop closing on BtnBack shows that it takes taps again after the wall.
			Assert.True(game.Host.WaitUntil(() => game.Host.Find("pConsumableShop(Clone)") == null, 5f), game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
