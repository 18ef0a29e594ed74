/*
 * Drives one battle character in a Unity scene. Each FixedUpdate picks and runs an AI behavior
 * from a priority list built by AIClassSetup. Update refreshes the status gauge and advances timed
 * effects: mutation, jumping, resurrection, invincibility blinking and being thrown. Attack builds
 * outgoing damage and hands it to the target's Attacked, which applies reflection, defense, guard,
 * counter, curse and kill handling, then calls EffectDamage for numbers, effects and sound.
 * Movement goes through MoveTo and MoveCore, which clamp to the ground rectangle and walls. Awake
 * must run before Initialize, and Initialize needs _param, _bodyTransform and _charaMat set
 * beforehand.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaBehavior : MonoBehaviour {
	// 索敵対象の高さ差上限
	public const float		_NoSearchHeight		= 1.4f;
	//ジャンプオブジェクト当たり判定高さ
	public const float		_HitNearAttackHeight	= 0.5f;
	/// <summary>
	/// Besides its named use, this 0.2 is the low-HP ratio in isWarnLife and the fixed duration in
	/// seconds of the thrown phase set by nextThrown.
	/// </summary>
	public const float		_HitFarAttackHeight	= 0.2f;

	// 格キャラクター ステートマシン ------
	public eCharaType 		_type;
	/// <summary>
	/// Written only by SetState and SetExtraState; guard, jump start and resurrection checks read
	/// it to know which motion family is running.
	/// </summary>
	public eCharaState 		_state;
	private eCharaMotionState	_motionState;
	/// <summary>
	/// Combat stats; mutation overwrites them field by field, so code holding this reference sees
	/// the new values in the same object.
	/// </summary>
	public BattleParam		_param;
	private Animation 		_anim;
	public AnimationState	_animState;
	/// <summary>
	/// Copied into Animation.animatePhysics by SetState, SetMotionState, SetExtraState and
	/// SetPlayPhysics; a mutated model sets it to true.
	/// </summary>
	public bool				_animPhisics;

	public CharaMarker 		_marker;
	public CharaMaterial 	_charaMat;
	public StatusGage		_statusGage;

	public Vector3			_startPos;
	public Vector3			_moveTarget;
	/// <summary>
	/// Set in Initialize to _moveTarget when a move was requested before Initialize, and to
	/// _startPos otherwise.
	/// </summary>
	public Vector3			_returnTarget;

	public CharaBehavior	_attackTarget;
	public CharaBehavior	_damagedTarget;
	public CharaBehavior	_enemyTarget;
	public CharaBehavior	_enemyTargetSub;
	public bool				_moveTargetJumpReq;
	public bool				_enemyTargetJumpReq;

	public bool				_parachuteType;
	public bool				_bOnceEndJump;

	public CharaStatus		_charaStatus;
	public bool				_berserk;

	public int				_index;
	/// <summary>
	/// RequestMoveTarget sets it and RequestEnemyTarget clears it, so a position request and an
	/// enemy request replace each other.
	/// </summary>
	public bool				_isMoveReq;
	public bool				_isAvoidReq;
	/// <summary>
	/// Stored by reqState and reqStateSpeed and exposed read-only as isStateReq; updateJump will
	/// not begin a jump while it holds a hit, guard, skill, stun, death or win state.
	/// </summary>
	private eCharaState		_isStateReq;
	private float			_fSpeedStateReq;
	public bool				_isDownReq;
	public bool				_isCounterReq;
	public bool				_isCounterAttack;
	public long				_CounterAttackFlag;	// 連鎖するスキル属性を記録しておく
	public CharaBehavior	_CounterTarget;
	/// <summary>
	/// Counter cooldown in seconds. FixedUpdate lowers it only while no counter is requested or
	/// running, and Attacked allows a new counter only once it has reached zero or below.
	/// </summary>
	public float			_CounterRigorTime;
	public bool				_isWaitReq;
	public float			_waitXLimit;
	/// <summary>
	/// Damage multiplier that Attack applies while _isCounterAttack is set; Attacked fills it from
	/// the best Counter ability's param1.
	/// </summary>
	public float			_counterRate;
	public bool				_isActive;
	public bool				_isVisible;
	public bool				_isMoveManaBreak;
	public bool				_isLastNormalAttack;
	public string			_damageSE = null;
	public bool				_skillRequest;
	/// <summary>
	/// Chain rate from RequestSkill after every ExtraChainRate multiplier has been applied.
	/// </summary>
	public float			_skillChainRate;
	
	/// <summary>
	/// Index 0 holds the base behavior created in Initialize and kept by AIClassSetup; higher
	/// indices are AI modes, and a lower index has higher priority.
	/// </summary>
	public List<baseBehavior>	_behaviorArray;
	/// <summary>
	/// Active behavior index; a value equal to _behaviorArray.Count means none is running, so every
	/// entry may claim the next frame.
	/// </summary>
	public int				_behaviorIndex;
	public float			_behaviorTime;

	public float			_actionTime;
	/// <summary>
	/// Length in seconds of the last action delay. Update also uses it, plus one second, as how
	/// long an attacker stays in _attackerList without hitting again.
	/// </summary>
	public float			_actionTimeSetValue;
	public float			_walkTime;
	public float			_returnTime;

	public Transform		_transform;
	public Transform		_bodyTransform;
	public Transform		_weaponTransform1;
	public Transform		_weaponTransform2;

	public EnemyInfo		_enemyInfo;
	/// <summary>
	/// Refilled on every AI frame by UpdateNearEnemyList; the float is the center distance minus
	/// the target's body radius.
	/// </summary>
	public List<chUtils.Pair<CharaBehavior,float>>	_nearEnemyList;		// <目的物、距離>
	private CharaBehavior	_nearAttackChara;
	/// <summary>
	/// While set, FixedUpdate runs only this behavior, and clears it once its Execute returns true.
	/// </summary>
	private baseBehavior	_exBehavior;
	/// <summary>
	/// Current height above the resting body height, written by updateJump_position and compared
	/// between characters for targeting and hit checks.
	/// </summary>
	private float			_fJumpHeight;
	/// <summary>
	/// World Y of the body captured in Initialize; jump height is added to it.
	/// </summary>
	private float			_fDefaultBodyY;
	public bool				_bNotEneset;
	/// <summary>
	/// True only for player characters that are not helpers, or are helpers that are friends;
	/// Update draws the mana jewel only then.
	/// </summary>
	private bool			_bDispJem;
	//プレイヤーが変身するための変数群
	private bool			_bMutateChara;
	public enum eMutateFacePtn
	{
		NONE = -1,
		TYPE0,
		TYPE1,
		TYPE2,

		MAX,
	};
	/// <summary>
	/// Face pattern last set through setMutateFacePtn; NONE until then.
	/// </summary>
	private eMutateFacePtn	_bMutateFacePattern = eMutateFacePtn.NONE;

	// 分裂世代
	public int				_nGeneration;

	// プレイヤー復活用
	private int				_nResurrectNum;
	private struct sResurrectWork
	{
		public bool		_bResurrect;
		public float	_fHP;
	};
	sResurrectWork			_resurrectWork = new sResurrectWork();

	// プレイヤー覚醒スキルカウント
	private int				_nGutsNum;
	// プレイヤー覚醒中の無敵時間
	private float			_fGutsInvincibilityTime;
	/// <summary>
	/// Guts sets _fGutsInvincibilityTime to 3.0 s and FixedUpdate lowers it by the battle delta
	/// time; invincibility lasts while the value is above zero.
	/// </summary>
	public bool isGutsInvincibility { get { return ( _fGutsInvincibilityTime > 0.0f ); } }
	/// <summary>
	/// Value of isGutsInvincibility on the previous Update, so the character can be shown again on
	/// the first frame after the blinking ends.
	/// </summary>
	private bool			isPreGutsInvincibility;

	// スーパーアーマー累積ダメージ
	private MemShuffle.ParamS_int	_SuperArmorDamageCount = new MemShuffle.ParamS_int( 0 );
	/// <summary>
	/// Damage taken during an enemy skill action, compared with the SuperArmor threshold in
	/// Attacked; the count is held in a MemShuffle.ParamS_int.
	/// </summary>
	internal int SuperArmorDamage {
		get { return _SuperArmorDamageCount.Value; }
		set { _SuperArmorDamageCount.Value = value; }
	}

	/// <summary>
	/// One entry per attacker that recently landed a normal or critical hit. Update adds the frame
	/// time to _time, and each new hit by the same attacker resets it to zero.
	/// </summary>
	private class cAttackedData {
		public CharaBehavior	_attacker;
		public float			_time;
		public JOB_TYPE			_jobType;
	};
	/// <summary>
	/// Filled by Attacked and aged in Update; countHuntAttacked reads it.
	/// </summary>
	private LinkedList<cAttackedData>	_attackerList = new LinkedList<cAttackedData>();
	/// <summary>
	/// Counts the attackers in _attackerList. A job_flag of 0 counts every entry; any other value
	/// counts only entries whose stored job passes Constants.GetJobFlag. Update removes stale
	/// entries, so this counts recent attackers only.
	/// </summary>
	internal int countHuntAttacked( int job_flag ) {
		int count_player = 0;
		for( LinkedListNode<cAttackedData> node  = _attackerList.First; node != null; ) {
			LinkedListNode<cAttackedData>	wait_node = node.Next;
			cAttackedData data = node.Value;
			if( job_flag != 0 ) {
				if( Constants.GetJobFlag( job_flag, data._jobType ) ) {
					++count_player;
				}
			} else {
				++count_player;
			}
			node = wait_node;
		}
		return count_player;
	}

	//近接弾を既に跳ね返したか
	public	bool			_bNearBullet;
	/// <summary>
	/// Distance of the nearest close-range bullet; FixedUpdate resets it to 999 each frame together
	/// with _bNearBullet.
	/// </summary>
	public	float			_fNearBulletLen;

	// ボスフラグ
	private bool					_bBoss;
	/// <summary>
	/// Set in Initialize for enemies with a nonzero hpflag; their gauge is drawn at 1.5 times
	/// scale.
	/// </summary>
	public bool isBoss { get { return _bBoss; } }
	// スキル状態
	private bool					_bSkillAction;
	/// <summary>
	/// While true, a player in the Skill behavior ignores non-Force damage unless the skill is a
	/// lock type, and an enemy may use SuperArmor.
	/// </summary>
	public bool isSkillAction {
		set { _bSkillAction = value; }
		get { return _bSkillAction; }
	}
	private bool					_bSkillAccumulate;
	public bool isSkillAccumulate {
		set { _bSkillAccumulate = value; }
		get { return _bSkillAccumulate; }
	}
	/// <summary>
	/// When set, Attacked reads its SkillType instead of the skill id stored in _param.
	/// </summary>
	private bhSkillUtil				_skillUtil;
	public bhSkillUtil skillUtil {
		set { _skillUtil = value; }
		get { return _skillUtil; }
	}

	/// <summary>
	/// Body scale captured in Initialize; used as the scale for effects and to convert the collider
	/// radius of a mutated model.
	/// </summary>
	private Vector3					_bodyLocalScale;
	public float					_bodySphereColliderRadius;
	public Vector3					_bodyLocalPosition;
	/// <summary>
	/// Child named "Scope" found in Initialize; shadow images and scaled bodies are placed on the
	/// line from it to the camera.
	/// </summary>
	private Transform				_ScopeObject;
	private CharaMotionEvent		_charaMotionEvent;
	/// <summary>
	/// Trigger collider of the body; replaced by the new body's collider when mutating.
	/// </summary>
	internal SphereCollider			_sphereCollider;
	/// <summary>
	/// When set on the attacker, Attack refreshes the attacker's power-up effect if it differs from
	/// _PreAbilityHuntTarget, and EffectDamage shows HuntPowerup on the target.
	/// </summary>
	internal CharaBehavior			_AbilityHuntTarget;
	internal CharaBehavior			_PreAbilityHuntTarget;

	//変身系統オブジェクト監視
	//変身前。ParamとWeaponを仕舞おく				
	private struct sMutateWork
	{
		/// <summary>
		/// State of one mutation. _playerCharaBehavior is the character being copied and the four
		/// multipliers scale its stats. The _Org fields keep the hidden original body, weapons and
		/// stats so mutateReturnOrginal can restore them.
		/// </summary>
		public bool					_bMutate;
		public bool					_bCharaChange;
		public int					_nCount;
		public CharaBehavior		_playerCharaBehavior;
		public float				_fMutateAllTime;
		public float				_fMutatePassTime;
		public float				_fMutateRate;
		public float				_fAttack;
		public float				_fMove;
		public float				_fGuard;
		public float				_fHP;

		public GameObject			_OrgBody;
		public GameObject			_OrgWeapon1;
		public GameObject			_OrgWeapon2;
		public BattleParam			_OrgBattleParam;
	};
	//変身用ワーキング！
	private sMutateWork				_mutateWork = new sMutateWork();
	//変身開始メソッド
	public bool isMutating() {
		bool	rv = _mutateWork._bMutate;
		return ( rv );
	}
	public float getMutateRate() {
		float	rv = _mutateWork._fMutateRate;
		return ( rv );
	}
	/// <summary>
	/// Arms a one-second mutation toward chara's form; the copy itself happens later in
	/// updateMutate, after half the time has passed. The multipliers scale the copied attack, move
	/// speed, guard rate and HP. The _Org fields are cleared so nothing is restored before the
	/// swap.
	/// </summary>
	public void setMutate( CharaBehavior chara, float attack, float move, float guard, float hp ) {
		_mutateWork._bMutate = true;
		_mutateWork._bCharaChange = false;
		_mutateWork._nCount = 0;
		_mutateWork._playerCharaBehavior = chara;
		_mutateWork._fMutateAllTime = 1.0f;
		_mutateWork._fMutatePassTime = 0.0f;
		_mutateWork._fMutateRate = 0.0f;
		_mutateWork._fAttack = attack;
		_mutateWork._fMove = move;
		_mutateWork._fGuard = guard;
		_mutateWork._fHP = hp;
		_mutateWork._OrgBody = null;
		_mutateWork._OrgWeapon1 = null;
		_mutateWork._OrgWeapon2 = null;
		_mutateWork._OrgBattleParam = null;
	}
	//変身Update
	private void updateMutate()
	{
		//エネミーが消滅してたら追い返す
		if( IsAlive() == false ) {
			// When this character has died, the mutation is dropped and the body is shown.
			// _bMutate is cleared before checkPushWall because Attacked ignores all damage while
			// isMutating is true, including the Force push that checkPushWall applies.
			_mutateWork._bMutate = false;
			_mutateWork._playerCharaBehavior = null;
			if( _bodyTransform.gameObject.activeSelf == false ) {
				_bodyTransform.gameObject.SetActive( true );
			}
			checkPushWall();		// めり込んでいるかチェック
		}
		//変身破棄実体が消えてたら中断
		if( !_mutateWork._bCharaChange ) {
			// Until the swap has happened, the mutation needs a live source character with
			// parameters; if the source is gone, the mutation ends here and the body is made
			// visible.
			if( _mutateWork._playerCharaBehavior == null || _mutateWork._playerCharaBehavior._param == null || _mutateWork._playerCharaBehavior.IsAlive() == false ) {
				_mutateWork._bMutate = false;
				_mutateWork._playerCharaBehavior = null;
				if( _bodyTransform.gameObject.activeSelf == false ) {
					_bodyTransform.gameObject.SetActive( true );
				}
				checkPushWall();		// めり込んでいるかチェック
				return;
			}
		}
		// Frame counter used only to alternate the body on and off.
		_mutateWork._nCount++;
		float	deltaTime = Time.deltaTime;
		_mutateWork._fMutatePassTime += deltaTime;
		// Progress over _fMutateAllTime, which setMutate fixes at 1.0 s. For example, after 0.45 s
		// the rate is 0.45 and the body blinks on odd frames; from 0.9 to 1.0 it stays shown; past
		// 1.0 the mutation ends and walls are checked.
		float	rate = _mutateWork._fMutatePassTime / _mutateWork._fMutateAllTime;
		if( rate > 1.0f ) {
			rate = 1.0f;
			_mutateWork._bMutate = false;
			_mutateWork._playerCharaBehavior = null;
			checkPushWall();		// めり込んでいるかチェック
		} else
		if( rate < 0.9f ) {
			// Odd frame counts show the body and even ones hide it, so it flickers every frame.
			bool track = ( ( _mutateWork._nCount % 2 ) == 1 ) ? true : false;
			if( _bodyTransform != null && _bodyTransform.gameObject != null ) {
				_bodyTransform.gameObject.SetActive( track );
			}
		} else {
			if( _bodyTransform != null && _bodyTransform.gameObject != null ) {
				if( !_bodyTransform.gameObject.activeSelf ) {
					_bodyTransform.gameObject.SetActive( true );
				}
			}
		}

		//一度だけ変身
		if( !_mutateWork._bCharaChange ) {
			// Past the halfway point the swap runs: current stats are saved to _OrgBattleParam,
			// status and material are reset, the source's stats are copied in with the
			// multipliers, and the model is replaced. updateMutate_sub_changeModel sets
			// _bCharaChange, which keeps this block from running twice.
			if( rate > 0.5f ) {
				// 素材をbackupしておく
				_mutateWork._OrgBattleParam = new BattleParam();
				updateMutate_sub_backupBattleParam( _mutateWork._OrgBattleParam, _param );
				//ステータス戻しとく
				_charaStatus.ResetStatus();
				_charaMat.resetCharaMaterial();
				//過去の亡霊へ
				CharaBehavior	reference_cb = _mutateWork._playerCharaBehavior;
				BattleParam		reference_p = reference_cb._param;
				charaParameter	reference_cp = reference_p.getCharaParameter();		// アセットから入力されるステータス
				updateMutate_sub_copyBattleParam( reference_p, reference_cp, ref _mutateWork );
				updateMutate_sub_changeModel( reference_cb, reference_p, ref _mutateWork );
				//AIクラスのセットアップ
				BATTLE_TYPE	battleType = reference_p.battleType;
				// Healers stand still and every other type moves WEAK; EXPLOSION and unlisted
				// types become SHORT_ATTACK, while LONG_ATTACK and HEAL keep their type.
				switch( battleType ) {
				default:
				case BATTLE_TYPE.SHORT_ATTACK:
					_param.moveType = MOVE_TYPE.WEAK;
					_param.battleType = BATTLE_TYPE.SHORT_ATTACK;
					break;
				case BATTLE_TYPE.LONG_ATTACK:
					_param.moveType = MOVE_TYPE.WEAK;
					_param.battleType = BATTLE_TYPE.LONG_ATTACK;
					break;
				case BATTLE_TYPE.HEAL:
					_param.moveType = MOVE_TYPE.STOP;
					_param.battleType = BATTLE_TYPE.HEAL;
					break;
				case BATTLE_TYPE.EXPLOSION:
					_param.moveType = MOVE_TYPE.WEAK;
					_param.battleType = BATTLE_TYPE.SHORT_ATTACK;		// 自爆が直接ダメージ与えるように
					break;
				}
				// Rebuilds the behavior list as for an enemy with the new types; the base behavior
				// at index 0 is kept.
				AIClassSetup( _behaviorArray, eCharaType.ENEMY, _param.moveType, _param.battleType );
				_bMutateChara = true;
				SetVisible( true );
			}
		}
		// Whatever path ended the mutation, the body must end visible, since the blinking may have
		// left it hidden.
		if( !_mutateWork._bMutate ) {
			if( !_bodyTransform.gameObject.activeSelf ) {
				_bodyTransform.gameObject.SetActive( true );
			}
		}
	}
	/// <summary>
	/// Undoes a completed swap: the saved stats are copied back, the mutated model is destroyed and
	/// the hidden original restored, then the AI is rebuilt and status and material reset. Nothing
	/// happens unless updateMutate finished a swap, because _bMutateChara is set only there.
	/// </summary>
	public void mutateReturnOrginal() {
		if( !_bMutateChara ) {
			return;
		}
		updateMutate_sub_backupBattleParam( _param, _mutateWork._OrgBattleParam );
		updateMutate_sub_return_model( ref _mutateWork );
		AIClassSetup( _behaviorArray, eCharaType.ENEMY, _param.moveType, _param.battleType );
		_charaStatus.ResetStatus();
		_charaMat.resetCharaMaterial();
		_bMutateChara = false;
		_mutateWork._playerCharaBehavior = null;
	}

	//変更開始
	private void updateMutate_sub_changeModel( CharaBehavior cb, BattleParam cb_param, ref sMutateWork work ) {
		// work is _mutateWork passed by reference, so setting _bCharaChange first marks the swap
		// as done. The original body and weapons are hidden and kept in work for
		// mutateReturnOrginal.
		_mutateWork._bCharaChange = true;
		if( _weaponTransform1 != null ) {
			work._OrgWeapon1 = _weaponTransform1.gameObject;
			work._OrgWeapon1.SetActive( false );
		}
		if( _weaponTransform2 != null ) {
			work._OrgWeapon2 = _weaponTransform2.gameObject;
			work._OrgWeapon2.SetActive( false );
		}
		if( _bodyTransform != null ) {
			work._OrgBody = _bodyTransform.gameObject;
			work._OrgBody.SetActive( false );
		}
		// CharacterFactory returns the body at [0] and optional weapons at [1] and [2]. The body
		// is parented under this object at the ground offset, and its Animation becomes _anim.
		GameObject[] rgo = CharacterFactory.CreateCharacter( _type, cb_param.cid, cb_param.weaponID );
		_bodyTransform = rgo[ 0 ].transform;
		_weaponTransform1 = ( rgo[ 1 ] != null ) ? rgo[ 1 ].transform : null;
		_weaponTransform2 = ( rgo[ 2 ] != null ) ? rgo[ 2 ].transform : null;
		rgo[ 0 ].name = "cha_body";
		_bodyTransform.parent = transform;
		_bodyTransform.localPosition = GroundManager.GetOffsetChara();
		_anim = rgo[ 0 ].animation;
		_animPhisics = true;
		//アニメーション追加登録
		{
			// Adds a CharaMotionEvent to the new body, initialized with this character and the
			// bone type from the source's motion list.
			CharaMotionList	chara_motion_list = DataManager.motionlist.Get( cb_param.getCharaParameter().motionid );	
			CharaMotionEvent	cme = rgo[ 0 ].AddComponent< CharaMotionEvent >();
			cme.Initialize( this, chara_motion_list._boneType );
		}
		//素材のロード
		CharaMaterial	cm = rgo[ 0 ].AddComponent< CharaMaterial >();
		_charaMat = cm;
		cm.InitDirection( _type );
		rgo[ 0 ].tag = "Character";
		if( _type == eCharaType.PLAYER ) {
			rgo[ 0 ].layer = LayerMask.NameToLayer( "Player" );
		}
		// The trigger sphere is sized in the body's local space: dividing the world bounds radius
		// by the saved body scale gives, for example, 1.2 / 2.0 = 0.6, which is 1.2 in world units
		// once scaled. It is centered one radius up.
		SphereCollider	col = rgo[ 0 ].AddComponent<SphereCollider>();
		col.isTrigger = true;
		float	boundsRadius = _charaMat.GetBoundsRadius() / _bodyLocalScale.y;
		col.center = new Vector3( 0, boundsRadius, 0 );
		col.radius = boundsRadius;
		_sphereCollider = col;
		// Tilts 45 degrees on X, then turns 225 degrees on Y for players or 135 for enemies.
		_bodyTransform.Rotate( new Vector3( 45.0f, 0.0f, 0.0f ) );
		_bodyTransform.Rotate( new Vector3( 0.0f, (float)( ( _type == eCharaType.PLAYER ) ? 225 : 135 ), 0.0f ) );
	}
	private void updateMutate_sub_return_model( ref sMutateWork work ) {
		// Destroys the mutated body and weapons and rebinds the transforms, animation and material
		// to the originals stored by updateMutate_sub_changeModel; slots with no stored original
		// stay null.
		if( _weaponTransform1 != null ) {
			Destroy( _weaponTransform1.gameObject );
		}
		if( _weaponTransform2 != null ) {
			Destroy( _weaponTransform2.gameObject );
		}
		if( _bodyTransform != null ) {
			Destroy( _bodyTransform.gameObject );
		}
		_bodyTransform = null;
		_weaponTransform1 = null;
		_weaponTransform2 = null;
		if( work._OrgWeapon1 != null ) {
			_weaponTransform1 = work._OrgWeapon1.transform;
			_weaponTransform1.gameObject.SetActive( true );
		}
		if( work._OrgWeapon2 != null ) {
			_weaponTransform2 = work._OrgWeapon2.transform;
			_weaponTransform2.gameObject.SetActive( true );
		}
		if( work._OrgBody != null ) {
			_bodyTransform = work._OrgBody.transform;
			_bodyTransform.gameObject.SetActive( true );
			_anim = _bodyTransform.animation;
			_charaMat = _bodyTransform.GetComponent<CharaMaterial>();
		}
	}
	//BattleParam
	private void updateMutate_sub_backupBattleParam( BattleParam to_param, BattleParam from_param ) {
		// Copies every listed stat from from_param into to_param; used both to save the
		// pre-mutation stats and to restore them. inv_hpMax is recomputed from the copied maximum
		// (1/800 = 0.00125), and setupAbilityFlag runs after the character parameter is copied.
		to_param.cid				= from_param.cid;
		to_param.lv					= from_param.lv;
		to_param.hpMax				= from_param.hpMax;
		// Copies HP as it stands, not its max, so a fighter turned back keeps the HP that it had.
		to_param.hp					= from_param.hp;
		to_param.inv_hpMax			= 1.0f / to_param.hpMax;
		to_param.normalAtk			= (int)from_param.normalAtk;
		to_param.skillAtk			= (int)from_param.skillAtk;
		to_param.weaponAtk			= from_param.weaponAtk;
		to_param.weaponFlag			= from_param.weaponFlag;
		to_param.hpflag				= from_param.hpflag;
		to_param.jobType			= from_param.jobType;
		to_param.battleType			= from_param.battleType;
		to_param.moveType			= from_param.moveType;
		to_param.genderType			= from_param.genderType;
		to_param.attackSpeed		= from_param.attackSpeed;
		to_param.moveSpeed			= from_param.moveSpeed;
		to_param.shotSpeed			= from_param.shotSpeed;
		to_param.firstautoSkill		= from_param.firstautoSkill;
		to_param.autoSkill			= from_param.autoSkill;
		to_param.criticalRate		= from_param.criticalRate;
		to_param.guardRate			= from_param.guardRate;
		to_param.guardBonus			= from_param.guardBonus;
		to_param.bodyRadius			= from_param.bodyRadius;
		to_param.attackRadius		= from_param.attackRadius;
		to_param.attackFlag			= from_param.attackFlag;
		to_param.weaponTypeAttackFlag	= from_param.weaponTypeAttackFlag;
		to_param.weakFlag			= from_param.weakFlag;
		to_param.defphysics			= from_param.defphysics;
		to_param.defmagic			= from_param.defmagic;
		to_param.atvSkillID			= from_param.atvSkillID;
		to_param.skillCost			= from_param.skillCost;
		to_param.skillparam0		= from_param.skillparam0;
		to_param.skillparam1		= from_param.skillparam1;
		to_param.skillparam2		= from_param.skillparam2;
		to_param.skillparam3		= from_param.skillparam3;
		to_param.skillparam4		= from_param.skillparam4;
		to_param.skillparam5		= from_param.skillparam5;
		to_param.skillparam6		= from_param.skillparam6;
		to_param.skillflag			= from_param.skillflag;
		to_param.iparam0			= from_param.iparam0;
		to_param.skillText			= from_param.skillText;
		to_param.pattern0			= from_param.pattern0;
		to_param.pattern1			= from_param.pattern1;
		to_param.pattern2			= from_param.pattern2;
		to_param.pattern3			= from_param.pattern3;
		to_param.pattern4			= from_param.pattern4;
		to_param.pattern5			= from_param.pattern5;
		to_param.pattern6			= from_param.pattern6;
		to_param.pattern7			= from_param.pattern7;
		to_param.pattern8			= from_param.pattern8;
		List<BattleBossPattern>	list_pattern = from_param.getListPattern();
		to_param.setListPattern( list_pattern );
		skillParameter[] listSkill = from_param.getListSkill();
		to_param.setListSkill( listSkill );
		to_param.weaponID			= from_param.weaponID;
		to_param.weaponLV			= from_param.weaponLV;
		to_param.modelName			= from_param.modelName;
		to_param.motionID			= from_param.motionID;
		to_param.effectFlag			= from_param.effectFlag;
		to_param.SPMotionName		= from_param.SPMotionName;
		to_param.SPChargeMotionName	= from_param.SPChargeMotionName;
		to_param.SPChargeTime		= from_param.SPChargeTime;
		to_param.skillAtkRate		= from_param.skillAtkRate;
		to_param.skillMovRate		= from_param.skillMovRate;
		to_param.skillDefRate		= from_param.skillDefRate;
		// The healer parameter is read from to_param and written back to it, so it keeps
		// to_param's own value rather than from_param's.
		BattleParam.sHealerParam	hp = to_param.getHealerParam();
		to_param.setHealerParam( hp );
		to_param.weaponGuardBonus	= from_param.weaponGuardBonus;
		to_param.weaponCriticalRate	= from_param.weaponCriticalRate;
		to_param.UseShield			= from_param.UseShield;
		to_param.HaveShield			= from_param.HaveShield;
		to_param.ShieldLife			= from_param.ShieldLife;
		to_param.myCharaBehavior	= from_param.myCharaBehavior;
		to_param.WeaponSkillParam	= from_param.WeaponSkillParam;
		to_param.WeaponParam		= from_param.WeaponParam;
		to_param.Aparam				= from_param.Aparam;
		to_param.revision			= from_param.revision;
		to_param.atknumber			= from_param.atknumber;
		to_param.CRIrevision		= from_param.CRIrevision;
		to_param.CRInumber			= from_param.CRInumber;
		to_param.setCharaParameter( from_param.getCharaParameter() );
		to_param.setupAbilityFlag();
		to_param._nUpdateCount		= 0;
	}
	private void updateMutate_sub_copyBattleParam( BattleParam cb_param, charaParameter chara_param, ref sMutateWork work ) {
		// Copies the source's stats into _param with the mutation multipliers; a raid boss keeps
		// its own HP values.
		_param.cid					= cb_param.cid;
		_param.lv					= cb_param.lv;
		if( !_param.isRaidBoss ) {
			// An HP multiplier of 1 or more raises the maximum and fills it: 1000 × 1.5 gives
			// 1500/1500. Below 1 the maximum stays and only current HP is cut: 1000 × 0.6 gives
			// 600/1000.
			if( work._fHP >= 1.0f ) {
				_param.hpMax = (int)( cb_param.hpMax * work._fHP );
				_param.hp = _param.hpMax;
			} else {
				_param.hpMax = cb_param.hpMax;
				_param.hp = (int)( cb_param.hpMax * work._fHP );
			}
			_param.inv_hpMax			= 1.0f / _param.hpMax;
		}
		// Attack, move speed and guard rate are scaled by the multipliers; the int cast truncates,
		// so 155 × 1.3 = 201.5 becomes 201.
		_param.normalAtk			= (int)( cb_param.normalAtk * work._fAttack );
		_param.skillAtk				= cb_param.skillAtk;
		_param.weaponAtk			= cb_param.weaponAtk;
		_param.weaponFlag			= cb_param.weaponFlag;
		_param.hpflag				= cb_param.hpflag;
		_param.jobType				= cb_param.jobType;
		_param.battleType			= cb_param.battleType;
		_param.moveType				= cb_param.moveType;
		_param.genderType			= cb_param.genderType;
		_param.attackSpeed			= cb_param.attackSpeed;
		_param.moveSpeed			= cb_param.moveSpeed * work._fMove;
		_param.shotSpeed			= cb_param.shotSpeed;
		// オートスキル
		{
			_param.autoSkill = 0.0f;
			if( chara_param != null ) {
				// Only sources whose cost is 0 or at least 12 get an auto skill value: 10 plus the
				// skill cost squared plus a random offset from -3 to 3. A skill cost of 3 gives 19
				// ± 3, that is 16 to 22; every other source gets 0.
				if( ( chara_param.cost >= 12 ) || ( chara_param.cost == 0 ) ) {
					_param.autoSkill			= 10 + cb_param.skillCost * cb_param.skillCost + ( ( UnityEngine.Random.Range( 0, 65535 ) % 7 ) - 3 );
				}
			}
		}
		_param.criticalRate			= cb_param.criticalRate;
		_param.guardRate			= cb_param.guardRate * work._fGuard;
		_param.guardBonus			= cb_param.guardBonus;
		_param.bodyRadius			= cb_param.bodyRadius;
		_param.attackRadius			= cb_param.attackRadius;
		_param.attackFlag			= cb_param.attackFlag;
		_param.weaponTypeAttackFlag	= cb_param.weaponTypeAttackFlag;
		_param.weakFlag				= cb_param.weakFlag;
		_param.defphysics			= cb_param.defphysics;
		_param.defmagic				= cb_param.defmagic;
		_param.atvSkillID			= cb_param.atvSkillID;
		_param.skillCost			= cb_param.skillCost;
		_param.skillparam0			= cb_param.skillparam0;
		_param.skillparam1			= cb_param.skillparam1;
		_param.skillparam2			= cb_param.skillparam2;
		_param.skillparam3			= cb_param.skillparam3;
		_param.skillparam4			= cb_param.skillparam4;
		_param.skillparam5			= cb_param.skillparam5;
		_param.skillparam6			= cb_param.skillparam6;
		_param.skillflag			= cb_param.skillflag;
		_param.iparam0				= cb_param.iparam0;
		_param.skillText			= cb_param.skillText;
		_param.pattern0				= cb_param.pattern0;
		_param.pattern1				= cb_param.pattern1;
		_param.pattern2				= cb_param.pattern2;
		_param.pattern3				= cb_param.pattern3;
		_param.pattern4				= cb_param.pattern4;
		_param.pattern5				= cb_param.pattern5;
		_param.pattern6				= cb_param.pattern6;
		_param.pattern7				= cb_param.pattern7;
		_param.pattern8				= cb_param.pattern8;
		List<BattleBossPattern>	list_pattern = cb_param.getListPattern();
		_param.setListPattern( list_pattern );
		skillParameter[] listSkill = cb_param.getListSkill();
		_param.setListSkill( listSkill );
		_param.weaponID				= cb_param.weaponID;
		_param.weaponLV				= cb_param.weaponLV;
		_param.modelName			= cb_param.modelName;
		_param.motionID				= cb_param.motionID;
		_param.effectFlag			= cb_param.effectFlag;
		_param.SPMotionName			= cb_param.SPMotionName;
		_param.SPChargeMotionName	= cb_param.SPChargeMotionName;
		_param.SPChargeTime			= cb_param.SPChargeTime;
		_param.skillAtkRate			= cb_param.skillAtkRate;
		_param.skillMovRate			= cb_param.skillMovRate;
		_param.skillDefRate			= cb_param.skillDefRate;
		BattleParam.sHealerParam	hp = _param.getHealerParam();
		_param.setHealerParam( hp );
		_param.weaponGuardBonus		= cb_param.weaponGuardBonus;
		_param.weaponCriticalRate	= cb_param.weaponCriticalRate;
		_param.UseShield			= cb_param.UseShield;
		_param.HaveShield			= cb_param.HaveShield;
		_param.ShieldLife			= cb_param.ShieldLife;
		_param.WeaponSkillParam		= cb_param.WeaponSkillParam;
		_param.WeaponParam			= cb_param.WeaponParam;
		_param.Aparam				= cb_param.Aparam;
		_param.revision				= cb_param.revision;
		_param.atknumber			= cb_param.atknumber;
		_param.CRIrevision			= cb_param.CRIrevision;
		_param.CRInumber			= cb_param.CRInumber;
		_param.setCharaParameter( chara_param );
		_param.setupAbilityFlag();
		_param._nUpdateCount		= 0;

		// When the swap finishes outside the Battle, ResultLose or ResultTimeUp sequences, the
		// mutated character is killed at once.
		BattleManager.eBattleSeq	battle_seq = _battleManager.GetBattleSequence();
		if( battle_seq != BattleManager.eBattleSeq.Battle &&
			battle_seq != BattleManager.eBattleSeq.ResultLose &&
			battle_seq != BattleManager.eBattleSeq.ResultTimeUp ) {
			forceDead();
		}
	}
	public bool isMutated() {
		return ( _bMutateChara );
	}
	public eMutateFacePtn getMutateFacePtn() {
		return( _bMutateFacePattern );
	}
	private void setMutateFacePtn( Material mat, eMutateFacePtn ptn ) {
		setMutateFaceShader( mat, ptn );
		_bMutateFacePattern = ptn;
	}
	//ここは外部でも利用予定
	public static void setMutateFaceShader( Material mat, eMutateFacePtn ptn ) {
		// Static, so any material can be styled without an instance; a null material is ignored.
		if( mat == null ) {
			return;
		}
		// NONE and MAX both clear _MutateRange and set _MutateScaleOffset to unit scale with no
		// offset; the TYPE patterns share one range and differ only in scale and offset.
		if( ptn == eMutateFacePtn.NONE || ptn == eMutateFacePtn.MAX )
		{
			mat.SetVector("_MutateRange", new Vector4( 0.0f, 0.0f, 0.0f, 0.0f ) );
			mat.SetVector("_MutateScaleOffset", new Vector4( 1.0f, 1.0f, 0.0f, 0.0f ) );
			return;
		}
		mat.SetVector("_MutateRange", new Vector4( 0.01f, 0.01f, 0.3f, 0.45f ) );
		switch(ptn)
		{
		case eMutateFacePtn.TYPE0:		mat.SetVector("_MutateScaleOffset", new Vector4( 1.0f, 1.0f, 0.0f, -0.05f ) );  break;
		case eMutateFacePtn.TYPE1:		mat.SetVector("_MutateScaleOffset", new Vector4( 1.3f, 1.3f, 0.0f, -0.04f ) );  break;
		case eMutateFacePtn.TYPE2:		mat.SetVector("_MutateScaleOffset", new Vector4( 1.0f, 1.0f, -0.05f, 0.0f ) );  break;
		}
	}


	//ここからプレイヤー復活スキル系
	public bool isResurrecting() {
		bool	rv = _resurrectWork._bResurrect;
		return rv;
	}
	public void reqResurrect(float hp) {
		// HP becomes hpMax × hp (800 × 0.5 = 400), and the character is added back to the battle
		// manager.
		_resurrectWork._bResurrect = true;
		_resurrectWork._fHP		= hp;
		_param.hp = (int)(_param.hpMax * _resurrectWork._fHP);
		
		// The Dead motion is started at its end with speed -1, so it plays backwards;
		// updateResurrect ends the resurrection once it stops.
		_charaMat.resetCharaMaterial();
		_battleManager.addCharaBehavior( this, true );
		// モーションを蘇生にして、FV更新で蘇生している感をだす
		SetState( eCharaState.Dead, 0, 1.0f, 1.0f, -1.0f );
		//デッドモーション再生するから復活エフェクトも追加
		Vector3	effectPos = _transform.position + GroundManager.GetOffsetEffect();
		Vector3	effectScale = _bodyLocalScale;
		BattleEffectManager.Get().SetParticleSystem(
			false,
			"Prefab/BtEffect_SP_Heal",
			effectPos,
			effectScale
		);
		// 蘇生したので除外リストから削除
		if( _type == eCharaType.ENEMY ) {
			// Removes this character from its side's wave dead list, so it counts as alive again.
			_battleManager.deleteWaveDeadEnemy( this );
		} else {
			_battleManager.deleteWaveDeadPlayer( this );
		}
	}
	private void updateResurrect() {
		// If the character dies again or the battle leaves the Battle sequence, the resurrection
		// is abandoned and the character is killed.
		if( IsAlive() == false || _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle ) {
			_resurrectWork._bResurrect = false;
			forceDead();
		}
		// isStatePlaying returns true once the state is no longer Dead, so resurrection finishes
		// only while the state is still Dead and the reversed motion has stopped.
		bool	rv = isStatePlaying( eCharaState.Dead );
		if( rv == false ) {
			_resurrectWork._bResurrect = false;
			_nResurrectNum++;
		}
	}

	private PlayerManager			_playerManager;
	private InterfaceManager		_interfaceManager;
	private BattleManager			_battleManager;
	private BitBulletCtrl			m_BitBulletCtrl;
	private cPCommandParam			_PCommandParamWork = new cPCommandParam();

	public Animation charaAnim {
		get { return _anim; }
		set { _anim = value; }
	}
	public eCharaState isStateReq {
		get { return _isStateReq; }
	}
	public float SpeedStateReq {
		get { return _fSpeedStateReq; }
	}
	internal cPCommandParam getPCommandParamWork() {
		return _PCommandParamWork;
	}
	internal BitBulletCtrl BitBulletCtrl {
		get { return m_BitBulletCtrl; }
		set { m_BitBulletCtrl = value; }
	}
	public float JumpHeight {
		get { return _fJumpHeight; }
		set { _fJumpHeight = value; }
	}
	public CharaMotionEvent charaMotionEvent {
		get { return _charaMotionEvent; }
		set { _charaMotionEvent = value; }
	}
	// アニメーションと子パーティクルの再生/一時停止
	public bool charaAnimationEnable {
		get { return _anim.enabled; }
		// Pausing or resuming also applies to every child particle system, so effects freeze
		// together with the animation; only systems in the opposite play state are touched.
		set {
			ParticleSystem[]	particles = GetComponentsInChildren<ParticleSystem>();
			if( particles != null && particles.Length > 0 ) {
				if( value ) {
					foreach( ParticleSystem ps in particles ) {
						if( ps.isPaused ) {
							ps.Play();
						}
					}
				} else {
					foreach( ParticleSystem ps in particles ) {
						if( !ps.isPaused ) {
							ps.Pause();
						}
					}
				}
			}
			_anim.enabled = value;
		}
	}

	//-----------------------------------------------------------------------------------
	private class cShadowGameObjectWork {
		/// <summary>
		/// One ghost: _fTimeCount counts down its display time and _fTime divides it to get the
		/// fade rate.
		/// </summary>
		internal float			_fTime;
		internal float			_fTimeCount;
		internal GameObject		_gameObject;
		internal Material		_ShadowMaterial;
	};

	// ---------------------------------
	private struct sShadowImageWork {
		/// <summary>
		/// Ghosts spawn while _bShadowImage is true. _fTime is the spawn interval, _fTimeCount the
		/// time until the next spawn, and _fDispTime each ghost's lifetime.
		/// </summary>
		internal bool								_bShadowImage;
		internal float								_fTimeCount;
		internal float								_fTime;
		internal float								_fDispTime;
		internal LinkedList<cShadowGameObjectWork>	_list;
	};
	private sShadowImageWork _shadowImageWork = new sShadowImageWork();
	//スキル時に影を残すパネル
	public void startShadowImage( float gap, float t ) {
		// Spawns a ghost every gap seconds, each shown for t seconds; the count starts at 0, so
		// the first ghost appears on the next LateUpdate. The list is created once and reused.
		_shadowImageWork._bShadowImage = true;
		_shadowImageWork._fTime = gap;
		_shadowImageWork._fTimeCount = 0.0f;
		_shadowImageWork._fDispTime = t;
		if( _shadowImageWork._list == null ) {
			_shadowImageWork._list = new LinkedList<cShadowGameObjectWork>();
		}
	}
	public void endShadowImage() {
		// Stops only new spawns; ghosts already in the list keep fading in update_ShadowImage
		// until their time runs out.
		if( !_shadowImageWork._bShadowImage ) {
			return;	//既に残りが終了してたら何もしない
		}
		_shadowImageWork._bShadowImage = false;
	}
	public bool isShadowImage() {
		return _shadowImageWork._bShadowImage;
	}
	private void makeShadowImageObject() {
		// Builds one ghost: a new object with a fresh SimpleColor material tinted blue, showing a
		// snapshot of the body mesh when the body renderer is skinned.
		GameObject			obj0 = new GameObject();
		Material			mat = new Material( Shader.Find( "SimpleColor" ) );
		mat.color = new Color( 0.0f, 0.0f, 0.7f );
		MeshFilter			mf = obj0.AddComponent< MeshFilter >();
		MeshRenderer		mr = obj0.AddComponent< MeshRenderer >();
		mr.material = mat;
		Renderer		r = _bodyTransform.GetComponentInChildren< Renderer >();
		if( r is SkinnedMeshRenderer ) {
			SkinnedMeshRenderer	smr = r as SkinnedMeshRenderer;
			Mesh				org_mesh = new Mesh();
			// BakeMesh freezes the current pose into a new mesh, so the ghost keeps this frame's
			// pose.
			smr.BakeMesh( org_mesh );
			mf.mesh = org_mesh;
		} else
		if( r is MeshRenderer ) {
			MeshFilter			mf2 = r.GetComponent<MeshFilter>();
			if( mf2 != null ) {
				Vector3[]			verticesList = mf2.mesh.vertices;
			}
		}

		// Copies the body's local pose under this object and then unparents, so the ghost keeps
		// its world pose and no longer follows the character.
		Transform	trans = obj0.transform;
		trans.parent = transform;
		trans.localPosition = _bodyTransform.localPosition;
		trans.localRotation = _bodyTransform.localRotation;
		trans.localScale = _bodyTransform.localScale;
		trans.parent = null;
		// Moves the ghost 1 unit from the Scope child toward the camera.
		Vector3				camPos = _ScopeObject.position;
		Vector3				camPos2 = CameraManager.Get().transform.position;
		Vector3				v = camPos2 - camPos;
		Vector3				v2 = v.normalized * 1.0f;
		Vector3				newPos = camPos + v2;
		trans.position = newPos;

		cShadowGameObjectWork	data = new cShadowGameObjectWork();
		// With _fTime at 1.0 the fade rate equals the remaining seconds, so a ghost shown for 0.5
		// s starts at rate 0.5.
		data._fTime = 1.0f;
		data._fTimeCount = _shadowImageWork._fDispTime;
		data._gameObject = obj0;
		data._ShadowMaterial = mat;
		_shadowImageWork._list.AddLast( data );
	}
	private void update_ShadowImage() {
		// Runs from LateUpdate. Spawning counts down by the frame time; fading applies to every
		// ghost whether or not spawning is active.
		float	deltaTime = Time.deltaTime;
		if( _shadowImageWork._bShadowImage ) {
			_shadowImageWork._fTimeCount -= deltaTime;
			if( _shadowImageWork._fTimeCount <= 0.0f ) {
				_shadowImageWork._fTimeCount = _shadowImageWork._fTime;
				makeShadowImageObject();
			}
		}
		if( _shadowImageWork._list != null ) {
			for( LinkedListNode<cShadowGameObjectWork> node = _shadowImageWork._list.First; node != null; ) {
				LinkedListNode<cShadowGameObjectWork>	wait_node = node.Next;
				cShadowGameObjectWork					data = node.Value;
				// Blue falls from 0.3 + 0.7 × rate toward 0.3 (rate 0.5 gives 0.65). A ghost whose
				// time is up is destroyed and removed; the next node is saved first so the removal
				// does not break the walk.
				data._fTimeCount -= deltaTime;
				if( data._fTimeCount <= 0.0f ) {
					Destroy( data._gameObject );
					data._gameObject = null;
					_shadowImageWork._list.Remove( data );
				} else {
					float	rate = data._fTimeCount / data._fTime;
					data._ShadowMaterial.color = new Color( 0.0f, 0.0f, 0.3f + 0.7f * rate );
				}
				node = wait_node;
			}
		}
	}
	//-----------------------------------------------------------------------------------

	//投げ判定系
	private struct sThrownWork
	{
		/// <summary>
		/// kGrasped pins the body to the holder each frame; kThrown moves it back to its rest
		/// position over a fixed time.
		/// </summary>
		internal enum eThrowState
		{
			kGrasped,
			kThrown,	
		}		
		internal bool							_bThrown;
		internal sThrownWork.eThrowState		_kState;
		internal Transform						_parentTransform;
		internal CharaBehavior					_parentBehavior;
		internal Vector3						_thrownStart ;
		internal float							_thrownPassTime;
		internal float							_thrownAllTime;
	};
	private sThrownWork						_thrownWork = new sThrownWork();

	//ステージギミック＿槍を刺さった時にツカミモノ移動で投げる
	public void startThrown( Transform parentTransform, CharaBehavior parentBehavior ) {
		// A second grab while already thrown is ignored; the character stays pinned to
		// parentTransform until nextThrown.
		if( _thrownWork._bThrown ) {
			return;
		}
		_thrownWork._bThrown = true;
		_thrownWork._kState = sThrownWork.eThrowState.kGrasped;
		_thrownWork._parentBehavior = parentBehavior;
		_thrownWork._parentTransform = parentTransform;
	}

	//ここでキャラを形態別の位置に戻しとこう
	public void nextThrown() {
		if( !_thrownWork._bThrown ) return;		//投げ中で無かったら帰れ
		// Switches from held to thrown, starting from the holder's current position; the flight
		// lasts _HitFarAttackHeight, 0.2 s.
		Vector3 fixedtargetWorldPos = _thrownWork._parentTransform.position;	//最後の相手の位置で戻しとく。
		_thrownWork._kState = sThrownWork.eThrowState.kThrown;
		_thrownWork._thrownStart = fixedtargetWorldPos;
		_thrownWork._thrownPassTime = 0.0f;
		_thrownWork._thrownAllTime = _HitFarAttackHeight;		//投げにかかる時間を固定
	}

	// 投げ状態か
	public bool isThrown() {
		return _thrownWork._bThrown;
	}

	//Updateで投げ中に、処理を行う
	private void updateThrown() {
		// Called from Update only while isThrown is true.
		switch( _thrownWork._kState )
		{
		case sThrownWork.eThrowState.kGrasped:
			{
				// While held, the body's world position copies the holder's every frame.
				Vector3 fixedtargetWorldPos = _thrownWork._parentTransform.position;	//維持すべきターゲットへの座標変換
				_bodyTransform.position = fixedtargetWorldPos;
			}
			break;			//静的把持状態の時はこっち

		case sThrownWork.eThrowState.kThrown:
			{
				//何か飛ばされてる感じを出してみる
				_thrownWork._thrownPassTime += Time.deltaTime;
				// Each frame the body is first put back at its rest local position, then placed
				// between the throw start and that rest point by the rate; rate 0.5 puts it
				// halfway. At rate 1 it stays at rest and the throw ends.
				float rate = _thrownWork._thrownPassTime / _thrownWork._thrownAllTime;	//1でおわる
				if( rate >= 1.0f ) {
					_thrownWork._bThrown = false;
					_thrownWork._parentBehavior = null;
					_thrownWork._parentTransform = null;
					//投げ終わったら高さ補正戻す
					_bodyTransform.localPosition = _bodyLocalPosition;
				} else {
					//流体運動なので、終了時付近では緩るやかに戻った感じなる
					_bodyTransform.localPosition = _bodyLocalPosition;
					Vector3	diff = _bodyTransform.position;
					Vector3	endTarget = _thrownWork._thrownStart + ( diff - _thrownWork._thrownStart ) * rate;
					_bodyTransform.position = endTarget;
				}
			}
			break;//ここから投げ影響下
		}
	}
	// 強制的に死に至らしめる
	public void forceDead()
	{
		// Sets HP to zero, clears status effects and re-enables animation, which also resumes
		// paused child particles.
		_param.hp = 0;
		_charaStatus.ResetStatus();
		charaAnimationEnable = true;
	}


	/// <summary>
	/// Movement settings for player command skills. The setters choose timed movement, timed
	/// waiting or speed-based movement, and store absolute values, so a negative time or speed
	/// counts as positive.
	/// </summary>
	internal class cPCommandParam {
		internal enum eMoveAxis {
			kXZ,
			kZ,
			kX,
		};

		internal bool			_bSavePos;
		internal Vector3		_savePos;
		internal bool			_bMoveTimeType;
		internal bool			_bWaitTimeType;
		internal float			_fMoveParam_speed;
		internal float			_fMoveParam_time;
		internal float			_fMovePassTime;
		internal bool			_bMoveJump;
		internal bool			_bMoveDirFix;
		internal List<CharaBehavior>	_listCharaList;
		internal int			_nHomingIndex;
		internal bool			_bPosHomingChara;
		internal CharaBehavior	_HomingChara;
		internal Vector3		_endPos;
		internal eMoveAxis		_moveAxis;
		internal Vector3		_HomingOffset;
		internal Vector3		_startPos;
		internal bool			_bForceFinish;
		internal void setSavePos( Vector3 pos ) {
			_bSavePos = true;
			_savePos = pos;
		}
		internal void setMoveTime( float time ) {
			_bMoveTimeType = true;
			_fMoveParam_time = Mathf.Abs( time );
		}
		internal void setWaitTime( float time ) {
			// A wait is a timed move with the wait flag also set.
			_bMoveTimeType = true;
			_bWaitTimeType = true;
			_fMoveParam_time = Mathf.Abs( time );
		}
		internal void setMoveSpeed( float speed ) {
			_bMoveTimeType = false;
			_fMoveParam_speed = Mathf.Abs( speed );
		}
		/// <summary>
		/// Unlike initialize, initializeSkill also clears the saved position, the character list,
		/// the homing index and the force-finish flag; both reset the axis to kXZ and set
		/// _bMoveDirFix.
		/// </summary>
		internal void initializeSkill() {
			_bSavePos = false;
			_savePos = Vector3.zero;
			_bMoveTimeType = false;
			_bWaitTimeType = false;
			_fMoveParam_speed = 0.0f;
			_moveAxis = eMoveAxis.kXZ;
			_listCharaList = null;
			_nHomingIndex = 0;
			_bPosHomingChara = false;
			_HomingChara = null;
			_endPos = Vector3.zero;
			_bForceFinish = false;
			_bMoveJump = false;
			_bMoveDirFix = true;
		}
		internal void initialize() {
			_bMoveTimeType = false;
			_bWaitTimeType = false;
			_fMoveParam_speed = 0.0f;
			_moveAxis = eMoveAxis.kXZ;
			_bPosHomingChara = false;
			_HomingChara = null;
			_endPos = Vector3.zero;
			_bMoveJump = false;
			_bMoveDirFix = true;
		}
	};



	// 初期化設定
	public void Awake() {
		// Runs before Initialize: sets the request flags, caches the transform, creates the status
		// gauge and makes the near-enemy list with room for 10 entries.
		_isMoveReq			= false;
		_isAvoidReq			= false;
		_isStateReq			= eCharaState.None;
		_fSpeedStateReq		= 1.0f;
		_isDownReq			= false;

		_transform			= transform;
		_statusGage			= InterfaceManager.CreateStatusGage();
		_nearEnemyList		= new List<chUtils.Pair<CharaBehavior, float>>( 10 );		// <目的物、距離>
		_nearAttackChara	= null;
		_nGeneration		= 0;		// 分裂世代
		_exBehavior			= null;
	}

	// パラメータ設定
	public void Initialize() {
		// Caches the managers; everything after this needs _param, _bodyTransform and _charaMat
		// already assigned.
		_playerManager			= PlayerManager.Get();
		_interfaceManager		= InterfaceManager.Get();
		_battleManager			= BattleManager.Get();
		_returnTarget			= _startPos;
		if (_isMoveReq) {
			_returnTarget		= _moveTarget;
		}

		// Saved once as the body's ground height; jumps add height to it and landing restores it.
		_fDefaultBodyY			= _bodyTransform.position.y;
		// Mana jewel only for own player characters: non-helpers, or helpers that are friends.
		_bDispJem				= (_type == eCharaType.PLAYER) && (!_param.isHelper || _param.isFriend);

		_attackTarget			= null;
		_damagedTarget			= null;
		_enemyTarget			= null;
		_enemyTargetSub			= null;
		_moveTargetJumpReq		= false;
		_enemyTargetJumpReq		= false;

		_charaStatus			= new CharaStatus( this );
		_param.charaStat		= _charaStatus;
		_behaviorArray			= new List<baseBehavior>(10);
		// The base behavior at index 0 is created here; AIClassSetup keeps it whenever the list is
		// rebuilt.
		_behaviorArray.Add( new baseBehavior(this) );
		AIClassSetup( _behaviorArray, _type, _param.moveType, _param.battleType );
		_bBoss					= false;
		float 	scaling			= 1.0f;
		// The gauge sits 2.8 times the original bounds radius above the body, capped at 4; radius
		// 1.0 gives 2.8 and radius 1.5 gives 4.0.
		Vector3	offset3D		= new Vector3( 0, Mathf.Min( _charaMat.GetOrgBoundsRadius() * 2.8f, 4.0f ), 0 );
		if( _type == eCharaType.ENEMY && _param.hpflag != 0 ) {
			scaling				= 1.5f;
			_bBoss				= true;
		}

		// The initial HP percentage is floored: 37 of 120 HP gives 30.83, shown as 30.
		_statusGage.Initialize(
			Mathf.FloorToInt(( 100.0f * ( _param.hp * _param.inv_hpMax ) )),
			_bodyTransform.position,
			offset3D,
			scaling,
			_type,
			_param.isHelper,
			_param.isFriend,
			_param.isSPHelper
		);
		if( _type == eCharaType.PLAYER ) {
			_marker				= gameObject.AddComponent<CharaMarker>();
		}

		// Rest scale, rest local position and collider radius are captured here, and throws,
		// scaling and jumps return to them. A SphereCollider must already be on the body, and the
		// Scope child is needed later by update_position_adjust and shadow images.
		_bodyLocalScale = _bodyTransform.localScale;
		_bodyLocalPosition = _bodyTransform.localPosition;
		SphereCollider	bodyCollider = _bodyTransform.GetComponent<SphereCollider>();
		_bodySphereColliderRadius = bodyCollider.radius;
		_sphereCollider = bodyCollider;
		_ScopeObject = _transform.FindChild( "Scope" );
	}

	// AI の設定
	public void AIClassSetup( List<baseBehavior> list, eCharaType ctype, MOVE_TYPE mtype, BATTLE_TYPE btype ) {

		// リストをクリア
		if( list.Count >= 1 ) {
			// Keeps only index 0, the base behavior, before adding the modes.
			baseBehavior	copy0 = list[0];
			list.Clear();
			list.Add( copy0 );
		}

		// 定義にそって
		foreach( sBehaviorMode bm in Constants._BehaviorModeArray ) {
			// Uses the first entry of Constants._BehaviorModeArray that matches the character,
			// move and battle types, adding one behavior per listed mode in order, so the mode
			// order sets priority.
			if( bm._charaType == ctype && bm._moveType == mtype && bm._battleType == btype ) {
				baseBehavior	copy_bb = null;
				foreach( eBehaviorMode mode in bm._modeArray ) {
					switch( mode ) {
						case eBehaviorMode.Skill:			copy_bb = new bhSkill( this );				break;
						case eBehaviorMode.MoveToTarget:	copy_bb = new bhMoveToTarget( this );		break;
						case eBehaviorMode.MoveToEnemy:		copy_bb = new bhMoveToEnemy( this );		break;
						case eBehaviorMode.MoveToPlayer:	copy_bb = new bhMoveToPlayer( this );		break;
						case eBehaviorMode.MoveAlone:		copy_bb = new bhMoveAlone( this );			break;
						case eBehaviorMode.MoveWrap:		copy_bb = new bhMoveWrap( this );			break;
						case eBehaviorMode.MoveAvoid:		copy_bb = new bhMoveAvoid( this );			break;
						case eBehaviorMode.MoveWeak:		copy_bb = new bhMoveWeak( this );			break;
						case eBehaviorMode.MoveGuard:		copy_bb = new bhMoveGuard( this );			break;
						case eBehaviorMode.Wait:			copy_bb = new bhWait( this );				break;
						case eBehaviorMode.AttackNear:		copy_bb = new bhAttackNear( this );			break;
						case eBehaviorMode.AttackLine:		copy_bb = new bhAttackLine( this );			break;
						case eBehaviorMode.AttackDragon:	copy_bb = new bhAttackDragon( this );		break;
						case eBehaviorMode.SearchLine:		copy_bb = new bhSearchLine( this );			break;
						case eBehaviorMode.SaveField:		copy_bb = new bhSaveField( this );			break;
						case eBehaviorMode.Heal:			copy_bb = new bhHeal( this );				break;
						case eBehaviorMode.Explosion:		copy_bb = new bhExplosion( this );			break;
						case eBehaviorMode.JumpAttack:		copy_bb = new bhJumpAttack( this );			break;
						case eBehaviorMode.JumpSkip:		copy_bb = new bhJumpSkip( this );			break;
						case eBehaviorMode.Mutate:			copy_bb = new bhMutate( this );				break;
						case eBehaviorMode.ManaBreak:		copy_bb = new bhManaBreak( this );			break;
						case eBehaviorMode.ExAttack:		copy_bb = new bhExAttack( this );			break;
						default:	break;
					}
					list.Add( copy_bb );
				}
				break;
			}
		}
		// With no matching entry only the base behavior is left; an error is logged and a Wait
		// behavior is added so the AI has something to run.
		if( list.Count == 1 ) {
			DebugUtils.LogError( name + ": **** BehaviorPattern Not Found ****" );
			list.Add( new bhWait( this ) );
		}

		// Setting the index to the list length means no behavior is active, so on the next
		// FixedUpdate every entry may claim it.
		_behaviorIndex			= list.Count;
		_behaviorTime			= 0.0f;
	}

	/// <summary>
	/// Converts world X to a 1.5-wide grid column. The int cast truncates toward zero, so one is
	/// subtracted for negative X: x = -0.75 gives (int)(-0.5) = 0, then -1, while x = 3.0 gives 2.
	/// </summary>
	public int GroundX() {
		int		rv = (int)( _transform.position.x / 1.5f );
		if( _transform.position.x < 0 ) { rv--; }
		return( rv );
	}
	/// <summary>
	/// No adjustment for negative Z; z = 2.9 gives 1.93, truncated to 1.
	/// </summary>
	public int GroundZ() {
		int		rv = (int)( _transform.position.z / 1.5f );
		return( rv );
	}

	// 初期化
	public virtual void Start() {
	}

	// 破壊
	void OnDestroy() {
		// Destroys the separately created gauge object, drops references, calls ClearBaseBehavior
		// on each behavior and empties the attacker list.
		if( _statusGage != null ) {
			Destroy( _statusGage.gameObject );
		}
		_param				= null;
		_anim				= null;
		_animState			= null;
		_marker				= null;
		_charaMat			= null;
		_statusGage			= null;
		_attackTarget		= null;
		_damagedTarget		= null;
		_enemyTarget		= null;
		_enemyTargetSub		= null;
		_charaStatus		= null;
		_CounterTarget		= null;
		if( _behaviorArray != null ) {
			foreach( baseBehavior bb in _behaviorArray ) {
				bb.ClearBaseBehavior();
			}
		}
		_behaviorArray		= null;
		_transform			= null;
		_bodyTransform		= null;
		_weaponTransform1	= null;
		_weaponTransform2	= null;
		_enemyInfo			= null;
		_nearEnemyList		= null;
		_nearAttackChara	= null;
		_playerManager		= null;
		_interfaceManager	= null;
		_battleManager		= null;
		for( LinkedListNode<cAttackedData> node  = _attackerList.First; node != null; ) {
			LinkedListNode<cAttackedData>	wait_node = node.Next;
			cAttackedData data = node.Value;
			data._attacker = null;
			_attackerList.Remove( node );
			node = wait_node;
		}
		_PreAbilityHuntTarget		= null;
		_AbilityHuntTarget			= null;
	}

	// 以降、処理内容
	// ----------------------------------------------------------------------------------------- //
	public virtual void FixedUpdate() {
		// Behavior (AI判定)
		BattleManager.eBattleSeq	battle_seq = _battleManager.GetBattleSequence();
		// During the battle, stop, steel guard, mutation, resurrection and being thrown freeze the
		// AI; outside the Battle sequence the AI runs even in those states.
		if( battle_seq == BattleManager.eBattleSeq.Battle && ( _charaStatus.isStop() || _charaStatus.isSteelGuard() || isMutating() || isResurrecting() || isThrown() ) ) {
			// 制動
		} else
		if( _exBehavior != null ) {
			// An exceptional behavior replaces the normal AI until its Execute returns true.
			if( _exBehavior.Execute() ) {
				_exBehavior = null;
			}
		} else {
			// Rebuilds the enemies in reach before any behavior is checked or run.
			UpdateNearEnemyList();
			// Only behaviors with a lower index than the active one are asked CheckEntry, and the
			// first that accepts takes over. With index 3 active, entries 0 to 2 may interrupt it
			// but 4 and later may not.
			for( int i = 0; i < _behaviorArray.Count; i++ ) {
				if( i < _behaviorIndex ) {
					bool	found = _behaviorArray[i].CheckEntry();
					if( found ) {
						SetBehaviorIndex(i);
						break;
					}
				} else {
					break;
				}
			}
			//エラーストップ
			if(_behaviorIndex >= _behaviorArray.Count){
				// Reports the case in which no behavior was active and none accepted entry.
				DebugUtils.Assert( ( _behaviorIndex < _behaviorArray.Count ), name + ": BehaviorIndex out of range " + _behaviorIndex + "/" + _behaviorArray.Count);
			}
			// When the active behavior reports it is done, the index goes to the list length so
			// every entry competes next frame.
			bool	rv = _behaviorArray[_behaviorIndex].Execute();
			if( rv ) {
				SetBehaviorIndex( _behaviorArray.Count );
			}
		}

		// 無敵時間更新
		if( isGutsInvincibility ) {
			// Counts down with the battle delta time; invincibility ends once the value is no
			// longer above zero.
			_fGutsInvincibilityTime -= BattleManager.GetDeltaTime();
		}

		// Parameter
		_charaStatus.UpdateParameter();
		// The counter cooldown runs only while no counter is pending or being executed.
		if( !_isCounterReq && !_isCounterAttack && _CounterRigorTime > 0.0f ) {
			_CounterRigorTime -= BattleManager.GetDeltaTime();
		}

		// 強制挙動
		if( _exBehavior == null ) {
			// The base behavior corrects the position each frame unless an exceptional behavior is
			// running.
			_behaviorArray[0].AdjustPosition();
		}

		// Cleared after all AI work; Attacked sets _damagedTarget again if a melee hit lands
		// before the next FixedUpdate.
		_damagedTarget		= null;
		_bNearBullet		= false;
		_fNearBulletLen		= 999.0f;
		// ズーム処理を入れると同時に、数値の調整行う
		update_position_adjust();
	}
	private	void update_position_adjust() {
		// While shrunk, enlarged or animating a status scale, the body is pulled 3 units from the
		// Scope child toward the camera. A child named target_00, if present, is placed 5 units
		// from Scope along the direction from target_00 to the camera.
		if( _charaStatus.isMinimum() || _charaStatus.isMaximum() || _charaStatus.isStatusScale ) {
			Vector3		ScopePos = _ScopeObject.position;
			Vector3		CameraPos = CameraManager.Get().transform.position;
			Vector3		v = ( CameraPos - ScopePos );
			Vector3		v2 = ( v.normalized ) * 3.0f;
			Vector3		newPos = ScopePos + v2;
			_bodyTransform.position = newPos;

			Transform	trans = _transform.FindChild( "target_00" );
			if( trans != null ) {
				Vector3		targetPos = trans.position;
				Vector3		v3 = ( CameraPos - targetPos );
				Vector3		v4 = ( v3.normalized ) * 5.0f;
				Vector3		newPos2 = ScopePos + v4;
				trans.position = newPos2;
			}
			// When the scale animation is heading back to (1,1,1), the body's local position moves
			// from where it is toward its rest position by the animation's progress; at half time
			// it covers half the remaining distance this frame.
			if( _charaStatus.isStatusScale ) {
				Vector3		w_end = _charaStatus.statusScale_work_end;
				if( w_end.x == 1.0f && w_end.y == 1.0f && w_end.z == 1.0f ) {
					float		rate = ( _charaStatus.statusScalePassTime / _charaStatus.statusScaleAllTime );
					Vector3		start = _bodyTransform.localPosition;
					Vector3		end = start + ( _bodyLocalPosition - start ) * rate;
					_bodyTransform.localPosition = end;
				}
			}
		}
	}

	// UI のみ処理
	public void Update() {
		// StatusGage
		if( _statusGage != null ) {
			// During scaling the gauge height also multiplies by this object's Y scale: radius 1.0
			// at scale 1.2 gives 3.36. After the scale animation ends at normal size it returns to
			// the unscaled height.
			if( _charaStatus.isMinimum() || _charaStatus.isMaximum() || _charaStatus.isStatusScale ) {
				float		localScaleY = _transform.localScale.y;
				Vector3		offset3D = new Vector3( 0, Mathf.Min( _charaMat.GetOrgBoundsRadius() * 2.8f * localScaleY, 4.0f ), 0 );
				_statusGage.offset3D = offset3D;
			}
			if( !_charaStatus.isMinimum() && !_charaStatus.isMaximum() && _charaStatus.isStatusScaleAnimEnd ) {
				Vector3		offset3D = new Vector3( 0, Mathf.Min( _charaMat.GetOrgBoundsRadius() * 2.8f, 4.0f ), 0 );
				_statusGage.offset3D = offset3D;
			}
			// The gauge is hidden while parachuting.
			bool isVisibleGage = ( isParachuting() ? false : true );
			_statusGage.UpdatePosition( 
				_bodyTransform.position,
				_index,
				isVisibleGage
				);
			
			_statusGage.SetHPGage(
					Mathf.FloorToInt(( 100.0f * ( _param.hp * _param.inv_hpMax ) ))
					);
			bool	isSilencing = _charaStatus.isSilent();
			if( _bDispJem ) {
				// The jewel is active only while alive, with enough mana for this character, not
				// silenced, not in steel guard, not in the Skill state and not in a skill action.
				bool	useActive = false;
				if( IsAlive() ) {
					useActive = _interfaceManager.GetManaGagePanel().IsExistEnoughMana(this);
					useActive = useActive && !isSilencing;
					useActive = useActive && !_charaStatus.isSteelGuard();
					useActive = useActive && !( GetState() == eCharaState.Skill );
					useActive = useActive && !isSkillAction;
				}
				_statusGage.SetSPJem(
					Constants.GetJobMana( _param.jobType ),
					useActive,
					_playerManager.GetSkillChainTime( this )
					);
			}
			_statusGage.SetSilent2D( isSilencing );
			bool	isPowerUp = _param.isHitNormalPowerup();
			_statusGage.enableOtherIcon( isPowerUp );
			// The power-up icon blinks when its longest remaining time is under 3 s.
			if( isPowerUp ) {
				float	left_time = _param.getHitNormalLongestTime();
				if( left_time < 3.0f ) {
					_statusGage.setOtherIconBlink( true );
				} else {
					_statusGage.setOtherIconBlink( false );
				}
			} else {
				_statusGage.setOtherIconBlink( false );
			}
		}
		// While paused only the gauge is refreshed; every timer and effect below stops.
		if( _battleManager.IsPause() ) {
			return;
		}

		float		deltaTime = Time.deltaTime;

		_charaStatus.UpdateParameterFrame();
		_param.UpdateParam();

		// 変身
		if( isMutating() ) {
			updateMutate();
		}
		//ジャンプ
		if( isJump() ) {
			updateJump();
		}
		// 死亡状態から復活
		if( isResurrecting() ) {
			updateResurrect();
		}

		// 無敵時間中の点滅
		if( isGutsInvincibility ) {
			// Invincibility flips visibility every frame; the previous-frame flag shows the
			// character again right after it ends.
			SetVisibleForce( !_isVisible );
		} else if( isPreGutsInvincibility ) {
			// 前回無敵中で、無敵じゃなくなったら表示に戻す
			if( !_isVisible ) {
				SetVisibleForce( true );
			}
		}
		isPreGutsInvincibility = isGutsInvincibility;

		//投げられキャラ判定
		if( isThrown() ) {
			updateThrown();
		}

		// 攻撃してきた
		for( LinkedListNode<cAttackedData> node  = _attackerList.First; node != null; ) {
			LinkedListNode<cAttackedData>	wait_node = node.Next;
			cAttackedData data = node.Value;
			data._time += deltaTime;
			if( data._attacker == null ||
				data._time >= ( data._attacker._actionTimeSetValue + 1.0f ) ||
				!data._attacker.IsAlive()
			) {
				data._attacker = null;
				_attackerList.Remove( node );
			}
			node = wait_node;
		}
	}
	// 残像更新
	private void LateUpdate() {
		update_ShadowImage();
	}


	//
	// 行動系
	//-----------------------------------------------------------------------------------

	// 各キャラの状態設定
	private void SetBehaviorIndex(int index) {
		// Leaving a running behavior above index 0 calls Terminate when moving to none (the list
		// length) and Interrupted otherwise, then finishTask; index 0 is not terminated this way.
		if( 0 < _behaviorIndex && _behaviorIndex < _behaviorArray.Count ) {
			baseBehavior	bb = _behaviorArray[_behaviorIndex];
			if( index == _behaviorArray.Count ) {
				bb.Terminate();
			} else {
				bb.Interrupted();
			}
			bb.finishTask();
		}

		// A pending counter is cancelled when a running behavior is replaced by anything except
		// index 0.
		if( _isCounterReq && 0 < _behaviorIndex && _behaviorIndex < _behaviorArray.Count && index != 0 ) {
			_isCounterReq = false;
			_CounterTarget = null;
		}

		// Moving to Wait, AttackNear or JumpAttack keeps the attack target, as does moving to
		// none; any other mode clears it.
		if( _attackTarget != null && index < _behaviorArray.Count ) {
			eBehaviorMode	mode = _behaviorArray[index].mode;
			if( mode != eBehaviorMode.Wait && mode != eBehaviorMode.AttackNear && mode != eBehaviorMode.JumpAttack ) {
				_attackTarget = null;
			}
		}

		_behaviorIndex = index;
		// _behaviorTime records the battle time of the switch.
		_behaviorTime = _battleManager.GetBattleTime();

		if( _behaviorIndex >= 0 && _behaviorIndex < _behaviorArray.Count ) {
			_behaviorArray[_behaviorIndex].startTask();
		}
	}

	// 攻撃範囲内の敵リストを更新
	private void UpdateNearEnemyList() {
		// Rebuilds the list of opponents in attack reach. Null, inactive, dead or parachuting
		// opponents, those outside the ground's X bounds, and those more than _NoSearchHeight
		// apart in jump height are skipped.
		_nearEnemyList.Clear();
		eCharaType	charaType = (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<CharaBehavior>	list = _battleManager.GetAllCharaList( charaType );
		float		atkRadius = _param.attackRadius * _param.statusAtkRadius;
		Vector3		baseObjectPos = _transform.position;
		float		baseJumpHeight = JumpHeight;

		foreach( CharaBehavior chara in list ) {
			if( chara == null ) {
				continue;
			}
			Vector3			target_pos = chara._transform.position;
			if( !chara._isActive ) {
				continue;
			}
			if( !chara.IsAlive() ) {
				continue;
			}
			if( chara.isParachuting() ) {
				continue;
			}
			if( !GroundManager.isInboundX( target_pos ) ) {
				continue;
			}

			float		targetJumpHeight = chara.JumpHeight;
			float		checkJumpHeight = baseJumpHeight - targetJumpHeight;
			if( checkJumpHeight > _NoSearchHeight || checkJumpHeight < -_NoSearchHeight ) {
				continue;
			}
			float		bodyRadius = chara._param.bodyRadius;
			float		atkRadius2 = atkRadius + bodyRadius;
			Vector2		diff = new Vector2(target_pos.x - baseObjectPos.x, target_pos.z - baseObjectPos.z);
			// Rejects positive offsets larger than the reach; the magnitude test decides the rest.
			// With attackRadius 2, status rate 1 and a target body radius 0.5, the reach is 2.5;
			// an offset of (1.5, 1.0) has length 1.80, so the target is stored with distance 1.30.
			if( diff.x > atkRadius2 || diff.y > atkRadius2 ) {
				continue;
			}
			float		diffMagnitude = diff.magnitude;
			if( diffMagnitude < atkRadius2 ) {
				_nearEnemyList.Add( new chUtils.Pair<CharaBehavior, float>( chara, diffMagnitude - bodyRadius ) );
			}
		}

		// 最も近くにいる敵を取得
		if( _nearEnemyList.Count > 0 ) {
			// 距離が近い順にソート
			_nearEnemyList.Sort( StaticCharaUtils.CompareFindListInstance );
			// The closest enemy counts as in contact only within 60% of the attack radius;
			// GetNearEnemy() returns it.
			_nearAttackChara = GetNearEnemy( null, 0.6f );
		} else {
			_nearAttackChara = null;
		}
	}

	// 例外動作設定
	public baseBehavior SetExBehaviorMode(eBehaviorMode mode) {
		// Only the three listed modes create an exceptional behavior; any other mode leaves
		// _exBehavior as it was and returns it.
		switch( mode ) {
		case eBehaviorMode.exAppearRight:	_exBehavior = new exAppearRight(this);	break;
		case eBehaviorMode.exResult:		_exBehavior = new exResult(this);		break;
		case eBehaviorMode.exRunAway:		_exBehavior = new exRunAway(this);		break;
		}
		return _exBehavior;
	}

	// 現在の行動モード取得
	public eBehaviorMode GetBehaviorMode() {
		// MAX stands for no behavior, when the list is missing or none is active.
		if( _behaviorArray == null ) {
			return( eBehaviorMode.MAX );
		}
		if( _behaviorIndex >= _behaviorArray.Count ) {
			return( eBehaviorMode.MAX );
		}
		return _behaviorArray[_behaviorIndex].mode;
	}

	// 現在状態取得
	public eCharaState GetState() {
		return _state;
	}

	// 生存確認
	public bool IsAlive() {
		// Alive means HP above zero; HP is not clamped here, so negative HP also counts as dead.
		if( _param.hp <= 0 ) {
			return false;
		}
		return true;
	}

	// 強制状態設定
	public void reqState( eCharaState state ) {
		// reqState asks for speed 1.0 and reqStateSpeed for a given speed; both only store the
		// request for readers of isStateReq and SpeedStateReq.
		_isStateReq			= state;
		_fSpeedStateReq		= 1.0f;
	}
	public void reqStateSpeed( eCharaState state, float speed ) {
		_isStateReq			= state;
		_fSpeedStateReq		= speed;
	}
	
	//指定したスキル状態に最初に入れるモーションを返してね
	static private eCharaMotionState getFirstMotionState( eCharaState state ) {
		// Maps a state to the motion it starts with; states not listed map to MotionNone.
		eCharaMotionState	rv = eCharaMotionState.MotionNone;
		switch(state)
		{
		case eCharaState.None:			rv = eCharaMotionState.MotionNone;			break;
		case eCharaState.Walk:			rv = eCharaMotionState.MotionWalk;			break;
		case eCharaState.Wait:			rv = eCharaMotionState.MotionWait;			break;
		case eCharaState.Attack:		rv = eCharaMotionState.MotionAttack;		break;
		case eCharaState.SpAttack:		rv = eCharaMotionState.MotionSpAttack;		break;
		case eCharaState.Shot:			rv = eCharaMotionState.MotionShot;			break;
		case eCharaState.SpShot:		rv = eCharaMotionState.MotionSpShot;		break;
		case eCharaState.Guard:			rv = eCharaMotionState.MotionGuard;			break;
		case eCharaState.Stun:			rv = eCharaMotionState.MotionStun;			break;
		case eCharaState.ColliHit:		rv = eCharaMotionState.MotionColliHit;		break;
		case eCharaState.DamageS:		rv = eCharaMotionState.MotionDamageS;		break;
		case eCharaState.DamageL:		rv = eCharaMotionState.MotionDamageL;		break;
		case eCharaState.Dead:			rv = eCharaMotionState.MotionDead;			break;
		case eCharaState.Win:			rv = eCharaMotionState.MotionWin;			break;
		case eCharaState.Skill:			rv = eCharaMotionState.MotionSkill;			break;
		case eCharaState.Extra:			rv = eCharaMotionState.MotionExtra;			break;
		case eCharaState.SkillAccumulate:	rv = eCharaMotionState.MotionSkillAccumulate;		break;
		}
		return(rv);
	}
	
	// 警告HPか
	public bool isWarnLife() {
		bool	rv = false;
		// Low HP means at most 20% of the maximum: 200 of 1000 gives 0.2 and counts, 201 does not.
		if( _param.hp * _param.inv_hpMax <= _HitFarAttackHeight ) {
			rv = true;
		}
		return( rv );
	}

	// 状態設定
	public void SetState( eCharaState next_state ) {
		SetState( next_state, 0, 1.0f );
	}
	
	public void SetState( eCharaState next_state, int layer, float weight ) {
		if( _anim == null ) {
			DebugUtils.LogError( "[CharaBehavior:" + name + " Animation Instance is NULL" );
			return;
		}

		// モーション
		eCharaMotionState	motion = getFirstMotionState( next_state );
		// Players at low HP use the warn variants: Wait plays MotionWaitWarn and None plays
		// MotionWalkWarn.
		if( _type == eCharaType.PLAYER ) {
			if( next_state == eCharaState.Wait || next_state == eCharaState.None ) {
				if( isWarnLife() ) {
					if( next_state == eCharaState.Wait ) {
						motion = eCharaMotionState.MotionWaitWarn;
					} else
					if( next_state == eCharaState.None ) {
						motion = eCharaMotionState.MotionWalkWarn;
					}
				}
			}
		}

		_charaMotionEvent.resetParameter();
		// The motion enum's name is used as the clip name, so each eCharaMotionState must match a
		// clip on the Animation. If no clip is found, nothing changes, including _state.
		_animState = _anim[ motion.ToString() ];
		if( _animState != null ) {
			_animState.layer = layer;
			_animState.weight = weight;
			if( next_state == eCharaState.Guard ) {
				_animState.speed = 2.0f;	// 速度ガード倍倍速
			} else {
				_animState.speed = 1.0f;
			}
			_anim.animatePhysics = _animPhisics;
			switch( next_state ) {
				case eCharaState.Walk:
					// Walk keeps the clip's current time and cross-fades; Wait, Attack, Shot and
					// Win restart from the beginning.
					_anim.CrossFade( motion.ToString() );
					WeaponReset( _weaponTransform1, 0.3f );
					WeaponReset( _weaponTransform2, 0.3f );
				break;

				case eCharaState.Wait:
				case eCharaState.Attack:
				case eCharaState.Shot:
				case eCharaState.Win:
					_animState.time = 0.0f;
					_anim.CrossFade( motion.ToString() );
					WeaponReset( _weaponTransform1, 0.3f );
					WeaponReset( _weaponTransform2, 0.3f );
				break;

				case eCharaState.Stun:
					_animState.time = 0.0f;
					// Stun fades over 0.5 s and resets the weapon scale over time.
					_anim.CrossFade( motion.ToString(), 0.5f );
					WeaponReset( _weaponTransform1, 0.5f );
					WeaponReset( _weaponTransform2, 0.5f );
				break;
				
				case eCharaState.Guard:
				case eCharaState.ColliHit:
				case eCharaState.DamageS:
				case eCharaState.DamageL:
				case eCharaState.Dead:
					_animState.time = 0.0f;
					// Hit, guard and death motions snap with Play at full weight and cross-fade
					// over 0.5 s when blended; weapons reset at once.
					if( weight >= 1.0f ) {
						_anim.Play( motion.ToString() );
					} else {
						_anim.CrossFade( motion.ToString(), 0.5f );
					}
					WeaponReset( _weaponTransform1, 0.0f );
					WeaponReset( _weaponTransform2, 0.0f );
				break;

				default:
				case eCharaState.Skill:
					_animState.time = 0.0f;
					if( weight >= 1.0f ) {
						_anim.Play( motion.ToString() );
					} else {
						_anim.CrossFade( motion.ToString(), 0.5f );
					}
					WeaponReset( _weaponTransform1, 0.0f );
					WeaponReset( _weaponTransform2, 0.0f );
				break;
			}
			_state = next_state;
			_motionState = motion;
			// Entering None sets both walk clips' speed to the current move rate; a rate of 1.2
			// plays them 20% faster.
			if( next_state == eCharaState.None ) {
				_charaStatus._walkRate = _charaStatus.calcMoveRate();
				_anim[ eCharaMotionState.MotionWalk.ToString() ].speed = _charaStatus._walkRate;
				_anim[ eCharaMotionState.MotionWalkWarn.ToString() ].speed = _charaStatus._walkRate;
			}
		}
	}
	public void SetState( eCharaState type, int layer, float weight, float time_rate ) {
		SetState( type, layer, weight );
		// Starts the clip at a fraction of its length; 0.5 of a 1.2 s clip starts at 0.6 s, and
		// 1.0 starts at the end.
		float	time = _animState.length * time_rate;
		_animState.time = time;
	}
	public void SetState( eCharaState type, int layer, float weight, float time_rate, float speed_rate ) {
		SetState( type, layer, weight, time_rate );
		_animState.speed = speed_rate;
	}
	public void SetStateSpeed( eCharaState type, float speed_rate ) {
		SetState( type );
		_animState.speed = speed_rate;
	}

	//状態再生チェック(現在の状態が指定と異なればtrue、等しければそのモーションの再生中判定)
	public bool isStatePlaying( eCharaState state ) {
		// Returns true when the current state differs; when it is the same, returns whether that
		// state's first motion is still playing.
		bool	rv = ( _state == state ) ? false : true;
		if( !rv ) {
			///指定した状態の再生 中判定 を反映する
			eCharaMotionState	motion = getFirstMotionState( state );
			switch(state)
			{
			case eCharaState.None:
			case eCharaState.Walk:
			case eCharaState.Wait:
			case eCharaState.Attack:
			case eCharaState.SpAttack:
			case eCharaState.Shot:
			case eCharaState.SpShot:
			case eCharaState.Guard:
			case eCharaState.Stun:
			case eCharaState.ColliHit:
			case eCharaState.DamageS:
			case eCharaState.DamageL:
			case eCharaState.Dead:
			case eCharaState.Win:
			case eCharaState.Skill:
			case eCharaState.SkillAccumulate:
			case eCharaState.Extra:
				rv = _anim.IsPlaying(
					motion.ToString()
				);
				break;
			}
		}
		return rv;
	}
	
	// 特定モーション状態チェック
	public bool isMotionPlaying( string name ) {
		bool	rv = _anim.IsPlaying(
			name
		);
		return rv;
	}

	// 状態設定(モーション)
	public void SetMotionState( eCharaMotionState next_motion, int layer, float weight, float time_rate, float speed_rate, bool bCross ) {
		// Plays a motion without changing _state; only _motionState is updated, and weapon scale
		// resets at once.
		_charaMotionEvent.resetParameter();
		_animState = _anim[ next_motion.ToString() ];
		float	time = _animState.length * time_rate;
		_animState.time = time;
		_animState.layer = layer;
		_animState.weight = weight;
		_animState.speed = speed_rate;
		_anim.animatePhysics = _animPhisics;
		if( bCross ) {
			_anim.CrossFade( next_motion.ToString(), 0.5f );
		} else {
			_anim.Play(next_motion.ToString());
		}
		WeaponReset( _weaponTransform1, 0.0f );
		WeaponReset( _weaponTransform2, 0.0f );
		_motionState = next_motion;
	}
	public void SetMotionStateSpeed( eCharaMotionState next_motion, float speed_rate, bool bCross ) {
		SetMotionState( next_motion, 0, 1.0f, 0.0f, speed_rate, bCross );
	}
	
	// 表示リセット
	private void WeaponReset( Transform targetTransform, float time ) {
		// A time of 0 or less snaps the weapon parent's scale to one; any positive time hands the
		// reset to a MotionUtil over 0.5 s, adding the component if missing.
		if( targetTransform != null ) {
			Transform	parent = targetTransform.parent;
			if( time <= 0.0f ) {
				parent.localScale = Vector3.one;
			} else {
				MotionUtil	mu = parent.GetComponent<MotionUtil>();
				if( mu == null ) {
					mu = parent.gameObject.AddComponent<MotionUtil>();
				}
				mu.Initialize( MotionUtil.eUtilMode.ResetScale, 0.5f );
			}
		}
	}
	
	/**
	 * 指定アニメーションをセットする
	 * @param animName アニメーション名
	 * @param fadeTime フェードタイム,  0 or 負値なら, フェードしない
	 */
	public void SetExtraState(string animName, float fadeTime)
	{
		// Plays a clip by name and sets the state to None, so state-based checks no longer see the
		// previous state.
		if( _anim == null ) {
			DebugUtils.LogError( "[CharaBehavior:" + name + " Animation Instance is NULL" );
			return;
		}

		_charaMotionEvent.resetParameter();
		_animState = _anim[animName];
		_animState.time = 0.0f;
		_anim.animatePhysics = _animPhisics;

		if(fadeTime <= 0.0f)
			_anim.Play(animName);
		else
			_anim.CrossFade(animName, fadeTime);

		_state = eCharaState.None;
	}

	//スキルフィジカル設定
	public void SetPlayPhysics( bool isPhisics ) {
		_animPhisics = isPhisics;
		_anim.animatePhysics = _animPhisics;
	}

	// 出現
	public void SetActive( bool bActive ) {
		// Forces the material visible first, then toggles the object and the gauge together.
		_isActive = bActive;
		SetVisible(true);
		gameObject.SetActive(bActive);
		if( _statusGage ) {
			_statusGage.SetActive(bActive);
		}
	}

	// 表示On/Off
	public void SetVisible( bool bVisible ) {
		// Both setters skip the material call when the flag already matches; SetVisibleForce calls
		// CharaMaterial.SetVisibleForce instead.
		if( _isVisible != bVisible ) {
			_isVisible = bVisible;
			_charaMat.SetVisible(_isVisible);
		}
	}
	public void SetVisibleForce( bool bVisible ) {
		if( _isVisible != bVisible ) {
			_isVisible = bVisible;
			_charaMat.SetVisibleForce( _isVisible );
		}
	}
	//==============================================================================//

	// 移動処理（基本）
	public void MoveCore(Vector3 vec) {
		// Applies a movement step after clamping it. Unless walls are ignored, the left edge stops
		// leftward steps and players cannot pass the right edge. In the tutorial, enemies are
		// capped at (groundWidth - 0.5) × 1.5. Z is clamped to the ground rectangle in every case.
		Vector3		realPos = _transform.position + vec;
		Rect		rect = GroundManager.GetInboundRect();

		if( !_charaStatus._pushedIgnoreWall ) {
			if( vec.x < 0 && realPos.x < rect.x ) {
				realPos.x = rect.x;
			}
			if( _type == eCharaType.PLAYER && realPos.x > ( rect.x + rect.width ) ) {
				realPos.x = rect.x + rect.width;
			}
		}

		//チュートリアル時は移動端判定を更に短くする
		if( SequenceManager.IsTutorial() && _type == eCharaType.ENEMY ) {
			realPos.x = Mathf.Min( realPos.x, ( GroundManager.groundWidth - 0.5f) * 1.5f ); //1.5f がスケール値
		}

		realPos.z = Mathf.Clamp( realPos.z, rect.y, ( rect.y + rect.height ) );

		_charaStatus._wallContact = false;
		List<Transform>	lt = _battleManager.getWallTransform();
		foreach( Transform t in lt ) {
			if( t == null ) {
				continue;
			}
			Vector3		wallPos = t.position;
			float		wallOffset = 0.3f;
			// Each wall blocks a square of half-width 0.3 plus this body's radius: 0.3 + 0.5 × 1.0
			// = 0.8.
			float		checkRadius = wallOffset + _param.bodyRadius * _param.statusBodyRadius;
			// Inside a wall's square, a step toward the wall on one axis is cancelled only if the
			// character already overlaps the wall on the other axis, so it can still slide along
			// the free axis. With walls ignored nothing is cancelled, but contact is still
			// flagged.
			if( Mathf.Abs( wallPos.x - realPos.x ) <= checkRadius && Mathf.Abs( wallPos.z - realPos.z ) <= checkRadius ) {
				// 制止時に、壁を回避するための軸移動を許可
				if( !_charaStatus._pushedIgnoreWall ) {
					// 壁と同じ方向に進むとき 偏差を0にもどす(ブロックの前、後ろに移動可能になる)
					if( ( ( wallPos.z - realPos.z ) > 0.0f && ( vec.z > 0.0f ) ) ||
						( ( wallPos.z - realPos.z ) < 0.0f && ( vec.z < 0.0f ) ) ) {
						// かつ、移動分が重なってないとき。最初は回避できるようにする
						if( Mathf.Abs( wallPos.x - _transform.position.x ) <= checkRadius ) {
							realPos.z = _transform.position.z;		// みため重なっているので補正
						}
					}
					if( ( ( wallPos.x - realPos.x) > 0.0f && (vec.x > 0.0f ) ) ||
						( ( wallPos.x - realPos.x ) < 0.0f && ( vec.x < 0.0f ) ) ) {
						if( Mathf.Abs( wallPos.z - _transform.position.z ) <= checkRadius ) {
							realPos.x = _transform.position.x;		// みため重なっているので補正
						}
					}
				}
				_charaStatus._wallContact = true;
			}
		}
		_transform.position = realPos;
	}

	// 座標強制設定
	public float MoveTo( Vector3 target, bool force ) {
		// Effective speed is the base move speed times the walk rate, both support moves, the
		// ability move rate and the status move rate.
		float speed = _param.moveSpeed;
		speed *= _charaStatus._walkRate * _charaStatus.GetSupportMove() * _charaStatus.GetSupportMove2() * _param.getAbilityMoveRate() * _param.statusMov;
		float r = MoveTo_Speed( target, force, speed, true );
		return r;
	}
	
	// 座標強制設定を移動速度指定可能に
	internal float MoveTo_Speed( Vector3 target, bool force, float speed, bool bDir ) {
		// Moves at most speed × delta time toward target and returns the distance left: 2.0 away
		// at speed 3 with delta 0.02 moves 0.06 and returns 1.94. Within one step, or with force,
		// it moves the whole way and returns 0; a zero or negative step moves nothing and returns
		// the full distance.
		Vector3		dir = target - _transform.position;
		float		keepLength = speed * BattleManager.GetDeltaTime();
		if( bDir && keepLength > 0 ) {
			// Facing changes only when the X offset exceeds 0.1; a negative offset selects the
			// PLAYER facing.
			if( Mathf.Abs( dir.x ) > 0.1f ) {
				_charaMat.SetDirection( ( dir.x < 0 ) ? eCharaType.PLAYER : eCharaType.ENEMY );
			}
		}
		//移動量を加算して
		float length = dir.magnitude;
		if( keepLength <= 0.0f ) {
			//加算処理をしない。
			return( length );
		}
		if( length < keepLength || force ) {
			//この定義は、直で指定する位置を与えて移動しているので、停止判定も外部でやる必要がある
			MoveCore( dir );
			return( 0.0f );
		}
		//移動を算出して
		MoveCore( dir / length * keepLength );
		return( length - keepLength );
	}
	//
	// 目標座標 + 目標目的物
	public void RequestMoveTarget( Vector3 pos, bool force, bool jump ) {
		// Requesting a position clears any enemy target; avoidance is requested when enemies were
		// in reach at the last search, and force zeroes the walk and return timers.
		_isMoveReq = true;
		_moveTarget = pos;

		_moveTargetJumpReq = jump;
		_isAvoidReq = ( _nearEnemyList.Count > 0 ) ? true : false;

		_enemyTarget = null;
		_enemyTargetSub = null;
		_enemyTargetJumpReq = false;

		if( force ) {
			_walkTime = 0.0f;
			_returnTime = 0.0f;
		}
	}
	public void RequestEnemyTarget( CharaBehavior target, bool force, bool jump ) {
		// Requesting an enemy clears the move request; force zeroes the timers as in
		// RequestMoveTarget.
		_enemyTarget = target;
		_enemyTargetSub = target;

		_isMoveReq = false;
		_moveTargetJumpReq = false;
		_enemyTargetJumpReq = jump;

		if( force ) {
			_walkTime = 0.0f;
			_returnTime = 0.0f;
		}
	}

	// アクション時間リセット
	public void ResetActionTime( float rate ) {
		// The next action is allowed attackSpeed × rate seconds from now (1.5 × 0.5 = 0.75), and
		// walking waits for the same time.
		_actionTimeSetValue = _param.attackSpeed * rate;
		_actionTime = _battleManager.GetBattleTime() + _actionTimeSetValue;
		_walkTime = _actionTime;
	}
	public void SetActionTime( float time ) {
		_actionTimeSetValue = time;
		_actionTime = _battleManager.GetBattleTime() + _actionTimeSetValue;
		_walkTime = _actionTime;
	}
	public void subActionTime( float time ) {
		// Moves both the length and the deadline earlier by time, keeping walk time equal to the
		// action deadline.
		_actionTimeSetValue	-= time;
		_actionTime			-= time;
		_walkTime			= _actionTime;
	}
	
	// 移動時間リセット
	public void ResetReturnTime() {
		_returnTime = _battleManager.GetBattleTime() + 1.0f;	//1.0秒間移動戻りを止める
	}

	// 接敵検出
	public CharaBehavior GetNearEnemy() {
		return _nearAttackChara;
	}
	//
	// 指定「攻撃倍率」×半径、近い敵
	public CharaBehavior GetNearEnemy( CharaBehavior target, float nearRate ) {
		// Returns the first entry, in list order, within attackRadius × status rate × nearRate
		// that matches target (any when null) and is within the jump height limit. With radius 2.5
		// and nearRate 0.6, lengths up to 1.5 are accepted.
		CharaBehavior	rv = null;
		float			atkRadius = _param.attackRadius * _param.statusAtkRadius;
		float			baseJumpHeight = JumpHeight;
		foreach( chUtils.Pair<CharaBehavior, float> pair in _nearEnemyList ) {
			if( pair.Chara == null ) {
				continue;
			}
			if( pair.Length > atkRadius * nearRate ) {
				continue;
			}
			if( target != null && target != pair.Chara ) {
				continue;
			}
			float		targetJumpHeight = pair.Chara.JumpHeight;
			float		checkJumpHeight = baseJumpHeight - targetJumpHeight;
			if( checkJumpHeight > _NoSearchHeight || checkJumpHeight < -_NoSearchHeight ) {
				continue;
			}
			rv = pair.Chara;
			break;
		}
		return rv;
	}
	//-----------------------------------------------------------------------------------
	// ダメージ演出
	public void EffectDamage(int damage, float dmgRate, float dmgRate2, eDamageType damageType, CharaBehavior attacker, long attackFlag, int curse_damage, long FlagDefense_DamageAttackFlag, int FlagDefense_DamageValue) {
		// Shows a hit: a hit effect for critical and skill damage, the damage flash unless
		// guarded, countered or missed, a floating number styled by the defense results and rates,
		// status messages, and a sound effect.
		Vector3		effectPos = _transform.position + GroundManager.GetOffsetEffect();
		Vector3		effectScale = _bodyLocalScale;
		// ダメージ表示
		if( damageType == eDamageType.Critical || damageType == eDamageType.Skill ) {
			// Ice is checked before fire, so a flag carrying both shows the ice effect.
			string	effectName = "Prefab/BtEffect_HT_Normal_Nml";
			if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ICE ) ) {
				effectName = "Prefab/BtEffect_HT_Normal_Ice";
			} else
			if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.FIRE ) ) {
				effectName = "Prefab/BtEffect_HT_Normal_Fire";
			}
			Transform	effect_transform = BattleEffectManager.Get().SetParticleSystem(
				false,
				effectName,
				effectPos,
				effectScale
				);
			effect_transform.parent = _transform;
		}
		bool		isPoisonDamage = Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISPOISON ) || Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISCRACKUP );
		if( damageType != eDamageType.Guard && damageType != eDamageType.Counter && damageType != eDamageType.Miss ) {
			_charaMat.SetDamage( isPoisonDamage );		
		}
		if( _statusGage != null ) {
			Color			color = new Color( Color.white.r, Color.white.g, Color.white.b, Color.white.a );
			TxtDamage.eMoveType	moveType = TxtDamage.eMoveType.Normal;
			TxtDamage.eIconType	iconType = TxtDamage.eIconType.None;
			//受けたダメージの攻撃属性を表示、敵から受けないかぎりはダメージに表示するのは自分の与ダメージの属性
			if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.ICE ) ) {
				iconType = TxtDamage.eIconType.Ice;
			} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.FIRE ) ) {
				iconType = TxtDamage.eIconType.Fire;
			} else if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ICE ) ) {
				iconType = TxtDamage.eIconType.Ice;
			} else if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.FIRE ) ) {
				iconType = TxtDamage.eIconType.Fire;
			}
			// 数字の色
			if( FlagDefense_DamageAttackFlag != 0L && FlagDefense_DamageValue < 0 ) {
				color = Color.blue;
			} else if( FlagDefense_DamageAttackFlag != 0L && FlagDefense_DamageValue > 0 ) {
				color = Color.red;
			} else if( isPoisonDamage ) {
				// 毒と封印は紫になる
				color = new Color( 1.0f, 0.0f, 1.0f, 1.0f );
			} else if( dmgRate > 1.0f ) {
				color = Color.red;
			} else if( dmgRate < 1.0f ) {
				color = Color.blue;
			}
			// 数字の動き
			if( FlagDefense_DamageAttackFlag != 0L && FlagDefense_DamageValue < 0 ) {
				moveType = TxtDamage.eMoveType.Protect;
			} else if( FlagDefense_DamageAttackFlag != 0L && FlagDefense_DamageValue > 0 ) {
				moveType = TxtDamage.eMoveType.Weak;
			} else if( damageType == eDamageType.Guard ) {
				moveType = TxtDamage.eMoveType.Protect;
			} else if( dmgRate > 1.0f ) {
				moveType = TxtDamage.eMoveType.Weak;
			} else if( dmgRate < 1.0f ) {
				moveType = TxtDamage.eMoveType.Protect;
			} else if( damageType == eDamageType.Critical ) {
				moveType = TxtDamage.eMoveType.Weak;
			} else if( damageType == eDamageType.Skill ) {
				moveType = TxtDamage.eMoveType.Weak;
			} else if( dmgRate2 < 1.0f ) {
				moveType = TxtDamage.eMoveType.Protect;
			}
			// Critical and Miss put a status message on the attacker's gauge; Guard plays a shield
			// effect parented to this character.
			if( damageType == eDamageType.Critical ) {
				if( attacker != null ) {
					attacker._statusGage.SetResultStatus( StatusMessage.eStatusType.Critical, false );
				}
			} else if( damageType == eDamageType.Guard ) {
				Transform	effect_transform = BattleEffectManager.Get().SetParticleSystem(
					false,
					"Prefab/BtEffect_HT_StatusGuard",
					effectPos,
					effectScale
					);
				effect_transform.parent = _transform;
			} else if( damageType == eDamageType.Miss ) {
				if( attacker != null ) {
					attacker._statusGage.SetResultStatus( StatusMessage.eStatusType.Miss, false );
				}
			}
			//食らった側(攻撃された側)が被った呪いをダメージ側に
			if (curse_damage > 0)
			{
				color = new Color( 0.6f, 0.1f, 0.6f, 1.0f );
			}

			if( attacker != null && attacker._AbilityHuntTarget != null ) {
				_statusGage.SetResultStatus( StatusMessage.eStatusType.HuntPowerup, false );
			}

			//属性ヘッダーごとの表現分け
			string	headerMessage = null;
			// The header is one character, chosen by the first weapon flag in this order that the
			// flag defense result holds; there is no header without a flag defense result.
			if( FlagDefense_DamageAttackFlag != 0L ) {
				if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_SWORD ) ) {
					headerMessage = "斬";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_AXE ) ) {
					headerMessage = "打";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_MACE ) ) {
					headerMessage = "突";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_BOW ) ) {
					headerMessage = "弓";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_EVIL ) ) {
					headerMessage = "魔";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_HOLY ) ) {
					headerMessage = "聖";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_FIST ) ) {
					headerMessage = "拳";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_GUN ) ) {
					headerMessage = "銃";
				} else if( Constants.GetAttackFlag( FlagDefense_DamageAttackFlag, ATTACK_FLAG.WEAPON_RIFLE ) ) {
					headerMessage = "狙";
				}
			}
			_statusGage.SetResultText(damage.ToString(), color, 1, moveType, iconType, headerMessage);
		}

		// ガードブレイク演出入れる
		if( attacker != null && attacker._statusGage != null ) {
			if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.GUARD_BREAK ) ) {
				attacker._statusGage.SetResultStatus( StatusMessage.eStatusType.GuardBreak, false );
			}
		}

		//キャラクターボイスはすべて効果音の扱いにする
		string	SEName;
		// Guard and Counter use the guard sound; players take the damage sound; with no attacker,
		// poison uses the arrow hit; an attacker's own _damageSE comes next; otherwise the sound
		// follows weapon, gender, job, and whether the hit was a bullet or magic.
		if( damageType == eDamageType.Guard || damageType == eDamageType.Counter ) {
			SEName = "SE_GUARD";
		} else if( _type == eCharaType.PLAYER ) {
			SEName = "SE_DAMAGE_01";
		} else if( attacker == null ) {
			// 毒、封印は矢SEで代用
			if( isPoisonDamage ) {
				SEName = "SE_ARROW_HIT_01";
			} else {
				SEName = "SE_DAMAGE_01";
			}
		} else if( attacker._damageSE != null ) {
			SEName = attacker._damageSE;
		} else {
			bool			isBullet = Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET );
			JOB_TYPE		jobType = attacker._param.jobType;
			WeaponKind		weaponType = ( attacker._param.WeaponParam == null ) ? WeaponKind.NONE : attacker._param.WeaponParam.type;
			GENDER_TYPE		genderType = attacker._param.genderType;
			if( weaponType == WeaponKind.FIST && genderType == GENDER_TYPE.Beast && !isBullet ) {
				SEName = "SE_ENEMY_HIT_CUT";
			} else if( weaponType == WeaponKind.FIST && !isBullet ) {
				if( attacker._isLastNormalAttack ) {
					SEName = "SE_GRAPPLE_02";
				} else {
					SEName = "SE_PUNCH23";
				}
			} else {
				if( ( jobType == JOB_TYPE.NORMAL || jobType == JOB_TYPE.SHIELD ) && !isBullet ) {
					SEName = "SE_ZANGEKI_01";
				} else {
					if( !isBullet ) {
						SEName = "SE_ATTACK_01";
					} else {
						if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISMAGIC ) ) {
							SEName = "SE_MAGIC_HIT_01";
						} else {
							SEName = "SE_ARROW_HIT_01";
						}
					}
				}
			}
		}
		var se_player = SoundManager.GetSePlayer();
		se_player.PlaySE( SEName, _transform.position, 1.0f, false );
		// A critical adds a second sound on top of the first.
		if( damageType == eDamageType.Critical ) {
			se_player.PlaySE( "SE_CRITICAL", _transform.position, 1.0f, false );
		}
	}

    // ActionEvent
    public void ExecActionEvent() {
        // Forwards the event to the active behavior; nothing happens when none is active.
        if( _behaviorArray == null ) {
            return;
        }
        if( _behaviorIndex >= _behaviorArray.Count ) {
            return;
        }
        _behaviorArray[ _behaviorIndex ].ExecActionEvent();
    }

	// マーカー点滅
	public void SetMarkerBlink(bool flag) {
		if( _marker != null ) {
			_marker.SetBlink(flag);
		}
	}

	//キャラ点滅
	public void SetCharaBlink(bool flag) {
		_charaMat.SetBlink(flag);
	}

	// 攻撃
	public void Attack( eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag ) {
		Attack( damageType, target, damage, pushPower, attackFlag, null );
	}

	// 攻撃
	public void Attack( eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag, Bullet bullet ) {
		Attack( damageType, target, damage, pushPower, attackFlag, bullet, 1 );
	}

	// 攻撃
	public void Attack( eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag, Bullet bullet, int target_num ) {
		// Builds outgoing damage in order: critical multiplier, chance-based flags, ability attack
		// rate, counter rate, CalcAttack, then the weapon's flat value, and passes it to the
		// target's Attacked. The returned damage drives mission counting and HP stealing, and
		// mutation abilities may trigger.
		if( target == null ) {
			return;
		}
		_param.incAttackNum( damageType );
		// クリチカル処理
		if( damageType == eDamageType.Critical ) {
			// Each HighCritical ability adds its param0 minus 1.5 to the base 1.5: abilities of
			// 1.8 and 1.7 give 2.0, so 100 damage becomes 200. Their flags are added to the
			// attack.
			float		fCriticalPower = 1.5f;
			float		fCriticalPlus = 0.0f;
			List<skillParameter>	listParam = _param.GetAbilityList( ABILITY_TYPE.HighCritical );
			if( listParam.Count > 0 ) {
				long	totalFlag = 0L;
				foreach( skillParameter sparam in listParam ) {
					float	cri = sparam.param0;
					long	flag = sparam.flag;
					totalFlag |= flag;
					fCriticalPlus += ( cri - 1.5f );
				}
				attackFlag |= totalFlag;
			}
			damage = Mathf.FloorToInt( damage * ( fCriticalPower + fCriticalPlus ) );

			//確率でクリティカル攻撃の追加効果を与えるスキルを、跳ね返りの計算の前に適用しておく
			List<skillParameter>	critical_flag_list = _param.GetAbilityList( ABILITY_TYPE.CriticalFlag );
			// CriticalFlag abilities each roll param0; on success their flag and param1 of extra
			// push are added, before the target's reflection check sees the flags.
			foreach( skillParameter skill in critical_flag_list ) {
				if( UnityEngine.Random.Range( 0.0f, 1.0f ) < skill.param0 ) {
					float	skillPushPower = skill.param1;
					attackFlag |= skill.flag;
					pushPower += skillPushPower;
				}
			}
		}

		if( damageType == eDamageType.Skill ) {
			//確率でスキルの追加効果を与えるスキルを、追加設定
			List<skillParameter>	skill_flag_list = _param.GetAbilityList( ABILITY_TYPE.ArtsFlag );
			if( skill_flag_list != null && skill_flag_list.Count > 0 ) {
				foreach( skillParameter skill in skill_flag_list ) {
					if( skill!= null && UnityEngine.Random.Range( 0.0f, 1.0f ) < skill.param0 ) {
						float	skillPushPower = skill.param1;
						attackFlag |= skill.flag;
						pushPower += skillPushPower;
					}
				}
			}
		}

		//スキル効果(攻撃側)
		//-----------------------------------------------------------------------------------

		//有利不利判定
		float	dmgRatePow = _param.GetAbilityAttack( _type, target, false, damageType );
		// Floors after each multiplier: 101 × 0.75 = 75.75 gives 75.
		damage = Mathf.FloorToInt( damage * dmgRatePow );

		//カウンター倍率処理
		if( _isCounterAttack ) {
			damage = Mathf.FloorToInt( damage * _counterRate );
		}
		//単純攻撃
		_charaStatus.CalcAttack( ref damageType, ref damage, ref attackFlag, this, target );
		//追加属性
		if( damageType != eDamageType.Skill ) {
 			// Extra flags roll only for non-skill attacks.
 			List<skillParameter>	extras = _param.GetAbilityList( ABILITY_TYPE.ExtraFlag );
			foreach( skillParameter s in extras ) {
				if( UnityEngine.Random.Range( 0.0f, 1.0f ) < s.param0 ) {
					attackFlag |= s.flag;
				}
			}
		}


		// 火と氷が重なったら片方を外す
		if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.FIRE ) && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ICE ) ) {
			// When fire and ice are both set, one of the two bits is cleared, picked by whether
			// the weapon's own flags carry ICE.
			if( Constants.GetAttackFlag( _param.weaponFlag, ATTACK_FLAG.ICE ) ) {
				attackFlag &= ~2L;
			} else {
				attackFlag &= ~4L;
			}
		}

		// 武器固定値を加算
		int	wepatk = _param.weaponAtk;	//計算に使ったあとに武器が無くなった時にエラーが起きないようにするため
		// The weapon's flat attack is read into a local and added after all multipliers, so it is
		// not scaled.
		damage += wepatk;

		//本ダメージ値を入れている
		int	dmg= target.Attacked( damageType, this, damage, pushPower, attackFlag, bullet );
		// When the hunt target differs from the previous one, any existing power-up effect under
		// this object is replaced with a new one.
		if( _AbilityHuntTarget != null && _AbilityHuntTarget != _PreAbilityHuntTarget ) {
			Transform effect_transform = transform.FindChild( "BtEffect_SP_PowerUp" );
			if( effect_transform != null ) {
				Destroy( effect_transform.gameObject );
				effect_transform = null;
			}
			Vector3	effectPos = _transform.position + GroundManager.GetOffsetEffect();
			effect_transform = BattleEffectManager.Get().SetParticleSystem(
				false,
				"Prefab/BtEffect_SP_PowerUp",
				effectPos,
				_bodyTransform.localScale
				);
			if( effect_transform != null ) {
				effect_transform.name = "BtEffect_SP_PowerUp";
				effect_transform.parent = transform;
			}
		}
		if( target._type == eCharaType.ENEMY ) {
			_battleManager.Mission_damageValue( dmg );
		}

		// 被弾で変身する敵
		//PL側攻撃
		if( target._type == eCharaType.ENEMY && target.IsAlive() && damageType != eDamageType.Skill ) {
			//未変身状態のみ発動
			if( target.isMutated() == false && target.isMutating() == false ) {
				// A living enemy hit by a non-skill attack, not already mutating or mutated, that
				// has a Mutate ability starts turning into this attacker, with the ability's
				// param1 to param4 as multipliers.
				skillParameter skillMutate = target._param.GetAbility( ABILITY_TYPE.Mutate, null );
				if( skillMutate != null ) {
					target.setMutate( this, skillMutate.param1, skillMutate.param2, skillMutate.param3, skillMutate.param4 );
					//!?をだして変身と判る仕様で
					dispExclamation();
				}
			}
		}
		//EN側攻撃
		if( _type == eCharaType.ENEMY && target.IsAlive() ) {
 			//未変身状態のみ発動
			if( isMutated() == false && isMutating() == false ) {
				// An attacking enemy with AttackMutate turns into its target: param5 of 0 triggers
				// on non-skill hits, 1 on skill hits and 2 on both. A homing effect flies from the
				// target to this enemy.
				skillParameter skillMutate = _param.GetAbility( ABILITY_TYPE.AttackMutate, null );
				if( skillMutate != null ) {
					int	skilltype = (int)skillMutate.param5;
					bool	rv = false;
					if( damageType == eDamageType.Skill ) {
						if( skilltype == 1 || skilltype == 2 ) {
							rv = true;
						}
					}
					if( damageType != eDamageType.Skill ) {
						if( skilltype == 0 || skilltype == 2 ) {
							rv = true;
						}
					}
					if( rv ) {
						setMutate( target, skillMutate.param1, skillMutate.param2, skillMutate.param3, skillMutate.param4 );
						//!?をだして変身と判る仕様で
						target.dispExclamation();
						//エフェクト出しとくをすごく安直にホーミングエフェクト流用
						Transform	trans = BattleEffectManager.Get().SetParticleSystem(
							true,
							"Prefab/BtEffect_SP_MagicHoming_Nml2",
										target._transform.position,
							Vector3.one,
											false,
											false
										);

						HomingEffect	homing_effect = trans.gameObject.AddComponent<HomingEffect>();
						homing_effect.InitializeTime( null, null, this, 0.45f );
					}
				}
			}
		}

		//-----------------------------------------------------------------------------------
		// ステータス吸収ダメージ
		{
			// Sums each StealHP ability's rate for the damage type (param2 for skill, param1 for
			// critical, param0 otherwise) times the damage dealt; 0.1 of 250 heals 25.
			List<skillParameter>	listSkillStealHP = _param.GetAbilityList( ABILITY_TYPE.StealHP );
			int		healval = 0;
			listSkillStealHP.ForEach( delegate( skillParameter skillStealHP ) {
				if( damageType == eDamageType.Skill ) {
					healval += (int)Mathf.FloorToInt( skillStealHP.param2 * dmg );
				} else if( damageType == eDamageType.Critical ) {
					healval += (int)Mathf.FloorToInt( skillStealHP.param1 * dmg );
				} else {
					healval += (int)Mathf.FloorToInt( skillStealHP.param0 * dmg );
				}
			});
			if( healval > 0 ) {
				Heal( healval, 0, false, this );
			}
		}
	}

	/// <summary>
	/// Damage with no attacker, so no counter and no attacker-list entry; checkPushWall uses it.
	/// </summary>
	public static void AttackOther( eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag ) {
		target.Attacked( damageType, null, damage, pushPower, attackFlag );
	}

	// ダメージ
	private int Attacked( eDamageType damageType, CharaBehavior attacker, int damage, float pushPower, long attackFlag ) {
		// 元の関数は残すように変更
		int	dmg = Attacked( damageType, attacker, damage, pushPower, attackFlag, null );
		return dmg;
	}

	//ここでダメージを表示してるー。
	private int Attacked( eDamageType damageType, CharaBehavior attacker, int damage, float pushPower, long attackFlag, Bullet bullet ) {
		// ソート用データの追加
		bool	isForcedSkill = false;
		// Receives one hit and returns the damage taken, or 0 when the hit is ignored. Order:
		// record attacker, early-outs, bullet reflection, flag defense, jump bonus,
		// CalcAttackedPre, guard or knockback, counter, job and curse additions, then HP change,
		// super armor, Guts, post effects and kill handling.
		if( attacker != null ) {
			// Normal and critical hits from a character are recorded before the sequence check,
			// even outside the battle; a repeat hit by the same attacker resets its timer.
			if( damageType == eDamageType.Critical || damageType == eDamageType.None ) {
				cAttackedData	data = null;
				for( LinkedListNode<cAttackedData> node  = _attackerList.First; node != null; ) {
					LinkedListNode<cAttackedData>	wait_node  = node.Next;
					cAttackedData d = node.Value;
					if( d._attacker == attacker ) {
						d._time = 0.0f;
						data = d;
						break;
					}
					node = wait_node;
				}
				if( data == null ) {
					data = new cAttackedData();
					data._attacker = attacker;
					data._time = 0.0f;
					data._jobType = attacker._param.jobType;
					_attackerList.AddLast( data );
				}
			}
		}
		BattleManager.eBattleSeq	battle_seq = _battleManager.GetBattleSequence();
		if( battle_seq != BattleManager.eBattleSeq.Battle ) {
			return 0;
		}

		// 鉄壁ガード中はダメージ無効
		if( _charaStatus.isSteelGuard() ) {
			// Steel guard blocks all damage; poison and crack-up hits are blocked silently, and
			// other hits shake the character and play the guard sound.
			if( !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISPOISON ) && !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISCRACKUP ) ) {
				_charaMat.SetShake( CharaMaterial.eShakeMode.OneShot, 0.3f, 2.0f );
				SoundManager.GetSePlayer().PlaySE( "SE_GUARD", _transform.position, 1.0f, false );
			}
			return 0;
		}
		// A player in a skill action ignores everything but Force damage, unless the skill is a
		// lock type; then damage is taken, but the skill is marked forced and is not interrupted
		// later.
		if( GetBehaviorMode() == eBehaviorMode.Skill && isSkillAction && !isSkillAccumulate && _type == eCharaType.PLAYER && damageType != eDamageType.Force ) {
			SKILL_TYPE	skillType = SKILL_TYPE.MAX;
			if( skillUtil != null ) {
				skillType = skillUtil.SkillType;
			} else {
				skillType = (SKILL_TYPE)_param.atvSkillID;
			}
			if( Constants.isSkillLockType( skillType ) ) {
				isForcedSkill = true;
			} else {
				return 0;
			}
		}
		// 非表示中は弾を受けない
		if( !_isVisible && damageType != eDamageType.Skill && damageType != eDamageType.Force && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET ) ) {
			return( 0 );		// 隠れている(分身中)
		}
		if( isMutating() ) {
			return( 0 );		// 変身中は、ダメージ無視
		}
		if( isResurrecting() ) {
			return( 0 );		// 復活中は、ダメージ無効
		}
		if( IsAlive() == false ) {
			return( 0 );
		}
		if( isParachuting() ) {
			return( 0 );
		}
		//ジャンプの高さ差でダメージ確定判定
		float	diffJumpHeight = ( attacker != null ) ? ( JumpHeight - attacker.JumpHeight ) : JumpHeight;
		// Height of this character above the attacker, or its own height when there is no
		// attacker; more than 0.5 higher means the hit misses entirely.
		if( diffJumpHeight > 0.5f ) {
			return( 0 );
		}
		Bullet	moveBullet = null;
		//近接弾跳ね返し処理
		if( damageType != eDamageType.Skill ) {
			// Reflection applies to non-skill bullet hits that are not themselves reflections,
			// when isDown, isStop, isBone and isSteelGuard are all false.
			if( bullet != null && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET ) ) {
				bool		isReflect = Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISREFLECTION_BULLET );
				bool		isBlock = _charaStatus.isDown() || _charaStatus.isStop() || _charaStatus.isBone() || _charaStatus.isSteelGuard();
				if( !isReflect && !isBlock ) {
					List<skillParameter>	list = _param.GetAbilityList( ABILITY_TYPE.ReflectionBullet );
					if( list.Count > 0 ) {
						skillParameter		skill = new skillParameter();
						long				flag = 0L;
						float				attackRate = 0.0f;
						float				attackRate2 = 0.0f;
						float				pushPower2 = 0.0f;
						float				pushPower2_2 = 0.0f;
						float				cancelRate = 0.0f;
						// Combines every ReflectionBullet ability by taking the largest value of
						// each parameter and OR-ing their flags; the first ability's id and name
						// label the result.
						foreach( skillParameter s in list ) {
							if( s.param0 > attackRate ) {
								attackRate = s.param0;
							}
							if( s.param1 > attackRate2 ) {
								attackRate2 = s.param1;
							}
							if( s.param2 > pushPower2 ) {
								pushPower2 = s.param2;
							}
							if( s.param3 > pushPower2_2 ) {
								pushPower2_2 = s.param3;
							}
							if( s.param4 > cancelRate ) {
								cancelRate = s.param4;
							}
							flag |= s.flag;
						}
						skill.skillid = list[0].skillid;
						skill.name = list[0].name;
						skill.text = string.Empty;
						skill.ability = ABILITY_TYPE.ReflectionBullet;
						skill.param0 = attackRate;
						skill.param1 = attackRate2;
						skill.param2 = pushPower2;
						skill.param3 = pushPower2_2;
						skill.param4 = cancelRate;
						skill.iParam0 = 0;
						skill.flag = flag;

						bool	magic = Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISMAGIC );
						// Magic bullets use param2 and param3, others param0 and param1; both the
						// rate and the push must be positive for a reflection.
						float	attack = ( magic == false ) ? skill.param0 : skill.param2;
						float	push = ( magic == false ) ? skill.param1 : skill.param3;
						if( attack > 0.0f && push > 0.0f ) {
							int		magic_dmg = (int)( bullet.Damage * attack );
							// The new bullet flies against the incoming bullet's X direction with
							// bullet.Damage × rate and carries the reflection flag, so it cannot
							// be reflected again.
							float	push_power = ( bullet.Velocity.x < 0 ) ? push : -push;
							GameObject	go = new GameObject( "bullet" );
							go.transform.parent = _battleManager.Group_Bullet;
							Bullet	newbullet = go.AddComponent<Bullet>();
							long	push_attackFlag = skill.flag;
							//属性付ける
							long	bulletAttackFlag = attackFlag | push_attackFlag;
							bulletAttackFlag = Constants.AddAttackFlag( bulletAttackFlag, ATTACK_FLAG.ISREFLECTION_BULLET );
							// When the reflection heads toward negative X, the incoming bullet's
							// effect object is turned 180 degrees before being copied.
							GameObject	eff = bullet.effect;
							if( push_power < 0 ) {
								eff.transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ) );		// 左向きだと回転
							}
							GameObject	newObj = (GameObject)GameObject.Instantiate( eff );
							var m_particles = newObj.GetComponentsInChildren<ParticleSystem>();
							if (m_particles != null && m_particles.Length > 0)
							{
								foreach (var particle in m_particles)
								{
									// Each particle system of the copy is advanced one second and
									// played, so it shows in full at once.
									particle.Simulate(1);
									particle.Play(true);
								}
							}
							newbullet.Initialize( newObj, this, _type, new Vector2( push_power, 0.0f ), magic_dmg, bulletAttackFlag ,  bullet.PushPower, damageType, false );

							//前のを消しておかないと重なる
							Transform	effTrans = _transform.FindChild( "REFLECTION_EFF" );
							if( effTrans != null ) {
								Destroy( effTrans.gameObject );
							}

							//跳ね返しのエフェクト
							Vector3	effectPos = _transform.position + GroundManager.GetOffsetEffect();
							string	effect = magic ? "Prefab/BtEffect_SP_BarrierShield4" : "Prefab/BtEffect_SP_BarrierShield3";
							bool	isplus = push_power > 0 ? true : false;
							Transform	effect_transform = BattleEffectManager.Get().SetParticleSystem(
								false,
								effect,
								effectPos,
								_bodyLocalScale,
								1.0f,
								true,
								true
							);
							effect_transform.name = "REFLECTION_EFF";
							effect_transform.parent = _transform;
							if( !isplus ) {
								//跳ねかえし時、エフェクトを回転させる
								effect_transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );
							}
							//元の弾のダメージを相殺
							bullet.StopMultihit();
							// A cancel rate of 1 takes no damage; otherwise damage shrinks by the
							// rate with a floor of 1, so 80 with 0.25 becomes 60.
							if( Mathf.Abs( skill.param4 - 1.0f ) <= float.Epsilon ) {
								//完全相殺ならダメージを受けない
								return 0;
							}
							damage = (int)( damage * ( 1.0f - skill.param4 ) );
							//完全に軽減された場合でも、1ダメージは受けることに
							if( damage <= 0 ) {
								damage = 1;
							}
							moveBullet = newbullet;
						}
					}
				}
			}
		}
		// ----------------------------------------------------------
		// 以下、ダメージ扱い
		//-----------------------------------------------------------------------------------
		long				AttackFlagDefense = 0L;
		int					AttackValueDefense = 0;
		// 防御計算（割れ・ガードブレイク以外）
		if( !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISCRACKUP ) &&
			!Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.GUARD_BREAK ) ) {
			// Crack-up and guard-break hits skip defense. Otherwise damage is scaled by the
			// ability defense rate times the product of every matching FlagDefense param0.
			// AttackValueDefense keeps the signed change for the display: 100 with 0.8 and 0.5
			// gives a product of 0.4 and a value of -60.
			float	dmgRate = _param.GetAbilityDefence( _type, attacker, false, damageType );
			// フラグ別防御
			float	FlagDefenseValue = 1.0f;
			int		FlagDefenseValueInt = 0;
			List<skillParameter>	listParam = _param.GetAbilityList( ABILITY_TYPE.FlagDefense );
			if( listParam != null && listParam.Count > 0 ) {
				foreach( skillParameter sparam in listParam ) {
					long	skill_parameter_flag = sparam.flag;
					long	checkflag = attackFlag & skill_parameter_flag;
					if( checkflag != 0L ) {
						float	value = sparam.param0;
						FlagDefenseValue *= value;
						AttackFlagDefense |= checkflag;
					}
				}
				if( AttackFlagDefense != 0L ) {
					FlagDefenseValueInt = (int)Mathf.FloorToInt( damage * FlagDefenseValue ) - damage;
					AttackValueDefense = FlagDefenseValueInt;
				}
			}
			damage = Mathf.FloorToInt( damage * dmgRate * FlagDefenseValue );
			//完全に軽減された場合でも、1ダメージは受けることに
			if( damage <= 0 ) {
				damage = 1;
			}
		}

		//被弾ダメージ効果
		//ジャンプ時ヒットは+50%ダメージ
		if( !isParachuting() && diffJumpHeight > 0.1f ) {
			// A hit while this character is 0.1 to 0.5 above the attacker deals 50% more (40
			// becomes 60) and ends the running behavior with a small damage reaction.
			damage = (int)( damage * 1.5f );
			reqState( eCharaState.DamageS );
			SetState( eCharaState.Wait );
			SetBehaviorIndex( _behaviorArray.Count );
		}

		//-----------------------------------------------------------------------------------
		//スキル効果(被弾側)
		//-----------------------------------------------------------------------------------
		long			AttackFlagPluralDefense = 0L;
		float			AttackValuePluralDefense = 1.0f;
		float			AttackValuePluralDefense2 = 1.0f;
		// CalcAttackedPre may change the damage and flags, and fills the plural defense values
		// used just below and in EffectDamage.
		_charaStatus.CalcAttackedPre( ref damage, ref attackFlag, ref AttackFlagPluralDefense, ref AttackValuePluralDefense, ref AttackValuePluralDefense2, ref AttackFlagDefense, ref AttackValueDefense, damageType, attacker, this );

		int				sum_damage = damage;
		// Both plural defense rates multiply the damage, with a floor of 1 if there was damage
		// before.
		damage = Mathf.FloorToInt( damage * AttackValuePluralDefense * AttackValuePluralDefense2 );
		//完全に軽減された場合でも、1ダメージは受けることに
		if( sum_damage > 0 && damage <= 0 ) {
			damage = 1;
		}

		//-----------------------------------------------------------------------------------

		if( damageType == eDamageType.Critical || ( damageType == eDamageType.None ) ) {
			//スキル効果（被弾側）
			if( !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET ) ) {
				// Only melee normal and critical hits mark the attacker as the character that
				// damaged this one this frame.
				_damagedTarget = attacker;
			}
		}

		//-------------------------------------
		bool	guard = false;
		// Guard is possible only from Wait, None or Guard, with no counter in progress, and not
		// when a shield is used but has been lost.
		bool	guard_criteria = ( _state == eCharaState.Wait || _state == eCharaState.None || _state == eCharaState.Guard );
		
		//盾が設定されてるのに、盾がもっていないならガードしない
		bool	have_shield_taken = false;
		if( _param.UseShield && !_param.HaveShield ) {
			have_shield_taken = true;
		}

		//ガード判定
		if( guard_criteria && !_isCounterReq && !_isCounterAttack && !have_shield_taken ) {
			//スキル攻撃はガードしない
			if( damageType != eDamageType.Skill || ( damageType == eDamageType.Skill && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISMAGICCIRCLE ) ) ) {
				// Skill attacks are guarded only when they carry the magic circle flag; Force
				// damage, mutation, stop, steel guard and being thrown all prevent guarding.
				if( damageType != eDamageType.Force ) {
					if( !isMutating() ) {
						if( !_charaStatus.isStop() && !_charaStatus.isSteelGuard() && !isThrown() ) {
							// ガード率で発動
							if( UnityEngine.Random.Range( 0.0f, 1.0f ) < _param.guardRate ) {
								guard = true;
							}
							//盾ジョブなら飛び道具は防げる
							if( _param.jobType == JOB_TYPE.SHIELD && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET ) ) {
								guard = true;	//無条件でガード処理に切り替え
								// With the MULTIHITGURD action flag, a guarded bullet's multi-hit
								// is also stopped.
								if( bullet != null && Constants.GetActionFlag( _param.Aparam, ACTION_FLAG.MULTIHITGURD ) ) {
									bullet.StopMultihit();
								}
							}
						}
					}
				}
			}
		}

		// ガード発動
		if( guard && !_isCounterReq ) {
			// A guard keeps 40% of the damage, and each HighGuard ability shifts that by its
			// param0 minus 0.4: a param0 of 0.3 keeps 30%, so 100 becomes 30, with a floor of 1.
			float	guardDamageRateBase = 0.4f;			// ダメージ軽減
			float	guardDamageRateUp = 0.0f;
			List<skillParameter>	listParam = _param.GetAbilityList( ABILITY_TYPE.HighGuard );
			if( listParam != null && listParam.Count > 0 ) {
				foreach( skillParameter sparam in listParam ) {
					if( sparam != null ) {
						guardDamageRateUp += sparam.param0 - 0.4f;
					}
				}
				guardDamageRateBase += guardDamageRateUp;
			}
			_param.incGuardNum( attacker );
			int ret_damage = damage;
			damage = Mathf.FloorToInt( damage * guardDamageRateBase );
			if( ret_damage > 0 && damage <= 0 ) {
				damage = 1;
			}

			// 耐えられる場合のみガードモーション
			if( _param.hp > damage ) {
				// With the HITSTOP action flag the guard motion is played directly; otherwise a
				// double-speed guard is requested. The type becomes Guard, which changes the
				// number, sound and flash in EffectDamage.
				if( Constants.GetActionFlag( _param.Aparam, ACTION_FLAG.HITSTOP ) ) {
					// SetStateでモーションが再生されないことがあるので、直接呼ぶ
					SetMotionState( eCharaMotionState.MotionGuard, 1, 1.0f, 0.0f, 2.0f, true );
				} else {
					reqStateSpeed( eCharaState.Guard, 2.0f );
					SetState( eCharaState.Wait );
				}
				_charaMat.SetShake( CharaMaterial.eShakeMode.OneShot, 0.4f, 1.0f );
				damageType = eDamageType.Guard;
			}
		}
		else if( Constants.GetActionFlag(_param.Aparam, ACTION_FLAG.KNOCKBACK)) {
			// Without a guard, a walking KNOCKBACK character is knocked into a fast small damage
			// reaction by a bullet moving toward positive X while it faces PLAYER, or toward
			// negative X while it faces ENEMY.
			bool	moving = _state == eCharaState.Walk;
			//遠距離攻撃でノックバック
			if( moving && bullet!= null && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET ) ) {
				float	dir_bullet = bullet.Velocity.x;
				eCharaType	my_direction = _charaMat.GetDirection();
				if( dir_bullet > 0.0f && my_direction == eCharaType.PLAYER ||
					dir_bullet < 0.0f && my_direction == eCharaType.ENEMY ) {
					float	speed = 2.0f;
					reqStateSpeed( eCharaState.DamageS, speed );
					SetState( eCharaState.Wait );
				}
			}
		}

		//Hit(クリティカルも含む)アクション付きならカウンター発動
		// 毒・呪いではカウンターしない
		if( damageType != eDamageType.Skill && damageType != eDamageType.Force && attacker != null && !_isCounterReq && !_isCounterAttack && _CounterRigorTime <= 0 ) {
			// A counter needs a melee hit: no bullet, poison or crack-up, a known attacker, a type
			// other than Skill or Force, no counter active, and the cooldown over.
			if( bullet == null && !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISBULLET ) && !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISPOISON ) && !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISCRACKUP )) {
				List<skillParameter>	listParam = _param.GetAbilityList( ABILITY_TYPE.Counter );
				if( listParam.Count > 0 ) {
					skillParameter	skillPow = null;
					skillParameter	skillMove = null;
					skillParameter	skillAttack = null;
					skillParameter	skillCritical = null;
					skillParameter	skillRigor = null;
					long		AbilityParam_Flag = 0L;
					// パラメータごとに最も有利な設定を採用する
					float skillPow_param0 = 0f;			// 発動率(最大)
					float skillAttack_param1 = 0f;		// 反撃倍率(最大)
					float skillMove_param2 = 0f;		// 被ダメージ倍率(最大)
					float skillCritical_param3 = 0f;	// クリティカル対応(最大)
					float skillRigor_param4 = 0f;		// 硬直時間(最小)
					int		count = 0;
					// Counter abilities combine per parameter: the highest chance, attack rate,
					// damage rate and critical value, and the lowest cooldown; their flags are
					// OR-ed and stored for the counter attack.
					foreach (skillParameter sparam in listParam) {
						//属性は足していく
						AbilityParam_Flag |= sparam.flag;
						if( count == 0 ) {
							skillPow_param0 = sparam.param0;
							skillAttack_param1 = sparam.param1;
							skillMove_param2 = sparam.param2;
							skillCritical_param3 = sparam.param3;
							skillRigor_param4 = sparam.param4;
							skillPow = sparam;
							skillAttack = sparam;
							skillMove = sparam;
							skillCritical = sparam;
							skillRigor = sparam;
						} else {
							if( skillPow_param0 < sparam.param0 ) {
								skillPow_param0 = sparam.param0;
								skillPow = sparam;
							}
							if( skillAttack_param1 < sparam.param1 ) {
								skillAttack_param1 = sparam.param1;
								skillAttack = sparam;
							}
							if( skillMove_param2 < sparam.param2 ) {
								skillMove_param2 = sparam.param2;
								skillMove = sparam;
							}
							if( skillCritical_param3 < sparam.param3 ) {
								skillCritical_param3 = sparam.param3;
								skillCritical = sparam;
							}
							if( skillRigor_param4 > sparam.param4 ) {
								skillRigor_param4 = sparam.param4;
								skillRigor = sparam;
							}
						}
						count++;
					}
					if( skillPow != null && skillMove != null && skillAttack != null && skillCritical != null && skillRigor != null ) {
						// Critical hits are countered only if the best param3 is above 0; the roll
						// uses the best chance, and the attacker must be in the near-enemy list.
						if( damageType != eDamageType.Critical || ( damageType == eDamageType.Critical && skillCritical.param3 > 0.0f ) ) {
							if( UnityEngine.Random.Range( 0.0f, 1.0f ) < skillPow.param0 ) {
								bool inNearTarget = false;
								foreach( chUtils.Pair<CharaBehavior, float> pair in _nearEnemyList ) {
									if( pair.Chara == attacker ) {
										inNearTarget = true;
										break;
									}
								}
								if( inNearTarget ) {
									damageType = eDamageType.Counter;
									// ResetActionTime(0) lets the counter act at once; the guard
									// motion plays, and the damage is scaled by the best param2
									// with a floor of 1 (100 × 0.5 = 50).
									ResetActionTime( 0.0f );
									_isCounterReq		= true;
									_CounterAttackFlag = AbilityParam_Flag;
									_CounterTarget		= attacker;
									_counterRate		= skillAttack.param1;
									_CounterRigorTime	= skillRigor.param4;
									SetMotionState( eCharaMotionState.MotionGuard, 1, 1.0f, 0.0f, 2.0f, true );
									_charaMat.SetShake( CharaMaterial.eShakeMode.OneShot, 0.4f, 0.6f );

									//カウンター出ちゃったら、ダメージ側にもスキル効果影響
									int	ret_damage = damage;
									damage = Mathf.FloorToInt( damage * skillMove.param2 );
									if( ret_damage > 0 && damage <= 0 ) {
										damage = 1;	//完全に軽減された場合でも、1ダメージは受けることに
									}
								}
							}
						}
					}
				}
			}
		}

			//戦士の攻撃は盾職に+10%
			if( attacker != null && Constants.GetActionFlag( attacker._param.Aparam, ACTION_FLAG.WARRIOR ) && attacker._param.jobType == JOB_TYPE.NORMAL ) {
				// The int cast truncates: 45 × 1.1 = 49.5 gives 49.
				if( _param.jobType == JOB_TYPE.SHIELD ) {
					damage = (int)( damage * 1.1f );
				}
			}

			//呪い
			int	curse_damage = -1;
			// -1 means no curse, and EffectDamage recolors the number only for values above 0; a
			// curse adds its damage to this hit and decCurse is called.
			if( _charaStatus.isCurse() ) {
				curse_damage = _charaStatus.getCurseDamage();
				damage += curse_damage;	//呪いの数
				_charaStatus.decCurse();
			}

			//覚醒中無敵処理
			if( isGutsInvincibility ) {
				// During Guts invincibility the hit deals nothing, and no number, flash or sound
				// is shown.
				damage = 0;
			} else {
				EffectDamage( damage, AttackValuePluralDefense, AttackValuePluralDefense2, damageType, attacker, attackFlag, curse_damage, AttackFlagDefense, AttackValueDefense );
			}

			// Force damage runs the rest even at 0, so zero-damage pushes still reach
			// CalcAttackedPost.
			if( damage > 0 || damageType == eDamageType.Force ) {
				if( damage > 0 ) {
					SetVisible(true);
				}

				// 警告HPかチェック
				bool			warnLife = isWarnLife();
				int				beforeHP = _param.hp;

				// ダメージ減算
				_param.hp -= damage;

				int				afterHP = _param.hp;

				// スキル強化の解除
				if (damage > 0 && afterHP > 0 && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.CANCEL ) ) {
					// A surviving CANCEL hit resets all three skill rates to 1; the Cancel message
					// shows only if any of them changed.
					float oldSkillAtkRate = _param.skillAtkRate;
					float oldSkillMovRate = _param.skillMovRate;
					float oldSkillDefRate = _param.skillDefRate;

					_param.skillAtkRate = 1.0f;
					_param.skillMovRate = 1.0f;
					_param.skillDefRate = 1.0f;

					if( _param.skillAtkRate != oldSkillAtkRate || _param.skillMovRate != oldSkillMovRate || _param.skillDefRate != oldSkillDefRate ) {
						_statusGage.SetResultStatus( StatusMessage.eStatusType.Cancel, false );
					}
				}

				// Raid boss HP is pushed to EnemyManager after each change.
				if( _param.isRaidBoss ) {
					EnemyManager.Get().SetRaidHp( _param.hp );
				}

				bool	isSuperArmorSkillAction = false;
				bool	isForceSkill = false;
				bool	isBigBossType = _param.isBigBossType();
				// スキル攻撃ならスキルを中断させる
				if( damageType == eDamageType.Skill && !Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISMAGICCIRCLE ) && !isForcedSkill ) {
					// Skill damage without the magic circle flag interrupts the target unless the
					// skill is forced; big bosses are interrupted only from None or Wait.
					if( !isBigBossType || _state == eCharaState.None || _state == eCharaState.Wait ) {
						isForceSkill = true;
					}
				}
				// スキル発動中の敵はスーパーアーマー
				if( isSkillAction && _type == eCharaType.ENEMY ) {
					//スーパーアーマー
					skillParameter	skillSuperArmor = _param.GetAbility_Param0( ABILITY_TYPE.SuperArmor, null, true );
					// An enemy in a skill action with SuperArmor adds this hit to its running
					// total when param1 (non-skill) or param2 (skill) is positive, and is not
					// interrupted while the total stays under param0. For example, 300 + 150 = 450
					// is under 500, so the skill goes on with no push.
					if( skillSuperArmor != null ) {
						int	skillSuperArmorValue = SuperArmorDamage;
						if( damageType == eDamageType.Skill && skillSuperArmor.param2 > 0.0f ) {
							skillSuperArmorValue += damage;
						}
						if( damageType != eDamageType.Skill && skillSuperArmor.param1 > 0.0f ) {
							skillSuperArmorValue += damage;
						}
						if( isForceSkill && skillSuperArmorValue < skillSuperArmor.param0 ) {
							isForceSkill = false;
							isSuperArmorSkillAction = true;
						}
						SuperArmorDamage = skillSuperArmorValue;
					}
				}

				// An interrupt requests a small damage reaction and ends the running behavior.
				if( isForceSkill ) {
					reqState( eCharaState.DamageS );
					SetState( eCharaState.Wait );
					SetBehaviorIndex( _behaviorArray.Count );
				}
				if( isSuperArmorSkillAction ) {
					pushPower = 0.0f;
				}

				//覚醒スキル
				if( beforeHP > 0 && afterHP <= 0 ) {
					// A lethal hit is survived while the use count is under param5 and the hit
					// dealt at least param0. HP becomes param4 and 3 s of invincibility start;
					// afterHP is updated too, so the kill handling below is skipped. When any of
					// param1 to param3 is nonzero, a power-up lasting param6 seconds is applied.
					skillParameter	skillGuts = _param.GetAbility_Param0( ABILITY_TYPE.Guts, null, false );
					if( skillGuts != null && _nGutsNum < (int)skillGuts.param5 && damage >= (int)skillGuts.param0 ) {
						int	gutsHp = (int)skillGuts.param4;
						// HP復活
						afterHP = gutsHp;
						_param.hp = afterHP;
						_fGutsInvincibilityTime = 3.0f;		// 復活無敵3秒
						_nGutsNum++;

						// パワーアップ
						float	time = skillGuts.param6;
						float	attack2 = skillGuts.param1;
						float	move2 = skillGuts.param2;
						float	defense = skillGuts.param3;
						if( Mathf.Abs(attack2) <= float.Epsilon && Mathf.Abs(move2) <= float.Epsilon && Mathf.Abs(defense) <= float.Epsilon ) {
						} else {
							CharaStatus.TimePowerUpData	data2 = new CharaStatus.TimePowerUpData();
							data2._attack = attack2;
							data2._move = move2;
							data2._defense = defense;
							_charaStatus.setSupport2( this,
								skillGuts,
								skillGuts.skillid, skillGuts.ability, SKILL_TYPE.NONE, data2,
								time,
								false
							);
						}
					}
				}
				// Post-damage status effects run first, then the curse effects, the shield break
				// and any heal bullet.
				_charaStatus.CalcAttackedPost( damage, pushPower, attackFlag, AttackFlagPluralDefense, isForcedSkill, attacker );
				//呪い効果(ダメージ互換の持続型の呪いは最初の一発目に効果を発生させる)
				_charaStatus.CalcAttackedPost_Curse( attacker, attackFlag, AttackFlagPluralDefense, damageType );

				// 盾破壊
				break_shield( attackFlag, attacker, damageType );

				if( bullet != null && attacker != null ) {
					heal_bullet( damage, attackFlag, attacker, damageType, bullet );
				}

				// 撃破時処理
				if( beforeHP > 0 && afterHP <= 0 ) {
					if( attacker != null ) {
						// 撃破時の強化
						List<skillParameter>	buff_skill = attacker._param.GetAbilityList( ABILITY_TYPE.KillUp );
						// Every KillUp ability of the attacker adds a skill bonus from its param1
						// to param3.
						foreach( skillParameter bskill in buff_skill ) {
							attacker._param.AddSkillBonus( bskill.param1, bskill.param2, bskill.param3 );
						}

						List<skillParameter>	listKillUpPlus = attacker._param.GetAbilityList( ABILITY_TYPE.KillUpPlus );
						foreach( skillParameter sp in listKillUpPlus ) {
							int				param0 = (int)sp.param0;
							// param0 selects the condition: 0 always applies, 1 needs this
							// character's status attack flags to share a bit with the ability's
							// flag, 2 needs this character's job to pass iParam0, and any other
							// value skips.
							switch( param0 ) {
							case 0: //常時発動
								break;
							case 1: //属性付きで滅殺した
								{
									long	flag = _charaStatus.getCharaStatusAttackFlag();
									if( ( flag & sp.flag ) == 0 ) {
										continue;
									}
								}
								break;
							case 2:	//職
								if( !Constants.GetJobFlag( sp.iParam0, _param.jobType ) ) {
									continue;
								}
								break;
							default:
								continue;
							}
							CharaStatus.TimePowerUpData	data = new CharaStatus.TimePowerUpData();
							data._attack = sp.param1;
							data._move = sp.param2;
							data._defense = sp.param3;
							attacker._charaStatus.setSupport2( attacker,
								sp,
								sp.skillid, sp.ability, SKILL_TYPE.NONE, data,
								sp.param4,
								false
							);
						}

						// Player kills of enemies roll ManaHunter: param1 for critical, param2 for
						// skill, param0 otherwise; success drops mana at this position. Missions
						// then record the job, weapon and a non-poison kill.
						if( attacker._type == eCharaType.PLAYER && _type == eCharaType.ENEMY ) {
							skillParameter	skillManaHunter = attacker._param.GetAbility_Param0( ABILITY_TYPE.ManaHunter, null, true );
							if( skillManaHunter != null ) {
								float	manaHunter = 1.0f;
								if( damageType == eDamageType.Critical ) {
									manaHunter = skillManaHunter.param1;
								} else if( damageType == eDamageType.Skill ) {
									manaHunter = skillManaHunter.param2;
								} else {
									manaHunter = skillManaHunter.param0;
								}
								if( UnityEngine.Random.Range( 0.0f, 1.0f ) < manaHunter ) {
									_playerManager.GenerateManaBonus( _transform.position );
								}
							}

							_battleManager.Mission_FinishJob( attacker._param.jobType );
							if( attacker._param.WeaponParam != null ) {
								_battleManager.Mission_FinishWeapon(attacker._param.WeaponParam.type);
							}
							_battleManager.Mission_FinishPoison( false );
						}

						attacker.ResetReturnTime();
						_charaStatus.ResetStatus();
					} else if( _type == eCharaType.ENEMY ) {
						_battleManager.Mission_FinishJob( JOB_TYPE.MAX );
						_battleManager.Mission_FinishWeapon( WeaponKind.OTHER );
						if( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISPOISON ) || Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.ISCRACKUP ) ) {
							_battleManager.Mission_FinishPoison( true );
						}
					}

					//プレイヤーのスキル討伐数
					if( _type == eCharaType.ENEMY ) {
						// skillFinish records whether the last enemy kill was by skill;
						// divideEnemy may then spawn children.
						if( damageType == eDamageType.Skill ) {
							_playerManager.skillFinish = true;
						} else {
							_playerManager.skillFinish = false;
						}
						// 分裂
						divideEnemy( damageType, attacker );
					}

					{
						// 撃破時の味方支援
						List<skillParameter>	skill_param_of_add = _param.GetAbilityList( ABILITY_TYPE.DeadPlus );
						// Each DeadPlus ability supports every living ally on this side and heals
						// them by this character's normal attack × param4, then produces param0
						// mana of this job's element at this position.
						if( skill_param_of_add.Count > 0 ) {
							List<CharaBehavior>	chara_list = _battleManager.GetMemberList( _type, true, false, true, false );
							int					attack = _param.normalAtk;
							skill_param_of_add.ForEach( delegate( skillParameter skill_param ) {
								float	time = skill_param.param1;		// 効果時間
								float	hpRate = skill_param.param3;		// HP効果補正
								float	move = skill_param.param2;		// 移動補正
								float	pz = skill_param.param5;		// 状態異常回復
								int		add = (int)( attack * skill_param.param4 );		// HP回復量
								// 味方全員を支援・回復
								foreach( CharaBehavior cb in chara_list ) {
									if( cb != null && cb.IsAlive() ) {
										cb._charaStatus.SetSupport_noCheckTime( null, time, hpRate, 0L, 0L, move, 0.0f, 0.0f, 0.0f, pz );
										cb.Heal( add, 0, false, this );
									}
								}
								// マナを生成
								Vector3		dropPos = _transform.position;
								ELEMENT_TYPE	elem = Constants.GetJobMana( _param.jobType );
								int			loop = (int)skill_param.param0;
								for( int i = 0; i < loop; i++ ) {
									_interfaceManager.GetManaGagePanel().ProduceManaFromField( elem, dropPos );
								}
							});
						}
					}
				}

				// A player that just crossed into low HP while in Wait or None re-enters its
				// state, so the warn motion plays.
				if( _type == eCharaType.PLAYER && !warnLife ) {			// 瀕死状態へ遷移したキャラクター
					if( _state == eCharaState.Wait || _state == eCharaState.None ) {
						if( isWarnLife() ) {	// 瀕死ならば
							SetState( _state );
						}
					}
				}
			}

		// 倒れたら跳ね返し弾を消す
		if( moveBullet != null && !IsAlive() ) {
			// A reflected bullet from this hit is removed if the hit killed this character.
			Destroy( moveBullet.gameObject );
		}
		
		// Returns the damage after all reductions; Attack uses it for missions and HP steal.
		return( damage );
	}

	//盾割れるよ
	private void break_shield( long attackFlag, CharaBehavior attacker, eDamageType damageType ) {
		//盾もってたら落とす
		if( _param.UseShield && _param.HaveShield && Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.SHIELD_BREAK ) ) {
			{
				// A shield-break hit breaks the shield only when ShieldLife is 1 or less.
				// ShieldNodeIndex 1 or 2 picks the weapon slot that holds it, and that slot is
				// cleared.
				int		shieldLife = _param.ShieldLife - 1;
				if( shieldLife > 0 ) {
					return;
				}
				_param.ShieldLife = 0;
				_param.HaveShield = false;
				Transform		trans = null;
				if( _param.ShieldNodeIndex == 1 ) {
					trans = _weaponTransform1;
					_weaponTransform1 = null;
				} else
				if( _param.ShieldNodeIndex == 2 ) {
					trans = _weaponTransform2;
					_weaponTransform2 = null;
				}
				if( trans == null ) {
					return;
				}
				// The shield flies along X at 2 to 3 units, with the sign chosen by facing.
				float		dirX = ( _charaMat.GetDirection() == eCharaType.PLAYER ) ? 1.0f : -1.0f;
				float		randvZ = Random.Range( 2.0f, 3.0f );
				ShieldBreakCtrl	shield = trans.gameObject.AddComponent<ShieldBreakCtrl>();
				shield.InitializeBreak( dirX * randvZ, 0 );
			}
		}
	}
	private void heal_bullet( int damage, long attackFlag, CharaBehavior attacker, eDamageType damageType, Bullet bullet ) {
		//HPとるとき、こっそりHP回復する弾もある
		if( !bullet.isHealBullet ) {
			return;
		}
		//回復先 自分のキャラタイプに加えて、対象がPCに対するHP回復
		int			healJobFlag = bullet.HealJobFlag;
		int			healVal = (int)(damage * bullet.HealBlletRate);	//武器性能とかほかの影響受けないように前めに計算
		TARGET_TYPE	targetType = bullet.HealTargetType;
		bool		used_limit;
		List<CharaBehavior>	list = BattleManager.Get().GetMemberList( attacker._type, targetType, attacker, this, out used_limit );
		Vector3		pos = _transform.position;
		// Each valid member gets a homing effect that heals on arrival through
		// heal_bullet_delegate; when used_limit is false only the first valid member is targeted.
		foreach( CharaBehavior healtarget in list ) {
			if( healtarget == null ) {
				continue;
			}
			if( !healtarget.IsAlive() ) {
				continue;
			}
			if( !healtarget._isActive ) {
				continue;
			}
			if( healJobFlag != 0 && !Constants.GetJobFlag( healJobFlag, healtarget._param.jobType ) ) {
				continue;
			}
			//他のキャラでも見やすいように追加
			Transform	trans = BattleEffectManager.Get().SetParticleSystem(
				true,
				"Prefab/BtEffect_SP_MagicHoming_Heal",
				pos,
				Vector3.one,
				false,
				false
			);

			cHealBulletParam	healParam = new cHealBulletParam() {
				_target = healtarget,
				_attacker = attacker,
				_attackFlag = attackFlag,
				_damageType = damageType,
				_healValue = healVal
			};
			HomingEffect	homing_effect = trans.gameObject.AddComponent<HomingEffect>();
			homing_effect.Initialize( heal_bullet_delegate, healParam, healtarget, ( 3.5f + UnityEngine.Random.Range( 0.0f, 0.5f) ) );

			if( !used_limit ) {
				break;
			}
		}
	}
	private void heal_bullet_delegate( object obj ) {
		// Runs when the homing effect arrives; Heal does nothing if the target died in the
		// meantime.
		cHealBulletParam	param = obj as cHealBulletParam;
		if( param != null ) {
			param._target.Heal( param._healValue, param._attackFlag, false, param._attacker );
		}
	}
	private class cHealBulletParam {
		public CharaBehavior	_target;
		public CharaBehavior	_attacker;
		public eDamageType		_damageType;
		public long				_attackFlag;
		public int				_healValue;
	};
	
	// 倒した敵を分裂させる
	//PLとENどっち側も処理書けるよ
	//発生方向は、発動キャラをよけて三角に配置
	public	void	divideEnemy( eDamageType damageType, CharaBehavior attacker ) {
		// Spawns children on a non-skill kill during the battle. Each Division ability gives a
		// character id (param0, negative meaning this one's), a count (param1) and a generation
		// limit (param2). Children get this generation plus one, so a param2 of 2 lets the
		// original and its children split, but not grandchildren.
		BattleManager.eBattleSeq	battle_seq = _battleManager.GetBattleSequence();
		if( battle_seq != BattleManager.eBattleSeq.Battle ) return;
		if( damageType == eDamageType.Skill ) return;

		Vector3		chara_pos = _transform.position;
		// Children start 0.7 beyond this character, toward negative X for enemies.
		float		moveX = ( _type == eCharaType.PLAYER ) ? 0.7f : -0.7f;
		chara_pos.x += moveX;

		float		ground_z_min = GroundManager.GetPosZMin();
		float		ground_z_max = GroundManager.GetPosZMax();
		int			div_num = 0;
		List<skillParameter>	division_param = _param.GetAbilityList( ABILITY_TYPE.Division );
		division_param.ForEach( delegate( skillParameter skill_param ) {
			//敵番号も指定できるようにしておく
			int	cid = (int)skill_param.param0;
			//一度に作る敵の数
			int	loop = (int)skill_param.param1;
			int	gen = (int)skill_param.param2;
			if( gen <= _nGeneration ) {
				return;
			}
			if( cid < 0 ) {
				cid = _param.cid;
			}
			//指定数だけ発生させる
			for( int i = 0; i < loop; i++ ) {
				Vector3	div_pos = chara_pos;
				// Spawns come in rows of three, each row 0.7 further: slot 0 at the center, slot 1
				// at +0.75 Z and +0.1 X, slot 2 at -0.75 Z and -0.1 X. For an enemy at x 5 that
				// gives 4.3, 4.4 and 4.2, then 3.6 for the fourth.
				int		loop_cycle = div_num / 3;
				div_pos.x += ( moveX * loop_cycle );
				int		loop_position = div_num % 3;
				if( loop_position == 0 ) {
				} else if( loop_position == 1 ) {
					div_pos.z += 0.75f;
					div_pos.x += 0.1f;
				} else {
					div_pos.z -= 0.75f;
					div_pos.x -= 0.1f;
				}
				// A spot off the ground's depth is moved to the nearest Z edge and half a step
				// further along X.
				int		z_check = GroundManager.GetGroundZ( div_pos.z );
				if( z_check < 0 ) {
					div_pos.x += ( moveX * 0.5f );
					div_pos.z = ground_z_min;
				} else if( z_check >= GroundManager.groundDepth ) {
					div_pos.x += ( moveX * 0.5f );
					div_pos.z = ground_z_max;
				}
				divideEnemy_sub( div_pos, cid );
				div_num++;
			}
		} );
		if( div_num > 0 && attacker != null ) {
			attacker.dispExclamation();
		}
	}
	private	void	divideEnemy_sub( Vector3 div_pos, int cid ) {
		// The child copies HP and attack from this enemy's EnemyInfo, so _enemyInfo must be set;
		// it has no treasure or mana, and its grid coordinates are clamped to the ground.
		Vector3	pos = _transform.position;

		EnemyInfo enemyInfo = new EnemyInfo();
		enemyInfo.eneid = cid;
		enemyInfo.px = GroundManager.GetGroundX( div_pos.x );
		enemyInfo.pz = GroundManager.GetGroundZ( div_pos.z );
		//X補正
		if( enemyInfo.px < GroundManager.GetGroundXMin() ) {
			enemyInfo.px = GroundManager.GetGroundXMin();
		} else if( enemyInfo.px > GroundManager.GetGroundXMax() ) {
			enemyInfo.px = GroundManager.GetGroundXMax();
		}
		//Z補正
		if( enemyInfo.pz < GroundManager.GetGroundZMin() ) {
			enemyInfo.pz = GroundManager.GetGroundZMin();
		} else if( enemyInfo.pz > GroundManager.GetGroundZMax() ) {
			enemyInfo.pz = GroundManager.GetGroundZMax();
		}
		//入力した座標で強制的に
		enemyInfo.hp = _enemyInfo.hp;
		enemyInfo.attack = _enemyInfo.attack;
		enemyInfo.treasure = TreasureType.None;
		enemyInfo.mana = null;
		int index = EnemyManager.Get().GetEnemyIndex();
		BattleParam param = new BattleParam();
		param.CreateEnemy(enemyInfo);
		GameObject go = CharacterFactory.CreateCharacterByParam(eCharaType.ENEMY, param, "Enemy #" + index, -1, enemyInfo.pz );
		CharaBehavior cb = go.GetComponent<CharaBehavior>();
		cb._index = index;
		cb._moveTarget = GroundManager.GetPos(enemyInfo.px, enemyInfo.pz);
		cb._isMoveReq = true;
		cb._enemyInfo = enemyInfo;
		cb._bNotEneset = true;
		//倒したとき、自分から生成したことを記録する
		cb._nGeneration = _nGeneration + 1;

		// The child starts at this enemy's position and jumps for 0.5 s at height 1.5 to its spot;
		// a walk time of 1.0 lets it move once it has landed.
		cb._transform.position = pos;		// ジャンプ開始位置

		cb.setJump( 0.5f, 1.5f, ref div_pos );
		cb._walkTime = 1.0f;		//ジャンプ後即移動

		param.myCharaBehavior = cb;
		_battleManager.addCharaBehavior( cb, true );
	}

	//ビックリ演出
	public void dispExclamation() {
		//イレギュラー⇒!?を出す
		_statusGage.SetResultText( "!?", Color.white , 1.5f, TxtDamage.eMoveType.Jump, TxtDamage.eIconType.None );
	}
	
	// HP回復
	public void Heal(int healValue, long attackFlag, bool isSpecial = false, CharaBehavior healer = null ) {
		// Dead characters are not healed, and negative amounts count as 0. HP is capped at the
		// maximum, and the number shown is what was restored: 950/1000 healed by 100 shows +50.
		// The effect plays even for 0.
		if( IsAlive() == false ) {
			return;
		}
		if( healValue < 0 ) {
			healValue = 0;
		}

		// 警告HPかチェック
		bool	warnLife = isWarnLife();

		int		beforeHP = _param.hp;
		_param.hp = Mathf.Min( _param.hpMax, beforeHP + healValue );
		if( _param.isRaidBoss ) {
			EnemyManager.Get().SetRaidHp( _param.hp );
		}
		int		hprecover = _param.hp - beforeHP;
		string	result2 = "+" + hprecover.ToString();
		_statusGage.SetResultText( result2, Color.green );
		Vector3	effectPos = _transform.position + GroundManager.GetOffsetEffect();
		Vector3	effectScale = _bodyLocalScale;
		BattleEffectManager.Get().SetParticleSystem(
			false,
			( isSpecial ? "Prefab/BtEffect_SP_Heal" : "Prefab/BtEffect_NM_Heal" ),
			effectPos,
			effectScale
		);
		if( hprecover > 0 ) {
			_charaMat.SetHeal();
		}
		_charaStatus.CalcHeal( attackFlag );
		
		if( _type == eCharaType.PLAYER ) {
			if( _state == eCharaState.Wait || _state == eCharaState.None ) {
				// 瀕死状態解除
				if( warnLife && !isWarnLife() ) {
					// Re-entering the state swaps the warn motion back to the normal one.
					SetState( _state );
				}
			}
		}
	}

	// 暴走設定
	public void SetBerserk(bool flag) {
		_berserk = flag;
	}

	// ウェーブ開始時のサポートパワーアップ発動
	public void ExecWaveBonus() {
		// At wave start: WaveSupport powers up the members chosen by param5 and the job flag;
		// WaveUp adds a skill bonus, only inside an HP band when param5 is nonzero; WaveHeal heals
		// hpMax × param0; WaveSupportAll powers up every member.
		List<skillParameter>	skillWaveArray = _param.GetAbilityList( ABILITY_TYPE.WaveSupport );
		if( skillWaveArray != null && skillWaveArray.Count > 0 ) {
			eCharaType	charaType = _type;
			skillWaveArray.ForEach( delegate( skillParameter sparam ) {
				TARGET_TYPE		targetType = (TARGET_TYPE)sparam.param5;
				int				job_flag = sparam.iParam0;
				bool			used_limit;
				List<CharaBehavior>	listMember = BattleManager.Get().GetMemberList( charaType, targetType, this, null, out used_limit );
				foreach( CharaBehavior cb in listMember ) {
					if( job_flag != 0 && !Constants.GetJobFlag( job_flag, cb._param.jobType ) ) {
						continue;
					}
					CharaStatus.TimePowerUpData	data = new CharaStatus.TimePowerUpData();
					data._attack = sparam.param1;
					data._move = sparam.param2;
					data._defense = sparam.param3;
					data._critical = sparam.param4;
					data._flagUp = 0L;
					cb._charaStatus.CalcHeal( sparam.flag );
					cb._charaStatus.setSupport2( this,
						sparam,
						sparam.skillid, sparam.ability, SKILL_TYPE.NONE, data,
						sparam.param0,
						false
					);
					// When used_limit is false, only the first qualifying member is supported.
					if( !used_limit ) {
						break;
					}
				}
			} );
		}
		List<skillParameter>	skillWaveUpArray = _param.GetAbilityList( ABILITY_TYPE.WaveUp );
		float hpRate = _param.hp * _param.inv_hpMax;
		foreach( skillParameter skillUp in skillWaveUpArray ) {
			bool		UpEntry = true;
			float		hpMin = skillUp.param4;
			float		hpMax = skillUp.param5;
			// A nonzero upper bound limits the bonus to HP ratios from param4 to param5: 0.3 to
			// 0.6 applies at 50% HP but not at 70%.
			if( Mathf.Abs( hpMax ) > float.Epsilon ) {
				UpEntry = false;
				if( hpRate >= hpMin && hpRate <= hpMax ) {
					UpEntry = true;
				}
			}
			if( UpEntry ) {
				_param.AddSkillBonus( skillUp.param1, skillUp.param2, skillUp.param3 );
			}
		}

		//回復ウェーブ
		List<skillParameter>	skillHealArray = _param.GetAbilityList( ABILITY_TYPE.WaveHeal );
		foreach( skillParameter skill_param in skillHealArray ) {
			// 0.1 of 1200 heals 120.
			int heal_value = Mathf.FloorToInt( _param.hpMax * skill_param.param0 );
			Heal( heal_value, 0, false, this );
		}

		//味方全員に効果が乗るタイプのウェーブ発動スキル
		List<CharaBehavior>	players = BattleManager.Get().GetMemberList( _type, true, false, true, false );
		if( players != null && players.Count > 0 ) {
			List<skillParameter>	skillWaveSup = _param.GetAbilityList( ABILITY_TYPE.WaveSupportAll );
			foreach( CharaBehavior cb in players ) {
				foreach( skillParameter sparam in skillWaveSup ) {
					int		job_flag = sparam.iParam0;
					if( job_flag != 0 && !Constants.GetJobFlag( job_flag, cb._param.jobType ) ) {
						continue;
					}
					CharaStatus.TimePowerUpData	data = new CharaStatus.TimePowerUpData();
					data._attack = sparam.param1;
					data._move = sparam.param2;
					data._defense = sparam.param3;
					data._critical = sparam.param4;
					data._flagUp = 0L;
					cb._charaStatus.CalcHeal( sparam.flag );
					cb._charaStatus.setSupport2( this,
						sparam,
						sparam.skillid, sparam.ability, SKILL_TYPE.NONE, data,
						sparam.param0,
						false
					);
				}
			}
		}
	}
	//-----------------------------------------------------------------------------------
	// 自分が倒された時にパワーアップする
	public void ExecDeadBonus() {
		// Each Revenge ability applies a support to this character through SetSupport with its
		// param1, param3, flag and param0.
		List<skillParameter>	listSkillRevenge = _param.GetAbilityList( ABILITY_TYPE.Revenge );
		listSkillRevenge.ForEach( delegate( skillParameter skillRevenge ) {
			_charaStatus.SetSupport( 
				null,
				skillRevenge.param1,
				skillRevenge.param3,
				skillRevenge.flag,
				0L,
				0.0f,
				0.0f,
				0.0f,
				0.0f,
				skillRevenge.param0
			);
		});
	}
	
	// スキル要求
	public	virtual	void	RequestSkill( float chainRate ) {
		// Each ExtraChainRate multiplies the rate: 1.2 × 1.1 × 1.5 = 1.98.
		_skillRequest = true;
		_skillChainRate = chainRate;
		List<skillParameter>	skillArray = _param.GetAbilityList( ABILITY_TYPE.ExtraChainRate );
		skillArray.ForEach( delegate( skillParameter skillParam ) {
			_skillChainRate *= skillParam.param0;
		} );
	}
	
	//-----------------------------------------------------------------------------------

	// 追加時
	public virtual void OnAdd() {
	}
	//消滅時対策
	public virtual void OnDelete() {
		// Enemy treasure drops 1 unit above the body, and the treasure is cleared so a second call
		// drops nothing.
		if( _type == eCharaType.ENEMY ) {
			//@魔物撃破時の宝箱出現処理
			Vector3			dropPos = _bodyTransform.position;
			dropPos.y += 1.0f;
			if( _enemyInfo != null && _enemyInfo.treasure != TreasureType.None ) {
				_battleManager.ProduceTreasureBox( dropPos, _enemyInfo.treasure, _enemyInfo.enemyIdx, _param.isRaidBoss );
				_enemyInfo.treasure = TreasureType.None;
			}
		}
	}
	//壁にめり込んでいるかチェック
	public	void	checkPushWall() {
		// A character within 0.75 of an in-bounds wall on both axes takes a 10-point Force hit
		// with push 2 and the IGNOREWALL flag through AttackOther; only the first such wall
		// counts.
		if( _charaStatus._pushedIgnoreWall ) {
			return;		// 壁無視能力中
		}
		Vector3		realPos = _transform.position;
		List<Transform>	lt = _battleManager.getWallTransform();
		float		wallOffset = 0.75f;		// 回転動作を計算して求めた、入れない最小値
		foreach( Transform t in lt ) {
			if( t == null ) {
				continue;
			}
			Vector3		wallPos = t.position;
			if( !GroundManager.isInboundX( wallPos ) ) {
				continue;
			}
			if( Mathf.Abs( wallPos.x - realPos.x ) <= wallOffset && Mathf.Abs( wallPos.z - realPos.z ) <= wallOffset ) {
				AttackOther( eDamageType.Force, this, 10, 2.0f, Constants.AddAttackFlag( 0L, ATTACK_FLAG.IGNOREWALL ) );
				break;
			}
		}
	}

	//-----------------------------------------------------------------------------------
	//ジャンプアクション♪
	private struct sJumpWork
	{
		/// <summary>
		/// _bSetjumpTarget chooses whether X and Z move from _posJumpStart toward _posJumpTarget;
		/// _fJumpRate is the progress from 0 to 1.
		/// </summary>
		public bool		_bJump;
		public bool		_bSetjumpTarget;
		public float	_fJumpAllTime;
		public float	_fJumpPassTime;
		public float	_fJumpMaxHeight;
		public float	_fJumpRate;
		public Vector3	_posJumpStart;
		public Vector3	_posJumpTarget;
	};
	private sJumpWork	_jumpWork = new sJumpWork();
	public bool isJump() {
		bool	rv = _jumpWork._bJump;
		return rv;
	}
	public float getjumpRate() {
		float	rv = _jumpWork._fJumpRate;
		return rv;
	}
	public bool isOnceEndJump() {
		return _bOnceEndJump;
	}
	public bool isParachuting() {
		// Parachute characters count as parachuting until their first jump has finished; they are
		// skipped by searches, ignore damage and hide the gauge.
		bool	rv = _parachuteType && !_bOnceEndJump;
		return rv;
	}

	/// <summary>
	/// The start progress is pass_time / all_time, clamped to 0 to 1, and the position is applied
	/// at once so movement begins on the first frame.
	/// </summary>
	public void setJump( float all_time, float max_height, ref Vector3 pos, float pass_time ) {
		_jumpWork._bJump = true;
		_jumpWork._bSetjumpTarget = true;
		_jumpWork._fJumpAllTime = all_time > 0.0f ? all_time : 0.1f;	// a time of 0 (HIGHJUMP's) takes 0.1 s
		_jumpWork._fJumpPassTime = pass_time;
		_jumpWork._fJumpMaxHeight = max_height;
		float	rate = _jumpWork._fJumpPassTime / _jumpWork._fJumpAllTime;
		if( rate < 0.0f ) {
			rate = 0.0f;
		} else
		if( rate > 1.0f ) {
			rate = 1.0f;
		}
		_jumpWork._fJumpRate = rate;
		_jumpWork._posJumpStart = _transform.position;
		_jumpWork._posJumpTarget = pos;

		//低すぎるとおかしくなるので補正
		if( _jumpWork._fJumpAllTime < 0.0f ) {
			_jumpWork._fJumpAllTime = 0.1f;	
		}

		//スキル開始時の0フレームから移動するように
		updateJump_position( rate );
	}
	public void setJump( float all_time, float max_height, ref Vector3 pos ) {
		setJump( all_time, max_height, ref pos, 0.0f );
	}

	public void setJump( float all_time, float max_height ) {
		setJump( all_time, max_height, 0.0f );
	}
	public void setJump( float all_time, float max_height, float pass_time ) {
		// Height-only jump: X and Z are left to other movement.
		_jumpWork._bJump = true;
		_jumpWork._bSetjumpTarget = false;
		_jumpWork._fJumpAllTime = all_time;
		_jumpWork._fJumpPassTime = pass_time;
		_jumpWork._fJumpMaxHeight = max_height;
		float	rate = _jumpWork._fJumpPassTime / _jumpWork._fJumpAllTime;
		if( rate < 0.0f ) {
			rate = 0.0f;
		} else
		if( rate > 1.0f ) {
			rate = 1.0f;
		}
		_jumpWork._fJumpRate = rate;
		_jumpWork._posJumpStart = _transform.position;

		//低すぎるとおかしくなるので補正
		if( _jumpWork._fJumpAllTime < 0.0f ) {
			_jumpWork._fJumpAllTime = 0.1f;	
		}

		//スキル開始時の0フレームから移動するように
		updateJump_position( rate );
	}

	
	/// <summary>
	/// A jump that has not started waits while the character is hit, guarding, in a skill, stunned,
	/// dead or winning, or has such a state requested; once started, it runs to the end.
	/// </summary>
	private void updateJump() {
		if( _jumpWork._fJumpPassTime <= 0.0f ) {
			// 被弾やスキル中はジャンプを開始しない
			if( _state == eCharaState.ColliHit || _state == eCharaState.DamageL || _state == eCharaState.DamageS || _state == eCharaState.Dead || _state == eCharaState.Guard || _state == eCharaState.Skill || _state == eCharaState.Stun || _state == eCharaState.Win || isSkillAction ) {
				return;
			}
			if( _isStateReq == eCharaState.ColliHit || _isStateReq == eCharaState.DamageL || _isStateReq == eCharaState.DamageS || _isStateReq == eCharaState.Dead || _isStateReq == eCharaState.Guard || _isStateReq == eCharaState.Skill || _isStateReq == eCharaState.Stun || _isStateReq == eCharaState.Win ) {
				return;
			}
		}
		bool	endTrack = false;
		float	deltaTime = Time.deltaTime;
		_jumpWork._fJumpPassTime += deltaTime;
		float	rate = _jumpWork._fJumpPassTime / _jumpWork._fJumpAllTime;
		// Past the end the jump stops and sets _bOnceEndJump, which ends parachuting; walls are
		// checked after landing.
		if( rate > 1.0f ) {
			rate = 1.0f;
			endTrack = true;
			_jumpWork._bJump = false;

			//ジャンプ終了判定
			_bOnceEndJump = true;
		}
		_jumpWork._fJumpRate = rate;

		updateJump_position( rate );	//現在移動量適用

		// めり込んでいるかチェック
		if( endTrack ) {
			checkPushWall();		// めり込んでいるかチェック
		}
	}
	//移動量加算だけの関数作った
	private void updateJump_position( float rate ) {
		// Height follows max × sin(π × rate): with max 1.5 it is 1.06 at 0.25 and 1.5 at 0.5,
		// falling back toward 0. At the end the height is set exactly to 0, and targeted jumps
		// snap X and Z to the target.
		Vector3		bodyTransform = _bodyTransform.position;
		if( rate >= 1.0f ) {
			//着地ずれ問題の解消
			JumpHeight = 0.0f;
			bodyTransform.y = _fDefaultBodyY + JumpHeight;
			_bodyTransform.position = bodyTransform;
			//ターゲットへの着地
			if( _jumpWork._bSetjumpTarget ) {
				Vector3		posTarget = _jumpWork._posJumpTarget;
				Vector3		pos = _transform.position;
				pos.x = posTarget.x;
				pos.z = posTarget.z;
				_transform.position = pos;
			}
		} else {
			JumpHeight = _jumpWork._fJumpMaxHeight * Mathf.Sin( Mathf.PI * rate );
			bodyTransform.y = _fDefaultBodyY + JumpHeight;
			_bodyTransform.position = bodyTransform;
			//ターゲットに徐々に近づく
			if( _jumpWork._bSetjumpTarget ) {
				Vector3		pos = _jumpWork._posJumpStart + ( _jumpWork._posJumpTarget - _jumpWork._posJumpStart ) * rate;
				Vector3		pos2 = _transform.position;
				pos2.x = pos.x;
				pos2.z = pos.z;
				_transform.position = pos2;
			}
		}
	}
}
