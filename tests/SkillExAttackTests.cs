using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A boss's extra attacks (bhExAttack): from the patterns of its master data (bossinfo), it runs only those whose HP
// range holds its HP now, and the pattern's boss skills hit the players.
public class SkillExAttackTests
{
	[Fact]
	public void ExtraAttacksPickTheBossPatternForItsHp()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior en = SkillBattle.Enemy(0), pl = SkillBattle.Player(0);
		int[] ids = DataManager.chara.get(201).pattern;	// the Red Dragon: 100-50 %, then 50-0 %
		var late = new List<BattleBossPattern> { DataManager.bossparameter.getBossPattern(ids[1]) };
		en._param.setListPattern(late);
		en._param.skillAtk = 10000;
		en.transform.position = pl.transform.position + new Vector3(-1f, 0, 0);
		bool ex = false;
		SkillBattle.OnFrame = () => ex |= en.GetBehaviorMode() == eBehaviorMode.ExAttack;
		SkillBattle.Step(() => ex, 300);
		Assert.False(ex, "a pattern for 50 % HP or less ran at full HP");

		int ph = SkillBattle.Hp(eCharaType.PLAYER);
		en._param.hp = en._param.hpMax * 2 / 5;
		Assert.True(SkillBattle.Step(() => ex, 300), "no extra attack at 40 % HP");
		Assert.True(SkillBattle.Step(() => en.GetBehaviorMode() != eBehaviorMode.ExAttack, 600));
		Assert.True(ph - SkillBattle.Hp(eCharaType.PLAYER) >= 10000, "the pattern's skills dealt " + (ph - SkillBattle.Hp(eCharaType.PLAYER)));
		b.NoFault();
	}

	// A boss command (PCOMMAND) moves the boss as its digit-coded params say: 10|10|00 a move of 1.0 s, 22|15|00 x by 1.5,
	// 01|00|00 saves the position, and 31|00|00 (homing) with no target list goes back to the saved one.
	[Fact]
	public void BossCommandsMoveTheBoss()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior en = SkillBattle.Enemy(0);
		en.transform.position = GroundManager.GetPos(1, 1);
		float x = en.transform.position.x;
		Assert.True(b.Fire(en, SKILL_TYPE.PCOMMAND, 10000, 101000, 221500, 10000));
		Assert.Equal(x + 1.5f, en.transform.position.x, 1);
		Assert.True(b.Fire(en, SKILL_TYPE.PCOMMAND, 10000, 221500));
		Assert.True(b.Fire(en, SKILL_TYPE.PCOMMAND, 10000, 310000));
		Assert.Equal(x, en.transform.position.x, 0.1);
	}
}
