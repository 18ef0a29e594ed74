using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A lost battle: the party falls to too strong enemies; a continue (battleContinue) brings the party back whole with a
// new skill chain and the enemies on again from the field's edge with the HP they had; a give-up sends the loss to the
// server and leaves the battle.
public class BattleLossTests
{
	[Fact]
	public void AFallenPartyContinuesOrGivesUp()
	{
		using var run = new GameRun();
		foreach (Dictionary<string, object> wave in (List<object>)((Dictionary<string, object>)run.Server.Master.Battles["1"])["eneset"])
			foreach (Dictionary<string, object> e in (List<object>)wave["enemy"]) { e["attack"] = 5000; e["hp"] = 90000; }
		BattleScreen.Enter(run);
		BattleManager bm = BattleScreen.Manager;
		// a skill starts a chain before the fall
		for (int i = 0; i < 9; i++) InterfaceManager.Get().GetManaGagePanel().ProduceMana(ELEMENT_TYPE.ALL);
		BattleScreen.Tap("Btn_Skill");
		Assert.Equal(1, PlayerManager.Get().GetSkillChainNum());
		BattleScreen.Tap("Btn_Auto");
		BattleScreen.Tap("Btn_Fast");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_Continue") != null, 8000), "the party did not fall");
		Assert.Equal(BattleManager.eBattleSeq.ResultLose, bm.GetBattleSequence());
		Assert.Equal("LOSE", BattleScreen.Label("_txtTitle"));

		// the continue is paid on the server; the party stands again at full HP, the enemies go back off the field
		var enemyHp = new Dictionary<CharaBehavior, int>();
		foreach (CharaBehavior e in bm.GetMemberList(eCharaType.ENEMY, false, false, true, false)) enemyHp[e] = e._param.hp;
		int medals = DataManager.user.player.item[3], stones = DataManager.user.player.soulStone;
		BattleScreen.Tap("Btn_Continue");
		Assert.True(GameRun.Frames(() => bm.GetBattleSequence() == BattleManager.eBattleSeq.Battle));
		Assert.True(DataManager.user.player.item[3] + DataManager.user.player.soulStone < medals + stones);
		Assert.Equal(1, bm.GetContinueCount());
		Assert.Equal(0, PlayerManager.Get().GetSkillChainNum());
		Assert.Equal(2f, Time.timeScale);	// the fast speed chosen before the fall
		List<CharaBehavior> party = bm.GetMemberList(eCharaType.PLAYER, true, false, false, false);
		Assert.NotEmpty(party);
		Assert.All(party, c => Assert.Equal(c._param.hpMax, c._param.hp));
		// (the enemies keep their HP and come on again from the left edge)
		Assert.All(enemyHp, kv => Assert.Equal(kv.Value, kv.Key._param.hp));

		// the next fall is given up: the loss goes to the server and the game goes back to the map
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_GiveUp") != null, 8000), "the party did not fall again");
		BattleScreen.Tap("Btn_GiveUp");
		Assert.True(GameRun.Frames(() => run.Server.User.Battle == null && Commands.Find("Btn_OK") != null));
		BattleScreen.Tap("Btn_OK");
		HomeScreen.Reaches("Map");
		Assert.Equal(1f, Time.timeScale);
	}
}
