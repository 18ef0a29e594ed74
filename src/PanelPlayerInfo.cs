/*
 * Shows the player's holdings in a popup. BringIn moves the panel forward and copies currencies,
 * card count and remaining experience from DataManager into labels, narrowing long numbers to fit.
 * Dismiss moves the panel back and hides it.
 */
using UnityEngine;

public class PanelPlayerInfo : MonoBehaviour {
	public GameObject	_nullPanel;
	public UILabel		[] _itemNum;
	public UILabel		_ownCardNum;
	public UILabel		_infoRankUp;
	public UILabel		_restExpVal;
	private Transform	_myTrans;
	private readonly Vector3 _activePos = new Vector3(0,0,-1);

	enum PanelTweenState {
		In = 0,
		Stay,
		Out,
		Max,
	};

	enum ValType {
		Stone = 0,
		Gold,
		ArcanaCoin,
		Ring,
		Max,
	};
	
	private readonly int	_maxValTxtNum  = 10;
	private readonly float	_defValFontSize = 38.0f;

	void Awake () {
		_nullPanel.SetActive(false);
		_myTrans = transform;
	}
	
	void Update () {
	}
	
	public void BringIn () {
		// A z of -1 brings the panel to the front while shown; Dismiss resets it to zero.
		_myTrans.localPosition = _activePos;
		_nullPanel.SetActive(true);

		// 各所持数更新
		int soulStone   = DataManager.user.player.soulStone;
		int gold        = DataManager.user.player.item[10];
		int arcanaCoin  = DataManager.user.player.item[11];
		int ring		= DataManager.user.player.item[13];
		// The #,0 format adds group separators and no decimals, e.g. 1234567 gives 1,234,567 with
		// comma grouping.
		_itemNum[0].text = soulStone.ToString("#,0");
		_itemNum[1].text = gold.ToString("#,0");
		_itemNum[2].text = arcanaCoin.ToString("#,0");
		_itemNum[3].text = ring.ToString("#,0");

		// 枠補正
		for ( int i=0; i<(int)ValType.Max; i++ ){
			Vector3 scale = _itemNum[i].transform.localScale;
			// Text longer than 10 characters is squeezed horizontally in proportion, e.g. 13
			// characters gives a scale of 38*10/13, about 29.2.
			if ( _itemNum[i].text.Length > _maxValTxtNum ){
				scale.x = _defValFontSize * _maxValTxtNum / _itemNum[i].text.Length;
			} else {
				scale.x = _defValFontSize;
			}
			_itemNum[i].transform.localScale = scale;
		}

		// 所持カード数更新
		int ownCardNum  = DataManager.user.player.card.Length;
		int ownCardMax  = DataManager.user.player.cardMax;
		_ownCardNum.text = ownCardNum + "/" + ownCardMax;

		// 次のランクまでの経験値更新
		if ( DataManager.user.player.next_exp < 0 ) {
			_restExpVal.text = "---";
		} else {
			int restExp = DataManager.user.player.next_exp - DataManager.user.player.disp_exp;
			_restExpVal.text = restExp.ToString();
		}
	}
	
	public void Dismiss () {
		_myTrans.localPosition = Vector3.zero;
		_nullPanel.SetActive(false);
	}
	
	void TweenEventReceiver () {
	}
}
