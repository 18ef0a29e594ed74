// One soul-stone pack sold in the store.
public class StoneShopInfo
{
	public string product_id;
	public string name;
	public int price;
	public int stone;
}
