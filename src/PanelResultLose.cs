using UnityEngine;

// The lost battle's result: why it was lost and, when the battle may go on, a continue paid with a revival medal
// (or else a soul stone) through the server, in a raid with the time it adds; or the give-up.
public class PanelResultLose : MonoBehaviour
{
	public UILabel _txtTitle;
	public UILabel _txtInfo;
	public UILabel _txtCost;
	public GameObject _btnContinue;
	public GameObject _btnGiveUp;

	int _numRevival, _numStone;
	bool _raidBoss, _canContinue, _requesting;
	bool _isContinue, _isGiveUp;

	// overLine: the party all ran away (the enemies crossed the line); numRevival, numStone: what the user holds.
	public void SetResult(bool overLine, int numRevival, int numStone, bool bRaidBoss, float addTime, bool canContinue)
	{
		_numRevival = numRevival;
		_numStone = numStone;
		_raidBoss = bRaidBoss;
		_canContinue = canContinue && (numRevival > 0 || numStone > 0);
		_txtTitle.text = "LOSE";
		_txtInfo.text = Localization.instance.Get(overLine ? "ID_UI_BATTLE_LOSE_LINE" : "ID_UI_BATTLE_LOSE");
		if (!_canContinue) _txtCost.text = Localization.instance.Get(canContinue ? "ID_UI_CONTINUE_SHORT" : "ID_UI_CONTINUE_DISABLE");
		else _txtCost.text = (numRevival > 0 ? "MEDAL 1/" + numRevival : "STONE 1/" + numStone) + (bRaidBoss && addTime > 0f ? string.Format("  +{0}s", (int)addTime) : string.Empty);
		_btnContinue.SetActive(_canContinue);
	}

	public void OnContinue()
	{
		if (!_canContinue || _requesting || _isContinue || _isGiveUp) return;
		_requesting = true;
		SequenceManager.ShowProgressIcon(true);
		int id = DataManager.battle.id;
		DataManager.accessor.battleContinue(result => {
			SequenceManager.ShowProgressIcon(false);
			_requesting = false;
			if (result == DP_RESULT.OK) _isContinue = true;
			else _txtCost.text = Localization.instance.Get("ID_UI_CONTINUE_SHORT");
		}, _raidBoss ? -1 : id, _raidBoss ? id : -1, _numRevival > 0 ? ITEMUSE_TYPE.USE_ITEM : ITEMUSE_TYPE.USE_STONE);
	}

	public void OnGiveUp()
	{
		if (_requesting || _isContinue) return;
		_isGiveUp = true;
	}

	public bool IsContinue() { return _isContinue; }
	public bool IsGiveUp() { return _isGiveUp; }
}
