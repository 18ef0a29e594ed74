// A quest open to the user (MAIN/CHARA/OTHER_QUEST_LIST): its period and the user's progress in it.
public class QuestCurrent
{
	// The roulette pay-outs of each slot so far, per roulette.
	public class PayOut
	{
		public int[] gold;
		public int[] silver;
		public int[] copper;
	}

	public int id;
	public int start;				// server time; 0: no bound
	public int end;
	public int continue_count;		// clears in a row
	public int wave;
	public int time_record;			// best time of a time attack
	public PayOut casino_pay_out;
}
