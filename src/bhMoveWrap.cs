/*
 * Moves a fighter round the nearest opponent. CheckEntry picks that opponent and resets _step to
 * 0. In step 0 Execute walks past the opponent on a neighbouring lane, and in step 1 it walks in
 * behind it on its own lane. The move ends on arrival, when the opponent dies, or when an enemy
 * comes near.
 */
using UnityEngine;

// Goes round the nearest opponent: along a side lane past it, then in behind it on its lane.
public class bhMoveWrap : bhCommon
{
	private CharaBehavior _target;
	private int _step;

	public bhMoveWrap(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveWrap;
	}

	public override bool CheckEntry() {
		if( !CanWalk || _chara._isMoveReq || _chara.GetNearEnemy() != null ) { return false; }
		_target = NearestOpponent();
		_step = 0;
		return _target != null;
	}

	public override bool Execute() {
		if( _target == null || !_target.IsAlive() || _chara.GetNearEnemy() != null ) { return true; }
		Vector3 tp = _target._transform.position;
		// The two body radii are added, so the bodies just touch.
		float behind = tp.x + Forward * ( _charaBattleParam.bodyRadius + _target._param.bodyRadius );
		if( _step == 0 ) {
			int lane = _target.GroundZ();
			// At the top edge the lane below is used: with five lanes, lane 4 uses lane 3.
			int side = lane + 1 < GroundManager.groundDepth ? lane + 1 : lane - 1;
			if( Walk( new Vector3( behind, 0, GroundManager.GetPosZ( side ) ) ) ) { _step = 1; }
			return false;
		}
		return Walk( new Vector3( behind, 0, tp.z ) );
	}
}
