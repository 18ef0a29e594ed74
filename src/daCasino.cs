using System.Collections.Generic;
using MiniJSON;

// The roulette result chosen by the server (ROULETTE_LIST) for the last won time-attack quest.
public class daCasino
{
	public class Result
	{
		public int quest_id;
		public int hit_index;		// slot the wheel stops on
		public int roulette_type;	// 1 gold, 2 silver, 3 copper
		public int[] pay_out;		// pay-out of each slot
		public int value_up;		// multiplier shown on the hit
	}

	Result _current;

	public void SetResult(RES_TYPE type, List<object> list)
	{
		Result[] results = Json.ToObjectArray<Result[]>(list);
		if (results != null && results.Length > 0) _current = results[results.Length - 1];
	}

	public void Clear() { _current = null; }

	public int getResultQuestID() { return _current != null ? _current.quest_id : -1; }
	public int getResultHitIndex() { return _current != null ? _current.hit_index : 0; }
	public int getResultRouletteType() { return _current != null ? _current.roulette_type : 0; }
	public int[] getCasinoPayOut() { return _current != null ? _current.pay_out : null; }
	public int getValueUpRate() { return _current != null ? _current.value_up : 0; }
}
