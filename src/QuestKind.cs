// How a quest is placed on the map: at a place, or on the route between two places.
public enum QuestKind
{
	Normal = 0,
	Route = 1,
}
