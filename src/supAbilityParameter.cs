// A supporter ability of the master "supporterskill": attack up from param0 to param1 and HP up from param2 to
// param3 over the supporter's levels from 40, times param4 for a supporter from the same home.
public class supAbilityParameter
{
	public int ability_id;
	public string name;
	public string text;
	public float param0, param1, param2, param3, param4;
}
