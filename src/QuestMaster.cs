// A quest of the debug master "questinfo": its drama script, chapter by chapter.
public class QuestMaster
{
	public class Drama
	{
		public string[] chapter_list;
		public string[][] dramadata;	// the lines of each chapter, filled after mapping
	}

	public Drama drama;
}
