// Game-wide information from the GAME_DATA record: settings, the raid and cover events, master versions, banners.
public class daGameInfo
{
	public GlobalInfo settings = new GlobalInfo();
	public RaidEvent raid = new RaidEvent();
	public CoverEvent cover = new CoverEvent();
	public VersionInfo version;		// null until the server sends one
	public CharaExpUpInfo expup = new CharaExpUpInfo();
	public BannerInfo[] banner;
}
