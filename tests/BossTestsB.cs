using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Bosses 7 to 11, each from the start: main menu → Prepare → Battle → the checkpoint before its
// stage, through the stages before it, to its own stage's boss part. The player comes from a saved game written between
// two sessions (the second one offline, so that the server's record doesn't replace it): stage 10 passed, level 80
// (3560 HP, attack 2.6) and a level-10 shuriken (110 damage, 286 a hit), strong enough to finish the bosses met on the
// way before they strike and to take the boss's own attacks for minutes. A boss's choice of move is random: each test
// waits for the move it looks at with a bound past which missing it is less likely than one in a million.
public class BossTestsB
{
	static Battle Battle { get { return Util.utilizer.goTargetScreen.GetComponent<Battle>(); } }

	// The saved game: StagePassed 10 opens the checkpoints of stages 5 and 10.
	static void SavedPlayer(TestGame game)
	{
		game.ToMainMenu();
		int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
		properties[0] = 21000000;
		PlayerPrefsX.SetIntArray("PlayerProperties", properties);
		PlayerPrefsX.SetIntArray("StagePassed", new[] { 10 });
		PlayerPrefsX.SetIntArray("PlayerWeaponIDs", new[] { (int)BaseWeapon.WeaponID.Shuriken });
		PlayerPrefsX.SetIntArray("PlayerWeaponLevels", new[] { 10 });
		PlayerPrefsX.SetStringArray("PlayerWeaponStats", new[] { "0,0,0,0," });
		PlayerPrefsX.SetIntArray("PlayerWeaponInUse", new[] { (int)BaseWeapon.WeaponID.Shuriken });
		PlayerPrefsX.SetBool("TutBattleDone", true);
		game.Restart(false);
		game.ToMainMenu();
		Assert.Equal(80, Util.utilizer.playerData.Level);
	}

	// Main menu → Prepare → Battle → the checkpoint (1: stage 5, 2: stage 10).
	static void StartAtCheckpoint(TestGame game, int checkpoint)
	{
		game.Do("wait 1", "tap BtnStartQuest");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("tap BtnBattle");
		Assert.True(game.Host.WaitUntil(() => { GameObject s = GameObject.Find("pLevelSelector(Clone)"); return s != null && s.GetComponent<LevelSelector>().CanClick; }, 10f), game.Show());
		Assert.Equal("", game.Do("tap BtnStagePorter#" + checkpoint));
		Assert.True(game.Host.WaitUntil(() => Battle.CanShoot && game.Show().Contains("TxtStageLevel: " + checkpoint * 5), 8f), game.Show());
	}

