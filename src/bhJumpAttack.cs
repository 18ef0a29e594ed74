/*
 * Execute runs in three stages: it starts the jump and sets _jumped, then returns false while
 * isJump holds, then starts the Attack motion, which UpdateAction plays out with bhAttackNear's
 * OnHit. It enters only when no enemy is already near and the fighter is not a big boss.
 */
using UnityEngine;

// Leaps onto an opponent a little out of reach (up to three times its reach) and strikes it on landing.
public class bhJumpAttack : bhAttackNear
{
	private bool _jumped;

	public bhJumpAttack(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.JumpAttack;
	}

	public override bool CheckEntry() {
		if( _onProcess || _jumped || !CanAct || _chara.isJump() || _charaBattleParam.isBigBossType() || _chara.GetNearEnemy() != null ) { return false; }
		_target = null;
		foreach( chUtils.Pair<CharaBehavior, float> p in _battleManager.FindNear( _chara, Opponent, Reach * 3.0f ) ) {
			if( p.Chara != null && GroundManager.isInboundX( p.Chara._transform.position ) ) { _target = p.Chara; break; }
		}
		return _target != null;
	}

	public override bool Execute() {
		if( !_jumped && !_onProcess ) {
			if( _target == null || !_target.IsAlive() ) { return true; }
			Face( _target );
			// Example: body radii 1.0 and 0.6 with Forward 1 put the landing 0.8 short of the
			// target's x.
			Vector3 land = _target._transform.position - new Vector3( Forward * ( _charaBattleParam.bodyRadius + _target._param.bodyRadius ) * 0.5f, 0, 0 );
			_chara.setJump( 0.6f, 2.0f, ref land );
			_jumped = true;
			return false;
		}
		if( _chara.isJump() ) { return false; }
		if( _jumped ) {
			_jumped = false;
			_chara._attackTarget = _target;
			StartAction( eCharaState.Attack );
			return false;
		}
		return UpdateAction();
	}

	public override bool Interrupted() {
		_jumped = false;
		return base.Interrupted();
	}
}
