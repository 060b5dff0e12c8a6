// The start: what Unity's player did. It builds the splash scene, then reads the device's commands from standard input,
// one a line (see GameHost for the commands), until `quit`, the game quits, or the input ends. `Game lightning` runs
// the LightningTest example instead (see LightningExample).
using System;
using Host;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 1 && args[0] == "lightning") return LightningExample.Run();
		GameOptions options = GameOptions.Parse(args);
		if (options == null)
		{
			Console.Error.WriteLine("usage: Game [--server URL] [--data DIR] [--fb-player FILE] [--log FILE|-] [--screen WxH]");
			return 2;
		}
		GameHost game = new GameHost(options);
		Console.WriteLine("started: the splash screen is up; type commands (tap NAME, wait SECONDS, show, key Escape, touch A, swipe A B, quit)");
		string line;
		while (!game.Ended && (line = Console.ReadLine()) != null)
		{
			string output = game.Execute(line);
			if (output.Length > 0) Console.WriteLine(output);
		}
		game.Dispose();
		return 0;
	}
}
