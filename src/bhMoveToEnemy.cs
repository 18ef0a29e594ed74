using UnityEngine;

// Goes after the opponent named by an order (RequestEnemyTarget) until it is within reach.
public class bhMoveToEnemy : bhCommon
{
	public bhMoveToEnemy(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveToEnemy;
	}

	private bool InReach(CharaBehavior t) {
		if( _charaBattleParam.battleType == BATTLE_TYPE.LONG_ATTACK ) {
			return LineTargets().Exists( p => p.Chara == t );
		}
		return _chara.GetNearEnemy( t, 0.6f ) != null;
	}

	// An idle player warrior or shield with no order takes the nearest opponent within its job range
	// (Constants.WARRIOR_RADIUS, widened on auto), so an enemy that stops just out of every reach is still fought.
	private CharaBehavior Seek() {
		JOB_TYPE job = _charaBattleParam.jobType;
		if( _chara._type != eCharaType.PLAYER || ( job != JOB_TYPE.WARRIOR && job != JOB_TYPE.SHIELD ) || _chara._isMoveReq || _chara.GetNearEnemy() != null ) { return null; }
		CharaBehavior t = NearestOpponent();
		if( t == null || ( t._transform.position - _charaTransform.position ).magnitude > Constants.WARRIOR_RADIUS ) { return null; }
		return _chara._enemyTarget = t;
	}

	public override bool CheckEntry() {
		CharaBehavior t = _chara._enemyTarget ?? Seek();
		if( t == null ) { return false; }
		if( !t.IsAlive() ) { _chara._enemyTarget = null; return false; }
		return !InReach( t );
	}

	public override bool Execute() {
		CharaBehavior t = _chara._enemyTarget;
		if( t == null || !t.IsAlive() ) {
			_chara._enemyTarget = null;
			_chara.ResetReturnTime();
			return true;
		}
		if( _chara.isJump() ) { return false; }
		if( _chara._enemyTargetJumpReq ) {
			_chara._enemyTargetJumpReq = false;
			Vector3 pos = t._transform.position - new Vector3( Forward * ( _charaBattleParam.bodyRadius + t._param.bodyRadius ) * 0.5f, 0, 0 );
			_chara.setJump( 0.6f, 1.5f, ref pos );
			return false;
		}
		if( InReach( t ) ) {
			_chara._attackTarget = t;
			return true;
		}
		if( CanWalk ) { Walk( t._transform.position ); }
		return false;
	}
}
