using UnityEngine;

// Keeps to its own ground: a player comes back behind the front line, an enemy back from the field's last column.
public class bhSaveField : bhCommon
{
	public bhSaveField(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.SaveField;
	}

	// The nearest x inside its ground.
	private float Limit() {
		float x = _charaTransform.position.x;
		return _chara._type == eCharaType.PLAYER ? Mathf.Max( x, GroundManager.GetPosX( GroundManager.frontLine ) ) : Mathf.Min( x, GroundManager.GetPosXMax() );
	}

	public override bool CheckEntry() {
		return CanWalk && !_chara._isMoveReq && _chara.GetNearEnemy() == null && Mathf.Abs( Limit() - _charaTransform.position.x ) > Constants.POSITION_DIFF_THRES;
	}

	public override bool Execute() {
		if( _chara.GetNearEnemy() != null ) { return true; }
		return Walk( new Vector3( Limit(), 0, _charaTransform.position.z ) );
	}
}
