/*
 * Shows a window that lets the player pick a recovery item when AP or soul power runs short, asks
 * for confirmation, and reports the choice to a sequence object by SendMessage. Initialize builds
 * three item slots once, fills them for Normal or Raid use and sizes the window. BringIn and
 * Dismiss play the window tween, and TweenEventReceiver sets _state to Update only after the
 * opening tween ends, which gates both selection and closing. SelectItem hides the window and
 * builds a confirmation text; UseRecoverItem shows it in a dialog whose callback sends RecoverAP,
 * RecoverSoul or UseItem, or reopens the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelRecoverSelect : MonoBehaviour
{
	public enum ItemUseType
	{
		Normal,
		Raid,
		Max
	}

	public GameObject _touchBlock;
	public TweenScale _tweenWindow;
	public Transform _transBase;
	public UIGrid _nullList;
	public UILabel _infoMsg;
	public GameObject _cutStamiMsg;

	private List<RecoverItem> _itemList;
	private PanelCommonDialog _commonDialog;
	private GameObject _seqObj;
	private ItemUseType _useType;
	private RecoverItem _selectedItem;
	/// <summary>
	/// Records whether a fever was running when the message was built, so the confirm callback can
	/// detect a fever that ended while the dialog was open.
	/// </summary>
	private bool _isFeverTime;

	/// <summary>
	/// Max is idle, Open and Close mean a tween is running, and only Update accepts taps.
	/// </summary>
	private SelectState _state;
	private enum SelectState
	{
		Update,
		Open,
		Close,
		Max
	}
	
	void Awake()
	{
		_seqObj = null;
		_itemList = null;
		_commonDialog = null;
		_selectedItem = null;
		_isFeverTime = false;
		_state = SelectState.Max;

		_touchBlock.SetActive(false);
	}

	void Update()
	{
		// The back key works only after Initialize has set _seqObj and while the window is open or
		// opening.
		if( SequenceManager.IsAndroidBack() == true &&
			SequenceManager.GetBlockFlag() == false &&
			_seqObj != null )
		{
			// 表示中にバックキーが押されたら戻る
			if( _tweenWindow.direction == AnimationOrTween.Direction.Forward
				&& _tweenWindow.gameObject.activeSelf == true )
			{
				OnTapClose();
			}
		}
	}

	public void Initialize( GameObject seqObj, ItemUseType type )
	{
		_seqObj = seqObj;
		_useType = type;

		// Runs before the three slots are indexed; later calls reuse the same slots.
		CreateItemList();

		// Slot 0 is the stone in both use types; slots 1 and 2 get item indices that depend on the
		// use type.
		_itemList[0].Initialize( gameObject, type, TreasureKind.stone, 0 );
		switch( type )
		{
		case ItemUseType.Normal:
			_infoMsg.text = "ＡＰ不足！\n请选择要使用的道具。";
			_itemList[1].Initialize( gameObject, type, TreasureKind.item, 1 );
			_itemList[2].Initialize( gameObject, type, TreasureKind.item, 4 );

			// The extra message shows only for Normal use, and only when the player's item count
			// at index 16 is above zero.
			int itemNum = DataManager.user.player.item[16];
			if( itemNum > 0 )
			{
				_cutStamiMsg.SetActive( true );
			}
			else
			{
				_cutStamiMsg.SetActive( false );
			}
			break;

		case ItemUseType.Raid:
			_infoMsg.text = "魂力不足！\n请选择要使用的道具。";
			_itemList[1].Initialize( gameObject, type, TreasureKind.item, 2 );
			_itemList[2].Initialize( gameObject, type, TreasureKind.item, 5 );
			_cutStamiMsg.SetActive( false );
			break;
		}

		// エレメント消費削減のメッセージが出る時は窓をちょっと大きくする
		Vector3 pos = _tweenWindow.transform.localPosition;

		Vector3 scale = _transBase.localScale;

		// With the extra message the base is 523 tall and the window sits at y 0; without it the
		// base is 468 tall and the window sits at y -30.
		if( _cutStamiMsg.activeSelf )
		{
			scale.y = 523;
			
			pos.y = 0;
		}
		else
		{
			scale.y = 468;
			
			pos.y = -30;
		}

		_transBase.localScale = scale;
		_tweenWindow.transform.localPosition = pos;

		// A reinitialised window starts idle until BringIn plays it open.
		_selectedItem = null;
		_isFeverTime = false;
		_state = SelectState.Max;
	}

	
	public void BringIn()
	{
		_touchBlock.SetActive(true);
		_tweenWindow.gameObject.SetActive( true );
		// Rewinds the tween so every opening plays from its start.
		_tweenWindow.ResetForward();
		_tweenWindow.Play( true );
		_state = SelectState.Open;
	}

	public void Dismiss()
	{
		_tweenWindow.Play( false );
		_touchBlock.SetActive(false);
		_state = SelectState.Close;
	}


	private void CreateItemList()
	{
		// Slots are made once; after that this returns at once.
		if( _itemList != null &&  _itemList.Count > 0 )
		{
			return;
		}

		_itemList = new List<RecoverItem>();

		GameObject itemPrefab = Resources.Load( "2D/Prefab/Map/RecoverItem" ) as GameObject;
		GameObject itemObj = null;
		RecoverItem item = null;

		for( int i = 0; i < 3; i++ )
		{
			itemObj = NGUITools.AddChild( _nullList.gameObject, itemPrefab ) as GameObject;
			itemObj.name = "RecoverItem_" + i;
			item = itemObj.GetComponent<RecoverItem>();
			_itemList.Add( item );
		}
	}


	private void SelectItem( RecoverItem item )
	{
		// Taps are ignored until the opening tween has finished.
		if( _state != SelectState.Update )
		{
			return;
		}

		// 本当に消費するかどうかをダイアログで確認
		Dismiss();

		// Kept for the dialog callback, which reads the item when the player answers.
		_selectedItem = item;
		ItemCode code = item.GetItemCode();

		string msg;
		if( item.GetItemType() == TreasureKind.stone )
		{
			msg = NGUIFontColorTag.green + "使用１个精灵石[-]后\n";

			if( _useType == ItemUseType.Raid )
			{
				msg += "可以恢复３点魂力。\n\n";
			}
			else
			{
				msg += "可以将AP完全恢复哟。\n\n";
			}

			msg += NGUIFontColorTag.green;
			msg += "确定要使用精灵石[-]吗？\n";

			if( _useType == ItemUseType.Raid )
			{
				int powerNow = DataManager.user.player.powerNow;
				int powerMax = DataManager.user.player.powerMax;
				msg += "（现在的魂力  " + powerNow + "/" + powerMax + "）";
			}
			else
			{
				int staminaNow = DataManager.user.player.staminaNow;
				int staminaMax = DataManager.user.player.staminaMax;
				msg += "（现在的AP  " + staminaNow + "/" + staminaMax + "）";
			}

			UseRecoverItem( msg );
		}
		else
		{
			// Cleared here so a fever seen for an earlier selection does not carry over.
			_isFeverTime = false;
			
			msg = "使用后，";

			if( code == ItemCode.STAMINA_01 )
			{
				msg += "可以恢复AP的不可思议的果实。\n\n";
			}
			else if( code == ItemCode.STAMINA_02 )
			{
				msg += "可以恢复AP\n";
				msg += "延长FEVER TIME 的时间";
				msg += "的超级不可思议的果实。\n\n";
			}
			else if( code == ItemCode.GUTS_01 )
			{
				msg += "可以恢复３点魂力的不可思议的果实。\n\n";
			}
			else
			{
				msg += "可以完全恢复魂力的超级不可思议的果实。\n\n";
			}

			if( code == ItemCode.STAMINA_02 )
			{
				// Only STAMINA_02 gets a fever note, and both GreatFever and Fever set
				// _isFeverTime.
				if( DataManager.cover.feverMode == FeverType.GreatFever )
				{
					msg += NGUIFontColorTag.red + "GREAT FEVER TIME 中！[-]\n";
					_isFeverTime = true;
				}
				else if( DataManager.cover.feverMode == FeverType.Fever )
				{
					msg += NGUIFontColorTag.red + "FEVER TIME 中！[-]\n";
					_isFeverTime = true;
				}
			}

			msg += NGUIFontColorTag.green;
			msg += item.GetItemName() + "[-]，确定要使用吗？\n";

			if( code == ItemCode.STAMINA_01 || code == ItemCode.STAMINA_02 )
			{
				int staminaNow = DataManager.user.player.staminaNow;
				int staminaMax = DataManager.user.player.staminaMax;
				msg += "（现在的AP  " + staminaNow + "/" + staminaMax + "）";

				if( code == ItemCode.STAMINA_02 && _isFeverTime == false )
				{
					msg += "\n\n" + NGUIFontColorTag.red + "※现在没有发生\n";
					msg += " FEVER TIME ！[-]";
				}
			}
			else
			{
				int powerNow = DataManager.user.player.powerNow;
				int powerMax = DataManager.user.player.powerMax;
				msg += "（现在的魂力" + powerNow + "/" + powerMax + "）";
			}

			UseRecoverItem( msg );
		}
	}

	
	private void UseRecoverItem( string msg )
	{
		CreateCommonDialog();
		_commonDialog.SetCommonDialog( delegate(bool sel){
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
				// The callback can run after this component is destroyed; Unity's null comparison
				// then makes it return early.
				if( this == null ) {return;}

				// The dialog is dismissed and the reference dropped on every answer, so the next
				// UseRecoverItem builds a new one.
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				if( sel == true )
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");

					ItemCode code = _selectedItem.GetItemCode();
					if( _selectedItem.GetItemType() == TreasureKind.stone )
					{
						if( _useType == ItemUseType.Raid )
						{
							_seqObj.SendMessage( "RecoverSoul", SeqMap.RecoverSoulItem.Use_Stone );
						}
						else
						{
							_seqObj.SendMessage( "RecoverAP", ITEMUSE_TYPE.USE_STONE );
						}
					}
					else
					{
						if( code == ItemCode.STAMINA_02 )
						{
							// A fever was running when the message was built but has now ended, so
							// the item is refused and the list reopens. If no fever was running at
							// message time, UseItem is sent.
							if( _isFeverTime == true && DataManager.cover.feverMode == FeverType.None )
							{
								// 効果時間切れの超スタミナドリンクは使用不可
								_isFeverTime = false;
								SequenceManager.SetErrorWindow( delegate(bool isOK)
									{
										DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
										if( this == null ) {return;}

										ReturnToSelect();
									}, "FEVER TIME已经结束，\n超耐力果实无法使用。", "OK", null );
							}
							else
							{
								// UseItem is sent the RecoverItem itself, not an item-use enum.
								_seqObj.SendMessage( "UseItem", _selectedItem );
							}
						}
						else if( _useType == ItemUseType.Raid )
						{
							if( code == ItemCode.GUTS_01 )
							{
								_seqObj.SendMessage( "RecoverSoul", SeqMap.RecoverSoulItem.Use_Guts_01 );
							}
							else
							{
								_seqObj.SendMessage( "RecoverSoul", SeqMap.RecoverSoulItem.Use_Guts_02 );
							}
						}
						else
						{
							_seqObj.SendMessage( "RecoverAP", ITEMUSE_TYPE.USE_ITEM );
						}
					}
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					ReturnToSelect();
				}
				return;
			} , PanelCommonDialog.TitleType.None, string.Empty, 
				msg, true, true );

		_commonDialog.SetOKButtonTxt("使用");
		_commonDialog.SetCancelButtonTxt("放弃");
	}

	// ダイアログで「戻る」を押した時は選択に戻す
	private void ReturnToSelect()
	{
		// Initialize is run again to refill the slots and message before the window reopens.
		Initialize( _seqObj, _useType );
		BringIn();
	}
	
	void OnTapClose()
	{
		// Closing is ignored while the window is tweening or idle.
		if( _state != SelectState.Update )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		_selectedItem = null;

       	Dismiss();

		// The sequence object gets a cancel message that matches the use type.
		if( _useType == ItemUseType.Raid )
		{
			_seqObj.SendMessage( "RecoverSoulCancel" );
		}
		else
		{
			_seqObj.SendMessage( "RecoverAPCancel" );
		}
	}


	// ダイアログの起きるイベント用
	void TweenEventReceiver()
	{
		if( _tweenWindow.direction == AnimationOrTween.Direction.Forward )
		{
			// 開く時
			_state = SelectState.Update;
		}
		else
		{
			// Hides the window once the closing tween ends, and returns the state to idle.
			_tweenWindow.gameObject.SetActive( false );
			_state = SelectState.Max;
		}
	}

	private void CreateCommonDialog()
	{
		if( _commonDialog == null )
		{
			// The dialog is made as a sibling of this panel under the same parent, and only when
			// none exists.
			GameObject commonObj = NGUITools.AddChild( transform.parent.gameObject,
				Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			commonObj.name = "Panel_Common";
			_commonDialog = commonObj.GetComponent<PanelCommonDialog>();
		}
	}
}
