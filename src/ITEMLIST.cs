// Item id bounds: ids 1..MAX-1 are items held in PlayerInfo.item (see ItemCode); AP is the id a reward uses for stamina.
public enum ITEMLIST
{
	MAX = 20,
	AP = 100,
}
