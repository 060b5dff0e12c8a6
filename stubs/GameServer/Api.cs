// Stand-in for the game's server: the API behind Util.SERVER_URL. One form of fields in (method_id, user_id, ...),
// one reply out: {"ret": true|false, "dat": ...}. Users are kept in memory; figures come from Table (table.json).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

internal sealed class Api {
	const string REGISTRY = "registry";
	const string YOUR_POSITION = "Your Position";

	sealed class Weapon { public int ID; public int Level; public int[] Bonus = new int[4]; }
	sealed class Mail { public long ID; public string FromID; public string ToID; public int Type; public int Value; }
	sealed class User {
		public string ID, Name = "", Avatar = "";
		public long Exp, Coin, Diamond, BestScore, ScoreMax, BestKills, BestCoin, TotalBossKilled, TotalQuestUsed, StagePassed, Slots;
		public List<Weapon> Weapons = new List<Weapon>();
		public List<int> Characters = new List<int>();
		public Dictionary<string, DateTime> SentAt = new Dictionary<string, DateTime>();
		public List<string> Invited = new List<string>();
		public List<Dictionary<string, object>> DiamondLog = new List<Dictionary<string, object>>();
		public DateTime SyncedPeriod;
		public int Rolls;
	}

	sealed class Refusal : Exception { public readonly string Key; public Refusal(string key) : base(key){ Key = key; } }

	readonly object sync = new object();
	readonly Dictionary<string, User> users = new Dictionary<string, User>();
	readonly List<Mail> mails = new List<Mail>();
	long nextGuest = 100001, nextMail = 1;
	DateTime rankPeriod;
	Table table = Table.Instance;

	public Dictionary<string, object> Handle(NameValueCollection form){
		lock(sync){
			try {
				return Reply(true, Run(form));
			} catch(Refusal r){
				return Reply(false, new List<object> { new Dictionary<string, object> { { "err_msg", r.Key } } });
			}
		}
	}

	static Dictionary<string, object> Reply(bool ret, object dat){
		return new Dictionary<string, object> { { "ret", ret }, { "dat", dat } };
	}

	object Run(NameValueCollection f){
		DateTime now = DateTime.UtcNow;
		ResetRankingIfDue(now);
		string method = f["method_id"];
		string userID = f["user_id"] ?? "";
		if(method == "2" && userID == REGISTRY) return UpdateUser(f, Register(), now);
		if(method == "10") return NewFacebookUser(f, userID);
		// Method 1 is how a device that held another player takes over a Facebook account (FBManager.setInfoPlayer):
		// a Facebook user seen for the first time starts as a new user.
		if(method == "1" && userID.Length > 0 && !users.ContainsKey(userID)) NewUser(userID);
		User u;
		if(!users.TryGetValue(userID, out u)) throw new Refusal(method == null || !IsMethod(method) ? "Server_error_01" : "Server_error_04");
		switch(method){
		case "1": u.SyncedPeriod = rankPeriod; return new List<object> { UserDat(u) };
		case "2": return UpdateUser(f, u, now);
		case "3": return TradeWeapon(f, u);
		case "4": return BonusStages(u, now);
		case "5": return SendQuest(f, u, now);
		case "6": return mails.Where(m => m.ToID == u.ID).Select(m => (object)MailDat(m)).ToList();
		case "7": foreach(Mail m in mails.Where(x => x.ToID == u.ID).ToList()) Take(u, m); return Wallet(u);
		case "8": return Ranking(f, u, now);
		case "9": return Invite(f, u);
		case "11": return u.Invited.Select(id => (object)new Dictionary<string, object> { { "to_id", id } }).ToList();
		case "12": return News(f);
		case "13": return table.events.Where(e => InRange(u.StagePassed, e.minStagePassed, e.maxStagePassed))
			.Select(e => (object)new Dictionary<string, object> { { "event_id", (long)e.event_id }, { "value", (long)e.value } }).ToList();
		case "14": return BuyCharacter(f, u);
		case "15": return ChangeDiamond(u, Number(f, "value"));
		case "16": return CoinPackage(f, u);
		case "17": return ThirdSlot(u);
		case "18": return ChangeCoin(u, Number(f, "value"));
		case "20": return LogDiamond(f, u, now);
		case "21": return TakeOne(f, u);
		case "22": throw new Refusal("Server_error_05");
		}
		throw new Refusal("Server_error_01");
	}

