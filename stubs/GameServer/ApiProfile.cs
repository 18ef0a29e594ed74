// Stand-in for the game server's profile API: tutorial step, read flags, options, names, age check and incentives.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		void AddProfile(string dir)
		{
			Social ??= LoadData(dir, "social.json");
			Add("/tutorial", r => TutorialStep(r) ?? SetPlayer(r, ("tid", "tutorial", true), ("name", "name", false), ("hero", "heroName", false)));
			Add("/dev/debug_user/skip_tutorial", r => SetPlayer(r, ("step", "tutorial", true)));
			Add("/user/set_flag", r => SetPlayer(r, ("flag", "clientFlag", true)));
			Add("/user/set_option", r => SetPlayer(r, ("flag", "optionFlag", true)));
			Add("/user/rename", r => SetPlayer(r, ("name", "name", false), ("hero", "heroName", false)));
			Add("/user/verify_age", VerifyAge);
			Add("/user/incentive", Incentive);
		}

		// Sets the player's keys from the query keys that are present; USER_DATA OVERRIDE with what changed.
		object SetPlayer(Request req, params (string query, string key, bool number)[] map)
		{
			var changed = new Dictionary<string, object>();
			foreach (var m in map)
			{
				string v = req.Get(m.query);
				if (v == null) continue;
				if (m.number && !int.TryParse(v, out _) || !m.number && v.Trim().Length == 0) return Reply(Codes.ERR_DATA_MISMATCH);
				User.Player[m.key] = changed[m.key] = m.number ? int.Parse(v) : v;
			}
			return Reply(Codes.OK, Record(Codes.USER_DATA, Codes.OVERRIDE, changed));
		}

		const int TutorialChara = 6;	// the character of the tutorial's draw, one that a new user hasn't had

		// The step the user is at, sent again, is that step's own call, and the step goes on: the Lottery step's (1) free draw
		// gives TutorialChara, then the fortune teller's comment (2); the PartyEdit step's (3) party, the new card in the main
		// party's first empty slot as the client put it, then the map (TUTORIAL_FINISHED, 100). Other calls only set the step.
		object TutorialStep(Request req)
		{
			int step = Num(User.Player, "tutorial");
			if (QueryInt(req, "tid") != step || step != 1 && step != 3 || req.Get("name") != null) return null;
			User.Player["tutorial"] = step == 1 ? 2 : 100;
			var next = Record(Codes.USER_DATA, Codes.OVERRIDE, new Dictionary<string, object> { ["tutorial"] = User.Player["tutorial"] });
			if (step == 1)
			{
				var reply = (Dictionary<string, object>)CardsDrawn(new List<int> { TutorialChara });
				((List<object>)reply["body"]).Add(next);
				return reply;
			}
			var main = (List<object>)User.Deck["mainForm0"];
			int free = main.FindIndex(x => UserState.Int(x) < 0);
			if (free >= 0) main[free] = ((Dictionary<string, object>)User.Cards[^1])["idx"];
			return Reply(Codes.OK, next);
		}

		// ?birth_year=&birth_month=: the monthly purchase limit of the user's age (shop.json "age_limits").
		object VerifyAge(Request req)
		{
			int y = QueryInt(req, "birth_year"), m = QueryInt(req, "birth_month");
			var now = DateTimeOffset.FromUnixTimeSeconds(Now).UtcDateTime;
			if (m < 1 || m > 12 || y < 1900 || y > now.Year) return Reply(Codes.ERR_DATA_MISMATCH);
			int age = (now.Year - y) * 12 + now.Month - m;
			int limit = 0;
			foreach (Dictionary<string, object> a in (List<object>)Shop["age_limits"])
				if (limit == 0 && age < UserState.Int(a["under"]) * 12) limit = UserState.Int(a["limit"]);
			Purchases["verified"] = true;
			Purchases["month_limit"] = limit;
			return Reply(Codes.OK, Record(Codes.PURCHASE_CHECK, Codes.REPLACE, Purchases));
		}

		// ?type=: the incentive's gift goes to the present box, once per type.
		object Incentive(Request req)
		{
			var all = (Dictionary<string, object>)Social["incentives"];
			string type = req.Get("type") ?? "";
			if (!all.TryGetValue(type, out var gift)) return Reply(Codes.ERR_NOT_FOUND);
			all.Remove(type);
			PutPresent(new Dictionary<string, object>((Dictionary<string, object>)gift));
			return Reply(Codes.OK);
		}
	}
}
