using UnityEngine;
using System.Collections.Generic;

// A boss's extra attacks: when its action time comes it picks, from its patterns (BattleParam.getListPattern) that
// fit its HP, one by priority, and runs the pattern's boss skills one after another through bhSkillUtil.
public class bhExAttack : bhCommon
{
	private BattleBossPattern	_pattern;
	private List<BattleBossSkill>	_skills;
	private int				_index;
	private bhSkillUtil		_util;
	private bool			_bAttack, _bAttackReq, _bEndReq, _bSound, _bEvent;
	private float			_start;
	private const float		_TimeLimit = 30.0f;

	public bhExAttack(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.ExAttack;
	}

	// The pattern for the fighter's HP now (hpend < HP% <= hpstart), drawn by priority; the preview
	// (showExSkillList) takes the first of the highest priority. Null when the fighter has no such pattern.
	internal static BattleBossPattern think_attack(BattleParam param, bool showExSkillList = false) {
		List<BattleBossPattern> list = param.getListPattern();
		if( list == null || list.Count == 0 ) { return null; }
		float rate = param.hp * param.inv_hpMax * 100.0f;
		List<BattleBossPattern> fit = list.FindAll( p => p != null && rate <= Mathf.Max( p.hpstart, p.hpend ) && rate > Mathf.Min( p.hpstart, p.hpend )
			&& p.getListBattleBossSkill() != null && p.getListBattleBossSkill().Count > 0 );
		if( fit.Count == 0 ) { return null; }
		if( showExSkillList ) {
			BattleBossPattern best = fit[0];
			fit.ForEach( p => { if( p.priority > best.priority ) { best = p; } } );
			return best;
		}
		int total = 0;
		fit.ForEach( p => total += Mathf.Max( 1, p.priority ) );
		int roll = Random.Range( 0, total );
		foreach( BattleBossPattern p in fit ) {
			roll -= Mathf.Max( 1, p.priority );
			if( roll < 0 ) { return p; }
		}
		return fit[fit.Count - 1];
	}

	public override bool CheckEntry() {
		if( _onProcess || !CanAct || !_chara.IsAlive() || _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle
			|| !GroundManager.isInboundX( _charaTransform.position ) ) { return false; }
		_pattern = think_attack( _charaBattleParam );
		return _pattern != null && NearestOpponent() != null;
	}

	public override bool Execute() {
		if( !_onProcess ) {
			_onProcess = true;
			_skills = _pattern.getListBattleBossSkill();
			_index = -1;
			_chara.isSkillAction = true;
			if( _chara._type == eCharaType.PLAYER ) { _battleManager.Mission_execSkillPattern( _chara, _pattern ); }
			return NextSkill();
		}
		bool motionEnd = _chara.GetState() != eCharaState.Skill || !_chara.isStatePlaying( eCharaState.Skill );
		bool byEnd = ExecSkill( _util, motionEnd, ref _bAttack, ref _bAttackReq, ref _bEndReq, ref _bSound );
		if( _bSound && _util.SkillType == SKILL_TYPE.LOCKED_HEAL ) { _sePlayer.PlaySE( "SE_MAGIC_CURE_01", _charaTransform.position ); }
		_bSound = false;
		// A skill that never reports its end is cut off after _TimeLimit.
		if( _bEndReq || Now - _start > _TimeLimit ) { return NextSkill(); }
		if( !motionEnd ) { return false; }
		SKILL_TYPE t = _util.SkillType;
		if( byEnd ) {
			// A lasting skill loops its motion; a loop without an action event counts as one beat.
			if( Constants.isSkillLockType( t ) ) {
				if( !_bEvent ) { _bAttackReq = true; }
				_bEvent = false;
				_chara.SetState( eCharaState.Skill );
			}
			return false;
		}
		// Repeats end with their last hit.
		if( ( t == SKILL_TYPE.ATTACK_REPEAT || t == SKILL_TYPE.SHOOT_RANDOM ) && !_chara._isLastNormalAttack ) { return false; }
		return NextSkill();
	}

	// Ends the running skill and starts the next one; true when the pattern is over.
	private bool NextSkill() {
		if( _util != null ) { _util.finish_task(); _util = null; }
		while( ++_index < _skills.Count ) {
			BattleBossSkill s = _skills[_index];
			if( s == null ) { continue; }
			_util = bhSkillUtil.initializeSkillUtil( (SKILL_TYPE)s.skillid0 );
			if( _util == null ) { continue; }
			_util.initialize_ExAttack( _chara, s );
			_bAttack = _bAttackReq = _bEndReq = _bSound = _bEvent = false;
			_start = Now;
			if( _util.SkillType != SKILL_TYPE.PCOMMAND ) { _chara.SetState( eCharaState.Skill ); }
			return false;
		}
		EndAction();
		return true;
	}

	public override void ExecActionEvent() {
		if( _util != null ) { _bAttackReq = true; _bEvent = true; }
	}

	// Called whenever the fighter leaves this behaviour, ended or interrupted.
	public override void finishTask() {
		if( _util != null ) { _util.finish_task(); _util = null; }
		_onProcess = false;
		_chara.isSkillAction = false;
		base.finishTask();
	}

	public override void continueReset() {
		finishTask();
	}

