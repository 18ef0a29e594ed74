// What a home banner opens ("type" of BannerInfo).
public enum BannerType
{
	Information = 0,
	InfoExt = 1,
	Gacha = 2,
	Shop = 3,
	RingShop = 4,
	Present = 5,
	Mission = 6,
	Compose = 7,
	SideStory = 8,
	SpecialQuest = 9,
	ChainQuest = 10,
	CompMapEvent = 11,
	RaidBoss = 12,
	Casino = 13,
	TutorialBattle = 14,
}
