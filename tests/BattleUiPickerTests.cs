using System.Linq;
using UnityEngine;
using Xunit;

// The member picker (PanelBattleGUI.StartCharaSelectPanel, PanelBattleGUI_SelectChara): it pauses the battle and
// slides in a button for each living member with its face and gauge; a tap on one selects that member, closes the
// picker and gives the input back, the portrait's flick too.
public class BattleUiPickerTests
{
	[Fact]
	public void PickerSelectsAMember()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		InterfaceManager im = InterfaceManager.Get();
		im.GetBattleGUI().StartCharaSelectPanel(DragMarker.eFaceFlickCommand.kRight);
		Assert.True(BattleScreen.Manager.IsPause());
		PanelBattleGUI_SelectChara[] buttons = Object.FindObjectsOfType<PanelBattleGUI_SelectChara>();
		Assert.Equal(BattleScreen.Manager.GetMemberList(eCharaType.PLAYER).Count, buttons.Length);
		Assert.All(buttons, b => Assert.NotNull(b._uiTexture.mainTexture));
		Assert.All(buttons, b => Assert.Equal(b.transform, b._statusGage.transform.parent));

		// the panel slides in from the left
		Transform panel = buttons[0].transform.parent;
		Assert.True(panel.localPosition.x < 0f);
		Assert.True(GameRun.Frames(() => panel.localPosition.x == 0f));

		PanelBattleGUI_SelectChara last = Commands.Find("Btn_SelectChara(Clone)").GetComponent<PanelBattleGUI_SelectChara>();
		BattleScreen.Tap("Btn_SelectChara(Clone)");
		Assert.Same(last._selectChara, im.GetCharaInfo().GetCurrentChara());
		Assert.False(BattleScreen.Manager.IsPause());
		Assert.Null(Commands.Find("Btn_SelectChara(Clone)"));
		Assert.True(im.IsEnableInputTouch());
		Assert.True(im.GetCharaInfo()._flickCollider.enabled);
	}
}
