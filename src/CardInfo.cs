// A card the user owns (CARD_LIST): a character, or a reinforce, limit-break or weapon card used in compose.
public class CardInfo
{
	// CardInfo.CardType.kChara names the top-level CardType.Chara.
	public static class CardType
	{
		public const global::CardType kChara = global::CardType.Chara;
	}

	public long idx;					// the card's server index; -1: none
	public int ID;						// master id of its kind
	public global::CardType type;
	public CardFlag flag;
	public int lv = 1;
	public int maxlv_now;				// level cap with the current limit breaks
	public int limit_break;
	public int exp;						// total exp
	public int disp_exp;				// exp gained in this level
	public int next_exp;				// exp this level needs
	public int HP;
	public int ATK;
	public int rarity = 1;
	public int sellPrice;
	public bool locked;
	public int[] skillid;
	public int weaponid;
	public int weaponlv;
	public int weaponAttack;
	public int weaponCritical;
	public int weaponGuard;
	public int currentWeapon;			// index of the weapon in use
	public long supporterIdx = -1;		// card idx of its supporter in the battle party
	public bool is_new;

	public CardInfo saveData;			// the card as it was before the last server update

	public CardInfo() {}				// for Json.ToObject (CARD_LIST), so that the defaults above are set
	public CardInfo(int id, global::CardType cardType)
	{
		ID = id;
		type = cardType;
		idx = -1;
		update();
	}

	// Fills what the master gives after the server data is set: the rarity, and the level cap if not sent.
	public void update()
	{
		switch (type)
		{
		case global::CardType.Chara:
			charaParameter c = DataManager.chara.get(ID);
			if (c != null) { rarity = c.rarity; if (maxlv_now <= 0) maxlv_now = c.maxlv + limit_break * 5; }
			break;
		case global::CardType.CharaReinforce: { charaReinParam p = DataManager.chara.getReinforce(ID); if (p != null) rarity = p.rarity; } break;
		case global::CardType.CharaLimitBreak: { charaLimitBreakParam p = DataManager.chara.getLimitBreak(ID); if (p != null) rarity = p.rarity; } break;
		case global::CardType.WeaponReinforce: { weaponReinforce p = DataManager.weapon.getReinforce(ID); if (p != null) rarity = p.rarity; } break;
		case global::CardType.WeaponEvolve: { weaponEvolve p = DataManager.weapon.getEvolve(ID); if (p != null) rarity = p.rarity; } break;
		case global::CardType.WeaponSmelt: { weaponSmelt p = DataManager.weapon.getSmelt(ID); if (p != null) rarity = p.rarity; } break;
		}
		if (maxlv_now < lv) maxlv_now = lv;
	}

	// Keeps a copy of the card before a server update overwrites it.
	public void createSaveData()
	{
		saveData = DeepCopy();
	}

	public CardInfo DeepCopy()
	{
		CardInfo c = (CardInfo)MemberwiseClone();
		if (skillid != null) c.skillid = (int[])skillid.Clone();
		c.saveData = null;
		return c;
	}

	// "lv/max"; with color the level shows yellow once it reaches the cap.
	public string LevelPerMaxText(bool color = true)
	{
		string text = lv + "/" + maxlv_now;
		return (color && lv >= maxlv_now) ? "[ffff00]" + text + "[-]" : text;
	}

	// Frame index of a rarity: N and HN share 0, then R 1, SR 2, above 3.
	public static int GetRarityIndex(int rarity)
	{
		return rarity <= 2 ? 0 : (rarity >= 5 ? 3 : rarity - 2);
	}
}
