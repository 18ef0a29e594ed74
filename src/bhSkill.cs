using UnityEngine;

// Runs a fighter's active skill: a player's once it is requested (RequestSkill, after the mana is paid),
// an enemy's every autoSkill seconds (the first after firstautoSkill); an optional charge (SPChargeTime),
// then the skill motion while bhSkillUtil's Exec_ step of the skill type runs each frame.
public class bhSkill : baseBehavior
{
	public enum eHealTarget { All, Own, Rand, Weak }
	public enum eHealMode { Life, Support, Addition, Shield, LifeAndSupport_Attack, LifeAndSupport_Defense, LifeAndSupport_Strength }

	const float _TimeLimit = 30.0f;		// a skill that never reports its end is cut off after this

	bhSkillUtil	_util;
	SKILL_TYPE	_skillType;
	bool		_bAttack, _bAttackReq, _bEndReq, _bEvent;
	bool		_running;	// own flag: Terminate/Interrupted clear _onProcess before finishTask runs
	float		_charge, _start, _lastX;
	float		_nextAuto = -1.0f;

	public bhSkill( CharaBehavior chr ) : base( chr ) {
		mode = eBehaviorMode.Skill;
	}

	public override bool CheckEntry() {
		if( !_chara.IsAlive() || _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle ) { return false; }
		float now = _battleManager.GetBattleTime();
		if( _chara._type != eCharaType.PLAYER ) {
			// An enemy's own skill: requested like a player's, at chain rate 1.
			if( _nextAuto < 0.0f ) {
				float first = _charaBattleParam.firstautoSkill > 0.0f ? _charaBattleParam.firstautoSkill : _charaBattleParam.autoSkill;
				_nextAuto = first > 0.0f ? now + first : float.MaxValue;
			}
			if( now >= _nextAuto && GroundManager.isInboundX( _charaTransform.position ) ) {
				_nextAuto = _charaBattleParam.autoSkill > 0.0f ? now + _charaBattleParam.autoSkill : float.MaxValue;
				_chara.RequestSkill( 1.0f );
			}
		}
		// A request waits out a jump or a throw; silence or a steel guard drops it.
		if( !_chara._skillRequest || _chara.isJump() || _chara.isThrown() ) { return false; }
		_chara._skillRequest = false;
		if( _chara._charaStatus.isSilent() || _chara._charaStatus.isSteelGuard() ) { return false; }

		_skillType = (SKILL_TYPE)_charaBattleParam.atvSkillID;
		_util = bhSkillUtil.initializeSkillUtil( _skillType );
		if( _util != null ) {
			_util.initialize_param( _skillType, _chara );
		} else if( _skillType != SKILL_TYPE.CREATE_TRAP ) {
			return false;	// no skill, or a type nothing runs
		}
		_bAttack = _bAttackReq = _bEndReq = _bEvent = false;
		_start = now;
		_lastX = _charaTransform.position.x;
		_onProcess = _running = true;
		_chara.isSkillAction = true;
		_chara._isLastNormalAttack = false;
		_charge = _charaBattleParam.SPChargeTime;
		if( _charge > 0.0f ) {
			_chara.isSkillAccumulate = true;
			_chara.SetState( eCharaState.SkillAccumulate );
		} else {
			_chara.SetState( eCharaState.Skill );
		}
		if( _chara._type == eCharaType.PLAYER ) {
			_battleManager.Mission_execSkill( _chara );
		}
		return true;
	}

