/*
 * Master missions and repeat missions are appended to locked lists, while the user's progress
 * records are merged into id-keyed dictionaries. Progress reaches the master entries only when
 * apply runs, so callers store progress first and apply it after. apply copies status, crnt and
 * limit_time onto each master mission whose values differ and returns those. For normal missions
 * it also puts the ones now Cleared into a per-type list that stays until ClearNewMissionList.
 */
using System.Collections.Generic;
using MiniJSON;

// Missions and repeat missions: the master lists and the user's progress (MISSION_LIST, REPEAT_MISSION_LIST),
// merged by UpdateMission / UpdateRepeatMission.
public class daMission
{
	List<MissionDigest> _missions = new List<MissionDigest>();
	List<MissionDigest> _repeat = new List<MissionDigest>();
	Dictionary<int, MissionDigest> _current = new Dictionary<int, MissionDigest>();
	Dictionary<int, MissionDigest> _repeatCurrent = new Dictionary<int, MissionDigest>();
	/// <summary>
	/// Filled only by UpdateMission; newList creates each type's list the first time it is asked
	/// for.
	/// </summary>
	Dictionary<MissionType, List<MissionDigest>> _newMissions = new Dictionary<MissionType, List<MissionDigest>>();

	public List<MissionDigest> lastChallengedMission = new List<MissionDigest>();	// changed by the last update
	public bool isMissionUpdated;
	public bool isRepMissionUpdated;

	// ---- master
	public void clear() { lock (_missions) _missions.Clear(); }
	public void clearRepeatMission() { lock (_repeat) _repeat.Clear(); }

	public void CreateMissionList(object node)
	{
		MissionDigest[] l = Json.ToObjectArray<MissionDigest[]>(node);
		if (l != null) lock (_missions) _missions.AddRange(l);
	}

	public void CreateRepeatMissionList(object node)
	{
		MissionDigest[] l = Json.ToObjectArray<MissionDigest[]>(node);
		if (l != null) lock (_repeat) _repeat.AddRange(l);
	}

	// ---- progress
	public void ClearCurrent(RES_TYPE type) { _current.Clear(); }

	public void UpdateCurrent(RES_TYPE type, List<object> list)
	{
		// Plain progress entries carry their own "id"; an entry that is not an object, or that
		// lacks an "id", is skipped by merge.
		foreach (object o in list) merge(_current, o as Dictionary<string, object>, -1);
	}

	public void RemoveCurrent(RES_TYPE type, List<object> list)
	{
		foreach (object o in list)
		{
			Dictionary<string, object> node = o as Dictionary<string, object>;
			if (node != null && node.ContainsKey("id")) _current.Remove(int.Parse(node["id"].ToString()));
		}
	}

	// Repeat progress is keyed by mission id: {"12":{"status":1,"crnt":3,"limit_time":...}}.
	public void ClearRepeatCurrent(RES_TYPE type) { _repeatCurrent.Clear(); }

	public void UpdateRepeatCurrent(RES_TYPE type, Dictionary<string, object> data)
	{
		// Here the id comes from the key, so the value needs no "id" field; a key that is not a
		// number makes int.Parse throw.
		foreach (KeyValuePair<string, object> kv in data) merge(_repeatCurrent, kv.Value as Dictionary<string, object>, int.Parse(kv.Key));
	}

	public void RemoveRepeatCurrent(RES_TYPE type, Dictionary<string, object> data)
	{
		foreach (string key in data.Keys) _repeatCurrent.Remove(int.Parse(key));
	}

	static void merge(Dictionary<int, MissionDigest> map, Dictionary<string, object> node, int id)
	{
		if (node == null) return;
		if (id < 0)
		{
			if (!node.ContainsKey("id")) return;
			id = int.Parse(node["id"].ToString());
		}
		MissionDigest m;
		// The first record of an id creates the digest, and later records overwrite only the
		// fields they carry, so a partial update keeps earlier values.
		if (!map.TryGetValue(id, out m)) map[id] = m = new MissionDigest { id = id };
		Json.ToObject(m, node);
	}

	// Puts the progress on the missions; those that changed become lastChallengedMission, newly cleared ones
	// join the new list of their type.
	public void UpdateMission()
	{
		lastChallengedMission = apply(_missions, _current, true);
	}

	public void UpdateRepeatMission() { apply(_repeat, _repeatCurrent, false); }

	List<MissionDigest> apply(List<MissionDigest> missions, Dictionary<int, MissionDigest> progress, bool markNew)
	{
		List<MissionDigest> changed = new List<MissionDigest>();
		lock (missions)
			foreach (MissionDigest m in missions)
			{
				MissionDigest p;
				progress.TryGetValue(m.id, out p);
				// A mission with no progress record counts as None with crnt 0, so removing its
				// progress resets it on the next apply; a mission whose values already match is
				// skipped and not reported.
				MissionStatus status = p != null ? p.status : MissionStatus.None;
				int crnt = p != null ? p.crnt : 0;
				if (status == m.status && crnt == m.crnt) continue;
				// Any changed mission whose new status is Cleared is added; repeat missions never
				// are, since markNew is false for them.
				if (markNew && status == MissionStatus.Cleared) newList(m.type).Add(m);
				m.status = status;
				m.crnt = crnt;
				// limit_time is copied only from a record; without one the mission keeps its old
				// value.
				if (p != null) m.limit_time = p.limit_time;
				changed.Add(m);
			}
		return changed;
	}

	List<MissionDigest> newList(MissionType type)
	{
		List<MissionDigest> l;
		if (!_newMissions.TryGetValue(type, out l)) _newMissions[type] = l = new List<MissionDigest>();
		return l;
	}

	public MissionDigest[] GetNewMissionList(MissionType type) { return newList(type).ToArray(); }
	public void ClearNewMissionList(MissionType type) { newList(type).Clear(); }

	// Index of the first mission of the quest in the given state, or -1.
	public int IsMissionExist(int questId, MissionStatus status)
	{
		// The index points into the master list, the same index GetDigestProgress takes.
		lock (_missions) return _missions.FindIndex(m => m.quest_id == questId && m.status == status);
	}

	public MissionDigest GetDigestProgress(int index)
	{
		lock (_missions) return index >= 0 && index < _missions.Count ? _missions[index] : null;
	}

	public void ClearProgress()
	{
		_current.Clear();
		_repeatCurrent.Clear();
		_newMissions.Clear();
		lastChallengedMission = new List<MissionDigest>();
		// With the progress maps empty, these calls reset every master mission that had progress
		// to None and 0; nothing joins a new list since no status becomes Cleared, and the changed
		// list is emptied right after.
		UpdateMission();
		UpdateRepeatMission();
		lastChallengedMission.Clear();
		isMissionUpdated = isRepMissionUpdated = false;
	}
}
