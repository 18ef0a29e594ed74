using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The card detail: from the party, the member's supporter (SupporterInfoController) and its detail window
// (SupporterDetailController); the same detail from the supporter screen.
public class PartyCardInfoTests
{
	[Fact]
	public void TheDetailShowsTheSupporterAndItsAbility()
	{
		using var run = new GameRun();
		PartyScreen.AddCard(run, 100, 6, 45);		// Ren, the Hero's supporter: another job, the same home
		run.Server.User.Deck["supMainForm0"] = new List<object> { 100, -1, -1, -1 };
		run.Start();
		PartyScreen.Open();

		PartyScreen.Tap("Info_1");
		var info = Object.FindObjectsOfType<SupporterInfoController>().FirstOrDefault();
		Assert.Equal("Ren", info._txtCharaName.text);
		Assert.Equal("Lv. 45", info._txtLv.text);
		Assert.Equal("未发动同职业加成", info._nonActiveAbiInfo.text);	// its job ability needs the Hero's job
		PartyScreen.Tap("Btn_SupporterDetail");
		var detail = Object.FindObjectsOfType<SupporterDetailController>().FirstOrDefault();
		Assert.True(detail.IsWindowOpen());
		Assert.Equal("Capital", detail._labelHome.text);
		Assert.Equal("所属BONUS发动中", detail._labelHomeBonus.text);
		float atk, hp;
		PartyManager.GetSupParaUpRate(DataManager.user.player.GetCardInfoByIndex(100), true, out atk, out hp);
		Assert.Equal("+" + (int)atk + "%", detail._labelAtk.text);
		PartyScreen.Tap("Btn_SupporterDetail");		// a second tap closes it
		Assert.False(detail.IsWindowOpen());
		PartyScreen.Tap("Btn_Exit");
		Assert.NotNull(Commands.Find("PartySlot_0"));

		PartyScreen.Tap("Supporter_1");
		PartyScreen.Tap("Info_1");
		PartyScreen.Tap("Btn_Exit");
		EngineDriver.Step(30);
		Assert.NotNull(Commands.Find("SupporterBase"));
	}
}