	static bool IsMethod(string m){
		return Array.IndexOf(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15", "16", "17", "18", "20", "21", "22" }, m) >= 0;
	}

	// ---- form fields ----

	static long Number(NameValueCollection f, string name, bool required = true){
		string s = f[name];
		long v;
		if(string.IsNullOrEmpty(s)){
			if(required) throw new Refusal("Server_error_01");
			return 0;
		}
		if(!long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) throw new Refusal("Server_error_01");
		return v;
	}

	static string Text(NameValueCollection f, string name){
		string s = f[name];
		if(string.IsNullOrEmpty(s)) throw new Refusal("Server_error_01");
		return s;
	}

	// An enum sent as its number (as the game does) or as its name.
	static int EnumIndex(string[] names, string s){
		int n;
		if(s == null) throw new Refusal("Server_error_01");
		if(int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)){
			if(n >= 0 && n < names.Length) return n;
		}else if(Array.IndexOf(names, s.Trim()) >= 0){
			return Array.IndexOf(names, s.Trim());
		}
		throw new Refusal("Server_error_01");
	}

	static bool InRange(long v, int? min, int? max){
		return (min == null || v >= min) && (max == null || v <= max);
	}

	// ---- users (methods 1, 2, 10) ----

	User NewUser(string id){
		User u = new User();
		u.ID = id;
		u.Coin = table.newUser.coin;
		u.Diamond = table.newUser.current_diamond;
		u.Slots = table.newUser.current_slot;
		foreach(string w in table.newUser.weapons) u.Weapons.Add(new Weapon { ID = Array.IndexOf(Table.WeaponIDs, w), Level = 1 });
		foreach(string c in table.newUser.characters) u.Characters.Add(Array.IndexOf(Table.NinjaIDs, c));
		u.SyncedPeriod = rankPeriod;
		users[id] = u;
		return u;
	}

	User Register(){
		string id;
		do { id = "Me_" + nextGuest++; } while(users.ContainsKey(id));
		return NewUser(id);
	}

	// Method 2: the game sends the amounts it added since the last sync (current_diamond, coin, exp, total_boss_killed,
	// total_quest_used) and its records (kept when better); current_slot is the server's own (method 17).
	object UpdateUser(NameValueCollection f, User u, DateTime now){
		u.Diamond = Math.Max(0, u.Diamond + Number(f, "current_diamond", false));
		u.Coin = Math.Max(0, u.Coin + Number(f, "coin", false));
		u.Exp = Math.Max(0, u.Exp + Number(f, "exp", false));
		u.TotalBossKilled += Math.Max(0, Number(f, "total_boss_killed", false));
		u.TotalQuestUsed += Math.Max(0, Number(f, "total_quest_used", false));
		u.StagePassed = Math.Max(u.StagePassed, Number(f, "stage_passed", false));
		u.BestKills = Math.Max(u.BestKills, Number(f, "best_kills", false));
		u.BestCoin = Math.Max(u.BestCoin, Number(f, "best_coin", false));
		long score = Number(f, "best_score", false);
		u.ScoreMax = Math.Max(u.ScoreMax, score);
		// A game that hasn't synced since the weekly reset still holds last period's best score.
		if(u.SyncedPeriod >= rankPeriod) u.BestScore = Math.Max(u.BestScore, score);
		u.SyncedPeriod = rankPeriod;
		if(!string.IsNullOrEmpty(f["user_name"])) u.Name = f["user_name"];
		if(!string.IsNullOrEmpty(f["user_avatar"])) u.Avatar = f["user_avatar"];
		return new List<object> { UserDat(u) };
	}

	static Dictionary<string, object> UserDat(User u){
		return new Dictionary<string, object> {
			{ "user_id", u.ID }, { "user_name", u.Name }, { "user_avatar", u.Avatar },
			{ "exp", u.Exp }, { "coin", u.Coin }, { "current_diamond", u.Diamond },
			{ "best_score", u.BestScore }, { "score_max", u.ScoreMax }, { "best_kills", u.BestKills }, { "best_coin", u.BestCoin },
			{ "total_boss_killed", u.TotalBossKilled }, { "total_quest_used", u.TotalQuestUsed },
			{ "stage_passed", u.StagePassed }, { "current_slot", u.Slots },
			{ "list_weapon_id", u.Weapons.Select(w => (object)(long)w.ID).ToList() },
			{ "list_weapon_level", u.Weapons.Select(w => (object)(long)w.Level).ToList() },
			{ "list_weapon_bonus", u.Weapons.Select(w => (object)string.Join(",", w.Bonus)).ToList() },
			{ "list_character_id", u.Characters.Select(c => (object)(long)c).ToList() }
		};
	}

