using UnityEngine;

// Homes in on the nearest opponent on the field while none is within reach.
public class bhMoveToPlayer : bhCommon
{
	public bhMoveToPlayer(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveToPlayer;
	}

	public override bool CheckEntry() {
		return CanWalk && _chara.GetNearEnemy() == null && NearestOpponent() != null;
	}

	public override bool Execute() {
		CharaBehavior t = NearestOpponent();
		if( t == null || _chara.GetNearEnemy() != null ) { return true; }
		Walk( t._transform.position );
		return false;
	}
}
