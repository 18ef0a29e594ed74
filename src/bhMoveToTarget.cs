using UnityEngine;

// Walks to the point of a move order (a player's drag, an enemy's entry slot), jumping there when the order asks.
public class bhMoveToTarget : bhCommon
{
	public bhMoveToTarget(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveToTarget;
	}

	public override bool CheckEntry() {
		return _chara._isMoveReq && _chara.IsAlive();
	}

	public override bool Execute() {
		if( !_chara._isMoveReq ) { return true; }
		if( _chara.isJump() ) { return false; }
		if( _chara._moveTargetJumpReq ) {
			_chara._moveTargetJumpReq = false;
			Vector3 pos = _chara._moveTarget;
			_chara.setJump( 0.6f, 1.5f, ref pos );
			return false;
		}
		if( !CanWalk ) {
			if( _chara.GetState() != eCharaState.Wait ) { _chara.SetState( eCharaState.Wait ); }
			return false;
		}
		if( !Walk( _chara._moveTarget ) ) { return false; }
		// Arrived: a player keeps the ordered point as its place to come back to.
		_chara._isMoveReq = false;
		_chara._isAvoidReq = false;
		if( _chara._type == eCharaType.PLAYER ) { _chara._returnTarget = _chara._moveTarget; }
		_chara.SetState( eCharaState.Wait );
		return true;
	}
}
