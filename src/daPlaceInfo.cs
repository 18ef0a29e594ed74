// A place of an area: its quests, battle background and gacha.
public class daPlaceInfo
{
	public int placeId;
	public int areaId;
	public string name;
	public int battleBg;
	public int gacha;				// gacha id of the place, 0: the general one
	public bool enable;				// opened for the user (PLACE_LIST)
	public int[] quests;			// quest ids

	// The digests of the place's quests that the master holds.
	public QuestDigest[] getQuests()
	{
		System.Collections.Generic.List<QuestDigest> ret = new System.Collections.Generic.List<QuestDigest>();
		if (quests != null) foreach (int id in quests) { QuestDigest d = DataManager.quest.findDigest(id); if (d != null) ret.Add(d); }
		return ret.ToArray();
	}
}
