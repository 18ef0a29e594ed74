/*
 * Runs the battle behaviour of one character's skill: which enemies or allies it reaches, how much
 * it deals or heals, and which bullets, effects, coroutines and status changes it starts.
 * initializeSkillUtil returns an instance only for the skill types isSupportSkilUitl accepts.
 * initialize_param or initialize_ExAttack must then copy the skill numbers in, link the instance
 * to the attacker through attacker.skillUtil and reset the per-run state; finish_task unlinks it.
 * Between those calls, the Exec_ method for the skill type is called repeatedly with the
 * motion-end signal and the caller's ref flags, and it sets those flags to report that the hit
 * happened or that the skill should end; timed skills subtract BattleManager.GetDeltaTime on each
 * call. Damage and heal amounts are getBasicSkillAttack times a skill parameter, attack flags come
 * from AttackSkill_AttackFlag, and the nested MagnetUtil carries the pull effect of LOCKED_MAGNET.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using chUtils;

/// <summary>
/// Each instance holds the state of one running skill for one attacker. The counters, init flag,
/// phase index and target lists below are shared by whichever Exec_ method is driving the skill,
/// and privateCommonInit clears them at the start of every run.
/// </summary>
public class bhSkillUtil
{
	#region _publicVariables
    /// <summary>
    /// Skill power multiplier copied from BattleParam.skillAtk. It is kept in a
    /// MemShuffle.ParamS_float and always read and written through Value; getBasicSkillAttack
    /// multiplies it in only when asked to.
    /// </summary>
    private MemShuffle.ParamS_float		_skillAtk = new MemShuffle.ParamS_float( 1.0f );
	/// <summary>
	/// Per-target count passed to Attack and to bullets as target_num. Most Exec_ methods treat
	/// zero or less as 1, but ATTACK_REPEAT and KNUCKLE_RUSH multiply it by the repeat count with
	/// no such fallback.
	/// </summary>
	private int							_nSkillTargetNum;
	/// <summary>
	/// Skill type that was set by the last initialize call; read back through SkillType.
	/// </summary>
	private SKILL_TYPE					_SkillType;
	/// <summary>
	/// Status attack value from BattleParam.statusAtk. It is a factor in every getBasicSkillAttack
	/// result and in the HP-based damage of the DAMAGED_ skills.
	/// </summary>
	private MemShuffle.ParamS_float		_statusAtk = new MemShuffle.ParamS_float( 1.0f );
	
	#endregion
	#region privateVariable
	/// <summary>
	/// Attack-flag bits of the skill. They come from BattleParam in initialize_param and from
	/// BattleBossSkill in initialize_ExAttack, and most attacks OR weaponTypeAttackFlag into them
	/// before use.
	/// </summary>
	private MemShuffle.ParamS_long 		_skillflag = new MemShuffle.ParamS_long( 0 );
	
	
	/// <summary>
	/// Attacker's side. Throughout the file side 0 faces negative x (direction -1) and attacks the
	/// other side, while any other value faces positive x.
	/// </summary>
	private eCharaType					_type;
	
	/// <summary>
	/// Multiplier applied to push power, support rates, shield, steel-guard time and several other
	/// values. initialize_ExAttack replaces a value of zero or less with 1.0, but initialize_param
	/// keeps it as given.
	/// </summary>
	private float						_skillChainRate;
	/// <summary>
	/// The seven float parameters change meaning per skill type. For example, param1 is usually the
	/// damage or heal rate, param2 a range, interval or grid mask, and param3 a push power, repeat
	/// count or duration; each Exec_ method reads its own set.
	/// </summary>
	private float						_skillparam0;
	private float						_skillparam1;
	private float						_skillparam2;
	private float						_skillparam3;
	private float						_skillparam4;
	private float						_skillparam5;
	private float						_skillparam6;
	/// <summary>
	/// Integer skill parameter. Most uses treat it as the job bitmask for checkJobFlag; it is also
	/// handed to MagnetUtil and to Bullet.setHealParam.
	/// </summary>
	private int							_iparam0;
	/// <summary>
	/// Extra attack-flag bits tied to the weapon, copied from the attacker's BattleParam in both
	/// initialize paths and ORed into skillflag by most attacks.
	/// </summary>
	private MemShuffle.ParamS_long		_weaponTypeAttackFlag = new MemShuffle.ParamS_long( 0 );
	
	/// <summary>
	/// Character that owns and performs the skill. Every Exec_ method reads it, so an initialize
	/// call must come first.
	/// </summary>
	private CharaBehavior				_attacker;
	/// <summary>
	/// Countdown in seconds used by the repeat skills, LOCKED_HEAL and the ARMOR_BREAK phases. It
	/// is reset to 0, so the first repeat fires on the first qualifying call.
	/// </summary>
	private float						_timeCounter;
	/// <summary>
	/// Number of repeat hits or shots already fired in the current run.
	/// </summary>
	private int							_numCounter;
	/// <summary>
	/// Marks that the one-time setup of a multi-call skill (dash goal, jump, summon effects,
	/// magnet, pattern-command decode) has been done.
	/// </summary>
	private bool						_initFlag;
	
	/// <summary>
	/// Target position of ATTACK_DASH; only its x component drives the movement.
	/// </summary>
	private Vector3						_moveGoal;
	/// <summary>
	/// _index values of characters already hit during one DASH or HIGHJUMP run, so that in
	/// multi-hit mode each character is hit at most once.
	/// </summary>
	private List<int>					_targetList = new List<int>();
	
	/// <summary>
	/// Extra factor in getBasicSkillAttack, set from outside. privateCommonInit does not reset it,
	/// so a value set earlier stays in effect until it is set again.
	/// </summary>
	private float						_abilityShorcutAttackRate = 1.0f;

	
	/// <summary>
	/// Position ATTACK_HIGHJUMP started from; the second jump lands back there.
	/// </summary>
	private Vector3						_backPosition;
	
	/// <summary>
	/// Makes the skill's sound effect play only once per run, even though the Exec_ method runs
	/// many times.
	/// </summary>
	private bool 						_bSeHit;
	
	/// <summary>
	/// Phase index for the multi-phase skills ARMOR_BREAK and ATTACK_THROW; it starts at 0 on each
	/// run.
	/// </summary>
	private int							_skillStatus;
	/// <summary>
	/// Characters struck in ARMOR_BREAK phase 0; phase 2 builds its follow-up hit boxes around
	/// them.
	/// </summary>
	private List<CharaBehavior>			_targetBehaviorList = new List<CharaBehavior>();
	
	/// <summary>
	/// Active pull helper of LOCKED_MAGNET; it stays non-null only while the magnet runs, and both
	/// the skill's end and finish_task call End on it.
	/// </summary>
	private MagnetUtil					_magnetClass;
	
	/// <summary>
	/// Character currently being thrown by ATTACK_THROW; cleared by finish_task.
	/// </summary>
	private CharaBehavior				_throwCharaBehavior;
	#endregion
	
	#region Constructor&Destructor
	/// <summary>
	/// Constructor does nothing; every field gets its value from initialize_param or
	/// initialize_ExAttack.
	/// </summary>
	public bhSkillUtil() {
		
	}
	#endregion
	#region _publicUtil
	/// <summary>
	/// Targets-per-hit count, read and written from outside and fed into Attack calls as
	/// target_num.
	/// </summary>
	internal int 		SkillTargetNum {
		get { return _nSkillTargetNum; }
		set { _nSkillTargetNum = value; }
	}
	
    internal SKILL_TYPE SkillType		{ get { return _SkillType;			} }
    internal float skillAtk				{ get { return _skillAtk.Value; 		} }
	internal float skillparam0			{ get { return _skillparam0;		} }
	internal float skillparam1			{ get { return _skillparam1;		} }
	internal float skillparam2			{ get { return _skillparam2;		} }
	internal float skillparam3			{ get { return _skillparam3;		} }
	internal float skillparam4			{ get { return _skillparam4;		} }
	internal float skillparam5			{ get { return _skillparam5;		} }
	internal float skillparam6			{ get { return _skillparam6;		} }
    internal float statusAtk			{ get { return _statusAtk.Value; 		} }
    internal long  skillflag			{ get { return _skillflag.Value; 			} }
	internal int   iparam0				{ get { return _iparam0;			} }

	internal long weaponTypeAttackFlag	{ get { return _weaponTypeAttackFlag.Value; } }
	
	/// <summary>
	/// Ability shortcut factor used by getBasicSkillAttack; it defaults to 1.0.
	/// </summary>
	internal float abilityShorcutAttackRate {
		get { return _abilityShorcutAttackRate; }
		set { _abilityShorcutAttackRate = value; }
	}
	
	/// <summary>
	/// Lists every skill type this class can execute. Any type not listed returns false, so
	/// initializeSkillUtil returns null for it.
	/// </summary>
	internal static bool isSupportSkilUitl( SKILL_TYPE type ) {
		bool bRet = false;
		switch( type ) {
		// 攻撃系
		case SKILL_TYPE.ATTACK_NORMAL : // 通常攻撃
		case SKILL_TYPE.ATTACK_REPEAT : // 時間間隔で連続攻撃
		case SKILL_TYPE.ATTACK_DASH : // 一定時間移動して攻撃
		case SKILL_TYPE.ATTACK_AREA : // 範囲攻撃
		case SKILL_TYPE.ATTACK_ALL : // 全体範囲攻撃
			
		case SKILL_TYPE.SHOOT_NORMAL : // 通常弓矢
		case SKILL_TYPE.SHOOT_BACK : // 最後方の敵にビームもどき
		case SKILL_TYPE.SHOOT_RANDOM : // 時間間隔でランダムの敵に攻撃
		
		case SKILL_TYPE.CREATE_WALL : // 壁生成
		
		case SKILL_TYPE.HEAL_OWN : // 回復
		case SKILL_TYPE.HEAL_ALL : // 全体回復
		case SKILL_TYPE.SUPPORT_OWN : // バフ
		case SKILL_TYPE.SUPPORT_ALL : // 全体バフ
		case SKILL_TYPE.SUPPORT_RANDOM : // ランダムバフ
		case SKILL_TYPE.SHIELD_OWN : // シールド
		case SKILL_TYPE.SHIELD_ALL : // 全体シールド
		
		case SKILL_TYPE.SUMMON: // サモン
		
		case SKILL_TYPE.DAMAGED_ATTACK: // 自傷攻撃
		case SKILL_TYPE.DAMAGED_SHOOT: // 自傷射撃
		case SKILL_TYPE.DAMAGED_SUPPORT: // 自傷支援
		
		case SKILL_TYPE.ATTACK_FRONT: // 前方範囲攻撃
		
		case SKILL_TYPE.LOCKED_SUPPORT: // 一定時間継続型支援
		case SKILL_TYPE.LOCKED_CURSE: // 支援状態異常
		
		case SKILL_TYPE.ADDITION_OWN: // 防御支援
		case SKILL_TYPE.ADDITION_ALL: // 全体防御支援
		
		case SKILL_TYPE.REGENERATION_ALL: // 全体リジェネ
		
		case SKILL_TYPE.HEAL_WEAK: // HPが一番低い味方を回復
		
		case SKILL_TYPE.ATTACK_HIGHJUMP: // 大跳躍
		
		case SKILL_TYPE.LOCKED_HEAL: // 一定時間回復
		case SKILL_TYPE.HEAL_POWER: // 回復＋攻撃支援
		case SKILL_TYPE.HEAL_DEFENSE: // 回復＋防御支援
		
		case SKILL_TYPE.FALL_AREA: // 落下系範囲攻撃
		
		case SKILL_TYPE.SHOOT_FRONT: // 全体範囲攻撃
		case SKILL_TYPE.SNIPE_AREA: // 全体範囲攻撃
		
		case SKILL_TYPE.STEEL_GUARD: // 魔装シールド
		
		case SKILL_TYPE.SHOOT_CURSE: // 状態異常射撃
		case SKILL_TYPE.ATTACK_CURSE: // 状態異常攻撃
		
		case SKILL_TYPE.SHOOT_SET: // 浮かし射撃
		case SKILL_TYPE.MAGIC_CIRCLE: // ビット射撃
		
		case SKILL_TYPE.ATTACK_BREATH: // ブレス攻撃
		
		case SKILL_TYPE.ARMOR_BREAK: // アーマーブレイク
		
		case SKILL_TYPE.KNUCKLE_RUSH: // ラッシュ
		
		case SKILL_TYPE.SHOOT_REPEAT: // 連射
		
		case SKILL_TYPE.LOCKED_MAGNET: // 引き寄せ
		
		case SKILL_TYPE.HEAL_STRENGTH: // 回復＋筋力支援
		
		case SKILL_TYPE.SHOOT_SPREAD: // 散弾
		
		case SKILL_TYPE.ATTACK_THROW: // 投げ
		
		case SKILL_TYPE.SHOOT_DOUBLE: // ツインブレイク
		
		case SKILL_TYPE.SHOOT_HEAL: // ぶっとびヒール
		
		case SKILL_TYPE.DAMAGE_AREA: // 地割れ
		
		case SKILL_TYPE.PCOMMAND: // パターンコマンド
		
		case SKILL_TYPE.BOMB_THROW: // 爆弾投げ
		
		case SKILL_TYPE.DUAL_SPIRAL: // 回転光線兄弟
		
		case SKILL_TYPE.SHOOT_LASER: // 回転光線
		
		case SKILL_TYPE.TARGET_CURSE: // 状態異常射撃（範囲・連続タイプ）
		
		case SKILL_TYPE.LOCKED_TARGET_CURSE: // 継続系状態異常攻撃（連続タイプ）
		case SKILL_TYPE.SHOOT_TARGET: // 回避不可射撃
			bRet = true;
			break;
		default:
			bRet = false;
			break;
		}
		
		return bRet;
	}
	
	/// <summary>
	/// Factory that returns null for unsupported types and otherwise a blank instance. The caller
	/// must still run initialize_param or initialize_ExAttack before any Exec_ method, because
	/// until then _attacker is null.
	/// </summary>
	internal static bhSkillUtil initializeSkillUtil( SKILL_TYPE type ) {
		bhSkillUtil util = null;
		
		bool bSupport = isSupportSkilUitl( type );
		if( bSupport ) {
			util = new bhSkillUtil();
		}
		
		
		return util;
	}
	/// <summary>
	/// Clears the per-run state: timers, counters, init flag, goals, target lists, sound flag and
	/// phase. It does not touch _magnetClass, _throwCharaBehavior, _nSkillTargetNum or
	/// _abilityShorcutAttackRate, which are handled elsewhere.
	/// </summary>
	private void privateCommonInit() {
		_timeCounter = 0;
		_numCounter = 0;
		_initFlag = false;
		
		_moveGoal = Vector3.zero;
		_targetList.Clear();
		_backPosition = Vector3.zero;
		
		_bSeHit = false;
		
		_skillStatus = 0;
		_targetBehaviorList.Clear();
	}
	/// <summary>
	/// Sets up a normal skill run from the attacker's own BattleParam. All seven float parameters,
	/// the flags and iparam0 come from that one source.
	/// </summary>
	internal void initialize_param( SKILL_TYPE type, CharaBehavior attacker ) {
		_SkillType = type;
		_type = attacker._type;
		_attacker = attacker;
		_skillChainRate = attacker._skillChainRate;
		
		// Links this instance to the attacker, which keeps the link until finish_task sets it back
		// to null.
		_attacker.skillUtil = this;

		// Every run starts with the last-normal-attack marker off and no damage sound override.
		// Many Exec_ methods set the marker again when they deliver their final hit.
		_attacker._isLastNormalAttack = false;
		_attacker._damageSE = null;
		
		BattleParam bp = attacker._param;
		_skillAtk.Value = bp.skillAtk;
		_skillparam0 = bp.skillparam0;
		_skillparam1 = bp.skillparam1;
		_skillparam2 = bp.skillparam2;
		_skillparam3 = bp.skillparam3;
		_skillparam4 = bp.skillparam4;
		_skillparam5 = bp.skillparam5;
		_skillparam6 = bp.skillparam6;
		_statusAtk.Value = bp.statusAtk;
		_skillflag.Value = bp.skillflag;
		_iparam0 = bp.iparam0;
		
		_weaponTypeAttackFlag.Value = bp.weaponTypeAttackFlag;
		
		// The reset runs last, after the parameters are copied, so counters and lists from a
		// previous run are never carried into this one.
		privateCommonInit();
	}
	
	
	/// <summary>
	/// Sets up a boss extra attack. The skill type, float parameters, skill flag and iparam0 come
	/// from skill_data, while skillAtk, statusAtk and the weapon flag still come from the
	/// attacker's BattleParam.
	/// </summary>
	internal void initialize_ExAttack( CharaBehavior attacker, BattleBossSkill skill_data ) {
		SKILL_TYPE type = (SKILL_TYPE)skill_data.skillid0;
		_SkillType = type;
		_type = attacker._type;
		_attacker = attacker;
		_skillChainRate = attacker._skillChainRate;
		// A chain rate of zero or less would zero out damage and push, so this path substitutes
		// 1.0.
		if( _skillChainRate <= 0.0f ) {
			_skillChainRate = 1.0f;
		}
		
		_attacker.skillUtil = this;

		_attacker._isLastNormalAttack = false;
		_attacker._damageSE = null;
		
		BattleParam bp = attacker._param;
		_skillAtk.Value = bp.skillAtk;
		_skillparam0 = skill_data.skillparam0;
		_skillparam1 = skill_data.skillparam1;
		_skillparam2 = skill_data.skillparam2;
		_skillparam3 = skill_data.skillparam3;
		_skillparam4 = skill_data.skillparam4;
		_skillparam5 = skill_data.skillparam5;
		_skillparam6 = skill_data.skillparam6;
		_statusAtk.Value = bp.statusAtk;
		_skillflag.Value = skill_data.skillflag;
		_iparam0 = skill_data.iparam0;
		
		_weaponTypeAttackFlag.Value = bp.weaponTypeAttackFlag;
		
		privateCommonInit();
	}
	
	

	/// <summary>
	/// Ends the run by unlinking from the attacker, stopping any magnet (which destroys its line
	/// effects) and forgetting the thrown character.
	/// </summary>
	internal void finish_task() {
		_attacker.skillUtil = null;
		if( _magnetClass != null ) {
			_magnetClass.End();
			_magnetClass = null;
		}
		_throwCharaBehavior = null;
	}
	#endregion
	
	#region privateUtil
	
	/// <summary>
	/// Returns the first entry of _nearEnemyList, or the attacker's _enemyTarget instead when that
	/// character is also somewhere in the list. Returns null when the list is empty.
	/// </summary>
	internal static CharaBehavior GetTargetEnemy( CharaBehavior attacker ) {

		CharaBehavior targetChara = null;
		if( attacker._nearEnemyList.Count > 0 ) {
			targetChara = attacker._nearEnemyList[ 0 ].Chara;
			
			// The whole list is scanned and every match assigns the same _enemyTarget, so a
			// duplicate entry does not change the result.
			if( attacker._enemyTarget != null  ) {
				attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> target ){
			        if( target.Chara == null ) { return; }
					if( target.Chara == attacker._enemyTarget ) {
						targetChara = attacker._enemyTarget;
					}
				});
			}
		}
		return targetChara;
	}
	
	/// <summary>
	/// Picks one near enemy uniformly at random among entries that are non-null and alive; returns
	/// null if the list is empty or none qualify.
	/// </summary>
	internal static CharaBehavior GetTargetEnemyRandom( CharaBehavior attacker ) {
		CharaBehavior targetChara = null;
		if( attacker._nearEnemyList.Count > 0 ) {
			
			// 相手のList作成
			List<CharaBehavior>	target_list = new List<CharaBehavior>();
			attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> fl ){
		        if( fl.Chara == null ) { return; }
				if( !fl.Chara.IsAlive() ) { return; }
				
				target_list.Add( fl.Chara );
			});
			
			if( target_list.Count > 0 ) {
				// The integer Random.Range excludes its upper bound, so r falls in 0..Count-1.
				int r = UnityEngine.Random.Range( 0, target_list.Count );
				targetChara = target_list[ r ];
			}
		}
		return targetChara;
		
	}
	
	// 同時攻撃フラグ代入
	internal static long AttackSkill_AttackFlag( CharaBehavior chara, long skill_flag, bool bCheckArtsFlag ) {
		
		// Builds the attack flags for a hit. It starts from skill_flag and, when bCheckArtsFlag is
		// set, may add MULTIHIT; it then always ORs in the attacker's ability attack flags.
		long attackFlag = skill_flag;
		
		// Each ArtsFlag ability that carries MULTIHIT rolls against its param0; for example,
		// param0 0.3 gives a 30% chance. The first success adds MULTIHIT and stops the loop, so at
		// most one roll succeeds.
		if( bCheckArtsFlag ) {
			BattleParam param = chara._param;
			List<skillParameter> massAttackAbility = param.GetAbilityList( ABILITY_TYPE.ArtsFlag );
			if( massAttackAbility != null && massAttackAbility.Count > 0 ) {
				foreach( skillParameter sp in massAttackAbility ) {
					if( sp == null ) { continue; }
					bool bMassAtk = Constants.GetAttackFlag( sp.flag, ATTACK_FLAG.MULTIHIT );
					if( bMassAtk ) {
						float fr = UnityEngine.Random.Range( 0.0f, 1.0f );
						if( fr < sp.param0 ) {
							attackFlag = Constants.AddAttackFlag( attackFlag, ATTACK_FLAG.MULTIHIT );
							break;
						}
					}
				}
			}
		}
		
		// The ability skill flags from BattleParam are ORed in whether or not the MULTIHIT roll
		// ran.
		if( chara != null && chara._param != null) {
			BattleParam attackerStatus = chara._param;
			
            attackFlag |= attackerStatus.getAbilityAttackFlagSkill();
			
		}
		
		return attackFlag;
	}
	
	/// <summary>
	/// Base power shared by most damage and heal amounts: chain rate × statusAtk × ability skill
	/// rate × shortcut rate × support attack, times skillAtk when bSkillAtk is true. For example,
	/// 1.2 × 100 × 1.1 × 1 × 1 = 132, and with skillAtk 1.5 it becomes 198. Callers multiply the
	/// result by a skill parameter and floor it.
	/// </summary>
	private float getBasicSkillAttack( bool bSkillAtk = true ) {
		
		BattleParam bp = _attacker._param;
		CharaStatus cs = _attacker._charaStatus;
		float supportAtk = cs.GetSupportAttackSkill2();
						
		float abilityRate = bp.getAbilitySkillAttackRate();
		
		float st_atk = statusAtk;

		// All factors multiply together, so a zero in any of them, such as a zero statusAtk, makes
		// the skill deal nothing.
		float skillBasicAtk = _skillChainRate * st_atk * abilityRate * abilityShorcutAttackRate * supportAtk;
		if( bSkillAtk ) {
			skillBasicAtk *= _skillAtk.Value;
		}
		
		
		// MP連動アビリティによる攻撃力補正（スキル威力）
		skillParameter mpGagePow = bp.GetAbility( ABILITY_TYPE.BugManaAttack );
		// The BugManaAttack ability scales power by the current mana gauge, interpolating from
		// param2 to param3 as mana goes from 0 to 8 (the factor 0.125). For example, with min 1,
		// max 2 and 4 mana the multiplier is 1.5. Nothing clamps the result, so mana above 8 goes
		// past param3.
		if( mpGagePow != null ) {
			
			float min = mpGagePow.param2;
			float max = mpGagePow.param3;
			
			PanelManaGage mpGage = InterfaceManager.Get().GetManaGagePanel();
			float current = mpGage.GetCurrentManaNum();
			float add = min + ( max-min ) * ( current * 0.125f );
			skillBasicAtk *= add;
		}
		
		// ManaAttack uses the same formula. If a character has both abilities, both multipliers
		// apply one after the other.
		skillParameter mpGagePow2 = bp.GetAbility( ABILITY_TYPE.ManaAttack );
		if( mpGagePow2 != null ) {
			
			float min = mpGagePow2.param2;
			float max = mpGagePow2.param3;
			
			PanelManaGage mpGage2 = InterfaceManager.Get().GetManaGagePanel();
			float current2 = mpGage2.GetCurrentManaNum();
			float add2 = min + ( max-min ) * ( current2 * 0.125f );
			skillBasicAtk *= add2;
		}
			
			
			
		return skillBasicAtk;
	}
	
	
	
	/// <summary>
	/// Random lane index in 0..groundDepth-1, used to put big-boss attacks on a random row.
	/// </summary>
	private static int randomLine() {
		int z = UnityEngine.Random.Range( 0, GroundManager.groundDepth );
		return z;
	}
	/// <summary>
	/// World z of a random lane, found through GroundManager.GetPosZ.
	/// </summary>
	private static float randomLinePosZ() {
		int z = randomLine();
		float posz = GroundManager.GetPosZ( z );
		return posz;
	}
	
	/// <summary>
	/// Chooses the arrow-rain style effect prefab. Kraken and Gel body types are checked first,
	/// then guns, rifles and the Metal body type, and only after those the plain ice and fire arrow
	/// variants. Inside each branch the first matching effect flag wins.
	/// </summary>
	internal static string getAirStrike_ArrowEffName( BattleParam chara_param ) { // 弓矢
		int eff_flag = chara_param.effectFlag;
		
		WeaponKind	wepKnd = WeaponKind.ALL;
		// If the weapon ID is not found, wepKnd stays ALL, so only body type and effect flags
		// decide the effect.
		weaponParameter	wepParam = DataManager.weapon.get( chara_param.weaponID );
		if( wepParam != null ) {
			wepKnd = wepParam.type;
		}
		
		// Default when no branch below changes it, including Kraken with no ice or poison flag.
		string effName = "Prefab/BtEffect_SP_ArrowRainNml";
		if( chara_param.genderType == GENDER_TYPE.Kraken ) {
			effName = "Prefab/BtEffect_SP_ikasumiRain_Nml";
			if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.ICE ) ) {
				effName = "Prefab/BtEffect_SP_ikasumiRain_Ice";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.POISON ) ) {
				effName = "Prefab/BtEffect_SP_ikasumiRain_Poison";
			}
		}
		else if( chara_param.genderType == GENDER_TYPE.Gel ) {
			// For this body type the flag order is blind, slow, poison, ice, fire; an unflagged
			// attacker gets the normal variant.
			if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.BLIND ) ) {
				effName = "Prefab/BtEffect_SP_DorrowRain_Dark";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.SLOW ) ) {
				effName = "Prefab/BtEffect_SP_DorrowRain_Slow";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.POISON ) ) {
				effName = "Prefab/BtEffect_SP_DorrowRain_Poison";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.ICE ) ) {
				effName = "Prefab/BtEffect_SP_DorrowRain_Ice";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.FIRE ) ) {
				effName = "Prefab/BtEffect_SP_DorrowRain_Fire";
			}
			else {
				effName = "Prefab/BtEffect_SP_DorrowRain_Nml";
			}
		}
		else if( wepKnd == WeaponKind.GUN || wepKnd == WeaponKind.RIFLE || chara_param.genderType == GENDER_TYPE.Metal ) {
			// The gun and rifle family uses the same flag priority as the body-type branch above.
			if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.BLIND ) ) {
				effName = "Prefab/BtEffect_SP_GunRain_Dark";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.SLOW ) ) {
				effName = "Prefab/BtEffect_SP_GunRain_Slow";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.POISON ) ) {
				effName = "Prefab/BtEffect_SP_GunRain_Poison";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.ICE ) ) {
				effName = "Prefab/BtEffect_SP_GunRain_Ice";
			}
			else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.FIRE ) ) {
				effName = "Prefab/BtEffect_SP_GunRain_Fire";
			}
			else {
				effName = "Prefab/BtEffect_SP_GunRain_Nml";
			}
		}
		else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.ICE ) ) {
			effName = "Prefab/BtEffect_SP_ArrowRainIce";
		}
		else if( Constants.GetEffectFlag( eff_flag, EFFECT_FLAG.FIRE ) ) {
			effName = "Prefab/BtEffect_SP_ArrowRainFire";
		}
		
		return effName;
	}
	/// <summary>
	/// Magic-fall effect used by FALL_AREA; ice takes priority over fire, with the normal version
	/// as the fallback.
	/// </summary>
	internal static string getAirStrike_MagicEffName( int flag ) { // 魔法
		string effName = "Prefab/BtEffect_SP_MagicFall_Nml";
		if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ) {
			effName = "Prefab/BtEffect_SP_MagicFall_Ice";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE ) ) {
			effName = "Prefab/BtEffect_SP_MagicFall_Fire";
		}
		return effName;
	}
	/// <summary>
	/// Slash-rain effect for SNIPE_AREA type 1; flag priority is blind, slow, poison, ice, fire.
	/// </summary>
	internal static string getAirStrike_SlashEffName( int flag ) { // 斬撃
		string effName = "Prefab/BtEffect_SP_SlashRainNml";
		if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ) {
			effName = "Prefab/BtEffect_SP_SlashRainDark";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ) {
			effName = "Prefab/BtEffect_SP_SlashRainSlow";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ) {
			effName = "Prefab/BtEffect_SP_SlashRainPoison";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ) {
			effName = "Prefab/BtEffect_SP_SlashRainIce";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE ) ) {
			effName = "Prefab/BtEffect_SP_SlashRainFire";
		}
		return effName;
	}
	/// <summary>
	/// Spear-rain effect for SNIPE_AREA type 2, with the same flag priority as the slash version.
	/// </summary>
	internal static string getAirStrike_SpearEffName( int flag ) { // 槍
		string effName = "Prefab/BtEffect_SP_SpearRainNml";
		if( Constants.GetEffectFlag( flag, EFFECT_FLAG.BLIND ) ) {
			effName = "Prefab/BtEffect_SP_SpearRainDark";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.SLOW ) ) {
			effName = "Prefab/BtEffect_SP_SpearRainSlow";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.POISON ) ) {
			effName = "Prefab/BtEffect_SP_SpearRainPoison";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.ICE ) ) {
			effName = "Prefab/BtEffect_SP_SpearRainIce";
		}
		else if( Constants.GetEffectFlag( flag, EFFECT_FLAG.FIRE ) ) {
			effName = "Prefab/BtEffect_SP_SpearRainFire";
		}
		return effName;
	}
	
	/// <summary>
	/// Clamps a world position into the field, keeping x within 0.1..(1.5 × groundWidth − 0.1) and
	/// z likewise with groundDepth. For example, groundWidth 6 gives an x range of 0.1 to 8.9. The
	/// pattern commands use it so that saved and target positions stay on the field.
	/// </summary>
	internal static Vector3 checkPosRange( Vector3 pos ) {
		
		// y is left unchanged; only x and z are clamped.
		if( pos.x < 0.1f ) {
			pos.x = 0.1f;
		}
		else if( pos.x > (1.5f*GroundManager.groundWidth) - 0.1f ) {
			pos.x = (1.5f*GroundManager.groundWidth) - 0.1f;
		}
		
		if( pos.z < 0.1f ) {
			pos.z = 0.1f;
		}
		else if( pos.z > (1.5f*GroundManager.groundDepth) - 0.1f ) {
			pos.z = (1.5f*GroundManager.groundDepth) - 0.1f;
		}
		
		return pos;
	}
	
	#region _coroutine
	/// <summary>
	/// Horizontal breath along lane depth. It places the effect just in front of the attacker,
	/// waits 0.5 s, then hits every opposite member whose GroundZ equals depth. It runs as a
	/// coroutine on the attacker.
	/// </summary>
	IEnumerator BombLineH( int depth ) { // ブレス（横）
		
		// Side 0 breathes toward negative x.
		float dir_scale = (int)_type == 0 ? -1.0f : 1.0f;
		
		Vector3 effpos = GroundManager.GetPos( 0, depth );
		
		float offset = 0.0f;
		MOVE_TYPE my_move_type = _attacker._param.moveType;
		// Characters that are not big bosses get 2 more units of offset, so the effect starts 2
		// units further in front of them.
		if( !_attacker._param.isBigBossType() ) {
			offset = 2.0f;
		}
		
		// Start x is the attacker's x plus (body radius + offset) in the facing direction; the
		// rest of the position comes from the lane's ground position.
		effpos.x = _attacker._transform.position.x + ( _attacker._param.bodyRadius + offset )* dir_scale;
		
		// エフェクト
		int effectFlag = _attacker._param.effectFlag;
		// Poison is both the default and the first checked variant, so an attacker with no
		// relevant flag still gets the poison look.
		string effName = "Prefab/BtEffect_EN_BreathDD_Poison";
		if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.ICE ) ) {
			effName = "Prefab/BtEffect_EN_BreathDD_Ice";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.FIRE ) ) {
			effName = "Prefab/BtEffect_EN_BreathDD_Fire";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.POISON ) ) {
			effName = "Prefab/BtEffect_EN_BreathDD_Poison";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.BLIND ) ) {
			effName = "Prefab/BtEffect_EN_BreathDD_Dark";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.SLOW ) ) {
			effName = "Prefab/BtEffect_EN_BreathDD_Slow";
		}
		
		// Effect direction follows the side: side 0 is not flipped forward.
		bool bDirForward = (int)_type == 0 ? false : true;
		
		BattleEffectManager.Get().SetParticleSystem( 
			true
			,effName
			,effpos + GroundManager.GetOffsetEffect()
			,Vector3.one
			,bDirForward
		);
		
		// The hit comes 0.5 s after the effect so it lines up with the visual.
		yield return new WaitForSeconds( 0.5f );
		
		// If the attacker died or was removed during the wait, no damage is dealt; the effect
		// still plays.
		if( _attacker != null && _attacker.IsAlive() == true ) {
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			// Damage is base power × param1, floored, and computed after the wait, so buffs that
			// change during the delay count.
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			// Push power scales with the chain rate; no support push bonus is added here.
			float push_power = _skillparam2 * _skillChainRate;
			
			// Passing false skips the MULTIHIT ability roll; breath hits every character in the
			// lane anyway.
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
			
			List<CharaBehavior> targetList = BattleManager.Get().GetMemberList( target_type, true, true, true, false );
			targetList.ForEach( delegate( CharaBehavior target ) {
				// Lane membership is checked with the integer ground row, not with distance, so
				// body size does not matter.
				if( target.GroundZ() == depth ) {
					_attacker.Attack( eDamageType.Skill, target, atkVal, push_power, skill_flag );
				}
			});
		}
	}
	/// <summary>
	/// Vertical breath down column x. The effect is placed at GetPos(x, 2), and after 0.5 s the
	/// breath hits opposite members within 0.75 world units in x of that point, on any lane.
	/// </summary>
	IEnumerator BombLineV( int x ) { // ブレス（縦）
		
		// Only the x of this position matters for the hit test below; row 2 is just where the
		// effect is drawn.
		Vector3 effpos = GroundManager.GetPos( x, 2 );
		
		// エフェクト
		int effectFlag = _attacker._param.effectFlag;
		string effName = "Prefab/BtEffect_EN_BreathB_Poison";
		if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.ICE ) ) {
			effName = "Prefab/BtEffect_EN_BreathB_Ice";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.FIRE ) ) {
			effName = "Prefab/BtEffect_EN_BreathB_Fire";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.POISON ) ) {
			effName = "Prefab/BtEffect_EN_BreathB_Poison";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.BLIND ) ) {
			effName = "Prefab/BtEffect_EN_BreathB_Dark";
		}
		else if( Constants.GetEffectFlag( effectFlag, EFFECT_FLAG.SLOW ) ) {
			effName = "Prefab/BtEffect_EN_BreathB_Slow";
		}
		
		bool bDirForward = (int)_type == 0 ? false : true;
		
		BattleEffectManager.Get().SetParticleSystem( 
			true
			,effName
			,effpos + GroundManager.GetOffsetEffect()
			,Vector3.one
			,bDirForward
		);
		
		yield return new WaitForSeconds( 0.5f );
		
		if( _attacker != null && _attacker.IsAlive() == true ) {
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			float push_power = _skillparam2 * _skillChainRate;
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
			
			List<CharaBehavior> targetList = BattleManager.Get().GetMemberList( target_type, true, true, true, false );
			targetList.ForEach( delegate( CharaBehavior target ) {
				// The 0.75 window ignores body radius; a target at x 4.6 with the column at 5.3
				// (difference 0.7) is hit.
				if( Mathf.Abs( target._transform.position.x - effpos.x ) <= 0.75f ) {
					_attacker.Attack( eDamageType.Skill, target, atkVal, push_power, skill_flag );
				}
			});
		}
	}
	
	/// <summary>
	/// One delayed air strike on a single target: optional delay, the effect at the target, 0.4 s
	/// of wind-up, then one Attack. Callers stagger several of these with growing delays.
	/// </summary>
	IEnumerator AirStrike( CharaBehavior target, int atkVal, long atkFlag, float push_power, float delay, string effName, int target_num ) { // 全体矢弾
		// With zero delay the effect starts on the same frame the coroutine starts.
		if( delay > 0.0f ) {
			yield return new WaitForSeconds( delay );
		}
		
		// The position is read after the delay, so the effect follows a target that moved in the
		// meantime.
		Vector3 effpos = target._transform.position + GroundManager.GetOffsetEffect();
		
		Transform effTrans = BattleEffectManager.Get().SetParticleSystem( true, effName, effpos, Vector3.one );
		
		yield return new WaitForSeconds( 0.4f );
		
		if( _attacker != null && _attacker.IsAlive() == true ) {
			
			// The long-range push support bonus is read at hit time and added to the caller's push
			// power.
			float ppower = _attacker._charaStatus.GetSupportAtkPushPower_long();
			
			_attacker.Attack( eDamageType.Skill, target, atkVal, push_power + ppower, atkFlag, null, target_num );
		}
	}
	
	/// <summary>
	/// Delayed area strike used by FALL_AREA. After the delay and a 1.8 s wind-up it hits every
	/// opposite member in a circle or rectangle around attack_pos, shakes the camera, and plays the
	/// hit sound once.
	/// </summary>
	IEnumerator AirAreaStrike( Vector3 attack_pos, float delay, string effName, int target_num ) {
		
		if( delay > 0.0f ) {
			yield return new WaitForSeconds( delay );
		}
		
		Transform effTrans = BattleEffectManager.Get().SetParticleSystem( true, effName, attack_pos, Vector3.one );
		
		// This 1.8 s wait is fixed and separate from the caller's delay.
		yield return new WaitForSeconds( 1.8f );

		if( _attacker != null && _attacker.IsAlive() == true ) {
			
			float xrate = _skillparam4;
			float zrate = _skillparam5;
			// A param4 or param5 of zero is read as 1.0, so an unset scale falls back to the
			// circular shape.
			if( Mathf.Abs( xrate ) <= float.Epsilon ) {
				xrate = 1.0f;
			}
			if( Mathf.Abs( zrate ) <= float.Epsilon ) {
				zrate = 1.0f;
			}
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			List<Pair<CharaBehavior, float>>	enemyList = null;
			// When both scales are 1 the area is a circle of radius param2 found by
			// FindNearPosition; otherwise it is a box built below.
			if( Mathf.Abs( xrate - 1.0f ) <= float.Epsilon && Mathf.Abs( zrate - 1.0f ) <= float.Epsilon ) {
				enemyList = BattleManager.Get().FindNearPosition( _attacker, target_type, attack_pos, _skillparam2 );
			}
			else {
				// Box size is param2 scaled per axis. For example, param2 2 and xrate 1.5 give w
				// 3, covering attack_pos.x ± 1.5.
				float w = _skillparam2 * xrate;
				float h = _skillparam2 * zrate;
				enemyList = new List<Pair<CharaBehavior, float>>();
				List<CharaBehavior>	tgtList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
				tgtList.ForEach( delegate( CharaBehavior tgt ) {
					float dist;
					Vector3 tgt_pos = tgt._transform.position;
					// Target radius is body radius times its status scale, so larger targets are
					// hit a little outside the box.
					float r = tgt._param.bodyRadius * tgt._param.statusBodyRadius;
					bool bHit = true;
					
					// X
					float xmin = attack_pos.x - (w * 0.5f);
					// X passes if the target centre is within r of the left edge, within r of the
					// right edge, or between the edges. For example, box 3.5..6.5, a target at 7.0
					// and r 0.6: the distance to 6.5 is 0.5, which is within 0.6, so it is hit.
					float xdist = Mathf.Abs( tgt_pos.x - xmin );
					if( xdist > r ) {
						float xmax = attack_pos.x + (w * 0.5f);
						xdist = Mathf.Abs( tgt_pos.x - xmax );
						if( xdist > r ) {
							float xmax2, xmin2;
							xmax2 = Mathf.Max( xmin, xmax );
							xmin2 = Mathf.Min( xmin, xmax );
							if( xmax2 >= tgt_pos.x && xmin2 <= tgt_pos.x ) {
							}
							else {
								bHit = false;
							}
						}
					}
					// Z
					if( bHit ) {
						// Z uses the same three-way test against the top and bottom edges; it only
						// runs when X already passed.
						float zmax = attack_pos.z + (h * 0.5f);
						dist = Mathf.Abs( tgt_pos.z - zmax );
						if( dist > r ) {
							float zmin = attack_pos.z - (h * 0.5f);
							dist = Mathf.Abs( tgt_pos.z - zmin );
							if( dist > r ) {
								float zmax2, zmin2;
								zmax2 = Mathf.Max( zmax, zmin );
								zmin2 = Mathf.Min( zmax, zmin );
								if( zmax2 >= tgt_pos.z && zmin2 <= tgt_pos.z ) {
								}
								else {
									bHit = false;
								}
							}
						}
					}
					
					// The distance in the pair is 0 because only membership is used below.
					if( bHit ) {
						enemyList.Add( new Pair<CharaBehavior, float>( tgt, 0 ) );
					}
				});
			}
			
			if( enemyList != null ) {
				
				// Damage is base power × param1, floored and calculated at hit time; push is only
				// the support bonus, since no skill push is given here.
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				float ppower = _attacker._charaStatus.GetSupportAtkPushPower_long();
				long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
				enemyList.ForEach( delegate( Pair<CharaBehavior, float> tgt ) {
					CharaBehavior elm = tgt.Chara;
			        if( elm == null ) { return; }
			        
					_attacker.Attack( eDamageType.Skill, elm, atkVal, ppower, skill_flag, null, target_num );
				});
				
				// 手ごたえによるカメラシェイク
				if( enemyList.Count > 0 ) {
					// A stronger shake (amplitude 1.0) when anyone was caught, a weak one (0.2)
					// otherwise.
					CameraManager.Get().SetShake( 1.0f, 1.0f );
				}
				else {
					CameraManager.Get().SetShake( 1.0f, 0.2f );
				}
			}
			
			// _bSeHit is per run, so at most one hit sound plays per skill run from this path.
			if( _bSeHit == false ) {
				SoundManager.GetSePlayer().PlaySE( "SE_HISSATSU_HIT_01", _attacker._transform.position );
				_bSeHit = true;
			}
		}
	}
	IEnumerator AirStrikePosition( Vector3 pos, int effect_flag, float delay, string effName ) { // 位置指定矢弾
		// Effect-only strike at a fixed position after a delay; it deals no damage. SHOOT_FRONT
		// and SNIPE_AREA use it to fill the area visually.
		if( delay > 0.0f ) {
			yield return new WaitForSeconds( delay );
		}
		Transform effTrans = BattleEffectManager.Get().SetParticleSystem( true, effName, pos, Vector3.one );
	}
	#endregion
	
	
	
	
	
	
	
	/// <summary>
	/// Filters a member list in place by job. A character stays only if bit (1 &lt;&lt; jobType) is
	/// set in flag. For example, flag 0b101 keeps job types 0 and 2. A flag of 0 keeps everyone.
	/// </summary>
	private static void checkJobFlag( ref List<CharaBehavior> charaList, int flag ) {
		if( flag == 0 ) {
			return;
		}
		
		// The loop runs backwards so removing an entry does not skip the next one.
		for( int i=charaList.Count-1; i>=0; i-- ) {
			CharaBehavior chara = charaList[ i ];
			int bitFlag = (int)chara._param.jobType;
			if( ( flag & ( 1 << bitFlag ) ) == 0 ) {
				charaList.Remove( chara );
			}
		}
	}
	
	/// <summary>
	/// Applies every status ailment whose flag is set in chara_skill_flag to chr. It returns false
	/// only when chr has steel guard, which blocks everything; otherwise it returns true, even if
	/// no ailment flag was set. bDefaultTime picks fixed base durations scaled by fDefaultRate;
	/// otherwise durations follow the attacker's current animation.
	/// </summary>
	private bool exec_curse( CharaBehavior chr, long chara_skill_flag, bool bDefaultTime, float fDefaultRate ) {
		bool bRet = false;
		
		CharaStatus charaStatus = chr._charaStatus;
		if( charaStatus.isSteelGuard() ) {
			return bRet;
		}
		
		// The resistance mask passed to every Set call. It combines support resistances, the
		// big-boss extras below and the flags of every ExtraGuard ability.
		long regist_duration = charaStatus.GetSupportRegist();
		// Big bosses always count as resisting SILENT, MINIMUM and MAXIMUM, on top of whatever
		// they have from support or abilities.
		if( chr._param.isBigBossType() ) {
			regist_duration = Constants.AddAttackFlag( regist_duration, ATTACK_FLAG.SILENT );
			regist_duration = Constants.AddAttackFlag( regist_duration, ATTACK_FLAG.MINIMUM );
			regist_duration = Constants.AddAttackFlag( regist_duration, ATTACK_FLAG.MAXIMUM );
		}
		List<skillParameter> abilityList = chr._param.GetAbilityList(ABILITY_TYPE.ExtraGuard);
		if( abilityList != null && abilityList.Count > 0 ) {
			foreach( skillParameter sp in abilityList ) {
				regist_duration |= sp.flag;	
			}
		}
		
		
		// 状態異常はアニメーション終了前に解除されるため、調整
		float ad_time = _attacker._animState.length;
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.FREEZE ) ) {
			if( bDefaultTime ) {
				// Freeze default is 10 s × rate; for example, rate 0.5 gives 5 s.
				float fTime = 10.0f * fDefaultRate;
				charaStatus.SetStop( _attacker, fTime, regist_duration );
			}
			else {
				charaStatus.SetStop( _attacker, ad_time + 1.0f, regist_duration );
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.POISON ) ) {
			if( bDefaultTime ) {
				// Poison default is 15 ticks × rate, truncated and at least 1, with tick power
				// 0.05 and a 4.2 s interval. For example, rate 0.5 gives 7 ticks.
				int iSkTime = 15;
				iSkTime = (int)( ((float)iSkTime) * fDefaultRate );
				if( iSkTime <= 0 ) { iSkTime = 1; }
				charaStatus.SetPoison( _attacker, iSkTime, 0.05f, 4.2f, regist_duration, true );	// forced, as CharaStatus's own curse
			}
			else {
				// The timed version converts seconds to 4.2 s ticks; for example, an animation of
				// 3.2 s gives (3.2 + 1) / 4.2 = 1 tick, and anything shorter still gets 1.
				int iSkTime = (int)( (ad_time + 1.0f) / 4.2f );
				if( iSkTime <= 0 ) { iSkTime = 1; }
				charaStatus.SetPoison( _attacker, iSkTime, 0.05f, 4.2f, regist_duration, true );	// forced, as CharaStatus's own curse; ticks of 4.2 s, as counted
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.CRACKUP ) ) {
			if( bDefaultTime ) {
				// Crackup uses the same tick scheme and numbers as poison.
				int iSkTime = 15;
				iSkTime = (int)( ((float)iSkTime) * fDefaultRate );
				if( iSkTime <= 0 ) { iSkTime = 1; }
				charaStatus.SetCrackup( _attacker, iSkTime, 0.05f, 4.2f, regist_duration, true );	// forced, as CharaStatus's own curse
			}
			else {
				int iSkTime = (int)( (ad_time + 1.0f) / 4.2f );
				if( iSkTime <= 0 ) { iSkTime = 1; }
				charaStatus.SetCrackup( _attacker, iSkTime, 0.05f, 4.2f, regist_duration, true );	// forced, as CharaStatus's own curse; ticks of 4.2 s, as counted
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.SLOW ) ) {
			if( bDefaultTime ) {
				// Slow default is 60 s × rate at factor 0.5; the timed version keeps the same
				// factor.
				float fSkTime = 60.0f;
				fSkTime = ( ((float)fSkTime) * fDefaultRate );
				charaStatus.SetSlow( _attacker, 0.5f, fSkTime, regist_duration );
			}
			else {
				charaStatus.SetSlow( _attacker, 0.5f, ad_time + 1.0f, regist_duration );
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.BLIND ) ) {
			if( bDefaultTime ) {
				// Blind default is 60 s × rate.
				float fSkTime = 60.0f;
				fSkTime = ( ((float)fSkTime) * fDefaultRate );
				charaStatus.SetBlind( _attacker, fSkTime, regist_duration );
			}
			else {
				charaStatus.SetBlind( _attacker, ad_time + 1.0f, regist_duration );
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.BONE ) ) {
			if( bDefaultTime ) {
				// Bone default is 30 s × rate.
				float fSkTime = 30.0f;
				fSkTime = ( ((float)fSkTime) * fDefaultRate );
				charaStatus.SetBone( _attacker, fSkTime, regist_duration );
			}
			else {
				charaStatus.SetBone( _attacker, ad_time + 1.0f, regist_duration );
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.SILENT ) ) {
			if( bDefaultTime ) {
				// Silent default is 30 s × rate and, like poison, is applied with the forced flag.
				float fSkTime = 30.0f;
				fSkTime = ( ((float)fSkTime) * fDefaultRate );
				charaStatus.SetSilent( _attacker, fSkTime, regist_duration, true );	// forced, as CharaStatus's own curse
			}
			else {
				charaStatus.SetSilent( _attacker, ad_time + 1.0f, regist_duration, true );	// forced, as CharaStatus's own curse
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.MINIMUM ) ) {
			if( bDefaultTime ) {
				// Minimum and maximum default to 20 s × rate; unlike the others, their setters
				// take no attacker.
				float fSkTime = 20.0f;
				fSkTime = ( ((float)fSkTime) * fDefaultRate );
				charaStatus.SetMinimum( fSkTime, regist_duration );
			}
			else {
				charaStatus.SetMinimum( ad_time + 1.0f, regist_duration );
			}
		}
		if( Constants.GetAttackFlag( chara_skill_flag, ATTACK_FLAG.MAXIMUM ) ) {
			if( bDefaultTime ) {
				float fSkTime = 20.0f;
				fSkTime = ( ((float)fSkTime) * fDefaultRate );
				charaStatus.SetMaximum( fSkTime, regist_duration );
			}
			else {
				charaStatus.SetMaximum( ad_time + 1.0f, regist_duration );
			}
		}
		
		// Reaching here means the target was not steel-guarded; the callers use that to count
		// successful curses.
		bRet = true;
		
		return bRet;
	}
	#endregion
	#region skillexecute
	/// <summary>
	/// Single melee strike, delivered once when the motion ends or an attack is requested. In
	/// multi-hit mode it strikes every near enemy; otherwise it hits one target and turns toward
	/// it. _bAttack is set even when no enemy is near, so the strike is never retried.
	/// </summary>
	internal void Exec_ATTACK_NORMAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			
			// Set before any enemy check, so the skill still counts as the last normal attack when
			// it hits nothing.
			_attacker._isLastNormalAttack = true;
			
			if( _attacker._nearEnemyList.Count > 0 ) {
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
				float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
				
				if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
					// A target count of zero or less falls back to 1.
					int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
					// Push is param3 plus the near-range support bonus.
					float push_power = _skillparam3;
					_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
						if( elm.Chara == null ) { return; }
						_attacker.Attack( eDamageType.Skill, elm.Chara, atkVal, push_power + ppower, skill_flag, null, target_num );
					});
				}
				else {
					CharaBehavior	target = null;
					// Big bosses pick a random near enemy instead of the preferred target.
					if( _attacker._param.isBigBossType() ) {
						target = GetTargetEnemyRandom( _attacker );
					}
					else {
						target = GetTargetEnemy( _attacker );
					}
					
					if( target != null ) {
						// Turns to face the target unless it is within 0.01 in x; a negative
						// difference selects direction 0.
						float diff_x = target._transform.position.x - _attacker._transform.position.x;
						if( Mathf.Abs( diff_x ) > 0.01f ) {
							_attacker._charaMat.SetDirection( (eCharaType)( diff_x < 0.0f ? 0 : 1 ) );
						}
						_attacker.Attack( eDamageType.Skill, target, atkVal, _skillparam3 + ppower, skill_flag );
					}
				}
			}
			
			// These two flags prevent a second strike and clear the pending request.
			_bAttack   = true;
			_bAttackReq = false;
		}
	}
	/// <summary>
	/// Repeated melee hits. No _bAttack guard is used: every call while the motion has ended or a
	/// request is pending counts the timer down, and a hit fires whenever it reaches 0 and
	/// _numCounter ≤ param3. That makes param3 + 1 hits. For example, param3 3 and param2 0.2 give
	/// 4 hits, the first at once and then every 0.2 s, with the fourth marked as the last normal
	/// attack. This method never sets the end flags itself.
	/// </summary>
	internal void Exec_ATTACK_REPEAT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( motionEnd || _bAttackReq ) {
			_timeCounter -= BattleManager.GetDeltaTime();
			int repeatCount = (int)_skillparam3;
			// _numCounter is compared before it is incremented, which is why the hit count is
			// repeatCount + 1.
			if( _numCounter <= repeatCount && _timeCounter <= 0 ) {
				_timeCounter = _skillparam2;
				_numCounter++;
				if( _numCounter > repeatCount ) {
					_attacker._isLastNormalAttack = true;
				}
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				
				if( _attacker._nearEnemyList.Count > 0 ) {
					long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
					float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
					
					if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
						// In multi-hit mode target_num is the per-target count times param3, with
						// no fallback; for example, 2 × 3 = 6, and a repeat count of 0 gives 0.
						int target_num = _nSkillTargetNum * repeatCount;
						_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
							if( elm.Chara == null ) { return; }
							_attacker.Attack( eDamageType.Skill, elm.Chara, atkVal, ppower, skill_flag, null, target_num );
						});
					}
					else {
						CharaBehavior	target = GetTargetEnemy( _attacker );
				
						if( target != null ) {
							float diff_x = target._transform.position.x - _attacker._transform.position.x;
							if( Mathf.Abs( diff_x ) > 0.01f ) {
								_attacker._charaMat.SetDirection( (eCharaType)( diff_x < 0.0f ? 0 : 1 ) );
							}
							// The single-target branch passes repeatCount itself as target_num.
							_attacker.Attack( eDamageType.Skill, target, atkVal, ppower, skill_flag, null, repeatCount );
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Dash attack. The first call sets a goal param2 units ahead in x. Each call moves 10% of the
	/// remaining distance, scaled by battle speed, so the dash slows as it closes in. Attacks
	/// happen only while the attacker is more than 0.2 from the goal.
	/// </summary>
	internal void Exec_ATTACK_DASH( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		
		if( motionEnd || _bAttackReq ) {
			Transform thisTrans = _attacker._transform;
			// The goal is set once, on the first call after the motion ends or a request arrives.
			if( !_initFlag ) {
				float add = (int)_type == 0 ? -_skillparam2 : _skillparam2;
					
				_moveGoal = thisTrans.position;
				_moveGoal.x += add;
				
				_initFlag = true;
			}
			
			Vector3 pos = thisTrans.position;
			// Exponential approach: with 3 units left and speed 1, steps are 0.3, 0.27, 0.243 and
			// so on, so the goal is never reached exactly.
			pos.x = thisTrans.position.x + ( _moveGoal.x - thisTrans.position.x ) * 0.1f * BattleManager.Get().GetBattleSpeed();
			_attacker.MoveTo( pos, true );
			
			if( !_bAttack ) {
				
				// Within 0.2 of the goal no more attacks happen, but the movement above continues
				// on each call.
				if( Mathf.Abs( _moveGoal.x - thisTrans.position.x ) > 0.2f ) {
					if( _attacker._nearEnemyList.Count > 0 ) {
						// 攻撃実行
						_attacker._isLastNormalAttack = true;
						
						float skill_atk = getBasicSkillAttack( true );
						int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
						long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
						float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
						// Multi-hit mode strikes each near enemy once per run and never sets
						// _bAttack, so enemies met further along the dash are still hit.
						if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
							int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
							float push_power = _skillparam3;
							_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
								if( elm.Chara == null ) { return; }
								if( _targetList.IndexOf( elm.Chara._index ) < 0 ) {
									_attacker.Attack( eDamageType.Skill, elm.Chara, atkVal, push_power + ppower, skill_flag, null, target_num );
									_targetList.Add( elm.Chara._index );
								}
							});
						}
						else {
							// Single mode hits the first near enemy and then sets _bAttack; this
							// happens only if the list was non-empty.
							CharaBehavior target = _attacker._nearEnemyList[ 0 ].Chara;
							if( target != null ) {
								_attacker.Attack( eDamageType.Skill, target, atkVal, _skillparam3 + ppower, skill_flag );
							}
							_bAttack = true;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// One area strike on every opposite member FindNear returns within radius param2, with push
	/// param3 plus the near support bonus.
	/// </summary>
	internal void Exec_ATTACK_AREA( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		if( _bAttack ) { return; }
		
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
		    eCharaType  target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			
			// The area is centred on the attacker; this hit does not use the MULTIHIT roll.
			List<Pair<CharaBehavior, float>>	elmList = BattleManager.Get().FindNear( _attacker, target_type, _skillparam2 );
			
			float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
			float push_power = _skillparam3;
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
			
			elmList.ForEach( delegate( Pair<CharaBehavior, float> tgt ) {
				if( tgt.Chara == null ) { return; }
				_attacker.Attack( eDamageType.Skill, tgt.Chara, atkVal, push_power + ppower, skill_flag, null, target_num );
			});
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	/// <summary>
	/// Hits every opposite member returned by GetMemberList once, with push param3 × chain rate
	/// plus the long-range support bonus.
	/// </summary>
	internal void Exec_ATTACK_ALL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {

		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
		    eCharaType  target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			List<CharaBehavior>	targetList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
			float ppower = _attacker._charaStatus.GetSupportAtkPushPower_long();
			float push_power = _skillparam3 * _skillChainRate;
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
			
			targetList.ForEach( delegate( CharaBehavior chr ) {
				_attacker.Attack( eDamageType.Skill, chr, atkVal, push_power + ppower, skill_flag, null, target_num );
			});
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// Fires one straight bullet along x at shotSpeed, with damage base power × param1 and push
	/// param3 × chain rate. Golem attackers get an empty GameObject instead of a loaded effect, so
	/// their bullet has no loaded visual.
	/// </summary>
	internal void Exec_SHOOT_NORMAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
		
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			// The bullet hits 1 target unless the MULTIHIT roll succeeded, in which case it uses
			// the per-target count, at least 1.
			int target_num = 1;
			if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
				target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}

			// The bullet is a fresh GameObject parented under BattleManager's Group_Bullet, and
			// the Bullet component drives it once Initialize runs.
			GameObject bulletObj = new GameObject( "bullet" );
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

			GameObject effObj = null;
			if( _attacker._param.genderType == GENDER_TYPE.Golem ) {
				effObj = new GameObject( "GolemShootNormal" );
			}
			else {
				effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
			}
			Bullet bl = bulletObj.AddComponent<Bullet>();
			float push_power = _skillparam3 * _skillChainRate;
			bl.Initialize( effObj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * dir, 0.0f ), atkVal, skill_flag, push_power, eDamageType.Skill, true, target_num );
			
			// 大型はレーンランダム
			if( _attacker._param.isBigBossType() ) {
				// Big bosses fire from a random lane instead of their own row.
				Vector3 pos = _attacker._transform.position;
				pos.z = randomLinePosZ();
				bl.setPosition( pos );
			}

			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	/// <summary>
	/// Air strike on the last character FindLine returns along the attacker's lane within range
	/// 100. The ISAIRSTRIKE flag is added, and the strike uses zero skill push and target count 1.
	/// </summary>
	internal void Exec_SHOOT_BACK( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			// ISAIRSTRIKE is added before the weapon flag and ability flags are merged in.
			long skill_flag = Constants.AddAttackFlag( skillflag, ATTACK_FLAG.ISAIRSTRIKE );
			skill_flag = AttackSkill_AttackFlag( _attacker, skill_flag | weaponTypeAttackFlag, false );
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			// Exactly one of the two direction flags is true, by side, telling FindLine which way
			// to search.
			bool dirL = _type == eCharaType.ENEMY ? true : false;
			bool dirR = _type == eCharaType.PLAYER ? true : false;
			
			Vector3 target_pos = _attacker._transform.position;
			// Big bosses search a random lane instead of their own.
			if( _attacker._param.isBigBossType() ) {
				target_pos.z = randomLinePosZ();
			}
			
			List<Pair<CharaBehavior, float>>	elmList = BattleManager.Get().FindLine( _attacker, target_type, target_pos, 100.0f, dirL, dirR );
			if( elmList.Count > 0 ) {
				// Takes the last entry of the returned list; if that entry's character is null,
				// nothing is launched.
				CharaBehavior	target = elmList[ elmList.Count-1 ].Chara;
				
				if( target != null ) {
					
					string effName = getAirStrike_ArrowEffName( _attacker._param );

					_attacker.StartCoroutine( AirStrike( target, atkVal, skill_flag, 0.0f, 0.0f, effName, 1 ) );
				}
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	// 時間間隔でランダムの敵に攻撃
	internal void Exec_SHOOT_RANDOM( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		// Timed random air strikes using the same countdown as ATTACK_REPEAT: param3 + 1 strikes,
		// param2 seconds apart. Each picks a uniformly random opposite member. _bAttack is checked
		// but never set here, so the caller ends the skill.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_timeCounter -= BattleManager.GetDeltaTime();
			int repeatCount = (int)_skillparam3;
			if( _numCounter <= repeatCount && _timeCounter <= 0 ) {
				_timeCounter = _skillparam2;
				_numCounter++;
				
				if( _numCounter > repeatCount ) {
					_attacker._isLastNormalAttack = true;
				}
				
				eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				
				long skill_flag = Constants.AddAttackFlag( skillflag, ATTACK_FLAG.ISAIRSTRIKE );
				skill_flag = AttackSkill_AttackFlag( _attacker, skill_flag | weaponTypeAttackFlag, false );
				
				List<CharaBehavior>	targetList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
				if( targetList.Count > 0 ) {
					// The target is drawn fresh for every strike, so the same character can be
					// chosen more than once.
					int r = UnityEngine.Random.Range( 0, targetList.Count );
					CharaBehavior target = targetList[ r ];
					
					string effName = getAirStrike_ArrowEffName( _attacker._param );

					// The strike's target_num is the repeat count, not the per-target count.
					_attacker.StartCoroutine( AirStrike( target, atkVal, skill_flag, 0f, 0f, effName, repeatCount ) );
				}
			}
		}
	}
	/// <summary>
	/// Places a wall one grid column in front of the attacker on its lane (a random lane for big
	/// bosses). The wall's strength is param2 × chain rate, passed to bhSkill.makeWallObject.
	/// </summary>
	internal void Exec_CREATE_WALL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			int x_dir = (int)_type == 0 ? -1 : 1;
			// Side 0 builds toward lower x, matching its facing.
			int gx = _attacker.GroundX() + x_dir;
			int gz = _attacker.GroundZ();
			
			if( _attacker._param.isBigBossType() ) {
				gz = randomLine();
			}
			
			float skill_atk = _skillparam2 * _skillChainRate;
			
			
			bhSkill.makeWallObject( BattleManager.Get(), gx, gz, skill_atk );

			_bAttack    = true;
			_bAttackReq = false;
		}
		
	}
	/// <summary>
	/// Shared heal, support and shield routine. It first builds the target list from eHealTarget,
	/// then, for the life modes, may add ArtsHealFlag bits, and finally applies the effect chosen
	/// by eHealMode to each target once. Job filtering by iparam0 applies to every target choice
	/// except Own.
	/// </summary>
	internal void Exec_HEAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, bhSkill.eHealTarget target, bhSkill.eHealMode mode, SKILL_TYPE skill_type )
	{
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
		    BattleManager bm = BattleManager.Get();
		
			List<CharaBehavior> targetList = new List<CharaBehavior>();
			// An eHealTarget not handled below leaves the list empty, so nothing is applied.
			switch( target ) {
			case bhSkill.eHealTarget.All:
				targetList = bm.GetMemberList( _type, true, false, true, false );
				checkJobFlag( ref targetList, _iparam0 );
				break;
			case bhSkill.eHealTarget.Own:
				targetList.Add( _attacker );
				break;
			case bhSkill.eHealTarget.Rand:
				List<CharaBehavior> charaList = bm.GetMemberList( _type, true, false, true, false );
				checkJobFlag( ref charaList, _iparam0 );
				if( charaList.Count > 0 ) {
					// One random ally after job filtering; with no allies left nothing is healed.
					int r = UnityEngine.Random.Range( 0, charaList.Count );
					targetList.Add( charaList[ r ] );
				}
				break;
			// Chooses the ally with the lowest hp/hpMax. The first member is always taken, and
			// later ones replace it when lower or, on a tie, further forward. For example, ratios
			// 0.5 and 0.3 pick the 0.3 ally.
			case bhSkill.eHealTarget.Weak:
				CharaBehavior tgt = null;
				float minRate = 1.0f;
				List<CharaBehavior> lst = bm.GetMemberList( _type, true, false, true, false );
				checkJobFlag( ref lst, _iparam0 );
				lst.ForEach( delegate( CharaBehavior cb ) {
					bool bUseSubject = tgt == null;
					// hp times the stored inverse of hpMax gives the fraction of health left.
					float hp_rate = (float)cb._param.hp * cb._param.inv_hpMax;
					if( !bUseSubject && hp_rate < minRate ) {
						bUseSubject = true;
					}
					// Tie-break: side 0 prefers smaller x and the ENEMY side prefers larger x,
					// that is, the ally further toward the opposing side.
					if( !bUseSubject && hp_rate == minRate ) {
						// 同じ場合、レーンが前の方を回復
						if( (int)_type == 0 ) {
							if( cb._transform.position.x < tgt._transform.position.x ) {
								bUseSubject = true;
							}
						}
						if( _type == eCharaType.ENEMY ) {
							if( cb._transform.position.x > tgt._transform.position.x ) {
								bUseSubject = true;
							}
							
						}
					}
					
					if( bUseSubject ) {
						tgt = cb;
						minRate = hp_rate;
					}
				});
				if( tgt != null ) {
					targetList.Add( tgt );
				}
				break;
			}
			BattleParam attacker_status = _attacker._param;
			// The ArtsHealFlag roll happens once per cast, not per target, and only for the modes
			// that heal HP.
			long heal_skillflag = skillflag;
			if( mode == bhSkill.eHealMode.Life ||
				mode == bhSkill.eHealMode.LifeAndSupport_Attack ||
				mode == bhSkill.eHealMode.LifeAndSupport_Defense ) {
				skillParameter sp = attacker_status.GetAbility( ABILITY_TYPE.ArtsHealFlag );
				if( sp != null ) {
					float fr = UnityEngine.Random.Range( 0.0f, 1.0f );
					if( fr < sp.param0 ) {
						heal_skillflag |= sp.flag;	
					}
				}
			}
				
			targetList.ForEach( delegate( CharaBehavior chr ) {
				switch( mode ) {
				// Heal is base power × param1, floored; every target gets the same amount.
				case bhSkill.eHealMode.Life:
					float skill_atk = getBasicSkillAttack( true );
					int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
					chr.Heal( atkVal, heal_skillflag, true, _attacker );
					// HEAL_WEAK also grants support when param2 or param3 is non-zero, with param4
					// as the last SetSupport argument.
					if( skill_type == SKILL_TYPE.HEAL_WEAK ) {
						// 支援値が設定されていれば付与
						if( Mathf.Abs( _skillparam2 ) > float.Epsilon || Mathf.Abs( _skillparam3 ) > float.Epsilon ) {
							chr._charaStatus.SetSupport( _attacker, _skillparam2, _skillparam3, 0, 0, 0, 0, 0, 0, _skillparam4 );
						}
					}
					break;
				case bhSkill.eHealMode.Support:
					// Support and Addition scale param1 and param2 by the chain rate and put the
					// heal flag in different argument slots of SetSupport.
					chr._charaStatus.SetSupport( _attacker, _skillparam1 * _skillChainRate, _skillparam2 * _skillChainRate, heal_skillflag, 0, 0, 0, _skillparam4, _skillparam5, _skillparam3 );
					break;
				case bhSkill.eHealMode.Addition:
					chr._charaStatus.SetSupport( _attacker, _skillparam1 * _skillChainRate, _skillparam2 * _skillChainRate, 0, heal_skillflag, 0, 0, 0, 0, _skillparam3 );
					break;
				case bhSkill.eHealMode.Shield:
					// Shield amount is param1 × chain rate; param2 is truncated to an integer for
					// the third argument.
					chr._charaStatus.SetShield( _skillparam1 * _skillChainRate, heal_skillflag, (int)_skillparam2 );
					break;
				// The combined modes heal like Life, then add support with param2 (and param3 in
				// the strength mode) not scaled by the chain rate.
				case bhSkill.eHealMode.LifeAndSupport_Attack:
					float skill_atk2 = getBasicSkillAttack( true );
					int atkVal2 = (int)Mathf.FloorToInt( skill_atk2 * _skillparam1 );
					chr.Heal( atkVal2, heal_skillflag, true, _attacker );
					chr._charaStatus.SetSupport( _attacker, _skillparam2, 0.0f, 0, 0, 0, 0, 0, 0, _skillparam3 );
					break;
				case bhSkill.eHealMode.LifeAndSupport_Defense:
					float skill_atk3 = getBasicSkillAttack( true );
					int atkVal3 = (int)Mathf.FloorToInt( skill_atk3 * _skillparam1 );
					chr.Heal( atkVal3, heal_skillflag, true, _attacker );
					chr._charaStatus.SetSupport( _attacker, 0.0f, _skillparam2, 0, 0, 0, 0, 0, 0, _skillparam3 );
					break;
				case bhSkill.eHealMode.LifeAndSupport_Strength:
					float skill_atk4 = getBasicSkillAttack( true );
					int atkVal4 = (int)Mathf.FloorToInt( skill_atk4 * _skillparam1 );
					chr.Heal( atkVal4, heal_skillflag, true, _attacker );
					chr._charaStatus.SetSupport( _attacker, _skillparam2, _skillparam3, 0, 0, 0, 0, 0, 0, _skillparam4 );
					break;
				}
			});
			
			// Set after the loop, so this routine applies its effect once per run.
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Summons enemies; only the ENEMY side does anything. Parameter pairs (param1/param2,
	/// param3/param4, param5/param6) give an enemy ID and a grid bitmask. The first call plays the
	/// spawn effects on the marked cells, and a call where the motion has ended or a request is
	/// pending spawns the enemies.
	/// </summary>
	internal void Exec_SUMMON( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		// After the first call only motionEnd lets the body run again; a pending request alone
		// then does nothing until the motion ends.
		if( motionEnd || !_initFlag ) {
			if( _type == eCharaType.ENEMY ) {
				
				// 敵の召喚
				int enemyID1 = (int)skillparam1;
				// Walks the mask bit by bit over grid cells in row order, with x = q % width and z
				// = q / width. For example, width 5 and mask 6 (binary 110) mark cells (1,0) and
				// (2,0). The loop stops when no bits remain or every cell has been visited.
				for( int i=(int)skillparam2, q=0; i!=0 && q<(GroundManager.groundWidth * GroundManager.groundDepth); ++q ) {
					
					int bit = i & 1;
					i = i >> 1;
					
					if( bit!=0 ) {
						int x = q % GroundManager.groundWidth;
						int z = q / GroundManager.groundWidth;
						
						Vector3 posNow = GroundManager.GetPos( x, z );
						
						if( motionEnd || _bAttackReq ) {
							CharaBehavior newEnemy = EnemyManager.Get().GenerateSummonEnemy( enemyID1 );
							if( newEnemy != null ) {
								newEnemy._transform.position = posNow;
								newEnemy.RequestMoveTarget( posNow, false, false );
							}
						}
						if( !_initFlag ) {
							posNow += GroundManager.GetOffsetEffect();
							BattleEffectManager.Get().SetParticleSystem( true, "Prefab/EnemyIn01", posNow );
						
						}
					}
				}
				int enemyID2 = (int)skillparam3;
				for( int i=(int)skillparam4, q=0; i!=0 && q<(GroundManager.groundWidth * GroundManager.groundDepth); ++q ) {
					int bit = i & 1;
					i = i >> 1;
					if( bit!=0 ) {
						int x = q % GroundManager.groundWidth;
						int z = q / GroundManager.groundWidth;
						
						Vector3 posNow = GroundManager.GetPos( x, z );
						
						if( motionEnd || _bAttackReq ) {
							CharaBehavior newEnemy = EnemyManager.Get().GenerateSummonEnemy( enemyID2 );
							if( newEnemy != null ) {
								newEnemy._transform.position = posNow;
								newEnemy.RequestMoveTarget( posNow, false, false );
							}
						}
						if( !_initFlag ) {
							posNow += GroundManager.GetOffsetEffect();
							BattleEffectManager.Get().SetParticleSystem( true, "Prefab/EnemyIn01", posNow );
						}
					}
				}
				int enemyID3 = (int)skillparam5;
				for( int i=(int)skillparam6, q=0; i!=0 && q<(GroundManager.groundWidth * GroundManager.groundDepth); ++q ) {
					int bit = i & 1;
					i = i >> 1;
					if( bit!=0 ) {
						int x = q % GroundManager.groundWidth;
						int z = q / GroundManager.groundWidth;
						
						Vector3 posNow = GroundManager.GetPos( x, z );
						
						if( motionEnd || _bAttackReq ) {
							CharaBehavior newEnemy = EnemyManager.Get().GenerateSummonEnemy( enemyID3 );
							if( newEnemy != null ) {
								newEnemy._transform.position = posNow;
								newEnemy.RequestMoveTarget( posNow, false, false );
							}
						}
						if( !_initFlag ) {
							posNow += GroundManager.GetOffsetEffect();
							BattleEffectManager.Get().SetParticleSystem( true, "Prefab/EnemyIn01", posNow );
						}
					}
				}
			}
			// _initFlag is set after the first pass, so the spawn effects play only once even if
			// spawning happens later.
			_initFlag = true;
			if( motionEnd || _bAttackReq ) {
				_bAttack = true;
				_bAttackReq = false;
			}
		}
	}
	
	/// <summary>
	/// Self-damaging area attack scaled by the attacker's max HP. Opposite members within radius
	/// param2 take hpMax × param1 × base power (without skillAtk), and the attacker then takes
	/// hpMax × param3 × chain × statusAtk as Force damage.
	/// </summary>
	internal void Exec_DAMAGED_ATTACK( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			eCharaType  target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			int hp_max = _attacker._param.hpMax;
			// false leaves skillAtk out of the base, since the HP term already sets the scale.
			float skill_atk = getBasicSkillAttack( false );
			float st_atk = statusAtk;
			
			int atkVal   = (int)Mathf.FloorToInt( hp_max * _skillparam1 * skill_atk );
			// For example, hpMax 1000, param3 0.1, chain 1 and statusAtk 1 give 100 self damage.
			int selfForce = (int)Mathf.FloorToInt( hp_max * _skillparam3 * _skillChainRate * st_atk );
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			
			List<Pair<CharaBehavior, float>>	elmList = BattleManager.Get().FindNear( _attacker, target_type, _skillparam2 );
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
			elmList.ForEach( delegate( Pair<CharaBehavior, float> tgt ) {
				if( tgt.Chara == null ) { return; }
				_attacker.Attack( eDamageType.Skill, tgt.Chara, atkVal, 0.0f, skill_flag, null, target_num );
			});
			
			// The self damage is applied even when no target was in range.
			CharaBehavior.AttackOther( eDamageType.Force, _attacker, selfForce, 0.0f, 0 );
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Self-damaging shot. Bullet damage is hpMax × param1 × chain × statusAtk, without
	/// getBasicSkillAttack, so ability, support and mana factors do not apply. The attacker then
	/// takes hpMax × param3 × chain × statusAtk as Force damage.
	/// </summary>
	internal void Exec_DAMAGED_SHOOT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			int hp_max = _attacker._param.hpMax;
			float st_atk = statusAtk;
			int atkVal     = (int)Mathf.FloorToInt( hp_max * _skillparam1 * _skillChainRate * st_atk );
			int selfForce  = (int)Mathf.FloorToInt( hp_max * _skillparam3 * _skillChainRate * st_atk );
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			
			float dir = (int)_type == 0 ? -1.0f : 1.0f;

			int target_num = 1;
			if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
				target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}

			GameObject bulletObj = new GameObject( "bullet" );
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

			GameObject effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
			Bullet bl = bulletObj.AddComponent<Bullet>();
			bl.Initialize( effObj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * dir, 0.0f ), atkVal, skill_flag, 0.0f, eDamageType.Skill, true, target_num );
			
			// 大型はレーンランダム
			if( _attacker._param.isBigBossType() ) {
				Vector3 pos = _attacker._transform.position;
				pos.z = randomLinePosZ();
				bl.setPosition( pos );
			}

			CharaBehavior.AttackOther( eDamageType.Force, _attacker, selfForce, 0.0f, 0 );
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	#region _DAMAGED_SUPPORT
	internal void Exec_DAMAGED_SUPPORT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float st_atk = statusAtk;
			// Poison strength per tick is param2 × chain rate × statusAtk.
			float base_poison = _skillparam2 * _skillChainRate * st_atk;
			
			// Self buff: attack rate param1 × chain with the skill flag, and param3 as the last
			// argument.
			_attacker._charaStatus.SetSupport( _attacker, _skillparam1*_skillChainRate, 0.0f, skillflag, 0, 0, 0, 0, 0, _skillparam3 );
			// The poison lasts param3 / 4.2 ticks, truncated; for example, param3 21 gives 5
			// ticks. A forced poison on the attacker is the price of the buff.
			_attacker._charaStatus.SetPoison( _attacker, (int)( _skillparam3 / 4.2f ), base_poison, 4.2f, 0, true );
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	#endregion
	
	// 四角形範囲攻撃
	internal void Exec_ATTACK_FRONT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Box-shaped melee in front of the attacker: from slightly behind (−r) to param2 + r
		// ahead, and ±(param3 / 2 + r) across. Push is param4 plus the near support bonus.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
	    	float dir = (int)_type == 0 ? -1.0f : 1.0f;
			
			eCharaType	target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			
			List<CharaBehavior> elmList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
			float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, false );
			float push_power = _skillparam4;
			Vector3 attaker_pos = _attacker._transform.position;
			elmList.ForEach( delegate( CharaBehavior tgt ) {
				Vector3 tp = tgt._transform.position;
				// Multiplying by the direction makes "ahead" positive for both sides.
				float dx = ( tp.x - attaker_pos.x ) * dir;
				float dz = Mathf.Abs( ( tp.z - attaker_pos.z ) );
				
				float r = tgt._param.bodyRadius * tgt._param.statusBodyRadius;
				// For example, param2 3, param3 2, r 0.5: a target 3.4 ahead and 1.2 across is
				// inside (3.4 ≤ 3.5 and 1.2 ≤ 1.5).
				if( -r <= dx && dx <= _skillparam2 + r && dz <= _skillparam3*0.5f + r ) {
					_attacker.Attack( eDamageType.Skill, tgt, atkVal, push_power + ppower, skill_flag, null, target_num );
				}
			});
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	// 一定時間継続型支援
	internal void Exec_LOCKED_SUPPORT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		
		// Timed team buff. It only reacts to an attack request, not to motionEnd. Each ally except
		// the attacker, after job filtering, gets attack, guard, move, critical and attack-speed
		// support lasting the animation length + 1 s. The skill ends once param3 seconds have
		// passed since _behaviorTime.
		if( _bAttackReq ) {
			
			_bAttackReq = false;
			
			List<CharaBehavior> teamList = BattleManager.Get().GetMemberList( _type, true, false, true, false );
			checkJobFlag( ref teamList, _iparam0 );
			
			float attack_rate = _skillparam1 * _skillChainRate;
			float gurd_rate = _skillparam2 * _skillChainRate;
			long skill_flag = skillflag;
			float move = _skillparam4;
			float critical = _skillparam5;
			float atk_speed = _skillparam6;
			teamList.ForEach( delegate( CharaBehavior chr ) {
				// The caster is left out of its own buff.
				if( chr != _attacker ) {
					chr._charaStatus.SetSupport( _attacker, attack_rate, gurd_rate, skill_flag, 0, move, critical, atk_speed, 0, _attacker._animState.length + 1.0f );
				}
			});
			
			if( _bSeHit == false ) {
				SoundManager.GetSePlayer().PlaySE( "SE_HISSATSU_START_01", _attacker._transform.position );
				_bSeHit = true;
			}
		}
		// The end check runs on every call, whether or not a request came, so the skill ends on
		// time.
		if( BattleManager.Get().GetBattleTime() >= _attacker._behaviorTime + _skillparam3 ) {
			_bEndReq = true;
		}
	}
	// 一定時間継続型状態異常
	internal void Exec_LOCKED_CURSE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		
		// Timed curse. On an attack request it applies exec_curse with animation-based durations
		// to every opposite member, plays the start sound once, and requests the end after param3
		// seconds from _behaviorTime.
		if( _bAttackReq ) {
			
			// フラグ取得
			long chara_skill_flag = skillflag;
			
			_bAttackReq = false;
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			List<CharaBehavior> attackList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
			
			foreach( CharaBehavior chr in attackList ) {
				exec_curse( chr, chara_skill_flag, false, 1.0f );
			}
			
			if( _bSeHit == false ) {
				SoundManager.GetSePlayer().PlaySE( "SE_HISSATSU_START_01", _attacker._transform.position );
				_bSeHit = true;
			}
		}
		
		if( BattleManager.Get().GetBattleTime() >= _attacker._behaviorTime + _skillparam3 ) {
			_bEndReq = true;
		}
	}
	// 全体リジェネ生成
	internal void Exec_REGENERATION( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, bhSkill.eHealTarget target ) {
		// Gives every job-filtered ally a regeneration effect: param3 ticks and param2 as the time
		// argument, each tick healing base power × param1. The ArtsHealFlag roll happens once and
		// is shared by all.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			List<CharaBehavior> teamList = BattleManager.Get().GetMemberList( _type, true, false, true, false );
			checkJobFlag( ref teamList, _iparam0 );
			
			BattleParam attacker_status = _attacker._param;
			long heal_skillflag = skillflag;
			skillParameter sp = attacker_status.GetAbility( ABILITY_TYPE.ArtsHealFlag );
			if( sp != null ) {
				float fr = UnityEngine.Random.Range( 0.0f, 1.0f );
				if( fr < sp.param0 ) {
					heal_skillflag |= sp.flag;	
				}
			}
			
			// The tick count is truncated from the float parameter.
			int tickNum = (int)skillparam3;
			
			float skill_atk = getBasicSkillAttack( true );
			int heal_val = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			float REGENERATION_time = _skillparam2;
			
			teamList.ForEach( delegate( CharaBehavior chr ) {
				chr._charaStatus.SetRegeneration( tickNum, REGENERATION_time, heal_val, heal_skillflag, _attacker );
			});
			
			_bAttack    = true;
			_bAttackReq = false;
			
			SoundManager.GetSePlayer().PlaySE( "SE_MAGIC_CURE_01" );
		}
	}
	
	// 移動して攻撃
	internal void Exec_ATTACK_HIGHJUMP( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		
		// 移動先の設定
		if( !_initFlag ) {
			// First call: aim param2 forward, remember the start so the attacker can jump back,
			// clamp the goal to the field, then start the jump. It passes motion length − 0.5 and
			// motion length × 8 to setJump; for example, a 1.5 s motion gives 1.0 and 12.
			Transform thisTrans = _attacker._transform;
			float add = (int)_type == 0 ? -_skillparam2 : _skillparam2;
				
			Vector3 moveGoal = thisTrans.position;
			_backPosition = moveGoal;
			moveGoal.x += add;
			
			// 制限
			float minPos = GroundManager.GetPosXMin();
			float maxPos = GroundManager.GetPosXMax();
			// エネミーの大型検査
			if( _type == eCharaType.ENEMY && _attacker._param.isBigBossType() ) {
				// A big enemy boss cannot land closer than the boss line distance from the far
				// edge.
				float firstLineDist = BattleManager.Get().GetBossLineDist();
				maxPos -= firstLineDist;
			}
			if( moveGoal.x < minPos ) {
				moveGoal.x = minPos;
			}
			else if( moveGoal.x > maxPos ) {
				moveGoal.x = maxPos;
			}
			
			float motionTime = _attacker._animState.length;
			_attacker.setJump( motionTime - 0.5f, motionTime * 8.0f, ref moveGoal );
			
			
			_initFlag = true;
		}
		
		// 移動完了
		if( !_attacker.isJump() && !_bAttack ) {
			// Runs once the first jump has landed: hit near enemies (each once in multi-hit mode),
			// shake the camera, then jump back to _backPosition.
			Transform thisTrans = _attacker._transform;
			
			if( !_bAttack ) {
				// 攻撃
				_attacker._isLastNormalAttack = true;
				
				if( _attacker._nearEnemyList.Count > 0 ) {
					float skill_atk = getBasicSkillAttack( true );
					int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
					long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
		
					float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
					if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
						int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
						float push_power = _skillparam3;
						_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
							if( elm.Chara == null ) { return; }
							if( _targetList.IndexOf( elm.Chara._index ) < 0 ) {
								_attacker.Attack( eDamageType.Skill, elm.Chara, atkVal, push_power + ppower, skill_flag, null, target_num );
								_targetList.Add( elm.Chara._index );
							}
						});
					}
					else {
						CharaBehavior target = _attacker._nearEnemyList[ 0 ].Chara;
						if( target != null ) {
							_attacker.Attack( eDamageType.Skill, target, atkVal, _skillparam3 + ppower, skill_flag );
						}
					}
					// Shake strength marks whether anyone was near at landing: 1.0 if so, 0.2
					// otherwise.
					CameraManager.Get().SetShake( 1.0f, 1.0f );
				}
				else {
					CameraManager.Get().SetShake( 1.0f, 0.2f );
				}
				
				_bAttack = true;
				// The return jump has its own fixed values, independent of the motion length.
				_attacker.setJump( 0.5f, 1.0f, ref _backPosition );
			}
		}
		else {
			// Once the return jump has landed, _bAttack is already true and the skill asks to end.
			if( !_attacker.isJump() ) {
				if( _bAttack ) {
					_bEndReq = true;
				}
			}
		}
	}
	
	// 一定時間回復
	internal void Exec_LOCKED_HEAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq, ref bool bSoundTiming ) {
		
		// 回復時間間隔
		_timeCounter -= BattleManager.GetDeltaTime();
		// Timed team heal. The timer starts at 0, so the first heal is immediate, then one every
		// param2 seconds. Each heal sets bSoundTiming, rolls ArtsHealFlag, and heals job-filtered
		// allies except the caster by base power × param1. The skill ends param3 seconds after
		// _behaviorTime.
		if( _timeCounter <= 0 ) {
			_timeCounter = _skillparam2;
			bSoundTiming = true;
			
			BattleParam attacker_status = _attacker._param;
			long heal_skillflag = skillflag;
			skillParameter sp = attacker_status.GetAbility( ABILITY_TYPE.ArtsHealFlag );
			if( sp != null ) {
				float fr = UnityEngine.Random.Range( 0.0f, 1.0f );
				if( fr < sp.param0 ) {
					heal_skillflag |= sp.flag;	
				}
			}
		
			List<CharaBehavior> teamList = BattleManager.Get().GetMemberList( _type, true, false, true, false );
			checkJobFlag( ref teamList, _iparam0 );
			
			float skill_atk = getBasicSkillAttack( true );
			int heal_val = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			teamList.ForEach( delegate( CharaBehavior chr ) {
				if( chr != _attacker ) {
					chr.Heal( heal_val, heal_skillflag, true, _attacker );
				}
			});
		}
		
		if( BattleManager.Get().GetBattleTime() >= _attacker._behaviorTime + _skillparam3 ) {
			_bEndReq = true;
		}
	}
	
	internal void Exec_FALL_AREA( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// 全部同時に落ちる 落下系範囲攻撃
		if( _bAttack ) { return; }
		
		// Runs on the first call without waiting for motionEnd or a request, and only once. It
		// places the area param3 ahead, clamped to the field's x range, and starts AirAreaStrike.
		if( !_initFlag ) {
			_attacker._isLastNormalAttack = true;
			
			BattleParam attacker_status = _attacker._param;
			_initFlag = true;
			int effect_flag = attacker_status.effectFlag;
			
			string effName = getAirStrike_MagicEffName( effect_flag ); // 魔法陣
			
			// The drop point is param3 along the facing direction from the attacker.
			float add_x = (int)_type == 0 ? -_skillparam3 : _skillparam3;
			Vector3 attack_pos = _attacker._transform.position;
			attack_pos.x += add_x;
			
			float xmin = GroundManager.GetPosXMin();
			float xmax = GroundManager.GetPosXMax();
			if( attack_pos.x < xmin ) {
				attack_pos.x = xmin;
			}
			else if( attack_pos.x  > xmax ) {
				attack_pos.x = xmax;
			}
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			
			// The damage itself is dealt inside the coroutine 1.8 s later.
			_attacker.StartCoroutine( AirAreaStrike( attack_pos, 0.0f, effName, target_num ) );
			
			_bAttack = true;
		}
	}
	
	/// <summary>
	/// Column strike. The column is centred param2 ahead in x (clamped), in the middle row. Every
	/// opposite member inside it gets an air strike, staggered 0.07 s apart, and then three
	/// effect-only strikes fill the column 0.1 s apart.
	/// </summary>
	internal void Exec_SHOOT_FRONT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// 縦全体
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			long skill_flag = Constants.AddAttackFlag( skillflag, ATTACK_FLAG.ISAIRSTRIKE );
			skill_flag = AttackSkill_AttackFlag( _attacker, skill_flag | weaponTypeAttackFlag, false );
			
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
			
			eCharaType	target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			float add_x = (int)_type == 0 ? -_skillparam2 : _skillparam2;
			Vector3 target_pos = _attacker._transform.position;
			target_pos.x += add_x;
			float zmin = GroundManager.GetPosZMin();
			float zmax = GroundManager.GetPosZMax();
			target_pos.z = ( zmin + zmax ) * 0.5f; // 真ん中の行
			
			float xmin = GroundManager.GetPosXMin();
			float xmax = GroundManager.GetPosXMax();
			if( target_pos.x < xmin ) {
				target_pos.x = xmin;
			}
			else if( target_pos.x > xmax ) {
				target_pos.x = xmax;
			}
			
			List<CharaBehavior> elmList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
			
			float delay_time = 0.0f;
			
			float push_power = _skillparam3;
			int effect_flag = _attacker._param.effectFlag;
			string effName = getAirStrike_ArrowEffName( _attacker._param );
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			
			
			elmList.ForEach( delegate( CharaBehavior tgt ) {
				Transform tgtTran = tgt._transform;
				float dx = Mathf.Abs( tgtTran.position.x - target_pos.x );
				float dz = Mathf.Abs( tgtTran.position.z - target_pos.z );
				// Half of the scaled body radius is used as the margin here.
				float r = tgt._param.bodyRadius * tgt._param.statusBodyRadius * 0.5f;
				// The column's half-height uses groundDepth: 1.5 × depth × 0.5. For example, depth
				// 3 gives 2.25, so it spans the whole field in z.
				float groundWidth = GroundManager.groundDepth;
				
				// The x window is r + 0.75 either side of the column centre.
				if( dx < r+0.75f && dz < r+(1.5f * groundWidth * 0.5f) ) {
					_attacker.StartCoroutine( AirStrike( tgt, atkVal, skill_flag, push_power, delay_time, effName, target_num ) );
					// Each caught target delays the next by 0.07 s, so strikes go down the column
					// in list order.
					delay_time += 0.070f;
				}
			});
			
			// The decorative strikes start after the last real one, at z offsets −1, −2.5 and +0.5
			// from the middle row.
			Vector3 pos = new Vector3( target_pos.x, target_pos.y-0.5f, target_pos.z-1.0f );
			_attacker.StartCoroutine( AirStrikePosition( pos, effect_flag, delay_time, effName ) );
			delay_time += 0.10f;
			
			Vector3 pos2 = new Vector3( target_pos.x, target_pos.y-0.5f, target_pos.z-1.0f-1.5f );
			_attacker.StartCoroutine( AirStrikePosition( pos2, effect_flag, delay_time, effName ) );
			delay_time += 0.10f;
			
			Vector3 pos3 = new Vector3( target_pos.x, target_pos.y-0.5f, target_pos.z-1.0f+1.5f );
			_attacker.StartCoroutine( AirStrikePosition( pos3, effect_flag, delay_time, effName ) );
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Grid-mask air strike. param2 is a bitmask of grid cells. Opposite members standing on a
	/// marked cell each get an air strike, 0.05 s apart, and marked cells with nobody on them then
	/// get effect-only strikes, 0.03 s apart.
	/// </summary>
	internal void Exec_SNIPE_AREA( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// 全体範囲攻撃
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			long skill_flag = Constants.AddAttackFlag( skillflag, ATTACK_FLAG.ISAIRSTRIKE );
			skill_flag = AttackSkill_AttackFlag( _attacker, skill_flag | weaponTypeAttackFlag, false );
			
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
			
			eCharaType	target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			List<CharaBehavior> elmList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
			
			float delay_time = 0.0f;
			
			float push_power = _skillparam3;
			int area = (int)_skillparam2;
			int hit_area = 0;
			int effect_flag = _attacker._param.effectFlag;
			
			string effName = string.Empty;
			// param4 chooses the look: 0 arrows, 1 slash, 2 spear; any other value leaves the
			// effect name empty.
			int typeNum = (int)_skillparam4;
			if( typeNum == 0 ) { // 弓矢
				effName = getAirStrike_ArrowEffName( _attacker._param );
			}
			else if( typeNum == 1 ) { // 斬撃
				effName = getAirStrike_SlashEffName( effect_flag );
			}
			else if( typeNum == 2 ) { // 槍
				effName = getAirStrike_SpearEffName( effect_flag );
			}
			
			int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			
			elmList.ForEach( delegate( CharaBehavior tgt ) {
				bool bAttack = false;
				Vector3	tgtPos = tgt._transform.position;
				int gx = GroundManager.GetGroundX( tgtPos.x );
				int gz = GroundManager.GetGroundZ( tgtPos.z );
				// Cell index is row × width + column; for example, with width 5 the cell (2,1) is
				// bit 7.
				int hitNum = gz * GroundManager.groundWidth + gx;

				// hit_area collects the marked cells that had a target, so the XOR below gives the
				// marked cells that were empty.
				if( ( ( 1 << hitNum ) & area ) != 0 ) {
					hit_area |= 1 << ( hitNum & 31 );
					bAttack = true;
				}


				if( bAttack ) {
					_attacker.StartCoroutine( AirStrike( tgt, atkVal, skill_flag, push_power, delay_time, effName, target_num ) );
					delay_time += 0.050f;
				}
			});
			
			// Walks the empty marked cells in the same row order as SUMMON and plays effects there
			// only.
			for( int i = area^hit_area, q=0; i!=0 && q<(GroundManager.groundWidth * GroundManager.groundDepth); ++q ) {
				
				int bit = i & 1;
				i = i >> 1;
				if( bit!=0 ) {
					int x = q % GroundManager.groundWidth;
					int z = q / GroundManager.groundWidth;
					
					Vector3	tgtPos = GroundManager.GetPos( x, z );
					_attacker.StartCoroutine( AirStrikePosition( tgtPos, effect_flag, delay_time, effName ) );
					delay_time += 0.030f;
				}
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Grants steel guard for param3 × chain seconds, to every ally when param2 is non-zero or to
	/// the caster only otherwise. It requests the end immediately.
	/// </summary>
	internal void Exec_STEEL_GUARD( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		// 魔装シールド
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			float steel_time = _skillparam3 * _skillChainRate;
			// param2 is truncated to an integer before the zero check.
			bool bTeam = (int)_skillparam2 != 0 ? true : false;
			
			if( bTeam ) {
				List<CharaBehavior> teamList = BattleManager.Get().GetMemberList( _type, true, false, true, false );
				teamList.ForEach( delegate( CharaBehavior cb ) {
					cb._charaStatus.SetSteelGuard( steel_time );
				});
			}
			else {
				_attacker._charaStatus.SetSteelGuard( steel_time );
			}
			
			_bAttack    = true;
			_bAttackReq = false;
			_bEndReq = true;
		}
	}
	// 状態異常射撃
	internal void Exec_SHOOT_CURSE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Single straight bullet like SHOOT_NORMAL, with the CURSE flag added and zero push.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			BattleParam attacker_status = _attacker._param;
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
		
			string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			GameObject bulletObj = new GameObject( "bullet" );
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

			GameObject effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
			Bullet bl = bulletObj.AddComponent<Bullet>();
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			// CURSE is added after the ability flags are merged, so it is always present.
			skill_flag = Constants.AddAttackFlag( skill_flag, ATTACK_FLAG.CURSE );
			
			int target_num = 1;
			if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
				target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}

			bl.Initialize( effObj, _attacker, _type, new Vector2( attacker_status.shotSpeed * dir, 0.0f ), atkVal, skill_flag, 0.0f, eDamageType.Skill, true, target_num );
			
			// 大型はレーンランダム
			if( _attacker._param.isBigBossType() ) {
				Vector3 pos = _attacker._transform.position;
				pos.z = randomLinePosZ();
				bl.setPosition( pos );
			}

			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	// 状態異常攻撃
	internal void Exec_ATTACK_CURSE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		// Melee strike like ATTACK_NORMAL, with the CURSE flag added, no random pick for bosses,
		// and only the support push bonus as push.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			if( _attacker._nearEnemyList.Count > 0 ) {
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
				skill_flag = Constants.AddAttackFlag( skill_flag, ATTACK_FLAG.CURSE );
				float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
				
				if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
					int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
					_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
						if( elm.Chara == null ) { return; }
						_attacker.Attack( eDamageType.Skill, elm.Chara, atkVal, ppower, skill_flag, null, target_num );
					});
				}
				else {
					CharaBehavior	target = GetTargetEnemy( _attacker );
					if( target != null ) {
					
						float diff_x = target._transform.position.x - _attacker._transform.position.x;
						if( Mathf.Abs( diff_x ) > 0.01f ) {
							_attacker._charaMat.SetDirection( (eCharaType)( diff_x < 0.0f ? 0 : 1 ) );
						}
						_attacker.Attack( eDamageType.Skill, target, atkVal, ppower, skill_flag );
					}
				}
			}
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}

	// 浮かし射撃
	internal void Exec_SHOOT_SET( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		// Launches a FloatingBullet. It starts one scaled body radius in front of the attacker (on
		// a random lane for big bosses) and is given a float target param2 ahead of the attacker's
		// centre. The float time is param2 × 1.5 and the push is 1.5 × chain rate; param3 is
		// passed through.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			BattleParam attacker_status = _attacker._param;
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
			int effect_flag = attacker_status.effectFlag;
			string effName = "Prefab/BtEffect_NM_MagicFloating";
			
			float y_add = (int)_type == 0 ? -_skillparam2 : _skillparam2;
			// The start offset uses the attacker's scaled body radius, signed by side.
			float x_offset = (int)_type == 0 ? -attacker_status.bodyRadius * attacker_status.statusBodyRadius : attacker_status.bodyRadius * attacker_status.statusBodyRadius;

			Vector3 target_pos = _attacker._transform.position;
			if( _attacker._param.isBigBossType() ) {
				target_pos.z = randomLinePosZ();
			}
			
			// The float target is built before the start offset is added, so it is measured from
			// the attacker's centre.
			Vector3 FLOAT_target = new Vector3( target_pos.x + y_add, target_pos.y, target_pos.z );
			target_pos.x += x_offset;
			float FLOADTIME = _skillparam2 * 1.5f;
		
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
			
			
			GameObject bulletObj = new GameObject( "bullet" );
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

			GameObject effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + effName ) );
			
			
			FloatingBullet bl = bulletObj.AddComponent<FloatingBullet>();
			
			float push_power = 1.5f * _skillChainRate;
			bl.Initialize( effObj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * dir, 0.0f ), atkVal, skill_flag, push_power, eDamageType.Skill, target_pos, FLOAT_target, _skillparam3, FLOADTIME );
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	// ビット射撃
	internal void Exec_MAGIC_CIRCLE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Bit shooting. An existing BitBulletCtrl throws its current bits first; a new controller
		// is made only when the attacker has none. Then param2 BitBullets (at least 1) with the
		// ISMAGICCIRCLE flag are added to the attacker's controller.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			GameObject bulletPrefab = BattleEffectManager.getBullet_MAGIC_CIRCLE( _attacker._param );
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			skill_flag = Constants.AddAttackFlag( skill_flag, ATTACK_FLAG.ISMAGICCIRCLE );
			
			int num = (int)_skillparam2;
			if( num <= 0 ) { num = 1; }
			
			// throwBitBullet runs before the null check below, so that check sees the controller's
			// state after the throw.
			if( _attacker.BitBulletCtrl != null ) {
				_attacker.BitBulletCtrl.throwBitBullet();
			}
			
			if( _attacker.BitBulletCtrl == null ) {
				GameObject ctrlObj = new GameObject( "bitBulletCtrl" );
				BitBulletCtrl bitCtrl = ctrlObj.AddComponent<BitBulletCtrl>();
				
				// param4 is the ring distance, param5 the spin speed, and param3 × direction the
				// controller's velocity.
				float bitDist = _skillparam4;
				float bitRadSpeed = _skillparam5;

				// bitRadSpeed is the spin (deltaRotValue); the thrown ring keeps its radius (throwRotRadius = bitDist).
				bitCtrl.initialize( _attacker, new Vector2( _skillparam3 * dir, 0.0f ), bitDist, bitDist, bitRadSpeed );
				
				ctrlObj.transform.parent = BattleManager.Get().Group_Bullet;
				
				_attacker.BitBulletCtrl = bitCtrl;
			}
			
			
			// Every bit gets the same damage and flags; how they move is left to the controller.
			for( int i = 0; i < num; ++i ) {
			
				GameObject bulletObj = new GameObject( "bullet" );
				bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

				BitBullet bitBullet = bulletObj.AddComponent<BitBullet>();
				
				GameObject effObj = (GameObject)GameObject.Instantiate( bulletPrefab );
				bitBullet.Initialize( effObj, _attacker, _type, atkVal, skill_flag, 0.0f, eDamageType.Skill );
				
				
				_attacker.BitBulletCtrl.addBitBullet( bitBullet );
			}

			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	// ブレス
	internal void Exec_ATTACK_BREATH( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Breath attack. With param3 0 it breathes along a lane: param4 0 picks a random lane and
		// n picks lane n − 1, clamped. Otherwise it breathes down a column chosen in front of the
		// attacker or of the boss line, then starts BombLineH or BombLineV.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			int type = (int)_skillparam3;
			int indexpos = (int)_skillparam4;
			if( type == 0 ) { // 横ブレス
				int depth = 0;
				// extra_axis 0: ランダム, 1-:グループのインデックス
				if( indexpos == 0 ) {
					depth = randomLine();
				}
				else {
					depth = indexpos -1;
				}
				// Clamping keeps the lane within 0..groundDepth−1 even for a large param4.
				if( depth < 0 ) { depth = 0; }
				else if( depth >= GroundManager.groundDepth ) { depth = GroundManager.groundDepth-1; }
				_attacker.StartCoroutine( BombLineH( depth ) );
			}
			else { // 縦ブレス
				int xmin = 0;
				int xmax = GroundManager.groundWidth - 1;
				// extra_axis 0: ランダム, 1-:グループのインデックス
				if( indexpos == 0 ) { // 対象の正面
					
					// With param4 0, the column range covers everything on the opposing side of
					// the boss line (for big bosses with a positive line) or of the attacker's own
					// column.
					bool bBigEnemy = false;
					if( _attacker._param.isBigBossType() ) {
						float bossLine = BattleManager.Get().GetBossLine();
						if( bossLine > 0 ) {
							int groundx = GroundManager.GetGroundX( bossLine );
							if( (int)_type == 0 ) { // 自身が味方なら相手は敵から
								xmax = groundx - 1;
							}
							else { // 自身が敵なら相手は味方から
								xmin = groundx + 1;
							}
							bBigEnemy = true;
						}
					}
					if( !bBigEnemy ) {
						Vector3 attacker_pos = _attacker._transform.position;
						int gx = GroundManager.GetGroundX( attacker_pos.x );
						if( (int)_type == 0 ) { // 自身が味方なら相手は敵から
							xmax = gx - 1;
						}
						else { // 自身が敵なら相手は味方から
							xmin = gx + 1;
						}
					}
				}
				else { // 各グループの正面
					
					bool bBigEnemy = false;
					if( _attacker._param.isBigBossType() ) {
						float bossLine = BattleManager.Get().GetBossLine();
						if( bossLine > 0 ) {
							int groundx = GroundManager.GetGroundX( bossLine );
							if( (int)_type == 0 ) { // 自身が味方なら相手は敵から
								// With param4 n the range collapses to the single column n steps
								// ahead; for example, side 0 at column 4 with n 2 gives column 2.
								xmax = groundx - ( 1 + ( indexpos-1 ) );
								xmin = xmax;
							}
							else { // 自身が敵なら相手は味方から
								xmin = groundx + ( 1 + ( indexpos-1 ) );
								xmax = xmin;
							}
							
							bBigEnemy = true;
						}
					}
					
					if( !bBigEnemy ) {
						Vector3 attacker_pos = _attacker._transform.position;
						int gx = GroundManager.GetGroundX( attacker_pos.x );
						if( (int)_type == 0 ) { // 自身が味方なら相手は敵から
							xmax = gx - ( 1 + ( indexpos-1 ) );
							xmin = xmax;
						}
						else { // 自身が敵なら相手は味方から
							xmin = gx + ( 1 + ( indexpos-1 ) );
							xmax = xmin;
						}
					}
				}
				// Both ends are clamped into the grid, so a column computed off the field falls on
				// the nearest edge.
				if( xmin < 0 ) { xmin = 0; }
				else if( xmin >= GroundManager.groundWidth ) { xmin = GroundManager.groundWidth-1; }
				if( xmax < 0 ) { xmax = 0; }
				else if( xmax >= GroundManager.groundWidth ) { xmax = GroundManager.groundWidth-1; }
				// The integer Random.Range excludes its upper bound, hence xmax + 1.
				int depth = UnityEngine.Random.Range( xmin, xmax+1 );
				_attacker.StartCoroutine( BombLineV( depth ) );
			}
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	
	// アーマーブレイク
	internal void Exec_ARMOR_BREAK( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		// Two-stage armour break. Phase 0 hits near enemies and remembers them, phase 1 waits 1 s,
		// phase 2 hits each remembered target and everyone in a box behind it, and phase 3 waits
		// 0.3 s before ending. The phase advances only through _skillStatus.
		switch( _skillStatus ) {
		case 0: // 攻撃
			if( motionEnd || _bAttackReq ) {
				if( _attacker._nearEnemyList.Count > 0 ) {
					float skill_atk = getBasicSkillAttack( true );
					int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
					long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
					float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
					if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
						int target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
						_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
							CharaBehavior target = elm.Chara;
							if( target == null ) { return; }
							
							_attacker.Attack( eDamageType.Skill, target, atkVal, ppower, skill_flag, null, target_num );
							_targetBehaviorList.Add( target );
						});
					}
					else {
						CharaBehavior target = GetTargetEnemy( _attacker );
						if( target != null ) {
							_attacker.Attack( eDamageType.Skill, target, atkVal, ppower, skill_flag );
							_targetBehaviorList.Add( target );
						}
					}
					
					// DEF消失までのインターバル
					_timeCounter = 1.0f;
		
					_skillStatus++;
				}
				
				// Nobody struck (no near enemies, or only null entries) ends the skill at once.
				if( _targetBehaviorList.Count <= 0 ) {
					_bEndReq = true;
					// 10000 lands in the default branch, which shares phase 3's countdown.
					_skillStatus = 10000;
				}
			}
			break;
		case 1: // DEF消失までのインターバル
			_timeCounter -= BattleManager.GetDeltaTime();
			if( _timeCounter <= 0 ) {
				_timeCounter = 0.0f;
				_skillStatus++;
			}
			break;
		case 2: // 攻撃
			_attacker._isLastNormalAttack = true;
			{
				long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
				float skill_atk = getBasicSkillAttack( true );
				{
					// The second-stage damage uses param2 instead of param1, and the push is
					// param5.
					int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam2 );
					
					float push_power = _skillparam5;
					int effect_flag = _attacker._param.effectFlag;
					string effName = "Prefab/BtEffect_SP_Shoutei_Nml";
					if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.ICE ) ) {
						effName = "Prefab/BtEffect_SP_Shoutei_Ice";
					}
					else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.FIRE ) ) {
						effName = "Prefab/BtEffect_SP_Shoutei_Fire";
					}
					else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.POISON ) ) {
						effName = "Prefab/BtEffect_SP_Shoutei_Poison";
					}
					else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.BLIND ) ) {
						effName = "Prefab/BtEffect_SP_Shoutei_Dark";
					}
					else if( Constants.GetEffectFlag( effect_flag, EFFECT_FLAG.SLOW ) ) {
						effName = "Prefab/BtEffect_SP_Shoutei_Slow";
					}
					
					float dir = (int)_type == 0 ? -1.0f : 1.0f;
					eCharaType	target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
					List<CharaBehavior> tgtList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
					
					// 攻撃判定
					float xrange = _skillparam3;
					float zrange = _skillparam4;
					// For each remembered target, a box starts at its far edge (position +
					// direction × radius) and reaches xrange further in the facing direction,
					// zrange wide and centred on its z. Other opposite members inside the box are
					// hit.
					_targetBehaviorList.ForEach( delegate( CharaBehavior target ) {
						if( target == null ) { return; }

						Vector3	t_pos = target._transform.position;
						// The box starts at the remembered target's edge, not its centre.
						t_pos.x += dir * ( target._param.bodyRadius * target._param.statusBodyRadius );
					
					
						tgtList.ForEach( delegate( CharaBehavior tgt ) {
							// Remembered targets are never struck by a box, only by their own hit
							// below. A bystander inside two boxes is hit twice.
							if( _targetBehaviorList.Contains( tgt ) ) {
								return;
							}
							
							float dist;
							Vector3 tgt_pos = tgt._transform.position;
							float r = tgt._param.bodyRadius * tgt._param.statusBodyRadius * 0.5f;
							bool bHit = true;
							
							// X
							float xmin = t_pos.x;
							float xdist = Mathf.Abs( tgt_pos.x - xmin );
							if( xdist > r ) {
								float xmax = t_pos.x + ( dir * xrange );
								xdist = Mathf.Abs( tgt_pos.x - xmax );
								if( xdist > r ) {
									float xmax2, xmin2;
									xmax2 = Mathf.Max( xmin, xmax );
									xmin2 = Mathf.Min( xmin, xmax );
									if( xmax2 >= tgt_pos.x && xmin2 <= tgt_pos.x ) {
									}
									else {
										bHit = false;
									}
								}
							}
							// Z
							if( bHit ) {
								float zmax = t_pos.z + ( zrange*0.5f );
								dist = Mathf.Abs( tgt_pos.z - zmax );
								if( dist > r ) {
									float zmin = t_pos.z - ( zrange*0.5f );
									dist = Mathf.Abs( tgt_pos.z - zmin );
									if( dist > r ) {
										float zmax2, zmin2;
										zmax2 = Mathf.Max( zmax, zmin );
										zmin2 = Mathf.Min( zmax, zmin );
										if( zmax2 >= tgt_pos.z && zmin2 <= tgt_pos.z ) {
										}
										else {
											bHit = false;
										}
									}
								}
							}
							
							if( bHit ) {
								_attacker.Attack( eDamageType.Skill, tgt, atkVal, push_power, skill_flag );
							}
						});
						

						//エフェクト
						BattleEffectManager.Get().SetParticleSystem( 
							true
							,effName
							,target._transform.position + GroundManager.GetOffsetEffect()
							,Vector3.one
						);
						
						// The remembered target itself is hit only if it is still alive after the
						// first stage.
						if( target.IsAlive() == false ) { return; }
						_attacker.Attack( eDamageType.Skill, target, atkVal, push_power, skill_flag );
					});
				}
			}
			
			// 時間設定
			_timeCounter = 0.3f;
			_skillStatus++;

			break;
		case 3: // 収納時間
		default:
			// Final countdown before the end request; the default branch also catches the 10000
			// early-exit status.
			_timeCounter -= BattleManager.GetDeltaTime();
			if( _timeCounter <= 0 ) {
				_timeCounter = 0.0f;
				_bEndReq = true;
			}
			break;
		}
	}
	
	// ラッシュ
	internal void Exec_KNUCKLE_RUSH( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		// Punch rush with the same countdown as ATTACK_REPEAT (param3 + 1 blows, param2 apart).
		// The last blow is the throw, using damage rate param4 and push param5. Earlier blows have
		// zero skill push. Fist users get punch sounds, with a different one on the throw.
		if( motionEnd || _bAttackReq ) {
			_timeCounter -= BattleManager.GetDeltaTime();
			int repeatCount = (int)_skillparam3;
			if( _numCounter <= repeatCount && _timeCounter <= 0 ) {
				_timeCounter = _skillparam2;
				_numCounter++;
				if( _numCounter > repeatCount ) {
					_attacker._isLastNormalAttack = true;
				}
				
				// For example, param3 3 gives three punches and a fourth throw blow.
				bool bThrowAttack = _numCounter > repeatCount;
				
				// A missing weapon is treated as a fist, so unarmed attackers also get the punch
				// sounds.
				WeaponKind wk = (WeaponKind)( _attacker._param.WeaponParam == null ? (int)WeaponKind.FIST : (int)_attacker._param.WeaponParam.type );
				if( wk == WeaponKind.FIST ) {
					string se_name = "SE_PUNCH3";
					if( bThrowAttack ) {
						se_name = "SE_PUNCH_UPPER";
					}
					_attacker._damageSE = se_name;
				}
				
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				float ppower = _attacker._charaStatus.GetSupportAtkPushPower_near();
				
				float push_power = 0.0f;
				// The throw blow replaces the damage rate and adds push; the punches keep only the
				// support push bonus.
				if( bThrowAttack ) { // 投げ
					atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam4 );
					push_power = _skillparam5;
				}
				
				if( _attacker._nearEnemyList.Count > 0 ) {
					long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
					if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
						int target_num = _nSkillTargetNum * repeatCount;
						_attacker._nearEnemyList.ForEach( delegate( Pair<CharaBehavior, float> elm ) {
							CharaBehavior target = elm.Chara;
							if( target == null ) { return; }
							
							_attacker.Attack( eDamageType.Skill, target, atkVal, push_power + ppower, skill_flag, null, target_num );
						});
					}
					else {
						CharaBehavior	target = GetTargetEnemy( _attacker );
				
						if( target != null ) {
							float diff_x = target._transform.position.x - _attacker._transform.position.x;
							if( Mathf.Abs( diff_x ) > 0.01f ) {
								_attacker._charaMat.SetDirection( (eCharaType)( diff_x < 0.0f ? 0 : 1 ) );
							}
							_attacker.Attack( eDamageType.Skill, target, atkVal, push_power + ppower, skill_flag, null, repeatCount );
						}
					}
				}
				
				// The sound override is cleared after each blow so it does not carry into other
				// damage.
				_attacker._damageSE = null;
			}
		}
	}
	
	/// <summary>
	/// Rapid fire: the same countdown fires param3 + 1 straight bullets, param2 seconds apart. Each
	/// shot sets bSoundTiming, and the shot that pushes the counter past param3 also requests the
	/// end.
	/// </summary>
	internal void Exec_SHOOT_REPEAT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq, ref bool bSoundTiming ) {
		if( motionEnd || _bAttackReq ) {
			_timeCounter -= BattleManager.GetDeltaTime();
			int repeatCount = (int)_skillparam3;
			if( _numCounter <= repeatCount && _timeCounter <= 0 ) {
				_timeCounter = _skillparam2;
				_numCounter++;
				if( _numCounter > repeatCount ) {
					_attacker._isLastNormalAttack = true;
				}
				
				bSoundTiming = true;
				
				bool bLastBullet = _numCounter > repeatCount;
				
			
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				
				string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
				
				float dir = (int)_type == 0 ? -1.0f : 1.0f;

				long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
				
				int target_num = 1;
				if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
					target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
				}

				GameObject bulletObj = new GameObject( "bullet" );
				bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

				GameObject effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
				Bullet bl = bulletObj.AddComponent<Bullet>();
				bl.Initialize( effObj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * dir, 0.0f ), atkVal, skill_flag, 0.0f, eDamageType.Skill, true, target_num );
				
				// 大型はレーンランダム
				if( _attacker._param.isBigBossType() ) {
					Vector3 pos = _attacker._transform.position;
					pos.z = randomLinePosZ();
					bl.setPosition( pos );
				}
				

				if( bLastBullet ) {
					_bEndReq = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Pull skill. The first call after the motion ends or a request arrives creates and starts a
	/// MagnetUtil with pull param2, back power param3, up to param4 targets and job mask iparam0.
	/// Every such call then updates it. After param1 seconds from _behaviorTime it is ended and the
	/// skill end is requested.
	/// </summary>
	internal void Exec_LOCKED_MAGNET( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		if( motionEnd || _bAttackReq ) {
			if( !_initFlag ) {
				_initFlag = true;
				_magnetClass = new MagnetUtil( 
					_attacker._transform
					,_attacker._param.bodyRadius
					,_type
					,_skillparam2
					,_skillparam3
					,(int)_skillparam4
					,_iparam0
				);
				_magnetClass.Start();
			}
			if( _magnetClass != null ) {
				_magnetClass.MagnetUpdate();
			}
			
			if( _bSeHit == false ) {
				SoundManager.GetSePlayer().PlaySE( "SE_HISSATSU_START_01", _attacker._transform.position );
				_bSeHit = true;
			}
		}
		// The time check runs on every call, even before the magnet has started.
		if( BattleManager.Get().GetBattleTime() >= _attacker._behaviorTime + _skillparam1 ) {
			if( _magnetClass != null ) {
				_magnetClass.End();
				_magnetClass = null;
			}
			_bEndReq = true;
		}
	}
	
	/// <summary>
	/// Spread shot via SpreadBullet, with damage base × param0 and a second damage base × param5,
	/// which falls back to the first when param5 is not positive. Push is param4; param1
	/// (truncated), param2 and param3 are passed through.
	/// </summary>
	internal void Exec_SHOOT_SPREAD( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal =  (int)Mathf.FloorToInt( skill_atk * _skillparam0 );
			int atkVal2 = atkVal;
			if( _skillparam5 > float.Epsilon ) {
				atkVal2 =  (int)Mathf.FloorToInt( skill_atk * _skillparam5 );
			}
			
			string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			
			float dir = (int)_type == 0 ? -1.0f : 1.0f;
		
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			int target_num = 1;
			if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
				target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}

			GameObject bulletObj = new GameObject( "bullet" );
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

			GameObject effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
			SpreadBullet spBullet = bulletObj.AddComponent<SpreadBullet>();
			
			
			float push_power = _skillparam4;
			spBullet.Initialize( 
				effObj
				,_attacker
				,_type
				,new Vector2( _attacker._param.shotSpeed * dir, 0.0f )
				,atkVal 
				,atkVal2 
				,skill_flag
				,push_power
				,eDamageType.Skill 
				,(int)_skillparam1
				,_skillparam2
				,_skillparam3
			);
			
			// 大型はレーンランダム
			if( _attacker._param.isBigBossType() ) {
				Vector3 pos = _attacker._transform.position;
				pos.z = randomLinePosZ();
				spBullet.setPosition( pos );
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	internal void Exec_ATTACK_THROW( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {
		switch( _skillStatus ) {
		case 0:
			if( motionEnd || _bAttackReq ) {
				if( _attacker._nearEnemyList.Count > 0 ) {
					
					// The attacker is put into the skill state before a target is searched for,
					// even if none is found.
					_attacker.SetState( eCharaState.Skill, 0, 0.5f );
					
					// もっとも近い敵を取得
					CharaBehavior target = null;
					foreach( Pair<CharaBehavior, float > target_found in _attacker._nearEnemyList ) {
						CharaBehavior found = target_found.Chara;
						// Takes the first near enemy that is not already being thrown, jumping,
						// mutating, resurrecting or steel-guarded.
						if( !found.isThrown() && !found.isJump() && !found.isMutating() && !found.isResurrecting() ) {
							if( !found._charaStatus.isSteelGuard() ) {
								target = found;
								break;
							}
						}
					}
		
					if( target != null ) {
						Transform weapon_pos = _attacker.charaMotionEvent.getMainWeaponTransform();
						target.startThrown( weapon_pos, _attacker );
						
		
						// Clearing the request makes phase 1 wait for the next motion end or a new
						// request.
						_bAttackReq = false;
						_throwCharaBehavior = target;
						_skillStatus++;
					}
					else {
						_bEndReq = true;
					}
				}
				else {
					_bEndReq = true;
				}
			}
			break;
			
		case 1: // ワープ前の攻撃
			if( motionEnd || _bAttackReq ) {
				
				_attacker._isLastNormalAttack = true;
				// Phase 1 advances the thrown character and hits it for base × param1 with push
				// param2.
				_throwCharaBehavior.nextThrown();
				
				float skill_atk = getBasicSkillAttack( true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
				
				float push_power = _skillparam2;
				// Uses the raw skill flag, with no weapon flag and no ability flags.
				_attacker.Attack( eDamageType.Skill, _throwCharaBehavior, atkVal, push_power, skillflag );
				
				_skillStatus++;
			}
			break;
		case 2: // モーション終わり
			// Phase 2 only ends the skill when the motion finishes.
			if( motionEnd ) {
				_bEndReq = true;
			}
			break;
		}
	}
	
	/// <summary>
	/// Fires two identical straight bullets, at the attacker's z + 1.5 and z − 1.5, with push
	/// param3 × chain; there is no random lane for big bosses.
	/// </summary>
	internal void Exec_SHOOT_DOUBLE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			float dir = (int)_type == 0 ? -1.0f : 1.0f;

			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
			int target_num = 1;
			if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
				target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}
			
			float push_power = _skillparam3 * _skillChainRate;
			
			for( int i=0; i<2; ++i ) {
				GameObject bulletObj = new GameObject( "bullet" );
				GameObject effObj = null;
				if( _attacker._param.genderType == GENDER_TYPE.Golem ) {
					effObj = new GameObject( "GolemShootNormal" );
				}
				else {
					effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
				}
				
				bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
				Bullet bl = bulletObj.AddComponent<Bullet>();
				bl.Initialize( effObj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * dir, 0.0f ), atkVal, skill_flag, push_power, eDamageType.Skill, true, target_num );
				
				Vector3 pos = _attacker._transform.position;
				// i 0 goes to +1.5 in z and i 1 to −1.5.
				pos.z += ( i == 0 ? 1.5f : -1.5f );
				
				bl.setPosition( pos );
			}
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Fires a bullet that carries heal settings. Its attack flag is 0, and setHealParam gets
	/// param2, iparam0, the skill flag and the target type from param4. Damage and push are set as
	/// in SHOOT_NORMAL.
	/// </summary>
	internal void Exec_SHOOT_HEAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			string bulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			float dir = (int)_type == 0 ? -1.0f : 1.0f;

			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
			int target_num = 1;
			if( Constants.GetAttackFlag( skill_flag, ATTACK_FLAG.MULTIHIT ) ) {
				target_num = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}
			
			// param4 is truncated and read as a TARGET_TYPE.
			TARGET_TYPE heal_targetType = (TARGET_TYPE)(int)skillparam4;
			
			
			
			GameObject bulletObj = new GameObject( "bullet" );
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;

			
			GameObject effObj = null;
			if( _attacker._param.genderType == GENDER_TYPE.Golem ) {
				effObj = new GameObject( "GolemShootNormal" );
			}
			else {
				effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + bulletName ) );
			}
			Bullet bl = bulletObj.AddComponent<Bullet>();
			float push_power = _skillparam3 * _skillChainRate;
			bl.Initialize( effObj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * dir, 0.0f ), atkVal, 0, push_power, eDamageType.Skill, true, target_num );
			bl.setHealParam( true, _skillparam2, _iparam0, skillflag, heal_targetType );
			
			
			// 大型はレーンランダム
			if( _attacker._param.isBigBossType() ) {
				Vector3 pos = _attacker._transform.position;
				pos.z = randomLinePosZ();
				bl.setPosition( pos );
			}
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	// 地割れ
	internal void Exec_DAMAGE_AREA( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Ground-crack line. param2 packs three 2-digit decimal fields, each × 0.1: the lowest two
		// digits are the x offset, the next two the width, the next two the z distance. For
		// example, 51020 gives x 2.0, width 1.0, z 0.5. The line is created as a child of the
		// attacker.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			int dir = (int)_type == 0 ? -1: 1;

			float  diff_x = ( (int)_skillparam2 % 100 ) * 0.1f;
			float  diff_z = Mathf.Abs( ( ((int)_skillparam2 / 10000) % 100 ) * 0.1f );
			float  w = Mathf.Abs( ( ((int)_skillparam2 / 100) % 100 ) * 0.1f );
			float speed = _skillparam4;
			float length = _skillparam1;
			int type = (int)_skillparam3;
		
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam0 );
			float bind = _skillparam5;
			float sleep = _skillparam6;
			
			long skill_flag = skillflag;

			// Any existing crack line under the attacker is destroyed first, so at most one is
			// attached.
			Transform rmInstObj = _attacker._transform.FindChild( "BtEffect_DamageLine" );
			if( rmInstObj != null ) {
				GameObject.Destroy( rmInstObj.gameObject );
			}

			GameObject effObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/" + "Prefab/BtEffect_DamageLine" ) );
			if( effObj != null ) {
				BtEffect_DamageLine line = effObj.GetComponent<BtEffect_DamageLine>();
				line.Initialize( diff_z, w, speed, length, atkVal, bind, sleep, type, skill_flag, _attacker );
				Transform practiceTrans = effObj.transform;
				
				practiceTrans.name = "BtEffect_DamageLine";
				practiceTrans.parent = _attacker._transform;
				// Placed diff_x along the facing direction and 0.3 below the attacker, in local
				// space.
				practiceTrans.localPosition = new Vector3( diff_x * dir, -0.3f, 0.0f );
				practiceTrans.localRotation = Quaternion.identity;
				practiceTrans.localScale = Vector3.one;
			}
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Pattern command. The first call decodes the seven float parameters into commands and sets up
	/// a move or wait; every call then advances the wait timer or the move until _bEndReq is set.
	/// If the first call decodes neither a move nor a wait, the skill ends immediately.
	/// </summary>
	internal void Exec_PCOMMAND( bool motionEnd, ref bool _bEndReq ) {
		CharaBehavior.cPCommandParam paramwork = _attacker.getPCommandParamWork();
		// bExecPart starts true and is cleared only on the first call, so later calls always go on
		// to the wait or move update.
		bool bExecPart = true;
		bool bWaitPart = false;
		if( !_initFlag ) {
			paramwork.initialize();
			
			bExecPart = false;
		
			_initFlag = true;
			
			float[] fprm = new float[]{ _skillparam0, _skillparam1, _skillparam2, _skillparam3, _skillparam4, _skillparam5, _skillparam6 };
			bool bMoveVec = false;
			bool bRelativeGround = false;
			Vector3 tvec = Vector3.zero;
			float moveJumpHeight = 0.0f;
			for( int i=0; i<fprm.Length; ++i ) {
				// The sign of each parameter is kept separately; the relative-move commands use it
				// as a direction.
				bool bSign = fprm[ i ] < 0.0f ? false : true;
				float tmpNum = Mathf.Abs( fprm[ i ] );
				// Each absolute value splits into decimal fields: command = digits 5–6, param2 =
				// digits 3–4, param3 = digits 1–2. For example, −221500 is command 22, param2 15,
				// param3 0 and negative sign, which moves x by −1.5.
				int param1 = (int)tmpNum / 10000 % 100;
				int param2 = (int)tmpNum / 100 % 100;
				int param3 = (int)tmpNum % 100;
		
				switch( param1 ) {
				case 0:
					break;
				case 1: // セーブ
					{
						// Saves the current clamped position; command 2 also snaps it to the
						// ground grid.
						Vector3 posNow = checkPosRange( _attacker._transform.position );
						paramwork.setSavePos( posNow );
					}
					break;
				case 2: // 相対セーブ
					{
						Vector3 posNow = checkPosRange( _attacker._transform.position );
						posNow = GroundManager.GetGroundPos( posNow );
						paramwork.setSavePos( posNow );
					}
					break;
				case 10: // 移動時間指定
					{
						// Time and speed fields are in tenths; param3 1 keeps the facing fixed
						// while moving.
						paramwork.setMoveTime( param2 * 0.1f );
						paramwork._bMoveDirFix =  param3 == 1 ? true : false;
					}
					break;
				case 11: // 移動速度指定
					{
						paramwork.setMoveSpeed( param2 * 0.1f );
						paramwork._bMoveDirFix =  param3 == 1 ? true : false;
					}
					break;
				case 12: // 移動ジャンプ
					{
						paramwork._bMoveJump = true;
						// The jump height is param2 in tenths; it is used later by setJump.
						moveJumpHeight = param2 * 0.1f;
					}
					break;
				case 20: // セーブ位置
					{
						bExecPart = true;
						// Moves back to the last saved position.
						paramwork._endPos = paramwork._savePos;
					}
					break;
				case 21: // 絶対位置
					{
						bExecPart = true;
						bRelativeGround = true;
						bMoveVec = false;
						// Moves to grid cell (param2, param3).
						Vector3 realPos = GroundManager.GetPos( param2, param3 );
						paramwork._endPos = realPos;
					}
					break;
				case 22: // 絶対相対X
					{
						bExecPart = true;
						float dir = bSign ? 1.0f : -1.0f;
						bMoveVec = true;
						// Commands 22 and 23 offset from the current position in tenths; 24 and 25
						// offset from the snapped ground position in whole 1.5 steps; 26 and 27 in
						// 0.15 steps. A later x or z command overwrites an earlier one.
						tvec.x = dir * param2 * 0.1f;
					}
					break;
				case 23: // 絶対相対Z
					{
						bExecPart = true;
						float dir = bSign ? 1.0f : -1.0f;
						bMoveVec = true;
						tvec.z = dir * param2 * 0.1f;
					}
					break;
				case 24: // 相対絶対X
					{
						bRelativeGround = true;
						bExecPart = true;
						float dir = bSign ? 1.0f : -1.0f;
						bMoveVec = true;
						tvec.x = dir * param2 * 1.5f;
					}
					break;
				case 25: // 相対絶対Z
					{
						bRelativeGround = true;
						bExecPart = true;
						float dir = bSign ? 1.0f : -1.0f;
						bMoveVec = true;
						tvec.z = dir * param2 * 1.5f;
					}
					break;
				case 26: // PROP絶対XY
					{
						bRelativeGround = true;
						bExecPart = true;
						float dir = bSign ? 1.0f : -1.0f;
						bMoveVec = true;
						tvec.x = dir * param2 * 0.1f * 1.5f;
					}
					break;
				case 27: // 相対絶対XY
					{
						bRelativeGround = true;
						bExecPart = true;
						float dir = bSign ? 1.0f : -1.0f;
						bMoveVec = true;
						tvec.z = dir * param2 * 0.1f * 1.5f;
					}
					break;
				case 30: // ターゲットリスト生成
					{
						// Target side: by default the opposing side; param3 1 selects everyone,
						// and param3 2 flips back to the caster's own side.
						eCharaType	target = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
						if( param3 == 1 ) {
							target = eCharaType.ALL;
						}
						else if( param3 == 2 ) {
							// For example, side 0 first gets ENEMY, and since ENEMY is not 0 the
							// flip yields PLAYER again.
							target = (int)target == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// 2: the own side
						}
						
						TARGET_TYPE type = (TARGET_TYPE)param2;
						bool bUseSubject;
						List<CharaBehavior> tmpTargetList = BattleManager.Get().GetMemberList( target, type, _attacker, null, out bUseSubject );
						paramwork._listCharaList = tmpTargetList;
					}
					break;
				case 31: // ターゲットホーミング
					{
						CharaBehavior tgt = null;
						// _nHomingIndex advances on every homing command, so repeated uses walk
						// through the target list in order. Once the list runs out, the command
						// forces a finish, and it returns to the save position when _bSavePos is
						// set.
						if( paramwork._listCharaList != null && paramwork._listCharaList.Count > 0 && paramwork._listCharaList.Count > paramwork._nHomingIndex ) {
							tgt = paramwork._listCharaList[ paramwork._nHomingIndex++ ];
						}
						
						if( tgt == null ) {
							paramwork._bForceFinish = true;
							if( paramwork._bSavePos ) { // 対象がいない場合にセーブ位置に戻る処理がある場合
								bExecPart = true;
								paramwork._endPos = paramwork._savePos;
							}
						}
						else {
							bExecPart = true;
							paramwork._bPosHomingChara = true;
							paramwork._HomingChara = tgt;
							
							if( paramwork._HomingChara != null ) {
							
								BattleParam tgtStat = paramwork._HomingChara._param;
								// param2 0 or 1 places the offset by which side of the target the
								// attacker stands on (1 is the mirrored side); 2 or 3 places it by
								// the target's facing. The offset is one scaled body radius of the
								// target.
								if( param2 == 0 || param2 == 1 ) {
									float side = param2 == 1 ? -1.0f : 1.0f;
									Vector3 selfPos = _attacker._transform.position;
									Vector3 targetPos = paramwork._HomingChara._transform.position;
									if( selfPos.x > targetPos.x ) {
										paramwork._HomingOffset = new Vector3( side * tgtStat.bodyRadius * tgtStat.statusBodyRadius, 0.0f, 0.0f );
									}
									else {
										paramwork._HomingOffset = new Vector3( side * -tgtStat.bodyRadius * tgtStat.statusBodyRadius, 0.0f, 0.0f );
									}
								}
								else {
									float side = param2 == 3 ? -1.0f : 1.0f;
									if( (int)paramwork._HomingChara._charaMat.GetDirection() == 0 ) {
										paramwork._HomingOffset = new Vector3( side * -tgtStat.bodyRadius * tgtStat.statusBodyRadius, 0.0f, 0.0f );
									}
									else {
										paramwork._HomingOffset = new Vector3( side * tgtStat.bodyRadius * tgtStat.statusBodyRadius, 0.0f, 0.0f );
									}
								}
								
								// For a big-boss target the x offset becomes the boss line
								// distance plus the attacker's scaled radius, always positive.
								if( paramwork._HomingChara._param.isBigBossType() ) {
									float firstLineDist = BattleManager.Get().GetBossLineDist();
									paramwork._HomingOffset.x = firstLineDist + ( _attacker._param.bodyRadius * _attacker._param.statusBodyRadius );
								}
								paramwork._endPos = paramwork._HomingChara._transform.position + paramwork._HomingOffset;
								
								paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kXZ;
								// param3 1 limits the move to z and 2 to x; the locked axis keeps
								// the attacker's current value.
								if( param3 == 1 ) {
									paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kZ;
								}
								else if( param3 == 2 ) {
									paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kX;
								}
								if( paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kZ ) {
									paramwork._endPos.x = _attacker._transform.position.x;
								}
								else if( paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kX ) {
									paramwork._endPos.z = _attacker._transform.position.z;
								}
							}
						}
						break;
					}
				case 32: // 移動待ち
					{
						bExecPart = true;
						bWaitPart = true;
						// A wait command: the end is decided by the wait timer instead of by
						// movement.
						paramwork.setWaitTime( param2 * 0.1f );
					}
					break;
				case 40: // シャドウエフェクト開始
					{
						// Starts the shadow effect with an auto time and a span, both in tenths of
						// seconds.
						float fAutoTime = param2 * 0.1f;
						float fSpan = param3 * 0.1f;
						_attacker.startShadowImage( fAutoTime, fSpan );
					}
					break;
				case 41: // シャドウエフェクトストップ
					{
						_attacker.endShadowImage();
					}
					break;
				default:
					break;
				}
			}
			// The offset move is applied only after all seven commands have been read.
			if( bMoveVec ) {
				if( bRelativeGround ) {
					Vector3 posNow = GroundManager.GetGroundPos( _attacker._transform.position );
					paramwork._endPos = posNow + tvec;
				}
				else {
					paramwork._endPos = _attacker._transform.position + tvec;
				}
			}

		
			if( bExecPart ) {
				paramwork._fMovePassTime = 0.0f;
				paramwork._startPos = _attacker._transform.position;
				// When neither a move time nor a positive speed was given, the move defaults to
				// setMoveTime(0.5).
				if( !paramwork._bMoveTimeType && paramwork._fMoveParam_speed <= float.Epsilon ) {
					paramwork.setMoveTime( 0.5f );
				}
				
				paramwork._endPos = checkPosRange( paramwork._endPos );
				
				Vector3 targetDiffPos = paramwork._endPos - paramwork._startPos;
				float targetDist = targetDiffPos.magnitude;
			
				// Time mode converts to speed: distance / time, so 3 units in 0.5 s gives 6. A
				// time near zero stores −1. A zero distance uses the character's own moveSpeed.
				if( paramwork._bMoveTimeType ) {
					if( targetDist > float.Epsilon ) {
						if( paramwork._fMoveParam_time <= float.Epsilon ) {
							paramwork._fMoveParam_speed = -1.0f;
						}
						else {
							paramwork._fMoveParam_speed = targetDist / paramwork._fMoveParam_time;
						}
					}
					else {
						paramwork._fMoveParam_speed = _attacker._param.moveSpeed;
					}
				}
				
				//jump
				if( paramwork._bMoveJump ) {
					// The jump takes the move time, or 0.3 s in speed mode, plus a tiny margin.
					float addTime = paramwork._fMoveParam_time;
					if( !paramwork._bMoveTimeType ) {
						addTime = 0.3f;
					}
					_attacker.setJump( addTime + 0.001f, (float)moveJumpHeight, ref paramwork._endPos, 0.001f );
				}
			}
		}
		
		
		// No move and no wait were decoded, so the command finishes right away.
		if( !bExecPart && !bWaitPart ) {
			_bEndReq = true;
			return ;
		}
		else if( paramwork._bWaitTimeType ) {
			// Wait mode counts elapsed time against _fMoveParam_time.
			float ftime = BattleManager.GetDeltaTime();
			paramwork._fMovePassTime += ftime;
			if( paramwork._fMovePassTime >= paramwork._fMoveParam_time ) {
				_bEndReq = true;
			}
		}
		else {
			Exec_PCOMMAND_sub_move_update( paramwork, ref _bEndReq );
		}
	}
	
	/// <summary>
	/// One frame of pattern-command movement. A homing target refreshes the goal from its current
	/// position plus offset (except while jumping), the axis lock is applied, and the attacker
	/// moves. The end is requested when the time runs out or, in speed mode, when the attacker is
	/// within its body radius of the goal.
	/// </summary>
	private void Exec_PCOMMAND_sub_move_update( CharaBehavior.cPCommandParam paramwork, ref bool _bEndReq ) {
		
		float ftime = BattleManager.GetDeltaTime();
		paramwork._fMovePassTime += ftime;
		
		Vector3 targetPos = _attacker._transform.position;
		Vector3 tgtPos = Vector3.zero;
		// During a jump the goal stays fixed and the jump itself moves the character.
		if( !paramwork._bMoveJump ) {
			if( paramwork._bPosHomingChara && paramwork._HomingChara != null ) {
				tgtPos = paramwork._HomingChara._transform.position + paramwork._HomingOffset;
				tgtPos = checkPosRange( tgtPos );
				paramwork._endPos = tgtPos;
			}
			else {
				tgtPos = paramwork._endPos;
			}
		}
		else {
			tgtPos = paramwork._endPos;
		}
		// Axis lock copies the attacker's current coordinate into the goal, so no motion happens
		// on that axis.
		if( paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kZ ) {
			tgtPos.x = targetPos.x;
		}
		else if( paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kX ) {
			tgtPos.z = targetPos.z;
		}
						
		if( paramwork._bMoveJump ) {
			if( paramwork._bMoveDirFix ) {
				float diff_x = tgtPos.x - _attacker._transform.position.x;
				_attacker._charaMat.SetDirection( (eCharaType)( diff_x < 0.0f ? 0 : 1 ) );
			}
		}
		else {
			// A speed of zero or less uses MoveTo_Speed with the walk flag set and speed 1.0.
			bool bPerseWalk = paramwork._fMoveParam_speed <= float.Epsilon ? true : false;
			if( bPerseWalk ) {
				_attacker.MoveTo_Speed( tgtPos, true, 1.0f, !paramwork._bMoveDirFix );
			}
			else {
				_attacker.MoveTo_Speed( tgtPos, false, paramwork._fMoveParam_speed, !paramwork._bMoveDirFix );
			}
		}
		
		// In time mode the move ends on time even if the goal was not reached.
		if( paramwork._bMoveTimeType ) {
			if( paramwork._fMovePassTime >= paramwork._fMoveParam_time ) {
				_bEndReq = true;
			}
		}
		else {
			// Compares squared distances; for example, radius 0.5 ends the move within a squared
			// distance of 0.25.
			Vector3 diffVec = tgtPos - targetPos;
			float targetDist = diffVec.sqrMagnitude;
			float bodyRadius = _attacker._param.bodyRadius * _attacker._param.statusBodyRadius;
			if( targetDist <= bodyRadius * bodyRadius ) {
				_bEndReq = true;
			}
		}
	}
	
	// 爆弾投げ
	internal void Exec_BOMB_THROW( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Throws a bomb model. It is given damage base × param0, height param1, a flight of param2
		// forward in param3 seconds and y axis param4, and it is registered with BattleManager for
		// an index.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			GameObject model = CharacterFactory.createBombModel( 0 );
			
			if( model != null ) {
				Transform	modelTrans = model.transform;
				modelTrans.position = _attacker._transform.position;
				modelTrans.parent = BattleManager.Get().Group_Other;
				
				float atk_rate = _skillparam0;
				float height = skillparam1;
				float move_x = (int)_type == 0 ? -_skillparam2 : _skillparam2;
				float move_time = skillparam3;
				float y_axis = skillparam4;
				// A param4 of zero or less is replaced by 1.0.
				if( y_axis <= float.Epsilon ) {
					y_axis = 1.0f;
				}
				float skill_atk = getBasicSkillAttack( true );
				
				long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
				int atkVal = (int)Mathf.FloorToInt( skill_atk * atk_rate );
				
				BombThrowCtrl bombCtrl = model.AddComponent<BombThrowCtrl>();
				// The index from addBombTransform is handed to the bomb's controller.
				int index = BattleManager.Get().addBombTransform( bombCtrl );
				
				Vector3 moveGoal = _attacker._transform.position;
				moveGoal.x += move_x;
				float maxPos = GroundManager.GetPosXMin();
				float minPos = GroundManager.GetPosXMax();
				// Clamps the landing x between GroundManager.GetPosXMin and GetPosXMax.
				if( moveGoal.x < maxPos ) {
					moveGoal.x = maxPos;
				}
				else if( moveGoal.x > minPos ) {
					moveGoal.x = minPos;
				}
				
				bombCtrl.initialize( _attacker, eDamageType.Skill, atkVal, skill_flag, height, moveGoal, move_time, y_axis, index );
			}
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// Two spiral lasers from a point attackRadius in front of the attacker. The first uses damage
	/// rate param1, the second param2 with flare time negated. Both share rotation param3, shot
	/// time param5, remove time param6 and index param0.
	/// </summary>
	internal void Exec_DUAL_SPIRAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
			float skill_atk = getBasicSkillAttack( true );
			
			Transform rootObj = BattleManager.Get().Group_Bullet;
			GameObject lightPrefab = (GameObject)Resources.Load( "Effect/Prefab/BtEffect_Laser" );

			int idx = (int)_skillparam0;
			float rot = _skillparam3;
			float flare_time = _skillparam4;
			float shot_time = _skillparam5;
			float remove_time = _skillparam6;
			
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			GameObject inst_obj = (GameObject)GameObject.Instantiate( lightPrefab );
			Transform inst_tran = inst_obj.transform;
			inst_tran.parent = rootObj;
			Vector3 posNow =  _attacker._transform.position;
			posNow.x += ((int)_type == 0 ? -_attacker._param.attackRadius : _attacker._param.attackRadius);
			inst_tran.position = posNow;
			inst_tran.localRotation = Quaternion.identity;
			inst_tran.localScale = Vector3.one;
			
			BulletSpiralLaser laser = inst_obj.AddComponent<BulletSpiralLaser>();
			laser.Initialize( _attacker, _type, atkVal, skill_flag, 0.0f, eDamageType.Skill, rot, flare_time, shot_time, idx, remove_time, 0.5f, 0.5f );
			
			atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam2 );
			inst_obj = (GameObject)GameObject.Instantiate( lightPrefab );
			inst_tran = inst_obj.transform;
			inst_tran.parent = rootObj;
			posNow =  _attacker._transform.position;
			posNow.x += ((int)_type == 0 ? -_attacker._param.attackRadius : _attacker._param.attackRadius);
			inst_tran.position = posNow;
			inst_tran.localRotation = Quaternion.identity;
			inst_tran.localScale = Vector3.one;
			
			BulletSpiralLaser laser2 = inst_obj.AddComponent<BulletSpiralLaser>();
			// The negated flare time is the only difference in how the second laser is set up.
			laser2.Initialize( _attacker, _type, atkVal, skill_flag, 0.0f, eDamageType.Skill, rot, -flare_time, shot_time, idx, remove_time, 0.5f, 0.5f );
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	/// <summary>
	/// One laser from attackRadius in front of the attacker, with damage base × param1. It passes
	/// rotation param3, index param0, life time param6, and param4 and param5 for the last two
	/// arguments; both flare arguments are 0.
	/// </summary>
	internal void Exec_SHOOT_LASER( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			float remove_time = 3.0f;
			
			long skill_flag = AttackSkill_AttackFlag( _attacker, skillflag | weaponTypeAttackFlag, true );
			
			float skill_atk = getBasicSkillAttack( true );
			
			Transform rootObj = BattleManager.Get().Group_Bullet;
			GameObject lightPrefab = (GameObject)Resources.Load( "Effect/Prefab/BtEffect_Laser" );

			int idx = (int)_skillparam0;
			float rot = _skillparam3;
			float flare_time = _skillparam4;
			float shot_time = _skillparam4;
			float propertime = _skillparam5;
			float life_time = _skillparam6;
			
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );

			GameObject inst_obj = (GameObject)GameObject.Instantiate( lightPrefab );
			Transform inst_tran = inst_obj.transform;
			inst_tran.parent = rootObj;
			Vector3 posNow =  _attacker._transform.position;
			posNow.x += ((int)_type == 0 ? -_attacker._param.attackRadius : _attacker._param.attackRadius);
			inst_tran.position = posNow;
			inst_tran.localRotation = Quaternion.identity;
			inst_tran.localScale = Vector3.one;
			
			BulletSpiralLaser laser = inst_obj.AddComponent<BulletSpiralLaser>();
			// param4 is read into both flare_time and shot_time, and only shot_time is passed.
			laser.Initialize( _attacker, _type, atkVal, skill_flag, 0.0f, eDamageType.Skill, rot, 0.0f, 0.0f, idx, life_time, shot_time, propertime );
			
			_bAttack    = true;
			_bAttackReq = false;
		}
	}
	
	// 状態異常射撃（範囲・連続タイプ）
	internal void Exec_TARGET_CURSE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		
		// Curse on a chosen group. The list comes from GetMemberList with TARGET_TYPE param1.
		// Durations are the default values scaled by param2. Unless bUseSubject is set, the loop
		// stops after param4 successful curses. _bAttack is set before any work, so this runs
		// once.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			// 攻撃実行予約解除
			_bAttack = true;
			_bAttackReq = false;
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			TARGET_TYPE type = (TARGET_TYPE)(int)skillparam1;
			bool bUseSubject;
			List<CharaBehavior> tmpAttackList = BattleManager.Get().GetMemberList( target_type, type, _attacker, null, out bUseSubject );
			// When bUseSubject is set, depth is −1 and the loop below never counts, so every
			// listed member is cursed.
			int depth = bUseSubject ? -1 : (int)skillparam4;
			long chara_skill_flag = skillflag;
			
			float fDefaultRate = skillparam2;
			int calCmdCount = 0;
			
			foreach( CharaBehavior chr in tmpAttackList ) {
				bool bRet = exec_curse( chr, chara_skill_flag, true, fDefaultRate );
				if( !bUseSubject ) {
					// 攻撃できる状態ならカウント
					if( bRet ) {
						calCmdCount++;
						// Steel-guarded members do not count; for example, with depth 2 the loop
						// continues past them until two members were actually cursed. A depth of 0
						// stops after the first success.
						if( calCmdCount >= depth ) {
							break;
						}
					}
				}
			}
		}
	}
	// 状態異常継続付与（連続タイプ）
	internal void Exec_LOCKED_TARGET_CURSE( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq ) {

		// Timed curse on a chosen group. It picks targets like TARGET_CURSE but with
		// animation-based durations, plays the start sound once, and requests the end param3
		// seconds after _behaviorTime.
		if( _bAttackReq ) {
			_bAttackReq = false;
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			TARGET_TYPE type = (TARGET_TYPE)(int)skillparam1;
			bool bUseSubject;
			List<CharaBehavior> tmpAttackList = BattleManager.Get().GetMemberList( target_type, type, _attacker, null, out bUseSubject );
			int depth = bUseSubject ? -1 : (int)skillparam4;
			long chara_skill_flag = skillflag;
			
			int calCmdCount = 0;
			foreach( CharaBehavior chr in tmpAttackList ) {
				bool bRet = exec_curse( chr, chara_skill_flag, false, 1.0f );
				
				if( !bUseSubject ) {
					// 攻撃できる状態ならカウント
					if( bRet ) {
						calCmdCount++;
						if( calCmdCount >= depth ) {
							break;
						}
					}
				}
			}

			if( _bSeHit == false ) {
				SoundManager.GetSePlayer().PlaySE( "SE_HISSATSU_START_01", _attacker._transform.position );
				_bSeHit = true;
			}
		}
		
		if( BattleManager.Get().GetBattleTime() >= _attacker._behaviorTime + _skillparam3 ) {
			_bEndReq = true;
		}
	}
	// 全体回避不可射撃
	internal void Exec_SHOOT_TARGET( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq ) {
		// Air strike on the first member GetMemberList returns for TARGET_TYPE param2, with the
		// ISAIRSTRIKE flag, zero skill push and target count 1.
		if( _bAttack ) { return; }
		
		if( motionEnd || _bAttackReq ) {
			_bAttackReq = false;
			_bAttack = true;
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			float skill_atk = getBasicSkillAttack( true );
			int atkVal = (int)Mathf.FloorToInt( skill_atk * _skillparam1 );
			
			long skill_flag = Constants.AddAttackFlag( skillflag, ATTACK_FLAG.ISAIRSTRIKE );
			skill_flag = AttackSkill_AttackFlag( _attacker, skill_flag | weaponTypeAttackFlag, false );
			
			TARGET_TYPE type = (TARGET_TYPE)(int)_skillparam2;
			bool bUseSubject;
			List<CharaBehavior> tmpAttackList = BattleManager.Get().GetMemberList( target_type, type, _attacker, null, out bUseSubject );
			
			if( tmpAttackList.Count > 0 ) {
				CharaBehavior target = tmpAttackList[ 0 ];
				string effName = getAirStrike_ArrowEffName( _attacker._param );
				
				_attacker.StartCoroutine( AirStrike( target, atkVal, skill_flag, 0, 0, effName, 1 ) );
			}
		}
	}
	#endregion
	
	// 引き寄せ
	public class MagnetUtil {
		/// <summary>
		/// True between Start and End; MagnetUpdate and End do nothing when it is false.
		/// </summary>
		private bool					_bStart;
		private Transform				_parent;
		/// <summary>
		/// Minimum distance: a character is not moved if the step would bring it within this radius
		/// of the caster.
		/// </summary>
		private float					_radius;
		/// <summary>
		/// Holds the side passed in; bhSkillUtil passes its own side, and MagnetUpdate pulls the
		/// opposite one.
		/// </summary>
		private eCharaType				_type;
		/// <summary>
		/// Pull per second; a negative value pushes away instead.
		/// </summary>
		private float					_pow0;
		/// <summary>
		/// Used instead of _pow0 for a character whose own move heads more than 135° away from the
		/// pull.
		/// </summary>
		private float					_pow1;
		/// <summary>
		/// Maximum number of characters moved per update.
		/// </summary>
		private int						_num;
		private int						_iparam0;
		/// <summary>
		/// One line effect per affected character, reused across updates and destroyed once its
		/// character is no longer processed.
		/// </summary>
		private List<cLineEffectData>	_targetLineEffectList = new List<cLineEffectData>();
		
		public MagnetUtil( Transform parent, float radius, eCharaType target_type, float pow0, float pow1, int num, int iparam0 ) {
			_bStart = false;
			_parent = parent;
			_radius = radius;
			_type = target_type;
			_pow0 = pow0;
			_pow1 = pow1;
			_num = num;
			_iparam0 = iparam0;
		}
		
		/// <summary>
		/// Calling Start twice has no effect; the first call clears the line list.
		/// </summary>
		public void Start() {
			if( _bStart ) { return; }
			
			_bStart = true;
			_targetLineEffectList.Clear();
		}
		
		/// <summary>
		/// Destroys every line object; the list itself is emptied on the next Start.
		/// </summary>
		public void End() {
			if( !_bStart ) { return; }
			
			if( _targetLineEffectList != null && _targetLineEffectList.Count > 0 ) {
				_targetLineEffectList.ForEach( delegate( cLineEffectData d ) {
					if( d._line != null && d._line.gameObject != null ) {
						GameObject.Destroy( d._line.gameObject );
					}
				});
			}
			_bStart = false;
		}
		
		/// <summary>
		/// One pull step. It takes opposite, job-filtered members sorted nearest first and, up to
		/// _num of them, moves each toward or away from the caster by the power × delta time,
		/// skipping those blocked by an enemy ahead. It draws a line to each one moved and deletes
		/// the lines of characters not processed this step.
		/// </summary>
		public void MagnetUpdate() {
			if( !_bStart ) { return; }
			
			eCharaType target_type = (int)_type == 0 ? eCharaType.ENEMY : eCharaType.PLAYER;	// the other side (PLAYER is 0)
			List<CharaBehavior> targetList = BattleManager.Get().GetMemberList( target_type, true, false, true, false );
			checkJobFlag( ref targetList, _iparam0 );
			
			// 近い順
			Vector3 attaker_pos = _parent.position;
			// Sorting by squared distance means the nearest characters use up the _num slots
			// first.
			targetList.Sort( delegate( CharaBehavior x, CharaBehavior y ) {
				Vector3 xpos = x._transform.position;
				Vector3 ypos = y._transform.position;
				float xdist = ( attaker_pos - xpos ).sqrMagnitude;
				float ydist = ( attaker_pos - ypos ).sqrMagnitude;
				return xdist.CompareTo( ydist );
			});
			
			// Squared once here so each distance check can compare squared lengths.
			float radius_sq = _radius;
			radius_sq *= radius_sq;
			// Per-frame step; for example, pow0 2 at a delta of 0.016 moves 0.032 units.
			float pull_power = _pow0 * BattleManager.GetDeltaTime();
			float back_power = _pow1 * BattleManager.GetDeltaTime();
			int count = 0;
			int max_num = _num;
			
			// Every line is marked unused first; the clean-up at the end deletes those still
			// unused.
			_targetLineEffectList.ForEach( delegate( cLineEffectData d ) {
				d._bUse = false;
			});
			
			foreach( CharaBehavior chr in targetList ) {
				// Null or dead entries are skipped and do not count toward _num.
				if( chr == null ) { continue; }
				if( !chr.IsAlive() ) { continue; }
				
				Transform chrTrans = chr._transform;
				Vector3 chr_pos = chrTrans.position;
				Vector3 vec = attaker_pos - chr_pos;
				float power = pull_power;
				
				// 逆方向へ移動中なら別の力
				if( (int)chr.GetState() == 0 && chr._isMoveReq ) {
					// For a character in state 0 with a pending move, the angle between its move
					// direction and the pull direction is measured; above 135° the back power is
					// used.
					Vector3 pull_dir = power >= 0.0f ? vec : -vec;
					Vector3 move_dir = chr._moveTarget - chr_pos;
					float angle = Vector3.Angle( move_dir, pull_dir );
					if( angle > 135.0f ) {
						power = back_power;
					}
				}
				
				// A negative power flips the vector to push outward, then only its size is used.
				bool bPull = power >= 0.0f;
				vec = bPull ? vec : -vec;
				power = Mathf.Abs( power );
				
				// 進行方向に敵がいれば止まる
				if( chr._nearEnemyList.Count > 0 ) {
					// If any near enemy of the character lies within 45° of the push or pull
					// direction, the character stops its own move, faces that direction and is
					// skipped. It gets no line and does not count.
					bool bBlock = false;
					foreach( Pair<CharaBehavior, float> enemy in chr._nearEnemyList ) {
						CharaBehavior enemyChara = enemy.Chara;
						Vector3 enemy_pos = enemyChara._transform.position;
						Vector3 enemy_vec = enemy_pos - chr_pos;
						float enemy_angle = Vector3.Angle( enemy_vec, vec );
						if( enemy_angle < 45.0f ) {
							bBlock = true;
							chr._isMoveReq = false;
							chr._charaMat.SetDirection( (eCharaType)( vec.x < 0.0f ? 0 : 1 ) );
							break;
						}
					}
					if( bBlock ) {
						continue;
					}
				}
				
				Vector3 move_vec = vec.normalized * power;
				Vector3 next_pos = chr_pos + move_vec;
				// The step is taken only if it ends outside the radius; for example, radius 1.5
				// compares against 2.25.
				if( ( next_pos - attaker_pos ).sqrMagnitude > radius_sq ) {
					chr.MoveTo( next_pos, true );
				}
				
				// ラインエフェクト
				cLineEffectData lineData = null;
				foreach( cLineEffectData d in _targetLineEffectList ) {
					if( d._charaBehavior == chr ) {
						lineData = d;
						break;
					}
				}
				// A new line is created and registered the first time a character is affected.
				if( lineData == null ) {
					lineData = new cLineEffectData();
					GameObject lineObj = (GameObject)GameObject.Instantiate( Resources.Load( "Effect/Prefab/BtEffect_MagnetLine" ) );
					lineData._line = lineObj.GetComponent<LineRenderer>();
					// Ten points run from the caster toward the character; with rate i × 0.1 the
					// last point sits at 90% of the way.
					lineData._line.SetVertexCount( 10 );
					lineData._charaBehavior = chr;
					_targetLineEffectList.Add( lineData );
				}
				lineData._bUse = true;
				
				LineRenderer line = lineData._line;
				for( int i=0; i<10; ++i ) {
					Vector3 tgt_pos = chr._transform.position;
					float rate = i * 0.1f;
					Vector3 diff = tgt_pos - attaker_pos;
					Vector3 point = attaker_pos + diff * rate;
					Vector3 noise = Vector3.zero;
					// Pull lines wobble most in the middle (a sine bulge that is zero at the
					// ends); push lines grow from 0 at the caster to about double at the far end.
					if( bPull ) {
						noise = new Vector3( UnityEngine.Random.Range( 0.01f, 0.3f ), 0.0f, UnityEngine.Random.Range( 0.01f, 0.3f ) );
						noise *= Mathf.Sin( Mathf.Deg2Rad * ( 180.0f * rate ) );
					}
					else {
						noise = new Vector3( UnityEngine.Random.Range( 0.2f, 0.4f ), 0.0f, UnityEngine.Random.Range( 0.2f, 0.4f ) );
						noise *= 1.0f + Mathf.Sin( Mathf.Deg2Rad * ( -90.0f + 180.0f * rate ) );
					}
					line.SetPosition( i, point + noise + GroundManager.GetOffsetEffect() );
				}
				
				// Only characters that were actually processed count toward _num.
				count++;
				if( count >= max_num ) {
					break;
				}
			}
			
			// 使われなかったラインを削除
			for( int i=_targetLineEffectList.Count-1; i>=0; i-- ) {
				cLineEffectData d = _targetLineEffectList[ i ];
				// Walking backwards lets entries be removed during the loop without skipping any.
				if( !d._bUse ) {
					GameObject.Destroy( d._line.gameObject );
					_targetLineEffectList.Remove( d );
				}
			}
		}
		
		/// <summary>
		/// Link between one affected character and its line renderer, with a used-this-update mark.
		/// </summary>
		private class cLineEffectData {
			public bool				_bUse;
			public LineRenderer		_line;
			public CharaBehavior	_charaBehavior;
		}
	}
}
