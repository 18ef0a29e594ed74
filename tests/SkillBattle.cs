using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A quest's battle for the skill tests: the first wave (foes enemies) on the field, every fighter sturdy (HP 1000000) and its normal hit
// weak, each standing where it is (no walk), and a fighter's skill fired as the game fires it: a player's through PlayerManager.ExecSkill (what the skill
// button calls once the mana is paid), an enemy's through RequestSkill (what its skill timer calls). Faults that the
// frame loop logs are gathered and fail the test.
public sealed class SkillBattle : IDisposable
{
	readonly StringWriter _log = new StringWriter();
	readonly TextWriter _out = Console.Out;
	public static BattleManager Bm => BattleManager.Get();

	public SkillBattle(GameRun run, int quest = 1, int foes = 2)
	{
		BattleScreen.Enter(run, quest);
		Assert.True(GameRun.Frames(() => Foes(eCharaType.ENEMY).Count >= foes && Foes(eCharaType.ENEMY).All(e => GroundManager.isInboundX(e.transform.position))), "no enemy came");
		foreach (CharaBehavior c in Bm.GetAllCharaList()) { c._param.hp = c._param.hpMax = 1000000; c._param.inv_hpMax = 1f / 1000000; c._param.normalAtk = 0; c._param.moveSpeed = 0; }
		Console.SetOut(_log);
		EngineDriver.LogToConsole = true;
	}

	public static List<CharaBehavior> Foes(eCharaType t) => Bm.GetMemberList(t);
	public static int Hp(eCharaType t) => Foes(t).Sum(c => c._param.hp);
	public static CharaBehavior Player(int i = 0) => Foes(eCharaType.PLAYER)[i];
	public static CharaBehavior Enemy(int i = 0) => Foes(eCharaType.ENEMY)[i];

	// Fires c's skill of type t with skillparam0.. = p and skillAtk atk; runs until the skill is over (false if it never
	// started or ended within the frames).
	public long Flag;	// the skillflag (ATTACK_FLAG mask) of the next Fire
	public bool Fire(CharaBehavior c, SKILL_TYPE t, int atk, params float[] p)
	{
		Step(() => !c.isSkillAction && c.GetBehaviorMode() != eBehaviorMode.Skill, 300);
		BattleParam bp = c._param;
		bp.atvSkillID = (int)t; bp.skillAtk = atk; bp.skillflag = Flag; Flag = 0; bp.iparam0 = 0;
		float[] v = new float[7];
		p.CopyTo(v, 0);
		bp.skillparam0 = v[0]; bp.skillparam1 = v[1]; bp.skillparam2 = v[2]; bp.skillparam3 = v[3]; bp.skillparam4 = v[4]; bp.skillparam5 = v[5]; bp.skillparam6 = v[6];
		if (c._type == eCharaType.PLAYER) PlayerManager.Get().ExecSkill(c); else c.RequestSkill(1f);
		bool ok = Step(() => c.isSkillAction, 150) && Step(() => !c.isSkillAction && c.GetBehaviorMode() != eBehaviorMode.Skill, 600);
		NoFault();
		return ok;
	}

	// Runs frames until done (at most max); true if done. OnFrame runs after each frame.
	public static Action OnFrame;
	public static bool Step(Func<bool> done, int max)
	{
		for (int i = 0; i < max; i++) { if (done()) return true; EngineDriver.Step(1); OnFrame?.Invoke(); }
		return done();
	}

	public void NoFault()
	{
		string[] l = _log.ToString().Split('\n'); int i = Array.FindIndex(l, x => x.StartsWith("Exception") || x.StartsWith("Error")); string f = i < 0 ? null : string.Join("\n", l.Skip(i).Take(4));
		_log.GetStringBuilder().Clear();
		Assert.True(f == null, f);
	}

	public void Dispose() { OnFrame = null; Console.SetOut(_out); }
}