	public override bool Execute() {
		if( !_chara.IsAlive() || _battleManager.GetBattleTime() - _start > _TimeLimit ) { return true; }
		if( _charge > 0.0f ) {
			_charge -= BattleManager.GetDeltaTime();
			if( _charge > 0.0f ) {
				if( !_chara.isStatePlaying( eCharaState.SkillAccumulate ) ) { _chara.SetState( eCharaState.SkillAccumulate ); }
				return false;
			}
			_chara.isSkillAccumulate = false;
			_chara.SetState( eCharaState.Skill );
		}
		// The motion is over once it stops playing, or when something else took the state.
		bool motionEnd = _chara.GetState() != eCharaState.Skill || !_chara.isStatePlaying( eCharaState.Skill );
		if( _util == null ) {
			if( motionEnd || _bAttackReq ) {
				makeTrapObject();
				return true;
			}
			return false;
		}
		bool sound = false;
		Step( _util, motionEnd, ref _bAttack, ref _bAttackReq, ref _bEndReq, ref sound );
		if( sound && _skillType == SKILL_TYPE.LOCKED_HEAL ) {
			_sePlayer.PlaySE( "SE_MAGIC_CURE_01", _charaTransform.position );
		}
		if( _bEndReq ) { return true; }
		if( !motionEnd ) { return false; }
		return AfterMotion( _chara, _skillType, true, ref _bAttackReq, ref _bEvent, ref _lastX );
	}

	// After the skill motion of type t (also for a boss's extra attacks): true when the skill is over.
	// own: a fighter's own skill, whose repeats and dash wait out of the skill state (a boss's repeats wait in it, its dash ends).
	internal static bool AfterMotion( CharaBehavior c, SKILL_TYPE t, bool own, ref bool r, ref bool ev, ref float lastX ) {
		bool done;
		switch( t ) {
		// Lasting skills loop their motion until their time is up; each loop without an action event
		// counts as one beat.
		case SKILL_TYPE.LOCKED_SUPPORT:
		case SKILL_TYPE.LOCKED_CURSE:
		case SKILL_TYPE.LOCKED_HEAL:
		case SKILL_TYPE.LOCKED_MAGNET:
		case SKILL_TYPE.LOCKED_TARGET_CURSE:
			if( !ev ) { r = true; }
			ev = false;
			c.SetState( eCharaState.Skill );
			return false;
		// Skills that end by their own flag, or keep acting after the motion.
		case SKILL_TYPE.ATTACK_HIGHJUMP:
		case SKILL_TYPE.STEEL_GUARD:
		case SKILL_TYPE.ARMOR_BREAK:
		case SKILL_TYPE.SHOOT_REPEAT:
		case SKILL_TYPE.PCOMMAND:
			done = false;
			break;
		case SKILL_TYPE.ATTACK_THROW:
			return false;	// it replays the skill motion itself
		// Repeats end with the last hit (the util marks it as the last normal attack).
		case SKILL_TYPE.ATTACK_REPEAT:
		case SKILL_TYPE.SHOOT_RANDOM:
		case SKILL_TYPE.KNUCKLE_RUSH:
			if( !own ) { return c._isLastNormalAttack; }
			done = c._isLastNormalAttack;
			break;
		// The dash eases toward its goal; it ends once it has stopped moving.
		case SKILL_TYPE.ATTACK_DASH: {
			if( !own ) { return true; }
			float x = c._transform.position.x;
			done = Mathf.Abs( x - lastX ) < 0.01f;
			lastX = x;
			break;
		}
		default:
			done = true;
			break;
		}
		// What goes on after the motion does so out of the skill state (a jump waits until it is left).
		if( !done && c.GetState() == eCharaState.Skill ) {
			c.isSkillAction = false;
			c.SetState( eCharaState.Wait );
		}
		return done;
	}

