// Stand-in for the game server's gacha: draws for stones, gacha points or tickets, the fortune-ring exchange ("token"),
// and their web pages, whose links ("unity:WebViewGacha?..." and the like) name the callbacks of the lottery screen.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// A gacha: what one draw costs (a player key, or an item id) and how much.
		static readonly (string name, string pay, int cost)[] Gachas = { ("Stone gacha", "soulStone", 5), ("Point gacha", "gachaPt", 100), ("Ticket gacha", "7", 1) };
		// What fortune rings (item 13) buy, RingCost each: (TreasureKind name, id, name).
		static readonly (string type, int id, string name)[] Tokens = { ("card", 6, "Ren"), ("item", 7, "Gacha Ticket") };
		static readonly string[] Kinds = { "gold", "stone", "item", "card", "chara_rf", "chara_lb", "weapon_rf", "weapon_ev", "weapon_sk" };
		const int RingItem = 13, RingCost = 3;

		void AddGacha()
		{
			Add("/gacha", Draw);
			Add("/token", Exchange);
			Add("/web/gacha", GachaPage, true);	// the web view loads pages without the session
			Add("/web/gacha/tutorial", r => Page("Gacha", "<p>Your first draw is free.</p>"), true);	// the tutorial's draw button is the game's own
			Add("/web/token", TokenPage, true);
		}

		int Have(string pay) => int.TryParse(pay, out int item) ? User.Item(item) : Num(User.Player, pay);
		void Spend(string pay, int n) { if (int.TryParse(pay, out int item)) User.AddItem(item, -n); else User.Player[pay] = Num(User.Player, pay) - n; }
		bool BoxFull(int n) => User.Cards.Count + n > Num(User.Player, "cardMax");

		// ?id=gacha&num=: num characters drawn at random from the master's own ones (a home town; no awakened form).
		object Draw(Request req)
		{
			int id = QueryInt(req, "id"), num = Math.Max(1, QueryInt(req, "num"));
			if (id < 1 || id > Gachas.Length) return Reply(Codes.ERR_NOT_FOUND);
			var g = Gachas[id - 1];
			if (BoxFull(num) || Have(g.pay) < g.cost * num) return Reply(ERR_SHORT);
			Spend(g.pay, g.cost * num);
			var cids = new List<int>();
			for (int i = 0; i < num; i++) cids.Add(DrawChara());
			return CardsDrawn(cids);
		}

		// One of the master's own characters (a home town; no awakened form) at random.
		int DrawChara()
		{
			var pool = ((List<object>)Master.Tables["charainfo"]["charainfo"]).FindAll(c => Num((Dictionary<string, object>)c, "home") > 0 && Num((Dictionary<string, object>)c, "src_cid") == 0);
			return Num((Dictionary<string, object>)pool[_rng.Next(pool.Count)], "cid");
		}

		// The level-1 characters, with "present_card_list" (cid, type, is_new: not had before) for the reward screen.
		object CardsDrawn(List<int> cids)
		{
			var got = new List<object>();
			var shown = new List<object>();
			foreach (int cid in cids)
			{
				bool isNew = !User.OwnedCards.Exists(x => UserState.Int(x) == cid);
				got.Add(GiftCard(0, cid));
				shown.Add(new Dictionary<string, object> { ["cid"] = cid, ["type"] = 0, ["is_new"] = isNew });
			}
			var r = Reply(Codes.OK, Record(Codes.CARD_LIST, Codes.APPEND, got), Record(Codes.GET_CARD_ID, Codes.REPLACE, User.OwnedCards), PlayerRecords());
			r["present_card_list"] = shown;
			return r;
		}

		// ?type=&id=: one thing of the token list for RingCost fortune rings; a card comes as a draw does.
		object Exchange(Request req)
		{
			string type = req.Get("type");
			int id = QueryInt(req, "id");
			if (!Array.Exists(Tokens, t => t.type == type && t.id == id)) return Reply(Codes.ERR_NOT_FOUND);
			bool card = type == "card";
			if (User.Item(RingItem) < RingCost || card && BoxFull(1)) return Reply(ERR_SHORT);
			User.AddItem(RingItem, -RingCost);
			if (card) return CardsDrawn(new List<int> { id });
			var records = Give(new List<object> { new Dictionary<string, object> { ["type"] = Array.IndexOf(Kinds, type), ["id"] = id, ["val"] = 1 } });
			records.AddRange(PlayerRecords());
			return Reply(Codes.OK, records.ToArray());
		}

		static string Page(string title, string body) => "<html><body><h1>" + title + "</h1>" + body + "</body></html>";

		static string Link(string callback, string query, string text) =>
			"<p><a href=\"" + WebUtility.HtmlEncode("unity:" + callback + "?" + query + (query.Length > 0 ? "&" : "") + "text=" + Uri.EscapeDataString(text)) + "\">" + WebUtility.HtmlEncode(text) + "</a></p>";

		// Each gacha for one and for ten draws, and the stone shop.
		object GachaPage(Request req)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < Gachas.Length; i++)
				foreach (int n in new[] { 1, 10 })
					sb.Append(Link("WebViewGacha", "id=" + (i + 1) + "&num=" + n, Gachas[i].name + " x" + n));
			sb.Append(Link("WebViewPurchase", "", "Buy soul stones"));
			return Page("Gacha", sb.ToString());
		}

		object TokenPage(Request req)
		{
			var sb = new StringBuilder();
			foreach (var t in Tokens) sb.Append(Link("WebViewToken", "type=" + t.type + "&id=" + t.id, t.name + " for " + RingCost + " fortune rings"));
			return Page("Fortune ring exchange", sb.ToString());
		}
	}
}
