// A story line of the master "episodeinfo" (main story, a side story, a campaign chain or a character's
// bond story, by type): its episodes in order. id is the character id for bond stories.
public class EpisodeList
{
	public int id;
	public QuestType type;
	public bool hide;			// not shown as a banner
	public EpisodeInfo[] episode;
}
