/*
 * Builds the lightning example and steps three frames. Each frame the line must start at Bolt, end
 * within 0.5 of Target and keep every segment between 2 and 4 long.
 */
using UnityEngine;
using Xunit;

public class LightningTestTests
{
	[Fact]
	public void EachFrameDrawsAJaggedLineFromTheObjectUntilAVertexLandsNearTheTarget()
	{
		LineRenderer line = Host.LightningExample.Build();
		GameObject bolt = GameObject.Find("Bolt"), target = GameObject.Find("Target");

		for (int frame = 0; frame < 3; frame++)
		{
			EngineLoop.Step();
			Assert.True(line.positionCount >= 2);
			Assert.Equal(bolt.transform.position, line.GetPosition(0));
			Assert.True(Vector3.Distance(line.GetPosition(line.positionCount - 1), target.transform.position) <= 0.5f);
			for (int i = 1; i < line.positionCount; i++)
			{
				float segment = Vector3.Distance(line.GetPosition(i - 1), line.GetPosition(i));
				// The 1e-4 margin lets segments of exactly 2 or 4 pass despite float rounding.
				Assert.InRange(segment, 2f - 1e-4f, 4f + 1e-4f);
			}
		}
		Assert.Empty(EngineLoop.Exceptions);
	}
}
