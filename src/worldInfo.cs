// One entry of the world list (/world/area_info "areaInfo"); server_order is a number sent as text.
public class worldInfo
{
	public string server_order;
}
