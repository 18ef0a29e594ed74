/*
 * Drives the home world-map panel: it builds the map for the current world, waits until the map
 * reports ready, and then finishes the scene transition and moves into its normal Update state.
 * While in that state it refreshes the present counter every frame. It also fills the top banner
 * strip, which shows a time-limited sale, server-supplied banners, campaign and side-story quests,
 * and fallback raid, cover and special-quest banners. Taps on areas, banners and the present
 * button only store a selection and change `_state`, which callers read through GetCurrentState;
 * web pages and caution dialogs are opened in place.
 */
using UnityEngine;

public class PanelHome : MonoBehaviour {
	/// <summary>
	/// Panel phases; only LoadWait and Update are acted on in Update, the rest are set here and
	/// read by callers through GetCurrentState. Max is the idle value set on Awake and on destroy.
	/// </summary>
	public enum HomeState{
		LoadWait,
		Update,
		SelectArea,
		SelectPresent,
		SelectBanner,

		Hidden,
		
		CoverInfoUpdate,
		CoverDramaLoading,
		CoverOpeningDrama,
		
		Max,
	}
	
	public PanelHomeMap _panelMap = null;
	public UILabel _homeName = null;
	public UIButton _presentIcon = null;
	public GameObject _presentAnim = null;
	public UILabel _presentNum = null;
	public GameObject _presentNumIcon = null;
	public UITable _nullEventBanner = null;
	public PanelWorldList _panelWorldList;
	

	private readonly Color _disabledColor = new Color(0.35f, 0.35f, 0.35f, 1.0f);

	/// <summary>
	/// Bit mask tested against a banner's target value; a target of 0 matches every mask. For
	/// example, target 3 gives 3 &amp; 2 = 2 and the banner is kept, while target 1 gives 1 &amp; 2
	/// = 0 and it is skipped.
	/// </summary>
	private readonly int targetFlag = 2;
	
	private HomeState _state; 
	private int _selectedArea;
	private int _nextMainAreaID;
	
	/// <summary>
	/// Blank placeholder texture, loaded once on first banner build and handed to every
	/// simple-texture banner.
	/// </summary>
	private Texture2D _dummyBannerTex;
	
	/// <summary>
	/// Parent object for common dialogs, found by name once and then cached.
	/// </summary>
	private GameObject _nullCommonDialog = null;
	/// <summary>
	/// At most one dialog at a time; each dialog's close callback sets this back to null so the
	/// next one can be created.
	/// </summary>
	private PanelCommonDialog _commonDialog = null;
	
	// Use this for initialization
	void Awake () {
		// Max keeps Update idle until Initialize or SelectWorld sets a real state.
		_state = HomeState.Max;
		_selectedArea = -1;
		_nextMainAreaID = -1;
		_dummyBannerTex = null;
		
		// The present count badge starts hidden and is shown by UpdatePresentNum only when there
		// are presents.
		_presentNumIcon.SetActive(false);
	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Map creation can finish after SelectWorld returns; this polls each frame and completes
		// the transition once the map is ready.
		if( _state == HomeState.LoadWait ) {
			bool isReady = _panelMap.IsMapReady();
			if( isReady ) {
				SequenceManager.FinishTransition();
				_panelWorldList.Swipe(PanelWorldList.SwipeState.Out);
				_state = HomeState.Update;
			}
		}

		// Hidden, Max and all selection or cover states stop per-frame work, so the present badge
		// freezes while a selection is pending.
		if(_state != HomeState.Update )	{
			return;
		}

		UpdatePresentNum();
	}

	void OnDisable() {
		SaveLastWorldId();
	}

	void OnApplicationPause(bool paused) {
		if( paused ) {
			SaveLastWorldId();
		}
	}

	// 表示中のワールドIDを保存する
	void SaveLastWorldId() {
		// A world ID of 0 or below is stored as 1, so the saved value is always at least 1.
		if (SeqMap._currentWorldID <= 0) {
			SeqMap._currentWorldID = 1;
		}
		// The key ends with a plugin-supplied suffix, so each value of that suffix keeps its own
		// saved world.
		PlayerPrefs.SetInt("WorldId" + TalrorixPlugin.PlayerPref, SeqMap._currentWorldID);
	}