	// Method 10: a guest ("Me_...") becomes the Facebook user user_new, its guest id still answering for the same record
	// (the game sends it until it has saved the new one). If user_new is already known, the player continues as that
	// user; an unknown user_id with a new user_new makes a fresh user.
	object NewFacebookUser(NameValueCollection f, string userID){
		string id = Text(f, "user_new").Trim();
		User u;
		if(!users.TryGetValue(id, out u)){
			User guest;
			if(userID != id && users.TryGetValue(userID, out guest)){
				guest.ID = id;
				users[id] = guest;
				foreach(Mail m in mails){
					if(m.ToID == userID) m.ToID = id;
					if(m.FromID == userID) m.FromID = id;
				}
				u = guest;
			}else{
				u = NewUser(id);
			}
		}
		if(!string.IsNullOrEmpty(f["user_name"])) u.Name = f["user_name"];
		if(!string.IsNullOrEmpty(f["user_avatar"])) u.Avatar = f["user_avatar"];
		return new List<object> { new Dictionary<string, object> { { "user_id", u.ID } } };
	}

	// ---- shop (methods 3, 14, 15, 16, 17, 18, 20, 22) ----

	static List<object> Wallet(User u, Weapon w = null){
		Dictionary<string, object> d = new Dictionary<string, object> { { "coin", u.Coin }, { "current_diamond", u.Diamond } };
		if(w != null){
			d["weapon_id"] = (long)w.ID;
			d["level"] = (long)w.Level;
			d["bonus"] = string.Join(",", w.Bonus);
		}
		return new List<object> { d };
	}

	// Method 3: weapon_id not owned = buy; owned = power up one level; type_trade=1 = reroll the bonus stats.
	object TradeWeapon(NameValueCollection f, User u){
		int id = EnumIndex(Table.WeaponIDs, f["weapon_id"]);
		Table.WeaponRow row;
		if(!table.weapons.TryGetValue(Table.WeaponIDs[id], out row)) throw new Refusal("Server_error_01");
		Weapon w = u.Weapons.Find(x => x.ID == id);
		if(f["type_trade"] == "1"){
			if(w == null || row.rate <= 0) throw new Refusal("Server_error_01");
			Pay(u, row.cost * table.resetCostPerCost, 0);
			w.Bonus = Roll(u, id, row.rate);
		}else if(w != null){
			if(w.Level >= table.maxWeaponLevel) throw new Refusal("Server_error_01");
			Pay(u, Table.UpgradeCost(row, w.Level), 0);
			w.Level++;
		}else{
			if(!row.tradable) throw new Refusal("Server_error_01");
			if(row.unit == "Diamond") Pay(u, 0, row.cost);
			else Pay(u, row.cost, 0);
			w = new Weapon { ID = id, Level = 1 };
			if(row.rate > 0) w.Bonus = Roll(u, id, row.rate);
			u.Weapons.Add(w);
		}
		return Wallet(u, w);
	}

	static void Pay(User u, long coin, long diamonds){
		if(u.Coin < coin) throw new Refusal("Server_error_02");
		if(u.Diamond < diamonds) throw new Refusal("Server_error_03");
		u.Coin -= coin;
		u.Diamond -= diamonds;
	}

	int[] Roll(User u, int weapon, int rate){
		Table.BonusRollRow r = table.bonusRoll;
		Random random = new Random(Seed(u.ID + "|" + weapon + "|" + u.Rolls++));
		int[] b = new int[4];
		for(int i = 0; i < 4; i++){
			if(random.NextDouble() < r.chance) b[i] = random.Next(r.min * rate, r.max * rate + 1);
		}
		if(b.All(x => x == 0)) b[0] = random.Next(1, r.max * rate + 1);
		return b;
	}

	// A stable hash (string.GetHashCode changes from run to run).
	static int Seed(string s){
		uint h = 2166136261;
		foreach(char c in s){ h ^= c; h *= 16777619; }
		return (int)(h & 0x7fffffff);
	}

