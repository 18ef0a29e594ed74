using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ItemListTests
{
	readonly ITestOutputHelper _out;
	public ItemListTests(ITestOutputHelper o) { _out = o; }

	[Fact]
	public void Explore()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 5;
		run.Start();
		EngineDriver.Step(60);
		_out.WriteLine(Commands.Screen());
		_out.WriteLine(Commands.Run("tap Btn_Menu_5"));
		GameRun.Frames(() => EngineDriver.CurrentScene == "Option");
		EngineDriver.Step(30);
		_out.WriteLine(Commands.Screen());
		_out.WriteLine(Commands.Run("tap ItemListItem_001"));
		EngineDriver.Step(30);
		_out.WriteLine(Commands.Screen());
	}
}
