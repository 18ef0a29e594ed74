/*
 * A face button in the select overlay: Select passes _selectChara to _lamdaCallback when one is
 * set, and setTexture shows the face.
 */
using UnityEngine;

public class PanelBattleGUI_SelectChara : MonoBehaviour {
	public delegate void lamda_callback_func( CharaBehavior select_chara );
	public lamda_callback_func _lamdaCallback;
	public CharaBehavior _selectChara;
	public UITexture _uiTexture;
	public StatusGage _statusGage;

	public void Select()
	{
		if (_lamdaCallback != null) {
			_lamdaCallback (_selectChara);
		}
	}

	public void setTexture( Texture2D tex )
	{
		this._uiTexture.mainTexture = tex;
	}
}
