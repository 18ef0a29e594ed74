using System.Linq;
using UnityEngine;
using Xunit;

// Heals, supports, shields and additions work on the caster's own side (the one it names: itself, all, the weakest);
// curses set their status on the opposing side.
public class SkillSupportTests
{
	static float Atk(eCharaType t) => SkillBattle.Foes(t).Max(c => c._charaStatus.GetSupportAttack());

	[Fact]
	public void HealsAndSupportsWorkOnTheOwnSide()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior pl = SkillBattle.Player(1), weak = SkillBattle.Player(2);
		foreach (var (t, p, all) in new (SKILL_TYPE, float[], bool)[] {
			(SKILL_TYPE.HEAL_ALL, new float[] { 0, 1 }, true),
			(SKILL_TYPE.HEAL_WEAK, new float[] { 0, 1 }, false),
			(SKILL_TYPE.HEAL_POWER, new float[] { 0, 1, 1.5f, 10 }, true),
			(SKILL_TYPE.REGENERATION_ALL, new float[] { 0, 1, 1, 3 }, true),
			(SKILL_TYPE.LOCKED_HEAL, new float[] { 0, 1, 1, 2 }, true),	// the others, each second for 2 s
			(SKILL_TYPE.SHOOT_HEAL, new float[] { 0, 1, 1, 0, (int)TARGET_TYPE.HP_LOW }, false) }) {	// its hit heals the lowest HP
			foreach (CharaBehavior c in SkillBattle.Foes(eCharaType.PLAYER)) c._param.hp = 500000;
			weak._param.hp = 400000;
			SkillBattle.Enemy(0).transform.position = pl.transform.position + new Vector3(-3f, 0, 0);
			int eh = SkillBattle.Hp(eCharaType.ENEMY);
			Assert.True(b.Fire(pl, t, 10000, p), t + " did not run");
			SkillBattle.Step(() => false, 90);
			b.NoFault();
			Assert.True(weak._param.hp > 400000, t + " did not heal the weakest");
			Assert.True(all == SkillBattle.Foes(eCharaType.PLAYER).Where(c => c != weak && c != pl).All(c => c._param.hp > 500000), t + " healed " + string.Join(",", SkillBattle.Foes(eCharaType.PLAYER).Select(c => c._param.hp)));
			Assert.True(SkillBattle.Hp(eCharaType.ENEMY) <= eh, t + " healed an enemy");
		}
		// supports raise the attack of the side they name (never the enemies'), the shield gives a guard, steel guard is set
		float other = SkillBattle.Player(0)._charaStatus.GetSupportAttack();
		Assert.True(b.Fire(pl, SKILL_TYPE.SUPPORT_OWN, 10000, 0, 3, 1, 10));
		Assert.True(pl._charaStatus.GetSupportAttack() >= 3 * other && SkillBattle.Player(0)._charaStatus.GetSupportAttack() == other);
		Assert.True(b.Fire(pl, SKILL_TYPE.SUPPORT_ALL, 10000, 0, 1.5f, 1, 10));
		Assert.True(SkillBattle.Foes(eCharaType.PLAYER).All(c => c._charaStatus.GetSupportAttack() > 1f) && Atk(eCharaType.ENEMY) == 1f);
		// the locked support raises the others' attack while it runs, not the caster's; the addition gives the own side's
		// hits its flag; the damaged support raises the caster's attack for a poison on itself
		float mid = SkillBattle.Player(0)._charaStatus.GetSupportAttack(), own = pl._charaStatus.GetSupportAttack();
		bool up = false;
		SkillBattle.OnFrame = () => up |= SkillBattle.Player(0)._charaStatus.GetSupportAttack() > mid;
		Assert.True(b.Fire(pl, SKILL_TYPE.LOCKED_SUPPORT, 10000, 0, 3, 1, 2));
		Assert.True(up && pl._charaStatus.GetSupportAttack() == own);
		b.Flag = (long)ATTACK_FLAG.POISON;
		Assert.True(b.Fire(pl, SKILL_TYPE.ADDITION_ALL, 10000, 0, 1.5f, 1, 10));
		Assert.All(SkillBattle.Foes(eCharaType.PLAYER), c => Assert.Equal((long)ATTACK_FLAG.POISON, c._charaStatus.GetSupportFlag()));
		Assert.All(SkillBattle.Foes(eCharaType.ENEMY), c => Assert.Equal(0, c._charaStatus.GetSupportFlag()));
		own = pl._charaStatus.GetSupportAttack();
		Assert.True(b.Fire(pl, SKILL_TYPE.DAMAGED_SUPPORT, 10000, 0, 3, 0, 10));
		Assert.True(pl._charaStatus.GetSupportAttack() > own && pl._charaStatus.isPoison() && !SkillBattle.Player(0)._charaStatus.isPoison());
		pl._param.normalAtk = 100;
		Assert.True(b.Fire(pl, SKILL_TYPE.SHIELD_OWN, 10000, 0, 0.5f, 3));
		Assert.True(pl._charaStatus.GetSupportGuard() > 0);
		bool guard = false;
		SkillBattle.OnFrame = () => guard |= pl._charaStatus.isSteelGuard();
		Assert.True(b.Fire(pl, SKILL_TYPE.STEEL_GUARD, 10000, 0, 1, 2, 3));
		Assert.True(guard && Atk(eCharaType.ENEMY) == 1f);
	}

	[Fact]
	public void CursesSetTheirStatusOnTheEnemies()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior pl = SkillBattle.Player(1);
		CharaStatus es = SkillBattle.Enemy(0)._charaStatus;
		float t0 = -1, t1 = 0;	// the battle time when poison and crackup were first and last seen
		SkillBattle.OnFrame = () => { if (es.isPoison() && es.isCrackup()) { t1 = SkillBattle.Bm.GetBattleTime(); if (t0 < 0) t0 = t1; } };
		b.Flag = (long)ATTACK_FLAG.POISON | (long)ATTACK_FLAG.CRACKUP;
		Assert.True(b.Fire(pl, SKILL_TYPE.LOCKED_CURSE, 10000, 0, 1, 0, 2));
		Assert.All(SkillBattle.Foes(eCharaType.ENEMY), c => Assert.True(c._charaStatus.isPoison()));	// every enemy on the field
		Assert.DoesNotContain(SkillBattle.Foes(eCharaType.PLAYER), c => c._charaStatus.isPoison());
		// the animation (0.5 s) + 1 s makes at least one tick of 4.2 s, not one of the animation's length
		SkillBattle.Step(() => !es.isPoison() && !es.isCrackup(), 400);
		Assert.InRange(t1 - t0, 4f, 4.3f);
		SkillBattle.OnFrame = null;
		b.Flag = (long)ATTACK_FLAG.BLIND;
		Assert.True(b.Fire(pl, SKILL_TYPE.TARGET_CURSE, 10000, 0, (int)TARGET_TYPE.GROUP_ALL, 1, 0, 5));
		SkillBattle.Step(() => false, 10);
		Assert.Contains(SkillBattle.Foes(eCharaType.ENEMY), c => c._charaStatus.isBlind());
		b.Flag = (long)ATTACK_FLAG.SLOW;
		Assert.True(b.Fire(pl, SKILL_TYPE.LOCKED_TARGET_CURSE, 10000, 0, (int)TARGET_TYPE.GROUP_ALL, 1, 2, 5));
		Assert.Contains(SkillBattle.Foes(eCharaType.ENEMY), c => c._charaStatus.isSlow());
		Assert.DoesNotContain(SkillBattle.Foes(eCharaType.PLAYER), c => c._charaStatus.isSlow() || c._charaStatus.isBlind());
		b.NoFault();
	}
}
