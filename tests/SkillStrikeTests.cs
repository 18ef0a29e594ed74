using UnityEngine;
using Xunit;

// Air and area strikes: each lands (after its delay) on the enemies it picks and hurts them, not the striker's side.
public class SkillStrikeTests
{
	[Fact]
	public void StrikesLandOnTheEnemies()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		var cases = new (SKILL_TYPE t, float[] p)[] {
			(SKILL_TYPE.SHOOT_BACK, new float[] { 0, 1, 0.2f, 1 }),
			(SKILL_TYPE.SHOOT_RANDOM, new float[] { 0, 1, 0.2f, 2 }),
			(SKILL_TYPE.SHOOT_FRONT, new float[] { 0, 1, 3, 0 }),
			(SKILL_TYPE.SNIPE_AREA, new float[] { 0, 1, (1 << 18) - 1, 0, 0 }),	// every cell of the 6×3 field
			(SKILL_TYPE.SHOOT_TARGET, new float[] { 0, 1, 0 }),
			(SKILL_TYPE.FALL_AREA, new float[] { 0, 1, 2, 3 }),
			(SKILL_TYPE.ATTACK_BREATH, new float[] { 0, 1, 0, 1, 2 }),	// down the second column ahead
			(SKILL_TYPE.DAMAGE_AREA, new float[] { 1, 0.5f, 202030, 0, 3 }),	// a 2×2 damage zone 3 ahead, a hit each 0.5 s for 3 s
		};
		foreach (var (t, p) in cases) {
			CharaBehavior pl = SkillBattle.Player(0), en = SkillBattle.Enemy(0);
			en.transform.position = pl.transform.position + new Vector3(-3f, 0, 0);
			int eh = SkillBattle.Hp(eCharaType.ENEMY), ph = SkillBattle.Hp(eCharaType.PLAYER);
			Assert.True(b.Fire(pl, t, 10000, p), t + " did not run");
			SkillBattle.Step(() => false, 120);
			b.NoFault();
			Assert.True(eh - SkillBattle.Hp(eCharaType.ENEMY) >= 5000, t + " dealt " + (eh - SkillBattle.Hp(eCharaType.ENEMY)));
			Assert.True(ph - SkillBattle.Hp(eCharaType.PLAYER) < 2000, t + " hit its own side");
		}
	}
}