	public void Initialize() {
		gameObject.SetActive(true);

		// 通知圏内の場合selectAreaにセットする
		var nextStory = DataManager.quest.nextMainQuest;
		int areaId = -1;
		if (nextStory != null) {
			var areaInfo = DataManager.map.getAreaInfo (nextStory.area_id);
			if (areaInfo != null) {
				areaId = areaInfo.worldId;
			}
		}

		// 開くワールドマップ指定→前回起動時に保存したもの
		if (SeqMap._currentWorldID <= 0) {
			SeqMap._currentWorldID = 1;
		}

		// The world list gets both the world to open and the world of the next main quest.
		_panelWorldList.Initialize(SeqMap._currentWorldID, areaId);

		SelectWorld (SeqMap._currentWorldID);	// 指定IDのワールドをセットする
		
		// The banner request is asynchronous; the callback checks `this == null` because Unity's
		// overloaded equality reports a destroyed panel as null, and banners are only built on a
		// COMPLETED result.
		DataManager.accessor.getEventBanner(
			(res) => {
				if (this == null) return;
				if (res == DP_RESULT.COMPLETED)
				{
					CreateTopBanner();
				}
		});

		// If SelectWorld found the map already ready the transition is finished here and the state
		// becomes Update; otherwise SelectWorld has set LoadWait and Update finishes the job.
		bool isReady = _panelMap.IsMapReady();
		if( isReady ) {
			SequenceManager.FinishTransition();
		
			_state = HomeState.Update;
		}
	}

	// マップの表示状態を更新する
	public void InitAreaIcons() {
		_panelMap.InitAreaIcons();
	}

	public HomeState GetCurrentState() {
		return _state;
	}

	public int GetSelectedArea() {
		return _selectedArea;
	}
	
	/// <summary>
	/// The state is reset to Max before destruction so nothing polling GetCurrentState sees a live
	/// phase.
	/// </summary>
	public void DestroyWorldMap() {
		gameObject.SetActive(false);
		_state = HomeState.Max;
		Destroy (gameObject);
	}

	public void Dismiss(){
		gameObject.SetActive(false);
		_state = HomeState.Hidden;
	}

	// ホームワールドセレクトシーケンサを非表示状態へ
	public void DismissHomeSelect() {
		_panelWorldList.Dismiss();
	}

	public bool IsHomeSelectIn() {
		return _panelWorldList.IsPanelIn();
	}

	
	void ResetBannerPosition() {
		_nullEventBanner.Reposition();
	}
	
