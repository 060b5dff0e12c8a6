using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Every enemy and its weapons, each job from the start. A veteran's saved game (level 102 from exp not yet
// synced, checkpoints up to stage 20 passed, the battle tutorial done) opens a checkpoint stage from the level
// selector. The enemies come on their timers at random places, so a Watch follows each one by its own state, frame by
// frame, and checks every hit on the player: in each frame the HP drops by exactly the damage of the slashes, strikes,
// explosions and weapons that reached the HitArea in that frame.
public class EnemyTests
{
	static Battle Battle { get { return Util.utilizer.goTargetScreen.GetComponent<Battle>(); } }

	static TestGame Veteran()
	{
		TestGame game = new TestGame();
		game.ToMainMenu();
		int[] properties = PlayerPrefsX.GetIntArray("PlayerProperties");
		properties[0] = properties[5] = 90000000;	// exp, and the part of it not yet synced (method 2 adds it on the server)
		PlayerPrefsX.SetIntArray("PlayerProperties", properties);
		PlayerPrefsX.SetIntArray("StagePassed", new[] { 19 });
		PlayerPrefsX.SetBool("TutBattleDone", true);
		game.Restart();
		game.ToMainMenu();
		Assert.Equal(102, Util.utilizer.playerData.Level);
		return game;
	}

	// Main menu → Prepare → Battle → the checkpoint's stage (5, 10, 15 or 20).
	static void StartCheckpoint(TestGame game, int stage)
	{
		game.Do("wait 1", "tap BtnStartQuest");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("tap BtnBattle");
		Assert.True(game.Host.WaitUntil(() => game.Host.Find("pLevelSelector(Clone)") != null && game.Host.Find("pLevelSelector(Clone)").GetComponent<LevelSelector>().CanClick, 10f), game.Show());
		Assert.Equal("", game.Do("tap BtnStagePorter#" + stage / 5));
		Assert.True(game.Host.WaitUntil(() => Battle.CanShoot && Battle.StageLevel == stage, 6f), game.Show());
	}

