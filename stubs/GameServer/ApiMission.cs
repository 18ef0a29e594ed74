// Stand-in for the game server's mission API: progress counted on won quests, the reward (master "reward") of a cleared
// mission and of a repeat mission's day.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		const int Challenge = 1, Cleared = 2, Received = 3;	// MissionStatus
		const int Day = 86400;

		void AddMission()
		{
			Add("/mission/get_reward", MissionReward);
			Add("/repeat_mission/get_reward", RepeatReward);
		}

		static Dictionary<string, object> ById(List<object> l, int id) => (Dictionary<string, object>)l.Find(x => UserState.Int(((Dictionary<string, object>)x)["id"]) == id);

		List<object> MissionMaster(string name) => (List<object>)Master.Tables[name][name];

		// A won quest qid with the client's summary of its battle (form "mission") counts for the missions; a repeat mission
		// starts again each day. The records of both lists.
		List<object> CountMissions(int qid, Request req)
		{
			var summary = Json.Deserialize(req.Get("mission")) as Dictionary<string, object> ?? new Dictionary<string, object>();
			foreach (Dictionary<string, object> m in User.Missions) Count(m, ById(MissionMaster("missionlist"), Num(m, "id")), qid, summary);
			foreach (var kv in User.RepeatMissions)
			{
				var p = (Dictionary<string, object>)kv.Value;
				if (Num(p, "limit_time") <= Now) { p["status"] = Challenge; p["crnt"] = 0; p["limit_time"] = Now - Now % Day + Day; }
				Count(p, ById(MissionMaster("repeatmissionlist"), int.Parse(kv.Key)), qid, summary);
			}
			return new List<object> { Record(Codes.MISSION_LIST, Codes.OVERRIDE, User.Missions), Record(Codes.REPEAT_MISSION_LIST, Codes.OVERRIDE, User.RepeatMissions) };
		}

		// An open mission of the quest (or of any: quest_id 0) adds the summary's number under the master's "count", or else
		// the win; at the master's max it is cleared.
		static void Count(Dictionary<string, object> p, Dictionary<string, object> master, int qid, Dictionary<string, object> summary)
		{
			int q = Num(master, "quest_id");
			if (Num(p, "status") != Challenge || q != 0 && q != qid) return;
			p["crnt"] = Num(p, "crnt") + (master.TryGetValue("count", out var key) ? Num(summary, (string)key) : 1);
			if (Num(p, "crnt") >= Num(master, "max")) p["status"] = Cleared;
		}

		// ?mission_id=: a cleared mission gives its reward and becomes received.
		object MissionReward(Request req)
		{
			int id = QueryInt(req, "mission_id");
			var m = ById(User.Missions, id);
			var master = ById(MissionMaster("missionlist"), id);
			if (m == null || master == null || Num(m, "status") != Cleared) return Reply(Codes.ERR_NOT_FOUND);
			m["status"] = Received;
			var records = Give(new List<object> { master["reward"] });
			records.Add(Record(Codes.MISSION_LIST, Codes.OVERRIDE, new List<object> { m }));
			return Reply(Codes.OK, records.ToArray());
		}

		// ?mission_id=&type=&crnt=&limit_time=: a repeat mission cleared within its day (as counted here) gives its reward
		// once and becomes received.
		object RepeatReward(Request req)
		{
			int id = QueryInt(req, "mission_id");
			var master = ById(MissionMaster("repeatmissionlist"), id);
			var prog = User.RepeatMissions.TryGetValue(id.ToString(), out var o) ? (Dictionary<string, object>)o : null;
			if (master == null || prog == null || Num(prog, "status") != Cleared || Num(prog, "limit_time") <= Now) return Reply(Codes.ERR_NOT_FOUND);
			prog["status"] = Received;
			var records = Give(new List<object> { master["reward"] });
			records.Add(Record(Codes.REPEAT_MISSION_LIST, Codes.OVERRIDE, new Dictionary<string, object> { [id.ToString()] = prog }));
			return Reply(Codes.OK, records.ToArray());
		}
	}
}
