using UnityEngine;
using Xunit;

// A quest's battle from the game's start: map, quest, party check, "Battle"; the fighters fight it out on auto at
// fast speed, the win goes to the server (battleResult) and the game changes to the scene the code picks; the win
// moves a mission.
public class BattleRunTests
{
	[Fact]
	public void AQuestsBattleRunsToItsResultAndGoesOn()
	{
		using var run = new GameRun();
		int money = run.Server.User.Money;
		BattleScreen.Enter(run);
		// the fighters are on the field once the countdown is over
		Assert.NotNull(Commands.Find("Chara_0"));
		Assert.False(DataManager.battle.autoBattle);
		HomeScreen.Tap("Btn_Auto");
		Assert.True(DataManager.battle.autoBattle);
		HomeScreen.Tap("Btn_Fast");
		Assert.NotEqual(1f, Time.timeScale);

		// the win is reported: the server adds the battle's gold (and the quest's reward), the result panel shows it
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 6000), "no result");
		Assert.Equal("WIN", HomeScreen.Label("_txtTitle"));
		Assert.Equal(2, DataManager.battle.waveMax);	// both waves beaten, one by one
		Assert.Equal(2, DataManager.battle._BattleWave.Value);
		Assert.Null(run.Server.User.Battle);
		int gold = int.Parse(HomeScreen.Label("_txtGold").Substring("GOLD +".Length));
		Assert.True(gold > 0 && run.Server.User.Money >= money + gold);

		// the first quest's story goes on in its ending drama
		HomeScreen.Tap("Btn_ResultNext");
		HomeScreen.Reaches("Event");
		Assert.Equal(1f, Time.timeScale);

		// back home, the mission list shows the battle's two treasure chests counted toward Treasure Hunter
		Assert.True(GameRun.Frames(() => Commands.Find("_text") is GameObject t && t.GetComponent<UILabel>().text != ""));
		HomeScreen.Tap("Btn_Next");
		HomeScreen.Reaches("Map");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_Missions") != null));
		HomeScreen.Tap("Btn_Missions");
		Assert.Contains("label Name: Treasure Hunter\n  label Text: Find 4 treasure chests in quests.\n  label Progress: 2/4", Commands.Screen());
	}
}
