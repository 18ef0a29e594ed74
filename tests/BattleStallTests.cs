using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Quest 5's wave (enemies side by side in lanes 0 and 1, and lane 2) in quest 1's battle: on auto the lane-0 enemy
// walks past the busy warriors and stops by the healer, out of every player's close reach; the idle warriors must
// still go for it (bhMoveToEnemy, within the auto job range) and the battle is won.
public class BattleStallTests
{
	[Fact]
	public void EnemiesSideBySideAreAllBeatenOnAuto()
	{
		using var run = new GameRun();
		var battles = run.Server.Master.Battles;
		((Dictionary<string, object>)battles["1"])["eneset"] = ((Dictionary<string, object>)battles["5"])["eneset"];
		BattleScreen.Enter(run);
		HomeScreen.Tap("Btn_Auto");
		HomeScreen.Tap("Btn_Fast");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 3000), "the last enemy is never fought");
		Assert.Equal("WIN", HomeScreen.Label("_txtTitle"));
	}

	// Quest 4 on auto: the dragon boss walks in and fights the party (its patterns only with an opponent within its
	// reach, so it walks and strikes meanwhile), and the battle ends one way or the other.
	[Fact]
	public void TheBossBattleEndsOnAuto()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run, 4);
		HomeScreen.Tap("Btn_Auto");
		HomeScreen.Tap("Btn_Fast");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null || Commands.Find("Btn_Continue") != null, 3000), "the boss battle never ends");
		Assert.Contains(HomeScreen.Label("_txtTitle"), new[] { "WIN", "LOSE" });
	}
}
