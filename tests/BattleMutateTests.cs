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
}
