// Stand-in for the game server's user store: one user's state in memory, started from data/user.json.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public class UserState
	{
		public readonly Dictionary<string, object> Data;

		// Friends whose "lasttime" is 0 in the file were last seen when the server started.
		public UserState(Dictionary<string, object> data)
		{
			Data = data;
			foreach (Dictionary<string, object> f in Friends) if (Int(f["lasttime"]) == 0) f["lasttime"] = Server.Now;
		}
		// A new user's state is the file's with the keys of its "new_user" put in their place.
		public static UserState Load(string path, bool newUser = false)
		{
			var data = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));
			if (newUser) foreach (var kv in (Dictionary<string, object>)data["new_user"]) data[kv.Key] = kv.Value;
			return new UserState(data);
		}

		Dictionary<string, object> D(string key) => (Dictionary<string, object>)Data[key];
		List<object> L(string key) => (List<object>)Data[key];
		public static int Int(object v) => Convert.ToInt32(v);

		public int Uid => Int(Data["uid"]);
		public Dictionary<string, object> Player => D("player");			// the USER_DATA record (PlayerInfo keys)
		public List<object> Cards => L("cards");							// CardInfo records
		public Dictionary<string, object> Items => D("items");				// item id -> count
		public Dictionary<string, object> Deck => D("deck");				// USER_DECK: mainForm<i>, subForm<i>, supMainForm<i>, supSubForm<i>
		public List<object> Friends => L("friends");						// FriendInfo records
		public List<object> Presents => L("presents");						// PresentInfo records
		public List<object> OwnedCards => L("owned_cards");					// ids of every card the user has had
		public Dictionary<string, object> Quests => D("quests");			// "main", "chara", "other": QuestCurrent records
		public List<object> Places => L("places");							// PLACE_LIST records
		public List<object> Missions => L("missions");						// MISSION_LIST records
		public Dictionary<string, object> RepeatMissions => D("repeat_missions");	// mission id -> progress
		public List<object> FinishedQuests => L("finished_quest");
		public List<object> CoverList => L("cover_list");					// finished cover events
		public List<object> Raids => L("raids");							// RaidInfo records plus the boss's "hp" left and "battle"
		public Dictionary<string, object> RaidUser => D("raid_user");		// RAID_USER_DATA
		public Dictionary<string, object> Battle;							// the battle entered and not yet reported: "qid" or "bid", "pt"

		public int Stone { get => Int(Player["soulStone"]); set => Player["soulStone"] = value; }
		public int Money { get => Int(Player["money"]); set => Player["money"] = value; }
		public int Item(int id) => Items.TryGetValue(id.ToString(), out var n) ? Int(n) : 0;
		public void AddItem(int id, int n) => Items[id.ToString()] = Item(id) + n;
		public Dictionary<string, object> Card(long idx) => (Dictionary<string, object>)Cards.Find(c => Convert.ToInt64(((Dictionary<string, object>)c)["idx"]) == idx);

		// ITEM_LIST data: [{"item_id":id,"cnt":n}].
		public List<object> ItemList()
		{
			var l = new List<object>();
			foreach (var kv in Items) l.Add(new Dictionary<string, object> { ["item_id"] = int.Parse(kv.Key), ["cnt"] = kv.Value });
			return l;
		}
	}
}
