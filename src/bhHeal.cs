using UnityEngine;

// A healer mends the living ally (itself included) lowest in HP, once under 70%, when its action time comes.
public class bhHeal : bhCommon
{
	private const float _HealBelow = 0.7f;
	private CharaBehavior _target;

	public bhHeal(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.Heal;
	}

	public override bool CheckEntry() {
		if( !CanAct ) { return false; }
		_target = null;
		float low = _HealBelow;
		foreach( CharaBehavior c in _battleManager.GetMemberList( _chara._type, true, false, true, true ) ) {
			float r = c._param.hp * c._param.inv_hpMax;
			if( r < low ) { low = r; _target = c; }
		}
		return _target != null;
	}

	public override bool Execute() {
		if( !_onProcess ) {
			if( _target != _chara ) { Face( _target ); }
			StartAction( eCharaState.Attack );
			return false;
		}
		return UpdateAction();
	}

	// Heals the normal attack's worth, raised by the attack supports.
	protected override void OnHit() {
		if( _target == null || !_target.IsAlive() ) { return; }
		int value = Mathf.FloorToInt( _charaBattleParam.normalAtk * _charaBattleParam.statusAtk * _chara._charaStatus.GetSupportAttack() );
		_target.Heal( value, 0L, false, _chara );
	}
}