	static IEnumerable<T> All<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>(); }

	// A short slow swipe up that starts on the target, just below its middle: the shot starts where the finger went down,
	// so it starts inside the target (a falling cart's middle reaches the start point as the finger lifts). It starts at
	// the middle or, when another enemy or a shield covers that, 50 px to a side.
	static void ShootAt(TestGame game, Component target)
	{
		Camera camera = UICamera.mainCamera;
		Vector3 p = camera.WorldToScreenPoint(target.transform.position);
		Vector3[][] others = All<Collider>().Where(c => c.enabled && c.gameObject != target.gameObject
			&& (c.GetComponent<BaseEnemy>() != null && c.GetComponent<BaseEnemy>().CanBeHit || c.GetComponent<BaseWeapon>() != null && c.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Shield))
			.Select(c => new[] { camera.WorldToScreenPoint(c.bounds.min), camera.WorldToScreenPoint(c.bounds.max) }).ToArray();
		float x = new[] { 0f, -50f, 50f }.Select(dx => p.x + dx)
			.Where(sx => !others.Any(b => b[0].x - 20f <= sx && sx <= b[1].x + 20f && b[0].y - 20f <= p.y + 40f && p.y - 60f <= b[1].y + 20f)).DefaultIfEmpty(p.x).First();
		Assert.Equal("", game.Do("swipe " + (int)x + "," + (int)(p.y - 40) + " " + (int)x + "," + (int)(p.y + 20) + " 0.2"));
	}

	sealed class Seen
	{
		public string Name;
		public Vector3 First;
		public bool FromSide;	// seen at a side edge (x ±550) before flying in
		public Vector3? Shown, Hittable;	// where it was when its panel first showed, when it could first be hit
		public float Gone = -1f;
		public readonly List<int> Hits = new List<int>();
	}

	sealed class Shot
	{
		public Vector3 First;
		public float Spawned, Moved = -1f;
		public bool FlashedBeforeMoving;	// its SprtSlash was on before it left its place
		public float Flashed = -1f;	// when its SprtSlash came on
		public readonly List<KeyValuePair<float, float>> Pulse = new List<KeyValuePair<float, float>>();	// a pulsing shot's (time, scale) each frame
		public float Angle;
		public bool Spun;	// it turned on its way
		public Seen Owner;
	}

	// Follows the battle frame by frame: every enemy and enemy weapon it sees, and the player's HP. A melee ninja's slash
	// or strike and a cart's explosion on the player show as its CanAttack dropping while it lives; an enemy weapon's
	// hit as its HitTarget turning on. heal: what a kill in the frame restored (the frog's rice), before or after its
	// hits, up to the player's full HP.
	sealed class Watch
	{
		public readonly Dictionary<BaseEnemy, Seen> Enemies = new Dictionary<BaseEnemy, Seen>();
		public readonly Dictionary<BaseWeapon, Shot> Shots = new Dictionary<BaseWeapon, Shot>();
		readonly Dictionary<BaseEnemy, bool> armed = new Dictionary<BaseEnemy, bool>();
		readonly HashSet<BaseWeapon> landed = new HashSet<BaseWeapon>();
		readonly List<KeyValuePair<Seen, GameObject>> gone = new List<KeyValuePair<Seen, GameObject>>();
		int hp = Battle.PlayerHP;

		public IEnumerable<Seen> Named(string name) { return Enemies.Values.Where(s => s.Name == name); }

		public void Frame(int heal = 0)
		{
			int damage = 0;
			foreach (BaseEnemy e in All<BaseEnemy>())
			{
				Seen seen;
				if (!Enemies.TryGetValue(e, out seen))
				{
					Enemies[e] = seen = new Seen { Name = e.name, First = e.transform.localPosition };
					gone.Add(new KeyValuePair<Seen, GameObject>(seen, e.gameObject));
				}
				Vector3 at = e.transform.localPosition;
				seen.FromSide |= Mathf.Abs(Mathf.Abs(at.x) - 550f) < 0.01f;
				UIPanel panel = e.GetComponentInChildren<UIPanel>();
				if (seen.Shown == null && panel != null && panel.alpha > 0f) seen.Shown = at;
				if (seen.Hittable == null && e.CanBeHit) seen.Hittable = at;
				if (e is NinjaEnemy3 || e is NinjaEnemy5 || e is NinjaEnemy9 || e is ExplosionCart1)
				{
					bool was;
					if (armed.TryGetValue(e, out was) && was && !e.CanAttack && e.CurrentHP > 0)
					{
						damage += e.Damage;
						seen.Hits.Add(e.Damage);
					}
					armed[e] = e.CanAttack;
				}
			}
			foreach (KeyValuePair<Seen, GameObject> g in gone)
				if (g.Value == null && g.Key.Gone < 0f) g.Key.Gone = Time.time;
			foreach (BaseWeapon w in All<BaseWeapon>().Where(w => w.ItemType == BaseItem.ItemTypes.EnemyWeapon && w.weaponForm != BaseWeapon.WeaponForm.Shield))
			{
				Shot shot;
				if (!Shots.TryGetValue(w, out shot))
				{
					Shots[w] = shot = new Shot { First = w.transform.localPosition, Spawned = Time.time, Angle = w.transform.eulerAngles.z };
					// thrown from where its ninja stands (x give or take its fan): the nearest one that carries it
					BaseEnemy owner = Enemies.Keys.Where(e => e != null && e.transform.parent == w.transform.parent && e.Weapons.Any(p => p.name + "(Clone)" == w.name)
						&& Mathf.Abs(e.transform.localPosition.x - shot.First.x) <= 60f).OrderBy(e => Mathf.Abs(e.transform.localPosition.y - shot.First.y)).FirstOrDefault();
					if (owner != null) shot.Owner = Enemies[owner];
				}
				Transform flash = w.transform.Find("SprtSlash");
				if (shot.Moved < 0f && w.transform.localPosition != shot.First)
				{
					shot.Moved = Time.time;
					shot.FlashedBeforeMoving = flash != null && flash.gameObject.activeSelf;
				}
				shot.Spun |= w.transform.eulerAngles.z != shot.Angle;
				if (shot.Flashed < 0f && flash != null && flash.gameObject.activeSelf) shot.Flashed = Time.time;
				AnimationSimpleZoomInOut pulse = w.GetComponentInChildren<AnimationSimpleZoomInOut>();
				if (pulse != null) shot.Pulse.Add(new KeyValuePair<float, float>(Time.time, pulse.transform.localScale.x));
				if (w.HitTarget && landed.Add(w))
				{
					damage += w.Damage;
					if (shot.Owner != null) shot.Owner.Hits.Add(w.Damage);
				}
			}
			int max = Util.utilizer.playerData.HP;
			int healFirst = Math.Min(max, hp + heal) - damage, hitsFirst = Math.Min(max, hp - damage + heal);
			Assert.True(Battle.PlayerHP == healFirst || Battle.PlayerHP == hitsFirst, "HP " + hp + " → " + Battle.PlayerHP + ", expected " + healFirst + " (hits " + damage + ", heal " + heal + ") at " + Time.time);
			hp = Battle.PlayerHP;
		}

		// Runs the battle until the condition holds, watching every frame.
		public bool Until(TestGame game, Func<bool> condition, float seconds, Func<int> heal = null)
		{
			return game.Host.WaitUntil(() => { Frame(heal != null ? heal() : 0); return condition(); }, seconds);
		}
	}

	static Shot FirstShot(Watch watch, Seen owner)
	{
		return watch.Shots.Values.Where(s => s.Owner == owner).OrderBy(s => s.Spawned).First();
	}

	[Fact]
	public void AtStageTenEachNinjaComesInItsOwnWayHitsThePlayerWithItsSlashStrikeOrWeaponAndLeavesAsItsCodeSays()
	{
		using (TestGame game = Veteran())
		{
			StartCheckpoint(game, 10);
			Watch watch = new Watch();
			// ShieldNinja2 every 4.7 s, ShortSwordNinja1 11 s, RangedNinja4 15 s, SwordNinja1 and RangedNinja3 22.5 s, NinjaSquad5a 30 s
			Func<string, Seen> first = name => watch.Named(name).FirstOrDefault();
			Assert.True(watch.Until(game, () => new[] { "ShieldNinja2(Clone)", "ShortSwordNinja1(Clone)", "RangedNinja4(Clone)", "SwordNinja1(Clone)", "RangedNinja3(Clone)" }
				.All(n => first(n) != null && first(n).Gone > 0f)
				&& All<NinjaEnemy5>().Count(n => watch.Enemies[n].Hits.Count >= 2) == 2, 50f), game.Show());

			// the shield ninja falls from above behind its shield, strikes once as it passes the HitArea and fades out below it
			Seen shield = first("ShieldNinja2(Clone)");
			Assert.Equal(800f, shield.First.y);
			Assert.Equal(new[] { 50 }, shield.Hits);	// 10 grown at level 45: 10 + (int)(10 × 0.002 × 45²)
			Assert.All(watch.Named("ShieldNinja2(Clone)"), s => Assert.True(s.Hits.Count <= 1));
			// the sword ninja flies in from a side, drifts down and slashes once, then leaves
			Seen sword = first("SwordNinja1(Clone)");
			Assert.True(sword.FromSide);
			Assert.Equal(new[] { 50 }, sword.Hits);
			// the slashing ninja flies in from a side; its slashes wait in place, then fly to the HitArea; it leaves after two throws
			Seen slasher = first("ShortSwordNinja1(Clone)");
			Assert.True(slasher.FromSide);
			Assert.Equal(new[] { 35, 35 }, slasher.Hits);
			Assert.InRange(FirstShot(watch, slasher).Moved - FirstShot(watch, slasher).Spawned, 0.3f, 0.45f);	// its Delay
			// the ranged ninjas appear in place (shown where they become hittable), throw two volleys and leave
			Seen charger = first("RangedNinja4(Clone)"), whirler = first("RangedNinja3(Clone)");
			Assert.False(charger.FromSide || whirler.FromSide);
			Assert.Equal(charger.Shown.Value.x, charger.Hittable.Value.x);
			Assert.Equal(whirler.Shown.Value.x, whirler.Hittable.Value.x);
			Assert.Equal(Enumerable.Repeat(30, 4), charger.Hits);	// two shots a volley
			Assert.Equal(new[] { 25, 25 }, whirler.Hits);
			// the charging ninja's shots stay, flash and only then fly; the whirling ninja's shurikens spin on their way
			Shot charged = FirstShot(watch, charger);
			Assert.InRange(charged.Moved - charged.Spawned, 0.8f, 0.95f);
			Assert.True(charged.FlashedBeforeMoving);
			// it pulses (its body's AnimationSimpleZoomInOut) while it waits, and stops once it has flashed (by the end of the
			// pulse's leg, 0.25 s) for the rest of its flight
			float[] waiting = charged.Pulse.Where(p => p.Key < charged.Flashed).Select(p => p.Value).ToArray(), flying = charged.Pulse.Where(p => p.Key > charged.Flashed + 0.3f).Select(p => p.Value).ToArray();
			Assert.True(waiting.Max() > 1.05f && waiting.Min() < 0.95f, string.Join(" ", waiting));
			Assert.True(flying.Length > 10 && flying.All(x => x == flying[0]), string.Join(" ", flying));
			Assert.True(FirstShot(watch, whirler).Spun);

			// the squad woke its members; its short sword ninjas flew in from the sides and slash, hop back up and slash again
			GameObject squad = All<NinjaSquad1>().Single().gameObject;
			Assert.Equal("NinjaSquad5a(Clone)", squad.name);
			foreach (NinjaEnemy5 member in All<NinjaEnemy5>())
			{
				Assert.Same(squad.transform, member.transform.parent);
				Assert.True(watch.Enemies[member].FromSide);
				Assert.Equal(new[] { 25, 25 }, watch.Enemies[member].Hits.Take(2));
				Assert.Contains(member.gameObject, Enumerable.Range(0, Battle.EnemiesInBattle.size).Select(i => Battle.EnemiesInBattle[i]));
			}
			Assert.False(Battle.Over);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void AtStageFifteenASquadWakesACartAndTwoShieldNinjasTheShotCartHurtsTheNinjasAroundItTheEmptySquadVanishesAndALoneCartExplodesOnThePlayer()
	{
		using (TestGame game = Veteran())
		{
			StartCheckpoint(game, 15);
			Watch watch = new Watch();
			NinjaSquad1 squad = null;
			Assert.True(watch.Until(game, () => (squad = All<NinjaSquad1>().FirstOrDefault(s => s.name == "NinjaSquad4a(Clone)")) != null, 15f), game.Show());
			ExplosionCart1 cart = squad.GetComponentInChildren<ExplosionCart1>();
			NinjaEnemy9[] escorts = squad.GetComponentsInChildren<NinjaEnemy9>();
			Assert.Equal(2, escorts.Length);
			foreach (BaseEnemy member in escorts.Cast<BaseEnemy>().Concat(new BaseEnemy[] { cart }))
			{
				Assert.Equal(member.HP, member.CurrentHP);	// woken
				Assert.Contains(member.gameObject, Enumerable.Range(0, Battle.EnemiesInBattle.size).Select(i => Battle.EnemiesInBattle[i]));
			}
			Assert.Equal(800f, cart.transform.localPosition.y);	// it comes from above, beside its escorts

			// once the cart is on the screen a shot kills it; its blast hurts the ninjas around it: the nearer escort (here: to
			// death), the other if it is near enough too
			Assert.True(watch.Until(game, () => cart.CanBeHit && UICamera.mainCamera.WorldToScreenPoint(cart.transform.position).y < 1150f, 5f), game.Show());
			int blast = (int)(cart.Damage * Util.utilizer.playerData.Attack);	// 162 (15 grown at level 70) × the player's attack
			int[] before = escorts.Select(e => e.CurrentHP).ToArray();
			NinjaEnemy9 nearer = escorts.OrderBy(e => Mathf.Abs(e.transform.position.x - cart.transform.position.x)).First();
			for (int shot = 0; shot < 3 && cart.CurrentHP > 0; shot++)
			{
				ShootAt(game, cart);
				watch.Until(game, () => cart.CurrentHP <= 0, 0.2f);
			}
			Assert.True(watch.Until(game, () => nearer.CurrentHP < nearer.HP, 1f), game.Show());
			watch.Until(game, () => false, 0.2f);
			Assert.Equal(0, cart.CurrentHP);
			Assert.True(nearer.CurrentHP <= 0);
			for (int i = 0; i < escorts.Length; i++) Assert.Contains(escorts[i].CurrentHP, new[] { before[i], before[i] - blast });
			Assert.Empty(watch.Named("Member2").Single().Hits);

			// the squad, empty once its members are gone (the other escort after its strike), vanishes
			Assert.True(watch.Until(game, () => squad == null, 12f), game.Show());

			// a lone cart (every 12.9 s) rolls down from above to the HitArea and explodes on the player
			Func<Seen> lone = () => watch.Named("ExplosionCart1(Clone)").FirstOrDefault(s => s.Hits.Count > 0);
			Assert.True(watch.Until(game, () => lone() != null && lone().Gone > 0f, 20f), game.Show());
			Assert.Equal(800f, lone().First.y);
			Assert.Equal(new[] { 162 }, lone().Hits);
			Assert.False(Battle.Over);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void AtStageFiveTheThiefAndTheFrogRunAcrossWithTheirLootAndKillingThemDropsIt()
	{
		using (TestGame game = Veteran())
		{
			StartCheckpoint(game, 5);
			Watch watch = new Watch();
			// each comes once, between 45 and 67 s, with a question mark over it: the thief runs from one side to the other,
			// the frog hops across; each is shot at until it is down
			bool thiefDown = false, frogDown = false;
			while (!thiefDown || !frogDown)
			{
				BaseEnemy runner = null;
				Assert.True(watch.Until(game, () => (runner = All<BaseEnemy>().FirstOrDefault(e => (e is Thief1 || e is Frog) && e.CanBeHit && e.CurrentHP > 0)) != null, 80f), game.Show());
				Seen seen = watch.Enemies[runner];
				Assert.Equal(runner is Thief1 ? 500f : 600f, Mathf.Abs(seen.First.x));	// from a side edge
				Assert.True(runner.transform.localPosition.x * seen.First.x < seen.First.x * seen.First.x);	// on its way across
				GameObject questionMark = runner.transform.Find("Panel/QuestionMark").gameObject;
				Assert.True(questionMark.activeInHierarchy);

				int coin = Battle.Coin, diamond = Battle.Diamond, exp = Battle.ExpGained;
				bool looted = false;
				Func<int> rice = () =>	// the frog's Rice1 heals a quarter of the player's HP in the frame it falls
				{
					if (!(runner is Frog) || runner.CurrentHP > 0 || looted) return 0;
					looted = true;
					return (int)(0.25f * Util.utilizer.playerData.HP);
				};
				ShootAt(game, runner);
				if (!watch.Until(game, () => runner.CurrentHP <= 0, 0.5f, rice)) continue;	// it hopped away: again at its next stop
				if (runner is Thief1)
				{
					// 40 coins and 40 exp grown at level 20 by 3 % a level (in floats 40 × 0.03f × 20 truncates to 23), a sure diamond
					Assert.Equal(new[] { 63, 1, 63 }, new[] { Battle.Coin - coin, Battle.Diamond - diamond, Battle.ExpGained - exp });
					Assert.NotNull(game.Host.Find("Diamond(Clone)"));
					watch.Until(game, () => false, 0.1f);
					Assert.False(questionMark.activeInHierarchy);
					thiefDown = true;
				}
				else
				{
					Assert.Equal(new[] { 31, 0, 48 }, new[] { Battle.Coin - coin, Battle.Diamond - diamond, Battle.ExpGained - exp });	// and the rice (the watch checks the HP)
					Assert.Equal(0, Util.utilizer.playerData.ItemsInUse.size);	// used at once: the player, who has none, gets none equipped
					frogDown = true;
				}
			}
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void EnemiesGrowWithTheStageAtStageTwentyAChargingNinjaHasMoreHPDamageSpeedAndDropsAndThrowsAShotMoreAVolley()
	{
		using (TestGame game = Veteran())
		{
			StartCheckpoint(game, 20);
			Watch watch = new Watch();
			BaseEnemy charger = null;
			Assert.True(watch.Until(game, () => (charger = All<NinjaEnemy7>().FirstOrDefault(e => e.name == "RangedNinja4(Clone)")) != null, 25f), game.Show());
			BaseEnemy kind = Util.utilizer.enemyPackage.GetEnemyList(new[] { BaseEnemy.EnemyID.RangedNinja4 })[0].GetComponent<BaseEnemy>();
			Assert.Equal(new object[] { 20, 6, 1f, 8, 20, 2 }, new object[] { kind.HP, kind.Damage, kind.Speed, kind.CoinDrop, kind.ExpDrop, kind.ShotMultiplier });
			// level (20 - 1) × 5 = 95; from level 75 the HP grows by 0.2 a level instead of 0.1, and speed and shots by a step
			Assert.Equal(480, charger.HP);	// (20 + 20 × 0.2 × 95) × 1.2
			Assert.Equal(480, charger.CurrentHP);
			Assert.Equal(114, charger.Damage);	// 6 + 6 × 0.002 × 95²
			Assert.Equal(1.15f, charger.Speed);
			Assert.Equal(30, charger.CoinDrop);	// 8 + 3 % × 95
			Assert.Equal(76, charger.ExpDrop);	// 20 + 3 % × 95, truncated (0.03f is a hair under 0.03)

			Seen seen = watch.Enemies[charger];
			Assert.True(watch.Until(game, () => seen.Gone > 0f, 15f), game.Show());
			var volleys = watch.Shots.Values.Where(s => s.Owner == seen).GroupBy(s => s.Spawned).ToList();
			Assert.Equal(new[] { 3, 3 }, volleys.Select(v => v.Count()));
			Assert.Equal(Enumerable.Repeat(114, 6), seen.Hits);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
