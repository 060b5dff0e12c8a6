/*
 * Each test starts a TestGame at the splash and checks the start-up screens, saved data and the
 * ways out through Show()'s text dump and the host's state. The registration test restarts in the
 * same data folder twice. The first restart has no server, so the player must come from
 * PlayerPrefs alone. Then, once for each canned answer, the game restarts against a bare
 * HttpListener that returns that same body to every request.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The start: splash, title screen, saved data, guest play, the back key and the update prompt.
public class StartTests
{
	[Fact]
	public void SplashLeadsToTheTitleAndTheServersNewsOpensTheNoticeBoard()
	{
		using (TestGame game = new TestGame())
		{
			Assert.StartsWith("[splash]", game.Show());
			game.ToTitle();

			game.Do("tap BtnStart", "wait 3");
			string screen = game.Show();
			Assert.Contains("[popup pNoticeBoard]", screen);
			Assert.Equal(2, Regex.Matches(screen, "TxtNoticeTitle: ").Count);
			// The first entry's banner is the server's image (a failed fetch leaves Unity's 8x8 placeholder).
			Assert.Equal(1, game.Host.Find("SprtNoticImg#1").GetComponent<UITexture>().mainTexture.width);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ANewPlayerRegistersWithTheServerAndIsLoadedFromPlayerPrefsAtTheNextStart()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			// A registered player's id starts with Me_.
			Assert.StartsWith("Me_", Util.utilizer.GetComponent<GameSettings>().GetPlayerID());

			// With no server, the id, the 500 coins and the 5 diamonds must all come from the
			// saved PlayerPrefs.
			game.Restart(withServer: false);
			game.ToMainMenu();
			Assert.StartsWith("Me_", Util.utilizer.GetComponent<GameSettings>().GetPlayerID());
			Assert.Contains("TxtCoin: 500", game.Show());
			Assert.Equal(5, Util.utilizer.playerData.Diamond);

			// A server whose answers are no JSON, or JSON without its "dat", still lets the start open the main menu.
			foreach (string answer in new[] { "<html>Service Unavailable</html>", "{\"ret\":true}" })
			using (HttpListener server = new HttpListener())
			{
				string url = "http://127.0.0.1:" + GameServerHost.FreePort() + "/";
				server.Prefixes.Add(url);
				server.Start();
				// The loop stops when the using block disposes the listener; GetContextAsync then
				// throws inside this task, which nothing awaits.
				Task.Run(async () =>
				{
					while (server.IsListening)
					{
						HttpListenerContext context = await server.GetContextAsync();
						byte[] body = Encoding.UTF8.GetBytes(answer);
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				});
				game.Restart(serverUrl: url + "ninja/ninja_api/requestApi");
				game.ToMainMenu();
			}
		}
	}

	[Fact]
	public void GuestPlayOpensTheMainMenuWithTheInfoBar()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			string screen = game.Show();
			Assert.Contains("[screen MainMenu]", screen);
			Assert.Contains("[infobar InfoBar]\n  TxtLevel: 1\n  TxtCoin: 500\n  TxtDiamond: 5", screen);
		}
	}

	[Fact]
	public void TheBackKeyAsksBeforeQuittingCancelRestoresTheTimeScaleAndConfirmQuits()
	{
		using (TestGame game = new TestGame())
		{
			game.ToTitle();
			game.Do("key Escape", "wait 1");
			Assert.Contains("[popup pGenericConfirm]", game.Show());
			// The quit prompt halves the time scale while it is up, and Cancel restores it.
			Assert.Equal(0.5f, Time.timeScale);
			game.Do("tap BtnCancel", "wait 2");
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("pGenericConfirm", game.Show());

			game.Do("tap BtnStart");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 10f));
			game.Do("key Escape", "wait 1", "tap BtnConfirm");
			Assert.True(game.Host.Ended);
		}
	}

	[Theory]
	[InlineData("9.9.9")]
	[InlineData("1.1.10")]	// newer than 1.1.6 by number, though older as a string
	public void ANewerVersionOnTheStoreShowsTheUpdatePromptWhoseConfirmOpensTheStoreAndQuits(string versionOnStore)
	{
		using (TestGame game = new TestGame())
		{
			// Waits for level 1 and a filled VersionOnStore, then overwrites it so the version
			// check compares against the test's value.
			Assert.True(game.Host.WaitUntil(() => EngineLoop.LoadedLevel == 1 && Util.VersionOnStore.Length > 0, 20f));
			Util.VersionOnStore = versionOnStore;
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("[popup pGenericConfirm]"), 10f));
			game.Do("wait 1");
			Assert.Contains(LanguageManager.Instance.GetTextValue("popup.updateapp"), game.Show());
			game.Do("tap BtnConfirm");
			Assert.Equal(Util.LinkPlayStore, Application.OpenedURLs.Last());
			Assert.True(game.Host.Ended);
		}
	}
}
