using System;
using System.Collections.Generic;
using MiniJSON;

// Story lines from the master "episodeinfo", and for each quest where it stands in them.
public class daEpisode
{
	List<EpisodeList> _lists = new List<EpisodeList>();
	Dictionary<int, EpisodeDesc> _descs = new Dictionary<int, EpisodeDesc>();

	public void clear()
	{
		lock (_lists) { _lists.Clear(); _descs.Clear(); }
	}

	public void createEpisodeList(Dictionary<string, object> result)
	{
		EpisodeList[] lists = Json.ToObjectArray<EpisodeList[]>(result["episodeinfo"]);
		if (lists != null) lock (_lists) _lists.AddRange(lists);
	}

	// For each quest of the digest list: the story line that holds it, the episode index and its step (0-based).
	public void mergeQuestInfo(List<object> digests)
	{
		lock (_lists)
			foreach (object o in digests)
			{
				Dictionary<string, object> node = o as Dictionary<string, object>;
				if (node == null || !node.ContainsKey("quest_id")) continue;
				int qid = int.Parse(node["quest_id"].ToString());
				foreach (EpisodeList l in _lists)
					for (int i = 0; l.episode != null && i < l.episode.Length; i++)
					{
						int step = l.episode[i].quest == null ? -1 : Array.IndexOf(l.episode[i].quest, qid);
						if (step >= 0) _descs[qid] = new EpisodeDesc { id = l.id, index = i, step = step };
					}
			}
	}

	public EpisodeDesc getEpisodeDesc(int questId)
	{
		EpisodeDesc d;
		lock (_lists) return _descs.TryGetValue(questId, out d) ? d : null;
	}

	EpisodeList[] listsOf(QuestType type)
	{
		lock (_lists) return _lists.FindAll(l => l.type == type).ToArray();
	}

	public EpisodeList[] getCampaginEpisode() { return listsOf(QuestType.Campaign); }
	public EpisodeList[] getSideStoryEpisode() { return listsOf(QuestType.Side); }

	// Episode number and step of a campaign quest, 1-based; -1 when it is in no story line.
	public void getCampaginIndex(int questId, out int index, out int step)
	{
		EpisodeDesc d = getEpisodeDesc(questId);
		index = d != null ? d.index + 1 : -1;
		step = d != null ? d.step + 1 : -1;
	}
}
