// One row of the AI table: the behaviours, highest priority first, of the fighters of one side,
// move type and battle type.
public struct sBehaviorMode
{
	public eCharaType _charaType;
	public MOVE_TYPE _moveType;
	public BATTLE_TYPE _battleType;
	public eBehaviorMode[] _modeArray;

	public sBehaviorMode(eCharaType charaType, MOVE_TYPE moveType, BATTLE_TYPE battleType, params eBehaviorMode[] modeArray)
	{
		_charaType = charaType;
		_moveType = moveType;
		_battleType = battleType;
		_modeArray = modeArray;
	}
}
