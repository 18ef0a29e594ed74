// Stand-in for the game server's shop API: goods for soul stones, the store's stone packs, store purchases and the user's stones.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		public Dictionary<string, object> Shop;		// data/shop.json: "goods", "stones" (store packs), "age_limits"
		public readonly Dictionary<string, object> Purchases = new Dictionary<string, object> { ["verified"] = false, ["month_total"] = 0, ["month_limit"] = 0 };
		readonly HashSet<string> _transactions = new HashSet<string>();	// store transactions already credited
		public readonly HashSet<string> Receipts = new HashSet<string>();	// the receipts that the store has been paid for (a test registers them)

		void AddShop(string dir)
		{
			Shop = LoadData(dir, "shop.json");
			Add("/shop/list", r => { var d = Reply(Codes.OK); d["list"] = Shop["goods"]; d["validtime"] = Now + 3600; return d; });
			Add("/shop/buy", Buy);
			Add("/shop/stone", r => WithKey(Reply(Codes.OK), "itemlist", Shop["stones"]));
			Add("/shop/purchase", r => WithKey(Reply(Codes.OK, Record(Codes.PURCHASE_CHECK, Codes.REPLACE, Purchases)), "purchase", Shop["stones"]));
			Add("/shop/stone_purchase", StonePurchase);
			Add("/user/stone", r => Reply(Codes.OK, Record(Codes.STONE_CNT, Codes.REPLACE, User.Stone)));
		}

		// ?g=goods&c=times: the goods' items for their price in stones.
		object Buy(Request req)
		{
			var g = (Dictionary<string, object>)((List<object>)Shop["goods"]).Find(x => UserState.Int(((Dictionary<string, object>)x)["id"]) == QueryInt(req, "g"));
			int times = QueryInt(req, "c");
			if (g == null || times <= 0) return Reply(Codes.ERR_NOT_FOUND);
			int price = UserState.Int(g["price"]) * times;
			if (User.Stone < price) return Reply(Codes.ERR_DATA_MISMATCH);
			User.Stone -= price;
			var records = Give(new List<object> { new Dictionary<string, object> { ["type"] = 2, ["id"] = g["item_id"], ["val"] = UserState.Int(g["cnt"]) * times } });
			records.Add(Record(Codes.STONE_CNT, Codes.REPLACE, User.Stone));
			return Reply(Codes.OK, records.ToArray());
		}

		// Form os, tid, receipt, signature: the stones of the pack that the receipt names ({"productId":...}, as the store writes it).
		// Only a receipt in Receipts is paid; every other is refused. A transaction is credited once.
		object StonePurchase(Request req)
		{
			string tid = req.Get("tid"), receipt = req.Get("receipt");
			if (string.IsNullOrEmpty(tid) || receipt == null || !Receipts.Contains(receipt)) return Reply(Codes.ERR_DATA_MISMATCH);
			if (_transactions.Contains(tid)) return Reply(Codes.ERR_PURCHASE_ALREADY_INSERTED);
			object product = (Json.Deserialize(receipt) as Dictionary<string, object>)?.GetValueOrDefault("productId");
			var pack = (Dictionary<string, object>)((List<object>)Shop["stones"]).Find(x => Equals(((Dictionary<string, object>)x)["product_id"], product));
			if (pack == null) return Reply(Codes.ERR_DATA_MISMATCH);
			_transactions.Add(tid);
			User.Stone += UserState.Int(pack["stone"]);
			Purchases["month_total"] = UserState.Int(Purchases["month_total"]) + UserState.Int(pack["price"]);
			return Reply(Codes.OK, Record(Codes.STONE_CNT, Codes.REPLACE, User.Stone), Record(Codes.PURCHASE_CHECK, Codes.REPLACE, Purchases));
		}
	}
}
