using System.Collections.Generic;
using MiniJSON;

// Quests: the master digests (questdigest) and the user's current quests, one list per quest record type
// (MAIN/CHARA/OTHER_QUEST_LIST), plus the quest being played and the quests finished.
public class daQuest
{
	Dictionary<int, QuestDigest> _digests = new Dictionary<int, QuestDigest>();
	Dictionary<RES_TYPE, List<QuestCurrent>> _current = new Dictionary<RES_TYPE, List<QuestCurrent>>();
	HashSet<int> _finished = new HashSet<int>();
	HashSet<int> _knownChara = new HashSet<int>();		// character quests seen so far
	List<QuestDigest> _charaDiff = new List<QuestDigest>();	// character quests opened by the last update
	List<int> _newCampaign = new List<int>();			// campaign quests opened since the last full load

	public QuestDigest lastPlayedQuest;		// set by enterQuest, kept after the battle
	public bool isQuestUpdated;
	public bool hasCampaignPresent;

	// ---- master
	public void clear() { lock (_digests) _digests.Clear(); }

	public void createQuestDigest(List<object> list)
	{
		QuestDigest[] digests = Json.ToObjectArray<QuestDigest[]>(list);
		if (digests == null) return;
		lock (_digests) foreach (QuestDigest d in digests) _digests[d.quest_id] = d;
	}

	public QuestDigest findDigest(int questId)
	{
		QuestDigest d;
		lock (_digests) return _digests.TryGetValue(questId, out d) ? d : null;
	}

	// The digest with its current step (the consecutive clear count) filled in.
	public QuestDigest getDigestProgress(int questId)
	{
		QuestDigest d = findDigest(questId);
		if (d != null)
		{
			QuestCurrent c = findCurrent(questId);
			d.stepCurrent = c != null ? c.continue_count : -1;
		}
		return d;
	}

	public QuestType getType(int questId)
	{
		QuestDigest d = findDigest(questId);
		return d != null ? d.type : QuestType.Main;
	}

	public FixedHelperData GetFixedHelperData(int questId)
	{
		QuestDigest d = findDigest(questId);
		return d != null ? d.getFixedHelperData() : null;
	}

	public bool IsExistFixedHelper(int questId)
	{
		QuestDigest d = findDigest(questId);
		return d != null && d.isExistFixedHelper;
	}

	// ---- current quests
	List<QuestCurrent> currentList(RES_TYPE type)
	{
		List<QuestCurrent> l;
		if (!_current.TryGetValue(type, out l)) _current[type] = l = new List<QuestCurrent>();
		return l;
	}

	public void clearCurrent(RES_TYPE type) { currentList(type).Clear(); }

	// Merges each entry into the quest of the same id, or adds it. New character quests make the diff,
	// new campaign quests the new-campaign list.
	public void updateCurrent(RES_TYPE type, List<object> list)
	{
		List<QuestCurrent> cur = currentList(type);
		if (type == RES_TYPE.CHARA_QUEST_LIST) _charaDiff.Clear();
		foreach (object o in list)
		{
			Dictionary<string, object> node = o as Dictionary<string, object>;
			if (node == null || !node.ContainsKey("id")) continue;
			int id = int.Parse(node["id"].ToString());
			QuestCurrent q = cur.Find(c => c.id == id);
			if (q == null)
			{
				cur.Add(q = new QuestCurrent());
				QuestDigest d = findDigest(id);
				if (d != null && d.type == QuestType.Campaign && !_newCampaign.Contains(id)) _newCampaign.Add(id);
				if (type == RES_TYPE.CHARA_QUEST_LIST && _knownChara.Add(id) && d != null) _charaDiff.Add(d);
			}
			Json.ToObject(q, node);
		}
	}

	public void removeCurrent(RES_TYPE type, List<object> list)
	{
		List<QuestCurrent> cur = currentList(type);
		foreach (object o in list)
		{
			Dictionary<string, object> node = o as Dictionary<string, object>;
			if (node != null && node.ContainsKey("id"))
			{
				int id = int.Parse(node["id"].ToString());
				cur.RemoveAll(c => c.id == id);
			}
		}
	}

	public QuestCurrent findCurrent(int questId)
	{
		foreach (List<QuestCurrent> l in _current.Values)
		{
			QuestCurrent q = l.Find(c => c.id == questId);
			if (q != null) return q;
		}
		return null;
	}

	// The current quests whose digest is of the given type.
	public QuestCurrent[] getAllQuest(QuestType type)
	{
		List<QuestCurrent> ret = new List<QuestCurrent>();
		foreach (List<QuestCurrent> l in _current.Values)
			foreach (QuestCurrent q in l)
			{
				QuestDigest d = findDigest(q.id);
				if (d != null && d.type == type) ret.Add(q);
			}
		return ret.ToArray();
	}

	// Open to the user and inside its period (0 = no bound).
	public bool isPlayable(int questId)
	{
		QuestCurrent q = findCurrent(questId);
		if (q == null) return false;
		int now = DataManager.getServerTime();
		return (q.start == 0 || q.start <= now) && (q.end == 0 || now <= q.end);
	}

	// The open main quest with the lowest id that is not finished yet.
	public QuestDigest nextMainQuest
	{
		get
		{
			QuestDigest next = null;
			foreach (List<QuestCurrent> l in _current.Values)
				foreach (QuestCurrent q in l)
				{
					QuestDigest d = findDigest(q.id);
					if (d != null && d.type == QuestType.Main && !_finished.Contains(q.id) && (next == null || d.quest_id < next.quest_id)) next = d;
				}
			return next;
		}
	}

	public QuestDigest[] getCharaQuestDiff() { return _charaDiff.ToArray(); }

	public void clearNewChampaignQuestList() { _newCampaign.Clear(); }

	// "finished_quest": the ids of the quests the user has finished.
	public void CheckQuestFinished(object list)
	{
		int[] ids = Json.ToObjectArray<int[]>(list);
		if (ids != null) _finished.UnionWith(ids);
	}

	// ---- play
	public void enterQuest(int questId)
	{
		lastPlayedQuest = findDigest(questId);
		_charaDiff.Clear();
	}

	public void exitQuest(BattleResult result)
	{
		if (result == BattleResult.WIN && lastPlayedQuest != null) _finished.Add(lastPlayedQuest.quest_id);
		_charaDiff.Clear();
	}

	public void ClearProgress()
	{
		_current.Clear();
		_finished.Clear();
		_knownChara.Clear();
		_charaDiff.Clear();
		_newCampaign.Clear();
		lastPlayedQuest = null;
		isQuestUpdated = hasCampaignPresent = false;
	}
}
