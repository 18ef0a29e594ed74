using UnityEngine;

// A fighter sent to break mana (CharaBehavior._isMoveManaBreak) runs to the mana gauge's corner of the field,
// where it breaks one mana, as BulletBreak does.
public class bhManaBreak : bhCommon
{
	public bhManaBreak(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.ManaBreak;
	}

	public override bool CheckEntry() {
		return _chara._isMoveManaBreak && _chara.IsAlive();
	}

	public override bool Execute() {
		PanelManaGage mp = InterfaceManager.Get().GetManaGagePanel();
		// With more than 4 mana it aims at the first column, otherwise at the second.
		Vector3 pos = GroundManager.GetPos( mp.GetCurrentManaNum() > 4 ? 0 : 1, 0 );
		if( !Walk( pos ) ) { return false; }
		mp.shakeManaPanel( 1f, 18f );
		mp.addManaDamage( 1 );
		_chara._isMoveManaBreak = false;
		_chara.SetState( eCharaState.Wait );
		return true;
	}
}
