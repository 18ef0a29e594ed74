using System.IO;
using UnityEngine;
using Xunit;

// The error window as a common dialog: its button answers it, as a user taps it.
public class HomeDialogTests
{
	[Fact]
	public void TheDeviceIdErrorIsRetriedByTheDialogsButton()
	{
		using var run = new GameRun();
		string uuid = Path.Combine(EngineDriver.DocumentsPath, "uuid.txt");
		Directory.CreateDirectory(uuid);	// the device id can't be written
		EngineDriver.LoadScene(Scenes.First);
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_OK") != null), "no error dialog");
		string screen = Commands.Screen();
		Assert.Contains("label _message: ID_MSG_ACCESS_ERROR", screen);
		Assert.Contains("label Btn_OK: ID_UI_RETRY", screen);
		Assert.False(DataManager.IsEnableUUID());

		Directory.Delete(uuid);
		Assert.Equal("tapped Btn_OK", Commands.Run("tap Btn_OK"));
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Map"), "the retry did not go on");
		Assert.NotNull(DataManager.GetUUID());
		Assert.Null(Commands.Find("Panel_Error"));
	}
}
