using UnityEngine;

// A shooter with nobody in its lane moves across to the lane of the nearest opponent.
public class bhSearchLine : bhCommon
{
	private CharaBehavior _target;

	public bhSearchLine(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.SearchLine;
	}

	public override bool CheckEntry() {
		if( !CanWalk || _chara._isMoveReq || LineTargets().Count > 0 ) { return false; }
		_target = NearestOpponent();
		return _target != null && _target.GroundZ() != _chara.GroundZ();
	}

	public override bool Execute() {
		if( _target == null || !_target.IsAlive() || LineTargets().Count > 0 ) { return true; }
		return Walk( new Vector3( _charaTransform.position.x, 0, GroundManager.GetPosZ( _target.GroundZ() ) ) );
	}
}
