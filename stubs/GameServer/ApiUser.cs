// Stand-in for the game server's user sync API: the whole user state, the temporary counters and the book.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		void AddUser()
		{
			Add("/user/all_data", AllData);
			Add("/tmp", r => Reply(Codes.OK, TmpData(Codes.REPLACE)));
			Add("/user/book", Book);
		}

		// Every record of the user; the player first, since USER_DATA REPLACE makes a new player.
		object AllData(Request req)
		{
			var q = User.Quests;
			var r = Reply(Codes.OK,
				Record(Codes.USER_DATA, Codes.REPLACE, User.Player),
				Record(Codes.CARD_LIST, Codes.REPLACE, User.Cards),
				Record(Codes.ITEM_LIST, Codes.REPLACE, User.ItemList()),
				Record(Codes.GET_CARD_ID, Codes.REPLACE, User.OwnedCards),
				Record(Codes.USER_DECK, Codes.REPLACE, User.Deck),
				Record(Codes.FRIEND_LIST, Codes.REPLACE, new Dictionary<string, object> { ["list"] = User.Friends, ["validtime"] = Now + 3600 }),
				Record(Codes.PRESENT_LIST, Codes.REPLACE, User.Presents),
				Record(Codes.STONE_CNT, Codes.REPLACE, User.Stone),
				Record(Codes.MAIN_QUEST_LIST, Codes.REPLACE, q["main"]),
				Record(Codes.CHARA_QUEST_LIST, Codes.REPLACE, q["chara"]),
				Record(Codes.OTHER_QUEST_LIST, Codes.REPLACE, q["other"]),
				Record(Codes.PLACE_LIST, Codes.REPLACE, User.Places),
				Record(Codes.MISSION_LIST, Codes.REPLACE, User.Missions),
				Record(Codes.REPEAT_MISSION_LIST, Codes.REPLACE, User.RepeatMissions),
				TmpData(Codes.REPLACE));
			r["finished_quest"] = User.FinishedQuests;
			return r;
		}

		// TMP_DATA: the present count, and the raid flag with the count of the user's bosses (alive, or defeated and not yet rewarded).
		Dictionary<string, object> TmpData(int proc) => Record(Codes.TMP_DATA, proc, new Dictionary<string, object>
		{
			["present_cnt"] = User.Presents.Count, ["raid_flag"] = User.Raids.Count > 0, ["raid_cnt"] = User.Raids.Count,
		});

		// /user/book: finished quests, finished cover events and every card the user has had.
		object Book(Request req)
		{
			var r = Reply(Codes.OK);
			r["finished_quest"] = User.FinishedQuests;
			r["cover_list"] = User.CoverList;
			r["card_list"] = User.OwnedCards;
			return r;
		}
	}
}
