/*
 * Moves a fighter off a cell it shares with another member of its side. CheckEntry enters only
 * when the fighter can walk, has no move order and no enemy near. It then looks for the closest
 * lane in its own column that no other member stands on and stores that point in _dest. Execute
 * walks there and stops early if an enemy comes near.
 */
using UnityEngine;
using System.Collections.Generic;

// Spreads out: when an ally stands on this fighter's cell, steps over to the nearest lane nobody of its side holds.
public class bhMoveAlone : bhCommon
{
	private Vector3 _dest;

	public bhMoveAlone(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.MoveAlone;
	}

	private bool Taken(int gx, int gz) {
		foreach( CharaBehavior c in _battleManager.GetMemberList( _chara._type, true, false, true, true ) ) {
			if( c != _chara && c.GroundX() == gx && c.GroundZ() == gz ) { return true; }
		}
		return false;
	}

	public override bool CheckEntry() {
		if( !CanWalk || _chara._isMoveReq || _chara.GetNearEnemy() != null ) { return false; }
		int gx = _chara.GroundX(), gz = _chara.GroundZ();
		if( !Taken( gx, gz ) ) { return false; }
		for( int d = 1; d < GroundManager.groundDepth; d++ ) {
			// Nearer lanes are tried first, and the lower of two equally near lanes wins: from
			// lane 2 of five, the order is 1, 3, 0, 4.
			foreach( int z in new int[]{ gz - d, gz + d } ) {
				if( z >= 0 && z < GroundManager.groundDepth && !Taken( gx, z ) ) {
					_dest = new Vector3( _charaTransform.position.x, 0, GroundManager.GetPosZ( z ) );
					return true;
				}
			}
		}
		return false;
	}

	public override bool Execute() {
		if( _chara.GetNearEnemy() != null ) { return true; }
		return Walk( _dest );
	}
}
