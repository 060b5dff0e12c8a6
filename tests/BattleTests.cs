/*
 * Drives the game through a TestGame from the main menu into a stage, then checks the battle's
 * state, the screens' text dump and the saved PlayerPrefs. The helpers build on each other:
 * EnterBattle reaches the main menu and hands over to ToBattle, which taps through Prepare to the
 * level selector. StartFirstStage then taps the first stage and skips its tutorial, and FirstKill
 * adds one throw at the first RangedNinja0 to land. Hittable, ThrowAt and FightUntil come in as
 * static members of Fight through the using static directive. Every wait goes through
 * Host.WaitUntil with a time limit and passes game.Show() as its message, so a timeout prints the
 * screen.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Fight;

// The battle, each job from the start: main menu → Prepare → Battle → a stage. Stage 1's enemies throw at
// most about 240 HP worth of shurikens at a player of 400 HP, so a player who doesn't fight lives to meet the boss,
// whose 33-damage volleys then end the run; one who shoots the enemies as they come keeps nearly all of it.
public class BattleTests
{
	/// <summary>
	/// Forwards to Fight.Battle on each access, so this class keeps no battle reference of its own
	/// across a Restart.
	/// </summary>
	static Battle Battle { get { return Fight.Battle; } }

	// Start → main menu → Prepare → Battle: the level selector is up and takes clicks.
	static void EnterBattle(TestGame game)
	{
		// ToMainMenu asserts a clickable main menu first; tests that reach the main menu another
		// way (the shop, network off) call ToBattle directly.
		game.ToMainMenu();
		ToBattle(game);
	}

	/// <summary>
	/// Returns only once the selector reports CanClick, so callers may tap a stage button at once;
	/// the taps before it wait for Prepare to take clicks and for BtnBattle to carry its
	/// UIEventListener.
	/// </summary>
	static void ToBattle(TestGame game)
	{
		game.Do("wait 1", "tap BtnStartQuest");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("tap BtnBattle");
		Assert.True(game.Host.WaitUntil(() => Selector() != null && Selector().CanClick, 10f), game.Show());
	}

	static LevelSelector Selector()
	{
		// Null until the selector's clone exists, which is why the wait in ToBattle checks it
		// before asking CanClick.
		GameObject go = GameObject.Find("pLevelSelector(Clone)");
		return go != null ? go.GetComponent<LevelSelector>() : null;
	}

	// The first stage, its tutorial skipped: the stage's banner shows, its enemies are on their timers.
	static void StartFirstStage(TestGame game)
	{
		game.Do("tap BtnFirstStage");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("pTutBattle"), 5f), game.Show());
		game.Do("tap BtnSkip");
		// The stage label in the dump marks the stage as begun; only then must shooting be allowed
		// and the battle unpaused.
		Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 1"), 6f), game.Show());
		Assert.True(Battle.CanShoot && !Battle.Paused);
	}

	// Into the first stage, where a throw kills the first ninja to land.
	static void FirstKill(TestGame game)
	{
		EnterBattle(game);
		StartFirstStage(game);
		BaseEnemy ninja = null;
		// The assignment inside the lambda keeps the ninja that satisfied the wait, and 16 s
		// leaves room past its 9 s timer.
		Assert.True(game.Host.WaitUntil(() => (ninja = Hittable("RangedNinja0(Clone)")) != null, 16f), game.Show());
		ThrowAt(game, ninja);
		// One hit is enough: a shuriken takes 10 HP (the twin below goes 19 to 9), more than this
		// ninja's HP.
		Assert.True(game.Host.WaitUntil(() => Battle.Kills == 1, 1f));
	}

	// The game-over popup takes touches once its second line shows.
	static void TouchGameOver(TestGame game)
	{
		// Matching the whole second line with its button list keeps the tap from going out before
		// the popup takes touches.
		Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtText2: Touch to continue\n  buttons: PopupBackground"), 4f), game.Show());
		game.Do("tap PopupBackground");
	}

	[Fact]
	public void PrepareOpensTheBattleWhoseLevelSelectorShowsTheFirstStageAndTheLockedCheckpointsAndTheFirstStageSpendsAQuestScroll()
	{
		using (TestGame game = new TestGame())
		{
			EnterBattle(game);
			string selector = game.Show();
			Assert.Contains("[popup pLevelSelector]", selector);
			Assert.Contains("TxtFirstStage: 1", selector);
			// On a fresh save every checkpoint from battleData is listed as unavailable, and none
			// as available.
			foreach (int checkpoint in Util.utilizer.battleData.Checkpoints) Assert.Contains("TxtStageUnavailable: " + checkpoint, selector);
			Assert.DoesNotContain("TxtStageAvailable", selector);
			Assert.DoesNotContain("BtnStageBonus", selector);	// method 4: no bonus stage before stage 1 is passed
			// eventData is private, so it is read by reflection; renaming that field breaks this
			// at run time, not at compile time.
			string events = (string)typeof(Battle).GetField("eventData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Battle);
			Assert.Contains("\"event_id\":2", events);	// method 13's answer, kept for the result

			game.Do("tap BtnFirstStage");
			// Tapping the first stage spends a scroll at once: 5 becomes 4 in playerData and in
			// PlayerProperties[8], before the tutorial opens.
			Assert.Equal(4, Util.utilizer.playerData.MyQuests);
			Assert.Equal(4, PlayerPrefsX.GetIntArray("PlayerProperties")[8]);
			Assert.Equal(1, PlayerPrefsX.GetIntArray("PlayerRecords")[4]);
			Assert.NotEmpty(PlayerPrefsX.GetStringArray("TimeQuestPause"));	// the quest countdown starts from a full 5
			Assert.True(game.Host.WaitUntil(() => game.CanClick("pTutBattle"), 5f));
			game.Do("tap BtnSkip");
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 1"), 6f), game.Show());
			Assert.Equal(1, Battle.StageLevel);
			Assert.True(Battle.CanShoot);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheFirstBattleShowsTheFivePageTutorialWhoseDoneSavesItSoTheNextBattleStartsWithoutIt()
	{
		using (TestGame game = new TestGame())
		{
			EnterBattle(game);
			game.Do("tap BtnFirstStage");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("pTutBattle") && game.Show().Contains("TxtTitle: Getting Started"), 5f), game.Show());
			// The tutorial holds the battle paused for as long as it is open.
			Assert.True(Battle.Paused);
			Assert.Contains("buttons: BtnSkip BtnNext", game.Show());
			// Each half-second wait lets the page's text change before Show reads it.
			game.Do("tap BtnNext", "wait 0.5");
			Assert.Contains("TxtTitle: Attack\n  TxtContent: Swipe toward an enemy to throw your weapon.", game.Show());
			game.Do("tap BtnBack", "wait 0.5");
			Assert.Contains("TxtTitle: Getting Started", game.Show());
			string[] pages = { "Attack", "Change Weapon", "Use Items", "Watch Out!" };
			foreach (string page in pages)
			{
				game.Do("tap BtnNext", "wait 0.5");
				Assert.Contains("TxtTitle: " + page, game.Show());
			}
			Assert.Contains("buttons: BtnBack BtnDone", game.Show());
			// Paging to the last page saves nothing; only BtnDone writes TutBattleDone.
			Assert.False(PlayerPrefsX.GetBool("TutBattleDone", false));

			game.Do("tap BtnDone", "wait 2");
			Assert.True(PlayerPrefsX.GetBool("TutBattleDone", false));
			Assert.DoesNotContain("pTutBattle", game.Show());
			Assert.True(game.Host.WaitUntil(() => Battle.CanShoot && game.Show().Contains("TxtStageLevel: 1"), 6f), game.Show());
			Assert.False(Battle.Paused);

			// Restart keeps the data folder, so the saved TutBattleDone carries over and the stage
			// opens straight to shooting.
			game.Restart();
			EnterBattle(game);
			game.Do("tap BtnFirstStage");
			Assert.True(game.Host.WaitUntil(() => Battle.CanShoot, 6f), game.Show());
			Assert.False(Battle.Paused);
			Assert.Null(game.Host.Find("pTutBattle(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void EnemiesComeOnTheirTimersASwipeThrowsTheShurikenWhoseHitsAndKillsCountAndAfterTheStagesTimeTheBossesDeathBringsStageTwo()
	{
		using (TestGame game = new TestGame())
		{
			EnterBattle(game);
			StartFirstStage(game);
			BaseWeapon shuriken = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			// A fresh save's shuriken holds 30.
			Assert.Equal(30, shuriken.CurrentInStock);

			// RangedNinja0 comes first (every 9 s), RangedNinja1 next (every 15 s)
			BaseEnemy ninja = null;
			Assert.True(game.Host.WaitUntil(() => (ninja = Hittable("RangedNinja0(Clone)")) != null, 16f), game.Show());
			// RangedNinja1's later timer means it cannot be hittable yet.
			Assert.Null(Hittable("RangedNinja1(Clone)"));
			ThrowAt(game, ninja);
			Assert.True(game.Host.WaitUntil(() => Battle.Kills == 1, 1f));
			Assert.Equal(0, ninja.CurrentHP);
			// One RangedNinja0 kill is worth 100 score, 10 exp and 4 coins.
			Assert.Equal(100, Battle.Score);
			Assert.Equal(10, Battle.ExpGained);
			Assert.Equal(4, Battle.Coin);
			Assert.NotNull(game.Host.Find("Coin(Clone)"));	// the dropped coins fly out
			// EnemiesInBattle is read by index up to its size field; the dead ninja must be out of
			// it.
			Assert.DoesNotContain(ninja.gameObject, Enumerable.Range(0, Battle.EnemiesInBattle.size).Select(i => Battle.EnemiesInBattle[i]));
			Assert.Contains("TxtScore: 100\n  TxtKills: 1\n  TxtCoin: 4", game.Show());

			BaseEnemy twin = null;
			Assert.True(game.Host.WaitUntil(() => (twin = Hittable("RangedNinja1(Clone)")) != null, 10f), game.Show());
			// UnityEngine.Object's == makes a destroyed object equal null, so this checks the
			// ninja was destroyed.
			Assert.True(ninja == null);	// faded out and gone
			ThrowAt(game, twin);
			Assert.True(game.Host.WaitUntil(() => twin.CurrentHP < 19, 1f));
			Assert.Equal(9, twin.CurrentHP);	// 19 - 10
			ThrowAt(game, twin);
			Assert.True(game.Host.WaitUntil(() => Battle.Kills == 2, 1f));
			// The twin adds 150, so 100 becomes 250.
			Assert.Equal(250, Battle.Score);
			// Two throws cost 2 of the 30; one may already be back, and after 3 s all are.
			Assert.InRange(shuriken.CurrentInStock, 27, 29);	// one a throw, one back a second
			game.Do("wait 3");
			Assert.Equal(30, shuriken.CurrentInStock);

			// FightUntil gets 80 s to reach the boss part and then 40 s more for the first boss
			// kill.
			Assert.True(FightUntil(game, () => Battle.IsBossPart, 80f), game.Show());
			Assert.True(FightUntil(game, () => Battle.Bosses == 1, 40f), game.Show());
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 2"), 6f), game.Show());
			Assert.Equal(2, Battle.StageLevel);
			Assert.False(Battle.Over);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void PauseStopsTheBattleItsTogglesAreSavedContinueResumesTheBackKeyPausesAgainAndQuitEndsTheBattle()
	{
		using (TestGame game = new TestGame())
		{
			EnterBattle(game);
			StartFirstStage(game);
			game.Do("tap BtnPause", "wait 1");
			Assert.Contains("[popup pPause]", game.Show());
			Assert.True(Battle.Paused);
			// A time scale of 0 freezes Time.time, which the toggle taps below must leave
			// unchanged.
			Assert.Equal(0f, Time.timeScale);
			float battleTime = Time.time;
			bool weather = Util.utilizer.Ambient.activeSelf;
			game.Do("tap CbxSound", "tap CbxMusic", "tap CbxWeather", "wait 1");
			Assert.Equal(battleTime, Time.time);	// the battle's clock stands still
			// The weather toggle's expected text depends on Ambient's state at pause time; sound
			// and music read on while their saved sizes are 0.
			Assert.Contains("CbxWeather=" + (weather ? "on" : "off") + " CbxSound=on CbxMusic=on", game.Show());
			Assert.Equal(0f, PlayerPrefs.GetFloat("SoundSize"));
			Assert.Equal(0f, PlayerPrefs.GetFloat("MusicSize"));
			// GetBool's default is the old state, so this passes only if WeatherOn was saved as
			// its opposite.
			Assert.Equal(!weather, PlayerPrefsX.GetBool("WeatherOn", weather));

			game.Do("tap BtnContinue", "wait 2");
			Assert.DoesNotContain("pPause", game.Show());
			Assert.False(Battle.Paused);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Time.time > battleTime);

			// The back key opens the same pause popup as BtnPause.
			game.Do("key Escape", "wait 1");
			Assert.Contains("[popup pPause]", game.Show());
			Assert.True(Battle.Paused);
			game.Do("tap BtnQuit", "wait 3");
			Assert.True(Battle.Over);
			// Quitting from pause puts the time scale back to 1 while game over shows.
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("pPause", game.Show());
			Assert.Contains("[popup pGameOver]\n  TxtText1: Game Over\n  TxtText2: Touch to continue\n  buttons: PopupBackground", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void EnemyHitsBringTheHPToZeroAndWithoutARevivalStoneTheGameOverTouchSavesTheRecordsAndOpensTheResult()
	{
		using (TestGame game = new TestGame())
		{
			FirstKill(game);

			int hp = Battle.PlayerHP;
			// The baseline is taken after the first kill; within 20 s some enemy shuriken must
			// have lowered it.
			Assert.True(game.Host.WaitUntil(() => Battle.PlayerHP < hp, 20f));	// its shurikens reach the HitArea
			Assert.True(game.Host.WaitUntil(() => Battle.Over, 200f), game.Show());	// the boss's volleys finish it
			Assert.True(Battle.IsBossPart);
			Assert.True(Battle.PlayerHP <= 0);
			// With no revival stone the death goes straight to game over, with no continue popup.
			Assert.DoesNotContain("pContinueConfirm", game.Show());
			TouchGameOver(game);
			game.Do("wait 0.5");
			// Dying in stage 1 leaves StagePassed at a single 0.
			Assert.Equal(new[] { 0 }, PlayerPrefsX.GetIntArray("StagePassed"));
			int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
			Assert.Equal(10, properties[0]);	// exp
			// 500 starting coins plus the first kill's 4; the records match that kill's figures.
			Assert.Equal(504, properties[1]);	// coins
			Assert.Equal(4, properties[8]);	// quest scrolls
			Assert.Equal(new[] { 100, 1, 4 }, PlayerPrefsX.GetIntArray("PlayerRecords").Take(3));	// best score, kills, coins
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Result"), 5f), game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void WithARevivalStoneTheContinuePopupRevivesWithFullHPAndUsesTheStoneAndTheNextDeathEndsTheBattle()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			ShopTests.ToShop(game);
			game.Do("tap BtnShopItem", "wait 3", "tap ShopItem(Clone)#10", "wait 1", "tap BtnBuy", "wait 1", "tap BtnConfirm", "wait 2");	// a revival stone, 2 diamonds
			// The bought stone must be the only item in use, so the battle has it to offer on
			// death.
			Assert.Equal(new[] { 10 }, PlayerPrefsX.GetIntArray("PlayerItemsInUse"));
			game.Do("tap BtnBack");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 5f), game.Show());
			ToBattle(game);
			StartFirstStage(game);

			Assert.True(game.Host.WaitUntil(() => Battle.Over, 200f), game.Show());
			Assert.True(game.Host.WaitUntil(() => game.CanClick("pContinueConfirm"), 3f), game.Show());
			Assert.Contains("[popup pContinueConfirm]\n  TxtTitle: Use a [36FF24]Revival Stone[-] to continue?\n  buttons: BtnQuit BtnContinue", game.Show());
			game.Do("tap BtnContinue");
			// Continue brings HP back to playerData's full value and spends the stone: stock index
			// 9 falls to 0 and ItemsInUse empties.
			Assert.Equal(Util.utilizer.playerData.HP, Battle.PlayerHP);
			Assert.Equal(0, PlayerPrefsX.GetIntArray("PlayerItemStock")[9]);
			Assert.Equal(0, Util.utilizer.playerData.ItemsInUse.size);
			Assert.True(game.Host.WaitUntil(() => !Battle.Over, 3f));
			Assert.DoesNotContain("pContinueConfirm", game.Show());

			// With the stone spent, the second death ends the battle without asking.
			Assert.True(game.Host.WaitUntil(() => Battle.Over, 200f), game.Show());
			TouchGameOver(game);
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Result"), 5f), game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheResultShowsAndAddsTheBattlesFiguresAndTheServersExpBonusLevelsUpSyncsAndDoneShowsTheNewTotalsInTheMainMenu()
	{
		using (TestGame game = new TestGame())
		{
			EnterBattle(game);
			StartFirstStage(game);
			// Fights until at least 100 exp with no enemy left hittable, so no further kill
			// changes the figures read next.
			Assert.True(FightUntil(game, () => Battle.ExpGained >= 100 && Hittable() == null, 80f), game.Show());
			// Taken before quitting, to compare with the result screen.
			int kills = Battle.Kills, bosses = Battle.Bosses, coins = Battle.Coin, diamonds = Battle.Diamond, score = Battle.Score, exp = Battle.ExpGained;
			game.Do("tap BtnPause", "wait 1", "tap BtnQuit");
			TouchGameOver(game);
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Result"), 5f), game.Show());

			string result = game.Show();
			Assert.Contains("TxtKills: " + kills + "\n  TxtBoss: " + bosses + "\n  TxtCoins: " + coins + "\n  TxtDiamonds: " + diamonds + "\n  TxtTotalScore: " + score, result);
			Assert.Contains("TxtLevel: 1", result);
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("LevelUpText: Level up!"), 10f), game.Show());
			Assert.Contains("EventContent1: 50", game.Show());	// method 13: the beginner's 50% exp bonus
			Assert.True(game.Host.WaitUntil(() => Util.utilizer.playerData.AddedExp == 0, 10f));	// method 2 synced
			// The 50% bonus in integer arithmetic: 105 exp gained gives a total of 105 + 52 = 157.
			Assert.Equal(exp + exp / 2, Util.utilizer.playerData.ExpTotal);
			int level = Util.utilizer.playerData.Level;
			Assert.True(level >= 2);
			// The battle's coins land on the fresh save's 500, with nothing left in AddedCoin.
			Assert.Equal(500 + coins, Util.utilizer.playerData.Coin);
			Assert.Equal(0, Util.utilizer.playerData.AddedCoin);
			Assert.Contains("TxtLevel: " + level, game.Show());

			game.Do("tap BtnDone");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 5f), game.Show());
			// The info bar shows the new level, 500 plus the battle's coins, and 5 diamonds plus
			// the battle's.
			Assert.Contains("[infobar InfoBar]\n  TxtLevel: " + level + "\n  TxtCoin: " + (500 + coins) + "\n  TxtDiamond: " + (5 + diamonds), game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// Offline the battle gets no server events; the result still runs its end of them and opens the unlocked panel.
	[Fact]
	public void OfflineTheResultOfABattleWithExpOpensTheUnlockedPanel()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			// Switched off at the main menu, after the start has already talked to the server.
			game.Do("network off");
			ToBattle(game);
			StartFirstStage(game);
			BaseEnemy ninja = null;
			Assert.True(game.Host.WaitUntil(() => (ninja = Hittable("RangedNinja0(Clone)")) != null, 16f), game.Show());
			ThrowAt(game, ninja);
			game.Do("wait 1", "tap BtnPause", "wait 1", "tap BtnQuit");
			TouchGameOver(game);
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Result"), 5f), game.Show());
			// The panel counts as open once its alpha reaches 1.
			Assert.True(game.Host.WaitUntil(() => game.Host.Find("UnlockedPanel").GetComponent<UIPanel>().alpha == 1f, 5f));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void LeavingTheAppMidBattleGuardsTheCountersAndTheyComeBackUnchanged()
	{
		using (TestGame game = new TestGame())
		{
			FirstKill(game);
			BaseWeapon shuriken = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			System.Func<int[]> counters = () => new[] { Battle.Kills, Battle.Score, Battle.Coin, Battle.ExpGained, Battle.PlayerHP, Battle.SkillPower, shuriken.CurrentInStock, shuriken.Level };
			int[] before = counters();

			// Pause must change every one of the eight values, and resume must give each one back
			// exactly.
			game.Do("pause");
			int[] away = counters();
			// A value whose paused form happens to equal the original fails here.
			for (int i = 0; i < before.Length; i++) Assert.NotEqual(before[i], away[i]);
			game.Do("resume");
			Assert.Equal(before, counters());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
