using System;
using Xunit;
using static GameRun;

// Profile, tutorial, events, account transfer, world list, ad status and debug calls through DataAccessor against the server stand-in.
public class DataProfileTests
{

	[Fact]
	public void FlagsNamesTutorialAgeAndIncentive()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		var server = run.Server.User.Player;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.updateUserFlag(cb, USER_FLAGS.READ_SHOP_GUIDE)));
		Assert.True(DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_SHOP_GUIDE));
		// The whole flag mask must match on both sides, not only the bit that was just set.
		Assert.Equal(DataManager.user.player.clientFlag, GameServer.UserState.Int(server["clientFlag"]));
		// optionFlag is changed only on the client; updateOptionFlag sends that local value, so
		// the server shows 3 afterwards.
		DataManager.user.player.optionFlag = 3;
		Assert.Equal(DP_RESULT.OK, Call(acc.updateOptionFlag));
		Assert.Equal(3, GameServer.UserState.Int(server["optionFlag"]));

		// "&", "=" and "+" stay in a name.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.playerRename(cb, "A&B", "C=D+E")));
		Assert.Equal("A&B", DataManager.user.player.name);
		Assert.Equal("C=D+E", DataManager.user.player.heroName);
		// Both the tutorial step and the names change in one call.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.proceedTutorialWithName(cb, 102, "Ann", "Bo")));
		Assert.Equal(102, DataManager.user.player.tutorial);
		Assert.Equal("Ann", DataManager.user.player.name);
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.proceedTutorial(cb, 103)));
		// The result of the proceedTutorial call before this line is checked, but its step is not;
		// the skip to 104 is the step that is asserted.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.debugTutorialSkip(cb, 104)));
		Assert.Equal(104, DataManager.user.player.tutorial);

		// The birth year is the current year minus ten and the month is "1", which makes the
		// player 9 or 10 years old.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.setBirthday(cb, (DateTime.UtcNow.Year - 10).ToString(), "1")));
		Assert.True(DataManager.user.purchaseHistory.verified);
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.getIncentive(cb, "review")));
		// The present list is fetched again before the count is read, so the count includes the
		// present that the incentive added.
		Assert.Equal(DP_RESULT.OK, Call(acc.getPresentList));
		Assert.Equal(4, DataManager.user.player.presentCnt);
	}

	[Fact]
	public void BannersCoverAndOpening()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(acc.getEventBanner));
		Assert.Equal(new[] { BannerType.Information, BannerType.Gacha }, Array.ConvertAll(DataManager.gameinfo.banner, b => b.type));	// the ended one is left out
		Assert.Equal(DP_RESULT.OK, Call(acc.updateCoverData));
		Assert.Equal(0, DataManager.cover.point);
		Assert.StartsWith("The statue", DataManager.cover.text);
		// The accessor's name is used as it stands. Its callback gives a result and a drama, which
		// are packed into one tuple.
		var opening = GameRun.Wait<(DP_RESULT res, daDrama drama)>(cb => acc.getCoverOpeninng((r, d) => cb((r, d))));
		Assert.Equal(DP_RESULT.OK, opening.res);
		Assert.True(opening.drama.isExecutable());
		Assert.Equal(2, opening.drama.opening.Length);
	}

	[Fact]
	public void AnAccountMovedNeedsASignInAgain()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		// The account id filled in here is used again below as the target of the transfer.
		Assert.Equal(DP_RESULT.OK, Call(acc.getTransAccount));
		string id = DataManager.user.account.account;
		Assert.False(string.IsNullOrEmpty(id));
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.setTransPassword(cb, "pass1234")));
		// After the password is set, its validity time must lie ahead of the server clock.
		Assert.True(DataManager.user.account.pass_validtime > DataManager.getServerTime());
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.transAccount(cb, id, "pass1234")));
		Assert.True(acc.isNeedRelogin());	// the account moved: sign in again
	}

	[Fact]
	public void WorldListAdStatusAndDebugCalls()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(acc.getWorldList));
		Assert.Equal("1", DataManager.worldArea._worldInfo[0].server_order);
		// This callback carries an int rather than a DP_RESULT, so Wait is used directly instead
		// of Call.
		Assert.Equal(1, GameRun.Wait<int>(acc.CheckADStatus));

		var p = DataManager.user.player;
		int tickets = p.item[7], presents = p.presentList.Length;
		// The query gives type 2, id 7 and val 2, so item 7 goes up by 2.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.debugAddItem(cb, "/dev/debug_user/add_item?type=2&id=7&val=2")));
		Assert.Equal(tickets + 2, DataManager.user.player.item[7]);
		// The query has type 1 and val 3; the test checks only that one more entry is in the
		// present list.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.debugAddItemToPresent(cb, "/dev/debug_user/add_present?type=1&id=0&val=3")));
		Assert.Equal(presents + 1, DataManager.user.player.presentList.Length);
		var quests = GameRun.Wait<(DP_RESULT res, QuestMaster[] list)>(cb => acc.getDebugQuestMaster((r, l) => cb((r, l))));
		Assert.Equal(DP_RESULT.OK, quests.res);
		Assert.Equal("Hero: Let's go.", quests.list[0].drama.dramadata[0][1]);
	}
}
