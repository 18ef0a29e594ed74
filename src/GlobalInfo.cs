// Global switches from GAME_DATA "global".
public class GlobalInfo
{
	public bool purchase;	// the stone shop is available
}
