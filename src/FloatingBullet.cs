/*
 * A bullet that moves in a straight line from a start point to an end point over move_time, then
 * hovers there for life_time before bursting into a fire particle and destroying itself.
 * FixedUpdate runs this two-state timeline (0 is moving, any other value is waiting), ticks an
 * optional magnet helper, and checks for hits on each step. The first target hit takes damage
 * through the owning character, and then the bullet is destroyed. The owner is held through a weak
 * reference; if the owner is gone or dead, the bullet removes itself. Update also removes the
 * bullet once it leaves the ground's width.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

/// <summary>
/// 移動後その場に留まる弾.
/// </summary>
public class FloatingBullet : Bullet
{
	// ■変数群-------------------------------------------------
	// 移動開始座標
	private Vector3 m_StartPos;
	// 移動終了座標
	private Vector3 m_EndPos;
    // 移動時間(秒)
    private float m_fMoveTime;
	// ライフタイム
	private float m_fLifeTime;
	// 経過時間
	private float m_fPassTime;
	// 状態遷移
	private int m_state;
    // マグネットスキル
    private bhSkillUtil.MagnetUtil _magnetClass;

    // ■関数群-------------------------------------------------
	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		// Initialize and every update use this cached transform, so Awake must run before
		// Initialize.
		_myTransform = transform;
	}

	/// <summary>
	/// Initialize the specified effectObj, parent, mytype, vel, damage and attackflag.
	/// </summary>
	/// <param name="effectObj">Effect object.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="mytype">Mytype.</param>
	/// <param name="vel">Vel.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="attackflag">Attackflag.</param>
	public void Initialize(GameObject effectObj
						, CharaBehavior parent
						, eCharaType mytype
						, Vector2 vel
						, int damage
						, long attackflag
						, float pushPower
						, eDamageType dmgtype
						, Vector3 start_pos
						, Vector3 end_pos
						, float life_time
                        , float move_time )
	{
		this.m_StartPos		= start_pos;
		this.m_EndPos		= end_pos;
		this.m_fLifeTime	= life_time;
        this.m_fMoveTime    = move_time;
		this.m_fPassTime	= 0.0f;
		this.m_state		= 0;

		_myTransform.position = m_StartPos;
		_myEffect			= effectObj;
		Transform effectTrans = _myEffect.transform;
		effectTrans.parent	= this._myTransform;
		// Places the effect child at GroundManager's shared effect offset, relative to this
		// bullet.
		effectTrans.localPosition = GroundManager.GetOffsetEffect();
		_parentChara	= new WeakReferenceGeneric<CharaBehavior>(parent);
		_myType			= mytype;
		_velocity		= vel;
		_radius			= 0.1f;
		_damage.Value	= damage;
		_decRate		= 1.0f;
		_attackFlag		= attackflag;
		_pushPower		= pushPower;
		_dmgType		= dmgtype;

		// 回転を設定
		if( vel.x > 0.0f )
			effectTrans.Rotate(new Vector3(0.0f, 180.0f, 0.0f));

		//-------------------------------------------------------
		// リアクションフラグ設定
		_attackFlag	= Constants.AddAttackFlag( _attackFlag, ATTACK_FLAG.ISBULLET );

		//-------------------------------------------------------
		string name = "";
		// Picks one of four shot sounds by side (player or not) and by whether the magic flag is
		// set.
		if( _myType == eCharaType.PLAYER )
		{
			if( Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.ISMAGIC) )
				name = "SE_MAGIC_SHOT_01";
			else
				name = "SE_ARROW_SHOT_01";
		}
		else
		{
			if( Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.ISMAGIC) )
				name = "SE_MAGIC_SHOT_02";
			else
				name = "SE_ARROW_SHOT_02";
		}
		SoundManager.GetSePlayer().PlaySE( name, _myTransform.position );
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void FixedUpdate()
	{
		float deltaTime;
		deltaTime = BattleManager.GetDeltaTime();
		m_fPassTime += deltaTime;

		if( m_state == 0 )
		{
			// 移動中
			float timeRate = m_fPassTime / m_fMoveTime;
            if( timeRate >= 1.0f )
            {
                // 移動終了
                timeRate = 1.0f;
                // Resetting the timer makes life_time count from arrival, not from launch.
                m_fPassTime = 0.0f;
                // ホーミング開始
                if( _magnetClass != null )
                    _magnetClass.Start();
                // The state advances only once, so the magnet helper starts only once.
                m_state++;
            }
            Vector3 setPos = m_StartPos + timeRate * (m_EndPos - m_StartPos);

			// 移動を反映
			_myTransform.position = setPos;
		}
		else
		{
			// 終了後待機中
			if( m_fPassTime > m_fLifeTime )
			{
				// 時間が経ったら消滅する
				// パーティクル表示
				//------------------------------------------------
				Vector3 effectScale = Vector3.one;
				// There is no return after this branch, and Unity applies Destroy at the end of
				// the frame, so the owner and hit checks below still run on this step.
				BattleEffectManager.Get().SetParticleSystem( true, "Prefab/BtEffect_HT_Normal_Fire", _myTransform.position, effectScale );

				//------------------------------------------------
				// 吸収スキル抹消
				if( _magnetClass != null )
				{
					_magnetClass.End();
					_magnetClass = null;
				}
				//------------------------------------------------
				Destroy(gameObject);
			}
		}

		// マグネットスキル
		if( _magnetClass != null )
			_magnetClass.MagnetUpdate();

		CharaBehavior parent = null;
		if( _parentChara != null )
		{
			// Target is the weakly held owner; a collected or dead owner both count as gone.
			parent = _parentChara.Target;
			if( parent == null || parent.IsAlive() == false )
			{
				parent = null;
				// 親キャラが削除されていた場合
				_parentChara = null;
				if( _hitList != null )
				{
					_hitList.Clear();
					_hitList = null;
				}
				// 吸収スキル抹消
				if( _magnetClass != null )
				{
					_magnetClass.End();
					_magnetClass = null;
				}
				Destroy(gameObject);
				return;
			}
		}

		// ターゲットとの判定
		if( parent != null )
		{
			// 命中した敵リストを取得する
			System.Collections.Generic.List<chUtils.Pair<CharaBehavior, float>> targetList = UpdateTargetList();
			// Only the first entry in the list is used; any other targets hit on the same step are
			// ignored.
			if( targetList.Count > 0 )
			{
				// 最初の命中
				CharaBehavior target = targetList[0].Chara;

				// 敵にダメージを与える
				if( target != null )
				{
					// The owner's support push power is added to the bullet's own push power.
					float pushPower2 = parent._charaStatus.GetSupportAtkPushPower_long();
					parent.Attack( _dmgType, target, _damage.Value, _pushPower+pushPower2, _attackFlag, this );
				}
				// パーティクル表示
				//------------------------------------------------
				Vector3 effectScale = Vector3.one;
				BattleEffectManager.Get().SetParticleSystem( true, "Prefab/BtEffect_HT_Normal_Fire", _myTransform.position, effectScale );

				//------------------------------------------------
				// 吸収スキル抹消
				if( _magnetClass != null )
				{
					_magnetClass.End();
					_magnetClass = null;
				}
				//------------------------------------------------
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update()
	{
		// GetGroundX truncates toward zero, so removal happens only at x <= -1.5 or at x >=
		// (groundWidth+1)*1.5, which is 10.5 on a 6-wide field.
		int groundX = GroundManager.GetGroundX( _myTransform.position.x );
		if( groundX <= -1 || groundX >= GroundManager.groundWidth+1 )
		{
			// 地面の範囲外に出た場合
			_parentChara = null;
			if( _hitList != null )
			{
				_hitList.Clear();
				_hitList = null;
			}
			// 吸収スキル抹消
			if( _magnetClass != null )
			{
				_magnetClass.End();
				_magnetClass = null;
			}
			Destroy(gameObject);
			return;
		}
	}
}
