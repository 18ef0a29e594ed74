using Xunit;

// A transformation (CharaBehavior.setMutate, as a hit on an enemy with the Mutate ability starts it) copies its source
// once past half of its second; when the source falls just before that, the transformation stops and the battle goes
// on without a fault.
public class BattleMutateTests
{
	[Fact]
	public void ATransformationWhoseSourceFallsStops()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior en = SkillBattle.Enemy(0), pl = SkillBattle.Player(1);
		en.setMutate(pl, 1f, 1f, 1f, 1f);
		SkillBattle.Step(() => false, 15);	// half a second: the copy would come on the next frame
		pl._param.hp = 1;
		CharaBehavior.AttackOther(eDamageType.Force, pl, 100, 0f, 0);
		Assert.False(pl.IsAlive());
		SkillBattle.Step(() => false, 30);
		b.NoFault();
		Assert.False(en.isMutating());
		Assert.True(en.IsAlive());
	}

	// A continue turns a transformed enemy back (EnemyManager.ContinueEnemy, as the battle calls it after a lost battle's
	// continue) with the HP that it had when it transformed, not its max.
	[Fact]
	public void AContinueTurnsATransformedEnemyBackWithItsHp()
	{
		using var run = new GameRun();
		using var b = new SkillBattle(run);
		CharaBehavior en = SkillBattle.Enemy(0), pl = SkillBattle.Player(1);
		en._param.hp = 400000;
		en.setMutate(pl, 1f, 1f, 1f, 1f);
		Assert.True(SkillBattle.Step(() => en.isMutated(), 30), "the enemy did not transform");
		EnemyManager.Get().ContinueEnemy();
		b.NoFault();
		Assert.False(en.isMutated());
		Assert.Equal(400000, en._param.hp);
	}
}
