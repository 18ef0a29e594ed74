// A drama (scenario) played before or after a battle or an event: its lines and the characters in it.
public class daDrama
{
	public int dramaID;			// quest id of the drama
	public int chapter;			// 0-based chapter
	public string[] charaList;	// characters that appear
	public string[] opening;	// lines played before the battle
	public string[] ending;		// lines played after it

	public bool isExecutable()
	{
		return (opening != null && opening.Length > 0) || (ending != null && ending.Length > 0);
	}
}
