using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the host starts it, against a new game server stand-in on a loopback port and a new device
// (documents folder). The engine is one per process, so the tests run one at a time.
public sealed class GameRun : IDisposable
{
	public readonly GameServer.Server Server;

	// newUser: the server's user has not played the tutorial.
	public GameRun(bool newUser = false)
	{
		Server = new GameServer.Server(newUser: newUser);
		int port = GameServer.Server.FreePort();
		Server.Start(port);
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "server.ini"), "host=http://127.0.0.1:" + port + "\n");
		Environment.SetEnvironmentVariable("GAME_SERVER_INI", Path.Combine(dir, "server.ini"));
		EngineDriver.LogToConsole = Environment.GetEnvironmentVariable("GAME_TEST_LOG") == "1";
		EngineDriver.Reset();
		EngineDriver.DocumentsPath = dir;
		Scenes.Register();
	}

	// Loads the first scene and runs frames until the game has changed to the sequence named.
	public void Start(string until = "Map")
	{
		EngineDriver.LoadScene(Scenes.First);
		Assert.True(Frames(() => EngineDriver.CurrentScene == until), "the game did not reach " + until);
	}

	// Runs frames until done() holds: at least max frames (100 s of game time) and 10 s of real time, for the
	// worker threads that the game hands its work to.
	public static bool Frames(Func<bool> done, int max = 3000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; !done(); i++)
		{
			if (i >= max && clock.ElapsedMilliseconds > 10000) return false;
			EngineDriver.Step(1);
			if (i >= max) System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	// Waits for a DataAccessor call's answer.
	public static T Wait<T>(Action<Action<T>> call)
	{
		bool got = false;
		T res = default;
		call(r => { res = r; got = true; });
		Assert.True(Frames(() => got), "no answer");
		return res;
	}

	public static DP_RESULT Call(Action<Action<DP_RESULT>> call) => Wait(call);

	// A dictionary of the server stand-in's data from keys and values in turn.
	public static Dictionary<string, object> D(params object[] kv)
	{
		var d = new Dictionary<string, object>();
		for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
		return d;
	}

	// Asserts that a DataAccessor call is answered at once from its cache: nothing is sent.
	public static void Cached(Action<Action<DP_RESULT>> call)
	{
		DP_RESULT res = DP_RESULT.OK;
		call(r => res = r);
		Assert.Equal(DP_RESULT.ERR_API_NOT_MODIFIED, res);
	}

	public void Dispose()
	{
		EngineDriver.Reset();
		Server.Stop();
	}
}
