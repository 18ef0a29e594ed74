// Result of a server call: the "res" of a reply, or a code the client makes up itself.
// Success has four names that callers use; they are one value.
public enum DP_RESULT
{
	OK = 0,
	COMPLETED = OK,
	NO_ERROR = OK,
	SUCCESS = OK,

	// made up by the client
	ERR_UNKNOWN = 1,					// no "res" in the reply
	ERR_NETWORK = 2,					// the server could not be reached
	ERR_API_NOT_MODIFIED = 3,			// the cached data is still valid, nothing was sent
	ERR_NOT_FOUND = 4,
	ERR_DATA_MISMATCH = 5,				// a reply or master table without its key
	ERR_BATTLE_ENTRY_FAILURE = 6,		// a quest entry without battleInfo

	// sent by the server
	ERR_SESSION = 100,					// the session is unknown or has expired
	ERR_BATTLE_ALREADY_USED_DATA = 101,
	ERR_CARD_NOT_HAVE_CARDS = 102,
	ERR_SUPPORTER_NOT_ENOUGH_LV = 103,
	ERR_SUPPORTER_NOT_OPEN = 104,
	ERR_FRIEND_NON_EXIST_REQUEST_UID = 105,
	ERR_ITEM_FEVER_FINISHED = 106,
	ERR_USER_FULL_STAMINA = 107,
	ERR_USER_FULL_POWER = 108,
	ERR_PURCHASE_ALREADY_INSERTED = 109,
}
