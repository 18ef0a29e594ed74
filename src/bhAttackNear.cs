/*
 * CheckEntry chooses the target and whether the motion is a counter, Execute starts the Attack
 * motion and hands it to UpdateAction, and OnHit deals the blow when the action event comes. A
 * counter request skips the CanAct test, so it can enter while the action timer still runs.
 */
using UnityEngine;

// Strikes the opponent within reach (the ordered or last target first, else the nearest) when its action time comes,
// and answers a counter (CharaBehavior sets _isCounterReq when a counter ability fires).
public class bhAttackNear : bhCommon
{
	protected CharaBehavior _target;
	private bool _counter;

	public bhAttackNear(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.AttackNear;
	}

	protected CharaBehavior FindTarget() {
		CharaBehavior t = _chara._attackTarget ?? _chara._enemyTarget;
		// This target is kept only while it is alive and within reach at factor 1.0; if either
		// fails, the nearest enemy is taken.
		if( t != null && t.IsAlive() && _chara.GetNearEnemy( t, 1.0f ) != null ) { return t; }
		return _chara.GetNearEnemy();
	}

	public override bool CheckEntry() {
		if( _onProcess ) { return false; }
		if( _chara._isCounterReq && _chara._CounterTarget != null && _chara._CounterTarget.IsAlive() ) {
			_target = _chara._CounterTarget;
			_counter = true;
			return true;
		}
		_counter = false;
		_target = CanAct ? FindTarget() : null;
		return _target != null;
	}

	public override bool Execute() {
		if( !_onProcess ) {
			// A target that died after CheckEntry ends the behaviour at once, with no motion and
			// no action timer reset.
			if( _target == null || !_target.IsAlive() ) { return true; }
			_chara._attackTarget = _target;
			Face( _target );
			StartAction( eCharaState.Attack );
			return false;
		}
		return UpdateAction();
	}

	protected override void OnHit() {
		if( _counter ) {
			_chara._isCounterAttack = true;
			Hit( _target, _chara._charaStatus.GetSupportAtkPushPower_near(), _chara._CounterAttackFlag );
			_chara._isCounterAttack = false;
			_chara._isCounterReq = false;
			_chara._CounterTarget = null;
			_counter = false;
		} else if( _chara.GetNearEnemy( _target, 1.0f ) != null ) {
			Hit( _target, _chara._charaStatus.GetSupportAtkPushPower_near(), 0L );
		}
	}

	public override bool Interrupted() {
		_counter = false;
		return base.Interrupted();
	}

	public override void continueReset() {
		_onProcess = false;
		_target = null;
		_counter = false;
	}
}