	static IEnumerable<T> All<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>();
	}

	static T Find<T>() where T : Component
	{
		return All<T>().FirstOrDefault();
	}

	// An enemy in place that can be hit now, but for those the test spares.
	static BaseEnemy Foe(Func<BaseEnemy, bool> spare)
	{
		return All<BaseEnemy>().FirstOrDefault(e => e.CanBeHit && e.CurrentHP > 0 && e.GetComponent<iTween>() == null && (spare == null || !spare(e)));
	}

	// A short quick swipe that ends on the target: the weapon leaves from where the finger went down, 150 points below
	// it (or beside it and a little lower, low on the screen, above the bottom menus: a level swipe to the left would
	// throw to the right, as Utilizer.DistanceToAngleInDegree gives 0 for any level swipe).
	static void ThrowAt(TestGame game, Component target, float seconds = 0.1f)
	{
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(target.transform.position);
		Vector3 from = p.y >= 380 ? p - new Vector3(0, 150, 0) : p + new Vector3(p.x > 400 ? -150 : 150, -10, 0);
		Assert.Equal("", game.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "swipe {0},{1} {2},{3} {4}", (int)from.x, (int)from.y, (int)p.x, (int)p.y, seconds)));
	}

	// Runs the battle until the condition holds, throwing at every enemy that can be hit as it comes, but for those spared.
	static bool FightUntil(TestGame game, Func<bool> condition, float seconds, Func<BaseEnemy, bool> spare = null)
	{
		for (float t0 = Time.time; Time.time - t0 < seconds;)
		{
			if (condition()) return true;
			Assert.False(Battle.Over, "the player died");
			BaseEnemy enemy = Foe(spare);
			if (enemy != null) ThrowAt(game, enemy);
			else game.Do("wait 0.2");
		}
		return condition();
	}

	// Fights through the stages before this one (their bosses die as soon as they can be hit) to this stage's boss part:
	// the boss comes only after the stage's 90 seconds.
	static T ReachBoss<T>(TestGame game, int stage) where T : BaseEnemy
	{
		Func<BaseEnemy, bool> spare = e => e is T;
		Assert.True(FightUntil(game, () => Battle.StageLevel == stage && !Battle.IsBossPart, 600f, spare), game.Show());
		float start = Time.time;
		Assert.True(FightUntil(game, () => Battle.IsBossPart, 100f, spare), game.Show());
		Assert.InRange(Time.time - start, 88f, 91f);
		Assert.Null(Find<T>());
		T boss = null;
		Assert.True(FightUntil(game, () => (boss = Find<T>()) != null && boss.CanBeHit, 15f, spare), game.Show());
		Assert.Equal(BaseEnemy.EnemyRate.Boss, boss.enemyRate);
		return boss;
	}

	// Throws at the target whenever it is in place and can be hit (and at every other enemy but for those spared) until
	// the condition holds.
	static bool HitUntil(TestGame game, BaseEnemy target, Func<bool> condition, float seconds, Func<BaseEnemy, bool> spare = null)
	{
		return FightUntil(game, () =>
		{
			if (condition()) return true;
			if (target != null && target.CurrentHP > 0 && target.CanBeHit && target.GetComponent<iTween>() == null) ThrowAt(game, target);
			return condition();
		}, seconds, spare);
	}

	// A hit shows the boss's HP bar at what is left.
	static void HitShowsHP(TestGame game, BaseEnemy boss, Func<BaseEnemy, bool> spare)
	{
		int hp = boss.CurrentHP;
		Assert.True(HitUntil(game, boss, () => boss.CurrentHP < hp, 60f, spare), game.Show());
		Assert.True(boss.CurrentHP > 0);
		UISlider bar = Util.utilizer.FindChildByName(boss.transform, "HPBar").GetComponent<UISlider>();
		Assert.True(bar.gameObject.activeSelf);
		Assert.Equal((float)boss.CurrentHP / boss.HP, bar.value, 3);
	}

	// Throws at the boss (and all else) until it dies: it counts as a boss and the next stage begins.
	static void KillBoss(TestGame game, BaseEnemy boss, int nextStage)
	{
		int bosses = Battle.Bosses;
		Assert.True(HitUntil(game, boss, () => boss.CurrentHP == 0, 180f), game.Show());
		Assert.Equal(bosses + 1, Battle.Bosses);
		Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: " + nextStage), 8f), game.Show());
		Assert.True(boss == null);	// faded out and gone
		Assert.False(Battle.Over);
	}

	// The enemy weapons of this damage that have hit the player.
	static bool HitPlayer<T>(int damage) where T : BaseWeapon
	{
		return All<T>().Any(w => w.ItemType == BaseItem.ItemTypes.EnemyWeapon && w.HitTarget && w.BaseDamage == damage);
	}

	static int Played(Component owner, string effect)
	{
		return Util.utilizer.FindChildByName(owner.transform, effect).GetComponent<ParticleSystem>().timesPlayed;
	}

	[Fact]
	public void Boss7ComesAfterStageSevensTimeItsLeavesAndTreeMonsterHurtThePlayerItsLogsStopThrowsAndItsDeathBringsStageEight()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game);
			StartAtCheckpoint(game, 1);
			Boss7 boss = ReachBoss<Boss7>(game, 7);
			Func<BaseEnemy, bool> family = e => e is Boss7 || e is TreeMonster || e is Boss7Log;

			// it jumps about and shakes down leaves that hurt the player
			int hp = Battle.PlayerHP;
			Assert.True(FightUntil(game, () => HitPlayer<EnemyShuriken>(boss.Damage), 30f, family), game.Show());
			Assert.True(Battle.PlayerHP < hp);

			// a seed grows a tree monster that surfaces Steps times, nearer the player each time, then bites with its teeth
			TreeMonster tree = null;
			HashSet<TreeMonster> risen = new HashSet<TreeMonster>(All<TreeMonster>());
			Assert.True(FightUntil(game, () => (tree = All<TreeMonster>().FirstOrDefault(t => !risen.Contains(t))) != null, 150f, family), game.Show());
			List<float> surfaced = new List<float>();
			hp = Battle.PlayerHP;
			Assert.True(FightUntil(game, () =>
			{
				if (tree == null) return false;
				if (tree.CanBeHit && (surfaced.Count == 0 || surfaced.Last() != tree.transform.localPosition.y)) surfaced.Add(tree.transform.localPosition.y);
				return Played(tree, "eHitTarget") == 7;
			}, 20f, family), string.Join(" ", surfaced));
			Assert.Equal(tree.Steps, surfaced.Count);
			for (int i = 1; i < surfaced.Count; i++) Assert.True(surfaced[i] < surfaced[i - 1], string.Join(" ", surfaced));
			Assert.True(Battle.PlayerHP <= hp - 7 * tree.Damage);

			// logs fall in front of it: a shuriken thrown at one stops in it
			HashSet<Boss7Log> fallen = new HashSet<Boss7Log>(All<Boss7Log>());
			Boss7Log log = null;
			Assert.True(FightUntil(game, () => (log = All<Boss7Log>().FirstOrDefault(l => !fallen.Contains(l) && l.CanBeHit)) != null, 200f, family), game.Show());
			int logHP = log.CurrentHP;
			Assert.True(HitUntil(game, log, () => log.CurrentHP < logHP, 10f, family), game.Show());

			HitShowsHP(game, boss, family);
			KillBoss(game, boss, 8);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void Boss8ComesAfterStageEightsTimeItsSpiritWolfBitesUntilFiveHitsDriveItBackIsResealedAtZeroHPAndTheBosssDeathBringsStageNine()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game);
			StartAtCheckpoint(game, 1);
			Boss8 boss = ReachBoss<Boss8>(game, 8);
			Func<BaseEnemy, bool> family = e => e is Boss8 || e is Boss8Wolf;

			// the wolf ran in first and brought its master out; now it sleeps in the seal
			Boss8Wolf wolf = Find<Boss8Wolf>();
			Transform seal = boss.Seal.transform;
			Assert.Equal(seal, wolf.transform.parent);
			Assert.False(wolf.CanBeHit);

			// the master throws its notes at the player; now and then it plays the flute instead (below), and takes up its
			// notes again once the wolf is back in the seal
			int hp = Battle.PlayerHP;
			bool notes = false, wolfFought = false;
			Assert.True(FightUntil(game, () =>
			{
				if (HitPlayer<EnemyShuriken>(boss.Damage) && wolf.transform.parent == seal) notes = true;
				if (wolf.transform.parent != seal && wolf.CanBeHit && !wolfFought)
				{
					FightTheWolf(game, boss, wolf, family);
					wolfFought = true;
				}
				return notes && wolfFought;
			}, 300f, e => e is Boss8 || e is Boss8Wolf && !wolfFought), game.Show());
			Assert.True(Battle.PlayerHP < hp);

			HitShowsHP(game, boss, family);
			KillBoss(game, boss, 9);
			Assert.True(wolf == null);	// it vanished with its master
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// The flute calls the wolf out of the seal: it runs at the player and bites; five hits while it bites drive it back and
	// it charges again; at zero HP it is sealed again (a kill, and it comes back with full HP next time) and its master
	// takes up its own moves.
	static void FightTheWolf(TestGame game, Boss8 boss, Boss8Wolf wolf, Func<BaseEnemy, bool> family)
	{
		Transform seal = boss.Seal.transform;
		Assert.Equal(wolf.HP, wolf.CurrentHP);
		Assert.NotNull(boss.GetComponent<AnimationBreathing>());
		int hp = Battle.PlayerHP, bites = Played(wolf, "eHitTarget");
		Assert.True(FightUntil(game, () => Played(wolf, "eHitTarget") > bites, 10f, family), game.Show());
		Assert.True(Battle.PlayerHP <= hp - wolf.Damage);

		int hit = (int)(Battle.WeaponInUse.GetComponent<BaseWeapon>().Damage * Util.utilizer.playerData.Attack);
		Assert.True(HitUntil(game, wolf, () => wolf.transform.localPosition.y > -300f, 20f, family), game.Show());
		Assert.InRange(wolf.CurrentHP, wolf.HP - wolf.HitLimit * hit, wolf.HP - hit);
		Assert.True(FightUntil(game, () => wolf.transform.localPosition.y < -430f && wolf.GetComponent<iTween>() == null, 10f, family), game.Show());

		int kills = Battle.Kills;
		Assert.True(HitUntil(game, wolf, () => wolf.CurrentHP == 0, 20f, family), game.Show());
		Assert.Equal(kills + 1, Battle.Kills);
		Assert.True(FightUntil(game, () => wolf.transform.parent == seal && wolf.GetComponent<iTween>() == null, 10f, family), game.Show());
		Assert.False(wolf.GetComponent<Collider>().enabled);
		Assert.True(boss.CanBeHit);
	}

	[Fact]
	public void Boss9ComesAfterStageNinesTimeShootsAsItMovesTurnsUnhittableIntoAFoxWhoseNineTailedFallAndBiteAndItsDeathBringsStageTen()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game);
			StartAtCheckpoint(game, 1);
			Boss9 boss = ReachBoss<Boss9>(game, 9);
			Func<BaseEnemy, bool> family = e => e is Boss9 || e is NineTailed;

			// it moves about and shoots on the way; now and then it turns into a fox instead (below)
			int hp = Battle.PlayerHP;
			bool shots = false, foxed = false;
			Assert.True(FightUntil(game, () =>
			{
				if (HitPlayer<EnemyShuriken>(boss.Damage)) shots = true;
				if (!boss.CanBeHit && !foxed)
				{
					WatchTheFoxes(game, boss, family);
					foxed = true;
				}
				return shots && foxed;
			}, 300f, family), game.Show());
			Assert.True(Battle.PlayerHP < hp);

			HitShowsHP(game, boss, family);
			KillBoss(game, boss, 10);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// It turns white into a fox that can't be hit, hearts fly up, and nine foxes fall one after another: one is shot, the
	// others bite the player once each and fade; then it comes back and can be hit again.
	static void WatchTheFoxes(TestGame game, Boss9 boss, Func<BaseEnemy, bool> family)
	{
		GameObject heart = null;
		Assert.True(FightUntil(game, () => (heart = All<AnimationSimpleZoomInOut>().Where(h => h.name == "eHeart(Clone)").Select(h => h.gameObject).FirstOrDefault()) != null, 3f, family), game.Show());
		// a heart pulses (its AnimationSimpleZoomInOut) as it rises, and 1.2 s after it came (within the last 0.2 s) its
		// eAutoDestroy fades it out in 0.2 s and removes it
		float came = Time.time, faded = 1f;
		List<float> scales = new List<float>();
		UIPanel panel = heart.transform.Find("Panel").GetComponent<UIPanel>();
		Assert.True(game.Host.WaitUntil(() =>
		{
			if (heart == null) return true;
			scales.Add(heart.transform.localScale.x);
			if (Time.time - came > 1f) faded = Mathf.Min(faded, panel.alpha);
			return false;
		}, 2f));
		Assert.InRange(Time.time - came, 1.2f, 1.5f);
		Assert.True(scales.Max() > 1.05f && scales.Min() < 0.95f, string.Join(" ", scales));
		Assert.True(faded < 0.5f, "" + faded);
		HashSet<NineTailed> foxes = new HashSet<NineTailed>();
		Dictionary<NineTailed, bool> bit = new Dictionary<NineTailed, bool>();
		NineTailed shot = null;
		int hp = Battle.PlayerHP;
		Assert.True(FightUntil(game, () =>
		{
			foxes.UnionWith(All<NineTailed>());
			if (ReferenceEquals(shot, null)) shot = All<NineTailed>().FirstOrDefault(f => f.CanBeHit);
			if (!ReferenceEquals(shot, null) && shot != null && shot.CurrentHP > 0 && shot.CanBeHit && shot.transform.localPosition.y > -300f) ThrowAt(game, shot);
			foreach (NineTailed f in All<NineTailed>()) bit[f] = Played(f, "eHitTarget") > 0;
			bool falling = All<NineTailed>().Any(f => f.CurrentHP > 0);
			if (foxes.Count < 9 || falling) Assert.False(boss.CanBeHit);
			return foxes.Count == 9 && !falling;
		}, 20f, family), game.Show());
		Assert.Equal(0, shot.CurrentHP);
		Assert.Equal(8, foxes.Count(f => !ReferenceEquals(f, shot) && bit[f]));
		Assert.False(bit[shot]);
		NineTailed fox = foxes.First(f => !ReferenceEquals(f, shot));
		Assert.True(Battle.PlayerHP <= hp - 8 * fox.Damage);
		Assert.True(FightUntil(game, () => boss.CanBeHit, 10f, family), game.Show());
	}

	[Fact]
	public void Boss10ComesAfterStageElevensTimeDashesWithAShadowCloneThrowsKunaiTwirlsAChainBladeThatThreeHitsStopAndItsDeathBringsStageTwelve()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game);
			StartAtCheckpoint(game, 2);
			Boss10 boss = ReachBoss<Boss10>(game, 11);
			Func<BaseEnemy, bool> family = e => e is Boss10;
			Assert.Equal(3, All<Boss10Clone>().Count());	// its shadow clones, made ready as it came in a flash of lightning

			// each time its electric aura comes back, its avatar flickers (its AnimationFlickering): grey, white, grey, white
			// (a grey of 0.7, 0.8, 0.9 or 1 each time: the ten of the first five coming out 1 is less likely than one in a million)
			UISprite avatar = Util.utilizer.FindChildByName(boss.transform, "SprtAvatar").GetComponent<UISprite>();
			List<float> greys = new List<float>();
			Assert.True(game.Host.WaitUntil(() =>
			{
				Color c = avatar.color;
				if (c.r == c.g && c.g == c.b && c.r < 0.95f) greys.Add(c.r);
				return greys.Count > 0 && c == Color.white;
			}, 6f), game.Show());
			Assert.True(greys.Min() >= 0.7f, string.Join(" ", greys));

			// it dashes with a shadow clone that throws a shuriken from where the boss was, and jumps to throw three kunai
			// and comes down elsewhere; both hurt the player
			int hp = Battle.PlayerHP;
			bool cloned = false, teleported = false;
			Vector3 at = boss.transform.localPosition;
			Assert.True(FightUntil(game, () =>
			{
				if (All<Boss10Clone>().Any(c => !c.IsReady)) cloned = true;
				if (!boss.CanBeHit && Util.utilizer.FindChildByName(boss.transform, "Panel").GetComponent<UIPanel>().alpha < 0.5f) teleported = true;
				return cloned && teleported && HitPlayer<EnemyShuriken>(boss.Damage);
			}, 90f, family), game.Show());
			Assert.True(Battle.PlayerHP < hp);
			Assert.True(FightUntil(game, () => boss.CanBeHit, 5f, family));
			Assert.NotEqual(at, boss.transform.localPosition);

			// low enough, it twirls a chain blade that grows and spins, cutting the player (1.7 times its damage), and draws
			// it back in at full length or after five cuts
			EnemyChainBlade chain = null;
			Assert.True(FightUntil(game, () => (chain = Find<EnemyChainBlade>()) != null && chain.GetComponent<Collider>().enabled, 400f, family), game.Show());
			Assert.Equal((int)(boss.Damage * chain.DamageMultiplier), chain.Damage);
			hp = Battle.PlayerHP;
			float longest = 0f;
			// it spins (its AnimationSimpleRotate) while it twirls; each cut sparks (eChainBladeHit), gone after a second
			// (its eAutoDestroy)
			HashSet<float> angles = new HashSet<float>();
			Dictionary<GameObject, float> sparks = new Dictionary<GameObject, float>(), gone = new Dictionary<GameObject, float>();
			Action watchSparks = () =>
			{
				foreach (eAutoDestroy e in All<eAutoDestroy>()) if (!sparks.ContainsKey(e.gameObject)) sparks[e.gameObject] = Time.time;
				foreach (GameObject g in sparks.Keys) if (g == null && !gone.ContainsKey(g)) gone[g] = Time.time;
			};
			Assert.True(FightUntil(game, () =>
			{
				longest = Mathf.Max(longest, chain.Chain.fillAmount);
				angles.Add(chain.transform.localEulerAngles.z);
				watchSparks();
				return !chain.GetComponent<Collider>().enabled;
			}, 15f, family), game.Show());
			Assert.True(angles.Count > 3, string.Join(" ", angles));
			Assert.True(game.Host.WaitUntil(() => { watchSparks(); return gone.Count == sparks.Count; }, 1.5f));
			Assert.NotEmpty(sparks);
			Assert.All(sparks, s => Assert.InRange(gone[s.Key] - s.Value, 0.75f, 1.3f));
			Assert.True(Battle.PlayerHP <= hp - chain.Damage);
			Assert.True(longest > 0.9f || Battle.PlayerHP <= hp - chain.HitLimit * chain.Damage, longest + " hp lost " + (hp - Battle.PlayerHP));

			// drawn in, it stops spinning (Stop) till it twirls again
			float still = chain.transform.localEulerAngles.z;
			angles.Clear();

			// three hits while it twirls stop the chain before it is out
			Assert.True(FightUntil(game, () => { if (!chain.GetComponent<Collider>().enabled) angles.Add(chain.transform.localEulerAngles.z); return chain.GetComponent<Collider>().enabled; }, 400f, family), game.Show());
			Assert.Equal(new[] { still }, angles);
			longest = 0f;
			int bossHP = boss.CurrentHP, hit = (int)(Battle.WeaponInUse.GetComponent<BaseWeapon>().Damage * Util.utilizer.playerData.Attack);
			angles.Clear();
			Assert.True(HitUntil(game, boss, () => { longest = Mathf.Max(longest, chain.Chain.fillAmount); angles.Add(chain.transform.localEulerAngles.z); return boss.CurrentHP <= bossHP - boss.HitLimit * hit; }, 5f, family), game.Show());
			Assert.True(FightUntil(game, () => { longest = Mathf.Max(longest, chain.Chain.fillAmount); return !chain.GetComponent<Collider>().enabled; }, 5f, family), game.Show());
			Assert.True(longest < 0.9f, "" + longest);
			Assert.True(angles.Count > 1, string.Join(" ", angles));	// spinning again (Play)
			at = boss.transform.localPosition;
			Assert.True(FightUntil(game, () => boss.transform.localPosition != at, 10f, family), game.Show());	// on the move again

			HitShowsHP(game, boss, family);
			KillBoss(game, boss, 12);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void Boss11LandsWithAQuakeSlashesFlingsItsBladesUpSmashesInAFuryThatSevenHitsCancelAndItsDeathBringsStageThirteen()
	{
		using (TestGame game = new TestGame())
		{
			SavedPlayer(game);
			StartAtCheckpoint(game, 2);
			Boss11 boss = ReachBoss<Boss11>(game, 12);
			Func<BaseEnemy, bool> family = e => e is Boss11;
			Assert.NotEmpty(All<eLandCracks>());	// its landing cracked the ground

			// it slashes from afar, flings its blades up to fall on the player, and smashes in a fury: it darkens, dashes to
			// the player and cuts twice, then jumps and brings its blades down for SmashMultiplier times its damage; it
			// breathes as it stands (its Body's AnimationBreathing, between 1 and 0.975 of its height)
			int hp = Battle.PlayerHP, cuts = Played(boss, "eHitTarget");
			HashSet<Boss11Blade> blades = new HashSet<Boss11Blade>();
			Transform body = boss.Body.transform;
			List<float> breaths = new List<float>();
			Assert.True(FightUntil(game, () =>
			{
				blades.UnionWith(All<Boss11Blade>());
				breaths.Add(body.localScale.y);
				return HitPlayer<EnemySlash>(boss.Damage) && HitPlayer<Boss11Blade>(boss.Damage) && Played(boss, "eHitTarget") >= cuts + 3;
			}, 300f, family), game.Show());
			Assert.True(blades.Count >= 6);
			Assert.True(Battle.PlayerHP <= hp - (2 + boss.SmashMultiplier) * boss.Damage);
			Assert.True(breaths.Min() < 0.98f && breaths.Max() > 0.995f && breaths.Any(y => y > 0.98f && y < 0.995f), string.Join(" ", breaths));

			// seven hits while it gathers its fury (in place, the ground shaking) calm it down before it strikes
			UISprite avatar = Util.utilizer.FindChildByName(boss.transform, "SprtAvatar").GetComponent<UISprite>();
			GameObject camera = Util.utilizer.WorldCamera.gameObject;
			Assert.True(FightUntil(game, () => avatar.spriteName == boss.avatarNamePrefix + "0" && camera.GetComponent<iTween>() == null, 10f, family));
			Assert.True(game.Host.WaitUntil(() => avatar.spriteName == boss.avatarNamePrefix + "10" && camera.GetComponent<iTween>() != null && boss.transform.localPosition.y > -100f, 300f), game.Show());
			float fury = Time.time;
			int bossHP = boss.CurrentHP, hit = (int)(Battle.WeaponInUse.GetComponent<BaseWeapon>().Damage * Util.utilizer.playerData.Attack);
			cuts = Played(boss, "eHitTarget");
			for (int i = 0; i < boss.OnFuriousHitLimit; i++) ThrowAt(game, boss, 0.05f);
			game.Do("wait 0.1");
			Assert.Equal(bossHP - boss.OnFuriousHitLimit * hit, boss.CurrentHP);
			// its fury stopped its breath (its last breath ends within 0.55 s) until it stands again (1.4 s)
			List<float> held = new List<float>();
			game.Host.WaitUntil(() => { if (Time.time - fury > 0.6f) held.Add(body.localScale.y); return false; }, 0.5f);
			Assert.Equal(Color.white, avatar.color);
			float lowest = boss.transform.localPosition.y;
			for (int i = 0; i < 15; i++, game.Do("wait 0.1"))
			{
				lowest = Mathf.Min(lowest, boss.transform.localPosition.y);
				if (Time.time - fury < 1.35f) held.Add(body.localScale.y);
			}
			Assert.True(held.Count > 10 && held.All(y => y == held[0]), string.Join(" ", held));
			Assert.True(lowest > -100f);	// no dash at the player
			Assert.Equal(cuts, Played(boss, "eHitTarget"));

			HitShowsHP(game, boss, family);
			KillBoss(game, boss, 13);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
