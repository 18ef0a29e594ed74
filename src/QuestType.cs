// The kind of a quest list, also sent as "type" in quest requests.
public enum QuestType
{
	Main = 0,
	Side = 1,
	Card = 2,		// character (bond) quests
	Event = 3,
	Campaign = 4,
	Other = 5,
}
