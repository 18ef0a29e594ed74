// Stand-in for the game server's raid API: the user's bosses (with the hp they have left), entry, rescue calls, the battle
// result and the defeat record. A boss's battle is battles.json "<battle>", its "reward" given at the defeat record.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		void AddRaid()
		{
			Add("/raid/list", r => Reply(Codes.OK, RaidRecords(Codes.REPLACE, User.Raids)));
			Add("/raid/entry", RaidEntry);
			Add("/raid/call", RaidCall);
			Add("/raid/result", RaidResult);
			Add("/raid/record", RaidDefeat);
		}

		Dictionary<string, object> Raid(int bid) => (Dictionary<string, object>)User.Raids.Find(x => UserState.Int(((Dictionary<string, object>)x)["boss_id"]) == bid);

		Dictionary<string, object> RaidBattle(Dictionary<string, object> boss) => (Dictionary<string, object>)Master.Battles[(string)boss["battle"]];

		// The bosses (RAID_BOSS_LIST with proc), the user's raid totals, and the raid flag with the count of bosses left.
		object[] RaidRecords(int proc, List<object> bosses) => new object[]
		{
			Record(Codes.RAID_BOSS_LIST, proc, bosses), Record(Codes.RAID_USER_DATA, Codes.REPLACE, User.RaidUser), TmpData(Codes.OVERRIDE),
		};

		// ?bid=&use=soul&fid=helper&pt=party: a boss still alive, fought with soul (power) from the gauge; its hp is what is left (hpCrnt of hpMax).
		object RaidEntry(Request req)
		{
			int bid = QueryInt(req, "bid"), use = QueryInt(req, "use"), pt = QueryInt(req, "pt");
			var boss = Raid(bid);
			var party = PartyCards(pt);
			var p = User.Player;
			if (boss == null || Num(boss, "hp") <= 0) return Reply(Codes.ERR_NOT_FOUND);
			if (party.Count == 0) return Reply(Codes.ERR_CARD_NOT_HAVE_CARDS);
			if (!KnownHelper(QueryInt(req, "fid"))) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
			if (use < 1 || Num(p, "powerNow") < use) return Reply(ERR_SHORT);
			p["powerNow"] = Num(p, "powerNow") - use;
			var b = (Dictionary<string, object>)Json.Deserialize(Json.Serialize(RaidBattle(boss)));
			int eneid = UserState.Int(((Dictionary<string, object>)boss["boss_param"])["boss_eneid"]);
			foreach (Dictionary<string, object> wave in b.TryGetValue("eneset", out var waves) ? (List<object>)waves : new List<object>())
				foreach (Dictionary<string, object> e in (List<object>)wave["enemy"]) if (UserState.Int(e["eneid"]) == eneid) { e["hpMax"] = e["hp"]; e["hpCrnt"] = boss["hp"]; }
			User.Battle = new Dictionary<string, object> { ["bid"] = bid, ["pt"] = pt };
			return WithKey(Reply(Codes.OK, Record(Codes.USER_DATA, Codes.OVERRIDE, p)), "battleInfo", BattleInfo(b, bid, party));
		}

		// ?bid=&fid=...: friends called to help against the boss.
		object RaidCall(Request req)
		{
			var boss = Raid(QueryInt(req, "bid"));
			if (boss == null) return Reply(Codes.ERR_NOT_FOUND);
			var fids = new List<object>();
			foreach (long fid in Longs(req, "fid"))
			{
				if (FindUser(User.Friends, (int)fid) == null) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
				fids.Add(fid);
			}
			boss["rescue"] = fids;
			return Reply(Codes.OK, Record(Codes.RAID_BOSS_LIST, Codes.OVERRIDE, new List<object> { boss }));
		}

		// ?bid=&res=&damage=&t=...: the damage comes off the boss and counts as raid points; a win gives the battle's exp and gold.
		object RaidResult(Request req)
		{
			int bid = QueryInt(req, "bid");
			var bt = User.Battle;
			if (bt == null || !bt.TryGetValue("bid", out var id) || UserState.Int(id) != bid) return Reply(Codes.ERR_BATTLE_ALREADY_USED_DATA);
			User.Battle = null;
			var boss = Raid(bid);
			var b = RaidBattle(boss);
			int damage = Math.Max(0, QueryInt(req, "damage"));
			boss["hp"] = Math.Max(0, Num(boss, "hp") - damage);
			User.RaidUser["point"] = Num(User.RaidUser, "point") + damage;
			var records = new List<object> { Record(Codes.RAID_BOSS_LIST, Codes.OVERRIDE, new List<object> { boss }), Record(Codes.RAID_USER_DATA, Codes.REPLACE, User.RaidUser) };
			bool win = QueryInt(req, "res") == 0;
			var r = Reply(Codes.OK);
			r["earns"] = Earn(records, req, UserState.Int(bt["pt"]), win ? Num(b, "exp") : 0, win ? Num(b, "gold") : 0, new List<object>());
			r["body"] = records;
			return r;
		}

		// ?bid=: a defeated boss gives its reward and leaves the list; "result", "title" and "text" describe it.
		object RaidDefeat(Request req)
		{
			var boss = Raid(QueryInt(req, "bid"));
			if (boss == null || Num(boss, "hp") > 0) return Reply(Codes.ERR_NOT_FOUND);
			var reward = (Dictionary<string, object>)RaidBattle(boss)["reward"];
			var records = Give(new List<object> { reward });
			User.Raids.Remove(boss);
			User.RaidUser["defeat_cnt"] = Num(User.RaidUser, "defeat_cnt") + 1;
			records.AddRange(RaidRecords(Codes.REMOVE, new List<object> { boss }));
			var bp = (Dictionary<string, object>)boss["boss_param"];
			var r = Reply(Codes.OK, records.ToArray());
			r["result"] = "Boss " + bp["boss_eneid"] + " Lv" + bp["lv"] + " defeated";
			r["title"] = "Defeat reward: " + reward["val"] + (UserState.Int(reward["type"]) == 1 ? " stones" : "");
			r["text"] = "";
			return r;
		}
	}
}
