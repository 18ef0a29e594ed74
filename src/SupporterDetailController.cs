/*
 * Fills a supporter detail window from a card and its character data, then shows and hides that
 * window through one tween. Initialize writes every label, squeezes the hometown and ability names
 * into fixed widths, picks the window height and marks the data as present. BringIn opens the
 * window only after a successful Initialize. When the character icon is not yet available from the
 * asset bundle manager, a blank placeholder is shown and Update polls each frame until the real
 * texture appears. Toggle, IsWindowOpen and TweenEnd all depend on the tween object's active flag
 * and its direction.
 */
using UnityEngine;
using System;

// サポーターに関する情報を表示
public class SupporterDetailController : MonoBehaviour
{
	// UI parts
	public UITweener _tweener = null;
	public GameObject _nullAbility = null;
	public Transform _baseTrans = null;
	public UITexture _charaIcon = null;
	public UILabel _labelName = null;
	public UILabel _labelLv = null;
	public UILabel _labelAtk = null;
	public UILabel _labelHP = null;
	public UILabel _labelHome = null;
	public UILabel _labelHomeBonus = null;
	public UILabel _labelAbilityName = null;
	public UILabel _labelAbilityExplaination = null;
	public UILabel _labelAbiActiveState = null;
	public UISprite _abiActiveIconBase = null;
	public UISprite _jobIcon = null;

	// その他
	private bool		_isDataExist	= false;
	private string 		_iconTexName	= null;
	private Texture2D	_dummyIconTex	= null;
	/// <summary>
	/// False while the placeholder icon is showing; Update keeps looking up the real texture every
	/// frame until this becomes true.
	/// </summary>
	private bool 		_iconTexDone	= false;

	// その他 private
	private readonly float		_maxHomeNameWidth	 = 80.0f;
	private readonly float		_maxAbiNameWidth	 = 245.0f;
	private readonly Color		_homeBonusCol		 = new Color(0.33f, 1.00f, 0.31f, 1.00f);
	private readonly Color      _activeAbiCol        = new Color(0.996f, 0.608f, 0.000f, 1.000f);
	private readonly Color      _activeAbiIconCol    = new Color(1.000f, 0.984f, 0.369f, 1.000f);
	private readonly Color      _nonActiveAbiIconCol = new Color(0.455f, 0.447f, 0.129f, 1.000f);

	/// <summary>
	/// Indexed directly by the character's jobtype: 0 to 4 select a sprite name and 5 gives a null
	/// name.
	/// </summary>
	private string[] _jobIconTable = 
	{ 
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
		null,// ソルジャー無し
	};
	

	//-----------------------------------------------------------------
	// initialize
	//-----------------------------------------------------------------
	void Awake()
	{
		// The window starts hidden; BringIn reactivates the tween object.
		_tweener.gameObject.SetActive( false );
	}

