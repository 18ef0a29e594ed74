using Xunit;

// The helper select between a quest and its party check: the helper chosen fights in the battle beside the party.
public class PartyHelperTests
{
	[Fact]
	public void TheChosenHelperFights()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run, 1, "Helper_2003");	// Garo Lv.8, not a friend
		CharaBehavior helper = BattleScreen.Manager.GetMemberList(eCharaType.PLAYER).Find(c => c._param.isHelper);
		Assert.Equal(4, helper._param.cid);
		Assert.Equal(8, helper._param.lv);
	}
}
