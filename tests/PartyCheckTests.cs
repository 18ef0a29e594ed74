using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The party check before a quest: it opens at the party made main in the party screen, a flick picks another,
// the warning names the cost, job or rarity limit that blocks a party, and the party chosen fights the battle.
public class PartyCheckTests
{
	// The first quest (after a cancel the place's quests are shown again).
	static void OpenQuest()
	{
		if (Commands.Find("00_QuestIcon_0000") == null)
		{
			Assert.True(GameRun.Frames(() => Commands.Find("AreaIcon_0001") != null));
			PartyScreen.Tap("AreaIcon_0001");
			PartyScreen.Tap("Place_0001");
		}
		PartyScreen.Tap("00_QuestIcon_0000");
		PartyScreen.Tap("Btn_NoHelper");
		Assert.NotNull(Commands.Find("Btn_PartyStart"));
	}

	// A flick over the party (rightwards: the party before, leftwards: the one after).
	static void Flick(float dx)
	{
		UICamera.SetHit(Commands.Find("InfoPanel"));
		FingerGestures.SimulateDrag(new Vector2(400f, 300f), new Vector2(400f + dx, 300f));
		EngineDriver.Step(15);
	}

	static bool CanStart() => Commands.Find("Btn_PartyStart").GetComponent<UIButton>().isEnabled;

	static string Warning() => Commands.Find("_txtTitle") == null ? null : PartyScreen.Label("_txtTitle");

	[Fact]
	public void TheLimitsBlockAPartyAndThePickedPartyFights()
	{
		using var run = new GameRun();
		try { Pick(run); } finally { TalrorixPlugin.PlayerPref = ""; }
	}

	static void Pick(GameRun run)
	{
		PartyScreen.AddCard(run, 100, 6, 45);		// Ren: cost 6, job 3, rarity 4
		var quest = (Dictionary<string, object>)((List<object>)run.Server.Master.Tables["questdigest"]["questdigest"])[0];
		quest["entry_limited"] = new Dictionary<string, object> { ["category"] = 0, ["param"] = new Dictionary<string, object> { ["border"] = 10 } };
		run.Server.User.Deck["mainForm1"] = new List<object> { 100, -1, -1, -1 };
		TalrorixPlugin.PlayerPref = "_p1";		// a signed-in player's key suffix
		run.Start();

		PartyScreen.Open();						// party II made the main party
		PartyScreen.Tap("Btn_SelectParty");
		PartyScreen.Tap("Panel_DrumRoll_01");
		PartyScreen.Tap("Panel_DrumRoll_01");
		PartyScreen.Tap("Btn_SetMainParty");
		PartyScreen.Leave();

		OpenQuest();							// it opens at party II, within the cost
		Assert.Null(Warning());
		Assert.True(CanStart());
		Flick(200f);							// party I: cost 16 over 10
		Assert.Equal("COST上限10的人物", Warning());
		Assert.False(CanStart());
		PartyScreen.Tap("Btn_PartyCancel");
		Assert.NotNull(Commands.Find("00_QuestIcon_0000"));

		QuestDigest digest = DataManager.quest.findDigest(1);
		digest.entry_limited = new LimitBattleData { category = LimitBattleType.job, param = new LimitBattleData.LimitParam { enable_jobs = new[] { 3 } } };
		OpenQuest();
		Flick(200f);
		Assert.Equal("僧侶限定任务", Warning());
		PartyScreen.Tap("Btn_PartyCancel");
		digest.entry_limited = new LimitBattleData { category = LimitBattleType.rarity, param = new LimitBattleData.LimitParam { rarity = 4 } };
		OpenQuest();
		Flick(200f);
		Assert.Equal("SR限定卡片的任务", Warning());
		Flick(-200f);							// back to party II, which meets it
		Assert.Null(Warning());
		PartyScreen.Tap("Btn_PartyStart");
		Assert.Equal(1, PlayerPrefs.GetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref));
		Assert.True(GameRun.Frames(() => BattleScreen.Manager != null && BattleScreen.Manager.GetBattleSequence() == BattleManager.eBattleSeq.Battle));
		Assert.Equal(new[] { 6 }, BattleScreen.Manager.GetMemberList(eCharaType.PLAYER).ConvertAll(c => c._param.cid));	// Ren alone
	}
}
