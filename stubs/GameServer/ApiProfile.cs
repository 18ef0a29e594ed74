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
			Add("/tutorial", r => TutorialDraw(r) ?? SetPlayer(r, ("tid", "tutorial", true), ("name", "name", false), ("hero", "heroName", false)));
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

		// The tutorial's free draw: its gacha asks for the step it is at (the Lottery step, 1) and gets one card of the
		// stone gacha's pool, and the step goes on to the fortune teller's comment. Other steps only set the step.
		object TutorialDraw(Request req)
		{
			if (QueryInt(req, "tid") != 1 || Num(User.Player, "tutorial") != 1 || req.Get("name") != null) return null;
			var reply = CardsDrawn(new List<int> { DrawChara() });
			User.Player["tutorial"] = 2;
			((List<object>)((Dictionary<string, object>)reply)["body"]).Add(Record(Codes.USER_DATA, Codes.OVERRIDE, new Dictionary<string, object> { ["tutorial"] = 2 }));
			return reply;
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
