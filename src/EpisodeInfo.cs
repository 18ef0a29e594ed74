// One episode of a story line: its quests in step order.
public class EpisodeInfo
{
	public int[] quest;
}
