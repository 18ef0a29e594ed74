// A character of the master "charainfo".
public class charaParameter
{
	public const int HERO_CID = 1;		// the hero, named by the user
	public const int HERO_CID_2 = 2;	// the hero's second form
	public const int FINA_CID = 3;		// the guide character, never a material

	public int cid;
	public int src_cid;					// the character this one is a variant of; 0: an original
	public string name;
	public int rarity = 1;
	public int cost;
	public int sup_cost;				// cost as a supporter
	public int jobtype;					// JOB_TYPE value; 5: all jobs
	public int home;					// home town id
	public int maxlv;
	public int limit_break;				// limit breaks it can take, each +5 levels
	public int sup1;					// supporter ability ids
	public int sup2;
	public int[] skillid;
	public int motionid;
	public int master_flag;				// 1: can not be a compose base, 2: can not be a material, 4: its weapon can not evolve
	public string voice_artist;
	public string illustrator;
	// Battle stats (BattleParam): level-1 HP and attack, used where no card or enemy entry gives them.
	public int hp;
	public int atk;
	public int gender;					// GENDER_TYPE: the body kind
	public int weak;					// WEAK_FLAG mask
	public int hpflag;					// 0: normal, 1: boss, 2: big boss (holds the boss line, isn't pushed)
	public int[] pattern;				// boss pattern ids of the master "bossinfo"

	public int GetRarityIndex() { return CardInfo.GetRarityIndex(rarity); }
}
