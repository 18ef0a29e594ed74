using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ItemRecoverTests
{
	readonly ITestOutputHelper _out;
	public ItemRecoverTests(ITestOutputHelper o) { _out = o; }

	[Fact]
	public void Explore()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 0;
		run.Start();
		EngineDriver.Step(60);
		_out.WriteLine(Commands.Run("tap AreaIcon_0001"));
		EngineDriver.Step(30);
		_out.WriteLine(Commands.Run("tap Place_0001"));
		EngineDriver.Step(30);
		_out.WriteLine(Commands.Run("tap 00_QuestIcon_0000"));
		EngineDriver.Step(30);
		_out.WriteLine(Commands.Screen());
		_out.WriteLine(Commands.Run("tap Btn_PartyStart"));
		EngineDriver.Step(60);
		_out.WriteLine(Commands.Screen());
		_out.WriteLine(Commands.Run("tap RecoverItem_1"));
		EngineDriver.Step(30);
		_out.WriteLine(Commands.Screen());
		_out.WriteLine(Commands.Run("tap Btn_OK"));
		GameRun.Frames(() => EngineDriver.CurrentScene == "Battle");
		_out.WriteLine(EngineDriver.CurrentScene + " " + run.Server.User.Item(1) + " " + run.Server.User.Player["staminaNow"]);
	}
}
