using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The damage-area zone (BtEffect_DamageLine) as a boss's skill of that type starts it (bhSkillUtil.Exec_DAMAGE_AREA):
// it opens in front of the boss, grows over a second, hits the players inside it each gap and goes after its time.
public class BattleUiDamageAreaTests
{
	[Fact]
	public void ABossesZoneHitsThePlayersInIt()
	{
		using var run = new GameRun();
		// the dragon's first skill: a zone 9.9 by 9.9 (times its size), 1.5 ahead, hitting every 0.5 s for 3 s, hard
		var skill = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)run.Server.Master.Tables["bossinfo"]["bossinfo"])["skill"])[0];
		skill["skillid0"] = (int)SKILL_TYPE.DAMAGE_AREA;
		skill["skillparam0"] = 100.0; skill["skillparam1"] = 0.5; skill["skillparam2"] = 999915; skill["skillparam3"] = 0; skill["skillparam4"] = 3.0;
		BattleScreen.Enter(run, 4);
		BattleScreen.Tap("Btn_Auto");

		BtEffect_DamageLine zone = null;
		Assert.True(GameRun.Frames(() => (zone = Object.FindObjectsOfType<BtEffect_DamageLine>().FirstOrDefault()) != null, 9000), "no zone");
		Assert.StartsWith("Enemy_", zone.transform.parent.name);
		Assert.Equal(new Vector3(1.5f, -0.3f, 0f), zone.transform.localPosition);
		Assert.True(zone.transform.localScale.x < 0.1f);
		List<CharaBehavior> players = BattleScreen.Manager.GetMemberList(eCharaType.PLAYER);
		Assert.All(players, p => Assert.True(p.IsAlive()));

		// its first tick, half a second on, fells the players in it (a hundred times the skill's attack)
		float start = Time.time;
		Assert.True(GameRun.Frames(() => Time.time - start >= 0.6f));
		Assert.Contains(players, p => !p.IsAlive());
		Assert.True(zone.transform.localScale.x > 0.5f);
	}
}
