/*
 * Draws one entry in a list of timed quests. InitCasinoItem fills the labels from a CasinoData
 * record and looks up the quest's progress digest. From that digest it sets the entry-restriction
 * badge, the gold, silver and best times, and the mission marker. A placeholder icon appears at
 * once, and Update keeps asking the texture manager until the real icon texture is ready; Update
 * also swaps the difficulty and stage captions every few seconds. SetMissionIcon,
 * SetMissionClearEffect and EffectTweenEnd share the marker state in _missionId and
 * _playMissionClearEffect, and taps are passed to the parent object by SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class CasinoListItem : MonoBehaviour {

	//	---------------------------------------------------------------------------------------
	/// <summary>
	/// UI変数
	/// </summary>
	public UISprite				_baseSprite;			// ベースのスプライト
	public UISprite				_ticketSprite;			// チケットのスプライト

	public UITexture			_iconTex;				/// 画像全体
	public UILabel				_QuestName;				/// クエスト名
	public UILabel				_QuestLv;				/// クエストLV
	public UILabel				_QuestStage;			/// ステージ名
	public UILabel				_TicketNum;				/// チケット枚数
	public UILabel				_timeBest;				/// 自己最速記録
	public UILabel				_timeGold;				/// 金クリア時間
	public UILabel				_timeSilver;			/// 銀クリア時間
	public UnityEngine.GameObject _missionIcon;
	public UnityEngine.GameObject _missionIconEffect;
	public UnityEngine.GameObject _nullMissionNo;
	public UILabel _txtMissionNo;
	public TweenTransform _missionEffectTween;
	public UnityEngine.GameObject _missionEffect;

	/// <summary>
	/// Set by InitCasinoItem; labels, best time and the digest lookup all read from this record.
	/// </summary>
	public CasinoData			_casinoData;			/// 該当クエスト情報

	//	---------------------------------------------------------------------------------------
	/// <summary>
	/// 変数定義
	/// </summary>
	private QuestDigest			_questDigest;			/// 該当クエスト情報ダイジェスト
	private GameObject 			_parentObj;				/// 親オブジェクト
	private readonly string 	_activeFrame		= "main_gui_raid_list_01";
	private readonly string 	_finishedFrame		= "main_gui_raid_list_02";
	private readonly string		_ticketTexName		= "main_gui_icon_ticket_03";
	private MapTextureManager	_texManager;			/// テクスチャを取得するクラス
	/// <summary>
	/// Name of the icon texture that Update waits for; an empty name means the placeholder icon
	/// stays.
	/// </summary>
	private string				_iconTexName;			/// Iconをつくるためのファイル名を格納する
	/// <summary>
	/// InitCasinoItem sets this when a texture name exists; Update checks it every frame and clears
	/// it once the texture has been assigned.
	/// </summary>
	private	bool				_setIcon;				/// アイコンの設定ができているか否か
	/// <summary>
	/// Mission lookup index for the marker, -1 when no mission is marked; the parent receives it
	/// when the marker is tapped.
	/// </summary>
	private int _missionId;
	/// <summary>
	/// True while a cleared-mission effect is armed or playing; SetMissionIcon returns at once
	/// while it is set, so the marker is not rebuilt during the effect.
	/// </summary>
	private bool _playMissionClearEffect;

	private readonly Color _colorBlue  = new Color( 0.314f, 0.176f, 1.0f, 1.0f );
	private readonly Color _colorRed   = new Color( 1.0f, 0.098f, 0.784f, 1.0f );
	private readonly Color _txtColOutline = new Color( 0.047f, 0.0f,  0.54f, 1.0f );
	private readonly Color _txtCol        = new Color( 0.85f,  0.86f, 0.95f, 1.0f );

	//	---------------------------------------------------------------------------------------
	/// <summary>
	/// [Casino] 条件：制限
	/// UI変数
	/// </summary>
	public GameObject _nullLimitedIcon;							// Active/Nonactive
	public UISprite _limitedIconBase;							// ベースのスプライト
	public GameObject _costRegulation;							// Active/Nonactive
	public UILabel _costNum;									// 数値情報
	public UILabel _costShadow;									// 数値情報(後ろにある影のやつ。黒いやつ)
	public GameObject _rareRegulation;							// Active/Nonactive
	public UISprite _rare;										// 数値情報
	public GameObject _jobRegulation;							// Active/Nonactive
	public GameObject _jobCategory1;							// Active/Nonactive
	public UISprite _jobCat1First;
	public GameObject _jobCategory2;							// Active/Nonactive
	public UISprite _jobCat2First;
	public UISprite _jobCat2Second;
	public UISprite _limitedCompare;							// 以下、等、不可、制限なしのどれか

	//	---------------------------------------------------------------------------------------
	/// <summary>
	/// Awake関数
	/// </summary>
	// Use this for initialization
	void Awake() {
		// Until InitCasinoItem has quest data, no mission is marked and the marker and its effect
		// stay hidden.
		_setIcon 		= false;
		_missionId      = -1;
		_missionIcon.SetActive(false);
		_missionIconEffect.SetActive(false);
		_playMissionClearEffect = false;
		_fDispCounter = 0.0f;
		_dispSubType = DispSubType.Difficulty;
	}

	//	---------------------------------------------------------------------------------------
	/// <summary>
	/// 更新関数(各種指示はここから行う)
	/// </summary>
	// Update is called once per frame
	void Update() {
		// アイコンを取り付ける
		// リソース読み込みが完了してから取り付けたいので、その部分を含む。
		if(_setIcon) {
			// Gives null until the texture is loaded, so _setIcon stays true and the lookup
			// repeats on the next frame.
			Texture2D tex = _texManager.GetIconTexture( _iconTexName );
			if( tex != null ) {
				_iconTex.enabled	= false;
				_iconTex.mainTexture= tex;
				_iconTex.enabled	= true;
				_setIcon			= false;
			}
		}

		// Captions cycle only when a stage name is set: after stageDipsCount (3 s) the tweens play
		// forward to show the stage, after another 3 s they play back to show the difficulty, and
		// so on.
		if( _QuestStage.text != null && _QuestStage.text.Length > 0 ) {
			_fDispCounter += Time.deltaTime;

			if( _fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Difficulty ) {
				_tweenDifficulty			.Play(true);
				_tweenDifficultyAttension	.Play(true);
				_tweenStage					.Play(true);
				_tweenStageAttension		.Play(true);
				_fDispCounter = 0.0f;
				_dispSubType = DispSubType.Stage;
			}
			else if( _fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Stage ) {
				_tweenDifficulty			.Play(false);
				_tweenDifficultyAttension	.Play(false);
				_tweenStage					.Play(false);
				_tweenStageAttension		.Play(false);
				_fDispCounter = 0.0f;
				_dispSubType = DispSubType.Difficulty;
			}
		}
	}

	//	---------------------------------------------------------------------------------------
	/// <summary>
	/// データ表示を初期化する
	/// 初回と、ステージ切り替え時に使う
	/// </summary>
	public void InitCasinoItem( MapTextureManager mapTexManager, GameObject parent, CasinoData data ) {
		_texManager = mapTexManager;
		_parentObj	= parent;
		_casinoData = data;

		// アイコンのテクスチャ名を決定する
		_iconTexName = _texManager.GetIconTexName(MapTextureManager._iconIdCasino);

		// 名称、LV
		_QuestName.text = _casinoData.quest_name;
		_QuestLv.text = _casinoData.quest_lv.ToString ();
		_QuestStage.text = _casinoData.quest_stage;
		// A ticket_num of 2 is shown as "×2".
		_TicketNum.text = "×" + _casinoData.ticket_num;

		// 該当クエストダイジェストに格納
		_questDigest = DataManager.quest.getDigestProgress(_casinoData.quest_id);

		// アイコンにテクスチャを設定
		_iconTex.enabled = false;
		// A fixed texture, or a dummy one if that fails, is shown straight away so the icon is
		// never blank while Update waits for the named texture.
		_iconTex.mainTexture = _texManager.GetIconTexture("QI_casino01");
		if (_iconTex.mainTexture == null) {	// 失敗したら
			_iconTex.mainTexture = _texManager.GetDummyIconTex();
		}
		_iconTex.enabled = true;

		// 条件に制限があるクエストか
		if (_questDigest.entry_limited == null) {

			// 該当がないため、見えてた制限情報を消す
			if (_nullLimitedIcon.activeSelf == true) {
				// The item can be initialised again for another stage, so any restriction badge
				// left from an earlier quest is hidden and the normal icon restored.
				_nullLimitedIcon.SetActive(false);
			}
			// アイコンのほうを復活
			if (_iconTex.gameObject.activeSelf == false) {
				_iconTex.gameObject.SetActive(true);
			}
		}
		else {
			// 制限情報を設定
			setLimitedQuestIcon();
		}

		// 取り付けない場合はここでおわる
		if( _iconTexName.Length <= 0 ) {
			// With no texture name, Update never replaces the placeholder icon.
			_setIcon = false;
		}
		else {
			_setIcon = true;
		}

		// Reads reward times from _questDigest, so it must run after the digest lookup above.
		setTime();

		// Clearing the armed-effect flag first lets SetMissionIcon rebuild the marker for the new
		// data instead of returning early.
		_playMissionClearEffect = false;
		_missionId = -1;
		SetMissionIcon();
	}

	/// <summary>
	/// クリアタイムを設定する
	/// Gold,Silverを計算する必要がある
	/// </summary>
	void setTime() {

		int mintime;
		int maxtime;

		// Times are stored in hundredths of a second and cut to whole seconds: gold_time 3000 and
		// silver_time 4500 give "0～30秒" and "30～45秒". The silver range starts where the gold range
		// ends.
		mintime = 0;
		maxtime = _questDigest.casino_reward.gold_time	/ 100;
		_timeGold .text = mintime.ToString () + "～" + maxtime.ToString () + "秒";

		mintime = _questDigest.casino_reward.gold_time	/ 100;
		maxtime = _questDigest.casino_reward.silver_time / 100;
		_timeSilver .text = mintime.ToString () + "～" + maxtime.ToString () + "秒";

		// best_time 12345 splits into 123 seconds and 45 hundredths, shown as "123.45sec"; the
		// fraction is padded, so 1205 shows "12.05sec".
		int strtime = _casinoData.best_time / 100;
		int fractime = _casinoData.best_time % 100;

		// Any best time above 999 whole seconds is shown as the fixed maximum.
		if( strtime > 999 ) {
			_timeBest.text = "999.99sec";
			_baseSprite.spriteName = _activeFrame;
		}
		else if (strtime > 0 || fractime > 0) {
			_timeBest.gameObject.SetActive (true);
			_timeBest.text = strtime.ToString ();
			_timeBest.text += ".";
			_timeBest.text += fractime.ToString ("00");
			_timeBest.text += "sec";
			_baseSprite.spriteName = _activeFrame;
		}
		else {
			// A best time of zero means no record; the dashes are written only when the label
			// object is already active.
			if( _timeBest.gameObject.activeSelf ) {
				_timeBest.gameObject.SetActive (true);
				_timeBest.text = string.Format( "--.--" );
				_baseSprite.spriteName = _activeFrame;
			}
		}
	}

	/// <summary>
	/// オブジェクトを殺す
	/// </summary>
	public void DestroyItem() {
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// オブジェクトを表示する
	/// </summary>
	public void BringIn() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// オブジェクトを非表示にする
	/// </summary>
	public void Dismiss() {
		gameObject.SetActive(false);
	}

	// 決定した場合
	private void Execute() {
		// Passes the shown icon to the texture manager as the selected quest icon, then sends the
		// digest to the parent's SelectCasino handler.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_texManager.SetSelectedQuestIcon( ((Texture2D)_iconTex.mainTexture) );
		_parentObj.SendMessage( "SelectCasino", _questDigest );
	}

    /// <summary>
    /// Hides every effect object and clears the armed flag before calling SetMissionIcon, which
    /// would otherwise return at once. The marker is then rebuilt from the current mission data.
    /// </summary>
    private void EffectTweenEnd()
    {
        _missionEffectTween.gameObject.SetActive(false);
        _missionEffect.SetActive(false);
        _missionIcon.SetActive(false);
        _missionIconEffect.SetActive(false);
        _playMissionClearEffect = false;
        SetMissionIcon();
    }

	private void SelectMissionIcon()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Sends _missionId, the lookup index chosen by SetMissionIcon.
		_parentObj.SendMessage("ShowMissionInfo", _missionId);
	}

	public int GetMissionId()
	{
		return _missionId;
	}

	public void SetMissionIcon()
	{
		// Keeps the marker unchanged while a clear effect is armed; EffectTweenEnd and
		// InitCasinoItem clear the flag first.
		if(_playMissionClearEffect)
		{
			return;
		}
		// Each lookup gives an index, or a negative value when this quest has no mission in that
		// status.
		var challenge_mission_idx = DataManager.missionlist.IsMissionExist( _questDigest.quest_id, MissionStatus.Challenge );
		var cleared_mission_idx = DataManager.missionlist.IsMissionExist( _questDigest.quest_id, MissionStatus.Cleared );
		
		MissionDigest mission = null;
		bool is_display = false;

		//演出条件としてクリアしたミッションが残っている
		if( cleared_mission_idx >= 0 )
		{
			// A cleared mission wins only when the town's quest-effect flag is set, this quest was
			// the last one played, and the mission is in the list challenged in that play. In that
			// case the clear effect is armed.
			mission = DataManager.missionlist.GetDigestProgress( cleared_mission_idx );
			if( mission != null && PanelTown._setQuestEffect && DataManager.quest.lastPlayedQuest != null && DataManager.quest.lastPlayedQuest.quest_id == _questDigest.quest_id )
			{
				List<MissionDigest> lastChallengedMission = DataManager.missionlist.lastChallengedMission;

				if(lastChallengedMission != null)
				{
					for(int i = 0;i < lastChallengedMission.Count;i++)
					{
						if(lastChallengedMission[i].id == mission.id)
						{
							is_display = true;
							_playMissionClearEffect = true;
							_missionId = cleared_mission_idx;
							break;
						}
					}
				}
			}
		}

		//演出でクリアミッションを表示しない場合は、挑戦中を表示する
		if (!is_display)
		{
			// Otherwise an ongoing challenge mission is marked, and no effect is armed.
			if( challenge_mission_idx >= 0 )
			{
				mission = DataManager.missionlist.GetDigestProgress( challenge_mission_idx );

				//挑戦中ミッションがあればする挑戦中アイコン
				if( mission != null )
				{
					is_display = true;
					_missionId = challenge_mission_idx;
				}
			}
		}

		//ミッションアイコンを設定する
		_missionIcon.SetActive( is_display );

		//エフェクトを再生されないようにする
		_missionIconEffect.SetActive(false);

		// Becomes true only when the marked mission has a non-empty sub_id, which is then shown in
		// the number label.
		bool is_null_mission_no = false;

		if( is_display)
		{
			// Shows the highlight again if this mission is the one currently selected.
			ResetMissionFlgAnimation();

			if( mission != null && mission.sub_id != null && mission.sub_id.Length > 0 )
			{
				is_null_mission_no = true;
				_txtMissionNo.text = mission.sub_id;
			}
		}

		_nullMissionNo.SetActive(is_null_mission_no);
		// The flying effect stays hidden until SetMissionClearEffect starts it.
		_missionEffectTween.gameObject.SetActive(false);
		_missionEffect.SetActive(false);
	}

	public bool SetMissionClearEffect()
	{
		// Does nothing and returns false unless the marker is visible and SetMissionIcon has armed
		// a cleared-mission effect.
		if( _missionIcon.activeSelf == false || _playMissionClearEffect == false )
		{
			return false;
		}
		_missionIconEffect.SetActive(true);
        _missionEffectTween.gameObject.SetActive(true);
        _missionEffect.SetActive(true);

		// The tween flies toward a transform given by the parent's PanelTown; without that
		// component the effect objects are shown but not tweened.
		PanelTown town = _parentObj.GetComponent<PanelTown>();

		if(town != null)
		{
            _missionEffectTween.to = town.GetEffectTargetTrans();
            _missionEffectTween.ResetForward();
            _missionEffectTween.Play(true);
		}

		return true;
	}

	public void ResetMissionFlgAnimation()
	{
        // Only a visible marker with a valid mission is highlighted, and only when its index
        // matches the quest mission selected in PanelMissionBase.
        if (_missionIcon.activeSelf == false || _missionId < 0)
        {
            return;
        }

        if (PanelMissionBase._selectedQuestMission == _missionId)
        {
            if(_missionIconEffect.activeSelf == false)
                _missionIconEffect.SetActive(true);
        }
	}
	
	//	------------------------------------------------------------------------------
	private void setLimitedQuestIcon() {

		// The restriction badge takes the place of the quest icon; each category then turns on
		// only its own group and fills it.
		if (_nullLimitedIcon.activeSelf == false) {
			_nullLimitedIcon.SetActive(true);
		}

		// どの制限なのか
		if (_iconTex.gameObject.activeSelf == true) {
			_iconTex.gameObject.SetActive(false);
		}

		// コスト制限の場合
		if (_questDigest.entry_limited.category == (LimitBattleType.cost)) {
			_costRegulation.SetActive(true);
			_rareRegulation.SetActive(false);
			_jobRegulation .SetActive(false);

			// 数値情報の設定
			_costNum   .text = _questDigest.entry_limited.param.border.ToString();
			_costShadow.text = _questDigest.entry_limited.param.border.ToString();
		}

		// レアリティ制限の場合
		if (_questDigest.entry_limited.category == (LimitBattleType.rarity)) {
			_costRegulation.SetActive(false);
			_rareRegulation.SetActive(true);
			_jobRegulation .SetActive(false);

			// 画像情報を取得し、設定する
			
			string rare = "com_Logo_rareLevel_0";
			// A rarity of 3 gives the sprite name "com_Logo_rareLevel_03".
			rare += _questDigest.entry_limited.param.rarity.ToString();
			_rare.spriteName = rare;
			_rare.MakePixelPerfect();
		}

		// 職業制限の場合
		if (_questDigest.entry_limited.category == (LimitBattleType.job)) {
			_costRegulation.SetActive(false);
			_rareRegulation.SetActive(false);
			_jobRegulation .SetActive(true);
			// パラメータ数が一個の場合は下段の一つだけ、
			if (_questDigest.entry_limited.param.enable_jobs.Length == 1) {
				_jobCategory1.SetActive(true);
				_jobCategory2.SetActive(false);

				string jobIcon = "com_JobIconBig_0";
				int	   jobID   = _questDigest.entry_limited.param.enable_jobs[0];
				jobIcon += jobID.ToString();
				_jobCat1First.spriteName = jobIcon;

				_jobCat1First .MakePixelPerfect();
			}

			// パラメータ数が四つの場合は下段の中央の一つだけつけるようにしておく(0-4のIDが振られている)
			else if (_questDigest.entry_limited.param.enable_jobs.Length == 4) {
				_jobCategory1.SetActive(true);
				_jobCategory2.SetActive(false);
				string notJobIcon = "com_JobIconBig_0";
				for(int i = 0; i < 5; i++) {
					bool bExist = false;
					for(int j = 0; j < _questDigest.entry_limited.param.enable_jobs.Length; j++) {
						if(_questDigest.entry_limited.param.enable_jobs[j] == i) {
							bExist = true;
							break;
						}
					}
					if(bExist == false) {
						notJobIcon += i.ToString();
						break;
					}
				}

				_jobCat1First.spriteName = notJobIcon;
				_jobCat1First.MakePixelPerfect();
			}
			
			// パラメータ数が2以上の場合は両方出す。
			else if (_questDigest.entry_limited.param.enable_jobs.Length >= 2) {
				_jobCategory1 .SetActive(false);
				_jobCategory2 .SetActive(true);
				string jobIcon = string.Empty;

				// ２件の場合
				if (_questDigest.entry_limited.param.enable_jobs.Length == 2) {
					for (int i = 0; i < _questDigest.entry_limited.param.enable_jobs.Length; i++) {
						jobIcon = "com_JobIconBig_0";
						int	jobID = _questDigest.entry_limited.param.enable_jobs[i];
						jobIcon += jobID.ToString();

						// セットする先を変更する
						if (i == 0) {
							_jobCat2First.spriteName = jobIcon;
							_jobCat2First.MakePixelPerfect();
						}
						else if (i == 1) {
							_jobCat2Second.spriteName = jobIcon;
							_jobCat2Second.MakePixelPerfect();
						}
					}
				}

				// ３件の場合
				else if (_questDigest.entry_limited.param.enable_jobs.Length == 3) {
					// Three allowed jobs leave two missing ids, which fill the two slots in
					// ascending order: {0,2,4} shows 1, then 3.
					int counter = 0;
					for(int i = 0; i < 5; i++) {
						jobIcon = "com_JobIconBig_0";
						bool bExist = false;
						for (int j = 0; j < _questDigest.entry_limited.param.enable_jobs.Length; j++) {
							if (_questDigest.entry_limited.param.enable_jobs[j] == i) {
								bExist = true;
								break;
							}
						}
						if(bExist == false) {
							jobIcon += i.ToString();
							if (counter == 0) {
								_jobCat2First.spriteName = jobIcon;
								_jobCat2First.MakePixelPerfect();
								counter++;
							}
							else if (counter == 1) {
								_jobCat2Second.spriteName = jobIcon;
								_jobCat2Second.MakePixelPerfect();
								break;
							}
						}
					}
				}
			}
		}

		// 以下、等、不可、制限なしのどれか
		if (_questDigest.entry_limited.param.compare == (LimitParamType.over)) {
			// An "over" comparison uses the limited badge, except cost, which uses the at-most
			// badge. Job lists of 3 or 4 are drawn as excluded jobs, so they use the not-allowed
			// badge.
			if (_questDigest.entry_limited.category != LimitBattleType.cost) {
				
				string compare = "com_Logo_Gentei_01";
				
				// 職業の場合は、4か3職業の場合のみ別のものにする
				if (_questDigest.entry_limited.category == LimitBattleType.job) {
					if (_questDigest.entry_limited.param.enable_jobs.Length == 4 ||
					    _questDigest.entry_limited.param.enable_jobs.Length == 3) {
						compare = "com_Logo_Fuka_01";
					}
				}
				_limitedCompare.spriteName = compare;
				_limitedCompare.MakePixelPerfect();
			}
			else {		// コスト制限の場合は以下限定の画像
				string compareFuka = "com_Logo_IkaGentei_01";
				_limitedCompare.spriteName = compareFuka;
				_limitedCompare.MakePixelPerfect();
			}
		}
		else if ((_questDigest.entry_limited.param.compare == (LimitParamType.under)) || (_questDigest.entry_limited.category == (LimitBattleType.cost))) {
			// "under" comparisons, and cost restrictions with any other comparison, use the
			// at-most badge; in all other cases the sprite name is cleared.
			string noGentei = "com_Logo_IkaGentei_01";
			_limitedCompare.spriteName = noGentei;
			_limitedCompare.MakePixelPerfect();
		}
		else {
			string noGentei = string.Empty;
			_limitedCompare.spriteName = noGentei;
			_limitedCompare.MakePixelPerfect();
		}
	}

#region --- Animation Function ---

	/// <summary>
	/// Seconds each caption stays up before Update switches to the other.
	/// </summary>
	readonly private static float	stageDipsCount	= 3.0f;

	public TweenScale				_tweenStage					= null;
	public TweenScale				_tweenStageAttension		= null;
	public TweenScale				_tweenDifficulty			= null;
	public TweenScale				_tweenDifficultyAttension	= null;
	private float					_fDispCounter				= 0.0f;
	enum DispSubType {
		Difficulty,
		Stage,
		MAX
	}
	/// <summary>
	/// The caption now showing; Awake resets it to Difficulty and sets the counter to zero.
	/// </summary>
	DispSubType						_dispSubType	= DispSubType.Difficulty;

#endregion
}
