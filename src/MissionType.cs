// The mission lists.
public enum MissionType
{
	NormalMission = 0,
	EventMission = 1,
}
