using UnityEngine;

// Guards a weak ally: stands in front of the living ally lowest in HP (under half) on the side the opponents come from.
public class bhMoveGuard : bhCommon
{
	private CharaBehavior _ward;

	public bhMoveGuard(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveGuard;
	}

	private Vector3 GuardPos() {
		return _ward._transform.position + new Vector3( Forward * ( _charaBattleParam.bodyRadius + _ward._param.bodyRadius ), 0, 0 );
	}

	public override bool CheckEntry() {
		if( !CanWalk || _chara._isMoveReq || _chara.GetNearEnemy() != null ) { return false; }
		_ward = null;
		float low = 0.5f;
		foreach( CharaBehavior c in _battleManager.GetMemberList( _chara._type, true, false, true, true ) ) {
			float r = c._param.hp * c._param.inv_hpMax;
			if( c != _chara && r < low ) { low = r; _ward = c; }
		}
		return _ward != null && ( GuardPos() - _charaTransform.position ).magnitude > Constants.POSITION_DIFF_RETURN;
	}

	public override bool Execute() {
		if( _ward == null || !_ward.IsAlive() || _chara.GetNearEnemy() != null ) { return true; }
		if( !Walk( GuardPos() ) ) { return false; }
		_chara._charaMat.SetDirection( _chara._type );
		return true;
	}
}
