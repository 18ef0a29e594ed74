// Friend commands; the value indexes the API name (accept, release, offer).
public enum FRIEND_OPERATION
{
	ACCEPT = 0,
	RELEASE = 1,
	OFFER = 2,
}
