using System.Linq;
using UnityEngine;
using Xunit;

// The small components of the battle and the ninja shop, where their holders put them.
public class BattleComponentTests
{
	static Battle Battle { get { return Fight.Battle; } }

	// Battle's DigitalClock, set up by the treasure chest of stage 5 (AppearDuration 10 s, seconds unit, callback "vanish"):
	// it shows seconds and hundredths, counts down with the game's time and at zero calls the chest back, which fades
	// away unbroken, with no reward, and stage 6 begins. (The chest broken in time stops it: BonusTests.)
	[Fact]
	public void BattlesClockCountsTheTreasureChestsTenSecondsDownAndAtZeroCallsTheChestBackWhichVanishesUnbrokenAndStage6Begins()
	{
		using (TestGame game = new TestGame())
		{
			BonusTests.SavedPlayer(game, 4, BonusTests.Level100Exp);
			BonusTests.ToLevelSelector(game);
			TreasureChest chest = BonusTests.ToTreasureChest(game);
			float start = Time.time;
			Assert.Contains("ClockTxt1: 10\n  ClockBlock0: :\n  ClockTxt2: 00\n", game.Show());	// no minor field for seconds
			game.Do("wait 3.5");
			Assert.InRange(int.Parse(Battle.Clock.txt1.text) + int.Parse(Battle.Clock.txt2.text) / 100f, 6.45f, 6.55f);
			int coins = Battle.Coin;

			Assert.True(game.Host.WaitUntil(() => !chest.CanBeHit, 8f));
			Assert.InRange(Time.time - start, 10f, 10.3f);	// 10 s, then vanish's 0.1 s
			Assert.Contains("ClockTxt1: 00\n  ClockBlock0: :\n  ClockTxt2: 00\n", game.Show());
			Assert.Equal(75, chest.CurrentHP);
			Assert.True(game.Host.WaitUntil(() => !Battle.Clock.gameObject.activeInHierarchy, 2f));	// put away as the chest goes
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 6"), 6f), game.Show());
			Assert.True(chest == null);
			Assert.Equal(coins, Battle.Coin);
			Assert.Equal(0, Battle.Bosses);
			Assert.Equal(6, Battle.StageLevel);
			Assert.False(Battle.Over);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The level selector's checkpoints (BattleData: 5, 10 ... 30) are LevelShortcut rows: a row opens once the saved
	// StagePassed reaches the stage before it.
	[Fact]
	public void TheLevelSelectorsCheckpointRowsOpenUpToTheStageAfterTheSavedStagesPassedAndAnOpenOneStartsItsStage()
	{
		using (TestGame game = new TestGame())
		{
			BonusTests.SavedPlayer(game, 9);
			BonusTests.ToLevelSelector(game);
			Assert.Contains("TxtStageAvailable: 5\n  TxtStageAvailable: 10\n  TxtStageUnavailable: 15\n  TxtStageUnavailable: 20\n  TxtStageUnavailable: 25\n  TxtStageUnavailable: 30\n"
				+ "  buttons: BtnFirstStage BtnStagePorter BtnStagePorter BtnStageBonus BtnBack", game.Show());
			game.Do("tap BtnStagePorter#2");
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 10"), 6f), game.Show());
			Assert.Equal(10, Battle.StageLevel);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The ninja shop's Avatar breathes (ShopNinja.animateAvatar adds AnimationBreathing, BreathRate 1.5): its Body's height
	// goes down to 97.5% and back up, 0.8 / 1.5 s each way.
	[Fact]
	public void TheNinjaShopsAvatarBreathesItsBodysHeightDownTo97Point5PercentAndBack()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			game.Do("wait 1", "tap BtnChangeNinja");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("ShopNinja"), 5f), game.Show());
			Assert.NotNull(game.Host.Find("Avatar").GetComponent<AnimationBreathing>());
			Transform body = game.Host.Find("Avatar/Body").transform;
			float[] heights = Enumerable.Range(0, 40).Select(i => { game.Host.Step(); return body.localScale.y; }).ToArray();	// 1.33 s
			Assert.Equal(0.975f, heights.Min(), 3);
			Assert.Equal(1f, heights.Max(), 3);
			Assert.Equal(1f, body.localScale.x);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