	/// <summary>
	/// Banners are added under the table in a fixed order: the sale banner, accepted server
	/// banners, campaign quests, side-story quests, then raid, cover and special-quest fallbacks
	/// that appear only when the server list had none of that type and the event is open. Each
	/// prefab is loaded from Resources on first use.
	/// </summary>
	private void CreateTopBanner( ) {
		if( _dummyBannerTex == null ) {
			_dummyBannerTex = Resources.Load( "2D/Texture/Common/banner_Blank" ) as Texture2D;
		}
		// Names are built as a three-digit, zero-padded counter, for example 001_TopBannerItem and
		// 002_TopBannerItem, so string order follows creation order up to 999 banners.
		int count = 1;
		BannerInfo[] items = DataManager.gameinfo.banner;
		if (items == null)
		{
			// A missing banner list is treated as empty so the loop below simply runs zero times.
			items = new BannerInfo[0];
		}
		bool isExistRaid = false;
		bool isExistCover = false;
		bool isExistS = false;
		bool isExistCasino = false;

		GameObject parent = _nullEventBanner.gameObject;
		GameObject bannerPrefab = null;
		GameObject questPrefab = null;

		// ～1時間チュートリアルキャンペーン
		if (DataManager.user.player.startsale_expire > DataManager.getServerTime())
		{
			var item = new BannerInfo ();
			item.type = BannerType.Shop;
			item.name = "shosin_sale_01";
			if( bannerPrefab == null ) {
				bannerPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_SimpleTex" ) as GameObject;
			}
			var banner = NGUITools.AddChild( parent, bannerPrefab );
			banner.name = string.Format( "{0:D3}_TopBannerItem", count++ );

			TopBannerItem bannerItem = banner.GetComponent< TopBannerItem >();
			bannerItem.Initialize( gameObject, _dummyBannerTex, item );
		}
		
		foreach( BannerInfo item in items) {
			TopBannerItem bannerItem = null;
			// Tutorial-battle and mission entries are never shown in this strip.
			if( item.type == BannerType.TutorialBattle) {
				continue;
			}
			if (item.type == BannerType.Mission) {
				continue;
			}
			// Raid banner times always come from the raid info, not from the banner list
			// entry, so they are taken before the visibility check below.
			if( item.type == BannerType.RaidBoss ) {
				item.start = DataManager.gameinfo.raid.event_start;
				item.end = DataManager.gameinfo.raid.event_end;
			}
			// A start or end of 0 means no limit on that side; otherwise the banner is skipped
			// before its start or after its end, compared with server time.
			if( item.start > 0 && DataManager.getServerTime() < item.start ) {
				continue;
			}
			if( item.end > 0 && DataManager.getServerTime() > item.end ) {
				continue;
			}

			if( item.type == BannerType.CompMapEvent ) {
				// Cover banners from the list need the cover event open; a kept one also
				// suppresses the cover fallback below.
				if( !DataManager.cover.isOpen ) {
					continue;
				}
				isExistCover = true;
			}

			if( item.type == BannerType.RaidBoss ) {
				isExistRaid = true;
				// When the raid list is enabled the banner art name is replaced before the banner
				// is created.
				if( DataManager.raid.listEnable ) {
					item.name = "banner_MajinShurai_01";
				}
			}

			if( item.type == BannerType.SpecialQuest ) {
				isExistS = true;
			}

			if ( item.type == BannerType.Casino ) {
			  isExistCasino = true;
			}

			int target = (int)(item.target);
			// Same mask rule as `targetFlag`; a non-zero target with no shared bit hides the
			// banner.
			if (target != 0 && (targetFlag & target) == 0)
			{
				continue;
			}

			if( bannerPrefab == null ) {
				bannerPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_SimpleTex" ) as GameObject;
			}
			var obj = NGUITools.AddChild( parent, bannerPrefab );
			obj.name = string.Format( "{0:D3}_TopBannerItem", count++ );
			
			bannerItem = obj.GetComponent< TopBannerItem >();
			bannerItem.Initialize( gameObject, _dummyBannerTex, item );
		}
		
		EpisodeList[] list = DataManager.episode.getCampaginEpisode();
		if (list != null) {
			for (int i = 0; i < list.Length; i++)
			{
				if( list[i].hide == true ) {
					continue;
				}
				
				// Only the first episode of each campaign entry is read; every quest in it whose
				// digest, area and place are found becomes a chain-quest banner.
				EpisodeInfo episode = list[i].episode[0];
				int[] quest = episode.quest;
				if( quest != null ) {
					for( int j = 0; j < quest.Length; j++ ) {
						var digest = DataManager.quest.findDigest(quest[j]);
						if( digest != null ) {
							var area = DataManager.map.getAreaInfo( digest.area_id );
							if( area == null ) {
								continue;
							}
							var place = area.getPlace(digest.place_id);
							if( place == null ) {
								continue;
							}
							bool isPlayable = DataManager.quest.isPlayable( digest.quest_id );
							bool isEnable = place.enable;
							bool isCapped = area.isCapped;
							// A quest banner needs the quest playable, its place enabled and its
							// area not capped.
							if( isPlayable && isEnable && !isCapped ) {
								if( questPrefab == null ) {
									questPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_Common" ) as GameObject;
								}
								var obj = NGUITools.AddChild( parent, questPrefab );
								obj.name = string.Format( "{0:D3}_TopBannerItem", count++ );
								TopBannerChain bannerItem = obj.GetComponent< TopBannerChain >();
								BannerInfo item = new BannerInfo();
								item.type = BannerType.ChainQuest;
								item.quest_id = digest.quest_id;
								item.area_id = digest.area_id;
								item.place_id = digest.place_id;
								
								bannerItem.Initialize( gameObject, item );
							}
						}
					}
				}
			}
		}

		EpisodeList[] sList = DataManager.episode.getSideStoryEpisode();
		if (sList != null) {
			for (int i = 0; i < sList.Length; i++)
			{
				if( sList[i].hide == true ) {
					continue;
				}
				
				// Same walk as the campaign loop, but the created banners are typed SideStory.
				EpisodeInfo episode = sList[i].episode[0];
				int[] quest = episode.quest;
				if( quest != null ) {
					for( int j = 0; j < quest.Length; j++ ) {
						var digest = DataManager.quest.findDigest(quest[j]);
						if( digest != null ) {
							var area = DataManager.map.getAreaInfo( digest.area_id );
							if( area == null ) {
								continue;
							}
							var place = area.getPlace(digest.place_id);
							if( place == null ) {
								continue;
							}
							bool isPlayable = DataManager.quest.isPlayable( digest.quest_id );
							bool isEnable = place.enable;
							bool isCapped = area.isCapped;
							if( isPlayable && isEnable && !isCapped ) {
								if( questPrefab == null ) {
									questPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_Common" ) as GameObject;
								}
								var obj = NGUITools.AddChild( parent, questPrefab );
								obj.name = string.Format( "{0:D3}_TopBannerItem", count++ );
								TopBannerChain bannerItem = obj.GetComponent< TopBannerChain >();
								BannerInfo item = new BannerInfo();
								item.type = BannerType.SideStory;
								item.quest_id = digest.quest_id;
								item.area_id = digest.area_id;
								item.place_id = digest.place_id;
								
								bannerItem.Initialize( gameObject, item );
							}
						}
					}
				}
			}
		}
		
		// Fallback raid banner when the server list had none; its name depends on whether the raid
		// list is enabled, and its times come from the raid info.
		if( isExistRaid == false ) {
			if( DataManager.gameinfo.raid.isOpen ) {
				var item = new BannerInfo();
				item.type = BannerType.RaidBoss;
				item.name = DataManager.raid.listEnable ? "banner_MajinShurai_01" : "banner_Rade_event_01";
				item.start = DataManager.gameinfo.raid.event_start;
				item.end = DataManager.gameinfo.raid.event_end;

				if( bannerPrefab == null ) {
					bannerPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_SimpleTex" ) as GameObject;
				}
				var obj = NGUITools.AddChild( parent, bannerPrefab );
				obj.name = string.Format( "{0:D3}_TopBannerItem", count++ );
				
				TopBannerItem bannerItem = obj.GetComponent< TopBannerItem >();
				bannerItem.Initialize( gameObject, _dummyBannerTex, item );
			}	
		}

		// Fallback cover banner uses the distribution start and end rather than the event times.
		if( isExistCover == false ) {
			if( DataManager.gameinfo.cover.isOpen ) {
				var item = new BannerInfo();
				item.type = BannerType.CompMapEvent;
				item.name = "banner_travel_event_01";
				item.start = DataManager.gameinfo.cover.dist_start;
				item.end = DataManager.gameinfo.cover.dist_end;

				if( bannerPrefab == null ) {
					bannerPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_SimpleTex" ) as GameObject;
				}
				var obj = NGUITools.AddChild( parent, bannerPrefab );
				obj.name = string.Format( "{0:D3}_TopBannerItem", count++ );
				
				TopBannerItem bannerItem = obj.GetComponent< TopBannerItem >();
				bannerItem.Initialize( gameObject, _dummyBannerTex, item );
			}	
		}
		
		// Fallback special-quest banner built from the first quest of type Other, and only if that
		// quest has a digest.
		if( isExistS == false ) {
			QuestCurrent[] sList2 = DataManager.quest.getAllQuest( QuestType.Other );
			if (sList2.Length > 0)
			{
				var digest = DataManager.quest.findDigest( sList2[ 0 ].id );
				if( digest != null ) {
					var item = new BannerInfo();
					item.type = BannerType.SpecialQuest;
					item.quest_id = digest.quest_id;
					item.name = "banner_SpecialQuest_01";
					item.start = sList2[ 0 ].start;
					item.end = sList2[ 0 ].end;
					item.area_id = digest.area_id;
					item.place_id = digest.place_id;
					
					if( bannerPrefab == null ) {
						bannerPrefab = Resources.Load( "2D/Prefab/Map/TopBanner_SimpleTex" ) as GameObject;
					}
					var obj = NGUITools.AddChild( parent, bannerPrefab );
					obj.name = string.Format( "{0:D3}_TopBannerItem", count++ );
					
					TopBannerItem bannerItem = obj.GetComponent< TopBannerItem >();
					bannerItem.Initialize( gameObject, _dummyBannerTex, item );
				}
			}
		}
		
		// Repositions the table after all children are added so the new banners are laid out.
		_nullEventBanner.Reposition();
	}