	object BuyCharacter(NameValueCollection f, User u){
		int id = EnumIndex(Table.NinjaIDs, f["character_id"]);
		Table.CharacterRow row;
		if(!table.characters.TryGetValue(Table.NinjaIDs[id], out row) || row.diamonds <= 0 || u.Characters.Contains(id)) throw new Refusal("Server_error_01");
		Pay(u, 0, row.diamonds);
		u.Characters.Add(id);
		return u.Diamond;
	}

	static object ChangeDiamond(User u, long value){
		if(u.Diamond + value < 0) throw new Refusal("Server_error_03");
		u.Diamond += value;
		return u.Diamond;
	}

	static object ChangeCoin(User u, long value){
		if(u.Coin + value < 0) throw new Refusal("Server_error_02");
		u.Coin += value;
		return u.Coin;
	}

	object CoinPackage(NameValueCollection f, User u){
		long i = Number(f, "package_id");
		if(i < 0 || i >= table.coinPackages.Count) throw new Refusal("Server_error_01");
		Pay(u, 0, table.coinPackages[(int)i].diamonds);
		u.Coin += table.coinPackages[(int)i].coin;
		return Wallet(u);
	}

	object ThirdSlot(User u){
		if(u.Slots >= table.thirdSlot.maxSlots) throw new Refusal("Server_error_01");
		Pay(u, table.thirdSlot.coin, 0);
		u.Slots++;
		return u.Coin;
	}

	static object LogDiamond(NameValueCollection f, User u, DateTime now){
		u.DiamondLog.Add(new Dictionary<string, object> {
			{ "description", f["description"] ?? "" }, { "diamond_old", Number(f, "diamond_old", false) },
			{ "diamond", u.Diamond }, { "screen", f["screen"] ?? "" }, { "time", now.ToString("s") }
		});
		return new List<object>();
	}

	// ---- friends: quests, ranking, invites (methods 5, 6, 7, 8, 9, 21) ----

	bool CanSend(User from, string to, DateTime now){
		DateTime at;
		return !from.SentAt.TryGetValue(to, out at) || now - at >= TimeSpan.FromHours(table.questGift.cooldownHours);
	}

	object SendQuest(NameValueCollection f, User u, DateTime now){
		string to = Text(f, "to_id").Trim();
		if(!users.ContainsKey(to)) throw new Refusal("Server_error_04");
		if(to == u.ID || !CanSend(u, to, now)) throw new Refusal("Server_error_01");
		mails.Add(new Mail { ID = nextMail++, FromID = u.ID, ToID = to, Type = table.questGift.type_item, Value = table.questGift.value_item });
		u.SentAt[to] = now;
		u.Coin += table.questGift.senderCoin;
		return u.Coin;
	}

	Dictionary<string, object> MailDat(Mail m){
		User from;
		users.TryGetValue(m.FromID, out from);
		string name = from != null ? from.Name : "";
		return new Dictionary<string, object> {
			{ "user_quest_id", m.ID }, { "from_id", m.FromID }, { "from_name", name }, { "from_name_ja", name },
			{ "from_avatar", from != null ? from.Avatar : "" }, { "type_item", (long)m.Type }, { "value_item", (long)m.Value }
		};
	}

	// Quest scrolls (type 0) are counted by the game itself; coin and diamond gifts land on the server's wallet.
	void Take(User u, Mail m){
		if(m.Type == 1) u.Coin += m.Value;
		else if(m.Type == 2) u.Diamond += m.Value;
		mails.Remove(m);
	}

	object TakeOne(NameValueCollection f, User u){
		long id = Number(f, "user_quest_id");
		Mail m = mails.Find(x => x.ID == id && x.ToID == u.ID);
		if(m == null) throw new Refusal("Server_error_01");
		Take(u, m);
		return Wallet(u);
	}

