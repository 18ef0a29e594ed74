/*
 * CheckEntry takes the first, nearest entry of LineTargets as _target. Execute turns toward it,
 * records it as the attack target and starts the Shot motion, then lets UpdateAction play that
 * motion out. The bullet itself is made in OnHit, on the action event or at the motion's end.
 */
using UnityEngine;

// Shoots a normal bullet down its lane when an opponent stands in it within reach and its action time has come.
public class bhAttackLine : bhCommon
{
	private CharaBehavior _target;

	public bhAttackLine(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.AttackLine;
	}

	public override bool CheckEntry() {
		if( !CanAct ) { return false; }
		System.Collections.Generic.List<chUtils.Pair<CharaBehavior, float>> list = LineTargets();
		_target = list.Count > 0 ? list[0].Chara : null;
		return _target != null;
	}

	public override bool Execute() {
		if( !_onProcess ) {
			Face( _target );
			_chara._attackTarget = _target;
			StartAction( eCharaState.Shot );
			return false;
		}
		return UpdateAction();
	}

	protected override void OnHit() {
		eDamageType type;
		int damage = NormalDamage( out type );
		string name = BattleEffectManager.Get().getBulletName_ShootNormal( _charaBattleParam );
		// A Golem fires with an empty object as its effect instead of a loaded prefab.
		GameObject eff = _charaBattleParam.genderType == GENDER_TYPE.Golem ? new GameObject( "GolemShootNormal" ) : (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + name ) );
		GameObject obj = new GameObject( "bullet" );
		obj.transform.parent = _battleManager.Group_Bullet;
		Bullet bl = obj.AddComponent<Bullet>();
		// The velocity runs along x at shotSpeed; Forward makes it negative for players and
		// positive for enemies.
		bl.Initialize( eff, _chara, _chara._type, new Vector2( _charaBattleParam.shotSpeed * Forward, 0.0f ), damage, NormalFlag( 0L ), _chara._charaStatus.GetSupportAtkPushPower_long(), type, true, 1 );
	}
}
