// Stand-in for the game's server: its table of figures (table.json, embedded), and the game's enum orders
// that the server needs to turn the numbers the game sends back into table keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

internal sealed class Table {
	// BaseWeapon.WeaponID in declaration order: the game sends weapon_id and list_weapon_id as these numbers.
	public static readonly string[] WeaponIDs = {
		"Shuriken", "MultiShuriken", "Kunai", "Slash", "Bomb", "Shuriken50", "Shuriken99", "KunaiExplode", "ShurikenIce",
		"ShurikenPo", "ShurikenSplit8", "KunaiExplode2", "KunaiExplode3", "MultiKunai1_3", "MultiKunai1_5", "MultiKunai2_3",
		"MultiKunai2_5", "MultiKunai3_3", "MultiKunai3_5", "MultiShuriken50", "MultiShuriken99", "Generic", "ShurikenTornado",
		"ShurikenComet", "Kunai2", "Kunai3", "Bomb1", "Kunai1", "Kunai501", "KunaiExplode21", "KunaiExplode31", "MultiKunai2_31",
		"MultiKunai2_32", "MultiKunai2_51", "MultiKunai2_52", "MultiKunai3_51", "MultiKunai3_52", "MultiKunai3_53",
		"MultiShuriken501", "MultiShuriken502", "MultiShuriken503", "Shuriken1", "Shuriken501", "ShurikenComet1",
		"ShurikenComet2", "ShurikenPo1", "ShurikenPo2", "ShurikenPo3", "MultiShuriken001", "ShurikenGiant", "ShurikenZigzag",
		"ShurikenGiant2", "ShurikenGiant3", "ShurikenZigzag2", "ShurikenZigzag3", "HomingMissile", "HomingMissile2", "HomingMissile3"
	};
	// NinjaCharacter.NinjaIDs in declaration order: character_id and list_character_id.
	public static readonly string[] NinjaIDs = { "Minarai", "Takara", "Kogeki" };

	public sealed class NewUserRow { public long coin; public long current_diamond; public long current_slot; public List<string> weapons; public List<string> characters; }
	public sealed class WeaponRow { public string unit; public long cost; public int rate; public int upgradeBase; public float upgradeFactor; public bool tradable; }
	public sealed class CharacterRow { public long diamonds; }
	public sealed class BonusRollRow { public double chance; public int min; public int max; }
	public sealed class SlotRow { public long coin; public long maxSlots; }
	public sealed class PackageRow { public long diamonds; public long coin; }
	public sealed class QuestGiftRow { public int type_item; public int value_item; public long senderCoin; public double cooldownHours; }
	public sealed class RewardRow { public string weapon; public long coin; public long diamonds; }
	public sealed class RankingRow { public string resetDayOfWeek; public int resetHourUtc; public int topCount; }
	public sealed class EventRow { public int event_id; public int value; public int? minStagePassed; public int? maxStagePassed; }
	public sealed class BonusStageRow {
		public string bonus_name; public string bonus_name_ja; public int type_bonus; public int stage_duration; public int spawn_interval;
		public int base_hp; public int base_coin_drop; public int rare_drop_rate; public int staying_duration; public int minStagePassed; public int periodMinutes;
	}
	public sealed class NewsRow { public string title_en; public string title_ja; public string content_en; public string content_ja; public string banner; }

	public NewUserRow newUser;
	public int maxWeaponLevel;
	public long resetCostPerCost;
	public BonusRollRow bonusRoll;
	public Dictionary<string, WeaponRow> weapons;
	public Dictionary<string, CharacterRow> characters;
	public SlotRow thirdSlot;
	public List<PackageRow> coinPackages;
	public QuestGiftRow questGift;
	public Dictionary<string, RewardRow> inviteRewards;
	public RankingRow ranking;
	public List<EventRow> events;
	public List<BonusStageRow> bonusStages;
	public List<NewsRow> news;

	static Table instance;

	public static Table Instance {
		get {
			if(instance == null){
				using(Stream s = typeof(Table).Assembly.GetManifestResourceStream("GameServer.table.json")){
					instance = JsonSerializer.Deserialize<Table>(s, new JsonSerializerOptions { IncludeFields = true });
				}
				foreach(string id in instance.weapons.Keys){
					if(Array.IndexOf(WeaponIDs, id) < 0) throw new InvalidDataException("table.json: unknown weapon " + id);
				}
				foreach(string id in instance.characters.Keys){
					if(Array.IndexOf(NinjaIDs, id) < 0) throw new InvalidDataException("table.json: unknown character " + id);
				}
			}
			return instance;
		}
	}

	// Power-up price from level L, as BaseWeapon.LevelUp computes UpgradeCost (float maths, truncated).
	public static long UpgradeCost(WeaponRow w, int level){
		return (int)(w.upgradeBase + w.upgradeBase * w.upgradeFactor * level * level);
	}
}
