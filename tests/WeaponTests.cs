using System.Linq;
using UnityEngine;
using Xunit;

// The player's weapons, items and skill in a battle, from the start: main menu → Prepare → Battle → stage 1.
// The weapons and items a test fights with come from saved data, written between two sessions as GameSettings writes
// them (PlayerWeaponIDs/Levels/Stats/InUse, PlayerItemIDs/Stock/ItemsInUse). Stage 1 brings RangedNinja0 (9 HP) every
// 9 s, RangedNinja1 (19 HP) every 15 s, from about 24 s NinjaSquad1a (three 9-HP members at (-180,260), (0,380) and
// (180,260) in the squad) and after 90 s Boss1 (55 HP); every enemy's box is 140x180 px or more. Ninjas in place drift
// down the screen with the ground, about 160 px a second. The player's attack at level 1 is 1.02: a 10-damage shuriken
// takes 10 HP.
public class WeaponTests
{
	static Battle Battle { get { return Util.utilizer.goTargetScreen.GetComponent<Battle>(); } }

	// Saved data between two sessions: the weapons owned (each at its level, with its bonus stats) and those in use.
	static void SaveWeapons(TestGame game, BaseWeapon.WeaponID[] owned, int[] levels, string[] stats, params BaseWeapon.WeaponID[] inUse)
	{
		game.ToMainMenu();
		PlayerPrefsX.SetIntArray("PlayerWeaponIDs", owned.Select(w => (int)w).ToArray());
		PlayerPrefsX.SetIntArray("PlayerWeaponLevels", levels);
		PlayerPrefsX.SetStringArray("PlayerWeaponStats", stats);
		PlayerPrefsX.SetIntArray("PlayerWeaponInUse", inUse.Select(w => (int)w).ToArray());
	}

	// A battle with the default shuriken and one other weapon (level 1, no bonus), that one in use.
	static void Fight(TestGame game, BaseWeapon.WeaponID weapon)
	{
		SaveWeapons(game, new[] { BaseWeapon.WeaponID.Shuriken, weapon }, new[] { 1, 1 }, new[] { "0,0,0,0,", "0,0,0,0," }, weapon, BaseWeapon.WeaponID.Shuriken);
		game.Restart();
		ToFirstStage(game);
		Assert.Equal(weapon, Battle.WeaponInUse.GetComponent<BaseWeapon>().weaponId);
	}

