using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The data layer as the game's start drives it: login, master data, sync, and what rests on them.
public class DataLayerTests
{
	[Fact]
	public void StartLogsInAndLoadsTheUserAndTheMasterData()
	{
		using var run = new GameRun();
		run.Start();
		Assert.Equal("Player", DataManager.user.player.name);
		Assert.Equal(run.Server.User.Cards.Count, DataManager.user.player.card.Length);
		Assert.Equal("Hero", DataManager.chara.get(1).name);
		Assert.NotNull(DataManager.skill.get(1));
		Assert.NotNull(DataManager.map.getAreaInfo(1));
		Assert.NotNull(DataManager.quest.findDigest(1));
		// The id that GetUUID returns must match the uuid.txt in this run's own documents folder;
		// Trim drops a trailing newline before the comparison.
		Assert.Equal(File.ReadAllText(Path.Combine(EngineDriver.DocumentsPath, "uuid.txt")).Trim(), DataManager.GetUUID());
	}

	[Fact]
	public void MasterVersionsAreKeptAndANewerWorldVersionIsNotValid()
	{
		using var run = new GameRun();
		run.Start();
		Assert.Equal(1, DataManager.GetLocalMasterVersion("worldinfo"));
		Assert.True(DataManager.MasterDataVersionValid);
		((Dictionary<string, object>)run.Server.Master.Game["version"])["worldinfo"] = 2;
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(cb => DataManager.accessor.startLogin(cb, true)));
		// After a second login reads the new table, the local worldinfo is still 1, which is
		// behind the server's 2, so the flag turns false.
		Assert.False(DataManager.MasterDataVersionValid);
	}

	[Fact]
	public void SyncFollowsTheServersState()
	{
		using var run = new GameRun();
		run.Start();
		run.Server.User.Presents.Add(new Dictionary<string, object> { ["id"] = 99, ["type"] = 0, ["val"] = 100 });
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(DataManager.accessor.refreshTmpData));
		Assert.Equal(run.Server.User.Presents.Count, DataManager.user.player.presentCnt);
		run.Server.User.Player["money"] = 777;
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(DataManager.accessor.updateAllData));
		Assert.Equal(777, DataManager.user.player.money);
	}

	[Fact]
	public void AnErrorReplyReachesTheCallback()
	{
		using var run = new GameRun();
		run.Start();
		run.Server.Session = "another";	// the game's session is no longer known
		// The session error is not thrown; the accessor hands it to the callback as its result,
		// and Wait returns it.
		Assert.Equal(DP_RESULT.ERR_SESSION, GameRun.Wait<DP_RESULT>(DataManager.accessor.updateAllData));
	}

	[Fact]
	public void AHelperUsedIsSavedAndKeptOutOfTheNextList()
	{
		using var run = new GameRun();
		run.Start();
		// helperMaster is set to an empty array before the list is built, and friendList[0] must
		// exist or the index throws.
		DataManager.battle.helperMaster = new FriendInfo[0];
		int used = DataManager.user.friendList[0].uid;
		DataManager.battle.updateHelperList();
		Assert.Contains(DataManager.battle.helper, f => f.uid == used);
		DataManager.battle.useHelper(used);
		var reloaded = new daBattle();	// reads helper.data4 back through NativePlugin and GZip
		// A new daBattle has none of the first one's memory, so leaving the used friend out must
		// come from the saved file.
		reloaded.updateHelperList();
		Assert.DoesNotContain(reloaded.helper, f => f.uid == used);
	}

	[Fact]
	public void PartyManagerListsTheUsersCardsSortedAndFiltered()
	{
		using var run = new GameRun();
		run.Start();
		var party = new PartyManager();
		var byLv = party.GetAllCards(PartyManager.SortType.Lv_High, PartyManager.FilterType.None);
		Assert.Equal(DataManager.user.player.card.Length, byLv.Count);
		// Each neighbouring pair must be non-increasing in lv; with fewer than two cards the loop
		// never runs.
		for (int i = 1; i < byLv.Count; i++) Assert.True(byLv[i - 1]._cardInfo.lv >= byLv[i]._cardInfo.lv);
		Assert.All(party.GetAllCards(PartyManager.SortType.Default, PartyManager.FilterType.CharaOnly), m => Assert.Equal(CardType.Chara, m._cardInfo.type));
		Assert.Single(party.GetAllCards(PartyManager.SortType.Default, PartyManager.FilterType.CharaRein));
	}
}