	// One frame of a skill by its type; true when the skill ends by its end request rather than its motion.
	private static bool ExecSkill(bhSkillUtil u, bool motionEnd, ref bool a, ref bool r, ref bool e, ref bool se) {
		switch( u.SkillType ) {
		case SKILL_TYPE.ATTACK_NORMAL:		u.Exec_ATTACK_NORMAL( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_REPEAT:		u.Exec_ATTACK_REPEAT( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_DASH:		u.Exec_ATTACK_DASH( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_AREA:		u.Exec_ATTACK_AREA( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_ALL:			u.Exec_ATTACK_ALL( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_NORMAL:		u.Exec_SHOOT_NORMAL( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_BACK:			u.Exec_SHOOT_BACK( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_RANDOM:		u.Exec_SHOOT_RANDOM( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.CREATE_WALL:		u.Exec_CREATE_WALL( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.HEAL_OWN:			u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.Own, bhSkill.eHealMode.Life, u.SkillType ); break;
		case SKILL_TYPE.HEAL_ALL:			u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.Life, u.SkillType ); break;
		case SKILL_TYPE.HEAL_WEAK:			u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.Weak, bhSkill.eHealMode.Life, u.SkillType ); break;
		case SKILL_TYPE.SUPPORT_OWN:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.Own, bhSkill.eHealMode.Support, u.SkillType ); break;
		case SKILL_TYPE.SUPPORT_ALL:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.Support, u.SkillType ); break;
		case SKILL_TYPE.SUPPORT_RANDOM:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.Rand, bhSkill.eHealMode.Support, u.SkillType ); break;
		case SKILL_TYPE.SHIELD_OWN:			u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.Own, bhSkill.eHealMode.Shield, u.SkillType ); break;
		case SKILL_TYPE.SHIELD_ALL:			u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.Shield, u.SkillType ); break;
		case SKILL_TYPE.ADDITION_OWN:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.Own, bhSkill.eHealMode.Addition, u.SkillType ); break;
		case SKILL_TYPE.ADDITION_ALL:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.Addition, u.SkillType ); break;
		case SKILL_TYPE.HEAL_POWER:			u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.LifeAndSupport_Attack, u.SkillType ); break;
		case SKILL_TYPE.HEAL_DEFENSE:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.LifeAndSupport_Defense, u.SkillType ); break;
		case SKILL_TYPE.HEAL_STRENGTH:		u.Exec_HEAL( motionEnd, ref a, ref r, bhSkill.eHealTarget.All, bhSkill.eHealMode.LifeAndSupport_Strength, u.SkillType ); break;
		case SKILL_TYPE.REGENERATION_ALL:	u.Exec_REGENERATION( motionEnd, ref a, ref r, bhSkill.eHealTarget.All ); break;
		case SKILL_TYPE.SUMMON:				u.Exec_SUMMON( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGED_ATTACK:		u.Exec_DAMAGED_ATTACK( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGED_SHOOT:		u.Exec_DAMAGED_SHOOT( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGED_SUPPORT:	u.Exec_DAMAGED_SUPPORT( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_FRONT:		u.Exec_ATTACK_FRONT( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.FALL_AREA:			u.Exec_FALL_AREA( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_FRONT:		u.Exec_SHOOT_FRONT( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SNIPE_AREA:			u.Exec_SNIPE_AREA( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_CURSE:		u.Exec_SHOOT_CURSE( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_CURSE:		u.Exec_ATTACK_CURSE( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_SET:			u.Exec_SHOOT_SET( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.MAGIC_CIRCLE:		u.Exec_MAGIC_CIRCLE( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.ATTACK_BREATH:		u.Exec_ATTACK_BREATH( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_SPREAD:		u.Exec_SHOOT_SPREAD( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_DOUBLE:		u.Exec_SHOOT_DOUBLE( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_HEAL:			u.Exec_SHOOT_HEAL( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.DAMAGE_AREA:		u.Exec_DAMAGE_AREA( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.BOMB_THROW:			u.Exec_BOMB_THROW( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.DUAL_SPIRAL:		u.Exec_DUAL_SPIRAL( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_LASER:		u.Exec_SHOOT_LASER( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.TARGET_CURSE:		u.Exec_TARGET_CURSE( motionEnd, ref a, ref r ); break;
		case SKILL_TYPE.SHOOT_TARGET:		u.Exec_SHOOT_TARGET( motionEnd, ref a, ref r ); break;
		// The lasting ones end by their end request.
		case SKILL_TYPE.LOCKED_SUPPORT:		u.Exec_LOCKED_SUPPORT( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.LOCKED_CURSE:		u.Exec_LOCKED_CURSE( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.ATTACK_HIGHJUMP:	u.Exec_ATTACK_HIGHJUMP( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.LOCKED_HEAL:		u.Exec_LOCKED_HEAL( motionEnd, ref a, ref r, ref e, ref se ); return true;
		case SKILL_TYPE.STEEL_GUARD:		u.Exec_STEEL_GUARD( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.ARMOR_BREAK:		u.Exec_ARMOR_BREAK( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.KNUCKLE_RUSH:		u.Exec_KNUCKLE_RUSH( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.SHOOT_REPEAT:		u.Exec_SHOOT_REPEAT( motionEnd, ref a, ref r, ref e, ref se ); return true;
		case SKILL_TYPE.LOCKED_MAGNET:		u.Exec_LOCKED_MAGNET( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.ATTACK_THROW:		u.Exec_ATTACK_THROW( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.LOCKED_TARGET_CURSE:	u.Exec_LOCKED_TARGET_CURSE( motionEnd, ref a, ref r, ref e ); return true;
		case SKILL_TYPE.PCOMMAND:			u.Exec_PCOMMAND( motionEnd, ref e ); return true;
		}
		return false;
	}
}
