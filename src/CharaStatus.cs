/*
 * Tracks the timed status effects and support buffs of one character and applies them to damage,
 * movement, healing and scale. The SetX methods start an effect, or clear it when given zero time
 * or count. Starting an effect checks the resist flag and scales the effect by the LowStatus
 * ability rate. UpdateParameter runs only during the Battle sequence: it counts every timer down,
 * fires damage or heal ticks, and ends each effect by calling its setter with zero. Support
 * entries live in _supportList and _supportList2, but readers see cached aggregates, so every list
 * change must be followed by SupportParamsUpdate or SupportParamsUpdate2. Incoming hits pass
 * through CalcAttackedPre and then CalcAttackedPost, which turns attack flags into setter calls;
 * CalcAttack adjusts outgoing hits and CalcHeal clears effects by flag.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------
/*! @brief  キャラクターのステータスコントローラ
*/ //-------------------------------------------------------------------------
public class CharaStatus
{
	//-----------------------------------------------------------------------
	/*!
		@brief	サポート用のデータ構造体
	 */
	//-----------------------------------------------------------------------
	private class SupportData
	{
		/// <summary>
		/// _attackUp is stored as 1 + rate and multiplied across entries, while _guardUp is a flat
		/// amount summed across entries.
		/// </summary>
		public float _attackUp;
		public int	_guardUp;
		public long	_registUp;
		public long _flagUp;
		public float _supportTime;				// -1なら無制限
		/// <summary>
		/// A positive _shieldNum makes the entry a shield that is used up by hits rather than by
		/// time: UpdateParameter does not tick its time, and its _registUp counts as shield regist
		/// (damage-cancelling) instead of ordinary regist.
		/// </summary>
		public int _shieldNum;
		public CharaBehavior _supportChara;
		public float _moveUp;
		public float _criticalUp;
		public float _atkSpeedUp;
		public float _atkPushPower;
	}

	/// <summary>
	/// One curse stack added by SetCurse; decCurse lowers _curseNum and removes the stack at zero.
	/// </summary>
	private class CurseData
	{
		/// <summary>
		/// Remaining count; getCurseNum sums it over all stacks and getCurseMaxNum takes the
		/// largest.
		/// </summary>
		public int		_curseNum;
		/// <summary>
		/// Per-stack damage, at least 1; getCurseDamage sums it over all stacks.
		/// </summary>
		public int		_curseDamage;
	}

	/// <summary>
	/// Used in two roles: inside each SupportData2 its fields are deltas added to a base, and in
	/// _supprotTimePowerUp they hold the clamped combined multipliers.
	/// </summary>
	public class TimePowerUpData
	{
		public float	_attack;
		public float	_attackNormal;
		public float	_attackSkill;
		public float	_move;
		public float	_defense;
		public float	_critical;
		public float	_atkSpeedUp;
		public long		_flagUp;

		/// <summary>
		/// True if any delta moves in the character's favour. Negative _defense counts as a gain
		/// because the combined _defense multiplies incoming damage in CalcAttackedPre; _atkSpeedUp
		/// is also treated as a gain when negative. _flagUp is not considered.
		/// </summary>
		public bool isPowerUp()
		{
			bool bRet = false;
			bRet |= (_attack > 0f);
			bRet |= (_attackNormal > 0f);
			bRet |= (_attackSkill > 0f);
			bRet |= (_move > 0f);
			bRet |= (_defense < 0f);
			bRet |= (_critical > 0f);
			bRet |= (_atkSpeedUp < 0f);
			return bRet;
		}

		/// <summary>
		/// Mirror of isPowerUp, so both can be true at once; for example, _attack 0.2 with _move
		/// -0.1 triggers both the up and the down effect in setSupport2.
		/// </summary>
		public bool isPowerDown()
		{
			bool bRet = false;
			bRet |= (_attack < 0f);
			bRet |= (_attackNormal < 0f);
			bRet |= (_attackSkill < 0f);
			bRet |= (_move < 0f);
			bRet |= (_defense > 0f);
			bRet |= (_critical < 0f);
			bRet |= (_atkSpeedUp > 0f);
			return bRet;
		}
	}

	/// <summary>
	/// Timed buff or debuff entry whose identity is the supporter, ability ID, ability type and
	/// skill; its _supportData deltas are summed by the inner_Get*2 methods.
	/// </summary>
	private class SupportData2
	{
		public CharaBehavior		_supportChara;
		public int					_supportAbilityID;
		public ABILITY_TYPE			_supportAbilityType;
		public skillParameter		_supportAbility;
		public float				_supportTime;
		/// <summary>
		/// Set equal to _supportTime whenever the entry is written and never counted down, so it
		/// keeps the starting duration.
		/// </summary>
		public float				_supportFullTime;
		public TimePowerUpData		_supportData;

		// スキルにつける場合
		public SKILL_TYPE			_supportSkill = SKILL_TYPE.NONE;

		/// <summary>
		/// Key comparison used by setSupport2 to merge a repeat application; time and power-up data
		/// are deliberately not compared, so a match is overwritten with the new values.
		/// </summary>
		public bool checkSame(SupportData2 data)
		{
			bool bRet = false;

			bRet = ( _supportChara == data._supportChara );
			bRet = ( bRet && (_supportAbilityID == data._supportAbilityID) );
			bRet = ( bRet && (_supportAbilityType == data._supportAbilityType) );
			bRet = ( bRet && (_supportSkill == data._supportSkill) );

			return bRet;
		}
	}

	/// <summary>プッシュ力</summary>
	public float		_pushedPower;
	/// <summary>プッシュ時間</summary>
	public float		_pushedTime;
	/// <summary>プッシュ時間(最大量)</summary>
	public float		_pushedTimeMax;
	/// <summary>プッシュ時に壁を無視するか</summary>
	public bool			_pushedIgnoreWall;
	/// <summary>
	/// Only reset in this class; it is read while an ignore-wall push is active to decide when that
	/// push ends.
	/// </summary>
	public bool			_wallContact = false;
	/// <summary>歩くスピード倍率</summary>
	public float		_walkRate = 1f;
	/// <summary>減速倍率</summary>
	public float		_slowRate = 1f;
	/// <summary>減速時間</summary>
	private float		_slowTime;
	/// <summary>停止時間</summary>
	private float		_stopTime;
	/// <summary>弱体時間</summary>
	private float		_boneTime;
	/// <summary>盲目時間</summary>
	private float		_blindTime;
	/// <summary>毒時間</summary>
	private float		_poisonTime;
	/// <summary>
	/// Tick interval for poison, reloaded into _poisonTime after each damage tick.
	/// </summary>
	private float		_poisonTimeMax;
	/// <summary>
	/// Remaining poison ticks; isPoison and the tick loop test this count, not _poisonTime.
	/// </summary>
	private int			_poisonNum;
	/// <summary>毒ダメージ数</summary>
	public int			_poisonDamage;
	/// <summary>ダウン時間</summary>
	public float		_downTime;
	/// <summary>常時効果時間</summary>
	public float		_alwaysTime;

	/// <summary>
	/// Countdown per Heal ability, indexed in step with _skillHealList; both stay null when the
	/// character has no Heal ability.
	/// </summary>
	private float[]		_abilityHealTime;
	private List<skillParameter>	_skillHealList;
	/// <summary>
	/// Countdown per HeroOne ability, indexed by position in _skillHeroOneList; it is sized from
	/// the unfiltered list, so it is at least as long as that list.
	/// </summary>
	private float[]		_abilityHeroOneTime;
	private List<skillParameter>	_skillHeroOneList;

	/// <summary>リジェネ時間</summary>
	public float		_regenerationTime;
	/// <summary>
	/// Interval reloaded into _regenerationTime after each heal tick.
	/// </summary>
	public float		_regenerationTimeMax;
	/// <summary>
	/// Remaining heal ticks; zero disables regeneration.
	/// </summary>
	public int			_regenerationNum;
	public int			_regenerationValue;
	/// <summary>
	/// Attack flags passed to Heal on each regeneration tick.
	/// </summary>
	public long			_regenerationFlag;

	/// <summary>撃破ダメージ時間</summary>
	public float		_crackupTime;
	/// <summary>
	/// Interval reloaded into _crackupTime after each damage tick.
	/// </summary>
	public float		_crackupTimeMax;
	/// <summary>
	/// Remaining crackup ticks; isCrackup tests this count.
	/// </summary>
	private int			_crackupNum;
	public int			_crackupDamage;
	/// <summary>沈黙時間</summary>
	public float		_silentTime;
	/// <summary>鋼鉄結界時間</summary>
	public float		_steelGuardTime;

	/// <summary>
	/// Active curse stacks; SetCurse appends one stack per non-resisted call, so several stacks can
	/// coexist.
	/// </summary>
	private List<CurseData>	_curseList;

	/// <summary>最小化 時間</summary>
	public float		_minimumTime;
	/// <summary>最大化 時間</summary>
	public float		_maximumTime;

	/// <summary> ステージギミックの道の歩くスピード倍率 </summary>
	public float		_land_WalkRate = 1f;

	/// <summary>サポート用</summary>
	private List<SupportData>	_supportList;
	/// <summary>攻撃倍率</summary>
	private float		_support_SupportAttack = 1f;
	/// <summary>ガード量</summary>
	private int			_support_SupportGuard;
	/// <summary>登録フラグ</summary>
	private long		_support_SupportRegist;
	/// <summary>付加フラグ</summary>
	private long		_support_ShieldFlag;
	/// <summary>耐性フラグ</summary>
	private long		_support_ShieldRegist;
	/// <summary>移動速度倍率</summary>
	private float		_support_SupportMove = 1f;
	/// <summary>クリティカル率上昇量</summary>
	private float		_support_SupportCritical;
	/// <summary>攻撃速度倍率</summary>
	private float		_support_SupportAtkSpeed = 1f;
	/// <summary>攻撃時の吹き飛ばし倍率増加</summary>
	private float		_support_SupportAtkPushPower = 0f;

	/// <summary>
	/// Timed support entries, combined additively and with clamps into _supprotTimePowerUp by
	/// SupportParamsUpdate2.
	/// </summary>
	private List<SupportData2>	_supportList2;
	/// <summary>
	/// Holds the combined multipliers. Its _attack field is set to 1 here and not recomputed,
	/// because each entry's _attack is folded into _attackNormal and _attackSkill instead.
	/// </summary>
	private TimePowerUpData		_supprotTimePowerUp = new TimePowerUpData();
	/// <summary>鋼鉄結界エフェクト</summary>
	private Transform	_SteelGuardEffect;

	/// <summary>サイズの変更 開始時間</summary>
	private float		_statusScaleAllTime;
	/// <summary>
	/// Seconds elapsed in the current scale animation; progress is this divided by
	/// _statusScaleAllTime.
	/// </summary>
	private float		_statusScalePassTime;
	/// <summary>
	/// Scale at the moment calcStatusParam started the animation, so a change made mid-animation
	/// continues from the current size.
	/// </summary>
	private Vector3		_statusScale_work_start	= Vector3.one;
	private Vector3		_statusScale_work_end = Vector3.one;
	/// <summary>サイズの変更中か</summary>
	private bool		_bStatusScale;
	/// <summary>
	/// True only from the update that finishes the scale animation until the next
	/// UpdateParameterFrame call.
	/// </summary>
	private bool		_bStatusScaleAnimEnd;

