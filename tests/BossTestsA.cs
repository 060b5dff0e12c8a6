using System.Linq;
using UnityEngine;
using Xunit;

// The bosses of stages 1 and 2 (issue 17), each met in a battle from the start: it comes after the stage's time,
// its attacks hurt the player, it answers hits as its code says, and its death brings the next stage. Stages 2 to 6 are
// fought by a veteran from a saved game, who throws at each enemy as it stands (a quick swipe: one throw hardly ever
// misses a standing enemy).
public class BossTestsA
{
	static Battle Battle { get { return Util.utilizer.goTargetScreen.GetComponent<Battle>(); } }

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

	// An enemy in place (no longer moving) that can be hit.
	static BaseEnemy Hittable()
	{
		return Object.FindObjectsOfType(typeof(BaseEnemy)).Cast<BaseEnemy>()
			.FirstOrDefault(e => e.CanBeHit && e.CurrentHP > 0 && e.GetComponent<iTween>() == null);
	}

	// A swipe from the bottom of the screen to where the enemy is.
	static void ThrowAt(TestGame game, BaseEnemy enemy)
	{
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(enemy.transform.position);
		Assert.Equal("", game.Do("swipe 400,100 " + (int)p.x + "," + (int)p.y));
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
}
