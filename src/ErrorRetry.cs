// How often a failed server call is tried again.
public enum ErrorRetry
{
	Infinite,
	Normal,
	Never,
}
