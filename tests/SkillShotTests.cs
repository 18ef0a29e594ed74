using System;
using UnityEngine;
using Xunit;

// Shots: each skill makes its projectile, which flies at the enemy on the shooter's lane, hurts it (not the shooter's
// side) and goes away as its code says (on the hit, off the field or at the end of its life).
public class SkillShotTests
{
	[Fact]
	public void ShotsMakeTheirProjectilesThatHitAndGoAway()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		var cases = new (SKILL_TYPE t, Type shot, float[] p)[] {
			(SKILL_TYPE.SHOOT_NORMAL, typeof(Bullet), new float[] { 0, 1, 0, 0 }),
			(SKILL_TYPE.DAMAGED_SHOOT, typeof(Bullet), new float[] { 0, 0.01f, 0, 0.001f }),	// a rate of its max HP
			(SKILL_TYPE.SHOOT_CURSE, typeof(Bullet), new float[] { 0, 1, 1, 3 }),
			(SKILL_TYPE.SHOOT_REPEAT, typeof(Bullet), new float[] { 0, 1, 0.2f, 2 }),
			(SKILL_TYPE.SHOOT_DOUBLE, typeof(Bullet), new float[] { 0, 1, 0, 0 }),
			(SKILL_TYPE.SHOOT_SPREAD, typeof(SpreadBullet), new float[] { 1, 3, 1, 30, 0, 1 }),
			(SKILL_TYPE.SHOOT_SET, typeof(FloatingBullet), new float[] { 0, 1, 3, 1 }),	// it glides 3 ahead, onto the enemy
			(SKILL_TYPE.SHOOT_LASER, typeof(BulletSpiralLaser), new float[] { 10, 1, 0, 8, 2, 2, 0.05f }),
			(SKILL_TYPE.DUAL_SPIRAL, typeof(BulletSpiralLaser), new float[] { 10, 1, 1, 8, 0.5f, 3, 0.05f }),
			(SKILL_TYPE.BOMB_THROW, typeof(BombThrowCtrl), new float[] { 1, 2, 3, 1, 1 }),
		};
		foreach (var (t, shot, p) in cases) {
			CharaBehavior pl = SkillBattle.Player(1), en = SkillBattle.Enemy(0);
			pl._param.shotSpeed = 8f;
			en.transform.position = pl.transform.position + new Vector3(-3f, 0, 0);
			int eh = SkillBattle.Hp(eCharaType.ENEMY), ph = SkillBattle.Hp(eCharaType.PLAYER), made = 0;
			SkillBattle.OnFrame = () => made = Math.Max(made, UnityEngine.Object.FindObjectsOfType(shot).Length);
			Assert.True(b.Fire(pl, t, 10000, p), t + " did not run");
			Assert.True(SkillBattle.Step(() => UnityEngine.Object.FindObjectsOfType(shot).Length + UnityEngine.Object.FindObjectsOfType<Bullet>().Length == 0, 600), t + "'s shot stays");
			b.NoFault();
			Assert.True(made > 0, t + " made no " + shot.Name);
			Assert.True(eh - SkillBattle.Hp(eCharaType.ENEMY) >= 5000, t + " dealt " + (eh - SkillBattle.Hp(eCharaType.ENEMY)));
			Assert.True(ph - SkillBattle.Hp(eCharaType.PLAYER) < 2000, t + " hit its own side");
		}
		// MAGIC_CIRCLE: a cast sets bits circling the caster (at least one), the next throws them as a ring; a bit that meets
		// an enemy hurts it and vanishes, one that misses vanishes off the field, and the thrown ring's controller with them.
		CharaBehavior c = SkillBattle.Player(1), e = SkillBattle.Enemy(0);
		e.transform.position = c.transform.position + new Vector3(-3f, 0, 0);
		int hp = e._param.hp;
		Func<int> bits = () => UnityEngine.Object.FindObjectsOfType<BitBullet>().Length, ctrls = () => UnityEngine.Object.FindObjectsOfType<BitBulletCtrl>().Length;
		Assert.True(b.Fire(c, SKILL_TYPE.MAGIC_CIRCLE, 10000, 0, 1, 4, 4, 0.5f, 3));
		SkillBattle.Step(() => false, 60);
		Assert.Equal(4, bits());
		Assert.True(b.Fire(c, SKILL_TYPE.MAGIC_CIRCLE, 10000, 0, 1, 0, 4, 0.5f, 3));
		Assert.True(SkillBattle.Step(() => bits() == 1 && ctrls() == 1, 900), "the thrown bits stay");
		Assert.True(hp - e._param.hp >= 5000);
		e.transform.position = new Vector3(e.transform.position.x, 0, c.transform.position.z > 1.5f ? 0f : 3.8f);
		hp = e._param.hp;
		Assert.True(b.Fire(c, SKILL_TYPE.MAGIC_CIRCLE, 10000, 0, 1, 0, 4, 0.5f, 3));
		Assert.True(SkillBattle.Step(() => bits() == 1 && ctrls() == 1, 900), "a bit that missed flies on");
		Assert.True(hp - e._param.hp < 2000);
		b.NoFault();
	}
}
