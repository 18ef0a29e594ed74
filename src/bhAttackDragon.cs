/*
 * Keeps bhAttackNear's Execute, so the facing, the Attack motion and the action timer are shared;
 * only who may start it and who is hit differ.
 */
using UnityEngine;

// A big boss's sweep: one motion that hits every opponent within its reach.
public class bhAttackDragon : bhAttackNear
{
	public bhAttackDragon(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.AttackDragon;
	}

	public override bool CheckEntry() {
		if( _onProcess || !_charaBattleParam.isBigBossType() || !CanAct ) { return false; }
		_target = _chara.GetNearEnemy( null, 1.0f );
		return _target != null;
	}

	protected override void OnHit() {
		float push = _chara._charaStatus.GetSupportAtkPushPower_near();
		long flag = Constants.AddAttackFlag( 0L, ATTACK_FLAG.MULTIHIT );
		// The hits run over an array copy of the near-enemy list, each flagged MULTIHIT, and null
		// entries are skipped.
		foreach( chUtils.Pair<CharaBehavior, float> p in _chara._nearEnemyList.ToArray() ) {
			if( p.Chara != null ) { Hit( p.Chara, push, flag ); }
		}
	}
}