	/// <summary>
	/// Factors set by SetMinimum and multiplied with the matching _maximum factors in
	/// calcStatusParam; 1 means no effect.
	/// </summary>
	private float		_statusScale_minimum = 1f;
	private float		_statusAtk_minimum	= 1f;
	private float		_statusMov_minimum	= 1f;
	private float		_statusDef_minimum	= 1f;
	private float		_statusBodyRadius_minimum	= 1f;
	private float		_statusAtkRadius_minimum	= 1f;

	/// <summary>
	/// Factors set by SetMaximum; because both sets are multiplied, minimum and maximum can be
	/// active together.
	/// </summary>
	private float		_statusScale_maximum = 1f;
	private float		_statusAtk_maximum	= 1f;
	private float		_statusMov_maximum	= 1f;
	private float		_statusDef_maximum	= 1f;
	private float		_statusBodyRadius_maximum	= 1f;
	private float		_statusAtkRadius_maximum	= 1f;

	private CharaBehavior _myBehavior;
	/// <summary>
	/// Job read once at construction; the push-power getters choose near or long by this value.
	/// </summary>
	private JOB_TYPE	_myJob;

	/// <summary>
	/// Makes the start-of-battle status icons in UpdateParameter show only once.
	/// </summary>
	private bool	_firstInfo;

	//-----------------------------------------------------------------------
	/*!
		@brief	コンストラクタ
		@param	parent: キャラクタビヘイビア
	 */
	//-----------------------------------------------------------------------
	public CharaStatus(CharaBehavior parent)
	{
		_myBehavior = parent;
		// The parent's BattleParam must already be set, because the job and the ability lists are
		// read from it here.
		_myJob = _myBehavior._param.jobType;

		_pushedPower		= 0f;
		_pushedTime			= 0f;
		_pushedTimeMax		= 0f;
		_pushedIgnoreWall	= false;
		_wallContact		= false;

		_walkRate			= 1.0f;
		_slowRate			= 1.0f;
		_slowTime			= 0.0f;

		_stopTime			= 0.0f;

		_boneTime			= 0.0f;

		_blindTime			= 0.0f;

		_poisonTime			= 0.0f;
		_poisonNum			= 0;
		_poisonDamage		= 0;

		_alwaysTime			= 0.0f;

		_regenerationTime	= 0.0f;
		_regenerationNum	= 0;
		_regenerationValue	= 0;
		_regenerationFlag	= 0;

		_silentTime			= 0.0f;

		_steelGuardTime		= 0.0f;

		_crackupTime		= 0f;
		_crackupNum			= 0;
		_crackupDamage		= 0;

		_minimumTime		= 0f;
		_maximumTime		= 0f;

		_supportList		= new List<SupportData>(10);
		_supportList2		= new List<SupportData2>(10);

		_supprotTimePowerUp._attack			= 1f;
		_supprotTimePowerUp._attackNormal	= 1f;
		_supprotTimePowerUp._attackSkill	= 1f;
		_supprotTimePowerUp._move			= 1f;
		_supprotTimePowerUp._defense		= 1f;
		_supprotTimePowerUp._critical		= 0f;
		_supprotTimePowerUp._flagUp			= 0;
		_supprotTimePowerUp._atkSpeedUp		= 1f;

		// A zero-time SetSlow skips the resist check and just sets the neutral slow rate, the walk
		// rate and the walk animation speeds, so charaAnim must already hold those motions.
		SetSlow(null, 1.0f, 0.0f, 0);

		_firstInfo = false;

		_land_WalkRate = 1f;

		_curseList = new List<CurseData>();

		_abilityHealTime = null;
		_skillHealList = null;
		BattleParam bp = _myBehavior._param;
		// The Heal list is kept by reference, and every timer starts at 0, so the first heal fires
		// on the first battle update.
		List<skillParameter> abilityHealList = bp.GetAbilityList(ABILITY_TYPE.Heal);
		if( null != abilityHealList && abilityHealList.Count > 0 )
		{
			_skillHealList = abilityHealList;
			_abilityHealTime = new float[abilityHealList.Count];
			for( int i=0;i<_abilityHealTime.Length;i++ )
			{
				_abilityHealTime[i] = 0.0f;
			}
		}

		_abilityHeroOneTime = null;
		_skillHeroOneList = null;
		// Only HeroOne entries with a non-zero param4 are kept, since param4 is the heal fraction
		// in UpdateParameter; if none remain, the list is set back to null so the update skips the
		// block.
		List<skillParameter> abilityHeroOneList = bp.GetAbilityList(ABILITY_TYPE.HeroOne);
		if( null != abilityHeroOneList && abilityHeroOneList.Count > 0 )
		{
			_skillHeroOneList = new List<skillParameter>();
			foreach( skillParameter skill in abilityHeroOneList )
			{
				float time = skill.param4;
				if( Mathf.Abs(time) > Mathf.Epsilon )
				{
					_skillHeroOneList.Add(skill);
				}
			}
			if( _skillHeroOneList.Count > 0 )
			{
				_abilityHeroOneTime = new float[abilityHeroOneList.Count];
				for( int i=0;i<_abilityHeroOneTime.Length;i++ )
				{
					_abilityHeroOneTime[i] = 0.0f;
				}
			}
			else
			{
				_skillHeroOneList = null;
			}
		}
	}

	/// <summary>サイズの変更中か</summary>
	internal bool isStatusScale			{ get { return _bStatusScale; } }
	/// <summary>
	/// One-frame signal that the scale animation just reached its target; UpdateParameterFrame
	/// clears it.
	/// </summary>
	internal bool isStatusScaleAnimEnd	{ get { return _bStatusScaleAnimEnd; } }

	/// <summary>サイズの変更 開始時間</summary>
	internal float statusScaleAllTime		{ get { return _statusScaleAllTime; } }
	internal float statusScalePassTime	{ get { return _statusScalePassTime; } }
	internal Vector3 statusScale_work_end	{ get { return _statusScale_work_end; } }

