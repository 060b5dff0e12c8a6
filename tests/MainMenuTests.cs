using System;
using UnityEngine;
using Xunit;

// The main menu: quest timer, ranking, quests sent to friends, mailbox badge, top-ups and Tapjoy.
public class MainMenuTests
{
	static TestGame AtMainMenu(TestGame game)
	{
		game.ToMainMenu();
		game.Do("tap BtnClose", "wait 1");
		return game;
	}

	// Seconds left on the quest countdown (TxtCounter, mm:ss).
	static int Countdown(TestGame game)
	{
		string[] mmss = game.Host.Find("TxtCounter").GetComponent<UILabel>().text.Split(':');
		return int.Parse(mmss[0]) * 60 + int.Parse(mmss[1]);
	}

	[Fact]
	public void AQuestScrollComesBackEvery1200SecondsUpToFiveAndTheCountdownIsKeptAcrossARestart()
	{
		using (TestGame game = AtMainMenu(new TestGame()))
		{
			// A saved game whose player has four quest scrolls left.
			int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
			properties[8] = 4;
			PlayerPrefsX.SetIntArray("PlayerProperties", properties);
			game.Restart();
			AtMainMenu(game);
			Assert.Contains("TxtQuestNum: 4/5", game.Show());

			game.Do("wait 300");
			Assert.InRange(Countdown(game), 895, 900);
			game.Do("pause");
			game.Restart();
			AtMainMenu(game);
			Assert.Contains("TxtQuestNum: 4/5", game.Show());
			Assert.InRange(Countdown(game), 880, 900);

			game.Do("wait " + (Countdown(game) + 1));
			Assert.Contains("TxtQuestNum: 5/5\n  TxtCounter: 20:00", game.Show());
			game.Do("wait 1300");
			Assert.Contains("TxtQuestNum: 5/5\n  TxtCounter: 20:00", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheInfoBarsPlusButtonsOpenTheConsumableShopOnItsDiamondAndCoinPages()
	{
		using (TestGame game = AtMainMenu(new TestGame()))
		{
			game.Do("tap BtnDiamondPlus", "wait 4");
			Assert.Contains("TxtUnitIcon: $0.99", game.Show());
			Assert.Equal(BaseItem.ItemTypes.Diamond, game.Host.Find("pConsumableShop(Clone)").GetComponent<ConsumableShop>().ShopType);
			game.Do("tap BtnBack", "wait 2");
			Assert.DoesNotContain("pConsumableShop", game.Show());

			game.Do("tap BtnCoinPlus", "wait 1");
			Assert.Contains("TxtItemNum: 5000\n  TxtItemCost: 5", game.Show());
			Assert.Equal(BaseItem.ItemTypes.Coin, game.Host.Find("pConsumableShop(Clone)").GetComponent<ConsumableShop>().ShopType);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TapjoyPointsEarnedFromTheNotEnoughDiamondNoticesOfferWallAreAddedOnTheServerAndShown()
	{
		using (TestGame game = AtMainMenu(new TestGame()))
		{
			game.Do("tap BtnPlus", "wait 1", "tap ConsumableItem(Clone)#3", "wait 0.5");
			Assert.Contains("TxtContent: " + LanguageManager.Instance.GetTextValue("notice.not_enough_diamond"), game.Show());
			game.Do("tap BtnGetDiamondFree", "wait 0.5");
			Assert.True(TapjoyPlugin.OfferWallOpen);

			TapjoyPlugin.EarnTapPointsForTest(10);
			game.Do("wait 0.5");
			Assert.Contains("TxtDiamond: 15", game.Show());
			Assert.Equal(15, PlayerPrefsX.GetIntArray("PlayerProperties")[2]);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
