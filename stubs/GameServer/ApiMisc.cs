// Stand-in for the game server's home data and debug API: banners, the cover event, the world list, the ad status, the home's
// web pages, debug gifts.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public partial class Server
	{
		public Dictionary<string, object> Events;	// data/events.json: banners, the user's cover state, the opening drama, ad status

		void AddMisc(string dir)
		{
			Events = LoadData(dir, "events.json");
			Add("/data/banner", Banners);
			Add("/event/data", r => Reply(Codes.OK, Record(Codes.EVENT_USER_DATA, Codes.REPLACE, Events["cover"])));
			Add("/event/opening", r => WithKey(Reply(Codes.OK), "drama", Events["opening"]));
			Add("/world/area_info", WorldList);
			Add("/ad/status", r => new Dictionary<string, object> { ["code"] = 0, ["data"] = new Dictionary<string, object> { ["result"] = Events["ad_status"] } });
			// the home's web pages (the web view loads them without the session)
			foreach (var (path, title, text) in new[] {
				("/web/info", "Information", "Welcome to the Kingdom of Aster."), ("/info/news", "News", "New quests are open in the Green Plains."),
				("/web/cover", "Chronicle", "Clear the event's quests while it lasts."), ("/web/raid", "Raid event", "Defeat the bosses together with your friends."),
				("/web/support/stone_info", "Soul stone history", "Soul stones are bought in the shop.") })
				Add(path, r => Page(title, "<p>" + text + "</p>"), true);
			Add("/dev/debug_user/add_stone", r => Reply(Codes.ERR_DATA_MISMATCH));	// stones come only with a paid receipt (shop)
			Add("/dev/debug_user/add_item", r => Reply(Codes.OK, Give(new List<object> { Gift(r) }).ToArray()));
			Add("/dev/debug_user/add_present", DebugPresent);
		}

		// The banners whose period holds now (0: no bound).
		object Banners(Request req)
		{
			var l = new List<object>();
			foreach (Dictionary<string, object> b in (List<object>)Events["banners"])
			{
				int s = UserState.Int(b["start"]), e = UserState.Int(b["end"]);
				if ((s == 0 || s <= Now) && (e == 0 || Now < e)) l.Add(b);
			}
			return WithKey(Reply(Codes.OK), "result", l);
		}

		// The worlds of the master, in master order ("server_order" is text).
		object WorldList(Request req)
		{
			var l = new List<object>();
			foreach (Dictionary<string, object> w in (List<object>)Master.Tables["worldinfo"]["world"])
				l.Add(new Dictionary<string, object> { ["server_order"] = (l.Count + 1).ToString(), ["worldId"] = w["worldId"], ["name"] = w["name"] });
			return new Dictionary<string, object> { ["return_code"] = Codes.OK, ["data"] = new Dictionary<string, object> { ["areaInfo"] = l } };
		}

		// ?type=&id=&val=&text=: a present put into the box.
		object DebugPresent(Request req)
		{
			var gift = Gift(req);
			gift["text"] = req.Get("text") ?? "";
			PutPresent(gift);
			return Reply(Codes.OK, Record(Codes.PRESENT_LIST, Codes.REPLACE, User.Presents));
		}

		static Dictionary<string, object> Gift(Request r) => new Dictionary<string, object> { ["type"] = QueryInt(r, "type"), ["id"] = QueryInt(r, "id"), ["val"] = QueryInt(r, "val") };

		static Dictionary<string, object> LoadData(string dir, string name) => (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(dir, name)));
		static int QueryInt(Request r, string key) => int.TryParse(r.Get(key), out int n) ? n : 0;
		static Dictionary<string, object> WithKey(Dictionary<string, object> d, string key, object v) { d[key] = v; return d; }
	}
}
