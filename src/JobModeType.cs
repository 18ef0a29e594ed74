// The party decks of the user (USER_DECK keys mainForm0..mainForm4); MAX is their count.
public enum JobModeType
{
	Deck0,
	Deck1,
	Deck2,
	Deck3,
	Deck4,
	MAX,
}
