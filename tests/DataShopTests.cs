using Xunit;
public class DataShopTests
{
	[Fact]
	public void Probe()
	{
		using var run = new GameRun();
		run.Start();
		Assert.NotNull(DataManager.user.player);
	}
}
