// Stand-in for the game server's card API: compose, sale, card box extension, the weapon in use and the party save.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		const int BoxStep = 5;			// card slots an extension adds
		const int ComposeCost = 100;	// money a material costs
		const int PartyMax = 5;			// parties (JobModeType.MAX)

		void AddCard()
		{
			Add("/card/compose", Compose);
			Add("/card/sell", Sell);
			Add("/card/extend", Extend);
			Add("/user/weapons", ChangeWeapon);
			Add("/user/parties", Parties);
		}

		// A list: a repeated query key (?c=1&c=2), or a form key whose values the server joined with commas.
		static List<long> Longs(Request r, string key)
		{
			var l = new List<long>();
			var vals = r.Query.TryGetValue(key, out var q) ? q : r.Form.TryGetValue(key, out var f) ? new List<string>(f.Split(',')) : new List<string>();
			foreach (string s in vals) if (long.TryParse(s, out long n)) l.Add(n);
			return l;
		}

		static long Idx(object card) => Convert.ToInt64(((Dictionary<string, object>)card)["idx"]);
		static int Num(Dictionary<string, object> d, string key, int def = 0) => d.TryGetValue(key, out var v) ? UserState.Int(v) : def;

		bool InParty(long idx)
		{
			foreach (var form in User.Deck.Values) foreach (object i in (List<object>)form) if (Convert.ToInt64(i) == idx) return true;
			return false;
		}

		// The cards a list key names, or null when one is not the user's, is named twice, is locked or is in a party.
		List<object> FreeCards(Request req, string key)
		{
			var l = new List<object>();
			foreach (long idx in Longs(req, key))
			{
				var c = User.Card(idx);
				if (c == null || l.Contains(c) || c.TryGetValue("locked", out var lk) && (bool)lk || InParty(idx)) return null;
				l.Add(c);
			}
			return l.Count > 0 ? l : null;
		}

		static Dictionary<string, object> Removed(List<object> cards) => Record(Codes.CARD_LIST, Codes.REMOVE, cards.ConvertAll(c => (object)new Dictionary<string, object> { ["idx"] = Idx(c) }));

		static int CardNext(int lv) => 10 * lv + 10;	// exp a card's level needs

		// Adds exp to a card: it levels up (HP +10, ATK +2) while its exp in the level reaches next_exp, up to maxlv_now.
		static void AddCardExp(Dictionary<string, object> c, int exp)
		{
			int lv = Num(c, "lv", 1), max = Num(c, "maxlv_now", lv), disp = Num(c, "disp_exp") + exp;
			c["exp"] = Num(c, "exp") + exp;
			for (; lv < max && disp >= CardNext(lv); lv++)
			{
				disp -= CardNext(lv);
				c["HP"] = Num(c, "HP") + 10;
				c["ATK"] = Num(c, "ATK") + 2;
			}
			c["lv"] = lv;
			c["disp_exp"] = lv < max ? disp : 0;
			c["next_exp"] = lv < max ? CardNext(lv) : 0;
		}

		// ?ba=&mt=...&expup_id=: the materials (ComposeCost each) leave; a limit-break card raises the base's level cap by 5
		// ("success" 1), any other gives exp (a reinforce card 200, a character 20 a level).
		object Compose(Request req)
		{
			var b = User.Card(QueryInt(req, "ba"));
			var mats = FreeCards(req, "mt");
			if (b == null || mats == null || mats.Contains(b)) return Reply(Codes.ERR_NOT_FOUND);
			if (User.Money < ComposeCost * mats.Count) return Reply(ERR_SHORT);
			User.Money -= ComposeCost * mats.Count;
			int exp = 0, success = 0;
			foreach (Dictionary<string, object> m in mats)
			{
				int type = Num(m, "type");
				if (type == 2)
				{
					b["limit_break"] = Num(b, "limit_break") + 1;
					b["maxlv_now"] = Num(b, "maxlv_now", Num(b, "lv")) + 5;
					success = 1;
				}
				else exp += type == 1 ? 200 : 20 * Num(m, "lv", 1);
				User.Cards.Remove(m);
			}
			AddCardExp(b, exp);
			var r = Reply(Codes.OK, Removed(mats), Record(Codes.CARD_LIST, Codes.OVERRIDE, new List<object> { b }), Record(Codes.USER_DATA, Codes.OVERRIDE, User.Player));
			r["success"] = success;
			return r;
		}

		// ?c=...: the cards leave for their sellPrice.
		object Sell(Request req)
		{
			var cards = FreeCards(req, "c");
			if (cards == null) return Reply(Codes.ERR_NOT_FOUND);
			foreach (Dictionary<string, object> c in cards)
			{
				User.Money += Num(c, "sellPrice");
				User.Cards.Remove(c);
			}
			return Reply(Codes.OK, Removed(cards), Record(Codes.USER_DATA, Codes.OVERRIDE, User.Player));
		}

		// BoxStep more card slots for StoneCost stones.
		object Extend(Request req)
		{
			if (User.Stone < StoneCost) return Reply(ERR_SHORT);
			User.Stone -= StoneCost;
			User.Player["cardMax"] = Num(User.Player, "cardMax") + BoxStep;
			return Reply(Codes.OK, Record(Codes.USER_DATA, Codes.OVERRIDE, User.Player));
		}

		// ?i=card&n=weapon index: the weapon a character card uses.
		object ChangeWeapon(Request req)
		{
			var c = User.Card(QueryInt(req, "i"));
			int n = QueryInt(req, "n");
			if (c == null || Num(c, "type") != 0 || n < 0) return Reply(Codes.ERR_NOT_FOUND);
			c["currentWeapon"] = n;
			return Reply(Codes.OK, Record(Codes.CARD_LIST, Codes.OVERRIDE, new List<object> { c }));
		}

		// A party slot list of n, filled up with -1 (empty).
		static List<object> Slots(List<long> cards, int n)
		{
			var l = new List<object>();
			for (int i = 0; i < n; i++) l.Add(cards != null && i < cards.Count ? cards[i] : -1L);
			return l;
		}

		// ?pt=main party, form m<i>, s<i>, sm<i>, ss<i> (party i; m<i>=-1 empties it), lk, ul (cards to lock, unlock), cw (JSON
		// [{"idx","no"}]: weapons in use). Every card named must be the user's (else ERR_NOT_FOUND) and the main party must have
		// a member (else ERR_CARD_NOT_HAVE_CARDS); the deck is stored and comes back with /user/all_data.
		object Parties(Request req)
		{
			int pt = QueryInt(req, "pt");
			var deck = new Dictionary<string, object>(User.Deck);
			for (int i = 0; i < PartyMax; i++)
			{
				if (!req.Form.TryGetValue("m" + i, out string m)) continue;
				bool clear = m == "-1";
				deck["mainForm" + i] = Slots(clear ? null : Longs(req, "m" + i), 4);
				deck["subForm" + i] = Slots(clear ? null : Longs(req, "s" + i), 2);
				deck["supMainForm" + i] = Slots(clear ? null : Longs(req, "sm" + i), 4);
				deck["supSubForm" + i] = Slots(clear ? null : Longs(req, "ss" + i), 2);
			}
			var weapons = req.Form.TryGetValue("cw", out string cw) ? (List<object>)Json.Deserialize(cw) : new List<object>();
			var named = new List<long>(Longs(req, "lk"));
			named.AddRange(Longs(req, "ul"));
			foreach (Dictionary<string, object> w in weapons) named.Add(Convert.ToInt64(w["idx"]));
			foreach (var form in deck.Values) foreach (object i in (List<object>)form) named.Add(Convert.ToInt64(i));
			if (named.Exists(i => i != -1 && User.Card(i) == null)) return Reply(Codes.ERR_NOT_FOUND);
			if (!deck.TryGetValue("mainForm" + pt, out var main) || ((List<object>)main).TrueForAll(i => Convert.ToInt64(i) == -1)) return Reply(Codes.ERR_CARD_NOT_HAVE_CARDS);

			foreach (var kv in deck) User.Deck[kv.Key] = kv.Value;
			var changed = new List<object>();
			void Set(long idx, string key, object v) { var c = User.Card(idx); c[key] = v; if (!changed.Contains(c)) changed.Add(c); }
			foreach (long i in Longs(req, "lk")) Set(i, "locked", true);
			foreach (long i in Longs(req, "ul")) Set(i, "locked", false);
			foreach (Dictionary<string, object> w in weapons) Set(Convert.ToInt64(w["idx"]), "currentWeapon", UserState.Int(w["no"]));
			User.Player["nowFormIdx"] = pt;
			return Reply(Codes.OK, Record(Codes.USER_DECK, Codes.OVERRIDE, User.Deck), Record(Codes.CARD_LIST, Codes.OVERRIDE, changed),
				Record(Codes.USER_DATA, Codes.OVERRIDE, new Dictionary<string, object> { ["nowFormIdx"] = pt }));
		}
	}
}
