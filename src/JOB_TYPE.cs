// A character's job ("jobtype" of charainfo; ItemTreasureBox._jobTypeName follows this order).
public enum JOB_TYPE
{
	WARRIOR = 0,
	ARCHERY = 1,
	WIZARD = 2,
	HEALER = 3,
	SHIELD = 4,
	ALMIGHTY = 5,		// "5: all jobs"
	MAX = 6,
	// Other names the code uses for the warrior.
	NORMAL = WARRIOR,
	ATTACK = WARRIOR,
}
