using System;
using System.Collections.Generic;
using Xunit;
using static GameRun;

// Friends through DataAccessor against the server stand-in (user 1001 with friend 2001; 2002 and 2003 offered friendship).
public class DataFriendTests
{
	static int[] Uids(FriendInfo[] l) => Array.ConvertAll(l, f => f.uid);

	[Fact]
	public void OffersAreAcceptedOrTurnedDown()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(acc.friendOfferedCount));
		Assert.Equal(2, DataManager.user.offeredCount.cnt);
		Assert.Equal(DP_RESULT.OK, Call(acc.getFriendOfferedList));
		Assert.Equal(new[] { 2002, 2003 }, Uids(DataManager.user.offeredList));

		// The reply merges every friend (OVERRIDE): all of them stay, not only the first.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.friendCommand(cb, FRIEND_OPERATION.ACCEPT, 2002)));
		Assert.Equal(new[] { 2001, 2002 }, Uids(DataManager.user.friendList));
		Assert.Equal(2, DataManager.user.player.friendCnt);
		Assert.Equal(new[] { 2003 }, Uids(DataManager.user.offeredList));

		Assert.Equal(DP_RESULT.OK, Call(cb => acc.friendRemoveOffer(cb, new[] { 2003 })));
		Assert.Empty(DataManager.user.offeredList);
		Assert.Equal(0, DataManager.user.offeredCount.cnt);
	}

	[Fact]
	public void ListIsCachedThenReleaseAndOffer()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		run.Server.User.Friends.Add(((List<object>)run.Server.Social["players"])[0]);	// 2002 becomes a friend on the server
		// The list from the login is still valid: answered at once, nothing is sent.
		GameRun.Cached(acc.getFriendList);
		Assert.Equal(new[] { 2001 }, Uids(DataManager.user.friendList));
		DataManager.user.FriendListExpire = 0;
		Assert.Equal(DP_RESULT.OK, Call(acc.getFriendList));
		Assert.Equal(new[] { 2001, 2002 }, Uids(DataManager.user.friendList));

		Assert.Equal(DP_RESULT.OK, Call(cb => acc.friendCommand(cb, FRIEND_OPERATION.RELEASE, 2001)));
		Assert.Equal(new[] { 2002 }, Uids(DataManager.user.friendList));
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.friendOfferAfterBattle(cb, 2001)));
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.friendCommand(cb, FRIEND_OPERATION.OFFER, 2003)));
		Assert.Equal(new object[] { 2001, 2003 }, ((List<object>)run.Server.Social["offers"]).ToArray());
	}

	// Without a count, a second look at the offered list uses the cache (the count was read before its null check).
	[Fact]
	public void OfferedListIsCachedWithoutACount()
	{
		using var run = new GameRun();
		run.Start();
		Assert.Equal(DP_RESULT.OK, Call(DataManager.accessor.getFriendOfferedList));
		GameRun.Cached(DataManager.accessor.getFriendOfferedList);
	}

	[Fact]
	public void SearchFindsUsersByIdOnly()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		var found = GameRun.Wait<(DP_RESULT res, FriendInfo info)>(cb => acc.searchFriend((r, f) => cb((r, f)), "2003"));
		Assert.Equal(DP_RESULT.OK, found.res);
		Assert.Equal(2003, found.info.uid);
		Assert.False(found.info.isFriend);
		var unknown = GameRun.Wait<(DP_RESULT res, FriendInfo info)>(cb => acc.searchFriend((r, f) => cb((r, f)), "999999"));
		Assert.Equal(DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID, unknown.res);
		Assert.Null(unknown.info);
		// A network failure is not a missing user.
		run.Server.Stop();
		var down = GameRun.Wait<(DP_RESULT res, FriendInfo info)>(cb => acc.searchFriend((r, f) => cb((r, f)), "2003"));
		Assert.Equal(DP_RESULT.ERR_NETWORK, down.res);
	}
}
