using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The program as a user starts it: the start (GameHost) with a data folder of its own, pointed at a server stand-in
// started in-process on a free port, driven by the same typed commands.
public sealed class TestGame : IDisposable
{
	public readonly string DataPath;
	public readonly GameServerHost Server;
	public GameHost Host { get; private set; }
	readonly string facebookPlayer, screen;
	readonly bool ownsServer;

	/// <summary>sharedServer: a server stand-in that another TestGame (e.g. a friend's device) uses too; it outlives this one.</summary>
	public TestGame(bool server = true, string facebookPlayer = null, GameServerHost sharedServer = null, string screen = null)
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		ownsServer = sharedServer == null;
		Server = sharedServer ?? (server ? new GameServerHost() : null);
		this.facebookPlayer = facebookPlayer;
		this.screen = screen;
		Start(server);
	}

	void Start(bool withServer, string serverUrl = null)
	{
		Host = new GameHost(new GameOptions
		{
			DataPath = DataPath,
			ServerUrl = serverUrl ?? (withServer && Server != null ? Server.Url + "ninja/ninja_api/requestApi" : null),
			FacebookPlayer = facebookPlayer,
			ScreenSize = screen,
		});
	}

	/// <summary>Quits and starts the program again on the same data folder, pointed at the server, another address or none.</summary>
	public void Restart(bool withServer = true, string serverUrl = null)
	{
		Host.Dispose();
		Start(withServer, serverUrl);
	}

	/// <summary>Runs the commands; their output, joined.</summary>
	public string Do(params string[] commands)
	{
		return string.Join("\n", commands.Select(c => Host.Execute(c)).Where(o => o.Length > 0));
	}

	public string Show() { return Host.Execute("show"); }

	/// <summary>Through the splash screen to the title.</summary>
	public TestGame ToTitle()
	{
		Assert.True(Host.WaitUntil(() => Show().Contains("[screen StartGame]") && CanClick("StartGame"), 20f), Show());
		return this;
	}

	/// <summary>Guest play from the title into the main menu.</summary>
	public TestGame ToMainMenu()
	{
		ToTitle();
		Assert.Equal("", Do("tap BtnStart"));
		Assert.True(Host.WaitUntil(() => CanClick("MainMenu"), 10f), Show());
		return this;
	}

	/// <summary>Guest play into the main menu, and the news that opens on it closed.</summary>
	public TestGame AtMainMenu()
	{
		ToMainMenu();
		Do("tap BtnClose", "wait 1");
		return this;
	}

	/// <summary>A saved game whose player has that many quest scrolls: written to the save, then a restart into the main menu.</summary>
	public void SavedQuests(int quests)
	{
		int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
		properties[8] = quests;
		PlayerPrefsX.SetIntArray("PlayerProperties", properties);
		Restart();
		AtMainMenu();
	}

	/// <summary>Whether the screen of that name is up and takes clicks.</summary>
	public bool CanClick(string screen)
	{
		GameObject go = Host.Find(screen + "(Clone)");
		return go != null && go.GetComponent<BasicScreen>().CanClick;
	}

	/// <summary>Asserts that the text holds the part, showing the text when it does not.</summary>
	public static void Has(string text, string part)
	{
		Assert.True(text.Contains(part), "missing \"" + part + "\" in:\n" + text);
	}

	public void Dispose()
	{
		Host.Dispose();
		if (Server != null && ownsServer) Server.Dispose();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
