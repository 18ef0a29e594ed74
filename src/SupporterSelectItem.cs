/*
 * Drives one card in a horizontally scrolling supporter list. It fills the card from party member
 * data, shows an ability explanation panel, tracks the selection state and reports taps to the
 * list panel. Initialize stores the resource manager and the list panel, then calls SetCardInfo,
 * which fills the labels but leaves the card texture hidden until EnableItem calls
 * SetCardTex(true). The texture is loaded through CardResourceManager, and the SetTexture
 * coroutine polls for it each frame. Update compares the item's world x with the borders from
 * SetScrollBorder and turns the colliders off outside them, while taps reach the list panel as
 * SelectItem and SelectAbility messages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// サポーターアイテム
public class SupporterSelectItem : MonoBehaviour 
{
    // UI parts
	public GameObject		_nullItemRoot		= null;	// アイテム表示対象 空の場合は非表示
	public GameObject		_nullSelectState	= null;	// 選択状態

	public UITexture 		_cardTex			= null;	// カード
	public UISprite 		_frameTop 			= null; // カード枠上部
	public UISprite 		_frameBtm 			= null; // カード枠下部
	public UISprite 		_jobIcon 			= null; // 職業アイコン
	public UILabel 			_txtCost			= null; // サポーターコスト
	public UILabel 			_txtLv				= null; // サポーターレベル
	public UILabel 			_txtLvShadow		= null; // レベルシャドウ(テキスト) 名前のシャドウ実装時に使用
	public UILabel  		_txtAbility			= null; // アビリティ名
	public UILabel  		_txtName			= null; // 名前
	public UILabel  		_txtAtk				= null; // 基礎攻撃力上昇値
	public UILabel  		_txtHP				= null; // 基礎HP上昇値
	public GameObject 		_bonusIcon			= null; // ボーナス
	public Collider 		_colAbiBtn			= null; // アビリティコライダー
	public UISprite 		_abiBtnSprite 		= null; // アビリティボタン
	public UILabel  		_txtAbilityInfo		= null; // アビリティ説明
	public TweenPosition	_tweenAbility 		= null; // アビリティ開閉(pos移動)
	public TweenScale		_tweenAbilityInfo	= null; // アビリティ説明開閉
	public UISprite			_abiInfoWindowSprite= null;// アビリティ説明ウィンドウの表示色変更のために
	public UIButton			_btnSelect			= null;	// 選択ボタン(色のため)
	public UILabel			_txtSelectBtn		= null; // 選択ボタン(テキスト)

	//内部
	private CardSelectState _selectState 			= null; // 選択状態
	private Transform 		_myTrans 				= null; // 自分のトランスフォーム
	private Collider 		_myCollider 			= null; // コライダー
	private UIDragPanelContents	_dragContents		= null;	// ドラッグ
	private GameObject 		_listPanel 				= null;	// リストパネル
	/// <summary>
	/// Set by Initialize; SetCardTex and the SetTexture coroutine both use it.
	/// </summary>
	private CardResourceManager _resourceManager 	= null;	// テクスチャリソース管理
	private UITexture		_dummyIconTex			= null; // テクスチャを待つ間のダミー
	private PartyManager.MemberData	_memData 		= null;	// カード情報
	/// <summary>
	/// Empty until SetCardInfo builds a name; SetCardTex shows nothing while it is empty.
	/// </summary>
	private string	_texName		= string.Empty;			// テクスチャ名
	private int		_cost			= 0;					// コスト
	private Transform	_transAbiInfoWindow	= null;			// アビリティウィンドウ
	/// <summary>
	/// Both stay 0 until SetScrollBorder is called. Update skips every border check while the left
	/// border is 0 or the right border is not positive.
	/// </summary>
	private float	_scrollBorderLeft	= 0.0f;				// スクロール境界線の座標
	private float	_scrollBorderRight	= 0.0f;				// スクロール境界線の座標

	private readonly Color	_colorRed			= new Color( 0.960f, 0.320f, 0.230f, 1.000f );
	private readonly Color	_colorGreen			= new Color( 0.180f, 0.930f, 0.220f, 1.000f );
	private readonly Color	_colorDisabledCard	= new Color( 0.392f, 0.392f, 0.392f, 1.000f );
	public static readonly Color _colorDisabledAbiBase  = new Color( 0.745f, 0.745f, 0.745f, 1.000f );
	public static readonly Color _colorDisabledAbiTxt   = new Color( 0.235f, 0.235f, 0.235f, 1.000f );

	private readonly float	_maxNameWidth		= 155.0f;
	private readonly float	_maxAbiNameWidth	= 153.0f;
	/// <summary>
	/// The window's y scale when the explanation has up to _abiTxtLineMin lines;
	/// AdjustAbilityWindowSize enlarges it for each extra line.
	/// </summary>
	private readonly float	_abiWindowMin		= 150.0f;
	private readonly int	_abiTxtLineMin		= 4;
	/// <summary>
	/// The ability tween's target y when the window is at its minimum size; it rises by the same
	/// amount the window grows.
	/// </summary>
	private readonly float	_abiTweenPosMin		= 120.0f;

	/// <summary>
	/// Ability button sprite used for a matching job type; _nonActiveAbi is used otherwise.
	/// </summary>
	public static readonly string _activeAbi	= "main_gui_TextButton01";
	public static readonly string _nonActiveAbi = "main_gui_TextButton02";


	//-----------------------------------------------------------------
	//
	// public
	//
	//-----------------------------------------------------------------

	//-----------------------------------------------------------------
	// initialize
	//-----------------------------------------------------------------
	void Awake()
	{
		// These references are cached once. _abiInfoWindowSprite must already be assigned, because
		// its transform is read here.
		_myTrans = gameObject.transform;
		_myCollider = gameObject.collider;
		_dragContents = gameObject.GetComponent<UIDragPanelContents>();
		_transAbiInfoWindow = _abiInfoWindowSprite.transform;

		// 各種クリア
		_selectState = null;
		_listPanel = null;
		_resourceManager = null;
		_memData = null;
		_dummyIconTex = null;
	}

	// 破棄
	void OnDestroy()
	{
		// テクスチャ取得待ちコルーチン停止
		StopCoroutine( "SetTexture" );
		// References are dropped after the SetTexture coroutine, which SetCardTex starts by name,
		// has been stopped by that same name.
		_memData = null;
		_listPanel = null;
	}

	//-----------------------------------------------------------------
	// initialize
	//-----------------------------------------------------------------
	public void Initialize( CardResourceManager manager, GameObject parent, PartyManager.MemberData card, int baseJobType, int baseHomeId )
	{
		// Resets every per-card field so a reused item keeps nothing from its previous card; the
		// scroll borders must then be set again through SetScrollBorder.
		_resourceManager = manager;
		_listPanel = parent;
		_memData = null;
		_texName = string.Empty;
		_cost = 0;
		_scrollBorderLeft = 0.0f;
		_scrollBorderRight = 0.0f;

		// 表示
		SetCardInfo( card, baseJobType, baseHomeId );
	}

	//-----------------------------------------------------------------
	// 詳細情報などを隠し、アイテムを非表示
	//-----------------------------------------------------------------
	public void HideItem() 
	{
		// Deactivating the root only hides the visuals; DisableItem also turns off the colliders,
		// resets the selection state and clears the card texture.
		if( _nullItemRoot.activeSelf ) {
			_nullItemRoot.SetActive( false );
		}
		DisableItem();
	}

	public void SetScrollBorder( float left, float right )
	{
		_scrollBorderLeft = left;
		_scrollBorderRight = right;
	}

	// 矩形の外の場合は無効扱い
	void Update() {

		// スクロールオブジェクトが移動している可能性があるので
		// 座標は座標は位置情報から判定
		if( Mathf.Abs( _scrollBorderLeft ) > 0.0f && _scrollBorderRight > 0.0f ) {
			// The world position is read every frame because the scroll panel can move the item.
			// For example, with borders at -300 and 300, an item at x 320 has its ability info
			// closed and its colliders disabled, and they are enabled again once it is back
			// between the borders.
			float currentItemXPos = _myTrans.position.x;
				
			// 座標を判定して左右両方からはみ出す場合は無効にして
			// 詳細ウィンドウ等の副作用情報を消す
			if( collider.enabled ) {

				if( currentItemXPos < _scrollBorderLeft || 
					currentItemXPos > _scrollBorderRight ) {
					// Leaving the visible strip closes any open ability explanation before taps
					// are cut off.
					CloseAbilityInfo();
					
					EnableCollider( false );
				}

			} else {

				// コライダーが無効に外れていて
				// 枠に入った場合はコライダーを有効にしてタップできるようにする
				if( !collider.enabled &&
					currentItemXPos >= _scrollBorderLeft &&
					currentItemXPos <= _scrollBorderRight ) {
					EnableCollider( true );
				}
			}
		}
	}

	//-----------------------------------------------------------------
	// 情報を設定 サポーターデータは仕様上、CardInfoに変換してあるです
	//-----------------------------------------------------------------
	public void SetCardInfo( PartyManager.MemberData memberData, int baseJobType, int baseHomeId )
	{
		// Missing data, or a card id of 0 or less, hides the item instead of showing an empty
		// card.
		if( memberData == null || memberData._cardInfo == null ) {
			HideItem();
			return;
		}

		CardInfo card = memberData._cardInfo;
		int cardID = card.ID;
		if( cardID <= 0 ) {
			// 残念…リストが無い欄
			HideItem();
			return;
		}
		_nullItemRoot.SetActive( true );

		// カード種別に合わせて必要な情報をセット
		if( card.type == CardInfo.CardType.kChara )
		{
			charaParameter param = DataManager.chara.get( card.ID );
			DebugUtils.Assert( param != null, "charaParameter == NULL! id = " + card.ID );

			// カード枠セット
			SetRarity( param.rarity );

			// 種別アイコン
			_jobIcon.gameObject.SetActive( true );
			// The job type is zero-padded to two digits, so 3 gives main_gui_icon_type_03.
			_jobIcon.spriteName = string.Format( "main_gui_icon_type_{0:D2}", param.jobtype );
			_jobIcon.MakePixelPerfect();

			// コスト
			_cost = param.sup_cost;
			// The cost is kept for GetCost as well as shown.
			_txtCost.text = "+" + _cost;

			// 名前
			_txtName.text = memberData._cardName;

			// レベル
			_txtLv.text = card.LevelPerMaxText();
			_txtLvShadow.text = card.LevelPerMaxText( false );

			// 職業アビリティ
			string abilityName = "无";
			string abilityInfo = "无";
			supAbilityParameter abilityParam = DataManager.superterAbility.get( param.sup1 );
			if( abilityParam == null || abilityParam.ability_id <= 0 ) {
				// 職業アビリティ無し
				_abiBtnSprite.gameObject.SetActive( false );
			}
			else {
				// 職業アビリティ有り
				_abiBtnSprite.gameObject.SetActive( true );
				
				// アビリティ保持
				abilityName = abilityParam.name;
				abilityInfo = abilityParam.text.Replace( "\\n", "\n" );
	
				// 表示
				_txtAbility.text = abilityName;
				
				// サポーターレベルが指定以下の場合は説明を変更し発動しない旨を指示
				bool isJobSupporterActive = card.lv >= PartyManager._supporterReqLv;

				// 職業種別をチェックし、発動しないかを確認
				_txtAbilityInfo.lineWidth = 150;
				// There are three outcomes. Below the required level, a red level notice comes
				// before the explanation and the button is grayed. At or above that level with a
				// different job type, a red job notice comes first. With the same job type, the
				// plain explanation is shown, and only this case counts as active.
				string text = string.Empty;
				bool isAbiActive = false;
				if( isJobSupporterActive ) {
					if( param.jobtype != baseJobType ) {
						text = NGUIFontColorTag.red + "由于职业不统一\n    未发动效果[-]\n";
						text += abilityInfo;
					}
					else {
						isAbiActive = true;
						text = abilityInfo;
					}
					_abiBtnSprite.color = Color.white;
				}
				else {
					text = NGUIFontColorTag.red + "    等级40后\n      效果觉醒[-]\n";
					text += abilityInfo;
					_abiBtnSprite.color = Color.gray;
				}
				_txtAbilityInfo.text = text;

				// アビリティ説明(折り返し再調整)
				string result = _txtAbilityInfo.processedText;
				// Same reflow as in the detail window: wrap at width 150, reprocess, and widen by
				// 0.7 of the x scale only if reprocessing changed the text.
				result = result.ReProcessText();
				if( _txtAbilityInfo.processedText != result ) {
					// 折り返し調整後の文章と異なっていたので更新
					_txtAbilityInfo.lineWidth += (int)( _txtAbilityInfo.transform.localScale.x * 0.7f ); // キーボタンを参照するのでやや広く
					_txtAbilityInfo.text = result;
				}
				
				// テキストの改行をコードと比較しウィンドウ枠のサイズを調整
				AdjustAbilityWindowSize();

				// 枠の色を種類に合わせて変更
				if( param.jobtype == baseJobType ) {
					// The button sprite depends only on job type, so an under-level card with a
					// matching job still gets the active sprite while its color is gray.
					_abiBtnSprite.spriteName = _activeAbi;
				}
				else {
					_abiBtnSprite.spriteName = _nonActiveAbi;
				}

				// 発動可能か否かでウィンドウ表示色を変える
				// 1行目が赤のままだと逆に見にくいのでベース部分のカラーを下げる
				// 濃さを下げると他の部分も影響を受けるのでやめとく
				if( isAbiActive ) {
					// Only the fully active case uses a white window and black text; both inactive
					// cases share the dimmed colors.
					_abiInfoWindowSprite.color = Color.white;
					_txtAbilityInfo.color = Color.black;
				}
				else {
					_abiInfoWindowSprite.color = _colorDisabledAbiBase;
					_txtAbilityInfo.color = _colorDisabledAbiTxt;
				}
			}

			// ボーナス判定
			bool isActiveHomeTown = ( param.home == baseHomeId );
			float atkRate = 0;
			float hpRate = 0;
			PartyManager.GetSupParaUpRate( memberData._cardInfo, isActiveHomeTown, out atkRate, out hpRate );
			// The bonus icon needs both a matching home and a level of 40 or more; the rates are
			// computed either way.
			if( isActiveHomeTown && card.lv >= 40 ) {
				_bonusIcon.SetActive( true );
			}
			else {
				_bonusIcon.SetActive( false );
			}

			// 基礎パラメータ上昇
			int atkRate2 = (int)atkRate;
			int hpRate2 = (int)hpRate;
			// Below level 40 the rates are shown as "-"; otherwise they are truncated to whole
			// percents.
			if( card.lv < 40 ) {
				_txtAtk.text = "-";
				_txtHP.text = "-";
			}
			else {
				_txtAtk.text = "+" + atkRate2 + "%";
				_txtHP.text = "+" + hpRate2 + "%";
			}

			// 名前のスケールを調整
			Vector3 scale1 = _txtName.transform.localScale;
			// Both labels use the shrink-to-fit rule: when the printed width exceeds the limit,
			// only the x scale changes, to y × limit / width.
			Vector2 printedSize = _txtName.font.CalculatePrintedSize( _txtName.text, true, UIFont.SymbolStyle.None );
			float width1 = scale1.y * printedSize.x;
			if( width1 > _maxNameWidth ) {
				scale1.x = scale1.y * ( _maxNameWidth / width1 );
			}
			else {
				scale1.x = scale1.y;
			}
			_txtName.transform.localScale = scale1;

			// アビリティのスケールを調整
			scale1 = _txtAbility.transform.localScale;
			printedSize = _txtAbility.font.CalculatePrintedSize( _txtAbility.text, true, UIFont.SymbolStyle.None );
			width1 = scale1.y * printedSize.x;
			if( width1 > _maxAbiNameWidth ) {
				scale1.x = scale1.y * ( _maxAbiNameWidth / width1 );
			}
			else {
				scale1.x = scale1.y;
			}
			_txtAbility.transform.localScale = scale1;

			// アビリティが開いた状態ならば閉じる
			_tweenAbility.ResetForward( false );
			// Plays both ability tweens in reverse, so the panel heads toward closed for each new
			// card.
			_tweenAbility.Play( false );
			_tweenAbilityInfo.ResetForward( false );
			_tweenAbilityInfo.Play( false );

			// テクスチャ設定
			// アビリティを開いている場合もあるのでまずはこちらから
			_texName = string.Format( "cha_2d_tanz_{0:D5}", cardID );
			SetCardTex( false );
		}
		else
		{
			// 予期しないカード種類はクリアとする
			HideItem();
		}

		// 再描画用記録
		_memData = memberData;	// データ
		// This closes the panel only if the ability tween's direction is Forward at this point.
		CloseAbilityInfo();
	}

	// データを取得する
	public PartyManager.MemberData GetMemberData()
	{
		return _memData;
	}

	// カード情報を取得する
	public CardInfo GetCardInfo()
	{
		// Null before any card has been set and after destruction.
		if( _memData == null ) {
			return null;
		}
		return _memData._cardInfo;
	}

	// カードコストを取得する
	public int GetCost()
	{
		return _cost;
	}

	// 現在の状態を取得する
	public CardSelectState.SelectState GetSelectState()
	{
		if( _selectState == null ) {
			// With no state instance yet, the item reports None.
			return CardSelectState.SelectState.None;
		}
		return _selectState.GetSelectState();
	}

	public void SetSelectButtonState( bool isSelectedItem )
	{
		// 選択ボタンの色とテキスト内容が選択状態に合わせて変化する
		if( isSelectedItem ) {
			// The selected card gets red with the remove label; any other card gets green with the
			// decide label. The color is applied at once, keeping the button's current enabled
			// state.
			_btnSelect.defaultColor = _colorRed;
			_txtSelectBtn.text = "移除";
		}
		else {
			_btnSelect.defaultColor = _colorGreen;
			_txtSelectBtn.text = "决定";
		}
		_btnSelect.UpdateColor( _btnSelect.isEnabled, false );
	}

	// テクスチャを表示or非表示
	public void SetCardTex( bool show )
	{
		// Showing needs a texture name and an active root. Hiding only disables the widget and
		// keeps the texture reference.
		if( show ) {
			// テクスチャガ設定されている場合
			if( _texName.Length > 0 && _nullItemRoot.activeSelf ) {
				// テクスチャが無し or 別物の場合はダミーに差し替え
				if ( _cardTex.mainTexture != null && 
			     	_cardTex.mainTexture.name == _texName ) {
					// The right texture is already shown, so no load or coroutine is needed.
					_cardTex.enabled = true;
				}
				else {
					_cardTex.enabled = false;
					// The resource manager's dummy texture fills in while the real one loads.
					_cardTex.mainTexture = _resourceManager.GetDummyTanzTex();
					_cardTex.enabled = true;
					
					// 読み込み
					if( !_resourceManager.IsExist( _texName )) {
						// A load is requested only if the manager does not already hold the
						// texture; SetTexture then polls for it.
						_resourceManager.LoadTanzakuTexture( _texName );
					}
					
					// GetTexture完了待ち
					StartCoroutine( "SetTexture" );
				}
			}
		}
		else {
			// 非表示
			_cardTex.enabled = false;
		}
	}

	// アビリティ説明をクローズ
	public void CloseAbilityInfo()
	{
		// 説明を開いた状態でなければ何もしない
		if( _tweenAbility.direction != AnimationOrTween.Direction.Forward ) {
			// There is nothing to close while the tween is not heading Forward, the open
			// direction.
			return;
		}

		// The state text is updated while the direction still reads Forward, before the tweens
		// reverse.
		SetStateTxt();
		
		_tweenAbility.Play( false );
		_tweenAbilityInfo.Play( false );
	}

	// 現在のパネル座標取得
	public float GetCurrentPosX()
	{
		return _myTrans.position.x;
	}

	// ローカル座標取得
	public float GetLocalPositionX()
	{
		return _myTrans.localPosition.x;
	}

	// ローカル座標設定
	public void SetLocalPositionX( float posX )
	{
		Vector3 pos = _myTrans.localPosition;
		pos.x = posX;
		_myTrans.localPosition = pos;
	}

	//-----------------------------------------------------------------
	//
	// private
	//
	//-----------------------------------------------------------------

	//-----------------------------------------------------------------
	// レアリティに合わせてカード枠設定
	//-----------------------------------------------------------------
	void SetRarity( int rarity ) 
	{
		// The rarity index is reversed into a two-digit frame number: index 0 gives plate 03 and
		// index 3 gives plate 00.
		int idx = 3 - CardInfo.GetRarityIndex( rarity );
		_frameTop.spriteName = string.Format( "main_gui_CharaPlateU_{0:D2}", idx );
		_frameBtm.spriteName = string.Format( "main_gui_CharaPlateD_{0:D2}", idx );
	}
	
	//-----------------------------------------------------------------
	// 状態を設定
	//-----------------------------------------------------------------
	public void SetSelectState( CardSelectState.SelectState state ) 
	{
		// Shorthand that passes an empty message.
		SetSelectState( state, string.Empty );
	}

	public void SetSelectState( CardSelectState.SelectState state, string msg ) 
	{
		// なしの場合は不要
		if( state != CardSelectState.SelectState.None ) {
			// アイコンインスタンスを作成
			if( _selectState == null ) {
				// The SelectState prefab is instantiated under _nullSelectState once and reused
				// for later states.
				GameObject a = NGUITools.AddChild( _nullSelectState, 
				 	Resources.Load( "2D/Prefab/Party/SelectState" ) as GameObject );
				a.name = "SelectState";
				_selectState = a.GetComponent< CardSelectState >();
			}
		}

		// テクスチャ等更新
		if( _selectState != null ) {
			_selectState.SetState( state, msg );

			// IsSupporter and Select keep the card bright and selectable. Any other state except
			// None and Max dims the card and disables the select button.
			if( state == CardSelectState.SelectState.IsSupporter ||
				state == CardSelectState.SelectState.Select ) {
				// サポーター入り時は白色
				_cardTex.color = Color.white;
				_txtSelectBtn.color = Color.white;
				_btnSelect.isEnabled = true;
				_btnSelect.UpdateColor( true, true );
			}
			else if( state != CardSelectState.SelectState.None && 
					 state != CardSelectState.SelectState.Max ) {
				// サポーター入り時以外(サポーター入り制限で押せない場合)は少し暗めに
				_cardTex.color = _colorDisabledCard;
				_txtSelectBtn.color = Color.gray;
				_btnSelect.isEnabled = false;
				_btnSelect.UpdateColor( false, true );
			}
		}

		// 選択可の場合はカバー画像は表示しない
		if( state == CardSelectState.SelectState.None ||
		    state == CardSelectState.SelectState.Max ) {
			// None and Max always restore the selectable look, even when no state instance exists.
			_cardTex.color = Color.white;
			_txtSelectBtn.color = Color.white;
			_btnSelect.isEnabled = true;
			_btnSelect.UpdateColor( true, true );
		}
	}

	//-----------------------------------------------------------------
	// アビリティ説明ウィンドウのサイズを調整
	//-----------------------------------------------------------------
	void AdjustAbilityWindowSize()
	{
		// 改行を検索し、ウィンドウ枠のサイズ調整
        char[] delimiters = { '\r', '\n' };
		// Counts the wrapped lines of the processed text, skipping empty entries, so blank lines
		// do not enlarge the window.
		string[] subs = _txtAbilityInfo.processedText.Split( 
			delimiters, StringSplitOptions.RemoveEmptyEntries );
		Vector3 scale = _transAbiInfoWindow.localScale;

		float increaseY = 0.0f;
		// For example, 6 lines with a text y scale of 20 give an increase of (6 − 4) × 20 = 40, so
		// the window becomes 190 and the tween target y becomes 160. Four lines or fewer keep 150
		// and 120.
		if( subs.Length > _abiTxtLineMin ) {
			// 基本テキストの高さで判定
			float sizeY = _txtAbilityInfo.transform.localScale.y;

			// 超過分の高さを増やす
			increaseY = ( subs.Length - _abiTxtLineMin ) * sizeY;
			scale.y = _abiWindowMin + increaseY;
		}
		else {
			// 規定サイズ
			scale.y = _abiWindowMin;
		}
		// サイズを反映
		_transAbiInfoWindow.localScale = scale;

		// アビリティ部分の位置座標調整
		Vector3 posTo = _tweenAbility.to;
		// The tween target moves by the same increase, which is 0 when the window is at its
		// minimum size.
		posTo.y = _abiTweenPosMin + increaseY;
		_tweenAbility.to = posTo;
	}

	
	//-----------------------------------------------------------------
	// アイテムの情報を無効化
	//-----------------------------------------------------------------
	public void EnableCollider( bool enable )
	{
		// Uses the item's own collider, the same one Update checks.
		collider.enabled = enable;
		
		CardSelectState.SelectState state = CardSelectState.SelectState.None;
		if( _selectState != null ) {
			state = _selectState.GetSelectState();
		}
		// The select button collider follows only for selectable states and is left unchanged for
		// restricted states, while the ability button collider always follows.
		if( state == CardSelectState.SelectState.IsSupporter ||
		    state == CardSelectState.SelectState.Select ||
		    state == CardSelectState.SelectState.None ||
		    state == CardSelectState.SelectState.Max ) {
			// サポーター入り・未設定の場合は選択出来る
			_btnSelect.collider.enabled = enable;
		}

		_colAbiBtn.enabled = enable;
	}

	//-----------------------------------------------------------------
	// アイテムの情報を有効化
	//-----------------------------------------------------------------
	public void EnableItem()
	{
		// Counterpart of HideItem: it shows the root, enables the colliders again and starts
		// showing or loading the texture.
		if( !_nullItemRoot.activeSelf ) {
			_nullItemRoot.SetActive( true );
		}
		
		EnableCollider( true );
		SetCardTex( true );
	}
	
	//-----------------------------------------------------------------
	// 使用不可
	//-----------------------------------------------------------------
	public void DisableItem() 
	{
		EnableCollider( false );
		// Resets the selection look to None, then clears the texture reference so that the next
		// SetCardTex(true) loads it again.
		SetSelectState( CardSelectState.SelectState.None );
		_cardTex.enabled = false;
		_cardTex.mainTexture = null;
	}

	//-----------------------------------------------------------------
	// 選択ボタンをタップで呼び出し
	//-----------------------------------------------------------------
	void OnButtonSelect() 
	{
		// SE
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		
		// 選択通知
		_listPanel.SendMessage( "SelectItem", this, SendMessageOptions.DontRequireReceiver );
	}

	//-----------------------------------------------------------------
	// 説明を開く
	//-----------------------------------------------------------------
	void SelectAbilirtyBtn()
	{
		// 選択SE
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		// 開閉処理はそちらで実装して秘
		SetStateTxt();
		// SetStateTxt runs first so that it reads the direction from before the toggle. Both
		// tweens are toggled together so the panel and its window stay in step.
		_tweenAbility.Toggle();
		_tweenAbilityInfo.Toggle();

		// 説明を開く通知
		_listPanel.SendMessage( "SelectAbility", this, SendMessageOptions.DontRequireReceiver );
	}

	// ステートのテキスト情報は表示しないように設定
	void SetStateTxt() 
	{
		// The state text is affected only when a state other than None or Max is shown.
		bool isExist = false;
		if( _selectState != null ) {
			CardSelectState.SelectState state = _selectState.GetSelectState();
		 	isExist = ( state != CardSelectState.SelectState.None && 
			 			state != CardSelectState.SelectState.Max );
		}

		// A Forward direction here means the panel is open or opening, so HideText() is called;
		// otherwise HideText(true) is called.
		if( _tweenAbility.direction == AnimationOrTween.Direction.Forward && isExist ) {
			_selectState.HideText();
		}
		else if( _tweenAbility.direction != AnimationOrTween.Direction.Forward && isExist ) {
			_selectState.HideText( true );
		}
	}

	//-----------------------------------------------------------------
	// テクスチャが登録されるまで取得
	//-----------------------------------------------------------------
	IEnumerator SetTexture() 
	{
		Texture2D tex = null;
		while( tex == null ) {
			// Loops until the manager returns a non-null texture, checking once per frame;
			// OnDestroy stops it by name.
			tex = _resourceManager.GetTexture( _texName );
			yield return null;
		}
		
		// The texture is applied only if the item is still visible when the texture arrives.
		if( _nullItemRoot.activeSelf ) {
			_cardTex.enabled = false;
			_cardTex.mainTexture = tex;
			_cardTex.enabled = true;
		}
		yield return null;
	}
}
