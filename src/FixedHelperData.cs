// The helper a quest always brings: a character at a given level, and which of its skills are on (index 0 unused).
public class FixedHelperData
{
	public int cid;
	public int lv = 1;
	public int HP;
	public int ATK;
	public int weaponid;
	public int weaponlv;
	public bool[] skillflag;

	public CardInfo makeCardInfo()
	{
		CardInfo c = new CardInfo(cid, CardType.Chara);
		c.lv = lv; c.HP = HP; c.ATK = ATK; c.weaponid = weaponid; c.weaponlv = weaponlv;
		c.update();
		return c;
	}
}