	//-----------------------------------------------------------------
	// アビリティウィンドウの設定
	//-----------------------------------------------------------------
	public void Initialize( CardInfo supporter, charaParameter charaParam, int baseHomeId, int baseJobType )
	{
		// Cleared first so that a call rejected for null input leaves BringIn a no-op instead of
		// reopening the previous supporter's data.
		_isDataExist = false;
		if( supporter == null || charaParam == null ) return;

		// お名前
		_labelName.text = charaParam.name;

		// レベル
		_labelLv.text = "Lv. " + supporter.lv;

		// ホームタウン(部隊)
		string townName = string.Empty;
		if( DataManager.home != null )
		{
			townName = DataManager.home.GetName( charaParam.home );
		}
		_labelHome.text = townName;
		// ホームタウン文字がオーバーする場合は、横幅に収まるように縮小表示
		Vector3 scale1 = _labelHome.transform.localScale;
		Vector2 printedSize = _labelHome.font.CalculatePrintedSize( townName, false, UIFont.SymbolStyle.None );
		float width1 = scale1.y * printedSize.x;
		// Only the x scale shrinks so the printed width fits. With a y scale of 20 and a printed
		// width of 5, width1 is 100, which is over the 80 limit, so x becomes 20 × 0.8 = 16. A
		// shorter name sets x back to y, undoing any earlier squeeze.
		if( width1 > _maxHomeNameWidth ) {
			scale1.x = scale1.y * ( _maxHomeNameWidth / width1 );
		}
		else {
			scale1.x = scale1.y;
		}
		_labelHome.transform.localScale = scale1;

		// アイコン
		_iconTexName = MapTextureManager.GetIconTexNameImpl( charaParam.cid );
		// The icon texture is looked up again only when the widget shows a texture with a
		// different name; a matching name counts as already loaded.
		if( _charaIcon.mainTexture == null || _charaIcon.mainTexture.name != _iconTexName ) {
			AssetBundleManager resMan = AssetBundleManager.Get();
			Texture2D tex = resMan.GetObject( typeof( Texture2D ), _iconTexName ) as Texture2D;
			if( tex != null ) {
				_charaIcon.mainTexture = tex;
				_iconTexDone = true;
			}
			else {
				// The blank placeholder is loaded once and reused on later calls.
				if( _dummyIconTex == null ) {
					_dummyIconTex = Resources.Load( "2D/Texture/Common/cha_2d_icon_Blank" ) as Texture2D;
				}
				_charaIcon.mainTexture = _dummyIconTex;
				// Leaves the real texture to Update, which repeats the same lookup each frame.
				_iconTexDone = false;
			}
		} else {
			_iconTexDone = true;
		}
		_charaIcon.enabled = true;


		// ホームタウンボーナス
		bool isActiveHomeTown = ( charaParam.home == baseHomeId );
		if( isActiveHomeTown ) {
			_labelHomeBonus.text = "所属BONUS发动中";
			_labelHomeBonus.color = _homeBonusCol;
		}
		else {
			_labelHomeBonus.text = "所属BONUS未发动";			
			_labelHomeBonus.color = Color.gray;
		}

		// 上昇値
		float atkRate = 0.0f;
		float hpRate = 0.0f;
		PartyManager.GetSupParaUpRate( supporter, isActiveHomeTown, out atkRate, out hpRate );
		// Casting truncates the rates, so a rate of 12.9 is shown as +12%.
		int atkRate2 = (int)atkRate;
		int hpRate2 = (int)hpRate;
		_labelAtk.text = "+" + atkRate2 + "%";
		_labelHP.text = "+" + hpRate2 + "%";

		// 基準トランスフォーム
		Vector3 basePos = _baseTrans.localScale;

		// 職業アビリティ
		if( charaParam.sup1 > 0 )
		{
			// アビリティがあれば表示
			_nullAbility.SetActive( true );
			// ウィンドウのサイズ変更
			basePos.y = 395.0f;

			// The job type indexes the icon table directly.
			_jobIcon.spriteName = _jobIconTable[charaParam.jobtype];
			_jobIcon.MakePixelPerfect();

			// The ability counts as active only when the character's job type equals the base job
			// type passed in.
			bool isSameJob = ( charaParam.jobtype == baseJobType );
			if( isSameJob ) {
				// アビリティ発動
				_abiActiveIconBase.color = Color.white;
				_labelAbiActiveState.text = "发动中";
				_labelAbiActiveState.color = _activeAbiIconCol;
			}
			else {
				// アビリティ未発動
				_abiActiveIconBase.color = Color.gray;
				_labelAbiActiveState.text = "未发动";
				_labelAbiActiveState.color = _nonActiveAbiIconCol;
			}

			// 職業アビリティの名前と説明
			string abilityName = "无";
			string abilityInfo = "无";
			// When no ability record is found, both the name and the explanation keep the
			// placeholder text set above.
			supAbilityParameter abilityParam = DataManager.superterAbility.get( charaParam.sup1 );
			if( abilityParam != null ) {
				abilityName = abilityParam.name;
				if( isSameJob ) {
					// 説明
					abilityInfo = abilityParam.text.Replace( "\\n", "\n" );
					_labelAbilityName.color = _activeAbiCol;
				}
				else {
					// 職業が異なったら表示内容変更
					abilityInfo = NGUIFontColorTag.red + "由于职业不统一\n无法发动效果[-]";
					_labelAbilityName.color = Color.gray;
				}
			}
			_labelAbilityName.text = abilityName;

			// アビリティ説明(折り返し再調整)
			_labelAbilityExplaination.lineWidth = 345;
			// Reflow: the label first wraps at width 345, and its wrapped output is passed through
			// ReProcessText. Only if that changes the text is the width increased by 0.7 of the x
			// scale and the reprocessed text assigned. For example, an x scale of 20 adds 14,
			// giving a width of 359.
			_labelAbilityExplaination.text = abilityInfo;
			string text = _labelAbilityExplaination.processedText;
			text = text.ReProcessText();
			if( _labelAbilityExplaination.processedText != text ) {
				// 折り返し調整後の文章と異なっていたので更新
				_labelAbilityExplaination.lineWidth += (int)( _labelAbilityExplaination.transform.localScale.x * 0.7f );// キーボタンを参照するのでやや広く
				_labelAbilityExplaination.text = text;
			}

			// 職業アビリティ名のスケールを調整
			scale1 = _labelAbilityName.transform.localScale;
			// Applies the same shrink-to-fit rule as the hometown label, against the 245 limit.
			printedSize = _labelAbilityName.font.CalculatePrintedSize( _labelAbilityName.text, true, UIFont.SymbolStyle.None );
			width1 = scale1.y * printedSize.x;
			if( width1 > _maxAbiNameWidth ) {
				scale1.x = scale1.y * ( _maxAbiNameWidth / width1 );
			}
			else {
				scale1.x = scale1.y;
			}
			_labelAbilityName.transform.localScale = scale1;
		} else {
			_nullAbility.SetActive( false );
			// ウィンドウのサイズ変更
			basePos.y = 225.0f;
		}

		// Applies the height chosen in either branch: 395 with an ability and 225 without. basePos
		// was read from the base transform's scale, not its position.
		_baseTrans.localScale = basePos;

		// Reached only when both inputs were non-null.
		_isDataExist = true;
	}

