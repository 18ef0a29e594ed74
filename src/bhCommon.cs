using UnityEngine;
using System.Collections.Generic;

// What the AI behaviours share: the opponent side, timers, walking, and one motion that deals its hit on the
// motion's action event (or at the motion's end when the clip has none).
public abstract class bhCommon : baseBehavior
{
	protected bool			_hit;
	protected eCharaState	_motion;

	protected bhCommon(CharaBehavior chr) : base(chr) {}

	protected eCharaType Opponent { get { return _chara._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER; } }
	protected float Now { get { return _battleManager.GetBattleTime(); } }
	protected bool CanAct { get { return Now >= _chara._actionTime; } }
	protected bool CanWalk { get { return Now >= _chara._walkTime; } }
	// Players face -x, enemies +x: the way they advance.
	protected float Forward { get { return _chara._type == eCharaType.PLAYER ? -1.0f : 1.0f; } }
	protected float Reach { get { return _charaBattleParam.attackRadius * _charaBattleParam.statusAtkRadius; } }

	// One walking step toward pos; true once there.
	protected bool Walk(Vector3 pos) {
		pos.y = _charaTransform.position.y;
		if( _chara.GetState() != eCharaState.Walk ) { _chara.SetState( eCharaState.Walk ); }
		return _chara.MoveTo( pos, false ) <= Constants.POSITION_DIFF_THRES;
	}

	protected void Face(CharaBehavior t) {
		float dx = t._transform.position.x - _charaTransform.position.x;
		if( Mathf.Abs( dx ) > 0.01f ) { _chara._charaMat.SetDirection( dx < 0.0f ? eCharaType.PLAYER : eCharaType.ENEMY ); }
	}

	// The nearest living opponent on the field, or null.
	protected CharaBehavior NearestOpponent() {
		List<chUtils.Pair<CharaBehavior, float>> list = _battleManager.FindNear( _chara, Opponent, 999.0f );
		foreach( chUtils.Pair<CharaBehavior, float> p in list ) {
			if( p.Chara != null && GroundManager.isInboundX( p.Chara._transform.position ) ) { return p.Chara; }
		}
		return null;
	}

	// Opponents in this fighter's lane on the side it faces, within its reach, nearest first.
	protected List<chUtils.Pair<CharaBehavior, float>> LineTargets() {
		bool player = _chara._type == eCharaType.PLAYER;
		return _battleManager.FindLine( _chara, Opponent, Reach, !player, player );
	}

	// A normal attack's damage (normal attack times status) and type (critical by the critical rate and supports).
	protected int NormalDamage(out eDamageType type) {
		CharaStatus cs = _chara._charaStatus;
		type = Random.Range( 0.0f, 1.0f ) < _charaBattleParam.criticalRate + cs.GetSupportCritical() + cs.GetSupportCritical2() ? eDamageType.Critical : eDamageType.None;
		_chara._isLastNormalAttack = true;
		return Mathf.FloorToInt( _charaBattleParam.normalAtk * _charaBattleParam.statusAtk );
	}

	protected long NormalFlag(long flag) {
		return flag | _charaBattleParam.attackFlag | _charaBattleParam.weaponTypeAttackFlag;
	}

	protected void Hit(CharaBehavior t, float push, long flag) {
		if( t == null || !t.IsAlive() ) { return; }
		eDamageType type;
		int damage = NormalDamage( out type );
		Face( t );
		_chara.Attack( type, t, damage, push, NormalFlag( flag ) );
	}

	// The next action waits the attack speed, shortened by the attack-speed supports.
	protected void EndAction() {
		CharaStatus cs = _chara._charaStatus;
		_chara.ResetActionTime( 1.0f / Mathf.Max( 0.1f, cs.GetSupportAtkSpeed() * cs.GetSupportAtkSpeed2() ) );
	}

	protected void StartAction(eCharaState motion) {
		_hit = false;
		_motion = motion;
		_onProcess = true;
		_chara.SetState( motion );
	}

	protected virtual void OnHit() {}

	public override void ExecActionEvent() {
		if( _onProcess && !_hit ) { _hit = true; OnHit(); }
	}

	// Runs the motion; true when it has ended (the hit dealt, the next action timed).
	protected bool UpdateAction() {
		bool end = _chara.GetState() != _motion || !_chara.isStatePlaying( _motion );
		if( !end ) { return false; }
		ExecActionEvent();
		_onProcess = false;
		EndAction();
		return true;
	}
}
