using System.Linq;
using UnityEngine;
using Xunit;

// Field skills: a wall stands ahead for its time, a trap burns whoever stands on its cell, an enemy's summon brings
// enemies onto the cells it marks, the magnet pulls the opponents toward the caster for its time.
public class SkillFieldTests
{
	[Fact]
	public void WallsTrapsSummonsAndTheMagnetWorkOnTheField()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior pl = SkillBattle.Player(0), en = SkillBattle.Enemy(0);

		Assert.True(b.Fire(pl, SKILL_TYPE.CREATE_WALL, 10000, 0, 0, 2));
		Assert.Single(Object.FindObjectsOfType<ObjectWall>());
		Assert.True(SkillBattle.Step(() => Object.FindObjectsOfType<ObjectWall>().Length == 0, 300), "the wall stays");

		// the trap lies one cell ahead and burns each second for skillparam2 s, then goes
		en.transform.position = GroundManager.GetPos(pl.GroundX() - 1, pl.GroundZ());
		int hp = en._param.hp;
		Assert.True(b.Fire(pl, SKILL_TYPE.CREATE_TRAP, 10000, 0, 1, 3));
		Assert.Single(Object.FindObjectsOfType<ObjectTrap>());
		Assert.True(SkillBattle.Step(() => Object.FindObjectsOfType<ObjectTrap>().Length == 0, 300), "the trap stays");
		Assert.True(hp - en._param.hp >= 10000);

		// an enemy summons two of enemy 101, one on each cell its grid mask marks (cells 0 and 2)
		int n = SkillBattle.Foes(eCharaType.ENEMY).Count;
		Assert.True(b.Fire(en, SKILL_TYPE.SUMMON, 10000, 0, 101, 1 + 4));
		en._param.atvSkillID = -1;	// no second summon on its skill timer
		SkillBattle.Step(() => false, 30);
		Assert.Equal(n + 2, SkillBattle.Foes(eCharaType.ENEMY).Count);

		// the magnet pulls the opponents in for skillparam1 s (its pull moves a fighter only if it can walk: a crawl here)
		SkillBattle.Foes(eCharaType.ENEMY).ForEach(c => c._param.moveSpeed = 0.001f);
		float far = SkillBattle.Foes(eCharaType.ENEMY).Sum(c => Mathf.Abs(c.transform.position.x - pl.transform.position.x));
		Assert.True(b.Fire(pl, SKILL_TYPE.LOCKED_MAGNET, 10000, 0, 2, 3, 0, 5));	// 2 s, pull 3 a second, the 5 nearest
		Assert.True(SkillBattle.Foes(eCharaType.ENEMY).Sum(c => Mathf.Abs(c.transform.position.x - pl.transform.position.x)) < far - 1f);
		b.NoFault();
	}
}
