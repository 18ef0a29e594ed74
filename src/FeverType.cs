// Fever state of the cover event.
public enum FeverType
{
	None = 0,
	Fever = 1,
	GreatFever = 2,
}
