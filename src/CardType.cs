// The kind of a card, sent as its "type". CardInfo.CardType.kChara names Chara too.
public enum CardType
{
	Chara = 0,
	CharaReinforce = 1,
	CharaLimitBreak = 2,
	WeaponReinforce = 3,
	WeaponEvolve = 4,
	WeaponSmelt = 5,
}
