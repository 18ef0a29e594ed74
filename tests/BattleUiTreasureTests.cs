using System.Linq;
using UnityEngine;
using Xunit;

// Treasure: a box dropped by a beaten enemy flies from where it fell to its icon on the battle screen (TreasureIcon),
// and at the result each box won is revealed (ItemTreasureBox on PanelResultWin).
public class BattleUiTreasureTests
{
	[Fact]
	public void DropsFlyToTheirIconAndAreRevealedAtTheResult()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		BattleScreen.Tap("Btn_Auto");
		BattleScreen.Tap("Btn_Fast");
		TreasureIcon icon = null;
		Assert.True(GameRun.Frames(() => (icon = Object.FindObjectsOfType<TreasureIcon>().FirstOrDefault()) != null), "no drop");
		Vector3 fell = icon.transform.localPosition;
		Vector3 slot = InterfaceManager.Get().GetBattleGUI()._treasurePos[0].localPosition;
		Assert.NotEqual(slot, fell);
		Assert.True(GameRun.Frames(() => !icon.IsMove()));
		Assert.Equal(slot, icon.transform.localPosition);

		// the result: a tap on it opens the boxes one by one, the gold first
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 6000), "no result");
		BattleScreen.Tap("Btn_ResultNext");
		ItemTreasureBox box = Object.FindObjectsOfType<ItemTreasureBox>().FirstOrDefault();
		Assert.Equal(TreasureKind.gold, box.GetTreasureItem().type);
		Assert.False(string.IsNullOrEmpty(box._itemSprite.spriteName));
		Assert.False(box.IsAnimationEnd());
		Assert.True(GameRun.Frames(() => box == null));
		Assert.NotNull(Object.FindObjectsOfType<ItemTreasureBox>().FirstOrDefault());
	}
}
