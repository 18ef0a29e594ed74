/*
 * The first call to Execute picks the way and starts the jump. Later calls return false until
 * isJump clears, then clear _jumped and return true.
 */
using UnityEngine;

// Jumps over a wall that stops its walk, two cells on the way it was going.
public class bhJumpSkip : bhCommon
{
	private bool _jumped;

	public bhJumpSkip(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.JumpSkip;
	}

	public override bool CheckEntry() {
		return _chara._charaStatus._wallContact && CanWalk && !_chara.isJump() && !_charaBattleParam.isBigBossType();
	}

	public override bool Execute() {
		if( _jumped ) {
			if( _chara.isJump() ) { return false; }
			_jumped = false;
			return true;
		}
		float dir = Forward;
		// A pending move order more than 0.1 away along x sets the way; otherwise it jumps
		// forward.
		if( _chara._isMoveReq && Mathf.Abs( _chara._moveTarget.x - _charaTransform.position.x ) > 0.1f ) {
			dir = Mathf.Sign( _chara._moveTarget.x - _charaTransform.position.x );
		}
		// The landing is 3.0 units along x, clamped into the field's inbound rect.
		Vector3 land = _charaTransform.position + new Vector3( dir * 3.0f, 0, 0 );
		Rect r = GroundManager.GetInboundRect();
		land.x = Mathf.Clamp( land.x, r.x, r.x + r.width );
		_chara.SetState( eCharaState.Walk );
		_chara.setJump( 0.8f, 2.0f, ref land );
		_jumped = true;
		return false;
	}

	public override bool Interrupted() {
		_jumped = false;
		return base.Interrupted();
	}
}
