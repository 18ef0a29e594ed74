// Stand-in for the game server's item API: stamina (AP) and soul (BP) recovery and the items used from the item list.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// No code of the client names a shortage (stones, items, stamina, room in the card box): as /shop/buy, ERR_DATA_MISMATCH.
		const int ERR_SHORT = Codes.ERR_DATA_MISMATCH;
		const int StoneCost = 1;				// stones a recovery, a continue or a card box extension costs
		const int FeverPotion = 4, Statue = 14;	// ItemCode.STAMINA_02, STATUE_01

		void AddItem()
		{
			Add("/user/recover_ap", r => Recover(r, "staminaNow", "staminaMax", Codes.ERR_USER_FULL_STAMINA, 1, 16));
			Add("/user/recover_bp", r => Recover(r, "powerNow", "powerMax", Codes.ERR_USER_FULL_POWER, 2, 5));
			Add("/item/use", UseItem);
		}

		// ?type=0 (a stone) or 1&item_id= (one of the items that fill this gauge): the gauge is filled.
		object Recover(Request req, string now, string max, int full, params int[] items)
		{
			var p = User.Player;
			if (UserState.Int(p[now]) >= UserState.Int(p[max])) return Reply(full);
			if (!Pay(QueryInt(req, "type"), QueryInt(req, "item_id"), items)) return Reply(ERR_SHORT);
			p[now] = p[max];
			if (now == "staminaNow") p["stmRefillTime"] = Now;
			return Reply(Codes.OK, PlayerRecords());
		}

		// Pays a stone (type 0) or one of the items allowed (type 1; item 0: the first of them the user has).
		bool Pay(int type, int item, params int[] allowed)
		{
			if (type == 0)
			{
				if (User.Stone < StoneCost) return false;
				User.Stone -= StoneCost;
				return true;
			}
			if (item <= 0) item = Array.Find(allowed, i => User.Item(i) > 0);
			if (Array.IndexOf(allowed, item) < 0 || User.Item(item) < 1) return false;
			User.AddItem(item, -1);
			return true;
		}

		// ?item=&prm=: the statue starts an hour of exp up (const "exp_up"); the fever potion fills stamina only while the
		// cover event runs and the client saw its fever (prm 1).
		object UseItem(Request req)
		{
			int id = QueryInt(req, "item");
			var p = User.Player;
			if (User.Item(id) < 1) return Reply(ERR_SHORT);
			if (id == Statue) p["exp_up"] = new Dictionary<string, object> { ["rate"] = Master.Tables["const"]["exp_up"], ["event_start"] = Now, ["event_end"] = Now + 3600 };
			else if (id == FeverPotion)
			{
				var c = (Dictionary<string, object>)Master.Game["cover"];
				if (QueryInt(req, "prm") != 1 || Now < UserState.Int(c["event_start"]) || Now >= UserState.Int(c["event_end"])) return Reply(Codes.ERR_ITEM_FEVER_FINISHED);
				p["staminaNow"] = p["staminaMax"];
			}
			else return Reply(Codes.ERR_NOT_FOUND);
			User.AddItem(id, -1);
			return Reply(Codes.OK, PlayerRecords());
		}

		// The player (stones, money, gauges) and the items as they are now.
		object[] PlayerRecords() => new object[] { Record(Codes.USER_DATA, Codes.OVERRIDE, User.Player), Record(Codes.ITEM_LIST, Codes.OVERRIDE, User.ItemList()) };
	}
}