	static void ToFirstStage(TestGame game)
	{
		game.ToMainMenu();
		game.Do("wait 1", "tap BtnStartQuest");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("tap BtnBattle");
		Assert.True(game.Host.WaitUntil(() => GameObject.Find("pLevelSelector(Clone)") != null && GameObject.Find("pLevelSelector(Clone)").GetComponent<LevelSelector>().CanClick, 10f), game.Show());
		game.Do("tap BtnFirstStage");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("pTutBattle"), 5f), game.Show());
		game.Do("tap BtnSkip");
		Assert.True(game.Host.WaitUntil(() => game.Show().Contains("TxtStageLevel: 1") && Battle.CanShoot, 6f), game.Show());
	}

	static BaseEnemy[] AllEnemies() { return Object.FindObjectsOfType(typeof(BaseEnemy)).Cast<BaseEnemy>().Where(e => !(e is BaseNinjaSquad)).ToArray(); }

	// An enemy in place (no longer flying in or out) that can be hit, by name or any.
	static BaseEnemy Hittable(string name = null)
	{
		return AllEnemies().FirstOrDefault(e => (name == null || e.name == name) && e.CanBeHit && e.CurrentHP > 0 && e.GetComponent<iTween>() == null);
	}

	// The next enemy of that name to land in place.
	static BaseEnemy Next(TestGame game, string name, float seconds = 40f)
	{
		BaseEnemy enemy = null;
		Assert.True(game.Host.WaitUntil(() => (enemy = Hittable(name)) != null, seconds), game.Show());
		return enemy;
	}

	// The squad in place: its three members hittable.
	static BaseEnemy[] Squad(TestGame game)
	{
		Assert.True(game.Host.WaitUntil(() => Hittable("Member1") != null && Hittable("Member2") != null && Hittable("Member3") != null, 40f), game.Show());
		return new[] { Hittable("Member1"), Hittable("Member2"), Hittable("Member3") };
	}

	// Screen points (pixels, origin bottom-left) of an enemy, offset by (dx, dy) pixels.
	static string At(BaseEnemy enemy, float dx = 0f, float dy = 0f)
	{
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(enemy.transform.position);
		return (int)(p.x + dx) + "," + (int)(p.y + dy);
	}

	// A short swipe up at the enemy from just below its box (140x180), dx pixels right of its middle: thrown as it
	// lands, before it throws anything itself, the weapon meets nothing else on the way. A 0.1 s swipe throws at
	// speed 130; one of 0.4 s at the least speed, 50.
	static void ThrowAt(TestGame game, BaseEnemy enemy, float dx = 0f, float seconds = 0.1f)
	{
		Assert.Equal("", game.Do("swipe " + At(enemy, dx, -130) + " " + At(enemy, dx) + " " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)));
	}

	// The weapons made from that prefab in the battle (clones, pieces).
	static T[] Thrown<T>(string name) where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(c => c.name == name + "(Clone)").ToArray();
	}

	// Saved data between two sessions: the items owned with their stock, and those in use (in the item pack's slots).
	static void SaveItems(TestGame game, BaseSupportItem.ItemIDs[] owned, int[] stock, params BaseSupportItem.ItemIDs[] inUse)
	{
		game.ToMainMenu();
		PlayerPrefsX.SetIntArray("PlayerItemIDs", owned.Select(i => (int)i).ToArray());
		PlayerPrefsX.SetIntArray("PlayerItemStock", stock);
		PlayerPrefsX.SetIntArray("PlayerItemsInUse", inUse.Select(i => (int)i).ToArray());
	}

	// The saved stock of an item (PlayerItemStock lists every item of the package, in its order).
	static int SavedStock(BaseSupportItem.ItemIDs item)
	{
		int[] ids = PlayerPrefsX.GetIntArray("PlayerItemIDs");
		return PlayerPrefsX.GetIntArray("PlayerItemStock")[System.Array.IndexOf(ids, (int)item)];
	}

	// A drag from a pack's button onto one of its slots, once no enemy drifting down the screen covers the button (a
	// press on it would land on the enemy).
	static void Drag(TestGame game, string pack, string slot)
	{
		Assert.True(game.Host.WaitUntil(() =>
		{
			RaycastHit hit;
			Vector3 p = UICamera.mainCamera.WorldToScreenPoint(game.Host.Find(pack).transform.position);
			return Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(p), out hit) && hit.collider.name == pack;
		}, 5f), game.Show());
		Assert.Equal("", game.Do("swipe " + pack + " " + slot));
	}

	[Fact]
	public void MultiShurikenThrowsThreeFannedOutForOneStockAndTwoOfThemFinishATwinNinja()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.MultiShuriken001);
			BaseWeapon multi = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			BaseEnemy twin = Next(game, "RangedNinja1(Clone)");
			Assert.Equal(19, twin.CurrentHP);
			ThrowAt(game, twin);
			game.Do("wait 0.15");
			Shuriken[] shots = Thrown<Shuriken>("MultiShuriken001");
			Assert.Equal(3, shots.Length);
			// each turned from the first by 0, -12 and +12 degrees
			Assert.Equal(new[] { 0, 348, 12 }, shots.Select(s => Mathf.RoundToInt(s.transform.localEulerAngles.z - shots[0].transform.localEulerAngles.z + 360) % 360));
			Assert.InRange(multi.CurrentInStock, 29, 30);	// one stock for the three (one may have come back since)
			Assert.True(game.Host.WaitUntil(() => twin.CurrentHP == 0, 1f), "HP " + twin.CurrentHP);	// 12 + 12 of 19
			Assert.Equal(1, Battle.Kills);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ShurikenSplitStopsAtTheEnemyAndBreaksIntoEightHalfDamagePiecesThatFlyOutAllRoundAndSpareIt()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.ShurikenSplit8);
			BaseEnemy twin = Next(game, "RangedNinja1(Clone)");
			ThrowAt(game, twin);
			Assert.True(game.Host.WaitUntil(() => twin.CurrentHP < 19, 1f));
			Assert.Equal(3, twin.CurrentHP);	// 19 - 16
			Shuriken[] pieces = Thrown<Shuriken>("Shuriken");
			Assert.Equal(8, pieces.Length);
			Assert.All(pieces, p => Assert.Equal(8, p.Damage));	// half of 16
			Assert.Single(pieces.Select(p => p.transform.position).Distinct());	// where the shuriken split
			game.Do("wait 0.3");
			Assert.Equal(3, twin.CurrentHP);
			Assert.Empty(Thrown<ShurikenSplit>("ShurikenSplit8"));
			// spread out all round: more than 100 px apart both ways
			Assert.True(pieces.Max(p => p.transform.position.x) - pieces.Min(p => p.transform.position.x) > 100f / 600f);
			Assert.True(pieces.Max(p => p.transform.position.y) - pieces.Min(p => p.transform.position.y) > 100f / 600f);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void IcyShurikenFreezesTheEnemyItHitsForTwoSecondsInFrostThenItMovesOnAgain()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.ShurikenIce);
			BaseEnemy twin = Next(game, "RangedNinja1(Clone)");
			ThrowAt(game, twin);
			Assert.True(game.Host.WaitUntil(() => twin.Frozen, 1f));
			Assert.Equal(5, twin.CurrentHP);	// 19 - 14
			GameObject frost = twin.eIceFrost;
			Assert.Equal("eIceFrost(Clone)", frost.name);
			Assert.Same(twin.transform, frost.transform.parent);
			Vector3 at = twin.transform.localPosition;
			game.Do("wait 1.5");
			Assert.True(twin.Frozen);
			Assert.Equal(at, twin.transform.localPosition);	// it stands still
			game.Do("wait 1");
			Assert.False(twin.Frozen);
			Assert.True(twin.transform.localPosition.y < at.y);	// drifting down with the ground again
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void KunaiFliesOnThroughTheEnemyItHitsSoOneThrowFellsTwoSquadMembers()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.Kunai);
			BaseEnemy[] squad = Squad(game);
			int kills = Battle.Kills;
			// across, level with Member1 and Member3 and low enough to pass under Member2 as the squad drifts down
			Assert.Equal("", game.Do("swipe " + At(squad[0], -120, -90) + " " + At(squad[0], 0, -90) + " 0.15"));
			Assert.True(game.Host.WaitUntil(() => squad[0].CurrentHP == 0 && squad[2].CurrentHP == 0, 1f), squad[0].CurrentHP + " " + squad[2].CurrentHP);
			Assert.Equal(9, squad[1].CurrentHP);
			Assert.Equal(kills + 2, Battle.Kills);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void KunaiExplodeBlowsUpAtTheEnemyItHitsAndTheBlastFellsTheMemberBesideIt()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.KunaiExplode);
			BaseEnemy[] squad = Squad(game);
			// slowly up into Member2, 50 px left of its middle: the kunai itself passes Member1 by
			ThrowAt(game, squad[1], -50, 0.4f);
			Assert.True(game.Host.WaitUntil(() => squad[1].CurrentHP == 0, 1f));
			Assert.True(game.Host.WaitUntil(() => squad[0].CurrentHP == 0, 0.2f));
			Assert.Equal(9, squad[2].CurrentHP);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ABombIsSetByATouchShowsItsRangeAndAfterItsCountBlowsUpTheEnemyAndCracksTheGround()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.Bomb);
			BaseWeapon bomb = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			BaseEnemy ninja = Next(game, "RangedNinja0(Clone)");
			// 80 px below its middle: with the blast's 150 px (1.5 × half the range's 200 px) and the ninja's half height
			// (90), it is in reach wherever it drifts in the bomb's second, up to 320 px down
			Assert.Equal("", game.Do("touch " + At(ninja, 0, -80)));
			Assert.Equal(9, bomb.CurrentInStock);
			Assert.Single(Thrown<Bomb>("Bomb"));
			Assert.NotNull(game.Host.Find("eBombRange(Clone)"));
			game.Do("wait 0.8");
			Assert.Equal(9, ninja.CurrentHP);
			Assert.True(game.Host.WaitUntil(() => ninja.CurrentHP == 0, 0.5f));
			Assert.Equal(1, Battle.Kills);
			Assert.Null(game.Host.Find("eBombRange(Clone)"));
			GameObject cracks = game.Host.Find("eLandCracks(Clone)");
			Assert.NotNull(cracks.GetComponent<eLandCracks>());
			Assert.Same(Util.utilizer.MovingBackground.transform.parent, cracks.transform.parent);
			game.Do("wait 7.1");
			Assert.Null(game.Host.Find("eLandCracks(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void HomingMissileBurstsIntoFivePiecesAtTheTouchedPointThatFinishTheEnemyThere()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.HomingMissile);
			BaseWeapon missile = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			BaseEnemy twin = Next(game, "RangedNinja1(Clone)");
			Assert.Equal("", game.Do("touch " + At(twin)));
			Assert.Equal(9, missile.CurrentInStock);
			Assert.Equal(5, Thrown<Shuriken>("Shuriken").Length);
			Assert.True(game.Host.WaitUntil(() => twin.CurrentHP == 0, 0.1f));	// two pieces of 10
			Assert.Equal(1, Battle.Kills);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ShurikenCometGoesOnFromTheMemberItHitsToTheOtherTwoAndFellsTheWholeSquad()
	{
		using (TestGame game = new TestGame())
		{
			Fight(game, BaseWeapon.WeaponID.ShurikenComet);
			BaseEnemy[] squad = Squad(game);
			Assert.True(game.Host.WaitUntil(() => AllEnemies().Count(e => e.CanBeHit && e.CurrentHP > 0) == 3, 10f), game.Show());	// no one else about
			int kills = Battle.Kills;
			// a slow throw (the least speed), which the chain's moves carry to each next member
			ThrowAt(game, squad[0], 0, 0.4f);
			Assert.True(game.Host.WaitUntil(() => squad.All(m => m.CurrentHP == 0), 2f), string.Join(" ", squad.Select(m => m.CurrentHP)));
			Assert.True(Battle.Kills >= kills + 3);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ALevelThreeShurikenWithATwentyPercentAttackBonusTakes31HPOffTheBoss()
	{
		using (TestGame game = new TestGame())
		{
			SaveWeapons(game, new[] { BaseWeapon.WeaponID.Shuriken, BaseWeapon.WeaponID.Shuriken1 }, new[] { 1, 3 }, new[] { "0,0,0,0,", "20,0,0,0," }, BaseWeapon.WeaponID.Shuriken1, BaseWeapon.WeaponID.Shuriken);
			game.Restart();
			ToFirstStage(game);
			Assert.Contains("TxtWeaponLevel: 3", game.Show());
			BaseEnemy boss = Next(game, "Boss1(Clone)", 100f);
			Assert.Equal(55, boss.CurrentHP);
			ThrowAt(game, boss);
			Assert.True(game.Host.WaitUntil(() => boss.CurrentHP < 55, 1f));
			// 12 and a tenth more for its star is 13.2; level 3 adds 13.2·0.1·3², so 25.08; the 20% bonus makes 30.1, rounded
			// up to 31, and the player's attack 1.02 keeps it 31 (a level-1 shuriken without bonus takes 14)
			Assert.Equal(24, boss.CurrentHP);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void DraggingFromTheWeaponPackOntoTheSecondSlotTakesTheKunaiWhoseAvatarShowsOnThePackAndWhichTheNextSwipeThrows()
	{
		using (TestGame game = new TestGame())
		{
			SaveWeapons(game, new[] { BaseWeapon.WeaponID.Shuriken, BaseWeapon.WeaponID.Kunai }, new[] { 1, 1 }, new[] { "0,0,0,0,", "0,0,0,0," }, BaseWeapon.WeaponID.Shuriken, BaseWeapon.WeaponID.Kunai);
			game.Restart();
			ToFirstStage(game);
			UISprite avatar = game.Host.Find("SprtWeaponAvatar").GetComponent<UISprite>();
			Assert.Equal("wep_shuriken", avatar.spriteName);
			Assert.Contains("TxtWeaponAmount: 30", game.Show());

			Drag(game, "BtnWeaponPack", "BtnWeapon2");
			Assert.Equal(BaseWeapon.WeaponID.Kunai, Battle.WeaponInUse.GetComponent<BaseWeapon>().weaponId);
			Assert.Equal("wep_kunai", avatar.spriteName);
			game.Do("wait 0.5");
			Assert.False(game.Host.Find("BottomMenu").transform.Find("WeaponPack").gameObject.activeSelf);	// closed again
			Assert.Contains("TxtWeaponAmount: 20", game.Show());
			Assert.Empty(Thrown<BaseWeapon>("Shuriken"));	// the drag threw nothing

			BaseEnemy twin = Next(game, "RangedNinja1(Clone)");
			ThrowAt(game, twin);
			Assert.Single(Thrown<Kunai>("Kunai"));
			Assert.True(game.Host.WaitUntil(() => twin.CurrentHP < 19, 1f));
			Assert.Equal(4, twin.CurrentHP);	// 19 - 15
			Assert.Contains("TxtWeaponAmount: 19", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void DraggingFromTheItemPackOntoASlotUsesItsItemRiceHealsMaxStockFillsTheStockForFreeThrowsAndThePassiveStoneOnlyShowsANotice()
	{
		using (TestGame game = new TestGame())
		{
			BaseSupportItem.ItemIDs[] items = { BaseSupportItem.ItemIDs.Rice1, BaseSupportItem.ItemIDs.MaxStock1, BaseSupportItem.ItemIDs.RevivalStone };
			SaveItems(game, items, new[] { 2, 2, 1 }, items);
			game.Restart();
			ToFirstStage(game);
			BaseWeapon shuriken = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			int full = Util.utilizer.playerData.HP;
			Assert.True(game.Host.WaitUntil(() => Battle.PlayerHP < full, 30f), game.Show());	// the first ninja's shuriken

			Drag(game, "BtnItemPack", "BtnItem1");	// rice: a quarter of the HP back, up to full
			Assert.Equal(full, Battle.PlayerHP);
			Assert.Equal(1, SavedStock(BaseSupportItem.ItemIDs.Rice1));

			for (int i = 0; i < 3; i++) Assert.Equal("", game.Do("swipe 400,300 400,500 0.1"));
			Assert.InRange(shuriken.CurrentInStock, 27, 28);
			Drag(game, "BtnItemPack", "BtnItem2");	// max stock: full, and 5 s of free throws
			Assert.Equal(30, shuriken.CurrentInStock);
			Assert.Equal(1, SavedStock(BaseSupportItem.ItemIDs.MaxStock1));
			Assert.True(game.Host.Find("WeaponStockBarWhite") != null);
			Assert.Equal("", game.Do("swipe 400,300 400,500 0.1"));
			Assert.Equal(30, shuriken.CurrentInStock);
			game.Do("wait 5");
			Assert.Null(game.Host.Find("WeaponStockBarWhite"));
			Assert.Equal("", game.Do("swipe 400,300 400,500 0.1"));
			Assert.Equal(29, shuriken.CurrentInStock);

			Drag(game, "BtnItemPack", "BtnItem3");	// the revival stone works on its own
			Assert.Contains("[notice pSimpleNoticePad]\n  TxtContent: This item works on its own and can't be used by hand.", game.Show());
			Assert.Equal(1, SavedStock(BaseSupportItem.ItemIDs.RevivalStone));
			Assert.Equal(new[] { "1", "1", "1" }, new[] { Battle.txtNumItem1, Battle.txtNumItem2, Battle.txtNumItem3 }.Select(t => t.GetComponent<UILabel>().text));	// the slots' counts
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheFreeThrowsOfMaxStockStillEndOnTimeWhenTheNinjaFallsDuringThemAndIsRevived()
	{
		using (TestGame game = new TestGame())
		{
			BaseSupportItem.ItemIDs[] items = { BaseSupportItem.ItemIDs.MaxStock1, BaseSupportItem.ItemIDs.RevivalStone };
			SaveItems(game, items, new[] { 1, 1 }, items);
			game.Restart();
			ToFirstStage(game);
			BaseWeapon shuriken = Battle.WeaponInUse.GetComponent<BaseWeapon>();
			Drag(game, "BtnItemPack", "BtnItem1");
			Battle.GameOver();	// as the fatal hit does, within the 5 s of free throws
			Assert.True(game.Host.WaitUntil(() => game.CanClick("pContinueConfirm"), 5f), game.Show());
			game.Do("tap BtnContinue", "wait 6");
			Assert.False(Battle.Over);
			int stock = shuriken.CurrentInStock;
			Assert.Equal("", game.Do("swipe 400,300 400,500 0.1"));
			Assert.Equal(stock - 1, shuriken.CurrentInStock);
			Assert.Empty(PlayerPrefsX.GetIntArray("PlayerItemsInUse"));	// both used up
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void KillsDropKiSkillEnergyFillsTheSkillTo50TheButtonLightsWithItsInfoOnceAndSkillFireBurnsTheEnemiesAndSpendsThePower()
	{
		using (TestGame game = new TestGame())
		{
			SaveItems(game, new[] { BaseSupportItem.ItemIDs.SkillEnergy2 }, new[] { 2 }, BaseSupportItem.ItemIDs.SkillEnergy2);
			game.Restart();
			ToFirstStage(game);
			BaseEnemy ninja = Next(game, "RangedNinja0(Clone)");
			ThrowAt(game, ninja);
			Assert.True(game.Host.WaitUntil(() => Battle.Kills == 1, 1f));
			Assert.Equal(1, Battle.SkillPower);	// its ki
			Assert.DoesNotContain("BtnSkill1", game.Show());

			Drag(game, "BtnItemPack", "BtnItem1");	// skill energy: 50 more
			Assert.Equal(51, Battle.SkillPower);
			Assert.Equal(1, SavedStock(BaseSupportItem.ItemIDs.SkillEnergy2));
			Assert.Contains("[info pFloatingInfoPad]\n  TxtName: Skill Ready", game.Show());
			Assert.True(PlayerPrefsX.GetBool("TutSkillDone", false));
			Assert.Contains("buttons: BtnPause BtnSkill1", game.Show());

			BaseEnemy twin = Next(game, "RangedNinja1(Clone)");
			int kills = Battle.Kills;
			game.Do("tap BtnSkill1");
			Assert.Equal(1, Battle.SkillPower);
			Assert.DoesNotContain("BtnSkill1", game.Show());
			Assert.NotNull(game.Host.Find("SkillFire(Clone)"));
			Assert.True(game.Host.WaitUntil(() => twin.CurrentHP <= 0, 3.5f));	// as the blaze sweeps up the screen: half the player's 400 HP, and up to 5
			Assert.True(Battle.Kills > kills);

			game.Do("wait 5");
			Assert.DoesNotContain("pFloatingInfoPad", game.Show());
			int power = Battle.SkillPower;	// the fire's kills' ki
			Drag(game, "BtnItemPack", "BtnItem1");
			Assert.Equal(power + 50, Battle.SkillPower);
			Assert.Contains("BtnSkill1", game.Show());
			Assert.DoesNotContain("pFloatingInfoPad", game.Show());	// shown the first time only
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
