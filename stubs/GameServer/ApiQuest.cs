// Stand-in for the game server's quest API: helpers, the route treasure, entry, continue and result of a quest battle
// (data/battles.json: the battle of each quest with its exp, gold, drops and drama), dramas of quests and events.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		const int HelperValid = 600;		// seconds the helper list stays current
		const int StaminaSeconds = 300;		// seconds a point of stamina takes to refill
		const int ApId = 100;				// the reward id that stands for stamina (ITEMLIST.AP)
		const int CasinoTicket = 9;			// the item a time attack's entry takes (casino_reward ticket_num of them)
		const int TutorialQuest = 1;		// the quest that /tutorial/entry enters
		readonly Random _rng = new Random();

		void AddQuest()
		{
			Add("/user/help", Helpers);
			Add("/quest/treasure", QuestTreasure);
			Add("/quest/entry", QuestEntry);
			Add("/tutorial/entry", QuestEntry);
			Add("/quest/ready", r => Reply(User.Battle != null ? Codes.OK : Codes.ERR_BATTLE_ALREADY_USED_DATA));
			Add("/user/continue", Continue);
			Add("/quest/result", QuestResult);
			Add("/quest/skip", r => Reply(QuestBattle(QueryInt(r, "qid")) != null ? Codes.OK : Codes.ERR_NOT_FOUND));	// a drama played or skipped
			Add("/quest/drama", QuestDrama);
			Add("/event/opening_drama", r => EventDrama(r, "opening"));
			Add("/event/ending_drama", r => EventDrama(r, "ending"));
		}

		// The other users and the friends, each lending a card; the client picks from them.
		object Helpers(Request req)
		{
			var l = new List<object>(Players);
			l.AddRange(User.Friends);
			return Reply(Codes.OK, Record(Codes.HELP_LIST, Codes.REPLACE, new Dictionary<string, object> { ["list"] = l, ["validtime"] = Now + HelperValid }));
		}

		Dictionary<string, object> QuestBattle(int qid) => Master.Battles.TryGetValue(qid.ToString(), out var b) ? (Dictionary<string, object>)b : null;

		Dictionary<string, object> Digest(int qid) => (Dictionary<string, object>)((List<object>)Master.Tables["questdigest"]["questdigest"])
			.Find(d => UserState.Int(((Dictionary<string, object>)d)["quest_id"]) == qid);

		// The user's quest and the record type of its list (MAIN, CHARA or OTHER_QUEST_LIST).
		(Dictionary<string, object> cur, int type) CurrentQuest(int qid)
		{
			string[] lists = { "main", "chara", "other" };
			for (int i = 0; i < lists.Length; i++)
				if (((List<object>)User.Quests[lists[i]]).Find(q => UserState.Int(((Dictionary<string, object>)q)["id"]) == qid) is Dictionary<string, object> cur)
					return (cur, Codes.MAIN_QUEST_LIST + i);
			return (null, 0);
		}

		// The cards of party pt (main and sub members).
		List<object> PartyCards(int pt)
		{
			var l = new List<object>();
			foreach (string k in new[] { "mainForm", "subForm" })
				if (User.Deck.TryGetValue(k + pt, out var f))
					foreach (object i in (List<object>)f) if (User.Card(Convert.ToInt64(i)) is Dictionary<string, object> c) l.Add(c);
			return l;
		}

		bool KnownHelper(int fid) => fid <= 0 || FindUser(Players, fid) != null || FindUser(User.Friends, fid) != null;

		// What the client maps onto daBattle: the battle, with "eneset" and "chara" (the party's cards as records) as JSON text.
		Dictionary<string, object> BattleInfo(Dictionary<string, object> battle, int id, List<object> party)
		{
			var info = new Dictionary<string, object>();
			foreach (var kv in battle) if (kv.Key != "drops" && kv.Key != "drama" && kv.Key != "reward") info[kv.Key] = kv.Key == "eneset" ? Json.Serialize(kv.Value) : kv.Value;
			info["id"] = id;
			info["chara"] = Json.Serialize(new List<object> { Record(Codes.CARD_LIST, Codes.OVERRIDE, party) });
			info["timestamp"] = Now;
			return info;
		}

		// ?type=&qid=: the treasure the quest's route holds (its first drop, given with the result).
		object QuestTreasure(Request req)
		{
			int qid = QueryInt(req, "qid");
			var b = QuestBattle(qid);
			if (b == null || CurrentQuest(qid).cur == null) return Reply(Codes.ERR_NOT_FOUND);
			var drops = (List<object>)b["drops"];
			return drops.Count > 0 ? WithKey(Reply(Codes.OK), "treasure", drops[0]) : Reply(Codes.OK);
		}

		// ?type=&qid=&fid=helper&pt=party[&oc=1]: an open quest with a party pays its stamina (a time attack its casino tickets too);
		// the battle is built from battles.json. /tutorial/entry?tid=&pt= enters the tutorial's quest.
		object QuestEntry(Request req)
		{
			int qid = req.Path == "/tutorial/entry" ? TutorialQuest : QueryInt(req, "qid"), pt = QueryInt(req, "pt");
			var b = QuestBattle(qid);
			var party = PartyCards(pt);
			var p = User.Player;
			if (b == null || CurrentQuest(qid).cur == null) return Reply(Codes.ERR_NOT_FOUND);
			if (party.Count == 0) return Reply(Codes.ERR_CARD_NOT_HAVE_CARDS);
			if (!KnownHelper(QueryInt(req, "fid"))) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
			int stamina = UserState.Int(p["staminaNow"]) - UserState.Int(b["stamina"]);
			var digest = Digest(qid);
			int tickets = digest != null && digest.TryGetValue("is_casino", out var casino) && (bool)casino ? Num((Dictionary<string, object>)digest["casino_reward"], "ticket_num") : 0;
			if (stamina < 0 || User.Item(CasinoTicket) < tickets) return Reply(ERR_SHORT);
			p["staminaNow"] = stamina;
			p["stmRefillTime"] = Now + (UserState.Int(p["staminaMax"]) - stamina) * StaminaSeconds;
			if (tickets > 0) User.AddItem(CasinoTicket, -tickets);
			User.Battle = new Dictionary<string, object> { ["qid"] = qid, ["pt"] = pt };
			var records = new List<object>(PlayerRecords());
			if (req.Get("oc") == "1") records.Add(OfferedCount());
			var r = Reply(Codes.OK, records.ToArray());
			r["battleInfo"] = BattleInfo(b, qid, party);
			r["stmRefillTime"] = p["stmRefillTime"];
			if (b.TryGetValue("drama", out var d)) r["drama"] = d;
			return r;
		}

		// ?type=0 (a stone) or 1 (a revival item)&qid= or &bid=: the battle being played goes on.
		object Continue(Request req)
		{
			string key = req.Get("qid") != null ? "qid" : "bid";
			var bt = User.Battle;
			if (bt == null || !bt.TryGetValue(key, out var id) || UserState.Int(id) != QueryInt(req, key)) return Reply(Codes.ERR_BATTLE_ALREADY_USED_DATA);
			if (!Pay(QueryInt(req, "type"), 0, 3, 6)) return Reply(ERR_SHORT);
			return Reply(Codes.OK, PlayerRecords());
		}

		// ?qid=&res=&bt=play time (1/100 s)&d=&s=..., form ch, eh, ec, mission: the result of the quest entered. A win gives the
		// battle's exp and gold, its drops and the quest reward, and counts the clear and the missions; a loss ends the run of clears.
		object QuestResult(Request req)
		{
			int qid = QueryInt(req, "qid");
			var bt = User.Battle;
			if (bt == null || !bt.TryGetValue("qid", out var q) || UserState.Int(q) != qid) return Reply(Codes.ERR_BATTLE_ALREADY_USED_DATA);
			User.Battle = null;
			var b = QuestBattle(qid);
			var digest = Digest(qid);
			var (cur, type) = CurrentQuest(qid);
			var records = new List<object>();
			var r = Reply(Codes.OK);
			bool win = QueryInt(req, "res") == 0;
			var gifts = new List<object>();
			if (win)
			{
				gifts.AddRange((List<object>)b["drops"]);
				gifts.Add(digest["reward"]);
				// the client takes a quest_reward of AP off the money, so an AP reward (stamina) is not named there
				if (Num((Dictionary<string, object>)digest["reward"], "id") != ApId) r["quest_reward"] = digest["reward"];
				cur["continue_count"] = UserState.Int(cur["continue_count"]) + 1;
				if (!User.FinishedQuests.Exists(x => UserState.Int(x) == qid)) User.FinishedQuests.Add(qid);
				records.AddRange(CountMissions(qid, req));
				if (digest.TryGetValue("is_casino", out var casino) && (bool)casino) records.AddRange(Roulette(digest, cur, QueryInt(req, "bt")));
			}
			else cur["continue_count"] = 0;
			records.Add(Record(type, Codes.OVERRIDE, new List<object> { cur }));
			r["earns"] = Earn(records, req, UserState.Int(bt["pt"]), win ? UserState.Int(b["exp"]) : 0, win ? UserState.Int(b["gold"]) : 0, gifts);
			r["body"] = records;
			return r;
		}

		// Gives a battle's exp (the player's and the party's), gold and gifts (AP ones refill stamina); adds the records that
		// tell the client and gives the "earns" of the result screen.
		Dictionary<string, object> Earn(List<object> records, Request req, int pt, int exp, int gold, List<object> gifts)
		{
			var p = User.Player;
			int disp = UserState.Int(p["disp_exp"]) + exp, lv = UserState.Int(p["lv"]);
			for (int next; (next = UserState.Int(p["next_exp"])) > 0 && disp >= next; )
			{
				disp -= next;
				p["lv"] = ++lv;
				p["next_exp"] = 20 * lv;
			}
			p["disp_exp"] = disp;
			User.Money += gold;
			var party = PartyCards(pt);
			foreach (Dictionary<string, object> c in party) AddCardExp(c, exp);
			var give = gifts.FindAll(g => UserState.Int(((Dictionary<string, object>)g)["id"]) != ApId);
			foreach (Dictionary<string, object> g in gifts) if (!give.Contains(g)) p["staminaNow"] = UserState.Int(p["staminaNow"]) + UserState.Int(g["val"]);
			int n = User.Cards.Count;
			records.Add(Record(Codes.USER_DATA, Codes.OVERRIDE, p));
			records.Add(Record(Codes.CARD_LIST, Codes.OVERRIDE, party));
			records.AddRange(Give(give));
			return new Dictionary<string, object>
			{
				["exp"] = exp, ["chara_exp"] = exp, ["gold"] = gold, ["bonus_gold"] = 0,
				["bonus"] = new Dictionary<string, object> { ["t"] = false, ["d"] = req.Get("d") == "1", ["s"] = req.Get("s") == "1" },
				["treasure"] = gifts, ["card"] = User.Cards.GetRange(n, User.Cards.Count - n),
			};
		}

		// A won time attack spins the roulette: the tier by the play time (casino_reward gold_time, silver_time, 1/100 s), a slot
		// of the tier at random whose reward goes to the present box; the slot's pay-out count and the best time are kept.
		List<object> Roulette(Dictionary<string, object> digest, Dictionary<string, object> cur, int time)
		{
			var cr = (Dictionary<string, object>)digest["casino_reward"];
			int tier = time <= UserState.Int(cr["gold_time"]) ? 1 : time <= UserState.Int(cr["silver_time"]) ? 2 : 3;
			string name = new[] { "gold", "silver", "copper" }[tier - 1];
			var slots = (List<object>)cr[name];
			int hit = _rng.Next(slots.Count);
			if (!cur.TryGetValue("casino_pay_out", out var po)) cur["casino_pay_out"] = po = new Dictionary<string, object>();
			var pay = (Dictionary<string, object>)po;
			var counts = pay.TryGetValue(name, out var c) ? (List<object>)c : new List<object>();
			while (counts.Count < slots.Count) counts.Add(0);
			counts[hit] = UserState.Int(counts[hit]) + 1;
			pay[name] = counts;
			if (Num(cur, "time_record") == 0 || time < Num(cur, "time_record")) cur["time_record"] = time;
			var s = (Dictionary<string, object>)slots[hit];
			PutPresent(new Dictionary<string, object> { ["type"] = s["type"], ["id"] = s["id"], ["val"] = s["val"], ["text"] = digest["name"] + " roulette" });
			var result = new Dictionary<string, object> { ["quest_id"] = cur["id"], ["hit_index"] = hit, ["roulette_type"] = tier, ["pay_out"] = counts, ["value_up"] = 1 };
			return new List<object> { Record(Codes.ROULETTE_LIST, Codes.REPLACE, new List<object> { result }), Record(Codes.PRESENT_LIST, Codes.REPLACE, User.Presents) };
		}

		// ?type=&qid=: the quest's drama as chapter 1.
		object QuestDrama(Request req)
		{
			var b = QuestBattle(QueryInt(req, "qid"));
			if (b == null) return Reply(Codes.ERR_NOT_FOUND);
			var l = new List<object>();
			if (b.TryGetValue("drama", out var d)) l.Add(new Dictionary<string, object> { ["chapter"] = 1, ["drama"] = d });
			return WithKey(Reply(Codes.OK), "drama_list", l);
		}

		// ?id=event: the opening or ending drama of a cover event (battles.json "event<id>").
		object EventDrama(Request req, string which)
		{
			if (!Master.Battles.TryGetValue("event" + QueryInt(req, "id"), out var e) || !((Dictionary<string, object>)e).TryGetValue(which, out var d))
				return Reply(Codes.ERR_NOT_FOUND);
			return WithKey(Reply(Codes.OK), "drama", d);
		}
	}
}
