// Stand-in for the game server's present box API: the list, and receiving presents into the user's money, stones, items or cards.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// A present or gift: "type" is the client's TreasureKind (0 gold, 1 stone, 2 item, 3..8 a card of CardType type-3), "id", "val".
		void AddPresent(string dir)
		{
			Social ??= LoadData(dir, "social.json");
			foreach (var p in (List<object>)Social["presents"]) User.Presents.Add(p);
			Add("/present/list", r => Reply(Codes.OK, Record(Codes.PRESENT_LIST, Codes.REPLACE, User.Presents)));
			Add("/present/recv", Receive);
		}

		// ?p=idx&p=...: every present named is given and leaves the box; an unknown idx gives nothing.
		object Receive(Request req)
		{
			var got = new List<object>();
			foreach (string s in req.Query.TryGetValue("p", out var l) ? l : new List<string>())
			{
				var p = User.Presents.Find(x => Convert.ToInt64(((Dictionary<string, object>)x)["idx"]).ToString() == s);
				if (p == null || got.Contains(p)) return Reply(Codes.ERR_NOT_FOUND);
				got.Add(p);
			}
			if (got.Count == 0) return Reply(Codes.ERR_NOT_FOUND);
			var records = Give(got);
			var removed = new List<object>();
			foreach (Dictionary<string, object> p in got) { User.Presents.Remove(p); removed.Add(new Dictionary<string, object> { ["idx"] = p["idx"] }); }
			records.Add(Record(Codes.PRESENT_LIST, Codes.REMOVE, removed));
			return Reply(Codes.OK, records.ToArray());
		}

		// Gives the gifts to the user; the records that tell the client (one CARD_LIST APPEND with every new card).
		List<object> Give(List<object> gifts)
		{
			var cards = new List<object>();
			var items = new List<string>();
			bool money = false, stone = false;
			foreach (Dictionary<string, object> g in gifts)
			{
				int kind = UserState.Int(g["type"]), id = UserState.Int(g["id"]), val = UserState.Int(g["val"]);
				if (kind == 0) { User.Player["money"] = UserState.Int(User.Player["money"]) + val; money = true; }
				else if (kind == 1) { User.Stone += val; stone = true; }
				else if (kind == 2)
				{
					string key = id.ToString();
					User.Items[key] = (User.Items.TryGetValue(key, out var n) ? UserState.Int(n) : 0) + val;
					if (!items.Contains(key)) items.Add(key);
				}
				else if (kind >= 3 && kind <= 8) for (int i = 0; i < val; i++) cards.Add(GiftCard(kind - 3, id));
			}
			var records = new List<object>();
			if (money) records.Add(Record(Codes.USER_DATA, Codes.OVERRIDE, new Dictionary<string, object> { ["money"] = User.Player["money"] }));
			if (stone) records.Add(Record(Codes.STONE_CNT, Codes.REPLACE, User.Stone));
			if (items.Count > 0) records.Add(Record(Codes.ITEM_LIST, Codes.OVERRIDE, items.ConvertAll(k => (object)new Dictionary<string, object> { ["item_id"] = int.Parse(k), ["cnt"] = User.Items[k] })));
			if (cards.Count > 0)
			{
				records.Add(Record(Codes.CARD_LIST, Codes.APPEND, cards));
				records.Add(Record(Codes.GET_CARD_ID, Codes.REPLACE, User.OwnedCards));
			}
			return records;
		}

		// Puts a gift into the box under a new idx.
		void PutPresent(Dictionary<string, object> p)
		{
			long idx = 0;
			foreach (Dictionary<string, object> x in User.Presents) idx = Math.Max(idx, Convert.ToInt64(x["idx"]));
			p["idx"] = idx + 1;
			User.Presents.Add(p);
		}

		// A level-1 card of the user; a character's fields come from the master, and it joins the ids the user has had.
		Dictionary<string, object> GiftCard(int type, int id)
		{
			long idx = 0;
			foreach (Dictionary<string, object> c in User.Cards) idx = Math.Max(idx, Convert.ToInt64(c["idx"]));
			var card = new Dictionary<string, object> { ["idx"] = idx + 1, ["ID"] = id, ["type"] = type, ["lv"] = 1, ["exp"] = 0, ["supporterIdx"] = -1, ["is_new"] = true };
			if (type == 0 && ((List<object>)Master.Tables["charainfo"]["charainfo"]).Find(c => Num((Dictionary<string, object>)c, "cid") == id) is Dictionary<string, object> m)
			{
				card["skillid"] = m["skillid"];
				card["HP"] = m.GetValueOrDefault("hp", 0);
				card["ATK"] = m.GetValueOrDefault("atk", 0);
				card["rarity"] = m["rarity"];
				card["maxlv_now"] = m["maxlv"];
				card["next_exp"] = CardNext(1);
				card["sellPrice"] = 100 * Num(m, "rarity");
				if (!User.OwnedCards.Exists(x => UserState.Int(x) == id)) User.OwnedCards.Add(id);
			}
			User.Cards.Add(card);
			return card;
		}
	}
}
