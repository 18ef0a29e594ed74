/*
 * Runs the quick-info overlay, which switches between a normal mission list, an event mission list
 * and a player info panel, and shows the count of unclaimed presents. BringIn and Dismiss play the
 * panel tween forward or back and set the static onShow flag. TweenEventReceiver, called when the
 * tween ends, moves _state to Stay or Max, and IsPanelIn is true only in Stay. The event mission
 * tab is enabled only while _panelMission[1] reports its missions open, checked on opening and
 * each frame. The two mission InfoType values also serve as indices into _panelMission.
 */
using UnityEngine;

public class PanelQuickInfo : MonoBehaviour
{
	public GameObject _fadeBG;

	public GameObject _touchBlock;

	public UIButton _btnPresent;

	// プレゼント点滅用アニメーション
	public GameObject _presentAnim;
	// プレゼントリスト未受取数
	public GameObject _nullPresentNum;
	// プレゼント未受取数
	public UILabel _presentNum;

	public PanelGameInfo _gameInfo;

	// ミッションリスト
	public PanelMissionBase[] _panelMission;
	// プレイヤー情報パネル
	public PanelPlayerInfo _playerInfo;

	public UIButton _tabEventMission;

	public GameObject _openPlayerData;
	public GameObject _openMissionData;

	public UITweener _tweenPanel;
	/// <summary>
	/// Max means no tab has been shown yet, so SwitchTab has no old tab to dismiss.
	/// </summary>
	private InfoType _curInfoType;
	
	private PanelTweenState	_state;

	private int _focusMissionId;

	public enum InfoType
	{
		NormalMission,
		EventMission,
		PlayerData,
		Max
	};

	enum PanelTweenState
	{
		In,
		Stay,
		Out,
		Max
	}

	public bool _updateMissionIcon{get;set;}
	/// <summary>
	/// Static, so it is shared by every instance; Start sets it back to false.
	/// </summary>
	public static bool	onShow = false;

	// Use this for initialization
	void Start ()
	{
		_curInfoType = InfoType.Max;
		onShow = false;

		_fadeBG.SetActive( false );
		_tweenPanel.gameObject.SetActive( false );
		_touchBlock.SetActive( false );
		_nullPresentNum.SetActive( false );

		_focusMissionId = -1;
		_updateMissionIcon = false;

		UpdateMission();

		_state = PanelTweenState.Max;
	}

