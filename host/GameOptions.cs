// The start's settings: each is a command-line option or an environment variable.
using System;
using System.IO;

namespace Host
{
	public class GameOptions
	{
		/// <summary>The game server's address (--server, GAME_SERVER); without it the game runs offline as its code handles.</summary>
		public string ServerUrl;
		/// <summary>The data folder, Application.persistentDataPath (--data, GAME_DATA); PlayerPrefs and the game's files live there.</summary>
		public string DataPath;
		/// <summary>The local Facebook player, a JSON file with id, name and friends (--fb-player, GAME_FB_PLAYER).</summary>
		public string FacebookPlayer;
		/// <summary>Where the game's log goes (--log, GAME_LOG): a file, or "-" for standard error; by default game.log in the data folder.</summary>
		public string LogPath;
		/// <summary>The device's screen in pixels, WIDTHxHEIGHT (--screen, GAME_SCREEN); 800x1200 by default.</summary>
		public string ScreenSize;

		public static GameOptions Parse(string[] args)
		{
			GameOptions o = new GameOptions
			{
				ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER"),
				DataPath = Environment.GetEnvironmentVariable("GAME_DATA"),
				FacebookPlayer = Environment.GetEnvironmentVariable("GAME_FB_PLAYER"),
				LogPath = Environment.GetEnvironmentVariable("GAME_LOG"),
				ScreenSize = Environment.GetEnvironmentVariable("GAME_SCREEN"),
			};
			for (int i = 0; i < args.Length; i++)
			{
				if (i + 1 >= args.Length) return null;
				string value = args[i + 1];
				switch (args[i++])
				{
					case "--server": o.ServerUrl = value; break;
					case "--data": o.DataPath = value; break;
					case "--fb-player": o.FacebookPlayer = value; break;
					case "--log": o.LogPath = value; break;
					case "--screen": o.ScreenSize = value; break;
					default: return null;
				}
			}
			if (o.ScreenSize != null && !System.Text.RegularExpressions.Regex.IsMatch(o.ScreenSize, @"^[1-9]\d*x[1-9]\d*$")) return null;
			if (string.IsNullOrEmpty(o.DataPath)) o.DataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
			return o;
		}
	}
}
