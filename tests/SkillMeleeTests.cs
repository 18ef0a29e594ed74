using UnityEngine;
using Xunit;

// Melee skills: a player's hits the enemies (by the skill's attack, far above a normal hit) and not its own side;
// an enemy's hits the players.
public class SkillMeleeTests
{
	[Fact]
	public void MeleeSkillsHitTheOpposingSide()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		var cases = new (SKILL_TYPE t, float[] p)[] {
			(SKILL_TYPE.ATTACK_NORMAL, new float[] { 0, 1, 0, 0 }),
			(SKILL_TYPE.ATTACK_REPEAT, new float[] { 0, 1, 2, 0 }),
			(SKILL_TYPE.ATTACK_DASH, new float[] { 0, 1, 2, 0 }),
			(SKILL_TYPE.ATTACK_AREA, new float[] { 0, 1, 20, 0 }),
			(SKILL_TYPE.ATTACK_ALL, new float[] { 0, 1, 0, 0 }),
			(SKILL_TYPE.ATTACK_FRONT, new float[] { 0, 1, 20, 0 }),
			(SKILL_TYPE.ATTACK_CURSE, new float[] { 0, 1, 1, 3 }),
			(SKILL_TYPE.DAMAGED_ATTACK, new float[] { 0, 0.01f, 20, 0.001f }),	// a rate of its max HP, and a little to itself
			(SKILL_TYPE.KNUCKLE_RUSH, new float[] { 0, 1, 0.1f, 3, 2, 1 }),
			(SKILL_TYPE.ARMOR_BREAK, new float[] { 0, 1, 2, 3 }),
			(SKILL_TYPE.ATTACK_HIGHJUMP, new float[] { 0, 1, 2, 0 }),
			(SKILL_TYPE.ATTACK_THROW, new float[] { 0, 1, 2, 0 }),
		};
		foreach (var (t, p) in cases) {
			CharaBehavior pl = SkillBattle.Player(0), en = SkillBattle.Enemy(0);
			en.transform.position = pl.transform.position + new Vector3(-1f, 0, 0);
			int eh = SkillBattle.Hp(eCharaType.ENEMY), ph = SkillBattle.Hp(eCharaType.PLAYER);
			Assert.True(b.Fire(pl, t, 10000, p), t + " did not run");
			Assert.True(eh - SkillBattle.Hp(eCharaType.ENEMY) >= 5000, t + " dealt " + (eh - SkillBattle.Hp(eCharaType.ENEMY)));
			Assert.True(ph - SkillBattle.Hp(eCharaType.PLAYER) < 2000, t + " hit its own side");
		}
		// an enemy's skill hits the players
		int php = SkillBattle.Hp(eCharaType.PLAYER), ehp = SkillBattle.Hp(eCharaType.ENEMY);
		Assert.True(b.Fire(SkillBattle.Enemy(0), SKILL_TYPE.ATTACK_ALL, 10000, 0, 1, 0, 0));
		Assert.True(php - SkillBattle.Hp(eCharaType.PLAYER) >= 5000 && ehp - SkillBattle.Hp(eCharaType.ENEMY) < 2000);
	}
}
