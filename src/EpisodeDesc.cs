// Where a quest stands in the stories: the story line id (a character id for bond stories), episode and step, 0-based.
public class EpisodeDesc
{
	public int id;
	public int index;
	public int step;
}
