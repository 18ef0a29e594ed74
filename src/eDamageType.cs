// How a hit lands. None: a normal hit; Force: ignores skill immunity and counters.
public enum eDamageType
{
	None = 0,
	Critical,
	Skill,
	Guard,
	Counter,
	Miss,
	Force,
}