	DateTime PeriodStart(DateTime now){
		DayOfWeek day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), table.ranking.resetDayOfWeek, true);
		DateTime start = now.Date.AddHours(table.ranking.resetHourUtc);
		while(start.DayOfWeek != day || start > now) start = start.AddDays(-1);
		return start;
	}

	void ResetRankingIfDue(DateTime now){
		DateTime start = PeriodStart(now);
		if(start <= rankPeriod) return;
		if(rankPeriod != default(DateTime)){
			foreach(User u in users.Values) u.BestScore = 0;
		}
		rankPeriod = start;
	}

	// Method 8: friends = "'id1' , 'id2'" (the player first).
	object Ranking(NameValueCollection f, User u, DateTime now){
		HashSet<string> friends = new HashSet<string>((f["friends"] ?? "").Split(',').Select(s => s.Trim().Trim('\'', '"').Trim()).Where(s => s.Length > 0));
		friends.Add(u.ID);
		List<User> byBest = users.Values.Distinct().OrderByDescending(x => x.BestScore).ThenBy(x => x.ID, StringComparer.Ordinal).ToList();
		List<User> byMax = users.Values.Distinct().OrderByDescending(x => x.ScoreMax).ThenBy(x => x.ID, StringComparer.Ordinal).ToList();
		return new Dictionary<string, object> {
			{ "time_reset_rank", (long)(PeriodStart(now).AddDays(7) - now).TotalSeconds },
			{ "top_friends", RankList(byBest.Where(x => friends.Contains(x.ID)).ToList(), u, now, int.MaxValue) },
			{ "top_world", RankList(byBest, u, now, table.ranking.topCount) },
			{ "top_all", RankList(byMax, u, now, table.ranking.topCount) }
		};
	}

	List<object> RankList(List<User> sorted, User me, DateTime now, int count){
		List<object> list = new List<object>();
		foreach(User x in sorted.Take(count)){
			list.Add(new Dictionary<string, object> {
				{ "user_id", x.ID }, { "user_name", x.Name }, { "user_avatar", x.Avatar },
				{ "best_score", x.BestScore }, { "score_max", x.ScoreMax },
				{ "can_send", x == me ? 2L : (CanSend(me, x.ID, now) ? 1L : 0L) }
			});
		}
		int rank = sorted.IndexOf(me) + 1;
		if(rank > count){
			list.Add(new Dictionary<string, object> {
				{ "user_id", me.ID }, { "user_name", YOUR_POSITION }, { "user_avatar", me.Avatar },
				{ "best_score", (long)rank }, { "score_max", (long)rank }, { "can_send", 2L }
			});
		}
		return list;
	}

	object Invite(NameValueCollection f, User u){
		string to = Text(f, "to_id").Trim();
		// Refused when already invited: the game hands out its own rewards by the count this returns.
		if(u.Invited.Contains(to)) throw new Refusal("Server_error_01");
		u.Invited.Add(to);
		Table.RewardRow reward;
		if(table.inviteRewards.TryGetValue(u.Invited.Count.ToString(CultureInfo.InvariantCulture), out reward)){
			u.Coin += reward.coin;
			u.Diamond += reward.diamonds;
			int w = string.IsNullOrEmpty(reward.weapon) ? -1 : Array.IndexOf(Table.WeaponIDs, reward.weapon);
			if(w >= 0 && !u.Weapons.Exists(x => x.ID == w)){
				Weapon weapon = new Weapon { ID = w, Level = 1 };
				int rate = table.weapons[reward.weapon].rate;
				if(rate > 0) weapon.Bonus = Roll(u, w, rate);
				u.Weapons.Add(weapon);
			}
		}
		return u.Invited.Select(id => (object)new Dictionary<string, object> { { "to_id", id } }).ToList();
	}

	// ---- title and battle data (methods 4, 12) ----

	object News(NameValueCollection f){
		bool ja = f["language"] == "ja";
		return table.news.Select(n => (object)new Dictionary<string, object> {
			{ "title", ja ? n.title_ja : n.title_en }, { "content", ja ? n.content_ja : n.content_en }, { "banner", n.banner }
		}).ToList();
	}

	object BonusStages(User u, DateTime now){
		long seconds = (long)(now - DateTime.UnixEpoch).TotalSeconds;
		return table.bonusStages.Where(b => u.StagePassed >= b.minStagePassed).Select(b => (object)new Dictionary<string, object> {
			{ "bonus_name", b.bonus_name }, { "bonus_name_ja", b.bonus_name_ja }, { "type_bonus", (long)b.type_bonus },
			{ "stage_duration", (long)b.stage_duration }, { "spawn_interval", (long)b.spawn_interval }, { "base_hp", (long)b.base_hp },
			{ "base_coin_drop", (long)b.base_coin_drop }, { "rare_drop_rate", (long)b.rare_drop_rate },
			{ "staying_duration", (long)b.staying_duration }, { "time_end", b.periodMinutes * 60L - seconds % (b.periodMinutes * 60L) }
		}).ToList();
	}
}
