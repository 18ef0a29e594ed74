/*
 * Fills a support ability entry holding name, ATK and HP labels and a button. Init currently sets
 * the flag it receives to false, deactivates the entry's GameObject and returns before the button
 * is renamed.
 */
using UnityEngine;

public class SupportAbilityController : MonoBehaviour 
{
	public UILabel	_labelAbilityName;		// アビリティ名.
	public UILabel	_labelAtk;				// ATK.
	public UILabel	_labelHP;				// HP.
	public GameObject _goButton;			// ボタン.

	public void Init (bool bEnable, charaParameter chara)
	{
		bEnable = false;

		// 非活性の場合はAcitveをFalseにして返す.
		this.gameObject.SetActive(bEnable);
		if( !bEnable )
		{
			return;
		}

		// スキルIDの取得.
		int[] skillId = chara.skillid;

		skillParameter skillParam = DataManager.skill.get(skillId[1]);

		// ボタン名の変更.
		string tBtnName = "1_"+string.Format("Ability_{0:D4}_", (object)skillParam.skillid)+"T";
		
		this._goButton.name = tBtnName;
	}
}
