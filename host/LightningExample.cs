// LightningTest (the first part) run as a Unity scene that held it would run it: a bolt object with a LineRenderer and
// LightningTest, a target, a few frames, and the line's vertices printed after each frame.
//   dotnet run --project Game.csproj -- lightning
using System;
using UnityEngine;

namespace Host
{
	public static class LightningExample
	{
		/// <summary>The scene: the bolt at the origin and the target at (30, 5, 0); returns the bolt's line.</summary>
		public static LineRenderer Build()
		{
			EngineLoop.Reset();
			GameObject target = new GameObject("Target");
			target.transform.position = new Vector3(30f, 5f, 0f);
			GameObject bolt = new GameObject("Bolt");
			LineRenderer line = bolt.AddComponent<LineRenderer>();
			LightningTest lightning = bolt.AddComponent<LightningTest>();
			lightning.LR = line;
			lightning.target = target;
			return line;
		}

		public static int Run()
		{
			LineRenderer line = Build();
			for (int frame = 1; frame <= 3; frame++)
			{
				EngineLoop.Step();
				Console.Write("frame " + frame + ":");
				for (int i = 0; i < line.positionCount; i++) Console.Write(" " + line.GetPosition(i));
				Console.WriteLine();
			}
			return 0;
		}
	}
}
