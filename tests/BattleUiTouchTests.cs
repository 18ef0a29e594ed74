using UnityEngine;
using Xunit;

// Touch orders on the field through the host's commands (DragMarker): a tap selects a player; a drag from it onto
// an enemy orders an attack, onto an ally swaps the two, onto the ground moves it.
public class BattleUiTouchTests
{
	static CharaBehavior Fighter(string name) => Commands.Find(name).GetComponent<CharaBehavior>();

	[Fact]
	public void TapsSelectAndDragsGiveOrders()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		CharaBehavior a = Fighter("Chara_0"), b = Fighter("Chara_1");
		Assert.True(GameRun.Frames(() => Commands.Find("Enemy_0") != null && Fighter("Enemy_0").GetState() == eCharaState.Walk));
		CharaBehavior enemy = Fighter("Enemy_0");

		Assert.Equal("tapped Chara_1", Commands.Run("tap Chara_1"));
		Assert.Same(b, InterfaceManager.Get().GetCharaInfo().GetCurrentChara());

		Assert.Equal("dragged Chara_0 to Enemy_0", Commands.Run("drag Chara_0 Enemy_0"));
		Assert.Same(enemy, a._enemyTarget);
		Assert.Same(a, InterfaceManager.Get().GetCharaInfo().GetCurrentChara());

		Vector3 pa = GroundManager.GetGroundPos(a._transform.position), pb = GroundManager.GetGroundPos(b._transform.position);
		Commands.Run("drag Chara_0 Chara_1");
		Assert.True(a._isMoveReq && b._isMoveReq && a._enemyTarget == null);
		Assert.Equal(pb, a._moveTarget);
		Assert.Equal(pa, b._moveTarget);

		EngineDriver.Step(1);
		Commands.Run("drag Chara_0 Ground");
		Assert.True(a._isMoveReq);
		Assert.Equal(GroundManager.GetGroundPos(new Vector3(4.5f, 0f, 2.25f)), a._moveTarget);
	}
}
