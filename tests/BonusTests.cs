using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Fight;

// The bonus stage and the treasure chest, from the start: a saved game past the checkpoint (written between two
// sessions as GameSettings writes it) → main menu → Prepare → Battle's level selector.
public class BonusTests
{
	internal static Battle Battle { get { return Fight.Battle; } }

	// The exp of level 100 (PlayerData.GetExpAtLevel): 4360 HP and 3x attack, so stage 5's enemies fall to one or a few
	// shurikens as they come.
	internal const int Level100Exp = 77839200;

	/// <summary>A saved game: stages passed, the battle tutorial done and the exp given, sent to the server as exp added
	/// since the last sync (method 2) when the next session starts; then that session's main menu.</summary>
	internal static void SavedPlayer(TestGame game, int stagePassed, int exp = 0)
	{
		game.ToMainMenu();
		PlayerPrefsX.SetIntArray("StagePassed", new[] { stagePassed });
		PlayerPrefsX.SetBool("TutBattleDone", true);
		int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
		properties[0] = properties[5] = exp;
		PlayerPrefsX.SetIntArray("PlayerProperties", properties);
		game.Restart();
		game.ToMainMenu();
	}

	/// <summary>Main menu → Prepare → Battle: its level selector takes clicks.</summary>
	internal static void ToLevelSelector(TestGame game)
	{
		game.Do("wait 1", "tap BtnStartQuest");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("tap BtnBattle");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("pLevelSelector"), 10f), game.Show());
	}

	/// <summary>From the level selector, the checkpoint of stage 5 (the saved game passed stage 4), fought through to
	/// its boss, the treasure chest: it takes hits once its intro is over and its clock runs.</summary>
	internal static TreasureChest ToTreasureChest(TestGame game)
	{
		game.Do("tap BtnStagePorter");
		Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 5"), 6f), game.Show());
		Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f), game.Show());
		TreasureChest chest = null;
		Assert.True(game.Host.WaitUntil(() => (chest = (TreasureChest)Object.FindObjectOfType(typeof(TreasureChest))) != null && chest.CanBeHit, 15f), game.Show());
		Assert.False(Battle.Over);
		return chest;
	}

	/// <summary>The seconds a clock shows, in the unit it counts.</summary>
	internal static int Shown(DigitalClock clock)
	{
		int a = int.Parse(clock.txt1.text), b = int.Parse(clock.txt2.text), c = int.Parse("0" + clock.txt3.text);
		switch (clock.TimeUnit)
		{
			case DigitalClock.Units.hour: return a * 3600 + b * 60 + c;
			case DigitalClock.Units.minute: return a * 60 + b;
			default: return a;
		}
	}

	static string Avatar(Component enemy)
	{
		return Util.utilizer.FindChildByName(enemy.transform, "SprtAvatar").GetComponent<UISprite>().spriteName;
	}

	// Diamond Rush (table.json: base_hp 20, base_coin_drop 1, 60 s) at stage level 1 (a player under level 10): a mob of
	// rarity r has 40 * (1 + (r-1)^2 r) HP, 1 + (r-1)^3 coins, and shows bonus_jar, or bonus_jar<r-1> from rarity 3. Its
	// rarity is a roll (BonusStage.SpawnMob), so each mob is checked against its own.
	[Fact]
	public void Method4sBonusStagesShowTheBonusButtonTheirListCountsDownToEachOnesEndAndTheChosenOneSpendsAScrollAndSpawnsMobsByRarityWhoseKillsAddTheirCoinsUntilItsClockEndsTheBattle()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game, 5);	// past stage 5: both of the server's bonus stages are open
			ToLevelSelector(game);
			Assert.Contains("buttons: BtnFirstStage BtnStagePorter BtnStageBonus BtnBack", game.Show());
			game.Do("tap BtnStageBonus");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("pBonusStageSelector"), 3f), game.Show());
			BonusStageItem[] rows = Object.FindObjectsOfType(typeof(BonusStageItem)).Cast<BonusStageItem>().ToArray();
			Assert.Equal(new[] { "Diamond Rush", "Treasure Hunt" }, rows.Select(r => r.StageName));
			Assert.Contains("TxtStageName: Diamond Rush\n  ClockTxt1: ", game.Show());
			Assert.Contains("TxtStageName: Treasure Hunt\n  ClockTxt1: ", game.Show());
			Assert.InRange(rows[0].TimeEnd, 1, 3600);	// seconds left in the hour's window
			Assert.InRange(rows[1].TimeEnd, 1, 3 * 3600);
			foreach (BonusStageItem row in rows) Assert.InRange(Shown(row.Clock), row.TimeEnd - 1, row.TimeEnd);

			game.Do("tap BonusStageItem(Clone)#1");
			Assert.Equal(4, Util.utilizer.playerData.MyQuests);
			Assert.Equal(4, PlayerPrefsX.GetIntArray("PlayerProperties")[8]);
			Assert.True(game.Host.WaitUntil(() => Battle.Clock.gameObject.activeInHierarchy, 15f), game.Show());	// after Bonus Stage, Ready, Go
			float start = Time.time;
			Assert.Equal(0, Battle.StageLevel);
			Assert.Contains("ClockTxt1: 60\n  ClockBlock0: :\n  ClockTxt2: 00", game.Show());

			Dictionary<BonusMob, int> mobs = new Dictionary<BonusMob, int>();
			HashSet<BonusMob> dead = new HashSet<BonusMob>();
			Transform stage = Battle.BonusStage.transform;
			for (float t = 0f; t < 25f; t += 0.4f)
			{
				foreach (BonusMob mob in Object.FindObjectsOfType(typeof(BonusMob)).Cast<BonusMob>().Where(m => !mobs.ContainsKey(m)))
				{
					int rarity = Enumerable.Range(1, 5).Single(r => mob.HP == 40 * (1 + (r - 1) * (r - 1) * r));
					mobs[mob] = rarity;
					Assert.Equal(1 + (rarity - 1) * (rarity - 1) * (rarity - 1), mob.CoinDrop);
					Assert.Equal("bonus_jar" + (rarity > 2 ? (rarity - 1).ToString() : ""), Avatar(mob));
					Vector3 cell = mob.transform.localPosition;
					Assert.Equal(stage, mob.transform.parent);
					Assert.True(Mathf.Abs(cell.x) <= 250 && (cell.x + 250) % 100 == 0 && cell.y >= -297 && cell.y <= 203 && (cell.y + 297) % 100 == 0, cell.ToString());
				}
				foreach (BonusMob mob in mobs.Keys.Where(m => m.CurrentHP == 0 && dead.Add(m)))
					Assert.Equal("bonus_jar_open" + (mobs[mob] > 2 ? (mobs[mob] - 1).ToString() : ""), Avatar(mob));	// broken open
				List<Vector3> taken = mobs.Keys.Where(m => m != null && m.CurrentHP > 0 && m.CanBeHit).Select(m => m.transform.localPosition).ToList();
				Assert.Equal(taken.Count, taken.Distinct().Count());	// one mob a cell
				BonusMob target = mobs.Keys.Where(m => m != null && m.CanBeHit && m.CurrentHP > 0).OrderBy(m => m.CurrentHP).FirstOrDefault();
				if (target != null) ThrowAt(game, target);
				else game.Do("wait 0.4");
			}
			List<BonusMob> killed = mobs.Keys.Where(m => m.CurrentHP == 0).ToList();
			Assert.True(killed.Count >= 2, killed.Count + " killed of " + mobs.Count);
			Assert.Equal(killed.Count, Battle.Kills);
			Assert.Equal(killed.Sum(m => m.CoinDrop), Battle.Coin);
			Assert.False(Battle.Over);

			Assert.True(game.Host.WaitUntil(() => Battle.Over, 40f), game.Show());
			Assert.InRange(Time.time - start, 59.9f, 60.2f);
			Assert.Contains("ClockTxt1: 00\n  ClockBlock0: :\n  ClockTxt2: 00", game.Show());
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtText2: Touch to continue\n  buttons: PopupBackground"), 4f), game.Show());
			int coins = Battle.Coin;
			game.Do("tap PopupBackground");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Result"), 5f), game.Show());
			Assert.Contains("TxtKills: " + killed.Count + "\n  TxtBoss: 0\n  TxtCoins: " + coins, game.Show());
			Assert.Equal(new[] { 5 }, PlayerPrefsX.GetIntArray("StagePassed"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The chest of stage 5 (TreasureChest.json: HP 25, CoinDrop 100, DiamondDropRate 1000, 10 s) grown to stage 5
	// (BaseEnemy.Grow(20)): 75 HP, 160 coins, 160 exp, a sure diamond. The clock running out first: BattleComponentTests.
	[Fact]
	public void TheTreasureChestOfStage5ComesWithItsCountdownAndBreakingItInTimeGivesItsRewardStopsTheClockAndStage6Begins()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game, 4, Level100Exp);
			ToLevelSelector(game);
			TreasureChest chest = ToTreasureChest(game);
			Assert.Equal(75, chest.CurrentHP);
			Assert.Null(game.Host.Find("Popup"));	// Bonus Stage, Ready, Go are over
			DigitalClock clock = Battle.Clock;
			Assert.True(clock.gameObject.activeInHierarchy);
			Assert.Equal(DigitalClock.Units.second, clock.TimeUnit);
			Assert.InRange(Shown(clock), 9, 10);
			int coins = Battle.Coin, diamonds = Battle.Diamond, exp = Battle.ExpGained, score = Battle.Score;

			ThrowAt(game, chest);
			Assert.True(game.Host.WaitUntil(() => chest.CurrentHP == 45, 1f), chest.CurrentHP.ToString());	// 10 x 3.0 a shuriken
			Assert.NotNull(chest.GetComponent<iTween>());	// it shakes when hit
			for (int i = 0; i < 5 && chest.CurrentHP > 0; i++) ThrowAt(game, chest);
			Assert.True(game.Host.WaitUntil(() => Battle.Bosses == 1, 1f));
			Assert.Equal(coins + 160, Battle.Coin);
			Assert.Equal(diamonds + 1, Battle.Diamond);
			Assert.Equal(exp + 160, Battle.ExpGained);
			Assert.Equal(score + 1000, Battle.Score);
			Assert.Equal("treasure_chest1", Avatar(chest));	// broken open
			int left = Shown(clock);
			Assert.True(left > 0);
			Assert.True(game.Host.WaitUntil(() => !clock.gameObject.activeInHierarchy, 1f));	// stopped and put away
			Assert.Equal(left, Shown(clock));

			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 6"), 6f), game.Show());
			Assert.Equal(6, Battle.StageLevel);
			Assert.False(Battle.Over);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
