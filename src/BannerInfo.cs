// A home banner (/data/banner "result", or made by the home screen): what it opens and when it shows.
public class BannerInfo
{
	public BannerType type;
	public string name;			// banner texture
	public string url;			// page it opens; null: the default page
	public int target;			// bits of the screens that show it; 0: everywhere
	public int start;			// server time; 0: no bound
	public int end;
	public int quest_id;
	public int area_id;
	public int place_id;
}
