using UnityEngine;
using Xunit;

// A quest's battle as a user reaches it in the tests: map, the quest's place, the quest, helper, party check, "Battle".
public static class BattleScreen
{
	public static BattleManager Manager => BattleManager.Get();

	// Starts the game, enters quest questId (its area and place must be open) with the helper row named and returns once
	// the countdown is over.
	public static void Enter(GameRun run, int questId = 1, string helper = "Btn_NoHelper")
	{
		HomeScreen.Start(run);
		QuestDigest quest = DataManager.quest.findDigest(questId);
		HomeScreen.Tap(string.Format("AreaIcon_{0:D4}", quest.area_id));
		HomeScreen.Tap(string.Format("Place_{0:D4}", quest.place_id));
		int i = System.Array.FindIndex(DataManager.map.getAreaInfo(quest.area_id).getPlace(quest.place_id).getQuests(), id => id.quest_id == questId);
		string icon = null;
		for (int p = 0; p < 100 && icon == null; p++)
			if (Commands.Find(string.Format("{0:D2}_QuestIcon_{1:D4}", p, i)) != null) icon = string.Format("{0:D2}_QuestIcon_{1:D4}", p, i);
		Assert.NotNull(icon);
		HomeScreen.Tap(icon);
		Assert.True(GameRun.Frames(() => Commands.Find(helper) != null), "no helper " + helper);
		HomeScreen.Tap(helper);
		HomeScreen.Tap("Btn_PartyStart");
		HomeScreen.Reaches("Battle");
		Assert.True(GameRun.Frames(() => Manager != null && Manager.GetBattleSequence() == BattleManager.eBattleSeq.Battle), "the battle did not start");
	}

	public static void Tap(string name) => HomeScreen.Tap(name);
	public static string Label(string name) => HomeScreen.Label(name);
}