	void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so re-enabling the object never
		// stacks a second copy.
		UIEventListener.Get( _openPlayerData  ).onClick += OnClick_PlayerInfo;
		UIEventListener.Get( _openMissionData ).onClick += OnClick_MissionInfo;
	}

	void OnDisable() 
	{
		UIEventListener.Get( _openPlayerData  ).onClick -= OnClick_PlayerInfo;
		UIEventListener.Get( _openMissionData ).onClick -= OnClick_MissionInfo;
	}
	

	void Update()
	{
		// The back key closes the overlay only while it is shown and input is not blocked.
		if( onShow == true &&
			SequenceManager.IsAndroidBack() == true &&
			SequenceManager.GetBlockFlag() == false )
		{
			// ミッション演出中は戻るボタンを効かせない
			bool isCanBack = true;
			for( int i = 0; i < _panelMission.Length; i++ )
			{
				if( _panelMission[i].IsEffectPlaying() == true )
				{
					isCanBack = false;
					break;
				}
			}

			if( isCanBack == true )
			{
				Dismiss();
			}
		}

		if( onShow == true )
		{
			if( _curInfoType != InfoType.EventMission )
			{
				// イベントが開催中でなければイベクエミッションタブをdisableに
				bool isMissionOpen = _panelMission[1].IsMissionOpen();
				// Only refreshed while another tab is shown, so an open event tab keeps its button
				// state; the comparison avoids assigning the same value every frame.
				if( _tabEventMission.isEnabled != isMissionOpen )
				{
					_tabEventMission.isEnabled = isMissionOpen;
				}
			}

			// The present badge is refreshed every frame while the overlay is shown.
			UpdatePresentNum();
		}
	}


	public void UpdateMission()
	{
		_gameInfo.UpdateMissionStatus();
		_updateMissionIcon = true;
	}


	public void BringIn()
	{
		BringIn( _curInfoType );
	}

	public void BringIn( InfoType type )
	{
		// A focus of -1 means no mission is scrolled to once the panel is open.
		BringIn( type, -1 );
	}

	public void BringIn( InfoType type, int focus )
	{
		onShow = true;
		_focusMissionId = focus;
		
		_fadeBG.SetActive( true );
		_tweenPanel.gameObject.SetActive( true );
		_btnPresent.gameObject.SetActive( true );

		// 開催中か判定もしておく
		bool isMissionOpen = _panelMission[1].IsMissionOpen();
		_tabEventMission.isEnabled = isMissionOpen;

		if( type == InfoType.EventMission && isMissionOpen == false )
		{
			// 開催中でないのにイベントミッションを開こうとした場合は通常ミッションを開く
			type = InfoType.NormalMission;
		}

		SwitchTab( type );
		// _state stays In until TweenEventReceiver sees the forward tween end.
		_tweenPanel.Play( true );

		_state = PanelTweenState.In;
	}


	public void Dismiss()
	{
		onShow = false;
		_fadeBG.SetActive( false );
		_btnPresent.gameObject.SetActive( false );
		
		// Player data has no mission list; a mission tab has its list reset on close.
		if( _curInfoType != InfoType.PlayerData )
		{
	        _panelMission[ (int)_curInfoType ].ResetList();
		}

		_tweenPanel.Play( false );
		_state = PanelTweenState.Out;
    }

	/// <summary>
	/// Unlike Dismiss, onShow stays true and no list is reset, so when the tween ends
	/// TweenEventReceiver leaves the panel object active.
	/// </summary>
	public void SetPanelOut()
	{
		_fadeBG.SetActive( false );
		_tweenPanel.Play( false );
		_state = PanelTweenState.Out;
	}
	

	public bool IsPanelIn()
	{
		return _state == PanelTweenState.Stay;
	}

	public void SetTouchBlock( bool enable )
	{
		_touchBlock.SetActive( enable );
	}


	private void UpdatePresentNum()
	{
	    int num = DataManager.user.player.presentCnt;
	    if( num > 0 )
	    {
			// プレゼントリス数を更新
		    if( _presentAnim.animation.isPlaying == false )
		    {
		        _presentAnim.animation.Play();
		    }

			_btnPresent.isEnabled = true;
			_nullPresentNum.SetActive( true );
			_presentNum.text = num.ToString();

			Vector3 scale = _presentNum.transform.localScale;
	        // Counts up to 99 use a label scale of 20; 100 or more shrink it to 15.
	        if( num < 100 )
		    {
				scale.x = scale.y = 20F;
	        }
		    else
		    {
				scale.x = scale.y = 15F;
	        }
			_presentNum.transform.localScale = scale;
	    }
		else
		{
			// The blink animation is stopped and sampled at time 0 only if the badge was visible,
			// which puts the icon back on its first frame.
			if( _nullPresentNum.activeSelf == true )
			{
		        _presentAnim.animation.Stop();
		        _presentAnim.SampleAnimation( _presentAnim.animation.clip, 0F );
			}
			
			_btnPresent.isEnabled = false;
			_nullPresentNum.SetActive( false );
	    }
	}

	
	private void SwitchTab( InfoType type )
	{
		// The old tab is dismissed only if one was showing and it differs from the new one;
		// choosing the same tab again just calls its BringIn again.
		if( _curInfoType != InfoType.Max && _curInfoType != type )
		{
			if( _curInfoType == InfoType.PlayerData )
			{
				_playerInfo.Dismiss();
			}
			else
			{
				_panelMission[ (int)_curInfoType ].Dismiss();
			}
		}

		_curInfoType = type;
		if( type != InfoType.Max )
		{
			if( type == InfoType.PlayerData )
			{
				_playerInfo.BringIn();
			}
			else
			{
				_panelMission[ (int)type ].BringIn();
			}
		}
	}

	
	private void OnTapTab( GameObject obj )
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string name = obj.name;
		// Tabs are told apart by GameObject name, so renaming a tab object stops it from
		// switching.
		if( name == "Tab_PlayerInfo" )
		{
			SwitchTab( InfoType.PlayerData );
		}
		else if( name == "Tab_MissionNormal" )
		{
			SwitchTab( InfoType.NormalMission );
		}
		else if( name == "Tab_MissionEvent" )
		{
			SwitchTab( InfoType.EventMission );
		}
	}


	void OnTapClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		Dismiss();
	}


	// ダイアログの起きるイベント用
	void TweenEventReceiver()
	{
		// A forward tween has ended: a focus of 0 or more scrolls the current mission tab to that
		// mission.
		if( _tweenPanel.direction == AnimationOrTween.Direction.Forward )
		{
			// 開く時
			if( _focusMissionId >= 0 )
			{
				_panelMission[(int)_curInfoType].ShowMissionItem( _focusMissionId );
			}
			_state = PanelTweenState.Stay;
		}
		else
		{
			// After the backward tween the panel object is hidden only if the overlay was not
			// reopened in the meantime.
			if( onShow == false )
			{
				_tweenPanel.gameObject.SetActive( false );
			}

			_state = PanelTweenState.Max;
		}
	}


	void OnTapBG()
	{
		// Background taps are ignored while the panel is still tweening in or out.
		if( _state != PanelTweenState.Stay )
		{
			return;
		}
		
		Dismiss();
	}
	
	
	//
	// ショートカットボタン
	//
	private void OnClick_PlayerInfo( GameObject go )
	{
		if( SequenceManager.IsTutorial() == true )
		{
			// チュートリアル中は開かない
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if( onShow == true )
		{
			Dismiss();
	    }
		else
		{
	        BringIn( InfoType.PlayerData );
		}
	}
	
	// ミッション
	private void OnClick_MissionInfo( GameObject go )
	{
		if( SequenceManager.IsTutorial() == true )
		{
			// チュートリアル中は開かない
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if( onShow == true )
		{
			Dismiss();
		}
		else
		{
			// The event tab opens when event missions are open and the event list has a cleared
			// mission or the normal list has none; otherwise the normal tab opens.
			InfoType type = InfoType.NormalMission;

			// イベントが開催中でクリアしたミッションがあったらイベクエタブを開く
			bool isEvent = _panelMission[1].IsMissionOpen();
			if( isEvent == true )
			{
	        	bool clearedEvent = _panelMission[1].IsExistClearedMission();
				if( clearedEvent == true )
				{
					type = InfoType.EventMission;
				}
				else
				{
					bool clearedNormal = _panelMission[0].IsExistClearedMission();
					if( clearedNormal == false )
					{
						// クリアしてるのが０件だったらイベクエをオープン
						type = InfoType.EventMission;
					}
				}
			}
			
			BringIn( type );
		}
	}

	
	void SelectPresent()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// Leaves the overlay by changing to the Present sequence.
		SequenceManager.ChangeSequence( "Present" );
	}
}
