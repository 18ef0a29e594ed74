/*
 * Fills one supporter summary row from a card and a base job type, and forwards detail taps to the
 * character info panel. Initialize shows or hides the row, requests the icon from the asset bundle
 * manager, and sets the name, the level, and either the ability name or a reason the ability is
 * not active. It also returns a fixed height for layout. Update replaces the blank placeholder
 * with the loaded icon once it becomes available, and OnDestroy drops the texture reference.
 */
using UnityEngine;

// サポーターに関する情報を表示
public class SupporterInfoController : MonoBehaviour
{
	// UI parts
	public CharaInfo	_panelCharaInfo		= null;
	public GameObject	_nullSupporter		= null;
	public UITexture	_iconTex			= null;
	public UILabel	 	_txtCharaName		= null;
	public UILabel	 	_txtLv				= null;
	public UILabel  	_txtAbilityName 	= null;
	public UILabel		_nonActiveAbiInfo	= null;// 同職業により発動しないアビリティを指示

	// その他 private
	private CardInfo 	_supporter			= null;
	private int			_baseJobType		= 0;
	private Texture2D 	_dummyIconTex		= null;
	private bool 	  	_iconTexDone 		= false;
	private string 		_iconName 			= string.Empty;
	/// <summary>
	/// Names wider than this are squeezed horizontally while the y scale is kept.
	/// </summary>
	private readonly float	_maxNameWidth		= 197.0f;
	private readonly float	_maxAbiNameWidth 	= 260.0f;


	//-----------------------------------------------------------------
	// initialize
	//-----------------------------------------------------------------
	void Awake() 
	{
		_nullSupporter.SetActive( false );
		_iconName = string.Empty;
		// Starts true so that Update does no lookup until Initialize has requested an icon.
		_iconTexDone = true;
		_dummyIconTex = null;
	}

	//-----------------------------------------------------------------
	// データ設定
	//-----------------------------------------------------------------
	public float Initialize( CardInfo supporter, int baseJobType ) 
	{
		if( supporter == null ) {
			_nullSupporter.SetActive( false );
			// A height of zero tells the caller that no row was laid out.
			return 0.0f;
		}

		_supporter = supporter;
		_baseJobType = baseJobType;
		
		// 表示
		_nullSupporter.SetActive( true );

		// 基本位置 ※今のところは位置調整はないので後半の調整込みでそのまま返している 
		float offsetY = 0.0f;
		// A non-null supporter always yields 35 + 82 = 117.
		offsetY += 35.0f;// スクロールパネル内部でのアイテムサイズ(高さ)
		offsetY += 82.0f;// スクロールパネルの高さ

		// アイコンクリア
		_iconName = MapTextureManager.GetIconTexNameImpl( supporter.ID );
		// A load is requested only when the widget shows a texture with a different name. The
		// placeholder stays until Update finds the loaded texture.
		if( _iconTex.mainTexture == null || _iconTex.mainTexture.name != _iconName ) {
			AssetBundleManager resMan = AssetBundleManager.Get();
			resMan.LoadRequest( typeof( Texture2D ), "Bundle/Card_Icon", _iconName );
			if( _dummyIconTex == null ) {
				_dummyIconTex = Resources.Load( "2D/Texture/Common/cha_2d_icon_Blank" ) as Texture2D;
			}
			_iconTex.mainTexture = _dummyIconTex;
			_iconTex.enabled = true;
			_iconTexDone = false;
		}
		
		// 表示情報
		string nameText = string.Empty;
		string lvText = string.Empty;
		string abilityText = string.Empty;

		// スーパーマスターデータ
		charaParameter charaData = DataManager.chara.get( supporter.ID );
		if( charaData != null ) {
			nameText = charaData.name;// 名前
			lvText = "Lv. " + supporter.lv;// レベル
			// The ability name is filled in only when the job type matches the base, the ability
			// id is positive and its record exists; every other case leaves abilityText empty.
			if( charaData.jobtype == baseJobType ) {
				supAbilityParameter abilityParam = DataManager.superterAbility.get( charaData.sup1 );
				if( charaData.sup1 > 0 && abilityParam != null ) {			
					abilityText = abilityParam.name;
				}
			}
		}
		_txtCharaName.text = nameText;
		_txtLv.text = lvText;

		// サポーター名のスケール調整
		Vector3 scale1 = _txtCharaName.transform.localScale;
		Vector2 printedSize = _txtCharaName.font.CalculatePrintedSize( nameText, true, UIFont.SymbolStyle.None );
		float width1 = scale1.y * printedSize.x;
		// For example, a y scale of 20 and a printed width of 12 give 240, which is over 197, so x
		// becomes 20 × 197/240 ≈ 16.4.
		if( width1 > _maxNameWidth ) {
			scale1.x = scale1.y * ( _maxNameWidth / width1 );
		}
		else {
			scale1.x = scale1.y;
		}
		_txtCharaName.transform.localScale = scale1;

		// アビリティ名のスケール調整
		if( abilityText.Length > 0 ) {
			_txtAbilityName.gameObject.SetActive( true );
			_txtAbilityName.text = abilityText;
			_nonActiveAbiInfo.gameObject.SetActive( false );
			scale1 = _txtAbilityName.transform.localScale;
			printedSize = _txtAbilityName.font.CalculatePrintedSize( abilityText, true, UIFont.SymbolStyle.None );
			width1 = scale1.y * printedSize.x;
			if( width1 > _maxAbiNameWidth ) {
				scale1.x = scale1.y * ( _maxAbiNameWidth / width1 );
			}
			else {
				scale1.x = scale1.y;
			}
			_txtAbilityName.transform.localScale = scale1;
		}
		else {
			_nonActiveAbiInfo.gameObject.SetActive( true );
			// Empty ability text with a positive ability id means the ability exists but is not
			// shown as active here, for example because the job type differs. Otherwise the
			// character has no ability.
			if( charaData != null && charaData.sup1 > 0 ) {
				_nonActiveAbiInfo.text = "未发动同职业加成"; // 職業異なり
			}
			else {
				_nonActiveAbiInfo.text = "无同职业加成"; // アビリティ無し
			}
			_txtAbilityName.gameObject.SetActive( false );
		}

		return offsetY;
	}
	
	//-----------------------------------------------------------------
	// 詳細ボタンタップ
	//-----------------------------------------------------------------
	void OnClickDetail()
	{
		// SE：タッチ
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		// Passes the card stored by the last Initialize that received a non-null supporter; this
		// is null if there has been none.
		_panelCharaInfo.OpenSupporterDetail( _supporter );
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
			Texture2D tex = resMan.GetObject( typeof( Texture2D ), _iconName ) as Texture2D;
			if( tex != null ) {
				// The widget is disabled while the texture is swapped and enabled again
				// afterwards.
				_iconTex.enabled = false;
				_iconTex.mainTexture = tex;
				_iconTex.enabled = true;
				_iconTexDone = true;
			}
		}
	}

	//-----------------------------------------------------------------
	// texture破棄
	//-----------------------------------------------------------------
	void OnDestroy() 
	{
		// Clears the icon reference when the row is destroyed.
		_iconTex.enabled = false;
		_iconTex.mainTexture = null;
	}
}
