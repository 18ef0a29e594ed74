// One goods entry of the shop list (bought with /shop/buy?g=id).
public class ShopItemInfo
{
	public int id;
	public string name;
	public int item_id;
	public int cnt;
	public int price;	// in soul stones
}
