// The shop lists: goods from /shop/list (cached until validtime) and stone packs from /shop/purchase.
public class daShopItem
{
	public int validtime;
	public ShopItemInfo[] list;
	public StoneShopInfo[] purchase;
}
