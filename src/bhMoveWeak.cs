using UnityEngine;

// The free walk of a MOVE_TYPE.WEAK fighter: toward the nearest opponent, or straight ahead on its lane when there is none.
public class bhMoveWeak : bhCommon
{
	public bhMoveWeak(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveWeak;
	}

	public override bool CheckEntry() {
		return CanWalk && !_chara._isMoveReq && _chara.GetNearEnemy() == null && _chara.IsAlive();
	}

	public override bool Execute() {
		if( _chara.GetNearEnemy() != null ) { return true; }
		CharaBehavior t = NearestOpponent();
		Vector3 pos = t != null ? t._transform.position : _charaTransform.position + new Vector3( Forward * 1.5f, 0, 0 );
		Walk( pos );
		return t == null;
	}
}
