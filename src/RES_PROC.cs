// The "proc" of an update record: how its data is applied.
public enum RES_PROC
{
	REPLACE = 0,	// swap the whole set
	OVERRIDE = 1,	// merge into it
	APPEND = 2,		// add to it
	REMOVE = 3,		// delete from it
}