	// プレゼントのカウント更新
	void UpdatePresentNum() {
		// While the quick-info panel is shown the present button is hidden and nothing else is
		// updated; SetActive is called only when the state actually changes.
		if( PanelQuickInfo.onShow ) {
			if( _presentIcon.gameObject.activeSelf ) {
				_presentIcon.gameObject.SetActive(false);
			}
			return;
		} else {
			if( !_presentIcon.gameObject.activeSelf ) {
				_presentIcon.gameObject.SetActive(true);
			}
		}
		
		int num = DataManager.user.player.presentCnt;
		if( num > 0 ) {
			// The badge animation is started only if not already playing, so it is not restarted
			// every frame.
			if( _presentAnim.animation.isPlaying == false ) {
				_presentAnim.animation.Play();
			}
			_presentIcon.isEnabled = true;
			_presentNumIcon.SetActive(true);
			_presentNum.text = num.ToString();
			
			Vector3 scl = _presentNum.transform.localScale;
			// Two-digit counts use scale 20 and three or more digits use 15; for example 99 gives
			// 20 and 100 gives 15.
			if( num < 100 ) {
				scl.x = scl.y = 20.0f;
			} else {
				scl.x = scl.y = 15.0f;
			}
			_presentNum.transform.localScale = scl;
		} else {
			// Checking the badge stops and rewinds the animation only on the frame the count drops
			// to zero, sampling frame 0 to reset its pose.
			if( _presentNumIcon.activeSelf ) {
				_presentAnim.animation.Stop();
				_presentAnim.SampleAnimation( _presentAnim.animation.clip, 0.0f );
			}
			_presentIcon.isEnabled = false;
			_presentNumIcon.SetActive(false);
		}
	}

