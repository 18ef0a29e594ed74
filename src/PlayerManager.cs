/*
 * Builds the player side of a battle and answers party-wide questions about it during play.
 * RequestAssetBundle gathers the assets for the party and the helper. GenerateParty then places
 * each character into a formation slot chosen by job, seeds mana, adds supporters, and ends by
 * recomputing the ability flags. Those flags let the multiplier methods (attack, walk speed,
 * defence), wave bonuses and auto-motion buffs return early when no member carries a relevant
 * ability. FixedUpdate advances the delayed front/back swap and the skill-chain window, and
 * rebuilds the on-field job bitmask that union-job checks read. Start must run before any of this,
 * because almost every method dereferences the cached BattleManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour {

	/// <summary>
	/// Single shared instance returned by Get(). Only the first instance to run Awake claims it,
	/// and OnDestroy resets it to null.
	/// </summary>
	private static PlayerManager _mgr = null;

	/// <summary>
	/// Holds the _index values of characters that cast skills within the current chain. It is
	/// cleared when _skillTimer runs out or when a character already in it casts again.
	/// </summary>
	List<int> _skillChain = new List<int>( );
	int _numLeft;
	/// <summary>
	/// Running counter used for each created character's _index and object name. Awake and
	/// ContinueParty reset it to zero.
	/// </summary>
	int _idx = 0;
	/// <summary>
	/// Countdown in seconds, set to 1 by RequestSwitch. FixedUpdate completes the swap when it
	/// reaches zero or below.
	/// </summary>
	float _switchTimer = 0f;
	/// <summary>
	/// Set to true by FixedUpdate after a swap completes and read through GetSwitchFlag. Nothing in
	/// this class sets it back to false.
	/// </summary>
	bool _switchFlag = false;
	/// <summary>
	/// Pending swap pair. The front character leaves the field and the back character enters; both
	/// stay non-null only while a swap is pending.
	/// </summary>
	CharaBehavior _charaFront = null;
	CharaBehavior _charaBack = null;
	/// <summary>
	/// Remaining chain window, reset to 15 seconds by each player skill in ExecSkill.
	/// </summary>
	float _skillTimer = 0f;
	bool _skillFinish = false;
	/// <summary>
	/// Full asset paths of the own party's characters, excluding the helper. They are passed as the
	/// ignore list when static bundles are released.
	/// </summary>
	List<string> _loadCacheList = null;

	BattleManager _battleManager = null;
	InterfaceManager _interfaceManager = null;

	/// <summary>
	/// These three flags are recomputed by PartyAbilityCheck. Each latches true when any member has
	/// one of its abilities, and while false the matching query methods return their neutral result
	/// at once.
	/// </summary>
	bool _bHaveParamUpAbility = false;
	bool _bhaveWaveBonusAbility = false;
	bool _bHaveSkillPartyAbility = false;

	/// <summary>
	/// Bitmask of the job types present on the field, rebuilt every FixedUpdate. Bit n is set for a
	/// member whose jobType is n, so jobs 1 and 3 give 0b1010 = 10.
	/// </summary>
	int _FieldJobType = 0;
	internal int FieldJobType { get { return _FieldJobType; } }

	public void Awake( )
	{
		// Only a null slot is claimed, so a second instance leaves the existing singleton in
		// place.
		if( _mgr == null ) {
			_mgr = this;
		}
		_idx = 0;
	}

	public static PlayerManager Get( )
	{
		return _mgr;
	}

	/// <summary>
	/// Caches the managers that FixedUpdate and every party method dereference, so those calls need
	/// Start to have run first.
	/// </summary>
	public void Start( )
	{
		_battleManager = BattleManager.Get( );
		_interfaceManager = InterfaceManager.Get( );
	}

	public void OnDestroy( )
	{
		_mgr = null;
		_battleManager = null;
		_interfaceManager = null;
	}

	public void FixedUpdate( )
	{
		// Completes a swap once the one-second delay from RequestSwitch has run out.
		if (_switchTimer > 0f) {
			_switchTimer -= BattleManager.GetDeltaTime();
			if (_switchTimer <= 0f) {
				// Blinking stops on the front character even when the swap below is refused.
				if( _charaFront != null ) {
					_charaFront._charaMat.SetBlink2(false);
				}
				// The swap happens only if the front character is alive and active and the back
				// character is alive and inactive. Otherwise the pair is simply dropped.
				if (_charaFront != null && _charaFront.IsAlive() && _charaFront._isActive && _charaBack != null && _charaBack.IsAlive() && !_charaBack._isActive) {
					_charaFront.SetActive( false );
					_charaBack.SetActive( true );
					// The entering character appears at column groundWidth, row 1, the same
					// default spot used for normal-field supporters, and then walks to the leaving
					// character's return target.
					_charaBack.transform.position = GroundManager.GetPos( GroundManager.groundWidth, 1 );
					_charaBack._returnTarget = _charaFront._returnTarget;
					_charaBack.RequestMoveTarget( _charaFront._returnTarget, false, false );
					_switchFlag = true;
				}

				// Clearing both references ends IsSwitch for this pair and leaves FixedUpdate
				// ready for the next request.
				_charaFront = null;
				_charaBack = null;
			}
		}

		// The chain expires 15 seconds after the most recent player skill, unless ExecSkill resets
		// the timer first.
		if (_skillTimer > 0f) {
			_skillTimer -= BattleManager.GetDeltaTime();
			if (_skillTimer <= 0f) {
				_skillChain.Clear(  );
			}
		}

		// フィールドしているJOBタイプを取得

		_FieldJobType = 0;
		// The mask is rebuilt from scratch every tick. The & 31 keeps the shift count within the
		// 32 bits of an int.
		List<CharaBehavior> allCharaList = _battleManager.GetMemberList( eCharaType.PLAYER, true, false, true, false );
		foreach( CharaBehavior cb in allCharaList ) {
			_FieldJobType |= (1 << ((int)cb._param.jobType & 31));
		}
	}

	/// <summary>
	/// Returns load requests for the own party plus one helper. A fixed helper for the last played
	/// quest takes precedence over the selected helper.
	/// </summary>
	public List<CharacterFactory.cLoadRequestData> RequestAssetBundle( )
	{
		List<CharacterFactory.cLoadRequestData> requestList = new List<CharacterFactory.cLoadRequestData>( );
		List<CharacterFactory.cLoadRequestData> battleRequestList = new List<CharacterFactory.cLoadRequestData>();
		long[] party = DataManager.user.player.GetParty( DataManager.battle.partyIdx );
		for( int i = 0; i < party.Length; i++ ) {
			CardInfo card = DataManager.user.player.GetCardInfoByIndex( party[ i ] );
			// Party slots with no card are skipped, so empty slots add no requests.
			if( card != null ) {
				List<CharacterFactory.cLoadRequestData> loadData = CharacterFactory.LoadCharacter( card.ID, card.weaponid, true, eCharaType.PLAYER );
				requestList.AddRange( loadData );
				battleRequestList.AddRange(loadData);
			}
		}

		// Only own-party paths go into the ignore list. The helper's assets appear in the returned
		// list but not in _loadCacheList.
		_loadCacheList = CharacterFactory.getFullPathList( requestList );
		AssetBundleManager.Get( ).ReleaseStaticWithIgnoreList( _loadCacheList );

		// 助っ人ダビクラ固定パーティ
		FixedHelperData fixedHelperData = null;
		if ( DataManager.quest.lastPlayedQuest != null ) {
			fixedHelperData = DataManager.quest.GetFixedHelperData(DataManager.quest.lastPlayedQuest.quest_id);
		}
		if(fixedHelperData != null ) {
			// The fixed helper is loaded with weapon id -1, while the selected helper uses its
			// card's weaponid.
			List<CharacterFactory.cLoadRequestData> helpLoadData = CharacterFactory.LoadCharacter( fixedHelperData.cid, -1, false, eCharaType.PLAYER );
			battleRequestList.AddRange(helpLoadData);
		} else if(DataManager.battle.selectedHelper != null ) {
			CardInfo helpCard = DataManager.battle.selectedHelper.card;
			List<CharacterFactory.cLoadRequestData> helpRequestList = CharacterFactory.LoadCharacter( helpCard.ID, helpCard.weaponid, false, eCharaType.PLAYER );
			battleRequestList.AddRange( helpRequestList);
		}

		return battleRequestList;
	}

	// パーティアビリティのチェック
	public void PartyAbilityCheck()
	{
		// Resets all three flags, then scans the members once. The inner checks skip a flag once
		// it is true, so the scan stops evaluating that group after the first match.
		_bHaveParamUpAbility = false;
		_bhaveWaveBonusAbility = false;
		_bHaveSkillPartyAbility = false;

		var memberList = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, true, false);
		memberList.ForEach((cb) => {
			// パラメータ補正
			if( _bHaveParamUpAbility == false ) {
				BattleParam param = cb._param;
				if( param.haveAbility(ABILITY_TYPE.PartyUp) ||
					param.haveAbility(ABILITY_TYPE.StrengthJob) ||
					param.haveAbility(ABILITY_TYPE.Backup) ||
					param.haveAbility(ABILITY_TYPE.UnionJob)
				) {
					_bHaveParamUpAbility = true;
				}
			}

			// ウェーブボーナス
			if( _bhaveWaveBonusAbility == false ) {
				BattleParam param = cb._param;
				if( param.haveAbility(ABILITY_TYPE.WaveHealAll) ||
					param.haveAbility(ABILITY_TYPE.WaveUp) ||
					param.haveAbility(ABILITY_TYPE.WaveHeal) ||
					param.haveAbility(ABILITY_TYPE.WaveHealOne) ||
					param.haveAbility(ABILITY_TYPE.WaveSupport) ||
					param.haveAbility(ABILITY_TYPE.WaveSupportAll)
				) {
					_bhaveWaveBonusAbility = true;
				}
			}

			if( _bHaveSkillPartyAbility == false ) {
				BattleParam param = cb._param;
				if( param.haveAbility(ABILITY_TYPE.AutoMotion) ) {
					_bHaveSkillPartyAbility = true;
				}
			}
		} );
	}
	/// <summary>
	/// Formation works with three slot tables of {x, z} entries. Warriors and shields use the front
	/// table, healers the back table, and all other jobs the center table. A shared occupancy grid
	/// indexed by [x - frontLine][z] makes each character take the first free entry of its table.
	/// For example, with 5 slots a second warrior lands at (frontLine, 2). Because center[3] and
	/// back[0] are both {groundWidth-2, 1}, the grid also stops a healer from taking a cell a
	/// center job already holds.
	/// </summary>
	public void GenerateParty( bool isContinue ) {
		BattleManager.eBattleFieldType fieldType = _battleManager._kBattleFieldType;

		// A normal field gets 5-entry tables and every other field type gets 7. The slot search
		// assumes a free entry exists within that many entries per role.
		int charaMax = ( fieldType == BattleManager.eBattleFieldType.kNormal ) ? 5 : 7;

		int groundWidth = GroundManager.groundWidth;
		int groundDepth = GroundManager.groundDepth;
		int playerAreaWidth = GroundManager.playerAreaWidth;
		int frontLine = GroundManager.frontLine;

		int[][] frontOffsetList = new int[charaMax][];
		int[][] centerOffsetList = new int[charaMax][];
		int[][] backOffsetList = new int[charaMax][];

		// 通常の隊列
		if( charaMax == 7 ) {
			frontOffsetList[0] = new int[] { frontLine+0, 1 };
			frontOffsetList[1] = new int[] { frontLine+0, 2 };
			frontOffsetList[2] = new int[] { frontLine+0, 0 };
			frontOffsetList[3] = new int[] { frontLine+0, 3 };
			frontOffsetList[4] = new int[] { frontLine+1, 1 };
			frontOffsetList[5] = new int[] { frontLine+1, 2 };
			frontOffsetList[6] = new int[] { frontLine+1, 0 };
		} else {
			frontOffsetList[0] = new int[] { frontLine+0, 1 };
			frontOffsetList[1] = new int[] { frontLine+0, 2 };
			frontOffsetList[2] = new int[] { frontLine+0, 0 };
			frontOffsetList[3] = new int[] { frontLine+1, 1 };
			frontOffsetList[4] = new int[] { frontLine+1, 2 };
		}
		if( charaMax == 7 ) {
			centerOffsetList[0] = new int[] { groundWidth-1, 1 };
			centerOffsetList[1] = new int[] { groundWidth-1, 0 };
			centerOffsetList[2] = new int[] { groundWidth-1, 2 };
			centerOffsetList[3] = new int[] { groundWidth-1, 3 };
			centerOffsetList[4] = new int[] { groundWidth-2, 1 };
			centerOffsetList[5] = new int[] { groundWidth-2, 0 };
			centerOffsetList[6] = new int[] { groundWidth-2, 2 };
		} else {
			centerOffsetList[0] = new int[] { groundWidth-1, 1 };
			centerOffsetList[1] = new int[] { groundWidth-1, 0 };
			centerOffsetList[2] = new int[] { groundWidth-1, 2 };
			centerOffsetList[3] = new int[] { groundWidth-2, 1 };
			centerOffsetList[4] = new int[] { groundWidth-2, 0 };
		}
		// ヒラを上にします
		if( charaMax == 7) {
			backOffsetList[0] = new int[] { groundWidth-2, 1 };
			backOffsetList[1] = new int[] { groundWidth-2, 0 };
			backOffsetList[2] = new int[] { groundWidth-2, 2 };
			backOffsetList[3] = new int[] { groundWidth-2, 3 };
			backOffsetList[4] = new int[] { groundWidth-3, 0 };
			backOffsetList[5] = new int[] { groundWidth-3, 2 };
			backOffsetList[6] = new int[] { groundWidth-3, 1 };
		} else {
			backOffsetList[0] = new int[] { groundWidth-2, 1 };
			backOffsetList[1] = new int[] { groundWidth-2, 0 };
			backOffsetList[2] = new int[] { groundWidth-2, 2 };
			backOffsetList[3] = new int[] { groundWidth-3, 0 };
			backOffsetList[4] = new int[] { groundWidth-3, 2 };
		}

		// Every x - frontLine must lie in [0, playerAreaWidth) and every z in [0, groundDepth) for
		// the tables above to index this grid.
		bool[][] charaPos = new bool[ playerAreaWidth ][];
		for( int j = 0; j < playerAreaWidth; j++ ) {
			charaPos[ j ] = new bool[ groundDepth ];
		}

		// 親グループ
		Transform parentGroup = _battleManager.Group_Chara;

		// プレイヤーのパーティ隊列を取得する
		PartyForm playerPartyForm = DataManager.user.player.GetPartyForm( DataManager.battle.partyIdx );

		// mainForm lists the party card indices and subForm the supporters. supMainForm and
		// supSubForm are read at the same positions.
		long[] party = playerPartyForm.mainForm;
		long[] supports = playerPartyForm.subForm;

		// Only these two flags are cleared here. PartyAbilityCheck, called at the end of this
		// method, recomputes all three.
		_bHaveParamUpAbility = false;
		_bhaveWaveBonusAbility = false;

		PanelCharaInfo charaInfo = _interfaceManager.GetCharaInfo( );
		PanelManaGage panelManaGage = _interfaceManager.GetManaGagePanel();
		DebugUtils.Assert( party != null, "Start Party Not Assigned" );

		// Same fixed-helper lookup as RequestAssetBundle. vsChara is needed to copy its skill ids
		// onto the generated card.
		FixedHelperData helpData = null;
		charaParameter vsChara = null;
		if(DataManager.quest.lastPlayedQuest != null ) {
			helpData = DataManager.quest.GetFixedHelperData(DataManager.quest.lastPlayedQuest.quest_id);
		}
		if(helpData != null ) {
			vsChara = DataManager.chara.get(helpData.cid);
		}

		// One extra pass beyond the party length handles the helper slot, so i == party.Length
		// means the helper.
		for ( int i = 0; i < party.Length + 1; i++ ) {
			CardInfo card = null;
			bool isHelper = false;
			bool isFriend = false;
			bool isFromVs = false;
			FriendInfo helperFriend = null;
			if( i == party.Length ) {
				// 助っ人ダビクラ
				if( helpData != null && vsChara != null ) {
					isHelper = true;
					isFriend = true;
					isFromVs = true;
					card = helpData.makeCardInfo();
					// Flag index 0 is never read. Each set flag j copies vsChara.skillid[j] into
					// card.skillid[j-1], or 0 if vsChara has too few ids. For example, flags {-,
					// true, false} give {skillid[1], 0, 0}.
					if( helpData.skillflag != null ) {
						card.skillid = new int[helpData.skillflag.Length];
						for(int j=1; j< helpData.skillflag.Length;j++ ) {
							int skillid = 0;
							if( vsChara.skillid.Length > j) {
								skillid = vsChara.skillid[j];
							}
							if( helpData.skillflag[j] ) {
								card.skillid[j-1] = skillid;
							}
						}
					}
				} else if( DataManager.battle.selectedHelper != null ) {
					// A selected helper counts as a friend only when its own isFriend is set; the
					// fixed helper above is always treated as a friend.
					helperFriend = DataManager.battle.selectedHelper;
					card = DataManager.battle.selectedHelper.card;
					isHelper = true;
					isFriend = DataManager.battle.selectedHelper.isFriend;
				}
			} else {
				card = DataManager.user.player.GetCardInfoByIndex( party[ i ] );
				if( card != null ) {
					// Each party member's supporter index comes from supMainForm at the same
					// position.
					card.supporterIdx = playerPartyForm.supMainForm[i];
				}
			}

			// Empty slots, or a missing helper, create nothing and do not advance _idx.
			if( card == null ) {
				continue;
			}

			BattleParam param = new BattleParam( );
			param.CreatePlayer( card, isHelper, isFriend, isFromVs , helperFriend );
			int[] charaOffsetPos;

			int[][] offsetList = centerOffsetList;
			int listIdx = 0;
			if ( ( param.jobType == JOB_TYPE.WARRIOR ) || ( param.jobType == JOB_TYPE.SHIELD ) ) {
				offsetList = frontOffsetList;
			} else if ( param.jobType == JOB_TYPE.HEALER ) {
				offsetList = backOffsetList;
			}

			// Walks the chosen table from entry 0 until it finds a cell not yet marked in the
			// occupancy grid.
			int midx = offsetList[ listIdx ][ 0 ] - frontLine;
			int zidx = offsetList[ listIdx ][ 1 ];
			while( charaPos[ midx ][ zidx ] ) {
				listIdx++;
				midx = offsetList[ listIdx ][ 0 ] - frontLine;
				zidx = offsetList[ listIdx ][ 1 ];
			}

			// Marks the cell so later characters, supporters included, skip it.
			charaPos[ offsetList[ listIdx ][ 0 ] - frontLine ][ offsetList[ listIdx ][ 1 ] ] = true;

			charaOffsetPos = offsetList[ listIdx ];

			GameObject chr = CharacterFactory.CreateCharacterByParam( eCharaType.PLAYER, param, "Chara #"+_idx, charaOffsetPos[ 0 ], charaOffsetPos[ 1 ] );
			chr.transform.parent = parentGroup;
			CharaBehavior cb = chr.GetComponent< CharaBehavior >( );
			cb._index = _idx;
			param.myCharaBehavior = cb;
			_idx++;

			// Party members always pass true here, while supporters below pass isDavi.
			_battleManager.addCharaBehavior( cb, true );
			// The first character created becomes the info panel's subject if no character is
			// shown yet.
			if( charaInfo.GetCurrentChara( ) == null ) {
				charaInfo.BringPanelIn( cb );
			}

			cb.SetExBehaviorMode( eBehaviorMode.exAppearRight );
		}

		// Only a continue refreshes the mana list before new mana is produced.
		if( isContinue ) {
			panelManaGage.RefreshManaList( );
		}

		// 参加中全員からマナを発生させる
		List<CharaBehavior> allCharaList = _battleManager.GetAllCharaList( eCharaType.PLAYER );
		// On a continue, every player except a non-friend helper yields one mana of its job. On a
		// fresh start, mana comes only from ManaGet abilities, param0 truncated per ability; for
		// example, 2.7 yields two mana.
		foreach (CharaBehavior cb in allCharaList) {
			if (isContinue) {
				if (!cb._param.isHelper || cb._param.isFriend) {
					panelManaGage.ProduceMana(Constants.GetJobMana(cb._param.jobType));
				}
			} else {
				List<skillParameter> skillManaGetList = cb._param.GetAbilityList(ABILITY_TYPE.ManaGet);
				skillManaGetList.ForEach((skillParameter skillManaGet) => {
					for (int i = (int)(skillManaGet.param0); i > 0; i--) {
						panelManaGage.ProduceMana(Constants.GetJobMana(cb._param.jobType));
					}
				});
			}
		}

		// サポーターを呼ぶ
		if( supports != null ) {

			// ダビクラで生成する場合は隊列に組み込む
			bool isDavi = ( fieldType != BattleManager.eBattleFieldType.kNormal );

			// Supporters join the formation only on non-normal fields. On a normal field they are
			// created at the default spot with no entrance or mana.
			for( int i = 0; i < supports.Length; i++ ) {
				// A negative index marks the end of the used supporter entries.
				if( supports[ i ] < 0 ) {
					break;	// もう終わり
				}

				// Default spawn spot used when the supporter is not placed into the formation.
				int charaOffsetX = GroundManager.groundWidth;
				int charaOffsetZ = 1;

				BattleParam param = new BattleParam( );
				CardInfo card = DataManager.user.player.GetCardInfoByIndex( supports[ i ] );
				if( card == null ) {
					continue;
				}
				card.supporterIdx = playerPartyForm.supSubForm[ i ];
				// The single-argument CreatePlayer is used because supporter positions are already
				// settled at this point.
				param.CreatePlayer( card );		// この時点では締切ったポジションなのでサポートポジション開放フラグを
													// 渡す必要はない
				if( isDavi ) {
					// Same table selection and free-slot search as party members, sharing the same
					// occupancy grid.
					int[][] offsetList = centerOffsetList;
					int listIdx = 0;
					if ( ( param.jobType == JOB_TYPE.WARRIOR ) || ( param.jobType == JOB_TYPE.SHIELD ) ) {
						offsetList = frontOffsetList;
					} else if ( param.jobType == JOB_TYPE.HEALER ) {
						offsetList = backOffsetList;
					}

					int midx = offsetList[ listIdx ][ 0 ] - frontLine;
					int zidx = offsetList[ listIdx ][ 1 ];
					while( charaPos[ midx ][ zidx ] ) {
						listIdx++;
						midx = offsetList[ listIdx ][ 0 ] - frontLine;
						zidx = offsetList[ listIdx ][ 1 ];
					}

					charaPos[ offsetList[ listIdx ][ 0 ] - frontLine ][ offsetList[ listIdx ][ 1 ] ] = true;

					charaOffsetX = offsetList[ listIdx ][ 0 ];
					charaOffsetZ = offsetList[ listIdx ][ 1 ];
				}

				GameObject chr = CharacterFactory.CreateCharacterByParam( eCharaType.PLAYER, param, "Chara #"+_idx, charaOffsetX, charaOffsetZ );
				chr.transform.parent = parentGroup;
				CharaBehavior cb = chr.GetComponent< CharaBehavior >( );
				cb._index = _idx;
				param.myCharaBehavior = cb;
				_idx++;

				_battleManager.addCharaBehavior( cb, isDavi );
				if( isDavi ) {
					// Mana rules match those for party members above, applied per supporter placed
					// on the field.
					if (isContinue) {
						if (!cb._param.isHelper || cb._param.isFriend) {
							panelManaGage.ProduceMana(Constants.GetJobMana(cb._param.jobType));
						}
					} else {
						List<skillParameter> skillManaGetList = cb._param.GetAbilityList(ABILITY_TYPE.ManaGet);
						skillManaGetList.ForEach((skillParameter skillManaGet) => {
							for (int j = (int)(skillManaGet.param0); j > 0; j--) {
								panelManaGage.ProduceMana(Constants.GetJobMana(cb._param.jobType));
							}
						});
					}
					cb.SetExBehaviorMode( eBehaviorMode.exAppearRight );
				}
			}
		}

		// パーティ効果チェック
		PartyAbilityCheck( );
	}

	/// <summary>
	/// Picks one active element uniformly, since the integer Random.Range upper bound is exclusive.
	/// An empty list produces nothing.
	/// </summary>
	public void GenerateManaBonus( Vector3 pos ) {
		List<ELEMENT_TYPE> activeMana = _battleManager.GetActiveManaList( false );
		if( activeMana.Count > 0 ) {
			int pickup = UnityEngine.Random.Range( 0, activeMana.Count );
			_interfaceManager.GetManaGagePanel( ).ProduceManaFromField( activeMana[ pickup ], pos );
		}
	}

	// マナスロットの回転速度をスキルの能力によって決まる
	public float getManaSlotSpeedRate()
	{
		// Starts at 1.0 and keeps the smallest Concentration param0 among living players. Values
		// above 1.0 never apply, so rates of 0.8 and 0.6 give 0.6.
		float speedRate = 1.0f;

		List<CharaBehavior> charaList = _battleManager.GetAllCharaList( eCharaType.PLAYER );

		// 一番回転速度の速い人に合わせる
		foreach ( CharaBehavior chara in charaList ) {
			if ( chara != null && chara.IsAlive() ) {
				skillParameter abilityManaSlotSpeed = chara._param.GetAbility_Param0(ABILITY_TYPE.Concentration, null, false);
				if( abilityManaSlotSpeed != null && speedRate > abilityManaSlotSpeed.param0 ) {
					speedRate = abilityManaSlotSpeed.param0;
				}
			}
		}

		return speedRate;
	}

	/// <summary>
	/// Does nothing unless PartyAbilityCheck found a wave-bonus ability.
	/// </summary>
	public void ExecWaveBonus() {
		if( _bhaveWaveBonusAbility == false ) {
			return;
		}

		List<CharaBehavior> charaList = _battleManager.GetMemberList(eCharaType.PLAYER, true, false, true, false);
		foreach( CharaBehavior chara in charaList ) {
			chara.ExecWaveBonus();

			// 全体へのHP回復
			List<skillParameter> skillParams = chara._param.GetAbilityList(ABILITY_TYPE.WaveHealAll);
			foreach( skillParameter skillParam in skillParams ) {
				foreach( CharaBehavior tgt in charaList ) {
					// Heals every listed member by a share of that member's own max HP. For
					// example, hpMax 1000 and param0 0.15 heal 150.
					int heal = (int)(tgt._param.hpMax * skillParam.param0);
					tgt.Heal(heal, 0, false, chara);
				}
			}

			// HP最低キャラへのHP回復 
			skillParams = chara._param.GetAbilityList(ABILITY_TYPE.WaveHealOne);
			foreach( skillParameter skillParam in skillParams ) {
				CharaBehavior target = null;
				foreach( CharaBehavior tgt in charaList ) {
					// Chooses the member with the lowest hp/hpMax ratio. On a tie the earlier
					// member in the list is kept.
					if( target == null || ((target._param.hp * target._param.inv_hpMax) > (tgt._param.hp * tgt._param.inv_hpMax) ) ) {
						target = tgt;
					}
				}
				if( target != null ) {
					int heal = (int)(target._param.hpMax * skillParam.param0);
					target.Heal(heal, 0, false, chara);
				}
			}
		}

	}

	// パーティアビリティの攻撃力補正
	public float GetAbilityAttack( BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType ) {
		// Multiplies ratios into a rate starting at 1.0. Inactive members add their Backup param1.
		// Other active members add StrengthJob param1 when the caller's job bit is in the iParam0
		// mask. Active UnionJob holders, the caller included, are gathered for the count check at
		// the end.
		float rate = 1.0f;

		if(_bHaveParamUpAbility == false ) {
			return rate;
		}

		// 参加中メンバーを取得
		List<CharaBehavior> charaList = _battleManager.GetMemberList( eCharaType.PLAYER, false, false, true, false);

		// 同名の場合PartyUpの効果を１度のみにする
		skillParameter AbilityPartyUp = param.GetAbility_Param1( ABILITY_TYPE.PartyUp, null, true );
		// Despite its name, setting this flag makes the caller's own PartyUp param1 apply exactly
		// once, and only if at least one other active member has a PartyUp with the same skillid.
		bool ignorePartyUp = false;

		List<CharaBehavior> unionJobList = new List<CharaBehavior>(charaList.Count);
		int jobBit = (int)param.jobType;

		foreach( CharaBehavior cb in charaList ) {
			if( !cb._isActive ) {
				// バックアップを考慮する
				List<skillParameter> skillBackupList = cb._param.GetAbilityList(ABILITY_TYPE.Backup);
				foreach( skillParameter skillBackup in skillBackupList ) {
					rate *= skillBackup.param1;
				}
				continue;
			}

			bool unionjob = cb._param.haveAbility(ABILITY_TYPE.UnionJob);
			if( unionjob ) {
				unionJobList.Add(cb);
			}
			// 自分自身は影響を受けない
			if( param == cb._param ) {
				continue;
			}

			skillParameter AbilityStrengthJob = cb._param.GetAbility_Param1(ABILITY_TYPE.StrengthJob, null, true);
			if( AbilityStrengthJob != null ) {
				if( ( (1 << jobBit) & AbilityStrengthJob.iParam0 ) != 0 ) {
					rate *= AbilityStrengthJob.param1;
				}
			}

			if( AbilityPartyUp != null ) {
				skillParameter AbilityPartyUp2 = cb._param.GetAbility_Param1( ABILITY_TYPE.PartyUp, null, true );
				if( AbilityPartyUp2 != null && AbilityPartyUp.skillid == AbilityPartyUp2.skillid ) {
					ignorePartyUp = true;
				}
			}

		}

		if( ignorePartyUp == true ) {
			rate *= AbilityPartyUp.param1;
		}

		// 同職種の人数で効果が変動する
		if( unionJobList.Count > 0 ) {
			foreach( CharaBehavior cb in unionJobList ) {
				skillParameter unionJob = cb._param.GetAbility_Param1(ABILITY_TYPE.UnionJob, null, true);
				if( unionJob != null ) {
					int unionBit = unionJob.iParam0;
					// The union mask must contain the caller's job, and every job in the mask must
					// be present in _FieldJobType.
					if( ((unionBit & ( 1 << jobBit )) !=0) &&
						((unionBit & _FieldJobType) == unionBit) ){
						// Counts active members whose job bit is in the mask, since shift binds
						// tighter than &. For example, a mask of 0b110 with three such members and
						// param0 3 applies param1.
						int count = (int)unionJob.param0;
						int n = 0;
						foreach (CharaBehavior cb2 in charaList) {
							if (cb2._isActive && (1 << (int)cb2._param.jobType & unionBit) != 0) {
								n++;
							}
						}
						if( n >= count ) {
							rate *= unionJob.param1;
						}
					}
				}
			}
		}

		return rate;
	}

	// パーティアビリティの移動速度補正
	public float GetAbilityWalkSpeed( BattleParam param ) {
		// Same rules as GetAbilityAttack, but it reads the Param2 accessors and param2 values.
		float rate = 1.0f;

		if(_bHaveParamUpAbility == false ) {
			return rate;
		}

		List<CharaBehavior> charaList = _battleManager.GetMemberList( eCharaType.PLAYER, false, false, true, false);

		// 同名の場合PartyUpの効果を１度のみにする
		skillParameter AbilityPartyUp = param.GetAbility_Param2( ABILITY_TYPE.PartyUp, null, true );
		bool ignorePartyUp = false;

		List<CharaBehavior> unionJobList = new List<CharaBehavior>(charaList.Count);
		int jobBit = (int)param.jobType;
		
		foreach( CharaBehavior cb in charaList ) {
			if( !cb._isActive ) {
				// バックアップを考慮する
				List<skillParameter> skillBackupList = cb._param.GetAbilityList(ABILITY_TYPE.Backup);
				foreach( skillParameter skillBackup in skillBackupList ) {
					rate *= skillBackup.param2;
				}
				continue;
			}

			bool unionjob = cb._param.haveAbility(ABILITY_TYPE.UnionJob);
			if( unionjob ) {
				unionJobList.Add(cb);
			}
			// 自分自身は影響を受けない
			if( param == cb._param ) {
				continue;
			}

			skillParameter AbilityStrengthJob = cb._param.GetAbility_Param2(ABILITY_TYPE.StrengthJob, null, true);
			if( AbilityStrengthJob != null ) {
				if( ( (1 << jobBit) & AbilityStrengthJob.iParam0 ) != 0 ) {
					rate *= AbilityStrengthJob.param2;
				}
			}

			if( AbilityPartyUp != null ) {
				skillParameter AbilityPartyUp2 = cb._param.GetAbility_Param2( ABILITY_TYPE.PartyUp, null, true );
				if( AbilityPartyUp2 != null && AbilityPartyUp.skillid == AbilityPartyUp2.skillid ) {
					ignorePartyUp = true;
				}
			}
		}

		if( ignorePartyUp == true ) {
			rate *= AbilityPartyUp.param2;
		}

		// 同職種の人数で効果が変動する
		if( unionJobList.Count > 0 ) {
			foreach( CharaBehavior cb in unionJobList ) {
				skillParameter unionJob = cb._param.GetAbility_Param2(ABILITY_TYPE.UnionJob, null, true);
				if( unionJob != null ) {
					int unionBit = unionJob.iParam0;
					if( ((unionBit & ( 1 << jobBit )) !=0) &&
						((unionBit & _FieldJobType) == unionBit) ){
						int count = (int)unionJob.param0;
						int n = 0;
						foreach (CharaBehavior cb2 in charaList) {
							if (cb2._isActive && (1 << (int)cb2._param.jobType & unionBit) != 0) {
								n++;
							}
						}
						if( n >= count ) {
							rate *= unionJob.param2;
						}
					}
				}
			}
		}

		return rate;
	}

	// パーティアビリティの防御力補正
	public float GetAbilityDefence( BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType )
	{
		// Same rules as GetAbilityAttack, reading Param3 and param3. Unlike the other two, it
		// passes false as the third accessor argument.
		float rate = 1.0f;

		if(_bHaveParamUpAbility == false ) {
			return rate;
		}

		List<CharaBehavior> charaList = _battleManager.GetMemberList( eCharaType.PLAYER, false, false, true, false);

		// 同名の場合PartyUpの効果を１度のみにする
		skillParameter AbilityPartyUp = param.GetAbility_Param3( ABILITY_TYPE.PartyUp, null, false );
		bool ignorePartyUp = false;

		List<CharaBehavior> unionJobList = new List<CharaBehavior>(charaList.Count);
		int jobBit = (int)param.jobType;

		foreach( CharaBehavior cb in charaList ) {
			if( !cb._isActive ) {
				// バックアップを考慮する
				List<skillParameter> skillBackupList = cb._param.GetAbilityList(ABILITY_TYPE.Backup);
				foreach( skillParameter skillBackup in skillBackupList ) {
					rate *= skillBackup.param3;
				}
				continue;
			}

			bool unionjob = cb._param.haveAbility(ABILITY_TYPE.UnionJob);
			if( unionjob ) {
				unionJobList.Add(cb);
			}
			// 自分自身は影響を受けない
			if( param == cb._param ) {
				continue;
			}

			skillParameter AbilityStrengthJob = cb._param.GetAbility_Param3(ABILITY_TYPE.StrengthJob, null, false);
			if( AbilityStrengthJob != null ) {
				if( ( (1 << jobBit) & AbilityStrengthJob.iParam0 ) != 0 ) {
					rate *= AbilityStrengthJob.param3;
				}
			}

			if( AbilityPartyUp != null ) {
				skillParameter AbilityPartyUp2 = cb._param.GetAbility_Param3( ABILITY_TYPE.PartyUp, null, false );
				if( AbilityPartyUp2 != null && AbilityPartyUp.skillid == AbilityPartyUp2.skillid ) {
					ignorePartyUp = true;
				}
			}

		}

		if( ignorePartyUp == true ) {
			rate *= AbilityPartyUp.param3;
		}

		// 同職種の人数で効果が変動する
		if( unionJobList.Count > 0 ) {
			foreach( CharaBehavior cb in unionJobList ) {
				skillParameter unionJob = cb._param.GetAbility_Param3(ABILITY_TYPE.UnionJob, null, false);
				if( unionJob != null ) {
					int unionBit = unionJob.iParam0;
					if( ((unionBit & ( 1 << jobBit )) !=0) &&
						((unionBit & _FieldJobType) == unionBit) ){
						int count = (int)unionJob.param0;
						int n = 0;
						foreach (CharaBehavior cb2 in charaList) {
							if (cb2._isActive && (1 << (int)cb2._param.jobType & unionBit) != 0) {
								n++;
							}
						}
						if( n >= count ) {
							rate *= unionJob.param3;
						}
					}
				}
			}
		}

		return rate;
	}

	/// <summary>
	/// Moves lottery weight from prize1 to the other two prizes, so the total is unchanged. With
	/// 0.7/0.2/0.1 and one member whose ManaLot values are 0.05 and 0.02, the result is
	/// 0.63/0.25/0.12.
	/// </summary>
	public void GetAbilityManaLotRate( ref float prize1, ref float prize2, ref float prize3 )
	{
		List<CharaBehavior> charaList = _battleManager.GetMemberList( eCharaType.PLAYER , true, false, true, false );

		float rate1 = prize1;
		float rate2 = prize2;
		float rate3 = prize3;

		foreach( CharaBehavior cb in charaList ) {
			skillParameter ManaLotRate0 = cb._param.GetAbility_Param0( ABILITY_TYPE.ManaLot, null, true );
			skillParameter ManaLotRate1 = cb._param.GetAbility_Param1( ABILITY_TYPE.ManaLot, null, true );
			float rate0p = 0.0f;
			float rate1p = 0.0f;
			if( ManaLotRate0 != null ) {
				rate0p = ManaLotRate0.param0;
			}
			if( ManaLotRate1 != null ) {
				rate1p = ManaLotRate1.param1;
			}
			if( ManaLotRate0 != null || ManaLotRate1 != null ) {
				rate2 += rate0p;
				rate3 += rate1p;
				rate1 -= ( rate0p + rate1p );
			}
		}

		prize1 = rate1;
		prize2 = rate2;
		prize3 = rate3;
	}

	internal void checkSkillPartyAbility( CharaBehavior attacker ) {
		if( attacker == null ) {
			return;
		}
		// Only player attackers are gated by the flag, since the flag reflects the player party
		// alone. Other sides are always scanned.
		if( attacker._type == eCharaType.PLAYER ) {
			if( _bHaveSkillPartyAbility == false ) {
				return;
			}
		}

		List<CharaBehavior> charaList = _battleManager.GetMemberList( attacker._type, true, false, true, false );

		int jobBit = (int)attacker._param.jobType;
		foreach( CharaBehavior cb in charaList ) {
			if( cb == null || !cb.IsAlive()) {
				continue;
			}

			List<skillParameter> skillAutoMotionList = cb._param.GetAbilityList(ABILITY_TYPE.AutoMotion);
			foreach( skillParameter skillAutoMotion in skillAutoMotionList ) {
				int jobType = skillAutoMotion.iParam0;
				// An iParam0 of zero means the ability reacts to any job. Otherwise the attacker's
				// job bit must be set.
				if( jobType != 0 &&	 (( 1 << jobBit) & jobType) == 0 ) {
					continue;
				}

				int timing = (int)skillAutoMotion.param0;
				// Timings 0 and 2 affect only the ability owner, and 1 and 3 affect every living
				// member of the attacker's side. Timings 2 and 3 do not trigger when the owner is
				// the attacker, and any other value does nothing.
				if( ( timing == 2 || timing == 3 ) && attacker == cb ){
					continue;
				}

				CharaStatus.TimePowerUpData timePowerUpParam = new CharaStatus.TimePowerUpData();
				timePowerUpParam._attack = 0f;
				timePowerUpParam._attackNormal = skillAutoMotion.param1;
				timePowerUpParam._attackSkill = skillAutoMotion.param2;
				timePowerUpParam._move = skillAutoMotion.param3;
				timePowerUpParam._defense = skillAutoMotion.param4;

				float timePowerTime = skillAutoMotion.param6;

				if( timing == 0 || timing == 2) {
					// 1人
					int heal = Mathf.FloorToInt(cb._param.hpMax * skillAutoMotion.param5);
					if( heal > 0 ) {
						cb.Heal(heal, 0, false, cb);
					}

					// Applies a timed buff. param1 to param4 scale normal attack, skill attack,
					// move and defence, and param6 sets the duration.
					cb._charaStatus.setSupport2(cb, skillAutoMotion, skillAutoMotion.skillid, skillAutoMotion.ability, SKILL_TYPE.NONE, timePowerUpParam, timePowerTime, false);

				} else if( timing == 1 || timing == 3 ) {

					foreach( CharaBehavior cb2 in charaList ) {
						if( cb2 == null || !cb2.IsAlive()) {
							continue;
						}

						int heal = Mathf.FloorToInt(cb2._param.hpMax * skillAutoMotion.param5);
						if( heal > 0 ) {
							cb2.Heal(heal, 0, false, cb);
				        }

						cb2._charaStatus.setSupport2(cb, skillAutoMotion, skillAutoMotion.skillid, skillAutoMotion.ability, SKILL_TYPE.NONE, timePowerUpParam, timePowerTime, false);
					}
				}
			}
		}
	}


	public void ContinueParty( ) {
		// Removes every player character, then rebuilds the party with isContinue set, which
		// refreshes mana and grants job mana per member.
		List<CharaBehavior> charaList = _battleManager.GetMemberList( eCharaType.PLAYER, false, false, false, false );
		charaList.ForEach( ( cb ) => {
			_battleManager.deleteCharaBehavior( cb, true );
		} );
		_idx = 0;
		_skillChain.Clear( );
		GenerateParty( true );
	}

	public void RequestSwitch( CharaBehavior front, CharaBehavior back ) {
		// The swap completes after one second in FixedUpdate. Until then the front character
		// blinks and IsSwitch reports both characters.
		_switchTimer = 1f;
		_charaFront = front;
		_charaBack = back;
		_charaFront._charaMat.SetBlink2(true);
	}

	public bool IsEnableSwitch( ) {
		return false;
	}

	public bool IsSwitch( CharaBehavior chr ) {
		return ( chr == _charaFront || chr == _charaBack );
	}

	public void ExecSkill( CharaBehavior chara ) {
		if( chara._type == eCharaType.PLAYER ) {
			// Each player skill restarts the 15-second window.
			_skillTimer = 15f;

			// A repeat caster restarts the chain instead of extending it.
			if( _skillChain.Contains( chara._index ) ) {
				_skillChain.Clear( );
			}
			_skillChain.Add( chara._index );

			// The table index is the chain length minus one, capped at 4. A third distinct caster
			// gives index 2, and a sixth or later gives 4, so the table needs at least five
			// entries.
			int chn = Mathf.Min( _skillChain.Count - 1, 4 );
			float timeRate = Constants.SKILLCHAIN_TABLE[chn];

			// ミッション
			BattleManager.Get().Mission_countChain(chn);

			chara.RequestSkill(timeRate);

			// From the second link on, the chain count pops up at the caster.
			if( _skillChain.Count >= 2 ) {
				GameObject obj = NGUITools.AddChild( _interfaceManager.GetParentIndicator().gameObject, (GameObject)Resources.Load( "2D/Prefab/Battle/ChainInfo" ) );
				Vector3 pos = CameraManager.Get().GetPositionWorldToGui( chara._transform.position );
				// Zeroing z keeps the converted screen position on the GUI plane before the
				// indicator is placed.
				pos.z = 0.0f;
				obj.transform.position = pos;
				obj.GetComponent<ChainInfo>().SetInfo( obj.transform.localPosition, GetSkillChainNum() );
			}
		}
	}

	public int GetSkillChainNum( ) {
		// Capped at 5, matching the index cap of 4 in ExecSkill.
		return Mathf.Min( _skillChain.Count, 5 );
	}

	public float GetSkillChainTime( CharaBehavior chara ) {
		float time = 0f;
		// Reports the remaining window only to characters who could still extend a live chain. It
		// returns 0 when no chain is live or the character is already in it.
		if( _skillChain.Count > 0 && !_skillChain.Contains( chara._index ) ) {
			time = _skillTimer;
		}
		return time;
	}

	public bool isSkillChained( CharaBehavior chara ) {
		bool ret = false;
		if( _skillChain.Contains( chara._index ) ) {
			ret = true;
		}
		return ret;
	}

	public int GetDeadNum( ) {
		int num = 0;
		List< CharaBehavior > charaList = _battleManager.GetMemberList( eCharaType.PLAYER, false, false, false, false );
		charaList.ForEach( ( chr ) => {
			if( chr.IsAlive( ) == false ) {
				num += 1;
			}
		} );
		return num;
	}

	public bool skillFinish { get { return _skillFinish; } set { _skillFinish = value; } }

	public bool GetSwitchFlag()
	{
		return _switchFlag;
	}

	public void ExecResult( ) {
		int posIndex = 0;
		List< CharaBehavior > charaList = _battleManager.GetMemberList( eCharaType.PLAYER , false, false, false, false);
		charaList.ForEach((chr) => {
			if( chr._isActive == false ) {
				// Inactive characters are moved onto the field first, so every member appears in
				// the result scene.
				chr._transform.position = GroundManager.GetPos(6, 1);
			}
			chr.SetActive( true );
			chr.SetVisible( true );
			chr._marker.SetVisible( false );
			chr._charaStatus.ResetStatus();
			Transform scope = chr._transform.FindChild( "Scope" );
			if( scope != null ) {
				scope.gameObject.SetActive( false );
			}

			// ステータスゲージを消す
			chr._statusGage.SetActive(false);

			exResult exresult = (exResult)chr.SetExBehaviorMode( eBehaviorMode.exResult );

            // Non-helpers fill two rows. The first three go at x 2.1, 3.7 and 5.3; later ones
            // start at 2.9 on the second row, so posIndex 4 gives 4.5. Helpers all share the fixed
            // spot and do not advance posIndex.
            Vector3 exresultPos = new Vector3(6.9f, 10, -7.5f);
			if(!chr._param.isHelper ) {
                if (posIndex < 3) {
                    exresultPos = new Vector3(2.1f + 1.6f * posIndex, 10, -7.5f);
                }
                else {
                    exresultPos = new Vector3(2.9f + 1.6f * (posIndex - 3), 8.9f, -5.8f);
                }
				posIndex++;
			}
			exresult.SetTargetPosition( exresultPos );

		} );
	}

	public void SetExperience(daBattleEarning earning) {
		if (earning == null || earning.chara == null) {
			return;
		}
		// Matches each result entry to player characters by cardIndex. Helpers are skipped, and
		// nothing is shown when chara_exp is not positive.
		List< CharaBehavior > charaList = _battleManager.GetMemberList( eCharaType.PLAYER , false, false, false, false);
		CharaTexManager charaTexMgr = _interfaceManager.GetCharaTexManager();
		PlayerInfo player_info = DataManager.user.player;
		foreach ( CharaResultInfo info in earning.chara ) {

			charaList.ForEach((cb) => {
				if (info != null && cb != null && cb._param.cardIndex == info.cardIdx && !cb._param.isHelper && earning.chara_exp > 0) {
					cb._statusGage.SetActive(true);
					string expPlus = "EXP+" + earning.chara_exp.ToString();
					// With an active statue effect above 1.0, the label shows the rate with one
					// decimal, so 1.5 gives x1.5, in place of the EXP amount.
					if (player_info.onStatueAffect && player_info.exp_up.rate > 1.0f) {
						expPlus = "EXP[ff8000]x" + string.Format("{0:f1}[-]", player_info.exp_up.rate);
					}
					// Levels are compared as lv + expRate, so lv 12 at rate 0.4 is 12.4. The gauge
					// counts as maxed when that value is unchanged and the level equals maxlv.
					bool maxExp = ((info.prev.lv + info.prev.expRate) == (info.now.lv + info.now.expRate)) && info.now.maxlv == info.now.lv;
					cb._statusGage.SetExperience(info.prev.lv + info.prev.expRate, info.now.lv + info.now.expRate, expPlus, maxExp);
					// Stores the character's body texture on the result entry while the matching
					// character is at hand.
					info.charaTex = charaTexMgr.GetBodyTexture(cb._param.cid);
				}
			});
		}
	}
}
