// The entry limit of a quest: a cost cap, the allowed jobs, or a rarity.
public class LimitBattleData
{
	public class LimitParam
	{
		// LimitParam.COMPAIR_FLG.EQUALITY names LimitParamType.equal.
		public static class COMPAIR_FLG
		{
			public const LimitParamType EQUALITY = LimitParamType.equal;
		}

		public int border;				// cost cap
		public int[] enable_jobs;		// allowed JOB_TYPE values
		public int rarity;
		public LimitParamType compare;	// how the rarity compares
	}

	public LimitBattleType category;
	public LimitParam param;
}
