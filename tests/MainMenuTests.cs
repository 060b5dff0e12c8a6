/*
 * Tests main menu features through TestGame. It covers quest scroll regeneration and its countdown
 * across restarts and time in the background, ranking tabs filled from a shared GameServerHost and
 * offline from the saved rank file, sending and sharing from ranking rows, the info bar's plus
 * buttons and Tapjoy points. Restart reads back only what was saved, so the tests pause before
 * restarting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu: quest timer, ranking, quests sent to friends, mailbox badge, top-ups and Tapjoy.
public class MainMenuTests
{
	// Seconds left on the quest countdown (TxtCounter, mm:ss).
	static int Countdown(TestGame game)
	{
		// "20:00" splits into 20 and 00, giving 20 × 60 + 0 = 1200.
		string[] mmss = game.Host.Find("TxtCounter").GetComponent<UILabel>().text.Split(':');
		return int.Parse(mmss[0]) * 60 + int.Parse(mmss[1]);
	}

	[Fact]
	public void AQuestScrollComesBackEvery1200SecondsUpToFiveAndItAndTheCountdownAreKeptAcrossARestart()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			// A saved game whose player has four quest scrolls left.
			game.SavedQuests(4);
			Assert.Contains("TxtQuestNum: 4/5", game.Show());

			game.Do("wait 300");
			// The 1200 s countdown after 300 s reads 900; the low end allows for frame timing.
			Assert.InRange(Countdown(game), 895, 900);
			game.Do("pause");
			// The restart reads back the countdown the pause saved.
			game.Restart();
			game.AtMainMenu();
			Assert.Contains("TxtQuestNum: 4/5", game.Show());
			// The wider range allows for time passing during the restart.
			Assert.InRange(Countdown(game), 880, 900);

			// One second past zero earns the fifth scroll; at the cap the counter rests at 20:00.
			game.Do("wait " + (Countdown(game) + 1));
			Assert.Contains("TxtQuestNum: 5/5\n  TxtCounter: 20:00", game.Show());
			game.Do("pause");	// the scroll it earned is saved with it
			game.Restart();
			game.AtMainMenu();
			Assert.Contains("TxtQuestNum: 5/5\n  TxtCounter: 20:00", game.Show());
			// 1300 s at the cap earns nothing more.
			game.Do("wait 1300");
			Assert.Contains("TxtQuestNum: 5/5\n  TxtCounter: 20:00", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// In the background no frame runs: coming back credits the time away, saved once the game has its own figures back
	// (it scrambles them in memory while away).
	[Fact]
	public void TimeAwayFromTheAppIsCreditedOnComingBackAndSavedWithThePlayersOwnFigures()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.SavedQuests(3);
			// 1300 s away covers one 1200 s interval: 3 + 1 = 4; the wait after resume lets a
			// frame run.
			game.Do("pause", "wait 1300", "resume", "wait 1");
			Assert.Contains("TxtQuestNum: 4/5", game.Show());
			int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
			// Coins 500 and diamonds 5 are unchanged, so the save holds the real figures, not
			// scrambled ones.
			Assert.Equal(new[] { 500, 5, 4 }, new[] { properties[1], properties[2], properties[8] });
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The ranking rows, top down: position, name and points.
	static List<string> Rows(TestGame game)
	{
		// Only active rows count, so rows hidden on another tab are left out.
		return EngineLoop.AllObjects().Where(go => go.name == "RankingListItem(Clone)" && go.activeInHierarchy)
			.Select(go => go.GetComponent<UserItem>()).Select(u => u.Position + " " + u.Name + " " + u.Score).ToList();
	}

	// The tap that reaches the send/share button of the ranking row of that player.
	internal static string SendButtonOf(TestGame game, string name)
	{
		List<GameObject> buttons = EngineLoop.AllObjects().FindAll(go => go.name == "BtnSend" && go.activeInHierarchy);
		// The index among active send buttons becomes 1-based to fit the "#n" tap form.
		int i = buttons.FindIndex(b => b.transform.parent.GetComponent<UserItem>().Name == name);
		Assert.True(i >= 0, "no ranking row of " + name);
		return "BtnSend#" + (i + 1);
	}

	[Fact]
	public void TheRankingTabsListThePlayersTheServerRanksWithTheBlankAvatarAndTheRankFileShowsThemNextTimeOffline()
	{
		using (GameServerHost server = new GameServerHost())
		using (FbPlayer kenji = new FbPlayer("fb_kenji", "Kenji"))
		using (FbPlayer aiko = new FbPlayer("fb_aiko", "Aiko", kenji))
		{
			kenji.Register(server);
			// A guest reaches the main menu once so the server also ranks a guest, who appears on
			// the world tab.
			using (TestGame guest = new TestGame(sharedServer: server)) guest.ToMainMenu();
			using (TestGame game = aiko.ConnectOnTitle(new TestGame(facebookPlayer: aiko.Path, sharedServer: server)))
			{
				game.Do("wait 3");
				Assert.Equal(new[] { "1 Aiko 0", "2 Kenji 0" }, Rows(game));
				Texture blank = Resources.Load<Texture2D>("Textures/avatar50");
				List<GameObject> avatars = EngineLoop.AllObjects().FindAll(go => go.name == "TexPlayerAvatar");
				Assert.Equal(2, avatars.Count);
				// Assert.Same requires each avatar to use the very texture object loaded from
				// Resources.
				Assert.All(avatars, go => Assert.Same(blank, go.GetComponent<UITexture>().material.mainTexture));

				game.Do("tap BtnArrowRight", "wait 3");
				Assert.Contains("RankingTitleWorld: Top World", game.Show());
				Assert.Equal(new[] { "1 Guest 0", "2 Aiko 0", "3 Kenji 0" }, Rows(game));
				game.Do("tap BtnArrowRight", "wait 3");
				Assert.Contains("RankingTitleAllTime: All Time", game.Show());
				Assert.Equal(3, Rows(game).Count);
				// Two left taps go from All Time back to Top Friends.
				game.Do("tap BtnArrowLeft", "wait 0.5", "tap BtnArrowLeft", "wait 3");
				Assert.Contains("RankingTitleLocal: Top Friends", game.Show());
				Assert.Equal(2, Rows(game).Count);

				Assert.Contains("\"top_friends\"", File.ReadAllText(Path.Combine(game.DataPath, "fb_aiko_rank")));
				Assert.Empty(EngineLoop.Exceptions);

				// Next time, without a connection (so without Facebook), the list comes from the file.
				game.Restart();
				game.ToTitle();
				// With the network off there is no Facebook login, so the rows can only come from
				// the rank file.
				game.Do("network off", "tap BtnStart");
				Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 10f));
				game.Do("wait 3");
				Assert.False(FB.IsLoggedIn);
				Assert.Equal(new[] { "1 Aiko 0", "2 Kenji 0" }, Rows(game));
				Assert.Empty(EngineLoop.Exceptions);
			}
		}
	}

	[Fact]
	public void SendingAQuestFromAFriendsRowShowsTheServersCoinsTurnsTheRowToWaitingAndReachesTheFriendsMailboxBadgeAndTheOwnRowSharesOnFacebook()
	{
		using (GameServerHost server = new GameServerHost())
		using (FbPlayer kenji = new FbPlayer("fb_kenji", "Kenji"))
		using (FbPlayer aiko = new FbPlayer("fb_aiko", "Aiko", kenji))
		{
			kenji.Register(server);
			using (TestGame game = aiko.ConnectOnTitle(new TestGame(facebookPlayer: aiko.Path, sharedServer: server)))
			{
				game.Do("wait 3");
				game.Do("tap " + SendButtonOf(game, "Kenji"), "wait 0.5");
				string screen = game.Show();
				// The server grants 100 coins: 500 + 100 = 600.
				Assert.Contains("TxtContent: Quest scroll sent! You got 100 coins.", screen);
				Assert.Contains("TxtCoin: 600", screen);
				Transform row = EngineLoop.AllObjects().Find(go => go.name == "RankingListItem(Clone)" && go.GetComponent<UserItem>().Name == "Kenji").transform;
				Assert.Equal(0, row.GetComponent<UserItem>().Type);
				Assert.True(row.Find("BtnSend/BgWait").gameObject.activeInHierarchy);
				// Type 0, the waiting background and the disabled collider keep the row from
				// sending again.
				Assert.False(row.Find("BtnSend").GetComponent<BoxCollider>().enabled);

				// The player's own row shares instead of sending.
				game.Do("tap " + SendButtonOf(game, "Aiko"), "wait 0.5");
				Assert.Contains("TxtContent: " + LanguageManager.Instance.GetTextValue("notice.share_success"), game.Show());
				Assert.Empty(EngineLoop.Exceptions);
			}
			// The friend's mailbox badge counts the quest the server holds for him.
			using (TestGame game = kenji.ConnectOnTitle(new TestGame(facebookPlayer: kenji.Path, sharedServer: server)))
				Assert.Contains("MailboxNotifNum: 1", game.Show());
		}
	}

	[Fact]
	public void TheInfoBarsPlusButtonsOpenTheConsumableShopOnItsDiamondAndCoinPages()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			// The wait gives the diamond page time to fill its prices.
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
		using (TestGame game = new TestGame().AtMainMenu())
		{
			// The third scroll pack costs more diamonds than the player has, which brings up the
			// not-enough notice.
			game.Do("tap BtnPlus", "wait 1", "tap ConsumableItem(Clone)#3", "wait 0.5");
			Assert.Contains("TxtContent: " + LanguageManager.Instance.GetTextValue("notice.not_enough_diamond"), game.Show());
			game.Do("tap BtnGetDiamondFree", "wait 0.5");
			Assert.True(TapjoyPlugin.OfferWallOpen);

			TapjoyPlugin.EarnTapPointsForTest(10);
			game.Do("wait 0.5");
			// 5 + 10 = 15, shown and saved at index 2.
			Assert.Contains("TxtDiamond: 15", game.Show());
			Assert.Equal(15, PlayerPrefsX.GetIntArray("PlayerProperties")[2]);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
