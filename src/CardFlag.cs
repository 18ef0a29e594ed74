// State flag of a card ("flag").
public enum CardFlag
{
	None = 0,
	Encount = 1,	// owned but not yet met: it can not join a party
}
