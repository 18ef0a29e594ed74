// The battle's fixed values and tables, and the flag-mask helpers.
using M = eBehaviorMode;

public static class Constants
{
	// Radius within which a warrior or shield takes on enemies by itself; auto battle widens it to 10.8 (PanelBattleGUI).
	public static float WARRIOR_RADIUS = 1.8f;
	// Distance under which a fighter counts as at its target point.
	public const float POSITION_DIFF_THRES = 0.1f;
	// Distance from its return point beyond which an idle player walks back (bhWait).
	public const float POSITION_DIFF_RETURN = 0.5f;
	// Skill time rate by place in a skill chain (PlayerManager.ExecSkill caps the place at 4).
	public static readonly float[] SKILLCHAIN_TABLE = { 1.0f, 1.1f, 1.2f, 1.3f, 1.5f };

	// Battle music by the battle's "bgm" id; the default serves any other id.
	public static readonly sBattleBGM _battleBGMDefault =
		new sBattleBGM(0, null, "BGM_BATTLE_01", "BGM_BOSS_INTRO", "BGM_BOSS_01", "BGM_RAID_INTRO", "BGM_RAID", null, "BGM_TIMEATTACK");
	public static readonly sBattleBGM[] _battleBGMList = {
		new sBattleBGM(1, null, "BGM_BATTLE_01", "BGM_BOSS_INTRO", "BGM_BOSS_01", "BGM_RAID_INTRO", "BGM_RAID", null, "BGM_TIMEATTACK"),
		new sBattleBGM(2, null, "BGM_BATTLE_02", "BGM_BOSS_INTRO", "BGM_BOSS_01", "BGM_RAID_INTRO", "BGM_RAID", null, "BGM_TIMEATTACK"),
		new sBattleBGM(3, null, "BGM_BATTLE_03", "BGM_BOSS_INTRO", "BGM_BOSS_02", "BGM_RAID_INTRO", "BGM_RAID", null, "BGM_TIMEATTACK"),
	};

	// The AI table: CharaBehavior.AIClassSetup takes the row of the fighter's side, move type and battle type,
	// and adds its behaviours after the base one, highest priority first; each CheckEntry claims control only
	// when its own condition holds (a requested skill, a move order, boss patterns, an ability), Wait always.
	// Players move only by orders (MoveToTarget: a ground point, MoveToEnemy: an enemy), so both move types
	// share their rows; a STOP enemy keeps its place except for scripted moves (MoveToTarget).
	public static readonly sBehaviorMode[] _BehaviorModeArray = {
		Row(eCharaType.PLAYER, MOVE_TYPE.WEAK, BATTLE_TYPE.SHORT_ATTACK, M.Skill, M.MoveToTarget, M.MoveToEnemy, M.AttackNear, M.Wait),
		Row(eCharaType.PLAYER, MOVE_TYPE.STOP, BATTLE_TYPE.SHORT_ATTACK, M.Skill, M.MoveToTarget, M.MoveToEnemy, M.AttackNear, M.Wait),
		Row(eCharaType.PLAYER, MOVE_TYPE.WEAK, BATTLE_TYPE.LONG_ATTACK, M.Skill, M.MoveToTarget, M.MoveToEnemy, M.AttackLine, M.Wait),
		Row(eCharaType.PLAYER, MOVE_TYPE.STOP, BATTLE_TYPE.LONG_ATTACK, M.Skill, M.MoveToTarget, M.MoveToEnemy, M.AttackLine, M.Wait),
		Row(eCharaType.PLAYER, MOVE_TYPE.WEAK, BATTLE_TYPE.HEAL, M.Skill, M.MoveToTarget, M.MoveToEnemy, M.Heal, M.AttackNear, M.Wait),
		Row(eCharaType.PLAYER, MOVE_TYPE.STOP, BATTLE_TYPE.HEAL, M.Skill, M.MoveToTarget, M.MoveToEnemy, M.Heal, M.AttackNear, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.WEAK, BATTLE_TYPE.SHORT_ATTACK, M.ExAttack, M.Skill, M.Mutate, M.ManaBreak, M.MoveToTarget, M.AttackDragon, M.JumpAttack, M.AttackNear, M.MoveWeak, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.STOP, BATTLE_TYPE.SHORT_ATTACK, M.ExAttack, M.Skill, M.Mutate, M.ManaBreak, M.MoveToTarget, M.AttackDragon, M.JumpAttack, M.AttackNear, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.WEAK, BATTLE_TYPE.LONG_ATTACK, M.ExAttack, M.Skill, M.Mutate, M.ManaBreak, M.MoveToTarget, M.MoveAvoid, M.AttackLine, M.SearchLine, M.MoveWeak, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.STOP, BATTLE_TYPE.LONG_ATTACK, M.ExAttack, M.Skill, M.Mutate, M.ManaBreak, M.MoveToTarget, M.AttackLine, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.WEAK, BATTLE_TYPE.HEAL, M.ExAttack, M.Skill, M.Mutate, M.MoveToTarget, M.Heal, M.AttackNear, M.MoveWeak, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.STOP, BATTLE_TYPE.HEAL, M.ExAttack, M.Skill, M.Mutate, M.MoveToTarget, M.Heal, M.AttackNear, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.WEAK, BATTLE_TYPE.EXPLOSION, M.ExAttack, M.Skill, M.Mutate, M.MoveToTarget, M.Explosion, M.MoveWeak, M.Wait),
		Row(eCharaType.ENEMY, MOVE_TYPE.STOP, BATTLE_TYPE.EXPLOSION, M.ExAttack, M.Skill, M.Mutate, M.MoveToTarget, M.Explosion, M.Wait),
	};

	private static sBehaviorMode Row(eCharaType c, MOVE_TYPE m, BATTLE_TYPE b, params eBehaviorMode[] modes) {
		return new sBehaviorMode(c, m, b, modes);
	}

	// Flag masks: each enum value is its bit.
	public static bool GetAttackFlag(long flag, ATTACK_FLAG f) { return (flag & (long)f) != 0; }
	public static long AddAttackFlag(long flag, ATTACK_FLAG f) { return flag | (long)f; }
	public static bool GetEffectFlag(long flag, EFFECT_FLAG f) { return (flag & (long)f) != 0; }
	public static bool GetActionFlag(long flag, ACTION_FLAG f) { return (flag & (long)f) != 0; }
	public static bool GetWeakFlag(long flag, WEAK_FLAG f) { return (flag & (long)f) != 0; }
	// A job mask has bit (1 << job) for each job it names (like PlayerManager.FieldJobType).
	public static bool GetJobFlag(long flag, JOB_TYPE job) { return (flag & (1L << (int)job)) != 0; }

	// A job's mana colour; ELEMENT_TYPE lists the colours in JOB_TYPE's order.
	public static ELEMENT_TYPE GetJobMana(JOB_TYPE job) {
		return (job < JOB_TYPE.WARRIOR || job >= JOB_TYPE.MAX) ? ELEMENT_TYPE.ALL : (ELEMENT_TYPE)(int)job;
	}

	// Lasting ("locked") skills: hits on the caster are taken without cutting the skill short.
	public static bool isSkillLockType(SKILL_TYPE type) {
		switch (type) {
		case SKILL_TYPE.LOCKED_SUPPORT:
		case SKILL_TYPE.LOCKED_CURSE:
		case SKILL_TYPE.LOCKED_HEAL:
		case SKILL_TYPE.LOCKED_MAGNET:
		case SKILL_TYPE.LOCKED_TARGET_CURSE:
			return true;
		}
		return false;
	}
}
