/*
 * Tests of the Facebook link, the mailbox, invites and news. Each test drives a TestGame with
 * typed commands, then checks the screen dump, GameSettings and the PlayerPrefs save. FbPlayer
 * writes a temporary JSON file that a TestGame reads as its local Facebook player, so deleting or
 * overwriting that file between restarts changes what the next login sees. Tests that need several
 * devices pass one GameServerHost to each of them, so that what a friend sends reaches another
 * player's mailbox.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// A local Facebook player for the start's facebookPlayer setting: a JSON file, deleted with this.
public sealed class FbPlayer : IDisposable
{
	public readonly string Id, Name, Path;

	/// <summary>
	/// Only the Id and Name of each friend are used; their own JSON files are not read.
	/// </summary>
	public FbPlayer(string id, string name, params FbPlayer[] friends) : this(id, name, friends.Select(f => (f.Id, f.Name)).ToArray()) { }

	public FbPlayer(string id, string name, (string id, string name)[] friends)
	{
		Id = id;
		Name = name;
		// Each instance gets a fresh GUID file name, so two players with the same id (fb_kenji
		// appears in several tests) never share a file.
		Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fb-player-" + Guid.NewGuid().ToString("N") + ".json");
		// The anonymous type's property names become the JSON keys, and each friend's picture URL
		// is built from its id.
		File.WriteAllText(Path, JsonSerializer.Serialize(new
		{
			id, name, picture = "http://images.example/" + id + ".png",
			friends = friends.Select(f => new { f.id, f.name, picture = "http://images.example/" + f.id + ".png" })
		}));
	}

	/// <summary>A device with this player set connects with Facebook on the title and goes on to the main menu.</summary>
	public TestGame ConnectOnTitle(TestGame game)
	{
		game.ToTitle();
		// Do joins only non-empty outputs, so an empty string means the tap printed nothing.
		Assert.Equal("", game.Do("tap BtnConnectFB"));
		// The main menu can take up to 15 s to accept clicks after the login; on a timeout the
		// screen dump becomes the failure message.
		Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 15f), game.Show());
		// Closes the news board that opens on the main menu, as the last test shows.
		game.Do("tap BtnClose", "wait 1");
		return game;
	}

	/// <summary>The player connects once on a device of their own, so the server knows them.</summary>
	public void Register(GameServerHost server)
	{
		// The device is disposed at once, but it does not own the shared server, so the server
		// keeps the player's record.
		using (TestGame game = new TestGame(facebookPlayer: Path, sharedServer: server)) ConnectOnTitle(game);
	}

	public void Dispose() { File.Delete(Path); }
}

// Facebook link, mailbox, invites and news.
public class SocialTests
{
	static string PlayerID() { return Util.utilizer.GetComponent<GameSettings>().GetPlayerID(); }

	[Fact]
	public void ConnectingWithFacebookOnTheTitleOrTheMainMenuMakesTheGuestThatPlayerAndKeepsTheFriends()
	{
		using (FbPlayer aiko = new FbPlayer("fb_aiko", "Aiko"))
		using (FbPlayer kenji = new FbPlayer("fb_kenji", "Kenji", aiko))
		{
			// ConnectOnTitle returns the game it was given, so the using still disposes it.
			using (TestGame game = kenji.ConnectOnTitle(new TestGame(facebookPlayer: kenji.Path)))
			{
				Assert.Equal("fb_kenji", PlayerID());
				Assert.Equal("Kenji", Util.utilizer.GetComponent<GameSettings>().GetPlayerName());
				Assert.Equal(new[] { "fb_aiko" }, FBManager.inst.ListFriendFB.Select(f => f.ID));
				Assert.DoesNotContain("BtnConnectFB", game.Show());
				Assert.Empty(EngineLoop.Exceptions);
			}
			// A second device starts as a guest and links Aiko from the main menu, not from the
			// title.
			using (TestGame game = new TestGame(facebookPlayer: aiko.Path).ToMainMenu())
			{
				game.Do("tap BtnClose", "wait 1", "tap BtnConnectFB", "wait 0.5");
				// Half a second after the tap, the guest id must not have drawn a server error;
				// the following 2.5 s let the login finish.
				Assert.DoesNotContain(LanguageManager.Instance.GetTextValue("Server_error_04"), game.Show());	// the guest id still answers
				game.Do("wait 2.5");
				Assert.Equal("fb_aiko", PlayerID());
				string screen = game.Show();
				Assert.DoesNotContain("BtnConnectFB", screen);
				Assert.Contains("TxtPlayerName: Aiko", screen);
				Assert.Empty(EngineLoop.Exceptions);
			}
		}
	}

	[Fact]
	public void WithoutALocalFacebookPlayerTheLoginIsCancelledAndTheScreensStayUsable()
	{
		// With no facebookPlayer there is no local player, so every connect attempt here ends in
		// the cancel notice.
		using (TestGame game = new TestGame().ToTitle())
		{
			string cancelled = "TxtContent: " + LanguageManager.Instance.GetTextValue("notice.facebookcancel");
			game.Do("tap BtnConnectFB", "wait 0.5");
			Assert.Contains(cancelled, game.Show());
			game.Do("tap BtnStart");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 10f));
			game.Do("tap BtnClose", "wait 1", "tap BtnConnectFB", "wait 0.5");
			Assert.Contains(cancelled, game.Show());
			game.Do("tap BtnArrowRight", "wait 0.5");
			Assert.Contains("RankingTitleWorld: Top World", game.Show());
			// Searching with an empty friend list only has to leave no exception.
			game.Do("tap BtnInvite", "wait 2", "tap BtnSearch", "wait 1");	// no friends to search
			Assert.Empty(EngineLoop.Exceptions);
			Assert.StartsWith("Me_", PlayerID());
		}
	}

	[Fact]
	public void ALinkedPlayerWhoseFacebookLoginIsCancelledKeepsAUsableTitle()
	{
		using (FbPlayer kenji = new FbPlayer("fb_kenji", "Kenji"))
		using (TestGame game = kenji.ConnectOnTitle(new TestGame(facebookPlayer: kenji.Path)))
		{
			// With the file gone, the saved link now leads to a cancelled login; Restart keeps the
			// same DataPath, so the save stays linked.
			File.Delete(kenji.Path);
			game.Restart();
			game.ToTitle();
			game.Do("tap BtnStart", "wait 0.5");
			Assert.Contains("TxtContent: " + LanguageManager.Instance.GetTextValue("notice.facebookcancel"), game.Show());
			Assert.True(game.CanClick("StartGame"));
			// Escape still opens the confirm popup, which shows the title handles keys after the
			// cancel.
			game.Do("key Escape", "wait 1");
			Assert.Contains("[popup pGenericConfirm]", game.Show());
		}
	}

	[Fact]
	public void AnotherFacebookPlayerOnTheDeviceTakesOverWithTheServersRecordOfThatPlayer()
	{
		using (FbPlayer kenji = new FbPlayer("fb_kenji", "Kenji"))
		using (TestGame game = kenji.ConnectOnTitle(new TestGame(facebookPlayer: kenji.Path)))
		{
			// Buying the first consumable pack raises Kenji's coins to 5500, so the 500 shown
			// later must come from the server's record of Taro, not from the device's save.
			game.Do("tap BtnCoinPlus", "wait 1", "tap ConsumableItem(Clone)#1", "wait 1", "tap BtnConfirm", "wait 2");
			Assert.Equal(5500, Util.utilizer.playerData.Coin);

			// Taro's file replaces the one at Kenji's path, and Taro's own file is deleted at
			// once; the copy is deleted later by Kenji's Dispose.
			using (FbPlayer taro = new FbPlayer("fb_taro", "Taro")) File.Copy(taro.Path, kenji.Path, true);
			game.Restart();
			game.ToMainMenu();
			Assert.Equal("fb_taro", PlayerID());
			Assert.Equal("Taro", Util.utilizer.GetComponent<GameSettings>().GetPlayerName());
			// Level 1, 500 coins and 5 diamonds are a new player's values, as in the invite reward
			// test.
			Assert.Contains("[infobar InfoBar]\n  TxtLevel: 1\n  TxtCoin: 500\n  TxtDiamond: 5", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheMailboxListsQuestsFromFriendsWhichAreTakenOneOrAllAndSavedLeavingAnEmptyBox()
	{
		using (GameServerHost server = new GameServerHost())
		using (FbPlayer kenji = new FbPlayer("fb_kenji", "Kenji"))
		using (FbPlayer aiko = new FbPlayer("fb_aiko", "Aiko", kenji))
		using (FbPlayer taro = new FbPlayer("fb_taro", "Taro", kenji))
		{
			// Kenji must be known to the server before his friends can send to him.
			kenji.Register(server);
			foreach (FbPlayer friend in new[] { aiko, taro })
				using (TestGame game = friend.ConnectOnTitle(new TestGame(facebookPlayer: friend.Path, sharedServer: server)))
				{
					// Gives the main menu time to load the friends' ranking before the send button
					// for Kenji is looked up.
					game.Do("wait 3");
					game.Do("tap " + MainMenuTests.SendButtonOf(game, "Kenji"), "wait 0.5");
				}

			using (TestGame game = kenji.ConnectOnTitle(new TestGame(facebookPlayer: kenji.Path, sharedServer: server)))
			{
				game.Do("tap BtnMailbox", "wait 1");
				string screen = game.Show();
				Assert.Contains("[popup pMailBox]\n  TxtNumItem: 2 items\n  TxtSubject: Aiko\n  TxtContent: Aiko sent you 1 quest scrolls.", screen);
				Assert.Contains("TxtSubject: Taro", screen);

				// Taking the first mail alone adds one scroll: 5 becomes 6, and one mail row
				// remains.
				game.Do("tap BtnGetMail#1", "wait 1", "tap BtnConfirm", "wait 1");
				Assert.Contains("TxtQuestNum: 6/5", game.Show());
				Assert.Equal(1, EngineLoop.AllObjects().Count(go => go.name == "MailItem(Clone)"));
				game.Do("tap BtnTakeAll", "wait 1", "tap BtnConfirm", "wait 2");
				screen = game.Show();
				Assert.DoesNotContain("pMailBox", screen);
				Assert.DoesNotContain("MailboxNotifNum", screen);
				// Index 8 of PlayerProperties holds the quest scrolls (TestGame.SavedQuests writes
				// the same slot): 5 plus two sent scrolls gives 7.
				Assert.Equal(7, PlayerPrefsX.GetIntArray("PlayerProperties")[8]);

				game.Do("tap BtnMailbox", "wait 1");
				Assert.Contains("[popup pMailBox]\n  TxtNoItems: No mail.\n  buttons: BtnBack", game.Show());
				Assert.Empty(EngineLoop.Exceptions);
			}
		}
	}

	[Fact]
	public void OfflineTheMailboxIsAnEmptyBoxThatItsBackButtonCloses()
	{
		using (TestGame game = new TestGame().ToTitle())
		{
			// Switching the network off before Start makes the main menu come up with no server
			// answering.
			game.Do("network off", "tap BtnStart");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 10f));
			game.Do("tap BtnMailbox", "wait 1");
			Assert.Contains("[popup pMailBox]\n  TxtNoItems: No mail.\n  buttons: BtnBack", game.Show());
			game.Do("tap BtnBack", "wait 2");
			Assert.DoesNotContain("pMailBox", game.Show());
			Assert.True(game.CanClick("MainMenu"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The names listed in the invite popup, top down.
	static string[] InviteRows(TestGame game)
	{
		// Only active rows count, so rows hidden on another page or after a search are left out.
		return EngineLoop.AllObjects().Where(go => go.name == "InviteItem(Clone)" && go.activeInHierarchy)
			.Select(go => go.transform.Find("TxtName").GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void TheInviteListPagesAndSearchesTheFriendsAndAnInviteIsCountedByTheServer()
	{
		(string, string)[] friends = Enumerable.Range(1, 25).Select(i => ("fb_f" + i, i == 5 ? "Hanako" : "Friend " + i)).ToArray();
		// There are 25 friends and the fifth is Hanako; with 20 rows a page the list is 20 + 5 on
		// 2 pages.
		using (FbPlayer aiko = new FbPlayer("fb_aiko", "Aiko", friends))
		using (TestGame game = aiko.ConnectOnTitle(new TestGame(facebookPlayer: aiko.Path)))
		{
			game.Do("tap BtnInvite", "wait 2");
			Assert.Equal(friends.Take(20).Select(f => f.Item2), InviteRows(game));
			Assert.Contains("PageIndex: 1/2", game.Show());
			game.Do("tap BtnNext", "wait 1");
			Assert.Equal(friends.Skip(20).Select(f => f.Item2), InviteRows(game));
			Assert.Contains("PageIndex: 2/2", game.Show());

			// "hana" matches only Hanako, whose name starts with a capital letter.
			game.Do("type Input hana", "tap BtnSearch", "wait 1");
			Assert.Equal(new[] { "Hanako" }, InviteRows(game));
			game.Do("tap FriendList/BtnInvite#1", "wait 1");
			Assert.Contains("TxtInvitedNum: 1", game.Show());
			// An invited friend leaves the list, and the count survives closing and reopening it.
			// The reopened first page is then friends 1–4 and 6–21.
			Assert.DoesNotContain("Hanako", InviteRows(game));

			game.Do("tap BtnBack", "wait 2", "tap BtnInvite", "wait 2");
			Assert.Contains("TxtInvitedNum: 1", game.Show());
			Assert.Equal(friends.Select(f => f.Item2).Where(n => n != "Hanako").Take(20), InviteRows(game));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The rewards are Rice2 (Prefabs/Object/Item, in ItemPackage) and MultiShuriken001 (Prefabs/Object/Weapon, in
	// WeaponPackage).
	[Fact]
	public void TheInviteRewardsAtFiveTenTwentyAndThirtyInvitesAreGrantedOnceEachAndSaved()
	{
		(string, string)[] friends = Enumerable.Range(1, 31).Select(i => ("fb_f" + i, "Friend " + i)).ToArray();
		// With 31 friends there is one invite past the last reward at 30, to show that no reward
		// is granted twice.
		using (FbPlayer aiko = new FbPlayer("fb_aiko", "Aiko", friends))
		using (TestGame game = aiko.ConnectOnTitle(new TestGame(facebookPlayer: aiko.Path)))
		{
			game.Do("tap BtnInvite", "wait 2");
			for (int invited = 1; invited <= 31; invited++)
			{
				// Each invite removes its row, so the first row's button always invites the next
				// uninvited friend.
				game.Do("tap FriendList/BtnInvite#1", "wait 1");
				Assert.Contains("TxtInvitedNum: " + invited, game.Show());
				// Before each threshold a fresh player has 0 Rice2, 500 coins and 5 diamonds. The
				// fifth invite gives 3 Rice2, the tenth 5000 coins and the thirtieth 30 diamonds,
				// and each check holds for every later invite too.
				Assert.Equal(invited >= 5 ? 3 : 0, Util.utilizer.itemPackage.GetItem(BaseSupportItem.ItemIDs.Rice2).GetComponent<BaseSupportItem>().Stock);
				Assert.Equal(invited >= 10 ? 5500 : 500, Util.utilizer.playerData.Coin);
				Assert.Equal(invited >= 30 ? 35 : 5, Util.utilizer.playerData.Diamond);
			}
			Assert.Contains(Util.utilizer.playerData.PlayerWeapons.ToArray(), w => w.ID == BaseWeapon.WeaponID.MultiShuriken001);
			// Indices 1 and 2 of PlayerProperties are the saved coins and diamonds: 5500 and 35.
			Assert.Equal(new[] { 5500, 35 }, PlayerPrefsX.GetIntArray("PlayerProperties").Skip(1).Take(2));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheServersNewsOpensInTheNoticeBoardOneItemPerEntryAndItsButtonClosesIt()
	{
		using (TestGame game = new TestGame().ToMainMenu())
		{
			game.Do("wait 1");
			Assert.Contains("[popup pNoticeBoard]\n  TxtNoticeTitle: Welcome, ninja!\n  TxtNoticeContent: Send quest scrolls to your friends"
				+ " from the ranking and get coins for each one.\n  TxtNoticeTitle: Invite rewards\n  TxtNoticeContent: Invite 20 friends"
				+ " to get a special multi shuriken.\n  buttons: BtnClose", game.Show());
			Assert.Equal(2, EngineLoop.AllObjects().Count(go => go.name == "NoticeItem(Clone)"));

			game.Do("tap BtnClose", "wait 2");
			Assert.DoesNotContain("pNoticeBoard", game.Show());
			Assert.True(game.CanClick("MainMenu"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
