using UnityEngine;

// A won time attack's result: the play time, the best time and the tier reached (gold, silver or copper roulette), a
// tap to go on.
public class PanelResultCasino : MonoBehaviour
{
	public UILabel _txtTime;
	public UILabel _txtBest;
	public UILabel _txtRank;

	bool _done;

	// Times in 1/100 s; bestTime 0: none yet.
	public void SetResult(CasinoRewardData reward, int playTime, int bestTime)
	{
		_txtTime.text = "TIME " + InterfaceManager.FormatTime(playTime);
		int best = bestTime > 0 ? Mathf.Min(bestTime, playTime) : playTime;
		_txtBest.text = "BEST " + InterfaceManager.FormatTime(best) + (best == playTime && playTime != bestTime ? " NEW RECORD" : string.Empty);
		string rank = "COPPER";
		if (reward != null && playTime <= reward.gold_time) rank = "GOLD";
		else if (reward != null && playTime <= reward.silver_time) rank = "SILVER";
		_txtRank.text = rank;
	}

	public void OnTap() { _done = true; }

	public bool IsDone() { return _done; }
}
