/*
 * Moves a projectile each physics tick and finds opposing characters inside its hit radius. It
 * then calls the firing character's Attack on them. Initialize must run after Awake, because it
 * positions the bullet through the cached transform. The firing character is read back through a
 * weak reference every tick. Once it is gone or dead, the bullet stops hitting anything, and
 * Update destroys it when it leaves the ground's x range. The attenuation overload also tracks
 * distance travelled. It swaps through a list of effect objects and slides damage from its maximum
 * down to its minimum.
 */
using UnityEngine;
using chUtils;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
	protected eCharaType _myType;
	protected Transform _myTransform;
	protected GameObject _myEffect;
	protected Vector2 _velocity;
	protected float _radius;
	/// <summary>
	/// Multiplier applied to damage after each registered hit in the multi-hit and shoot-through
	/// paths. It starts at 1 and is replaced by the highest param0 among the parent's bullet
	/// abilities.
	/// </summary>
	protected float _decRate;
	protected long _attackFlag;
	protected float _pushPower;
	/// <summary>
	/// Dereferenced through Target on every collision check; nulled once that yields null or a
	/// character that is not alive.
	/// </summary>
	protected WeakReferenceGeneric<CharaBehavior> _parentChara;
	protected eDamageType _dmgType;

	/// <summary>
	/// Cleared before each attack pass and checked after each Attack call, so a StopMultihit call
	/// made during the pass ends it and destroys the bullet.
	/// </summary>
	protected bool _bStopMultihit;

	/// <summary>
	/// Effect objects ordered by distance stage; a slot is nulled once its effect has been replaced
	/// and destroyed.
	/// </summary>
	protected GameObject[] _attenuationEffectList;
	protected int _nEffectListIndex;
	protected float _fAttenuationLength;
	protected int _nAttenuationMinDamage;
	protected int _nAttenuationMaxDamage;
	protected bool _bSumLength;		// Update, FixedUpdateの処理順が保障されていない為、必要な機能。
	protected float _fLength;
	protected Vector3 _prePosition;

	protected MemShuffle.ParamS_int _damage = new MemShuffle.ParamS_int(0);
	// 多段ヒットの際、再度当たらないようにするため。
	protected List<CharaBehavior> _hitList = new List<CharaBehavior>();
	/// <summary>
	/// Reused on every query and returned directly, so its contents are only valid until the next
	/// UpdateTargetList call.
	/// </summary>
	protected List<Pair<CharaBehavior, float>> _targetList = new List<Pair<CharaBehavior, float>>( 10 );

	/// <summary>
	/// Passed to Attack only in the multi-hit path.
	/// </summary>
	protected int _nSkillTargetNum = 1;

	// HP回復弾かどうか
	protected bool _bHealBullet = false;
	protected float _fHealBullet_rate;
	protected int _HealJobFlag;
	protected long _HealAttackFlag;
	protected TARGET_TYPE _HealTargetType;
	internal bool isHealBullet{
		get{
			return _bHealBullet;
		}
	}
	internal float HealBlletRate{
		get{
			return _fHealBullet_rate;
		}
	}
	internal int HealJobFlag{
		get{
			return _HealJobFlag;
		}
	}
	internal long HealAttackFlag{
		get{
			return _HealAttackFlag;
		}
	}
	internal TARGET_TYPE HealTargetType{
		get{
			return _HealTargetType;
		}
	}

	public Vector2 Velocity{
		get{
			return _velocity;
		}
	}
	public int Damage{
		get{
			return _damage.Value;
		}
	}
	public float PushPower{
		get{
			return _pushPower;
		}
	}
	public GameObject effect{
		get{
			return _myEffect;
		}
	}

	public void StopMultihit(){
		_bStopMultihit = true;
	}

	public void Awake(){
		_myTransform = transform;
	}

	public void OnDestroy(){
		if( _attenuationEffectList != null ){
			foreach( GameObject go in _attenuationEffectList ){
				GameObject.Destroy( go );
			}
			_attenuationEffectList = null;
		}
	}

	public void Initialize( GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float pushPower, eDamageType dmgtype, bool bCheckAbility )
	{
		Initialize( effectObj, parent, mytype, vel, damage, attackflag, pushPower, dmgtype, bCheckAbility, 1 );
	}
	public void Initialize( GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float pushPower, eDamageType dmgtype, bool bCheckAbility, int target_num )
	{
		Initialize( effectObj, parent, mytype, vel, damage, damage, attackflag, pushPower, dmgtype, bCheckAbility, target_num );
	}
	/// <summary>
	/// Core initializer. The effect becomes a child of the bullet. Damage starts at damageMin, and
	/// bullet abilities are skipped for Skill damage. ISBULLET is added after the ability flags, so
	/// it is present whatever the abilities add.
	/// </summary>
	public void Initialize( GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damageMin, int damageMax, long attackflag, float pushPower, eDamageType dmgtype, bool bCheckAbility, int target_num )
	{
		_attenuationEffectList = null;
		_fAttenuationLength = 0;
		_nAttenuationMinDamage = damageMin;
		_nAttenuationMaxDamage = damageMax;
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
		_damage.Value = damageMin;
		_decRate = 1;
		_attackFlag = attackflag;
		_pushPower = pushPower;
		_dmgType = dmgtype;
		_nSkillTargetNum = target_num;

		// Flips the effect to face +x travel; a zero x velocity keeps the default facing.
		if( vel.x > 0 ){
			trans.Rotate(new Vector3(0, 180, 0));
		}

		if( _dmgType != eDamageType.Skill && bCheckAbility ){
			checkBulletAbility( parent );
		}
		_attackFlag = Constants.AddAttackFlag( _attackFlag, ATTACK_FLAG.ISBULLET );


		// サウンドを発生させる(仮)
		setSoundEffect( parent );
	}

	/// <summary>
	/// サウンドを設定する
	/// </summary>
	/// <param name="parent">親</param>
	protected void setSoundEffect( CharaBehavior parent ){
		string effectID;
		// Gun and rifle sounds take precedence over side; any other weapon, or none, picks by
		// ally/enemy and the magic flag.
		WeaponKind weaponKind = (parent._param.WeaponParam == null)? WeaponKind.NONE : parent._param.WeaponParam.type;
		if( weaponKind == WeaponKind.GUN ){
			effectID = "SE_GUN_SHOT_01";
		} else if( weaponKind == WeaponKind.RIFLE ){
			effectID = "SE_RIFLE_GUN2";
		} else if( _myType == eCharaType.Ally ){
			if( Constants.GetAttackFlag( _attackFlag, ATTACK_FLAG.ISMAGIC) ){
				effectID = "SE_MAGIC_SHOT_01";
			} else {
				effectID = "SE_ARROW_SHOT_01";
			}
		} else {
			if( Constants.GetAttackFlag( _attackFlag, ATTACK_FLAG.ISMAGIC) ){
				effectID = "SE_MAGIC_SHOT_02";
			} else {
				effectID = "SE_ARROW_SHOT_02";
			}
		}
		SoundManager.GetSePlayer().PlaySE( effectID, _myTransform.position,  1.0f, false );
	}

	/// <summary>
	/// 弾系統の能力を処理する
	/// </summary>
	/// <param name="parent">親</param>
	protected void checkBulletAbility( CharaBehavior parent )
	{
		List<skillParameter> abilityList = parent._param.GetAbilityList( ABILITY_TYPE.Bullet );

		skillParameter rateAbi = null;
		bool bChangeAttack = false;
		float changeAttackRate = 1;
		long addFlag = 0;

		// Each ability contributes three things. param3 is a trigger chance for its flag, and
		// values not above Epsilon mean always. param0 competes for the decay rate. A nonzero
		// param2 multiplies into the damage factor.
		foreach( skillParameter param in abilityList ){
			bool bAdd = true;
			float triggerRate = param.param3;
			if( triggerRate > float.Epsilon ){
				bAdd = false;
				if( UnityEngine.Random.Range(0.0f,1.0f) < triggerRate ){
					bAdd = true;
				}
			}

			if( bAdd ){
				addFlag |= param.flag;
			}

			// The highest param0 wins even when that ability's flag roll failed.
			if( rateAbi == null || rateAbi.param0 < param.param0 ){
				rateAbi = param;
			}

			float chageRate = param.param2;
			if( Mathf.Abs( chageRate ) > float.Epsilon ){
				bChangeAttack = true;
				changeAttackRate *= chageRate;
			}
		}

		// フラグを付ける
		if( rateAbi != null ){
			_attackFlag |= addFlag;
			_decRate = rateAbi.param0;
		}

		if( bChangeAttack ){
			// Factors multiply, then truncate: abilities with param2 1.2 and 1.5 give 1.8, so 99
			// damage becomes (int)178.2 = 178.
			_damage.Value = (int)(_damage.Value*changeAttackRate);
			_nAttenuationMinDamage = (int)(_nAttenuationMinDamage*changeAttackRate);
			_nAttenuationMaxDamage = (int)(_nAttenuationMaxDamage*changeAttackRate);
		}
	}

	/// <summary>
	/// ダメージ減衰タイプの弾
	/// </summary>
	public void Initialize( GameObject[] effectObjs, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damageMin, int damageMax, float len, long attackflag, float pushPower, eDamageType dmgtype, bool bCheckAbility ){
		_nEffectListIndex = 0;
		// The element passed here is also slot 0 of the list, matching the index set just above.
		Initialize( effectObjs[0], parent, mytype, vel, damageMin, damageMax, attackflag, pushPower, dmgtype, bCheckAbility, 1 );

		_damage.Value = damageMax;
		_attenuationEffectList = effectObjs;
		_bSumLength = true;
		_fAttenuationLength = Mathf.Abs( len );

		for( int i=0; i<_attenuationEffectList.Length; i++ ){
			GameObject go = _attenuationEffectList[i];
			Transform trans = go.transform;
			trans.parent = _myTransform;
			trans.localPosition = GroundManager.GetOffsetEffect();

			if( _velocity.x > 0 ){
				trans.Rotate(new Vector3(0, 180, 0));
			}
			if( i != 0 ){
				Vector3 v = Vector3.zero;
				v.y += 1000.0f;
				trans.localPosition = trans.localPosition + v;
			}
		}
	}

	/// <summary>
	/// 自分の位置のリセット
	/// </summary>
	public void setPosition( Vector3 pos ){
		_myTransform.position = pos;
		// Resetting the previous position keeps this jump out of the travelled distance.
		_prePosition = pos;
	}

	/// <summary>
	/// HP弾のためのパラメータを設定
	/// </summary>
	/// <param name="bAll">全員かどうか</param>
	/// <param name="heal_rate">回復割合</param>
	/// <param name="job_flag">ジョブフラグ</param>
	/// <param name="attack_flag">アタックフラグ</param>
	public void setHealParam( bool bAll, float heal_rate, int job_flag, long attack_flag, TARGET_TYPE target_type ){
		_bHealBullet = true;
		_fHealBullet_rate = heal_rate;
		_HealJobFlag = job_flag;
		_HealAttackFlag = attack_flag;
		_HealTargetType = target_type;
	}

	/// <summary>
	/// 移動距離を測る( 正確にはUpdateではないので、そういった面でもスグレモノ! )
	/// </summary>
	protected void sumLength(){
		// Stage index is (int)((count-1) * distance/length). Example: 3 effects, length 10,
		// travelled 6 gives (int)(2*0.6) = 1. Damage then becomes min + (max-min)*(1 - 1/2), so
		// min 20 and max 100 give 60. At full length the last stage is fixed and summing stops.
		if( !_bSumLength ) return;

		_fLength += (_prePosition-_myTransform.position).magnitude;
		_prePosition = _myTransform.position;

		if( _attenuationEffectList != null ){
			int maxCount = _attenuationEffectList.Length - 1;
			float rate = _fLength / _fAttenuationLength;
			int index = 0;
			if( rate >= 1 ){
				rate = 1;
				_bSumLength = false;
				index = maxCount;
			} else {
				index = (int)((maxCount) * rate);
			}
			if( index != _nEffectListIndex ){
				// Nulled first so OnDestroy only reaches effects the list still owns; the outgoing
				// one is destroyed via _myEffect.
				_attenuationEffectList[ _nEffectListIndex ] = null;
				_nEffectListIndex = index;
				Destroy( _myEffect );
				GameObject ge = _attenuationEffectList[_nEffectListIndex];
				ge.SetActive(true);
				_myEffect = ge;
				Transform trans = _myEffect.transform;
				trans.localPosition = GroundManager.GetOffsetEffect();

				// With a single effect the index never leaves 0, so this branch never divides by a
				// zero maxCount.
				float power_rate = 1 - ((float)_nEffectListIndex / (float)maxCount);
				// Damage is recomputed from the stage, overwriting any _decRate reductions made
				// since the last stage change.
				_damage.Value = (int)(_nAttenuationMinDamage + (float)(_nAttenuationMaxDamage - _nAttenuationMinDamage)*power_rate);
			}
		}
	}

	/// <summary>
	/// Move, then measure distance, then collide, so hits use the damage stage for the new
	/// position.
	/// </summary>
	public void FixedUpdate(){
		float dt = BattleManager.GetDeltaTime();
		_myTransform.Translate(_velocity.x*dt, _velocity.y*dt, 0);

		this.sumLength();

		checkBulletCollision();
	}
	protected void checkBulletCollision(){
		CharaBehavior parent = null;
		// Losing the parent also drops the hit list, so no further hits are attempted.
		if( _parentChara != null ){
			parent = _parentChara.Target;
			if( parent == null || !parent.IsAlive() ){
				parent = null;
				_parentChara = null;
				if( _hitList != null ){
					_hitList.Clear();
					_hitList = null;
				}
			}
		}

		if( parent != null ){
			List<Pair<CharaBehavior,float>> findList = UpdateTargetList();
			// Multi-hit path: every target found this tick is hit in list order. Each is added to
			// the hit list so later ticks skip it. Damage decays after each hit, e.g. 100 at rate
			// 0.8 gives 100, 80, then 64.
			if( Constants.GetAttackFlag( _attackFlag, ATTACK_FLAG.MULTIHIT ) ){
				this._bStopMultihit = false;
				foreach( Pair<CharaBehavior,float> p in findList ){
					if( p.Chara == null ){
						continue;
					}
					// Support push power is re-read per hit and added to the base push.
					float addPushPower = parent._charaStatus.GetSupportAtkPushPower_long();
					parent.Attack( _dmgType, p.Chara, _damage.Value, _pushPower+addPushPower, _attackFlag, this, _nSkillTargetNum );
					_hitList.Add(p.Chara);
					_damage.Value = (int)(_damage.Value*_decRate);

					if( _bStopMultihit ){
						break;
					}
				}
				if( _bStopMultihit ){
					float animTime = 0;
					// The effect stops emitting and is detached from the bullet, then destroyed
					// after the longest particle startLifetime, so particles already emitted can
					// finish after the bullet is gone.
					ParticleSystem[] systems = _myEffect.GetComponentsInChildren<ParticleSystem>();
					foreach( ParticleSystem ps in systems ){
						ps.enableEmission = false;
						animTime = Mathf.Max( animTime, ps.startLifetime);
					}
					_myEffect.transform.parent = this.transform.parent; // エフェクトを分離;
					Destroy( _myEffect, animTime );
					Destroy( this.gameObject );
				}
			} else {
				// Single-hit path: only the first target is struck. The bullet survives only with
				// SHOT_THROUGH, no StopMultihit, and a target that died from this hit. It then
				// carries on with decayed damage.
				if( findList.Count > 0 ){
					this._bStopMultihit = false;
					Pair<CharaBehavior,float> p = findList[0];
					bool bDestroy = true; 
					if( p.Chara != null ){
						float addPushPower = parent._charaStatus.GetSupportAtkPushPower_long();
						parent.Attack( _dmgType, p.Chara, _damage.Value, _pushPower+addPushPower, _attackFlag, this );
					}
					if( this._bStopMultihit ){
						bDestroy = true;
					} else if( Constants.GetAttackFlag( _attackFlag, ATTACK_FLAG.SHOT_THROUGH ) && p.Chara != null && !p.Chara.IsAlive() ){
						bDestroy = false;
						_hitList.Add(p.Chara);
						_damage.Value = (int)(_damage.Value*_decRate);
					}

					if( bDestroy ){
						float animTime = 0;
						ParticleSystem[] systems = _myEffect.GetComponentsInChildren<ParticleSystem>();
						foreach( ParticleSystem ps in systems ){
							ps.enableEmission = false;
							animTime = Mathf.Max( animTime, ps.startLifetime);
						}
						_myEffect.transform.parent = this.transform.parent; // エフェクトを分離;
						Destroy( _myEffect, animTime );
						Destroy( this.gameObject );
					}
				}
			}
		}
	}
	public void Update(){
		int x = GroundManager.GetGroundX(_myTransform.position.x);
		// The bullet survives only while its ground column is between 0 and groundWidth inclusive.
		if( x <= -1 || x >= GroundManager.groundWidth+1 ){
			_parentChara = null;
			if( _hitList != null ){
				_hitList.Clear();
				_hitList = null;
			}
			GameObject.Destroy(this.gameObject);
			return;
		}
	}

	protected List<Pair<CharaBehavior,float>> UpdateTargetList()
	{
		List<Pair<CharaBehavior,float>> targetList = UpdateTargetList(_myTransform.position, _hitList );
		return targetList;
	}
	protected List<Pair<CharaBehavior,float>> UpdateTargetList( Vector3 my_pos, List<CharaBehavior> hit_list )
	{
		// リストの更新
		this._targetList.Clear();
		// Targets are always the opposite side from the bullet's own type.
		eCharaType targetType = (_myType == eCharaType.Ally) ? eCharaType.Enemy : eCharaType.Ally;
		List<CharaBehavior> enemyList = BattleManager.Get().GetAllCharaList(targetType);

		foreach( CharaBehavior p in enemyList){
			if( p == null ) continue;

			if( !p._isActive ){
				continue;
			}
			if( p.GetState() == eCharaState.Dead ){
				continue;
			}

			Transform trans = p._transform;

			if( !GroundManager.isInboundX( trans.position ) ){
				continue;
			}

			if( hit_list != null && hit_list.Contains(p) ){
				continue;
			}

			// Invisible characters can still be struck by Skill damage.
			if( !p._isVisible && _dmgType != eDamageType.Skill ){
				continue;
			}

			// Combined radius: 0.1 plus the character's body radius scaled by statusBodyRadius.
			float myRadius = _radius + p._param.bodyRadius*p._param.statusBodyRadius;

			float lenX = (float)( trans.position.x - my_pos.x );
			float lenZ = (float)( trans.position.z - my_pos.z );

			// Characters inside the radius on z and ahead in the travel direction are flagged as
			// near a bullet, and their nearest x gap only shrinks. This runs before the jump
			// check, so jumping characters are flagged too.
			if( myRadius*myRadius >= lenZ*lenZ ){
				if( (_velocity.x >= 0 && lenX >= 0) || (_velocity.x < 0 && lenX < 0)  ){
					p._bNearBullet = true;
					float tx = Mathf.Abs( lenX );
					if( p._fNearBulletLen > tx ) p._fNearBulletLen = tx;
				}
			}

			// Characters jumping higher than 0.2 are flagged but never hit.
			if( p.isJump() && 0.2f < p.JumpHeight ){
				continue;
			}

			Vector2 length = new Vector2( lenX, lenZ );

			// Rejects only positive offsets beyond the radius; negative ones fall through to the
			// strict distance test below.
			if( length.x > myRadius || length.y > myRadius ){
				continue;
			}
			float len = length.magnitude;
			if( len < myRadius ){
				_targetList.Add (new Pair<CharaBehavior,float>(p, len));
			}
		}
		// Callers take index 0 as the target of a single hit.
		this._targetList.Sort( StaticCharaUtils.CompareFindListInstance );

		return _targetList;
	}
}
