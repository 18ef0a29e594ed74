/*
 * A bullet that steers in the x–z plane toward a fixed point chosen at initialization from the
 * current mana count. On arrival it shakes the mana panel, adds one mana damage and destroys
 * itself. Otherwise it runs the base collision check. Homing strength grows with lifetime, and
 * Update also destroys it once it leaves the ground's depth range.
 */
using UnityEngine;
using chUtils;

public class BulletBreak : Bullet {
	// 生存時間
	private float _lifeTime;
	// 破壊時の目標地点
	private Vector3 _targetPosition = new Vector3 ();

	public BulletBreak () : base() {}

	/// <summary>
	/// Hides the base Awake; Unity still calls it by name to cache the transform.
	/// </summary>
	private new void Awake(){
		_myTransform = transform;
	}

	/// <summary>
	/// Hides the base overload, so it runs only through a BulletBreak reference. It repeats the
	/// base setup, leaving the skill target count at its default of 1, then picks the homing
	/// target.
	/// </summary>
	public new void Initialize( GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float pushPower, eDamageType dmgtype, bool bCheckAbility ){
		_attenuationEffectList = null;
		_fAttenuationLength = 0;
		_nAttenuationMinDamage = damage;
		_nAttenuationMaxDamage = damage;
		_bSumLength = false;
		_fLength = 0;

		_myTransform.position = parent._transform.position;
		_prePosition = _myTransform.position;

		_myEffect = effectObj;
		Transform trans = _myEffect.transform;
		trans.parent = _myTransform;
		trans.localPosition = GroundManager.GetOffsetEffect();

		_parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		_myType = mytype;
		_velocity = vel;
		_radius = 0.1f;
		_damage.Value = damage;
		_decRate = 1;
		_attackFlag = attackflag;
		_pushPower = pushPower;
		_dmgType = dmgtype;

		if( vel.x > 0 ){
			trans.Rotate(new Vector3(0, 180, 0));
		}

		if( _dmgType != eDamageType.Skill && bCheckAbility ){
			checkBulletAbility( parent );
		}
		_attackFlag = Constants.AddAttackFlag( _attackFlag, ATTACK_FLAG.ISBULLET );


		// サウンドを発生させる(仮)
		setSoundEffect( parent );

		// 破壊時の目標地点を格納する
		{
			PanelManaGage mp = InterfaceManager.Get().GetManaGagePanel();
			int ManaNum = mp.GetCurrentManaNum();
			int defendPos;
			// More than 4 mana aims at column 0, otherwise column 1, with x shifted and z fixed at
			// 0.2.
			if( ManaNum > 4 ){
				defendPos = 0;
			}else{
				defendPos = 1;
			}
			_targetPosition = GroundManager.GetPos( defendPos, 0 );
			_targetPosition.x += 0.75f - Constants.POSITION_DIFF_THRES*2;
			_targetPosition.z = 0.2f;
		}
	}

	void FixedUpdate(){
		float dt = BattleManager.GetDeltaTime();

		// 生存時間を更新する
		_lifeTime += dt;

		homingBullet();
		// Velocity y drives z here, so travel stays in the ground plane.
		_myTransform.Translate(_velocity.x*dt, 0f, _velocity.y*dt);

		// 目標地点に到着した場合マナゲージを減らす
		Vector3 dist = _targetPosition - _myTransform.position;
		float moveDist = _velocity.magnitude * dt;
		// Squared distance is compared with one tick's travel: speed 5 at dt 0.02 gives 0.1, so
		// arrival triggers within about 0.316 units.
		if( dist.sqrMagnitude <= moveDist ){
			// マナゲージを減らす
			PanelManaGage mp = InterfaceManager.Get().GetManaGagePanel();
			mp.shakeManaPanel( 1f, 18f );
			mp.addManaDamage( 1 );

			// 自分を破壊する
			GameObject.Destroy(this.gameObject);
		}else{

			checkBulletCollision();

		}
	}