	//-----------------------------------------------------------------------
	/*!
		@brief	パラメータ更新
		@param	なし
	 */
	//-----------------------------------------------------------------------
	public void UpdateParameter()
	{
		// 戦闘時以外はスルー
		if( BattleManager.Get().GetBattleSequence() != BattleManager.eBattleSeq.Battle )
		{
			// Outside the Battle sequence nothing ticks, so all effect timers freeze rather than
			// expire.
			return;
		}

		float deltaTime = BattleManager.GetDeltaTime();

		if(this._pushedTime > 0.0f)
		{
			// Push strength falls off linearly with the remaining time. For example, power 10, max
			// 1, remaining 0.5 and delta 0.02 move the character 0.1. The sign is +1 for PLAYER
			// and -1 otherwise.
			float push_time = this._pushedTime / this._pushedTimeMax;
			float push = ((int)this._myBehavior._type == (int)eCharaType.PLAYER ? 1f : -1f) * this._pushedPower * push_time * deltaTime;
			this._myBehavior.MoveCore(new Vector3(push, 0, 0));

			// An ignore-wall push does not count down; it continues until _wallContact is false or
			// x passes 1.5 times the ground width, and then it clears its own time, power and
			// flag.
			if(this._pushedIgnoreWall)
			{
				if(!this._wallContact || this._myBehavior._transform.position.x > GroundManager.groundWidth*1.5f)
				{
					this._pushedTime = 0;
					this._pushedPower = 0;
					this._pushedIgnoreWall = false;
				}
			}
			else if((this._pushedTime -= deltaTime) <= 0.0f)
			{
				this._pushedPower = 0;
				this._pushedIgnoreWall = false;
			}
		}

		if(this._slowTime > 0.0f)
		{
			this._slowTime -= deltaTime;

			if(this._slowTime <= 0.0f)
			{
				// Expiry goes through the setter with zero time, which restores the walk rate and
				// animation speeds without showing a status message.
				SetSlow(null, 1.0f, 0.0f, 0, true);
			}
		}

		if(this._stopTime > 0.0f)
		{
			this._stopTime -= deltaTime;

			if(this._stopTime <= 0.0f)
			{
				// SetStop with zero time re-enables animation and calls checkPushWall.
				this.SetStop(null, 0, 0, true);
			}
		}

		if(this._boneTime > 0.0f)
		{
			this._boneTime -= deltaTime;

			if(this._boneTime <= 0.0f)
			{
				this.SetBone(null, 0, 0, true);
			}
		}

		if(this._blindTime > 0.0f)
		{
			this._blindTime -= deltaTime;

			if(this._blindTime <= 0.0f)
			{
				this.SetBlind(null, 0, 0, true);
			}
		}

		// Poison tick: the first damage lands one full interval after application, because
		// SetPoison loads _poisonTime with the interval. For example, 15 ticks at 4.2 s give 63 s
		// of poison.
		if(this._poisonNum > 0)
		{
			this._poisonTime -= deltaTime;

			if(this._poisonTime <= 0.0f)
			{
				// The ISPOISON flag is what CalcAttackedPre and CalcAttackedPost test to keep this
				// tick from being changed by the defense rate and the stop bonus, and to keep it
				// from breaking a stop.
				CharaBehavior.AttackOther(eDamageType.Force, this._myBehavior, this._poisonDamage, 0, Constants.AddAttackFlag(0, ATTACK_FLAG.ISPOISON));

				this._poisonTime = this._poisonTimeMax;
				this._poisonNum--;
			}
		}

		if(this._crackupNum > 0)
		{
			this._crackupTime -= deltaTime;

			if(this._crackupTime <= 0.0f)
			{
				// ISCRACKUP additionally makes CalcAttackedPre skip the guard subtraction for this
				// tick.
				CharaBehavior.AttackOther(eDamageType.Force, this._myBehavior, this._crackupDamage, 0, Constants.AddAttackFlag(0, ATTACK_FLAG.ISCRACKUP));

				this._crackupTime = this._crackupTimeMax;
				this._crackupNum--;
			}
		}

		bool bSupportDataChanged = false;
		// Iterates backwards so Remove does not skip entries. Shield entries and entries with
		// negative time, which SetSupport_noCheckTime uses for unlimited, are never ticked.
		for( int i=_supportList.Count-1;i>=0;i-- )
		{
			SupportData elem = _supportList[i];
			if( elem._shieldNum <= 0 && elem._supportTime >= 0.0f )
			{
				elem._supportTime -= deltaTime;
				if( elem._supportTime <= 0.0f )
				{
					_supportList.Remove(elem);
					bSupportDataChanged = true;
				}
			}
		}
		// The cached support values are recomputed only when an entry actually expired.
		if( bSupportDataChanged )
		{
			SupportParamsUpdate();
		}
		bool bSupportDataChanged2 = false;
		for( int i=_supportList2.Count-1;i>=0;i-- )
		{
			SupportData2 elem = _supportList2[i];
			// Entries stored with time -1 by setSupport2 never pass this test and so never expire.
			if( elem._supportTime > 0.0f )
			{
				elem._supportTime -= deltaTime;
				if( elem._supportTime <= 0.0f )
				{
					_supportList2.Remove(elem);
					bSupportDataChanged2 = true;
				}
			}
		}
		if( bSupportDataChanged2 )
		{
			SupportParamsUpdate2();
		}

		if(this._silentTime > 0.0f)
		{
			this._silentTime -= deltaTime;

			if(this._silentTime <= 0.0f)
			{
				this.SetSilent(null, 0, 0, false);
			}
		}

		if(this._steelGuardTime > 0.0f)
		{
			this._steelGuardTime -= deltaTime;

			if(this._steelGuardTime <= 0.0f)
			{
				this.SetSteelGuard(0.0f);
			}
		}

		if(this._minimumTime > 0.0f)
		{
			this._minimumTime -= deltaTime;

			if(this._minimumTime <= 0.0f)
			{
				// SetMinimum with zero resets the minimum factors and starts the scale animation
				// back toward normal size.
				this.SetMinimum(0.0f,0);
			}
		}

		if(this._maximumTime > 0.0f)
		{
			this._maximumTime -= deltaTime;

			if(this._maximumTime <= 0.0f)
			{
				this.SetMaximum(0.0f,0);
			}
		}


		// スキル判定
		BattleParam param = _myBehavior._param;

		// Heal ability: each entry heals hpMax × param0 every param1 seconds, with 3 s used when
		// param1 is not positive. For example, hpMax 1000 and param0 0.02 heal 20. Adding the
		// interval, rather than assigning it, keeps the cadence steady despite frame overshoot.
		if( null != _skillHealList && null != _abilityHealTime )
		{
			for( int i=0;i<_skillHealList.Count;i++ )
			{
				skillParameter skill = _skillHealList[i];

				_abilityHealTime[i] -= deltaTime;
				if( _abilityHealTime[i] <= 0.0f )
				{
					float time = skill.param1;
					if( time <= float.Epsilon )
					{
						time = 3.0f;
					}
					_abilityHealTime[i] += time;

					int healValue = (int)(param.hpMax*skill.param0);
					_myBehavior.Heal(healValue, 0);
				}
			}
		}

		// HeroOne heal: its timer runs only while the condition holds, so it pauses rather than
		// resets when the condition fails.
		if( null != _skillHeroOneList && null != _abilityHeroOneTime )
		{
			int charaType = (int)_myBehavior._type;
			int field_job = 0;
			if( charaType == (int)eCharaType.PLAYER )
			{
				field_job = PlayerManager.Get().FieldJobType;
			}
			else
			{
				field_job = EnemyManager.Get().FieldJobType;
			}
			List<CharaBehavior> list = BattleManager.Get().GetMemberList(_myBehavior._type, false, false, true, false);

			for( int i=0;i<_skillHeroOneList.Count;i++ )
			{
				skillParameter skill = _skillHeroOneList[i];
				bool bHealTarget = false;
				int field_job_flag = skill.iParam0;
				// Every bit of iParam0 must be set in the side's field job mask. For example,
				// 0b0110 against field 0b1110 passes, but against 0b0100 it fails.
				if( (field_job_flag & field_job) == field_job_flag )
				{
					int neededJobNum = (int)skill.param0;
					int myJobNum = 0;
					foreach( CharaBehavior chara in list )
					{
						if( chara != null && chara._isActive )
						{
							// Counts active members whose job bit is in the mask; jobs 1, 2 and 3
							// give bits 2, 4 and 8, so mask 0b0110 counts two. The heal is allowed
							// when that count is at least param0.
							int job_flag = (1 << (int)chara._param.jobType);
							if( (job_flag & field_job_flag) != 0 )
							{
								myJobNum++;
							}
						}
					}
					if( myJobNum >= neededJobNum )
					{
						bHealTarget = true;
					}
				}
				if( bHealTarget )
				{
					_abilityHeroOneTime[i] -= deltaTime;
					if( _abilityHeroOneTime[i] <= 0.0f )
					{
						float time = skill.param5;
						if( time <= float.Epsilon )
						{
							time = 3.0f;
						}
						_abilityHeroOneTime[i] += time;

						// Heals hpMax × param4 every param5 seconds, with 3 s used when param5 is
						// not positive.
						int healValue = (int)(param.hpMax*skill.param4);
						_myBehavior.Heal(healValue, 0);
					}
				}
			}
		}

		if( BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle )
		{
			// The Invisible ability hides the character only with no nearby enemies, inside the
			// ground bounds, alive, and not stopped, steel-guarded, mutating, resurrecting or
			// thrown; any failing condition makes it visible again on the same update.
			skillParameter invisible = param.GetAbility(ABILITY_TYPE.Invisible, null);
			if( invisible != null )
			{
				if( _myBehavior._nearEnemyList.Count <= 0
				&&	GroundManager.isInboundX(_myBehavior._transform.position)
				&&	_myBehavior.IsAlive()
				&&	!isStop()
				&&	!isSteelGuard()
				&&	!_myBehavior.isMutating()
				&&	!_myBehavior.isResurrecting()
				&&	!_myBehavior.isThrown()
				)
				{
					_myBehavior.SetVisible(false);
				}
				else
				{
					_myBehavior.SetVisible(true);
				}
			}
		}

		// SetRegeneration starts the timer at 0, so the first heal lands on the next battle update
		// and then every _regenerationTimeMax seconds until the count runs out.
		if(this._regenerationNum > 0)
		{
			this._regenerationTime -= deltaTime;

			if(this._regenerationTime <= 0.0f)
			{
				this._myBehavior.Heal(this._regenerationValue, this._regenerationFlag);

				this._regenerationTime = this._regenerationTimeMax;
				this._regenerationNum--;
			}
		}

		// Runs once, on the first battle update, to show icons for buffs that were already in
		// place at the start, such as chain-story attack or support entries added before battle.
		if( !_firstInfo )
		{
			_firstInfo = true;
			if( param.chainStoryAtk > 1f
			||	param.isAbilityAttackPowerUp_First()
			||	(GetSupportAttack() > 1f)
			||	(GetSupportAttackNormal2() > 1f)
			)
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp);
			}
			if( param.isAbilityDefencePowerUp_First()
			||	(GetSupportGuard() > 0)
			||	(GetSupportGuard2() < 1f)
			)
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp);
			}
			if( GetSupportRegist() != 0 || GetShieldRegist() != 0 )
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.RegistUp);
			}
			if( GetSupportFlag() != 0 || GetSupportFlag2() != 0 )
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeaponUp);
			}
		}

		// Scale animation: y and z move linearly from start to end, while x adds a decaying wobble
		// (1 - t) × 0.1 × sin(12πt), which is six oscillations over the animation. For example, at
		// t = 1/24 the wobble adds about 0.096, and at t = 0.5 it adds 0.
		if( _bStatusScale )
		{
			_statusScalePassTime +=	BattleManager.GetDeltaTime();

			float time = (_statusScalePassTime/_statusScaleAllTime);

			// On completion the scale snaps exactly to the target and the body's local position is
			// restored, so rounding from the lerp does not remain.
			if( time >= 1.0f )
			{
				_bStatusScale = false;
				_myBehavior._transform.localScale = _statusScale_work_end;
				_myBehavior._bodyTransform.localPosition = _myBehavior._bodyLocalPosition;
				_bStatusScaleAnimEnd = true;
			}
			else
			{
				Vector3 size = _statusScale_work_start;
				size.x += (_statusScale_work_end.x - size.x) * time + ( 1.0f - time ) * 0.1f * Mathf.Sin( 12.0f * Mathf.PI * time );
				size.y += (_statusScale_work_end.y - size.y) * time;
				size.z += (_statusScale_work_end.z - size.z) * time;
				_myBehavior._transform.localScale = size;
			}
		}
	}

	public void UpdateParameterFrame()
	{
		// Clears the one-frame end signal; anything reading isStatusScaleAnimEnd must do so before
		// this call in the frame after the animation ends.
		_bStatusScaleAnimEnd = false;
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	アビリティの効果時間をダウン計算
		@param	my_behavior: 自分のビヘイビア
		@param	flag: 状態フラグ
		@param	attacker: 攻撃者
		@return	効果時間ダウン量
	 */
	//-----------------------------------------------------------------------
	static private float getAbilityLowStatusTimeRate(CharaBehavior my_behavior, ATTACK_FLAG flag, CharaBehavior attacker)
	{
		// Sums (param0 - 1) over every LowStatus ability whose flag includes the effect, with a
		// floor of 0. For example, entries 0.8 and 0.7 give 1 - 0.2 - 0.3 = 0.5, halving the
		// duration or damage.
		float ret = 1f;

		BattleParam param = my_behavior._param;

		List<skillParameter> abilityLowStatusList = param.GetAbilityList(ABILITY_TYPE.LowStatus);
		if( null != abilityLowStatusList && abilityLowStatusList.Count > 0 )
		{
			abilityLowStatusList.ForEach(delegate(skillParameter skillLowStatus)
			{
				if( skillLowStatus != null && Constants.GetAttackFlag(skillLowStatus.flag, flag) )
				{
					ret += skillLowStatus.param0 - 1.0f;
				}
			});
			if( ret < 0f )
			{
				ret = 0f;
			}
		}

		return ret;
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	ダウン状態の設定
		@param	attacker: 攻撃者
		@param	time: 時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetDown(CharaBehavior attacker, float time, long resistFlag, bool forceEffect=true)
	{
		// Down uses the same pattern as the other timed effects: a positive time is checked
		// against resistFlag, optionally announced, scaled by the LowStatus rate and floored at
		// 0.001 so that a zero rate cannot turn the call into a clear.
		bool bResisted = false;

		if( time > 0 )
		{
			bResisted = Constants.GetAttackFlag(resistFlag,ATTACK_FLAG.DOWN);

			if( forceEffect )
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Down, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.DOWN, attacker);
				time *= timerate;
				if( time <= 0.001f )
				{
					time = 0.001f;
				}

				// Requests the down state on the behavior; isDown reads this request rather than
				// _downTime.
				_myBehavior._isDownReq = true;
			}
		}

		// A resisted call leaves any current down untouched, while a non-positive time writes it
		// through and so clears it.
		if( !bResisted )
		{
			this._downTime = time;
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	動き遅くなる状態の設定
		@param	attacker: 攻撃者
		@param	rate: レート
		@param	time: 時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetSlow(CharaBehavior attacker, float rate, float time, long resistFlag, bool forceEffect=true)
	{
		bool bResisted = false;

		if( time > 0 )
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.SLOW);
			// The particle and message appear when forceEffect is set or no slow is active; the
			// particle appears only when the slow is not resisted.
			if( forceEffect || _slowTime <= 0.0f )
			{
				if( !bResisted )
				{
					Vector3 pos = _myBehavior._transform.position + GroundManager.GetOffsetEffect();
					Transform target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusParalysis", pos, _myBehavior._bodyTransform.localScale);
					target_effect.parent = _myBehavior._transform;
				}

				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Slow, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.SLOW, attacker);
				time *= timerate;
				if( time <= 0.001f )
				{
					time = 0.001f;
				}
			}
		}

		// The rate applies even with zero time, which is how a clear restores rate 1. For example,
		// ability walk speed 1.2 and rate 0.5 give walk animations at speed 0.6.
		if( !bResisted )
		{
			this._slowRate = rate;
			this._slowTime = time;

			this._walkRate = calcMoveRate();

			this._myBehavior.charaAnim[eCharaMotionState.MotionWalk.ToString()].speed = _walkRate;
			this._myBehavior.charaAnim[eCharaMotionState.MotionWalkWarn.ToString()].speed = _walkRate;
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	移動・攻撃が停止状態の設定
		@param	attacker: 攻撃者
		@param	time: 時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetStop(CharaBehavior attacker, float time, long resistFlag, bool forceEffect=true)
	{
		bool bResisted = false;

		if(time > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.FREEZE);

			if( forceEffect || _stopTime <= 0.0f )
			{
				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Freeze, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.FREEZE, attacker);
				time *= timerate;
				if( time <= 0.001f )
				{
					time = 0.001f;
				}
			}
		}

		// A resisted freeze keeps the current stop time, but the animation switch below is still
		// recomputed from it.
		if( !bResisted )
		{
			this._stopTime = time;
		}

		// Animation is disabled while stopped; when the stop ends, checkPushWall is called.
		bool bValidAnim = (this._stopTime <= 0.0f);
		this._myBehavior.charaAnimationEnable = bValidAnim;

		if( bValidAnim )
		{
			this._myBehavior.checkPushWall();
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	弱体状態の設定
		@param	attacker: 攻撃者
		@param	time: 時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetBone(CharaBehavior attacker, float time, long resistFlag, bool forceEffect=true)
	{
		// リンゴ以外は無視(一時しのぎ)
		if( _myBehavior._type != eCharaType.PLAYER )
		{
			// For any other character type this returns before touching state, so neither applying
			// nor clearing has an effect.
			return;
		}

		bool bResisted = false;
		if(time > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.BONE);

			if( forceEffect || _boneTime <= 0.0f )
			{
				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Bone, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.BONE, attacker);
				time *= timerate;
				if( time <= 0.001f )
				{
					time = 0.001f;
				}
			}
		}

		if( !bResisted )
		{
			this._boneTime = time;

			// The material shows the state while _boneTime is positive. CalcAttack halves the
			// character's outgoing damage and CalcAttackedPre multiplies incoming damage by 1.5
			// during this state.
			this._myBehavior._charaMat.SetBone(this._boneTime > 0.0f);
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	目隠し状態の設定
		@param	attacker: 攻撃者
		@param	time: 時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetBlind(CharaBehavior attacker, float time, long resistFlag, bool forceEffect=true)
	{
		bool bResisted = false;
		if(time > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.BLIND);

			if( forceEffect || _blindTime <= 0.0f )
			{
				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Blind, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.BLIND, attacker);
				time *= timerate;
				if( time <= 0.001f )
				{
					time = 0.001f;
				}
			}
		}

		if( !bResisted )
		{
			this._blindTime = time;

			// The blend rate is 0 while blind and 1 otherwise.
			this._myBehavior._charaMat.SetBlendRate(this._blindTime > 0.0f ? 0.0f : 1.0f);
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	毒状態の設定
		@param	attacker: 攻撃者
		@param	num: 発生数
		@param	dmgRate: ダメージ率
		@param	time: 進行時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetPoison(CharaBehavior attacker, int num, float dmgRate, float time, long resistFlag, bool forceEffect)
	{
		bool bResisted = false;

		int num_old = _poisonNum;
		float hpMax = _myBehavior._param.hpMax;
		// Damage per tick is hpMax × dmgRate, truncated. A clear call with zero time or count
		// skips the resist branch and writes a count of 0.
		int damage = (int)( hpMax*dmgRate );

		if(time > 0 && num > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.POISON);

			if( forceEffect || _poisonNum <= 0 )
			{
				if( !bResisted )
				{
					Vector3 pos = _myBehavior._transform.position + GroundManager.GetOffsetEffect();
					Transform target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", pos, _myBehavior._bodyTransform.localScale);
					target_effect.parent = _myBehavior._transform;
				}

				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Poison, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.POISON, attacker);
				// The LowStatus rate scales damage per tick, not duration. For example, hpMax
				// 1000, dmgRate 0.05 and rate 0.5 give 25 per tick, floored at 1.
				dmgRate *=  timerate;
				damage = (int)( hpMax*dmgRate );
				if( damage <= 0 )
				{
					damage = 1;
				}
			}
		}

		if( !bResisted )
		{
			// Reapplying replaces the remaining count but keeps the current tick timing and
			// interval; the interval is loaded only when the character was not already poisoned.
			this._poisonNum = num;
			if( num_old <= 0 )
			{
				this._poisonTime = this._poisonTimeMax = time;
			}

			int dmg_old = _poisonDamage;
			if( num_old > 0 )
			{
				// While already poisoned, the stronger of the old and new damage is kept, so a
				// weaker reapplication only refreshes the count.
				_poisonDamage = (dmg_old<damage) ? damage : dmg_old;
			}
			else
			{
				_poisonDamage = damage;
			}
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	撃破ダメージ状態の設定
		@param	attacker: 攻撃者
		@param	num: 発生数
		@param	dmgRate: ダメージ率
		@param	time: 進行時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetCrackup(CharaBehavior attacker, int num, float dmgRate, float time, long resistFlag, bool forceEffect)
	{
		bool bResisted = false;

		// Same stacking rules as SetPoison, tracked with the crackup fields.
		int num_old = _crackupNum;
		float hpMax = _myBehavior._param.hpMax;
		int damage = (int)( hpMax*dmgRate );

		if(time > 0 && num > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.CRACKUP);

			if( forceEffect || _crackupNum <= 0 )
			{
				if( !bResisted )
				{
					Vector3 pos = _myBehavior._transform.position + GroundManager.GetOffsetEffect();
					Transform target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", pos, _myBehavior._bodyTransform.localScale);
					target_effect.parent = _myBehavior._transform;
				}

				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Crackup, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.CRACKUP, attacker);
				dmgRate *=  timerate;
				damage = (int)( hpMax*dmgRate );
				if( damage <= 0 )
				{
					damage = 1;
				}
			}
		}

		if( !bResisted )
		{
			this._crackupNum = num;
			if( num_old <= 0 )
			{
				this._crackupTime = this._crackupTimeMax = time;
			}

			int dmg_old = _crackupDamage;
			if( num_old > 0 )
			{
				_crackupDamage = (dmg_old<damage) ? damage : dmg_old;
			}
			else
			{
				_crackupDamage = damage;
			}
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	永続支援型の設定
		@param	supportChara: 支援したキャラビヘイビア
		@param	attackRate: 攻撃力
		@param	guardRate: 防御力
		@param	registFlag: 登録フラグ
		@param	additionFlag: 付加フラグ
		@param	moveRate: 移動速度
		@param	criticalUp: クリティカル率上昇量
		@param	atkSpeedUp: 攻撃速度
		@param	push_power: 攻撃時の吹き飛ばし
		@param	supportTime: 持続時間
	 */
	//-----------------------------------------------------------------------
	public void SetSupport(CharaBehavior supportChara, float attackRate, float guardRate, long registFlag, long additionFlag, float moveRate, float criticalUp, float atkSpeedUp, float push_power, float supportTime)
	{
		// Only a positive duration is accepted here; SetSupport_noCheckTime accepts zero or
		// negative as unlimited.
		if( supportTime > 0f )
		{
			SetSupport_noCheckTime(supportChara, attackRate, guardRate, registFlag, additionFlag, moveRate, criticalUp, atkSpeedUp, push_power, supportTime);
		}
	}
	//-----------------------------------------------------------------------
	/*!
		@brief	永続支援系時間0対応
		@param	supportChara: 支援したキャラビヘイビア
		@param	attackRate: 攻撃力
		@param	guardRate: 防御力
		@param	registFlag: 登録フラグ
		@param	additionFlag: 付加フラグ
		@param	moveRate: 移動速度
		@param	criticalUp: クリティカル率上昇量
		@param	atkSpeedUp: 攻撃速度
		@param	push_power: 攻撃時の吹き飛ばし
		@param	supportTime: 持続時間
	 */
	//-----------------------------------------------------------------------
	public void SetSupport_noCheckTime(CharaBehavior supportChara, float attackRate, float guardRate, long registFlag, long additionFlag, float moveRate, float criticalUp, float atkSpeedUp, float push_power, float supportTime)
	{
		bool bNew = true;
		SupportData workData = null;
		// A supporter keeps at most one entry, which later calls overwrite. A null supporter
		// always gets a new entry.
		if( supportChara != null )
		{
			foreach( SupportData elem in _supportList )
			{
				if( elem._supportChara == supportChara )
				{
					workData = elem;
					bNew = false;
					break;
				}
			}
		}
		if( workData == null )
		{
			workData = new SupportData();
		}

		// An attack-speed factor of 0 is treated as neutral 1, because the factors are multiplied
		// together.
		if( Mathf.Abs(atkSpeedUp) < Mathf.Epsilon ) atkSpeedUp = 1f;

		workData._attackUp		= 1f + attackRate;
		// Guard is scaled from this character's normalAtk and truncated; for example, normalAtk
		// 200 and guardRate 0.1 give 20.
		workData._guardUp		= (int)(_myBehavior._param.normalAtk*guardRate);
		workData._registUp		= registFlag;
		workData._flagUp		= additionFlag;
		// Non-positive durations are stored as -1, which UpdateParameter never counts down.
		workData._supportTime	= supportTime > 0f ? supportTime : -1f;
		workData._shieldNum = 0;
		workData._supportChara = supportChara;
		workData._moveUp = 1f + moveRate;
		workData._criticalUp = criticalUp;
		workData._atkSpeedUp = atkSpeedUp;
		workData._atkPushPower = push_power;

		// Icons and up/down effects are shown only for a new entry; an overwrite changes the
		// values silently.
		if( bNew )
		{
			bool bIsUp = false;
			bool bIsDown = false;

			_supportList.Add(workData);

			if( workData._attackUp > 1f )
			{
				bIsUp = true;
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp);
			}
			else if( workData._attackUp < 1f )
			{
				bIsDown = true;
			}
			if( workData._guardUp > 0 )
			{
				bIsUp = true;
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp);
			}
			else if( workData._guardUp < 0 )
			{
				bIsDown = true;
			}
			if( workData._registUp > 0 )
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.RegistUp);
			}
			if( workData._flagUp > 0 )
			{
				_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeaponUp);
			}

			if( workData._moveUp > 1f )
			{
				bIsUp = true;
			}
			else if( workData._moveUp < 1f )
			{
				bIsDown = true;
			}

			if( workData._criticalUp > 0f )
			{
				bIsUp = true;
			}
			else if( workData._criticalUp < 0f )
			{
				bIsDown = true;
			}
			if( workData._atkSpeedUp > 1f )
			{
				bIsUp = true;
			}
			else if( workData._atkSpeedUp < 1f )
			{
				bIsDown = true;
			}

			if( bIsUp )
			{
				// Any earlier power-up effect is destroyed first and the new one is named after
				// it, so FindChild finds it next time and only one copy stays attached.
				Transform target_effect = _myBehavior._transform.FindChild("BtEffect_SP_PowerUp");
				if( null != target_effect )
				{
					GameObject.Destroy(target_effect.gameObject);
					target_effect = null;
				}

				target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerUp", _myBehavior._transform.position+GroundManager.GetOffsetEffect(), _myBehavior._bodyTransform.localScale);
				if (target_effect != null)
				{
					target_effect.name = "BtEffect_SP_PowerUp";
					target_effect.parent = _myBehavior._transform;
				}
			}
			if( bIsDown )
			{
				Transform target_effect = _myBehavior._transform.FindChild("BtEffect_SP_PowerDown");
				if (target_effect != null)
				{
					GameObject.Destroy(target_effect.gameObject);
					target_effect = null;
				}
				target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerDown", _myBehavior._transform.position + GroundManager.GetOffsetEffect(), _myBehavior._bodyTransform.localScale);
				if (target_effect != null)
				{
					target_effect.name = "BtEffect_SP_PowerDown";
					target_effect.parent = _myBehavior._transform;
				}
			}
		}

		SupportParamsUpdate();
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	メガ盾の設定
		@param	guardRate: 防御力
		@param	shieldFlag: 効果フラグ
		@param	shieldCount: 保持数
	 */
	//-----------------------------------------------------------------------
	public void SetShield(float guardRate, long shieldFlag, int shieldCount)
	{
		// Each call adds a separate shield entry. Every shield loses one charge per hit in
		// CalcAttackedPre, and its flags cancel matching hits completely. With shieldCount 0 the
		// entry has time 0 and is removed on the next battle update.
		SupportData workData = new SupportData();

		workData._attackUp	= 1f;
		workData._guardUp	= (int)(_myBehavior._param.normalAtk*guardRate);
		workData._registUp	= shieldFlag;
		workData._flagUp	= 0L;
		workData._supportChara = null;
		workData._shieldNum = shieldCount;
		workData._moveUp 	= 1f;
		workData._criticalUp = 0f;
		workData._atkSpeedUp = 1f;
		workData._atkPushPower = 0f;

		this._supportList.Add(workData);

		SupportParamsUpdate();

		if( workData._guardUp > 0 )
		{
			_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp);
		}
		if( workData._registUp > 0 )
		{
			_myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.RegistUp);
		}

		Transform target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_BarrierShield", _myBehavior._transform.position + GroundManager.GetOffsetEffect(), _myBehavior._bodyTransform.localScale);
		target_effect.parent = _myBehavior._transform;
	}

	public void setSupport2(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, TimePowerUpData supportData, float supportTime, bool bMultiCheck)
	{
		// Durations below epsilon become -1, meaning no expiry.
		if( supportTime < float.Epsilon ) supportTime = -1f;
		SupportData2 workData = new SupportData2();
		workData._supportChara			= supportChara;
		workData._supportAbility		= supportAbility;
		workData._supportAbilityID		= abilityID;
		workData._supportAbilityType	= abilityType;
		workData._supportSkill			= supportSkill;
		workData._supportTime			= supportTime;
		workData._supportFullTime		= supportTime;
		// The TimePowerUpData is stored by reference, so later changes to that object change this
		// entry's contribution at the next recompute.
		workData._supportData			= supportData;

		bool bNew = true;
		// With bMultiCheck, a matching entry from checkSame is overwritten and its timer
		// restarted. Without it, duplicates stack: two entries with _attack 0.3 each give a
		// normal-attack multiplier of 1.6.
		if( bMultiCheck )
		{
			SupportData2 target = null;
			foreach( SupportData2 elem in _supportList2 )
			{
				if( elem.checkSame(workData) )
				{
					target = elem;
					break;
				}
			}
			if( target != null )
			{
				target._supportChara		= supportChara;
				target._supportAbility		= supportAbility;
				target._supportAbilityID	= abilityID;
				target._supportAbilityType	= abilityType;
				target._supportSkill		= supportSkill;
				target._supportTime			= supportTime;
				target._supportFullTime		= supportTime;
				target._supportData			= supportData;
				workData = target;
				bNew = false;
			}
		}

		if( bNew )
		{
			_supportList2.Add(workData);
		}

		// Unlike SetSupport, the up and down effects are shown on every call, including merges.
		if( supportData.isPowerUp() )
		{
			Transform target_effect = _myBehavior._transform.FindChild("BtEffect_SP_PowerUp");
			if( null != target_effect )
			{
				GameObject.Destroy(target_effect.gameObject);
				target_effect = null;
			}

			target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerUp", _myBehavior._transform.position+GroundManager.GetOffsetEffect(), _myBehavior._bodyTransform.localScale);
			if (target_effect != null)
			{
				target_effect.name = "BtEffect_SP_PowerUp";
				target_effect.parent = _myBehavior._transform;
			}
		}
		if( supportData.isPowerDown() )
		{
			Transform target_effect = _myBehavior._transform.FindChild("BtEffect_SP_PowerDown");
			if (target_effect != null)
			{
				GameObject.Destroy(target_effect.gameObject);
				target_effect = null;
			}
			target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerDown", _myBehavior._transform.position + GroundManager.GetOffsetEffect(), _myBehavior._bodyTransform.localScale);
			if (target_effect != null)
			{
				target_effect.name = "BtEffect_SP_PowerDown";
				target_effect.parent = _myBehavior._transform;
			}
		}

		SupportParamsUpdate2();
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	リジェネの設定
		@param	num: 回数
		@param	time: 時間
		@param	val: 回復量
		@param	flag: 攻撃フラグ
		@param	chara: 攻撃者
	 */
	//-----------------------------------------------------------------------
	public void SetRegeneration(int num, float time, int val, long flag,CharaBehavior chara)
	{
		// A count of 0 disables regeneration, which is how ResetStatus clears it; time 0 makes the
		// first heal fire on the next update.
		this._regenerationNum		= num;
		this._regenerationTime		= 0.0f;
		this._regenerationTimeMax	= time;
		this._regenerationValue		= val;
		this._regenerationFlag		= flag;
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	沈黙状態の設定
		@param	attacker: 攻撃者
		@param	time: 時間
		@param	resistFlag: 耐性
		@param	forceEffect: 強制エフェクト表示(効果の上書き)
	 */
	//-----------------------------------------------------------------------
	public void SetSilent(CharaBehavior attacker, float time, long resistFlag, bool forceEffect)
	{
		bool bResisted = false;
		if(time > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.SILENT);

			// Silent has no particle; only the status message is shown.
			if( _silentTime <= 0.0f || forceEffect )
			{
				this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Silent, bResisted);
			}

			// 耐性とスキルアップを天秤にかける
			if( !bResisted )
			{
				float timerate = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.SILENT, attacker);
				time *= timerate;
				if( time <= 0.001f )
				{
					time = 0.001f;
				}
			}
		}

		if( !bResisted )
		{
			this._silentTime = time;
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	鋼鉄結界の設定
		@param	time: 時間
	 */
	//-----------------------------------------------------------------------
	public void SetSteelGuard(float time)
	{
		// Steel guard has no resist check. A positive time replaces any existing barrier effect
		// and disables animation; zero removes the effect, re-enables animation and calls
		// checkPushWall.
		bool isStop = time > 0.0f;

		this._steelGuardTime = time;
		this._myBehavior.charaAnimationEnable = !isStop;

		if(isStop)
		{
			if(null != _SteelGuardEffect)
			{
				GameObject.Destroy(_SteelGuardEffect.gameObject);
				this._SteelGuardEffect = null;
			}
			Vector3 pos = _myBehavior._transform.position + GroundManager.GetOffsetEffect();
			_SteelGuardEffect = BattleEffectManager.Get().SetParticleSystem(
				true, "Prefab/BtEffect_SP_BarrierShield2", pos, _myBehavior._bodyTransform.localScale,
				true, false
				);
			_SteelGuardEffect.parent = _myBehavior._transform;
		}
		else
		{
			if(null != _SteelGuardEffect)
			{
				GameObject.Destroy(_SteelGuardEffect.gameObject);
				this._SteelGuardEffect = null;
			}

			this._myBehavior.checkPushWall();
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	呪いの設定
		@param	attacker: 攻撃者
		@param	num: 回数
		@param	damage: ダメージ量
		@param	resistFlag: 耐性
	 */
	//-----------------------------------------------------------------------
	public void SetCurse(CharaBehavior attacker, int num, float damage, long resistFlag)
	{
		bool bResisted = false;
		// A positive num adds a new stack when not resisted; num 0 or less clears all stacks.
		if(num > 0)
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.CURSE);

			if( !bResisted )
			{
				Vector3 pos = _myBehavior._transform.position + GroundManager.GetOffsetEffect();
				Transform target_effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", pos, _myBehavior._bodyTransform.localScale);
				target_effect.parent = _myBehavior._transform;

				float timerate = 1.0f;
				float time = getAbilityLowStatusTimeRate(this._myBehavior, ATTACK_FLAG.CURSE, attacker);
				timerate *= time;

				CurseData curseData = new CurseData();
				curseData._curseNum = num;
				// Damage is scaled by the LowStatus rate and floored at 1; for example, damage 30
				// at rate 0.5 gives 15.
				curseData._curseDamage	= (int)(damage * timerate);
				if( curseData._curseDamage <= 0 )
				{
					curseData._curseDamage = 1;
				}

				this._curseList.Add(curseData);
			}
			else
			{
				num = 0;
			}

			this._myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Curse, bResisted);
		}
		else
		{
			this._curseList.Clear();
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	最小化の設定
		@param	time: 時間
		@param	resistFlag: 耐性
	 */
	//-----------------------------------------------------------------------
	public void SetMinimum(float time, long resistFlag)
	{
		bool bResisted = false;

		if( time > 0f )
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.MINIMUM);

			// Minimum sets scale, attack, move and both radii to 0.3 and defense to 1.3. When
			// combined with maximum, the scale is 0.3 × 1.5 = 0.45.
			if( !bResisted )
			{
				_statusScale_minimum	= 0.3f;
				_statusAtk_minimum		= _statusScale_minimum;
				_statusMov_minimum		= _statusScale_minimum;
				_statusDef_minimum		= 1f + _statusScale_minimum;
				_statusAtkRadius_minimum = _statusScale_minimum;
				_statusBodyRadius_minimum = _statusScale_minimum;

				calcStatusParam();
			}
		}
		else
		{
			_statusScale_minimum	= 1f;
			_statusAtk_minimum		= _statusScale_minimum;
			_statusMov_minimum		= _statusScale_minimum;
			_statusDef_minimum		= _statusScale_minimum;
			_statusAtkRadius_minimum = _statusScale_minimum;
			_statusBodyRadius_minimum = _statusScale_minimum;

			calcStatusParam();
		}

		// A resisted application leaves both the factors and the timer unchanged; a clear always
		// resets them.
		if( !bResisted )
		{
			this._minimumTime = time;
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	最大化の設定
		@param	time: 時間
		@param	resistFlag: 耐性
	 */
	//-----------------------------------------------------------------------
	public void SetMaximum(float time, long resistFlag)
	{
		bool bResisted = false;

		if( time > 0f )
		{
			bResisted = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.MAXIMUM);

			if( !bResisted )
			{
				// Maximum sets scale, attack and both radii to 1.5, and leaves move and defense at
				// 1.
				_statusScale_maximum	= 1.5f;
				_statusAtk_maximum		= _statusScale_maximum;
				_statusMov_maximum		= 1f;
				_statusDef_maximum		= 1f;
				_statusAtkRadius_maximum = _statusScale_maximum;
				_statusBodyRadius_maximum = _statusScale_maximum;

				calcStatusParam();
			}
		}
		else
		{
			_statusScale_maximum	= 1f;
			_statusAtk_maximum		= _statusScale_maximum;
			_statusMov_maximum		= _statusScale_maximum;
			_statusDef_maximum		= _statusScale_maximum;
			_statusAtkRadius_maximum = _statusScale_maximum;
			_statusBodyRadius_maximum = _statusScale_maximum;

			calcStatusParam();
		}

		if( !bResisted )
		{
			this._maximumTime = time;
		}
	}

	private void calcStatusParam()
	{
		BattleParam param = this._myBehavior._param;

		// Pushes the products of the minimum and maximum factors into the shared BattleParam.
		param.statusAtk			= _statusAtk_minimum * _statusAtk_maximum;
		param.statusMov			= _statusMov_minimum * _statusMov_maximum;
		param.statusDef			= _statusDef_minimum * _statusDef_maximum;
		param.statusBodyRadius			= _statusBodyRadius_minimum * _statusBodyRadius_maximum;
		param.statusAtkRadius			= _statusAtkRadius_minimum * _statusAtkRadius_maximum;

		float scale = _statusScale_minimum * _statusScale_maximum;

		// The collider radius is divided by the combined scale; for example, scale 0.45 gives the
		// base radius × 2.22.
		_myBehavior._sphereCollider.radius = _myBehavior._bodySphereColliderRadius * (1.0f/scale);

		Vector3 size = new Vector3( scale,scale,scale );

		Vector3 now_size = this._myBehavior._transform.localScale;
		// The animation starts only when all three axes differ from the target by more than
		// epsilon. It always lasts 1.5 s and starts from the current local scale.
		if( Mathf.Abs(size.x-now_size.x) > Mathf.Epsilon
		&&	Mathf.Abs(size.y-now_size.y) > Mathf.Epsilon
		&&	Mathf.Abs(size.z-now_size.z) > Mathf.Epsilon
		)
		{
			this._bStatusScale = true;
			this._bStatusScaleAnimEnd = false;
			this._statusScaleAllTime = 1.5f;
			this._statusScalePassTime = 0f;
			this._statusScale_work_end = new Vector3(scale,scale,scale);
			// 開始位置
			_statusScale_work_start = this._myBehavior._transform.localScale;
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	ステータスのリセット
		@param	なし
	 */
	//-----------------------------------------------------------------------
	public void ResetStatus()
	{
		// Lists are emptied first; each active effect is then cleared through its own setter so
		// visuals and animation speeds are restored. Down and push are not reset here.
		_supportList.Clear();
		_supportList2.Clear();

		if( isSlow() ) {	SetSlow( null, 1.0f, 0.0f, 0, true ); }
		if( isStop() ) {	SetStop( null, 0.0f, 0, true ); }
		if( isBone() ) {	SetBone( null, 0.0f, 0, true ); }
		if( isBlind() ) {	SetBlind( null, 0.0f, 0, true ); }

		if( isPoison() ) {	SetPoison( null, 0, 0.0f, 0.0f, 0, true ); }
		SetRegeneration( 0, 0.0f, 0, 0, null );

		if( isSilent() ) {	SetSilent( null, 0.0f, 0, true ); }
		if( isSteelGuard() ) {	SetSteelGuard(0.0f); }

		if( isCrackup() ) {	SetCrackup( null, 0, 0.0f, 0.0f, 0, true ); }

		if( isCurse() ) {	SetCurse( null, 0, 0.0f, 0 ); }

		if( isMinimum() ) {	SetMinimum( 0.0f, 0 ); }
		if( isMaximum() ) {	SetMaximum( 0.0f, 0 ); }

		// Required after the Clear calls above, because readers use the cached aggregates.
		SupportParamsUpdate();
		SupportParamsUpdate2();
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	攻撃時のキャパシティ計算
		@param	damageType: ダメージタイプ
		@param	damage: ダメージ量
		@param	attackFlag: 攻撃フラグ
		@param	attacker: 攻撃者
		@param	target: ターゲット
		@return	なし
	 */
	//-----------------------------------------------------------------------
	public void CalcAttack(ref eDamageType damageType, ref int damage, ref long attackFlag, CharaBehavior attacker, CharaBehavior target)
	{
		if(this._boneTime > 0)
		{
			// Attacker-side adjustment; each step truncates. For example, 100 with the bone state
			// becomes 50, then × 1.2 support × 1.5 timed normal gives 90.
			damage = (int)( damage * 0.5f );
		}

		float a = this.GetSupportAttack();
		float b = this.GetSupportAttackNormal2();
		damage = (int)( damage * a * b );

		// Flags from support entries are merged into the attack, so a buff can add effects to
		// outgoing hits.
		attackFlag = attackFlag | this.GetSupportFlag();

		attackFlag = attackFlag | this.GetSupportFlag2();
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	攻撃時計算
		@param	damage: ダメージ量
		@param	attackFlag: 攻撃フラグ
		@param	resistFlag: 耐性フラグ
		@param	dmgRate: ダメージ倍率
		@param	dmgRate2: ダメージ倍率2
		@param	FlagDefense_DamageAttackFlag: フラグ防御追加ダメージフラグ
		@param	FlagDefense_DamageValue: フラグ防御追加ダメージ量
		@param	damageType: ダメージタイプ
		@param	attacker: 攻撃者
		@param	target: ターゲット
		@return	なし
	 */
	//-----------------------------------------------------------------------
	public void CalcAttackedPre(ref int damage, ref long attackFlag, ref long resistFlag, ref float dmgRate, ref float dmgRate2, ref long FlagDefense_DamageAttackFlag, ref int FlagDefense_DamageValue, eDamageType damageType, CharaBehavior attacker, CharaBehavior target)
	{
		// Defender-side adjustment: bone raises incoming damage by half with a floor of 1, before
		// any guard.
		if(this._boneTime > 0)
		{
			damage = (int)( damage * 1.5f );
			if( damage <= 0 )
			{
				damage = 1;
			}
		}

		// 撃破は全て無視
		if( !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP) && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.GUARD_BREAK) )
		{
			int guardBonus = _myBehavior._param.guardBonus;

			// 被攻撃時で減らす
			int suppGuard = this.GetSupportGuard();

			int guardValue = guardBonus + suppGuard;
			long FlagDefense_FlagTrue = 0;
			int FlagDefense_ValueTrue = 0;

			// フラグ防御の処理
			List<skillParameter>	abFlagDefenseList = target._param.GetAbilityList(ABILITY_TYPE.FlagDefense);
			// FlagDefense abilities are read from target._param. Each one whose flag overlaps the
			// attack adds param1 to guard, and the ref outputs collect the matched bits and
			// subtract the total value.
			if( null != abFlagDefenseList && abFlagDefenseList.Count > 0 )
			{
				foreach( skillParameter skillFlagDefense in abFlagDefenseList )
				{
					long def_flag = skillFlagDefense.flag;
					long flag = attackFlag & def_flag;
					if( flag != 0 )
					{
						int add_value = (int)skillFlagDefense.param1;
						guardValue += add_value;
						FlagDefense_FlagTrue |= flag;
						FlagDefense_ValueTrue += add_value;
					}
				}

				if( FlagDefense_FlagTrue != 0 )
				{
					FlagDefense_DamageAttackFlag |= FlagDefense_FlagTrue;
					FlagDefense_DamageValue -= FlagDefense_ValueTrue;
				}
			}

			// Example: damage 100 with guardBonus 10, support guard 20 and flag defense 15 gives
			// 55, never below 1; a timed defense multiplier of 0.8 then gives 44.
			damage = Mathf.Max(damage - guardValue, 1);

			float localGuardRate = this.GetSupportGuard2();

			if( Mathf.Abs(localGuardRate-1f) > Mathf.Epsilon )
			{
				damage = (int)(damage * localGuardRate);
				if( damage <= 0 )
				{
					damage = 1;
				}
			}
		}

		// メガシールドで潰せるかチェック
		long suppeRegist = this.GetShieldRegist();

		// A shield whose flags match the attack cancels it entirely, after the guard floor of 1.
		if( (suppeRegist & attackFlag) != 0 )
		{
			damage = 0;
		}

		// メガシールドデータをデクリメント
		bool bGuardDestroyed = false;
		// Every shield entry loses a charge on each call, whether or not it cancelled the hit.
		// Exhausted shields are removed, and the cache is refreshed afterwards.
		for( int i=_supportList.Count-1;i>=0;i-- )
		{
			if( _supportList[i]._shieldNum > 0 )
			{
				_supportList[i]._shieldNum--;
				if( _supportList[i]._shieldNum <= 0 )
				{
					_supportList.Remove(_supportList[i]);
					bGuardDestroyed = true;
				}

				Vector3 pos = _myBehavior._transform.position + GroundManager.GetOffsetEffect();
				Transform nextEffect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_BarrierShield", pos, _myBehavior._bodyTransform.localScale);
				nextEffect.parent = _myBehavior._transform;
			}
		}
		if( bGuardDestroyed )
		{
			SupportParamsUpdate();
		}

		// resistFlag is replaced, not merged, with the support regist, then extended by the boss,
		// ExtraGuard, Fire and Ice rules.
		resistFlag = GetSupportRegist();

		// レジストの補正
		if( _myBehavior._param.isBigBossType() )
		{
			resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.SILENT);
			resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.MINIMUM);
			resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.MAXIMUM);
		}

		// 耐性フラグ
		skillParameter fire = _myBehavior._param.GetAbility(ABILITY_TYPE.Fire, null);
		skillParameter ice = _myBehavior._param.GetAbility(ABILITY_TYPE.Ice, null);
		List<skillParameter> extragurds = _myBehavior._param.GetAbilityList(ABILITY_TYPE.ExtraGuard);
		foreach( skillParameter skill in extragurds )
		{
		resistFlag |= skill.flag;
		}

		if( fire != null ) {		resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.FIRE); }
		if( ice != null ) {		resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.ICE); }

		// Defaults are half damage when resisted and double when weak; ResistWeakRate abilities
		// override them.
		float defRate		= 0.5f;
		float defWeakRate	= 2f;
		skillParameter abResistWeak = _myBehavior._param.GetAbility_Param0(ABILITY_TYPE.ResistWeakRate, null, false);
		if( null != abResistWeak )
		{
			defRate = abResistWeak.param0;
		}
		skillParameter abResistWeak1 = _myBehavior._param.GetAbility_Param1(ABILITY_TYPE.ResistWeakRate, null, false);
		if( null != abResistWeak1 )
		{
			defWeakRate = abResistWeak1.param1;
		}

		// 火属性
		if( Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FIRE) )
		{
			// Resistance is checked before weakness, so resisting fire cancels a fire weakness.
			// For example, dmgRate 1 becomes 0.5 rather than 2.
			if( Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.FIRE) )
			{
				dmgRate = dmgRate*defRate;
			}
			else if( Constants.GetWeakFlag(_myBehavior._param.weakFlag, WEAK_FLAG.FIRE) )
			{
				dmgRate = dmgRate*defWeakRate;
			}
		}

		// 氷属性
		if( Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ICE) )
		{
			if( Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.ICE) )
			{
				dmgRate = dmgRate*defRate;
			}
			else if( Constants.GetWeakFlag(_myBehavior._param.weakFlag, WEAK_FLAG.ICE) )
			{
				dmgRate = dmgRate*defWeakRate;
			}
		}

		// 防御適正
		bool resetDef = (damageType == eDamageType.Critical) ? false : true;
		long aparam = _myBehavior._param.Aparam;
		if( Constants.GetActionFlag(aparam, ACTION_FLAG.DEFPHYSICS) )
		{
			if( !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC) )
			{
				resetDef = true;
			}
		}
		if( Constants.GetActionFlag(aparam, ACTION_FLAG.DEFMAGIC) )
		{
			if( Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC) )
			{
				resetDef = true;
			}
		}

		// The defense rate and the Resist ability multiply dmgRate2; they are not applied to
		// poison, crackup or guard-break hits.
		if
		(	resetDef
		&& 	!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISPOISON)
		&&  !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP)
		&&  !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.GUARD_BREAK)
		)
		{
			if( !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC) )
			{
				dmgRate2 *= _myBehavior._param.defphysics;
				// ダメージレジスト
				skillParameter abResistPhysics = _myBehavior._param.GetAbility_Param0(ABILITY_TYPE.Resist, null, true);
				if( null != abResistPhysics )
				{
					dmgRate2 *= abResistPhysics.param0;
				}
			}
			else
			{
				dmgRate2 *= _myBehavior._param.defmagic;
				// ダメージレジスト
				skillParameter abResistMagic = _myBehavior._param.GetAbility_Param1(ABILITY_TYPE.Resist, null, true);
				if( null != abResistMagic )
				{
					dmgRate2 *= abResistMagic.param1;
				}
			}
		}

		// A stopped character takes 30% more, except from poison and crackup ticks.
		if(isStop() && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISPOISON) && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP))
		{
			dmgRate *= 1.3f;
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	攻撃時計算2
		@param	damage: ダメージ量
		@param	pushPower: プッシュ力
		@param	attackFlag: 攻撃フラグ
		@param	registFlag: 登録フラグ
		@param	attakcer: 攻撃者
		@return	なし
	 */
	//-----------------------------------------------------------------------
	public void CalcAttackedPost(int damage, float pushPower, long attackFlag, long registFlag, bool lockedSkill, CharaBehavior attakcer)
	{
		// A push applies only when the power is positive, the skill is not locked and no
		// ignore-wall push is running. It lasts 1 s, and LowPush scales its power.
		if(pushPower > 0.0f && !lockedSkill && !_pushedIgnoreWall)
		{
			_pushedPower = pushPower;
			_pushedTime = _pushedTimeMax = 1.0f;
			this._myBehavior.reqState(eCharaState.DamageL);

			_pushedIgnoreWall = Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.IGNOREWALL);

			skillParameter param = _myBehavior._param.GetAbility_Param0(ABILITY_TYPE.LowPush, null, true);
			if( null != param )
			{
				_pushedPower *= param.param0;
			}
		}

		// 無敵GUTSは無視
		if( _myBehavior.isGutsInvincibility )
		{
			if(isStop())
			{
				SetStop(attakcer, 0.0f, 0, true);
			}
			return;
		}

		// ダウン
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.DOWN))
		{
			SetDown(attakcer, 4.0f, registFlag, true);
		}

		// スロー
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SLOW))
		{
			SetSlow(attakcer, 0.5f, 60.0f, registFlag, true);
		}

		// 静止(クールタイムダウン)
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FREEZE))
		{
			// Freeze lasts 10 s; any other hit that is not a poison or crackup tick breaks an
			// existing stop.
			SetStop(attakcer, 10f, registFlag, true);
		}
		else if( !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISPOISON)
		&&	!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP)
		&&	 isStop() )
		{
			// 毒以外かつ攻撃後に解除
			SetStop(attakcer, 0.0f, 0, true);
		}

		// 弱体
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BONE))
		{
			SetBone(attakcer, 30f, registFlag, true);
		}

		// 盲目
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BLIND))
		{
			SetBlind(attakcer, 60f, registFlag, true);
		}

		// 静止したすべての攻撃によるダメージタイプは解除
		if( _myBehavior._param.hp <= 0 )
		{
			if( isStop() ) { SetStop(attakcer, 0f, 0, true); }
		}

		// 毒
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.POISON))
		{
			// Poison and crackup: 15 ticks of 5% hpMax every 4.2 s.
			SetPoison(attakcer, 15, 0.05f, 4.2f, registFlag, true);
		}

		// 撃破
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CRACKUP))
		{
			SetCrackup(attakcer, 15, 0.05f, 4.2f, registFlag, true);
		}

		// 沈黙
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SILENT))
		{
			SetSilent(attakcer, 30, registFlag, true);
		}

		// 最小化
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MINIMUM))
		{
			SetMinimum(20f, registFlag);
		}

		// 最大化
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MAXIMUM))
		{
			SetMaximum(20f, registFlag);
		}
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	呪い後計算
		@param	attacker: 攻撃者
		@param	attackFlag: 攻撃フラグ
		@param	registFlag: 登録フラグ
		@param	damageType: ダメージタイプ
		@return	なし
	 */
	//-----------------------------------------------------------------------
	public void CalcAttackedPost_Curse(CharaBehavior attacker, long attackFlag, long registFlag, eDamageType damageType)
	{
		// Curse applies only to skill damage carrying the CURSE flag from a non-null attacker, and
		// never during guts invincibility.
		if( attacker == null ) return;

		if( damageType != eDamageType.Skill ) return;

		// 呪いフラグ
		if(!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CURSE))
		{
			return;
		}

		// 無敵GUTSは無視
		if( _myBehavior.isGutsInvincibility )
		{
			return;
		}

		SKILL_TYPE skill = SKILL_TYPE.MAX;
		int num = 0;
		float damage = 1.0f;
		// Skill type and parameters come from the attacker's skillUtil when present, otherwise
		// from its BattleParam; only the two curse skills proceed, with skillparam2 truncated as
		// the count and skillparam3 as the damage.
		if( null != attacker.skillUtil )
		{
			skill	= attacker.skillUtil.SkillType;
			num		= (int)attacker.skillUtil.skillparam2;
			damage	= attacker.skillUtil.skillparam3;
		}
		else
		{
			BattleParam attacker_param	= attacker._param;
			skill	= (SKILL_TYPE)attacker_param.atvSkillID;
			num		= (int)attacker_param.skillparam2;
			damage	= attacker_param.skillparam3;
		}

		if( skill != SKILL_TYPE.SHOOT_CURSE && skill != SKILL_TYPE.ATTACK_CURSE )
		{
			return;
		}

		SetCurse(attacker, num, damage, registFlag);
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	回復時のキャパシティ
		@param	attackFlag: 攻撃フラグ
		@return	なし
	 */
	//-----------------------------------------------------------------------
	public void CalcHeal(long attackFlag)
	{
		// Each flag clears its effect only when that effect is active, using the same
		// zero-argument setter calls as expiry.
		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.DOWN) && this.isDown())
		{
			this.SetDown(null, 0.0f, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SLOW) && this.isSlow())
		{
			this.SetSlow(null, 1.0f, 0.0f, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FREEZE) && this.isStop())
		{
			this.SetStop(null, 0, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BONE) && this.isBone())
		{
			this.SetBone(null, 0.0f, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BLIND) && this.isBlind())
		{
			this.SetBlind(null, 0.0f, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.POISON) && this.isPoison())
		{
			this.SetPoison(null, 0, 0.0f, 0.0f, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CRACKUP) && this.isCrackup())
		{
			this.SetCrackup(null, 0, 0.0f, 0.0f, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SILENT) && this.isSilent())
		{
			this.SetSilent(null, 0, 0, true);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CURSE) && this.isCurse())
		{
			this.SetCurse(null, 0, 0, 0);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MINIMUM) && this.isMinimum())
		{
			this.SetMinimum(0.0f, 0);
		}

		if(Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MAXIMUM) && this.isMaximum())
		{
			this.SetMaximum(0.0f, 0);
		}
	}

	/// <summary>
	/// Returns the cached product from SupportParamsUpdate, not a live sum.
	/// </summary>
	public float GetSupportAttack()
	{
		return this._support_SupportAttack;
	}

	/// <summary>
	/// Product of every entry's _attackUp; for example, 1.2 and 0.9 give 1.08.
	/// </summary>
	private float inner_GetSupportAttack()
	{
		float ret = 1f;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret *= data._attackUp;
		});
		return ret;
	}

	public int GetSupportGuard()
	{
		return this._support_SupportGuard;
	}

	/// <summary>
	/// Sum of flat guard, including shield entries.
	/// </summary>
	private int inner_GetSupportGuard()
	{
		int ret = 0;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret += data._guardUp;
		});

		return ret;
	}

	public long GetSupportRegist()
	{
		return this._support_SupportRegist;
	}

	/// <summary>
	/// OR of non-shield entries' flags; these become the resistFlag in CalcAttackedPre.
	/// </summary>
	private long inner_GetSupportRegist()
	{
		long ret = 0L;
		_supportList.ForEach(delegate(SupportData data)
		{
			if( data._shieldNum <= 0 )
			{
				ret |= data._registUp;
			}
		});

		return ret;
	}

	public long	GetSupportFlag()
	{
		return this._support_ShieldFlag;
	}

	/// <summary>
	/// OR over every entry; shields contribute 0 because SetShield stores no flags.
	/// </summary>
	private long inner_GetSupportFlag()
	{
		long ret = 0L;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret |= data._flagUp;
		});

		return ret;
	}

	public long	GetShieldRegist()
	{
		return  this._support_ShieldRegist;
	}

	/// <summary>
	/// OR of shield entries' flags; matching hits are cancelled outright.
	/// </summary>
	private long inner_GetShieldRegist()
	{
		long ret = 0L;
		_supportList.ForEach(delegate(SupportData data)
		{
			if( data._shieldNum > 0 )
			{
				ret |= data._registUp;
			}
		});

		return ret;
	}

	public float GetSupportMove()
	{
		return this._support_SupportMove;
	}

	/// <summary>
	/// Product of the move factors; calcMoveRate does not include it.
	/// </summary>
	private float inner_GetSupportMove()
	{
		float ret = 1f;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret *= data._moveUp;
		});

		return ret;
	}

	public float GetSupportCritical()
	{
		return this._support_SupportCritical;
	}

	/// <summary>
	/// Sum of critical increases, without a clamp, unlike the timed version.
	/// </summary>
	private float inner_GetSupportCritical()
	{
		float ret = 0f;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret += data._criticalUp;
		});

		return ret;
	}

	public float GetSupportAtkSpeed()
	{
		return this._support_SupportAtkSpeed;
	}

	/// <summary>
	/// Product of the attack-speed factors; an entry stored with 0 was already turned into 1.
	/// </summary>
	private float inner_GetSupportAtkSpeed()
	{
		float ret = 1f;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret *= data._atkSpeedUp;
		});
		return ret;
	}

	/// <summary>
	/// The timed getters return the combined values stored by SupportParamsUpdate2.
	/// </summary>
	public float GetSupportAttackNormal2()
	{
		return _supprotTimePowerUp._attackNormal;
	}

	public float GetSupportAttackSkill2()
	{
		return _supprotTimePowerUp._attackSkill;
	}

	public float GetSupportMove2()
	{
		return _supprotTimePowerUp._move;
	}

	public float GetSupportGuard2()
	{
		return _supprotTimePowerUp._defense;
	}

	public float GetSupportCritical2()
	{
		return _supprotTimePowerUp._critical;
	}

	public float GetSupportAtkSpeed2()
	{
		return _supprotTimePowerUp._atkSpeedUp;
	}

	public long GetSupportFlag2()
	{
		return _supprotTimePowerUp._flagUp;
	}

	/// <summary>
	/// Base 1 plus each entry's _attack and _attackNormal, clamped to 0.5–2. For example, entries
	/// (0.3, 0.2) and (0.4, 0) give 1.9, and one more 0.3 gives 2.2, which is clamped to 2.
	/// </summary>
	private float inner_GetSupportAttackNormal2()
	{
		float ret = 1f;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret += data._supportData._attack;
			ret += data._supportData._attackNormal;
		});
		if( ret > 2f )
		{
			ret = 2f;
		}
		else if( ret < 0.5f )
		{
			ret = 0.5f;
		}

		return ret;
	}

	/// <summary>
	/// Same as the normal version but with _attackSkill, so a shared _attack delta raises both.
	/// </summary>
	private float inner_GetSupportAttackSkill2()
	{
		float ret = 1f;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret += data._supportData._attack;
			ret += data._supportData._attackSkill;
		});
		if( ret > 2f )
		{
			ret = 2f;
		}
		else if( ret < 0.5f )
		{
			ret = 0.5f;
		}

		return ret;
	}

	/// <summary>
	/// Move is clamped to 0.5–1.5, a lower ceiling than the other multipliers.
	/// </summary>
	private float inner_GetSupportMove2()
	{
		float ret = 1f;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret += data._supportData._move;
		});
		if( ret > 1.5f )
		{
			ret = 1.5f;
		}
		else if( ret < 0.5f )
		{
			ret = 0.5f;
		}

		return ret;
	}

	/// <summary>
	/// Clamped to 0.5–2; CalcAttackedPre multiplies damage by it, so lower values mean less damage
	/// taken.
	/// </summary>
	private float inner_GetSupportGuard2()
	{
		float ret = 1f;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret += data._supportData._defense;
		});
		if( ret > 2f )
		{
			ret = 2f;
		}
		else if( ret < 0.5f )
		{
			ret = 0.5f;
		}

		return ret;
	}

	/// <summary>
	/// Base 0, clamped to 0–0.5, so debuffs cannot push the critical rate below the base.
	/// </summary>
	private float inner_GetSupportCritical2()
	{
		float ret = 0f;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret += data._supportData._critical;
		});
		if( ret > 0.5f )
		{
			ret = 0.5f;
		}
		else if( ret < 0f )
		{
			ret = 0f;
		}

		return ret;
	}

	private float inner_GetSupportAtkSpeed2()
	{
		float ret = 1f;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret += data._supportData._atkSpeedUp;
		});
		if( ret > 2f )
		{
			ret = 2f;
		}
		else if( ret < 0.5f )
		{
			ret = 0.5f;
		}

		return ret;
	}

	/// <summary>
	/// OR of the entries' flags; CalcAttack merges the result into outgoing attacks.
	/// </summary>
	private long inner_GetSupportFlag2()
	{
		long ret = 0L;
		_supportList2.ForEach(delegate(SupportData2 data)
		{
			ret |= data._supportData._flagUp;
		});

		return ret;
	}

	public float GetSupportAtkPushPower()
	{
		return this._support_SupportAtkPushPower;
	}

	/// <summary>
	/// Returns the pooled push power for every job except ARCHERY, WIZARD and ALMIGHTY;
	/// GetSupportAtkPushPower_long covers exactly those, so one of the two is always zero.
	/// </summary>
	public float GetSupportAtkPushPower_near()
	{
		float ret = 0f;
	switch( _myJob )
	{
	case JOB_TYPE.ARCHERY:
	case JOB_TYPE.WIZARD:
	case JOB_TYPE.ALMIGHTY:
		   break;
			default:
			   ret = _support_SupportAtkPushPower;
			   break;
	}
		return ret;
	}

	public float GetSupportAtkPushPower_long()
	{
		float ret = 0f;
	switch( _myJob )
	{
	case JOB_TYPE.ARCHERY:
	case JOB_TYPE.WIZARD:
	case JOB_TYPE.ALMIGHTY:
		ret = _support_SupportAtkPushPower;
		   break;
			default:
			   break;
	}
		return ret;
	}

	/// <summary>
	/// Sum of the entries' push power increases.
	/// </summary>
	private float inner_GetSupportAtkPushPower()
	{
		float ret = 0f;
		_supportList.ForEach(delegate(SupportData data)
		{
			ret += data._atkPushPower;
		});
		return ret;
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	移動レートの計算
		@param	なし
		@return	移動レート
	 */
	//-----------------------------------------------------------------------
	internal float calcMoveRate()
	{
		// Ability walk speed times the slow rate; for example, 1.2 × 0.5 = 0.6.
		float ret = _myBehavior._param.GetAbilityWalkSpeed(_myBehavior._type) * this._slowRate;
		return ret;
	}

	//-----------------------------------------------------------------------
	/*!
		@brief	アタックフラグ取得(デバッグ表示用)
		@param	なし
		@return	アタックフラグ
	 */
	//-----------------------------------------------------------------------
	public long getCharaStatusAttackFlag()
	{
		// Collects one flag per active effect; steel guard and regeneration are not included.
		long attackFlag = 0;

		if(this.isDown())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.DOWN);
		}

		if(this.isStop())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.FREEZE);
		}

		if(this.isPoison())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.POISON);
		}

		if(this.isSlow())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.SLOW);
		}

		if(this.isBone())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.BONE);
		}

		if(this.isBlind())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.BLIND);
		}

		if(this.isSilent())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.SILENT);
		}

		if(this.isCurse())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.CURSE);
		}

		if( this.isCrackup() )
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.CRACKUP);
		}

		if(this.isMinimum())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.MINIMUM);
		}

		if(this.isMaximum())
		{
			attackFlag = Constants.AddAttackFlag(attackFlag,ATTACK_FLAG.MAXIMUM);
		}

		return attackFlag;
	}

	public bool isDown()
	{
		// Reads the behavior's down request, which SetDown sets, rather than _downTime.
		bool ret = this._myBehavior._isDownReq;

		return ret;
	}


	public bool isStop()
	{
		bool ret = this._stopTime > 0.0f;

		return ret;
	}

	public bool isPoison()
	{
		bool ret = this._poisonNum > 0;

		return ret;
	}

	public bool isSlow()
	{
		bool ret = this._slowTime > 0.0f;

		return ret;
	}

	public bool isBone()
	{
		bool ret = this._boneTime > 0.0f;

		return ret;
	}

	public bool isBlind()
	{
		bool ret = this._blindTime > 0.0f;

		return ret;
	}

	public bool isSilent()
	{
		bool ret = this._silentTime > 0.0f;

		return ret;
	}

	public bool isSteelGuard()
	{
		bool ret = this._steelGuardTime > 0.0f;

		return ret;
	}

	public bool isCurse()
	{
		bool ret = this._curseList.Count > 0;

		return ret;
	}

	public bool isCrackup()
	{
		bool ret = this._crackupNum > 0;

		return ret;
	}

	public bool isMinimum()
	{
		bool ret = this._minimumTime > 0f;

		return ret;
	}

	public bool isMaximum()
	{
		bool ret = this._maximumTime > 0f;

		return ret;
	}

	/// <summary>
	/// Takes one count off every stack and removes stacks that reach zero, iterating backwards so
	/// removal is safe; for example, stacks 3 and 1 become a single stack of 2.
	/// </summary>
	public void decCurse()
	{
		for( int i=_curseList.Count-1;i>=0;i-- )
		{
			CurseData data = _curseList[i];
			data._curseNum--;

			if( data._curseNum <= 0 )
			{
				_curseList.Remove(data);
			}
		}
	}

	public int getCurseNum()
	{
		int ret = 0;

		_curseList.ForEach(delegate(CurseData data)
		{
			ret += data._curseNum;
		});

		return ret;
	}

	public int getCurseMaxNum()
	{
		int ret = 0;

		_curseList.ForEach(delegate(CurseData data)
		{
			if( ret < data._curseNum )
			{
				ret = data._curseNum;
			}
		});

		return ret;
	}

	public int getCurseDamage()
	{
		int ret = 0;

		_curseList.ForEach(delegate(CurseData data)
		{
			ret += data._curseDamage;
		});

		return ret;
	}

	/// <summary>
	/// Recomputes every _supportList aggregate. It must run after any add, overwrite or removal, as
	/// UpdateParameter, the support and shield setters, CalcAttackedPre and ResetStatus do.
	/// </summary>
	private void SupportParamsUpdate()
	{
		this._support_SupportAttack = inner_GetSupportAttack();
		this._support_SupportGuard = inner_GetSupportGuard();
		this._support_SupportRegist = inner_GetSupportRegist();
		this._support_ShieldFlag	= inner_GetSupportFlag();
		this._support_ShieldRegist	= inner_GetShieldRegist();
		this._support_SupportMove	= inner_GetSupportMove();
		this._support_SupportCritical	= inner_GetSupportCritical();
		this._support_SupportAtkSpeed	= inner_GetSupportAtkSpeed();
		this._support_SupportAtkPushPower	= inner_GetSupportAtkPushPower();
	}

	/// <summary>
	/// Recomputes every _supportList2 aggregate; _attack is left untouched because it is folded
	/// into the normal and skill values.
	/// </summary>
	private void SupportParamsUpdate2()
	{
		_supprotTimePowerUp._attackNormal	= inner_GetSupportAttackNormal2();
		_supprotTimePowerUp._attackSkill	= inner_GetSupportAttackSkill2();
		_supprotTimePowerUp._move			= inner_GetSupportMove2();
		_supprotTimePowerUp._defense		= inner_GetSupportGuard2();
		_supprotTimePowerUp._critical		= inner_GetSupportCritical2();
		_supprotTimePowerUp._atkSpeedUp		= inner_GetSupportAtkSpeed2();
		_supprotTimePowerUp._flagUp			= inner_GetSupportFlag2();
	}
}
