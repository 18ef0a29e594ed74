// A fighter's body kind; the monster kinds change hit effects and sounds. None: an ordinary body.
public enum GENDER_TYPE
{
	None = 0,
	Beast,
	Gel,
	Golem,
	Kraken,
	Metal,
}
