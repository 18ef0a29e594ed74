// A quest of the master "questdigest": where it is, how it is fought, its entry limit and rewards.
public class QuestDigest
{
	// A character condition of the quest: character cid at level lv.
	public class CharaFlag
	{
		public int cid;
		public int lv;
	}
	// What opens the quest.
	public class OpenFlag
	{
		public CharaFlag[] chara;
	}
	// The box the quest reward comes in.
	public class RewardBox
	{
		public TreasureType box;
	}

	public int quest_id;
	public string name;
	public QuestType type;
	public QuestKind kind;
	public int difficulty;
	public int stamina;					// the AP its entry takes
	public int area_id;
	public int place_id;
	public int from;					// route quests: the places of the route
	public int to;
	public string icon;					// quest icon file "QI_<icon>", null: none
	public int[] bg_list;				// battle background of each step
	public int stepCurrent;				// the step the user is at
	public OpenFlag flag;
	public LimitBattleData entry_limited;
	public CasinoRewardData casino_reward;
	public bool is_casino;				// a time attack that leads to the roulette
	public bool is_infinite;
	public bool disable_continue;
	public ItemDetail[] eneset_treasure;	// drops of the enemy sets
	public RewardBox reward_data;
	public ItemDetail reward;			// the reward of the last clear
	public FixedHelperData fixed_helper;

	public bool isRouteQuest { get { return kind == QuestKind.Route; } }
	public bool isExistFixedHelper { get { return fixed_helper != null; } }
	public FixedHelperData getFixedHelperData() { return fixed_helper; }
}
