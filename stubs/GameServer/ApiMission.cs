// Stand-in for the game server's mission API: the reward (master "reward") of a cleared mission and of a repeat mission's term.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		const int Cleared = 2, Received = 3;	// MissionStatus

		void AddMission()
		{
			Add("/mission/get_reward", MissionReward);
			Add("/repeat_mission/get_reward", RepeatReward);
		}

		static Dictionary<string, object> ById(List<object> l, int id) => (Dictionary<string, object>)l.Find(x => UserState.Int(((Dictionary<string, object>)x)["id"]) == id);

		List<object> MissionMaster(string name) => (List<object>)Master.Tables[name][name];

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

		// ?mission_id=&type=&crnt=&limit_time=: the client counts a repeat mission within its term (ending at limit_time); once
		// crnt reaches the master's max, the reward is given once for the term.
		object RepeatReward(Request req)
		{
			int id = QueryInt(req, "mission_id"), crnt = QueryInt(req, "crnt"), term = QueryInt(req, "limit_time");
			var master = ById(MissionMaster("repeatmissionlist"), id);
			var prog = User.RepeatMissions.TryGetValue(id.ToString(), out var o) ? (Dictionary<string, object>)o : null;
			if (master == null || crnt < Num(master, "max") || prog != null && Num(prog, "status") == Received && Num(prog, "limit_time") == term)
				return Reply(Codes.ERR_NOT_FOUND);
			User.RepeatMissions[id.ToString()] = prog = new Dictionary<string, object> { ["status"] = Received, ["crnt"] = crnt, ["limit_time"] = term };
			var records = Give(new List<object> { master["reward"] });
			records.Add(Record(Codes.REPEAT_MISSION_LIST, Codes.OVERRIDE, new Dictionary<string, object> { [id.ToString()] = prog }));
			return Reply(Codes.OK, records.ToArray());
		}
	}
}
