// Stand-in for the game server's friend API: the friend list, offers made and received, search by user id.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// data/social.json: "players" (other users: uid, lasttime, card), "offered" (uids that offered friendship to the user),
		// "offers" (uids the user offered friendship to), "presents" (added to the user's box), "incentives".
		public Dictionary<string, object> Social;
		List<object> Players => (List<object>)Social["players"];
		List<object> Offered => (List<object>)Social["offered"];
		List<object> Offers => (List<object>)Social["offers"];

		void AddFriend(string dir)
		{
			Social ??= LoadData(dir, "social.json");
			foreach (Dictionary<string, object> p in Players) if (UserState.Int(p["lasttime"]) == 0) p["lasttime"] = Now;
			Add("/friend/list", r => Reply(Codes.OK, FriendRecord(Codes.REPLACE, User.Friends)));
			Add("/friend/accept", Accept);
			Add("/friend/release", Release);
			Add("/friend/offer", Offer);
			Add("/friend/remove_offer", RemoveOffer);
			Add("/friend/offered_cnt", r => Reply(Codes.OK, OfferedCount()));
			Add("/friend/offered", r => Reply(Codes.OK, OfferedList()));
			Add("/friend/search", Search);
		}

		Dictionary<string, object> FriendRecord(int proc, List<object> list) =>
			Record(Codes.FRIEND_LIST, proc, new Dictionary<string, object> { ["list"] = list, ["validtime"] = Now + 3600 });

		Dictionary<string, object> OfferedList()
		{
			var l = new List<object>();
			foreach (var uid in Offered) if (FindUser(Players, UserState.Int(uid)) is Dictionary<string, object> p) l.Add(p);
			return Record(Codes.FRIEND_OFFERED_LIST, Codes.REPLACE, new Dictionary<string, object> { ["list"] = l, ["validtime"] = Now + 600 });
		}

		Dictionary<string, object> OfferedCount() => Record(Codes.USER_PARAM, Codes.REPLACE, new Dictionary<string, object>
		{
			["friend_offered"] = new Dictionary<string, object> { ["cnt"] = Offered.Count, ["validtime"] = Now + 600 },
		});

		static Dictionary<string, object> FindUser(List<object> list, int uid) =>
			(Dictionary<string, object>)list.Find(x => UserState.Int(((Dictionary<string, object>)x)["uid"]) == uid);

		static bool Drop(List<object> uids, int uid) => uids.RemoveAll(x => UserState.Int(x) == uid) > 0;

		// ?fid=: an offer received becomes a friend; the friends are sent as they are now (OVERRIDE merges them by uid).
		object Accept(Request req)
		{
			int fid = QueryInt(req, "fid");
			var p = FindUser(Players, fid);
			if (p == null || !Drop(Offered, fid)) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
			Players.Remove(p);
			User.Friends.Add(p);
			return Reply(Codes.OK, FriendRecord(Codes.OVERRIDE, User.Friends), OfferedList(), OfferedCount());
		}

		// ?fid=: the friend goes back to the other users.
		object Release(Request req)
		{
			var f = FindUser(User.Friends, QueryInt(req, "fid"));
			if (f == null) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
			User.Friends.Remove(f);
			Players.Add(f);
			return Reply(Codes.OK, FriendRecord(Codes.REMOVE, new List<object> { new Dictionary<string, object> { ["uid"] = f["uid"] } }));
		}

		// ?fid=: an offer to another user; it waits for that user.
		object Offer(Request req)
		{
			int fid = QueryInt(req, "fid");
			if (FindUser(Players, fid) == null) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
			if (!Offers.Exists(x => UserState.Int(x) == fid)) Offers.Add(fid);
			return Reply(Codes.OK);
		}

		// ?fid=&fid=...: offers received that the user turns down.
		object RemoveOffer(Request req)
		{
			foreach (string s in req.Query.TryGetValue("fid", out var l) ? l : new List<string>())
				if (int.TryParse(s, out int fid)) Drop(Offered, fid);
			return Reply(Codes.OK, OfferedList(), OfferedCount());
		}

		// ?oid=: a friend or another user by id, as "friend".
		object Search(Request req)
		{
			int.TryParse(req.Get("oid"), out int oid);
			var f = FindUser(User.Friends, oid);
			var p = f ?? FindUser(Players, oid);
			if (p == null) return Reply(Codes.ERR_FRIEND_NON_EXIST_REQUEST_UID);
			var r = Reply(Codes.OK);
			r["friend"] = new Dictionary<string, object>(p) { ["isFriend"] = f != null };
			return r;
		}
	}
}
