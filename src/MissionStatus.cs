// Progress of a mission.
public enum MissionStatus
{
	None,
	Challenge,	// open, being played
	Cleared,	// reached, reward not taken
	Received,	// reward taken
}