	// One frame of the Exec_ step of u's skill type (also fit for a boss's extra attacks); e: end request.
	internal static void Step( bhSkillUtil u, bool m, ref bool a, ref bool r, ref bool e, ref bool snd ) {
		switch( u.SkillType ) {
		case SKILL_TYPE.ATTACK_NORMAL:		u.Exec_ATTACK_NORMAL( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_REPEAT:		u.Exec_ATTACK_REPEAT( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_DASH:		u.Exec_ATTACK_DASH( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_AREA:		u.Exec_ATTACK_AREA( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_ALL:			u.Exec_ATTACK_ALL( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_NORMAL:		u.Exec_SHOOT_NORMAL( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_BACK:			u.Exec_SHOOT_BACK( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_RANDOM:		u.Exec_SHOOT_RANDOM( m, ref a, ref r ); break;
		case SKILL_TYPE.CREATE_WALL:		u.Exec_CREATE_WALL( m, ref a, ref r ); break;
		case SKILL_TYPE.HEAL_OWN:			u.Exec_HEAL( m, ref a, ref r, eHealTarget.Own, eHealMode.Life, u.SkillType ); break;
		case SKILL_TYPE.HEAL_ALL:			u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.Life, u.SkillType ); break;
		case SKILL_TYPE.HEAL_WEAK:			u.Exec_HEAL( m, ref a, ref r, eHealTarget.Weak, eHealMode.Life, u.SkillType ); break;
		case SKILL_TYPE.SUPPORT_OWN:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.Own, eHealMode.Support, u.SkillType ); break;
		case SKILL_TYPE.SUPPORT_ALL:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.Support, u.SkillType ); break;
		case SKILL_TYPE.SUPPORT_RANDOM:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.Rand, eHealMode.Support, u.SkillType ); break;
		case SKILL_TYPE.SHIELD_OWN:			u.Exec_HEAL( m, ref a, ref r, eHealTarget.Own, eHealMode.Shield, u.SkillType ); break;
		case SKILL_TYPE.SHIELD_ALL:			u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.Shield, u.SkillType ); break;
		case SKILL_TYPE.ADDITION_OWN:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.Own, eHealMode.Addition, u.SkillType ); break;
		case SKILL_TYPE.ADDITION_ALL:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.Addition, u.SkillType ); break;
		case SKILL_TYPE.HEAL_POWER:			u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.LifeAndSupport_Attack, u.SkillType ); break;
		case SKILL_TYPE.HEAL_DEFENSE:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.LifeAndSupport_Defense, u.SkillType ); break;
		case SKILL_TYPE.HEAL_STRENGTH:		u.Exec_HEAL( m, ref a, ref r, eHealTarget.All, eHealMode.LifeAndSupport_Strength, u.SkillType ); break;
		case SKILL_TYPE.REGENERATION_ALL:	u.Exec_REGENERATION( m, ref a, ref r, eHealTarget.All ); break;
		case SKILL_TYPE.SUMMON:				u.Exec_SUMMON( m, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGED_ATTACK:		u.Exec_DAMAGED_ATTACK( m, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGED_SHOOT:		u.Exec_DAMAGED_SHOOT( m, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGED_SUPPORT:	u.Exec_DAMAGED_SUPPORT( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_FRONT:		u.Exec_ATTACK_FRONT( m, ref a, ref r ); break;
		case SKILL_TYPE.LOCKED_SUPPORT:		u.Exec_LOCKED_SUPPORT( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.LOCKED_CURSE:		u.Exec_LOCKED_CURSE( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.ATTACK_HIGHJUMP:	u.Exec_ATTACK_HIGHJUMP( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.LOCKED_HEAL:		u.Exec_LOCKED_HEAL( m, ref a, ref r, ref e, ref snd ); break;
		case SKILL_TYPE.FALL_AREA:			u.Exec_FALL_AREA( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_FRONT:		u.Exec_SHOOT_FRONT( m, ref a, ref r ); break;
		case SKILL_TYPE.SNIPE_AREA:			u.Exec_SNIPE_AREA( m, ref a, ref r ); break;
		case SKILL_TYPE.STEEL_GUARD:		u.Exec_STEEL_GUARD( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.SHOOT_CURSE:		u.Exec_SHOOT_CURSE( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_CURSE:		u.Exec_ATTACK_CURSE( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_SET:			u.Exec_SHOOT_SET( m, ref a, ref r ); break;
		case SKILL_TYPE.MAGIC_CIRCLE:		u.Exec_MAGIC_CIRCLE( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_BREATH:		u.Exec_ATTACK_BREATH( m, ref a, ref r ); break;
		case SKILL_TYPE.ARMOR_BREAK:		u.Exec_ARMOR_BREAK( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.KNUCKLE_RUSH:		u.Exec_KNUCKLE_RUSH( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.SHOOT_REPEAT:		u.Exec_SHOOT_REPEAT( m, ref a, ref r, ref e, ref snd ); break;
		case SKILL_TYPE.LOCKED_MAGNET:		u.Exec_LOCKED_MAGNET( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.SHOOT_SPREAD:		u.Exec_SHOOT_SPREAD( m, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_THROW:		u.Exec_ATTACK_THROW( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.SHOOT_DOUBLE:		u.Exec_SHOOT_DOUBLE( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_HEAL:			u.Exec_SHOOT_HEAL( m, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGE_AREA:		u.Exec_DAMAGE_AREA( m, ref a, ref r ); break;
		case SKILL_TYPE.PCOMMAND:			u.Exec_PCOMMAND( m, ref e ); break;
		case SKILL_TYPE.BOMB_THROW:			u.Exec_BOMB_THROW( m, ref a, ref r ); break;
		case SKILL_TYPE.DUAL_SPIRAL:		u.Exec_DUAL_SPIRAL( m, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_LASER:		u.Exec_SHOOT_LASER( m, ref a, ref r ); break;
		case SKILL_TYPE.TARGET_CURSE:		u.Exec_TARGET_CURSE( m, ref a, ref r ); break;
		case SKILL_TYPE.LOCKED_TARGET_CURSE:	u.Exec_LOCKED_TARGET_CURSE( m, ref a, ref r, ref e ); break;
		case SKILL_TYPE.SHOOT_TARGET:		u.Exec_SHOOT_TARGET( m, ref a, ref r ); break;
		default:							e = true; break;
		}
	}

	// The motion's action event: the skill's hit beat.
	public override void ExecActionEvent() {
		_bAttackReq = true;
		_bEvent = true;
	}

	// Called whenever the fighter leaves this behaviour, ended or interrupted.
	public override void finishTask() {
		if( _util != null ) {
			_util.finish_task();
			_util = null;
		}
		if( _running ) {
			_onProcess = _running = false;
			_chara.isSkillAction = false;
			_chara.isSkillAccumulate = false;
			if( _chara.IsAlive() ) { _chara.ResetActionTime( 1.0f ); }
		}
		base.finishTask();
	}

	// CREATE_WALL: an earth wall on cell (gx, gz) for time seconds that blocks movement.
	public static void makeWallObject( BattleManager bm, int gx, int gz, float time ) {
		GameObject obj = new GameObject( "wall" );
		obj.transform.parent = bm.Group_Other;
		obj.transform.position = GroundManager.GetPos( gx, gz );
		obj.AddComponent<ObjectWall>().Initialize( time, true );
	}

	// CREATE_TRAP: a fire trap one cell ahead, burning whoever stands on it each second for
	// skillparam2 × chain rate seconds, with skillparam1 of the skill attack.
	void makeTrapObject() {
		BattleParam bp = _charaBattleParam;
		int gx = _chara.GroundX() + ( _chara._type == eCharaType.PLAYER ? -1 : 1 );
		int gz = bp.isBigBossType() ? Random.Range( 0, GroundManager.groundDepth ) : _chara.GroundZ();
		float rate = _chara._skillChainRate;
		GameObject obj = new GameObject( "trap" );
		obj.transform.parent = _battleManager.Group_Other;
		obj.transform.position = GroundManager.GetPos( gx, gz );
		obj.AddComponent<ObjectTrap>().Initialize( _chara, Mathf.FloorToInt( bp.skillAtk * bp.statusAtk * rate * bp.skillparam1 ), bp.skillparam2 * rate );
		_chara._isLastNormalAttack = true;
	}
}