	// チュートリアルボタンの座標を取得
	public GameObject GetPresentIcon() {
		return _presentIcon.gameObject;
	}

	// ワールドマップをセットする
	public void SelectWorld( int worldID ) {
		// IDs of 0 or below become world 1, as in SaveLastWorldId.
		if (worldID <= 0) worldID = 1;

		// worldInfoからワールドマップを作る
		_panelMap.CreateMap ( worldID );

		daWorldInfo worldInfo = DataManager.map.getWorldInfo(worldID);			
		if( worldInfo != null ) {
			_homeName.text = worldInfo.name;
		} else {
			// A world with no info shows the localized fallback title instead of a name.
			_homeName.text = Localization.instance.Get("ID_UI_SELECT_AREA");
		}


		// When the map is not yet ready, LoadWait makes Update finish the transition and swipe the
		// list out later.
		bool isReady = _panelMap.IsMapReady();
		if( isReady ) {
			SequenceManager.FinishTransition();

			_panelWorldList.Swipe(PanelWorldList.SwipeState.Out);
		} else {
			_state = HomeState.LoadWait;
		}
	}

	// クエスト選択
	public void SelectArea( int areaID ) {
		daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaID);
		if( areaInfo != null ) {
			// まだ挑戦できないぜ！
			if( areaInfo.rank > DataManager.user.player.lv ) {
				string str = Localization.instance.Get("ID_DESC_SELECT_AREA");
				string text = StrFormat.Replace(str, new string[]{areaInfo.rank.ToString()});
					
				this.CreateCommonDialog();
				_commonDialog.SetCommonDialog(
					(bool ret)=>{
						DebugUtils.Assert(this!=null,Localization.instance.Get("ID_DEBUG_LABMDA"));
						if(this==null)return;
						
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

						_commonDialog.Dismiss(true);
						_commonDialog = null;
					},
					PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution",
					text,
					true, false
				);
				_commonDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_OK") );

				return;
			}
		}