	void Update(){
		int x = GroundManager.GetGroundX(_myTransform.position.x);
		if( x <= -1 || x >= GroundManager.groundWidth+1 ){
			_parentChara = null;
			if( _hitList != null ){
				_hitList.Clear();
				_hitList = null;
			}
			GameObject.Destroy(this.gameObject);
			return;
		}


		int z = GroundManager.GetGroundZ(_myTransform.position.z);
		// Unlike x, a ground row of -1 is still allowed.
		if( z < -1 || z >= GroundManager.groundDepth+1 ){
			_parentChara = null;
			if( _hitList != null ){
				_hitList.Clear();
				_hitList = null;
			}
			GameObject.Destroy(this.gameObject);
			return;
		}
	}


	/// <summary>
	/// Homing time is lifetime/0.7. While it is at most 1 and the target is over 1.5 away, velocity
	/// turns toward the target by the angle gap times time squared. At lifetime 0.35 a 30-degree
	/// gap turns 7.5 degrees. Later, nearer, or on NaN, velocity points straight at the target at
	/// the same speed.
	/// </summary>
	private void homingBullet(){
		Vector2 velocity = new Vector2(0f, 0f);
		velocity = _velocity;
		Vector3 pos = _myTransform.position;

		Vector3 directionV3 = _targetPosition - pos;
		Vector2 directionV2 = new Vector2 (0f, 0f);
		directionV2.x = directionV3.x;
		directionV2.y = directionV3.z;

		// 進行方向が0ならば進路を変えない
		if( velocity.sqrMagnitude < float.Epsilon || directionV2.sqrMagnitude < float.Epsilon){
			return;
		}

		// 距離1.5以下の場合は強制的にホーミングを止める
		bool shouldNotHorming = false;
		if( directionV2.sqrMagnitude <= (1.5f * 1.5f) ){
			shouldNotHorming = true;
		}

		// 方向ベクトルを単位ベクトルに
		// 角度を求めるついでに
		velocity.Normalize();
		directionV2.Normalize();

		// 変更された進行方向
		Vector2 moveVelocity = _velocity;

		float time = _lifeTime * (1 / 0.7f);
		if( shouldNotHorming == false && time > 1f ){
			shouldNotHorming = true;
		}else if( shouldNotHorming == false ){
			//角度を求める
			float cosTheta = Vector2.Dot(velocity, directionV2);
			float theta = Mathf.Acos(cosTheta);
			float degree = theta * Mathf.Rad2Deg * (time*time);
			// The 2D cross product sign picks which way to turn.
			if( velocity.x * directionV2.y - velocity.y * directionV2.x > 0f ){
				degree = -degree;
			}

			Vector3 directionForRotationV3;
			directionForRotationV3.x = _velocity.x;
			directionForRotationV3.y = 0;
			directionForRotationV3.z = _velocity.y;
			// This rotates about +Y, with the sign of the angle chosen to turn toward the target. Acos
			// yields NaN when rounding pushes cosTheta past ±1, and the check below handles that.
			Vector3 tmp = (Quaternion.AngleAxis(degree, Vector3.up ) * directionForRotationV3);
			moveVelocity.x = tmp.x;
			moveVelocity.y = tmp.z;

			if( System.Single.IsNaN(moveVelocity.x) || System.Single.IsNaN(moveVelocity.y) ){
				shouldNotHorming = true;
			}
		}

		if( shouldNotHorming ){
			float sentakuBulletSpeed = _velocity.magnitude;
			moveVelocity = directionV2 * sentakuBulletSpeed;
		}



		//「変更された進行方向」の進行方向チェックから先は不要かもしれないが、なぜかバレット表示が固まっちゃったから挟んだ。
		if( (_velocity.x > 0 && moveVelocity.x < 0) || (_velocity.x < 0 && moveVelocity.x > 0) ){
			Transform trans = _myEffect.transform;
			trans.Rotate(new Vector3(0, 180, 0));
		}

		//「変更された進行方向」をターゲットに設定。
		_velocity = moveVelocity;
		
	}
}
