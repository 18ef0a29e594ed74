// The stone packs of the store reply ("itemlist").
public class daStoneShopItem
{
	public StoneShopInfo[] itemlist;
}