	//-----------------------------------------------------------------
	// キャラテクスチャ設定
	//-----------------------------------------------------------------
	void Update()
	{
		// キャラアイコンテクスチャの通知確認
		if( !_iconTexDone ) {
			// マップアイコン
			AssetBundleManager resMan = AssetBundleManager.Get();
			// Uses the icon name stored by the last Initialize.
			Texture2D tex = resMan.GetObject( typeof( Texture2D ), _iconTexName ) as Texture2D;
			if( tex != null ) {
				_charaIcon.mainTexture = tex;
				_charaIcon.enabled = true;
				_iconTexDone = true;
			}
		}
	}

	//-----------------------------------------------------------------
	// ウィンドウを表示
	//-----------------------------------------------------------------
	public void BringIn()
	{
		if( !_isDataExist ) {
			return;
		}

		// Reactivates the object after TweenEnd deactivated it at the end of a close.
		if( !_tweener.gameObject.activeSelf ) {
			_tweener.gameObject.SetActive( true );
		}

		// Plays forward, which IsWindowOpen treats as the open direction.
		_tweener.ResetForward();
		_tweener.Play( true );
	}

	//-----------------------------------------------------------------
	// ウィンドウの表示を切り替え
	//-----------------------------------------------------------------
	public void Toggle() 
	{
		// Does nothing while the window is fully closed; from that state only BringIn can open it.
		if( !_tweener.gameObject.activeSelf ) {
			return;
		}

		_tweener.Toggle();
	}

	//-----------------------------------------------------------------
	// ウィンドウが開いているか確認
	//-----------------------------------------------------------------
	public bool IsWindowOpen()
	{
		// Open means active and set to play forward, so the window counts as open from the moment
		// it starts opening.
		return ( _tweener.gameObject.activeSelf && _tweener.direction == AnimationOrTween.Direction.Forward );
	}

	//-----------------------------------------------------------------
	// tween終了通知
	//-----------------------------------------------------------------
	void TweenEnd()
	{
		// Only a finished reverse (closing) run deactivates the object; a finished forward run
		// leaves the window visible.
		if( _tweener.direction == AnimationOrTween.Direction.Forward ) {
			// 伸び → 開き状態
		}
		else {
			// 開き → 伸び状態
			_tweener.gameObject.SetActive( false );
		}
	}
}