		// An area with no info is still selected; only a known area with too high a rank is
		// refused.
		_selectedArea = areaID;
		_state = HomeState.SelectArea;
		
	}

	// チャプターアイコンを叩いた
	void SelectEventArea() {
		// Between the cover event end and the distribution end the event is shown as over and
		// nothing is loaded.
		if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime () &&
			DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
			SequenceManager.SetErrorWindow(r => {}, 
			                               Localization.instance.Get("ID_MSG_END_CHRONICLE"),
			                               Localization.instance.Get("ID_UI_OK"), null);
			return;
		}
		int target = DataManager.gameinfo.cover.area_id;		
		// A negative point value leads to a cover data fetch and the opening drama; otherwise the
		// cover area is selected directly. The fetch path moves through CoverInfoUpdate and
		// CoverDramaLoading to CoverOpeningDrama, and any failure shows an error and returns to
		// Update.
		if( DataManager.cover.point < 0 ) {
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.updateCoverData(
				(ret)=>{
					// The end-of-event check is repeated after the fetch because time passes while
					// the request runs.
					if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime () &&
						DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
						SequenceManager.ShowProgressIcon(false);
						SequenceManager.SetErrorWindow(r => {}, 
						                               Localization.instance.Get("ID_MSG_END_CHRONICLE"),
						                               Localization.instance.Get("ID_UI_OK"), null);
						_state = HomeState.Update;	// back to the map
						return;
					}

					// The failure dialog appends the numeric result code to the network error
					// text.
					if( ret != DP_RESULT.COMPLETED ) {
						SequenceManager.ShowProgressIcon(false);
						SequenceManager.SetErrorWindow(r => {}, 
						                               Localization.instance.Get("ID_MSG_NETWORK_ERROR") + 
						                               Localization.instance.Get("ID_MSG_CANT_PLAY_CHRONICLE") + 
							StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"),
							                  new string[]{((int)ret).ToString()}),
						                               Localization.instance.Get("ID_UI_OK"), null);
						_state = HomeState.Update;
						return;
					}
					
					DataManager.accessor.getCoverOpeninng(
						(res, dramaData)=>{
							if( res != DP_RESULT.COMPLETED ) {
								SequenceManager.ShowProgressIcon(false);
								SequenceManager.SetErrorWindow(r => {}, 
								                               Localization.instance.Get("ID_MSG_NETWORK_ERROR") + 
									Localization.instance.Get("ID_MSG_CANT_PLAY_CHRONICLE") + 
										StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"),
										                  new string[]{((int)res).ToString()}),
								                               Localization.instance.Get("ID_UI_OK"), null);
								_state = HomeState.Update;
								return;
							}
							SequenceManager.ShowProgressIcon(false);
							DebugUtils.Assert(this!=null,Localization.instance.Get("ID_DEBUG_LABMDA"));
							if(this==null)return;
							
							// Drama data and the target area are stored for the sequence that
							// plays the drama and then opens the area map.
							SeqEvent.SetDramaInfo( dramaData, "Map" );
							SeqMap._currentAreaID = target;
							SeqMap._currentMapType = SeqMap.MapType.Area;
							
							// ドラマ再生シーケンスへ
							_state = HomeState.CoverOpeningDrama;
							
						});
					_state = HomeState.CoverDramaLoading;
					
				});
			_state = HomeState.CoverInfoUpdate;
		} else {
			_selectedArea = target;
			_state = HomeState.SelectArea;
		}
	}

	// プレゼント
	void SelectPresent() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = HomeState.SelectPresent;
	
	}

	void SelectPullTab() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_panelWorldList.BringIn(SeqMap._currentWorldID);

	}
	
	/// <summary>
	/// Every banner tap plays the confirm sound first; then each banner type leads to a sequence
	/// change, a stored selection with the SelectBanner state, or a web page or dialog.
	/// </summary>
	void SelectBanner( BannerInfo info ) {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		switch( info.type ) {
		case BannerType.Gacha:
			bool flag = false;
			// The lottery opens in area and place mode only if the area is enabled and not capped
			// and the place exists and is enabled; any other case falls back to global mode.
			if( info.area_id > 0 && info.place_id >= 0 ) {
				daAreaInfo info2 = DataManager.map.getAreaInfo( info.area_id );
				if( info2 != null && info2.enable && !info2.isCapped ) {
					daPlaceInfo info3 = info2.getPlace( info.place_id );
					if( info3 != null && info3.enable  ) {
						SeqLottery.SetAreaPlaceMode( info.area_id, info.place_id );
						flag = true;
					}
				}
			}
			if( !flag )
				SeqLottery.SetGlobalMode();
			SequenceManager.ChangeSequence( "Lottery" );
			break;

		case BannerType.CompMapEvent:
			if( DataManager.cover.isPlayable ) {
				SelectEventArea();
			} else {
				// A banner URL overrides the default cover info page.
				string url = info.url != null? info.url : DataManager.accessor.getWebURL("web/cover");

				ShowWebDialog( Localization.instance.Get("ID_UI_CHRONICLE_INFO"), url);
			}
			break;

		case BannerType.RaidBoss:
			
			if( DataManager.gameinfo.raid.isOpen == false ) {
				this.CreateCommonDialog();
				_commonDialog.SetCommonDialog(
					(bool result)=>{
						DebugUtils.Assert(this!=null,Localization.instance.Get("ID_DEBUG_LABMDA"));
						if(this==null)return;
						
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					},
					PanelCommonDialog.TitleType.None, string.Empty,
					DataManager.gameinfo.raid.isBefore ?  Localization.instance.Get("ID_MSG_WAIT_FOR_RAID_OPEN") : Localization.instance.Get("ID_MSG_CLOSE_RAID"),
					true, false
					);	
				_commonDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_OK") );
			} else {
				// With the raid list enabled the raid town is selected for the caller; otherwise
				// the raid info page is shown.
				if ( DataManager.raid.listEnable ) {
					SeqMap._currentAreaID = -1;
					SeqMap._currentTownID = SeqMap._raidBossTownID;	// レイド街ID
					_state = HomeState.SelectBanner;
				} else {
					string url = info.url != null? info.url : DataManager.accessor.getWebURL("web/raid");

					ShowWebDialog( Localization.instance.Get("ID_UI_RAID_EVENT_INFO"), url);
				}
			}
			break;
		case BannerType.SpecialQuest:
		case BannerType.ChainQuest:
		case BannerType.SideStory:
		case BannerType.Casino:
			// Quest-type banners jump to their place only if the area and place both exist; else
			// the banner URL, if any, opens as a web dialog.
			daAreaInfo areaInfo = DataManager.map.getAreaInfo(info.area_id);
			if( areaInfo != null && areaInfo.getPlace(info.place_id) != null ) {
				SeqMap._currentWorldID = areaInfo.worldId;
				SeqMap._currentAreaID = info.area_id;
				SeqMap._currentTownID = info.place_id;
				
				// Saving the world and the last-from and last-to values keyed by area lets the map
				// reopen at this place; -1 is stored for the destination.
				PlayerPrefs.SetInt("WorldId" + TalrorixPlugin.PlayerPref, areaInfo.worldId );
				PlayerPrefs.SetInt("LastFrom" + TalrorixPlugin.PlayerPref + info.area_id, info.place_id);
				PlayerPrefs.SetInt("LastTo" + TalrorixPlugin.PlayerPref + info.area_id, -1);
				
				_state = HomeState.SelectBanner;
			} else if( info.url != null ) {
				ShowWebDialog( Localization.instance.Get("ID_UI_QUEST_INFO"),  info.url);
			}
			break;
			
		case BannerType.Information:
			int target = (int)(info.target);
			// Same target mask rule as in the banner list; information pages open in the in-game
			// web dialog.
			if (target == 0 || (targetFlag & target) != 0)
			{				
				if( info.url != null ) {
					ShowWebDialog( "【Information】", info.url );
				}
			}

			break;
		case BannerType.InfoExt:
			target = (int)(info.target);
			if (target == 0 || (targetFlag & target) != 0)
			{				
				if( info.url != null ) {
					// InfoExt opens the URL in the device browser through Application.OpenURL
					// rather than the in-game dialog.
					Application.OpenURL(info.url);
				}
			}
			break;
		
		case BannerType.Shop:
			SequenceManager.ChangeSequence( "Shop" );
			break;
		
		case BannerType.Compose:
			SequenceManager.ChangeSequence( "Compose" );
			break;
		
		case BannerType.Present:
			SequenceManager.ChangeSequence( "Present" );
			break;
			
		case BannerType.RingShop:
			SeqLottery.SetRingMode();
			SequenceManager.ChangeSequence("Lottery");
			break;
		}
	}

	void OnTapInformation() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		string url = DataManager.accessor.getWebURL( "web/info" );
		ShowWebDialog( Localization.instance.Get("ID_UI_NOTIVE_INFO"),url);
	}
	
	/// <summary>
	/// Loads and instantiates the web panel; on close it dismisses itself and marks news as shown.
	/// </summary>
	void ShowWebDialog( string header, string src ) {
		var prefab = Resources.Load( "2D/Prefab/Common/Panel_Web" ) as GameObject;
		var obj = Instantiate(prefab) as GameObject;
		obj.name = "Panel_Web";
		
		var webDialog = obj.GetComponent< PanelWebDialog >();
		
		string url = src;
		if( !src.Contains("http://") && !src.Contains("https://") )
		{
			url = DataManager.accessor.getWebURL( src );
		}
		webDialog.SetWebViewDialog( 
			(sel) => {
				DebugUtils.Assert(this!=null,Localization.instance.Get("ID_DEBUG_LABMDA"));
				if(this==null)return;
				
				webDialog.Dismiss(true);
				DataManager.session.setNewsShown();
			},
			header, url
			);
	}
	
	private void CreateCommonDialog() {
		// Only one common dialog may exist; the assert flags a second request in development, and
		// the null check below avoids creating a duplicate.
		DebugUtils.Assert(_commonDialog==null,"既に何かのCommonDialogが出ているようですよ！！");
		
		if( _nullCommonDialog == null ) {
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		
		if( _commonDialog == null ) {
			// The dialog prefab is instantiated as a child of the cached parent through NGUITools,
			// so it joins that parent's UI layer.
			GameObject obj = NGUITools.AddChild( _nullCommonDialog, Resources.Load ("2D/Prefab/Common/Panel_Common") as GameObject );
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	public void onEventButtonClicked() {
		// A ticket is requested first; only a result code of 0 builds the page address, and any
		// other code does nothing.
		TalrorixPlugin.GetTicket (
			(int code, string msg) => {
				if( code == 0 ) {
					// The query string carries game, area and channel IDs, the ticket, the app
					// version, the device model and the network state, with fixed system, other
					// and state values.
					var url = new System.Text.StringBuilder();
					url.AppendFormat("https://events.publisher.example/cc/?appid={0}&areaid={1}&ticket={2}&gameversion={3}",
					                 TalrorixPlugin._selravikGameID, TalrorixPlugin._areaID, TalrorixPlugin.Ticket, AppInit.appVersion);
					url.Append("&system=android");
					url.AppendFormat("&platform={0}&network={1}&channel={2}&other={3}&state={4}",
					                 SystemInfo.deviceModel, NativePlugin.getNetworkState(), TalrorixPlugin._channelID,
					                 "n/a", "1");
					ShowWebDialog(Localization.instance.Get("ID_UI_EVENT_SDK_INFO"), url.ToString());
				}
			});
	}
}
