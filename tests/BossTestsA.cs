using System.Linq;
using UnityEngine;
using Xunit;
using static Fight;

// The bosses of stages 1, 2, 3, 4 and 6, each met in a battle from the start: it comes after the stage's time,
// its attacks hurt the player, it answers hits as its code says, and its death brings the next stage. Stages 2 to 6 are
// fought by a veteran from a saved game, who throws at each enemy as it stands (a quick swipe: one throw hardly ever
// misses a standing enemy).
public class BossTestsA
{
	static Battle Battle { get { return Fight.Battle; } }

	// Main menu → Prepare → Battle → the first stage, or the checkpoint's, the tutorial skipped: the stage's banner shows.
	static void EnterStage(TestGame game, int checkpoint = 0)
	{
		game.Do("wait 1", "tap BtnStartQuest");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("tap BtnBattle");
		Assert.True(game.Host.WaitUntil(() => GameObject.Find("pLevelSelector(Clone)") != null && GameObject.Find("pLevelSelector(Clone)").GetComponent<LevelSelector>().CanClick, 10f), game.Show());
		game.Do(checkpoint > 0 ? "tap BtnStagePorter" : "tap BtnFirstStage");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("pTutBattle"), 5f), game.Show());
		game.Do("tap BtnSkip");
		Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: " + System.Math.Max(1, checkpoint)), 6f), game.Show());
	}

	// A saved game (written between two sessions, as GameSettings writes it) whose player earned enough experience offline
	// to be at that level: the next start syncs it to the server (method 2 adds it).
	static void Veteran(TestGame game, int level, int stagePassed = 0)
	{
		int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
		properties[5] = Util.utilizer.playerData.GetExpAtLevel(level);
		PlayerPrefsX.SetIntArray("PlayerProperties", properties);
		PlayerPrefsX.SetIntArray("StagePassed", new[] { stagePassed });
		game.Restart();
		game.ToMainMenu();
		Assert.True(game.Host.WaitUntil(() => Util.utilizer.playerData.Level == level, 5f), "level " + Util.utilizer.playerData.Level);
		if (game.Host.Find("pNoticeBoard(Clone)") != null) game.Do("tap BtnClose", "wait 1");
	}

	// Throws that many at the enemy's place, a quick swipe each, without waiting for them to land.
	static void Volley(TestGame game, BaseEnemy enemy, int throws)
	{
		for (int i = 0; i < throws; i++)
		{
			Vector3 p = UICamera.mainCamera.WorldToScreenPoint(enemy.transform.position);
			Assert.Equal("", game.Do("swipe 400,100 " + (int)p.x + "," + (int)p.y + " 0.05"));
		}
	}

	// Runs the battle until the condition holds, throwing at every enemy that can be hit as it comes (a quick swipe each).
	static bool FightUntil(TestGame game, System.Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += 0.1f)
		{
			if (condition()) return true;
			BaseEnemy enemy = Hittable();
			if (enemy != null && !Battle.Over) Volley(game, enemy, 1);
			else game.Do("wait 0.1");
		}
		return condition();
	}

	// Throws at the enemy, when it stands and can be hit (and the condition holds), until a throw lands (its HP falls).
	static bool Hit(TestGame game, BaseEnemy enemy, System.Func<bool> when = null)
	{
		int hp = enemy.CurrentHP;
		for (float end = Time.time + 15f; Time.time < end; )
		{
			if (enemy.CanBeHit && enemy.GetComponent<iTween>() == null && (when == null || when()))
			{
				Volley(game, enemy, 1);
				if (game.Host.WaitUntil(() => enemy.CurrentHP < hp, 0.5f)) return true;
			}
			else game.Do("wait 0.03");
		}
		return false;
	}

	// Throws at those enemies, as they stand, until each is dead or gone.
	static bool ShootDown(TestGame game, BaseEnemy[] enemies, float seconds = 20f)
	{
		for (float t = 0f; t < seconds; t += 0.4f)
		{
			BaseEnemy target = enemies.FirstOrDefault(e => e != null && e.CurrentHP > 0 && e.CanBeHit && e.GetComponent<iTween>() == null);
			if (enemies.All(e => e == null || e.CurrentHP <= 0)) return true;
			if (target != null) ThrowAt(game, target);
			else game.Do("wait 0.4");
		}
		return false;
	}

	// Runs until the player's HP falls by exactly that much in one frame.
	static bool WaitForHit(TestGame game, int damage, float seconds)
	{
		int last = Battle.PlayerHP;
		return game.Host.WaitUntil(() => { int hp = Battle.PlayerHP; bool hit = last - hp == damage; last = hp; return hit; }, seconds);
	}

	static T Boss<T>(TestGame game) where T : BaseEnemy
	{
		T boss = null;
		Assert.True(game.Host.WaitUntil(() => (boss = Object.FindObjectOfType(typeof(T)) as T) != null, 5f), game.Show());
		return boss;
	}

	static GameObject Child(Component parent, string name) { return Util.utilizer.FindChildByName(parent.transform, name).gameObject; }

	// The enemy shurikens in the battle that deal that much.
	static GameObject[] Shurikens(int damage)
	{
		return EngineLoop.AllObjects().Where(go => go.GetComponent<EnemyShuriken>() != null && go.GetComponent<EnemyShuriken>().BaseDamage == damage
			&& go.transform.root.GetComponent<Battle>() != null).ToArray();
	}

	[Fact]
	public void Boss1RollsInAsAStormThrowsVolleysForItsDamageMoreShurikensUnderAFifthOfItsHPAndItsDeathBringsStageTwo()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Veteran(game, 10);
			EnterStage(game);
			Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f), game.Show());
			Boss1 boss = Boss<Boss1>(game);
			Assert.Equal(new Vector3(0, 1200, 0), boss.transform.localPosition);	// above the screen
			Assert.Equal(55, boss.CurrentHP);	// 50 grown to level 1
			Assert.Equal(33, boss.Damage);

			// it rolls in as a storm, out of reach, and stands at the top
			GameObject storm = Child(boss, "SprtStormForm");
			Assert.True(game.Host.WaitUntil(() => storm.activeSelf, 4f));
			Assert.False(boss.CanBeHit);
			Assert.True(game.Host.WaitUntil(() => boss.CanBeHit, 2f));
			Assert.False(storm.activeSelf);
			Assert.Equal(new Vector2(0, 300), (Vector2)boss.transform.localPosition);

			// each roll opens with a volley that hits the player for its damage
			Assert.True(WaitForHit(game, 33, 15f), game.Show());

			// four hits of 12 (10 by the player's attack of 1.2) leave 7 of 55, under a fifth: each attack then throws one more
			// shuriken
			for (int i = 0; i < 4; i++) Assert.True(Hit(game, boss), "hit " + i);
			Assert.Equal(7, boss.CurrentHP);
			Assert.Equal(7f / 55f, Child(boss, "HPBar").GetComponent<UISlider>().value, 3);
			GameObject[] thrown = Shurikens(33);
			Assert.True(game.Host.WaitUntil(() => boss.ShotMultiplier == 2, 10f));
			Assert.Equal(2, Shurikens(33).Except(thrown).Count());
			thrown = Shurikens(33);
			Assert.True(game.Host.WaitUntil(() => boss.ShotMultiplier == 3, 10f));
			Assert.Equal(3, Shurikens(33).Except(thrown).Count());

			Assert.True(Hit(game, boss));
			Assert.Equal(0, boss.CurrentHP);
			Assert.Equal(1, Battle.Bosses);
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 2"), 6f), game.Show());
			Assert.True(game.Host.WaitUntil(() => boss == null, 3f));	// faded out and gone
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	static NinjaEnemy1[] Disciples()
	{
		return Object.FindObjectsOfType(typeof(NinjaEnemy1)).Cast<NinjaEnemy1>().Where(n => n.IsDisciple).ToArray();
	}

	// A veteran (level 100, saved) fights through stage 1 to stage 2's boss.
	[Fact]
	public void Boss3LandsWithAQuakeSummonsDisciplesNowAndEveryTwentySecondsAttacksForItsDamageAndItsDeathBringsStageThree()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Veteran(game, 100);
			EnterStage(game);
			Assert.True(FightUntil(game, () => Battle.StageLevel == 2 && !Battle.IsBossPart, 200f), game.Show());
			Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f), game.Show());
			Boss3 boss = Boss<Boss3>(game);
			Assert.Equal(new Vector2(0, 800), (Vector2)boss.transform.localPosition);	// above the screen
			Assert.False(boss.CanBeHit);
			Assert.Equal(120, boss.CurrentHP);	// 80 grown to level 5
			Assert.Equal(37, boss.Damage);

			// its disciples come at once, as enemies of the battle
			Assert.True(game.Host.WaitUntil(() => Disciples().Length == 2, 1f), game.Show());
			System.Collections.Generic.HashSet<NinjaEnemy1> summoned = new System.Collections.Generic.HashSet<NinjaEnemy1>(Disciples());
			foreach (NinjaEnemy1 disciple in summoned) Assert.True(Battle.EnemiesInBattle.Contains(disciple.gameObject));
			float summonedAt = Time.time;

			// it drops 600 onto the field: the ground cracks under it (behind the moving background's layer), the quake plays
			// and the camera shakes; then it stands and can be hit
			GameObject cracks = null;
			Assert.True(game.Host.WaitUntil(() => (cracks = GameObject.Find("eLandCracks(Clone)")) != null, 4f));
			Assert.Equal(new Vector2(0, 200), (Vector2)boss.transform.localPosition);
			Assert.Equal(new Vector2(0, 200), (Vector2)cracks.transform.localPosition);
			Assert.Equal(Util.utilizer.MovingBackground.transform.parent, cracks.transform.parent);
			Assert.Equal(1, Child(boss, "eLandQuake").GetComponent<ParticleSystem>().timesPlayed);
			Assert.NotNull(Util.utilizer.WorldCamera.GetComponent<iTween>());
			Assert.True(game.Host.WaitUntil(() => boss.CanBeHit, 1f));

			// with the disciples shot down, its attacks hit the player for its damage
			Assert.True(ShootDown(game, summoned.ToArray()), game.Show());
			Assert.True(WaitForHit(game, 37, 20f), game.Show());

			// a hit takes 30 (10 by the veteran's attack of 3; throws at the disciples may have hit it too), the HP bar shows it
			// and sparks fly off its armour
			System.Func<int> sparks = () => Battle.EMCController.GetComponentsInChildren<ParticleSystem>(true).Sum(p => p.timesPlayed);
			int sparked = sparks(), hp = boss.CurrentHP;
			Assert.True(Hit(game, boss));
			Assert.Equal(hp - 30, boss.CurrentHP);
			Assert.True(Child(boss, "HPBar").activeSelf);
			Assert.Equal((hp - 30) / 120f, Child(boss, "HPBar").GetComponent<UISlider>().value);
			Assert.True(sparks() > sparked);

			// the next disciples come DiscipleRespawnDelay (20 s, and up to 1 more) after the first
			Assert.True(game.Host.WaitUntil(() => Disciples().Any(d => !summoned.Contains(d)), 25f), Time.time - summonedAt + " " + string.Join(",", Object.FindObjectsOfType(typeof(BaseEnemy)).Select(e => e.name)));
			Assert.InRange(Time.time - summonedAt, 20f, 21.2f);
			Assert.Equal(2, Disciples().Count(d => !summoned.Contains(d)));
			Assert.True(cracks == null);	// gone 6 s after the landing

			Assert.True(FightUntil(game, () => Battle.Bosses == 2, 40f), game.Show());
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 3"), 6f), game.Show());
			Assert.True(game.Host.WaitUntil(() => boss == null, 3f));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	static Bat[] BatsOf(Boss4 boss)
	{
		return Object.FindObjectsOfType(typeof(Bat)).Cast<Bat>().Where(b => b.Owner == boss.gameObject).ToArray();
	}

	// A veteran (level 150, saved) fights through stages 1 and 2 to stage 3's boss. Its moves come at random (the bat form
	// in a fifth of its turns, about 2.5 s each): the test meets them for up to 250 s, in which the two bat forms it needs
	// come but for a chance of about one in a hundred million.
	[Fact]
	public void Boss4TeleportsAndSlashesForItsDamageTurnsIntoBatsThatChargeForHalfOfItAndDashesReformsAndItsDeathBringsStageFour()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Veteran(game, 150);
			EnterStage(game);
			for (int stage = 2; stage <= 3; stage++) Assert.True(FightUntil(game, () => Battle.StageLevel == stage && !Battle.IsBossPart, 200f), game.Show());
			Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f), game.Show());
			Boss4 boss = Boss<Boss4>(game);
			Assert.Equal(160, boss.CurrentHP);	// 80 grown to level 10
			Assert.Equal(48, boss.Damage);
			Assert.True(ClearField(game), game.Show());

			// it shows at (0, 200) as its five bats fly into it and fade; they are the battle's enemies, each worth half its damage
			Assert.True(game.Host.WaitUntil(() => BatsOf(boss).Length == 5, 3f), game.Show());
			Bat[] fused = BatsOf(boss);
			game.Do("wait 0.1");
			Assert.All(fused, b => Assert.True(Battle.EnemiesInBattle.Contains(b.gameObject) && b.Damage == 24 && !b.CanBeHit));
			Assert.True(game.Host.WaitUntil(() => boss.CanBeHit, 3f));
			Assert.Equal(new Vector2(0, 200), (Vector2)boss.transform.localPosition);
			Assert.All(fused, b => Assert.Equal(new Vector2(0, 350), (Vector2)b.transform.localPosition));
			Assert.All(fused, b => Assert.Equal(0f, Child(b, "Panel").GetComponent<UIPanel>().alpha));

			// its turns, met as they come: it goes dark and comes back elsewhere to slash (the slash shows, its volley hits for 48);
			// or it spreads its wings into the bats, which charge from it while it waits aside at x -600: the first time they are
			// left alone, they hit for 24 each, the first to land sends it dashing across in its slash form and it reforms at
			// (0, 200) with five new bats; the next time the player's fire sweeps the screen and kills them all, and it reforms at
			// once, neither dashing nor hurting the player
			GameObject avatar = Child(boss, "SprtAvatar"), slash = Child(boss, "SprtSlash"), slashForm = Child(boss, "SlashForm");
			bool dark = false, teleported = false, slashShown = false, slashHit = false, dashed = false, burnt = false;
			Vector3 at = boss.transform.localPosition;
			int hp = Battle.PlayerHP;
			for (float until = Time.time + 250f; Time.time < until && !(slashHit && dashed && burnt); )
			{
				game.Host.WaitUntil(() => false, 0.01f);
				int drop = hp - Battle.PlayerHP;
				hp = Battle.PlayerHP;
				if (!avatar.activeSelf && !boss.CanBeHit) { dark = true; at = boss.transform.localPosition; }
				if (dark && avatar.activeSelf && boss.CanBeHit && boss.transform.localPosition != at) teleported = true;
				if (teleported && slash.activeSelf) slashShown = true;
				if (slashShown && drop == 48) slashHit = true;
				Bat[] charging = BatsOf(boss).Where(b => b.CanBeHit).ToArray();
				if (charging.Length == 0 || boss.transform.localPosition.x != -600) continue;
				dark = teleported = slashShown = false;
				if (!dashed)
				{
					int before = Battle.PlayerHP;
					Assert.True(game.Host.WaitUntil(() => Battle.PlayerHP < before, 3f));	// the first bats to land (some may land together)
					Assert.Equal(0, (before - Battle.PlayerHP) % 24);
					Assert.True(slashForm.activeSelf);
					Assert.True(game.Host.WaitUntil(() => !slashForm.activeSelf && boss.CanBeHit, 3f));
					dashed = true;
				}
				else
				{
					int kills = Battle.Kills;
					Assert.Equal("", game.Do("tap BtnSkill1"));
					Assert.True(game.Host.WaitUntil(() => charging.All(b => b.CurrentHP <= 0), 3f), game.Show());
					Assert.True(game.Host.WaitUntil(() => boss.CanBeHit, 2f));
					Assert.Equal(kills + 5, Battle.Kills);
					Assert.Equal(160, boss.CurrentHP);	// out of the fire's reach
					burnt = true;
				}
				Assert.Equal(new Vector2(0, 200), (Vector2)boss.transform.localPosition);
				Assert.Equal(5, BatsOf(boss).Count(b => b.CurrentHP > 0 && !b.CanBeHit));	// its new bats
				hp = Battle.PlayerHP;
			}
			Assert.True(slashHit && dashed && burnt, "slash " + slashHit + " dashed " + dashed + " burnt " + burnt);

			Assert.True(FightUntil(game, () => Battle.Bosses == 3, 40f), game.Show());
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 4"), 6f), game.Show());
			Assert.True(game.Host.WaitUntil(() => boss == null, 3f));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// A veteran (level 100, saved) fights through stages 1 to 3 to stage 4's boss. Its moves come at random (a melee charge
	// in about a quarter of its turns, about 2 s each): the test waits up to 120 s for the first and 150 s for the next, in
	// which they come but for a chance under one in a million.
	[Fact]
	public void Boss5DefendsSlashesChargesAtThePlayerUnlessHitFourTimesAndAfterFifteenQuickHitsGoesInsaneAndItsDeathBringsStageFive()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Veteran(game, 100);
			EnterStage(game);
			for (int stage = 2; stage <= 4; stage++) Assert.True(FightUntil(game, () => Battle.StageLevel == stage && !Battle.IsBossPart, 200f), game.Show());
			Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f), game.Show());
			Boss5 boss = Boss<Boss5>(game);
			Assert.Equal(750, boss.CurrentHP);	// 300 grown to level 15
			Assert.Equal(50, boss.Damage);

			// it comes as five shadows flying in from the sides onto it, then stands defending (its guard takes half)
			System.Func<int> shadows = () => boss.transform.parent.GetComponentsInChildren<UISprite>(true)
				.Count(sprite => sprite.transform.parent == boss.transform.parent && sprite.spriteName == "boss5_1" && sprite.alpha == 0.5f);
			Assert.True(game.Host.WaitUntil(() => shadows() == 5, 4f), game.Show());
			Assert.True(ClearField(game), game.Show());
			Assert.True(game.Host.WaitUntil(() => boss.CanBeHit, 6f), game.Show());
			Assert.True(game.Host.WaitUntil(() => shadows() == 0, 2f));	// each gone as it lands
			Assert.True(game.Host.WaitUntil(() => boss.Defense == 0.5f, 0.1f));	// defending, as its Update says

			// its turns, watched: its slashes throw a shuriken that hits for its damage (50); a charge left alone ends with it
			// leaping at the player for twice its damage (the hit limit of 4 over 2)
			ParticleSystem charge = Child(boss, "eCharge").GetComponent<ParticleSystem>();
			bool slashHit = false, charged = false, chargeHit = false;
			int hp = Battle.PlayerHP, charges = 0;
			Assert.True(game.Host.WaitUntil(() =>
			{
				int drop = hp - Battle.PlayerHP;
				hp = Battle.PlayerHP;
				if (drop == 50) slashHit = true;
				if (charge.timesPlayed > charges) { charges = charge.timesPlayed; charged = true; }
				if (charged && drop == 100) chargeHit = true;
				return slashHit && chargeHit;
			}, 120f), "slash " + slashHit + " charged " + charged + " hit " + chargeHit);

			// the next charge, met with fifteen quick hits (30 each: it is not defending): the fourth puts the charge out, the
			// warning shows from the fifth and grows at the tenth, and at the fifteenth it leaps at the player and strikes three
			// times for its damage
			Assert.True(game.Host.WaitUntil(() => charge.timesPlayed > charges, 150f));
			GameObject warning = Child(boss, "AgroWarning");
			for (int i = 1; i <= 15; i++)
			{
				int bossHP = boss.CurrentHP, tries = 0;
				do Volley(game, boss, 1);	// again if the throw met one of its shurikens still in the air
				while (!game.Host.WaitUntil(() => boss.CurrentHP < bossHP, 0.3f) && ++tries < 3);
				Assert.Equal(bossHP - 30, boss.CurrentHP);
				if (i < 15) Assert.Equal(i >= 4 ? 0f : 30f, charge.emissionRate);
				if (i < 15) Assert.Equal(i >= 5, warning.activeSelf);
				if (i >= 5 && i < 15) Assert.Equal(i >= 10 ? 1f : 0.75f, warning.transform.localScale.x);
			}
			Assert.Equal(300, boss.CurrentHP);
			Assert.True(WaitForHit(game, 50, 1f));
			Assert.True(WaitForHit(game, 50, 0.2f));
			Assert.True(WaitForHit(game, 50, 0.2f));
			float row = Battle.HitArea.transform.parent.parent.localPosition.y;
			Assert.InRange(boss.transform.localPosition.y, row - 20f, row + 20f);	// at the player's row (each strike jolts it by up to 5)

			// back on guard, a hit takes half
			Assert.True(game.Host.WaitUntil(() => boss.Defense == 0.5f, 3f));
			Assert.True(Hit(game, boss));
			Assert.Equal(285, boss.CurrentHP);

			Assert.True(FightUntil(game, () => Battle.Bosses == 4, 60f), game.Show());
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 5"), 6f), game.Show());
			Assert.True(game.Host.WaitUntil(() => boss == null, 3f));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// Shoots the enemies of the stage that are still about (not the boss or its own), until none is left.
	static bool ClearField(TestGame game, float seconds = 20f)
	{
		System.Func<BaseEnemy[]> left = () => Object.FindObjectsOfType(typeof(BaseEnemy)).Cast<BaseEnemy>()
			.Where(e => e.enemyRate != BaseEnemy.EnemyRate.Boss && !(e is Boss6Ki) && !(e is Bat) && e.CurrentHP > 0).ToArray();
		for (float t = 0f; t < seconds; t += 0.4f)
		{
			BaseEnemy[] enemies = left();
			if (enemies.Length == 0) return true;
			BaseEnemy target = enemies.FirstOrDefault(e => e.CanBeHit && e.GetComponent<iTween>() == null);
			if (target != null) ThrowAt(game, target);
			else game.Do("wait 0.4");
		}
		return left().Length == 0;
	}

	static Boss6Ki[] Souls() { return Object.FindObjectsOfType(typeof(Boss6Ki)).Cast<Boss6Ki>().ToArray(); }

	// Throws at a soul in flight, aimed a few frames ahead of it; whether it is struck.
	static bool StrikeAt(TestGame game, Boss6Ki soul)
	{
		Vector3 from = soul.transform.position;
		EngineLoop.Step();
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(soul.transform.position + (soul.transform.position - from) * 4);
		Assert.Equal("", game.Do("swipe 400,100 " + (int)p.x + "," + (int)p.y + " 0.05", "wait 0.1"));
		return !soul.CanBeHit && soul.GetComponent<iTween>() != null;	// asleep before its path ended
	}

	static bool Flying(Boss6Ki soul) { return soul.CanBeHit && soul.GetComponent<iTween>() != null; }

	// A veteran (level 150, saved) who has passed stage 4 starts at the stage 5 checkpoint and fights to stage 6's boss. Its
	// moves come at random (the charge in a fifth of its turns, about 3 s each): the test meets them for up to 300 s, in which
	// the two charges it needs come but for a chance of about one in a hundred million; a throw aimed ahead of a soul in
	// flight strikes it about two times in five, and each throw of souls gives several tries.
	[Fact]
	public void Boss6ThrowsItsSoulsForAShareOfItsDamageEachUnlessStruckSlashesWithItsCursedHandUnlessHitFiveTimesAndItsDeathBringsStageSeven()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Veteran(game, 150, 4);
			EnterStage(game, 5);
			Assert.True(FightUntil(game, () => Battle.StageLevel == 6 && !Battle.IsBossPart, 200f), game.Show());
			Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f), game.Show());
			Boss6 boss = Boss<Boss6>(game);
			Assert.InRange(boss.transform.localPosition.y, 300f, 350f);
			Assert.False(boss.CanBeHit);
			Assert.Equal(700, boss.CurrentHP);	// 200 grown to level 25
			Assert.Equal(60, boss.Damage);
			Assert.True(ClearField(game), game.Show());

			// its six souls leave it for the ring around it, which turns; then it can be hit, its guard taking all but 2 of 10
			GameObject ring = Child(boss, "SoulsRing");
			Assert.NotNull(ring.GetComponent<AnimationSimpleRotate>());
			Assert.True(game.Host.WaitUntil(() => boss.CanBeHit, 6f), game.Show());
			Boss6Ki[] souls = Souls();
			Assert.Equal(6, souls.Length);
			Assert.All(souls, soul => Assert.Equal(ring.transform, soul.transform.parent.parent));
			Assert.Equal(0.85f, boss.Defense);
			Assert.True(Hit(game, boss, () => boss.Defense == 0.85f));
			Assert.Equal(692, boss.CurrentHP);	// (10 - 8) by the veteran's attack of 4

			// its turns, met as they come: the first throw of souls left alone hits the player for a sixth of 1.2 times its damage
			// each (72 for six); the first charge left alone ends in the cursed hand's slash for 3.7 times it (222); the next charge
			// met with five quick hits in its 1.5 s ends without a slash; in the next throw, a soul struck in flight falls asleep
			// and deals nothing when its path ends (it does not burst) and the throw is spent on it
			bool soulsHit = false, slashed = false, countered = false, struck = false;
			int hp = Battle.PlayerHP;
			for (float until = Time.time + 300f; Time.time < until && !(soulsHit && slashed && countered && struck); )
			{
				game.Host.WaitUntil(() => false, 0.01f);
				if (hp - Battle.PlayerHP == 222) slashed = true;
				hp = Battle.PlayerHP;
				if (souls.Any(Flying) && (!soulsHit || !struck))
				{
					int[] bursts = souls.Select(soul => soul.eXplode0.timesPlayed).ToArray();
					bool spent = false;
					for (int i = 0; i < 10 && soulsHit && souls.Any(Flying) && !spent; i++)
					{
						Boss6Ki soul = souls.First(Flying);
						if (!StrikeAt(game, soul)) continue;
						// the throw stopped where it met the soul (the soul flies on along its path, asleep)
						Assert.Contains(Object.FindObjectsOfType(typeof(Shuriken)).Cast<BaseWeapon>(), shuriken => !shuriken.SelfControl && shuriken.HitTarget
							&& Vector3.Distance(shuriken.transform.localPosition, soul.transform.localPosition) < 150f);
						spent = true;
					}
					Assert.True(game.Host.WaitUntil(() => !souls.Any(Flying), 2f));
					game.Do("wait 0.5");
					int landed = Enumerable.Range(0, 6).Count(i => souls[i].eXplode0.timesPlayed > bursts[i]);
					Assert.Equal(12 * landed, hp - Battle.PlayerHP);
					hp = Battle.PlayerHP;
					if (!soulsHit) { Assert.Equal(6, landed); soulsHit = true; }
					else if (spent) { Assert.InRange(landed, 0, 5); struck = true; }
				}
				if (boss.AvatarName == "boss6_3" && slashed && !countered)
				{
					Volley(game, boss, 5);
					Assert.True(game.Host.WaitUntil(() => boss.AvatarName == "boss6_1", 2f));
					game.Do("wait 1");
					Assert.Equal(hp, Battle.PlayerHP);
					Assert.False(Child(boss, "SprtCursedHand").activeSelf);
					countered = true;
				}
			}
			Assert.True(soulsHit && slashed && countered && struck, "souls " + soulsHit + " slash " + slashed + " countered " + countered + " struck " + struck);

			// it dies while its souls are out, its guard down (a hit takes 40), and re-forms no more
			Assert.True(FightUntil(game, () => boss.CurrentHP <= 80, 120f) && game.Host.WaitUntil(() => souls.Any(Flying), 30f), game.Show());
			for (float end = Time.time + 1.5f; Time.time < end && boss.CurrentHP > 0; ) Volley(game, boss, 1);
			Assert.Equal(0, boss.CurrentHP);
			Assert.Equal(0f, boss.Defense);
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 7"), 6f), game.Show());
			Assert.True(game.Host.WaitUntil(() => boss == null, 3f));
			Assert.All(souls, soul => Assert.True(soul == null));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
