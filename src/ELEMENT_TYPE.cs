// The colour of a mana gem; each job has one (Constants.GetJobMana), like its marker colour.
public enum ELEMENT_TYPE
{
	RED = 0,		// warrior
	YELLOW,			// archery
	PURPLE,			// wizard
	GREEN,			// healer
	BLUE,			// shield
	ALL,			// almighty: any colour
	MAX,
}
