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
	private bool			_bAttack, _bAttackReq, _bEndReq, _bEvent;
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
		// Only with an opponent within its reach (the patterns strike there), so the boss walks up to the party first.
		_pattern = think_attack( _charaBattleParam );
		return _pattern != null && _chara.GetNearEnemy( null, 1.0f ) != null;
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
		bool sound = false;
		bhSkill.Step( _util, motionEnd, ref _bAttack, ref _bAttackReq, ref _bEndReq, ref sound );
		if( sound && _util.SkillType == SKILL_TYPE.LOCKED_HEAL ) { _sePlayer.PlaySE( "SE_MAGIC_CURE_01", _charaTransform.position ); }
		// A skill that never reports its end is cut off after _TimeLimit.
		if( _bEndReq || Now - _start > _TimeLimit ) { return NextSkill(); }
		if( !motionEnd ) { return false; }
		// The end of the motion by bhSkill's rules; the next skill once this one is over.
		float x = 0.0f;
		return bhSkill.AfterMotion( _chara, _util.SkillType, false, ref _bAttackReq, ref _bEvent, ref x ) && NextSkill();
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
			_bAttack = _bAttackReq = _bEndReq = _bEvent = false;
			_start = Now;
			_chara.isSkillAction = true;
			_chara._isLastNormalAttack = false;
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
}
