using UnityEngine;

// A bomber: once an opponent is within reach it blows up, hitting every opponent within one and a half times its
// reach, and dies by it.
public class bhExplosion : bhCommon
{
	public bhExplosion(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.Explosion;
	}

	public override bool CheckEntry() {
		return !_onProcess && _chara.IsAlive() && _chara.GetNearEnemy() != null;
	}

	public override bool Execute() {
		if( !_onProcess ) {
			StartAction( eCharaState.Attack );
			return false;
		}
		return UpdateAction();
	}

	protected override void OnHit() {
		long flag = Constants.AddAttackFlag( 0L, ATTACK_FLAG.MULTIHIT );
		foreach( chUtils.Pair<CharaBehavior, float> p in _battleManager.FindNear( _chara, Opponent, Reach * 1.5f ) ) {
			Hit( p.Chara, 1.0f + _chara._charaStatus.GetSupportAtkPushPower_near(), flag );
		}
		_sePlayer.PlaySE( "SE_ENEMY_DIE", _charaTransform.position );
		_chara.forceDead();
	}
}
