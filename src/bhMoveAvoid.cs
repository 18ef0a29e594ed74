using UnityEngine;

// Dodges a bullet coming down its lane (Bullet marks the fighters it threatens) by stepping to a lane next to it.
public class bhMoveAvoid : bhCommon
{
	private const float _AvoidLength = 3.0f;
	private Vector3 _dest;

	public bhMoveAvoid(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveAvoid;
	}

	public override bool CheckEntry() {
		if( !_chara._bNearBullet || _chara._fNearBulletLen > _AvoidLength || _chara.isJump() || _chara._isMoveReq ) { return false; }
		int cur = _chara.GroundZ(), last = GroundManager.groundDepth - 1;
		int lane = cur <= 0 ? 1 : cur >= last ? last - 1 : cur + ( Random.value < 0.5f ? -1 : 1 );
		_dest = new Vector3( _charaTransform.position.x, 0, GroundManager.GetPosZ( lane ) );
		return true;
	}

	public override bool Execute() {
		return Walk( _dest );
	}
}
