/// <summary>
/// Runs the battle logic shared by every character: death handling, requested state changes, stun
/// timing, result-screen poses and walking back inside the ground bounds, plus a step that pushes
/// overlapping characters apart. CheckEntry forces a new state when one is due, and Execute
/// advances the current state each frame; a true return from either means the base logic handled
/// that frame. The _ctr timer is reset to zero when death or stun begins and is advanced by
/// Execute, while deadMode, set in CheckEntry, picks which death timing Execute follows.
/// AdjustPosition runs inner_AdjustPosition on a staggered schedule, and ClearBaseBehavior drops
/// the cached references, after which the other methods would hit null references.
/// </summary>
public class baseBehavior
{
#region Member Variable

	/// ビヘイビアモード
	public eBehaviorMode mode
	{
		get; set;
	}

	protected CharaBehavior	_chara;	//!< たどることができるように
	protected bool			_onProcess;
	/// <summary>
	/// Seconds counted with BattleManager.GetDeltaTime, used as the timer for both the death
	/// sequence and the stun.
	/// </summary>
	protected float			_ctr;
	protected SePlayer		_sePlayer;
	protected BattleManager	_battleManager;
	protected EnemyManager	_enemyManager;
	protected BattleEffectManager	_battleEffectManager;

	/// <summary>
	/// 0 is the normal death; 1 is the boss-style death whose animation is stopped; 2 means Execute
	/// has already restarted the slowed Dead animation.
	/// </summary>
	private int deadMode;
	protected UnityEngine.Transform	_charaTransform;
	protected BattleParam			_charaBattleParam;

	protected float _animetionTime;
#endregion

//-----------------------------------------------------------------------------------
#region Constructor/Destructor

	public baseBehavior( CharaBehavior chr ){
		_sePlayer = SoundManager.GetSePlayer();
		_battleManager = BattleManager.Get();
		_enemyManager = EnemyManager.Get();
		_battleEffectManager = BattleEffectManager.Get();

		mode = eBehaviorMode.Base;
		_chara = chr;
		_onProcess = false;

		_charaTransform = _chara._transform;
		_charaBattleParam = _chara._param;
		// The list is created only for characters that are not big bosses, and AdjustPosition
		// returns early for big bosses, so inner_AdjustPosition never reaches a null list.
		if( !_charaBattleParam.isBigBossType()) {
			_AdjustMemberList = new System.Collections.Generic.List<CharaBehavior>();
		}
	}

	public void ClearBaseBehavior()
	{
		_chara = null;
		_sePlayer = null;
		_battleManager = null;
		_enemyManager = null;
		_battleEffectManager = null;
		_charaTransform = null;
		_charaBattleParam = null;
	}
#endregion

//-----------------------------------------------------------------------------------
#region public function
	/// <summary>
	/// エントリーチェックします、表に出るかどうか
	/// すでに入っていたら飛ばし
	/// </summary>
	/// <returns>つぎへ</returns>
	public							virtual bool	CheckEntry()			{
		if( _charaBattleParam.hp <= 0 ){
			// Checking for Dead makes the death side effects run only once; later calls just clamp
			// hp to zero and return true.
			if( _chara.GetState() != eCharaState.Dead ){
				_chara.SetState( eCharaState.Dead );
				System.Collections.Generic.List<CharaBehavior> list_chara = _battleManager.GetMemberList( _chara._type, true, false, true, false	);
				list_chara.ForEach( chr => { chr.ExecDeadBonus(); });

				if( _chara._type == eCharaType.PLAYER ){
					InterfaceManager.Get().GetManaGagePanel().RefreshManaList();
					PlayerManager.Get().GenerateManaBonus( _charaTransform.position );
				}else if( _enemyManager.IsEnemyEmpty() && _enemyManager.IsBossMode() && _battleManager.GetMemberCount( eCharaType.ENEMY , false, false, true, false ) <= 0 )	{
					// ボスモードで、ボスを倒し、エネミーがもう出ないなら
					_chara.charaAnim.Stop();
					// The animation is stopped here so Execute can restart Dead at 0.3 speed once
					// 0.8 seconds have passed.
					deadMode = 1;
				}else if( _charaBattleParam.isRaidBoss ){
					_chara.charaAnim.Stop();
					deadMode = 1;
					// 他のエネミーは死ぬ
					System.Collections.Generic.List<CharaBehavior> list = _battleManager.GetMemberList( eCharaType.ENEMY , false, false, true, false	);
					// A raid boss's death kills every enemy returned by the list and stops further
					// enemy generation.
					list.ForEach( enm => { enm.forceDead(); });
					_enemyManager.EndGenerate();

				}else{
					_sePlayer.PlaySE( "SE_ENEMY_DIE", _charaTransform.position );
				}

				_ctr = 0;
			}
			// HPが0以下は死んでいる
			_charaBattleParam.hp = 0;
			return true;
		}else if( _chara.isStateReq != eCharaState.None ){
			if( _chara.GetState() != _chara.isStateReq ){
				_chara.SetStateSpeed( _chara.isStateReq, _chara.SpeedStateReq );
				return true;
			}
		}else if( _chara._isDownReq ){
			// ダウン
			if( _chara.GetState() != eCharaState.Stun ){
				_chara.SetState( eCharaState.Stun );
				_ctr = 0;
				_battleEffectManager.SetParticleSystem( false,"Prefab/BtEffect_NM_Down",_charaTransform.position+GroundManager.GetOffsetEffect(),_chara._bodyTransform.localScale );
				return true;
			}
		}else{
			if(	_chara._isWaitReq ){
                //接触時にウエイトになる設定強制的にWait状態にする(勝手にenemy追いかけるのを抑制)
                if( _charaTransform.position.x >= _chara._waitXLimit ){
                    _chara.SetState( eCharaState.Wait );
					return true;
				}
            }
            if ((_battleManager.GetBattleSequence() == BattleManager.eBattleSeq.ResultWin)) {
				_chara.SetState( eCharaState.Win );
				_chara._charaMat.SetDirection( _chara._type );
				return true;
			} else if ( 
                (_battleManager.GetBattleSequence() == BattleManager.eBattleSeq.ResultLose) ||
                (_battleManager.GetBattleSequence() == BattleManager.eBattleSeq.ReportWait)
                ) {
				// リザルト画面で敗北してたら待つ
				_chara.SetState( eCharaState.Wait );
				_chara._charaMat.SetDirection( _chara._type );
				return true;
			}else if( !GroundManager.isInboundX( _charaTransform.position ) ){
				_chara.SetState( eCharaState.Walk );
				return true;
			}
		}
		return false;
	}
//------------------------------------------------------------------
    public virtual bool Execute(){
		eCharaState state = _chara.GetState();
		if( state == eCharaState.Dead ){
			_ctr += BattleManager.GetDeltaTime();
			// Normal death, for example: at _ctr 1.2 the gauge is hidden, and at 2.1 the character
			// is deleted once the Dead animation is no longer playing.
			if( deadMode == 0 ){
				if( _ctr > 1.0f ){
					if( _chara._statusGage != null ){
						_chara._statusGage.SetActive( false );
					}
				}
				if( _ctr > 2.0f ){
					if( !_chara.isStatePlaying( eCharaState.Dead ) ){
						_battleManager.deleteCharaBehavior( _chara, false );
						return true;
					}
				}
			}else{
				// Setting deadMode to 2 makes the slowed restart happen once, and deletion then
				// waits for more than 5 seconds.
				if( deadMode == 1 && _ctr > 0.8f ){
					deadMode = 2;
					_chara.SetState( eCharaState.Dead );
					_chara._animState.speed = 0.3f;
					if( _chara._statusGage != null ){
						_chara._statusGage.SetActive( false );
					}
				}
				if( _ctr > 5.0f ){
					if( !_chara.isStatePlaying( eCharaState.Dead ) ){
						_battleManager.deleteCharaBehavior( _chara, false );
						return true;
					}
				}
			}
		}else if( _chara.isStateReq != eCharaState.None ){
			if( state == _chara.isStateReq ){
				// The request is cleared when the requested state's animation has finished or a
				// counter is requested.
				if( !_chara.isStatePlaying( state ) || _chara._isCounterReq ){
					_chara.reqState( eCharaState.None );
					return true;
				}
			}else{
				_chara.SetStateSpeed( _chara.isStateReq, _chara.SpeedStateReq );
				return true;
			}
		}else if( state == eCharaState.Stun ){
			_ctr += BattleManager.GetDeltaTime();
			// Stun lasts _downTime seconds, counted from the reset done in CheckEntry.
			if( _ctr >= _chara._charaStatus._downTime ){
				_chara._isDownReq = false;
				_chara.ResetActionTime(1.0f);
				return true;
			}
		}else{
			// Past the wait limit this branch consumes nothing, so control drops to the hp check.
			bool overWaitLimit = _chara._isWaitReq && _charaTransform.position.x >= _chara._waitXLimit;

			if( !overWaitLimit ){
				if( state == eCharaState.Wait ){
	                // 待機中は進んでほしくないので、操作できないようにする
				    if( _battleManager.GetBattleSequence() == BattleManager.eBattleSeq.Battle ){
					    return true;
					}
				}else if( !GroundManager.isInboundX( _charaTransform.position ) ){
					// One movement step is taken; the frame counts as handled only once the
					// character is back inside the bounds.
					_chara.MoveTo( _chara._moveTarget, false );
					if( GroundManager.isInboundX( _charaTransform.position ) ){
						return true;
					}
				}else{
					// An in-bounds character in any other state is also handled here.
					return true;
				}
			}
		}

		// A character with hp at or below zero reports the frame as handled even when no branch
		// above returned.
		if( _charaBattleParam.hp <= 0 ){
				return true;
		}

		return false;
	}

	//------------------------------------------------------------------
	public virtual bool Interrupted(){
		_onProcess = false;
		return true;
	}

	//------------------------------------------------------------------
	public virtual int Terminate(){
		_onProcess = false;
		return 0;
	}

	public virtual void ExecActionEvent(){
	}

	public virtual void finishTask() {
        _bExec = false;
    }
    public virtual void startTask() {
        _bExec = true;
    }

    // クエストで連戦する場合の状態リセット
    public virtual void continueReset() {
    }
#endregion

#region private method
	protected bool _bExec = false;

	private System.Collections.Generic.List<CharaBehavior>	_AdjustMemberList;
	private int			_nUpdateCount = 0;
	private bool		_bAdjust	= false;

    public void AdjustPosition() {
		// 敵と味方が出来るだけ被らないようにする
		// ただし色々例外あり

		// ボスはやらない
		if( _charaBattleParam.isBigBossType() ){
			return;
		}

        // Adjustment runs on the first call, on every call after one that moved something, and
        // otherwise when (_nUpdateCount + _index) % 7 == 0; for example, with _index 3 it runs at
        // counts 4, 11 and 18, which spreads characters across frames.
        if( _nUpdateCount == 0 || _bAdjust || ((_nUpdateCount + _chara._index) % 7) == 0 ){
			_bAdjust = inner_AdjustPosition();
		}else{
			_bAdjust = false;
		}
		++_nUpdateCount;

		// ボスラインをまたがないようにする
		// 主人公のときだけ
		if ( _chara._type == eCharaType.PLAYER ) {
			float bossline = _battleManager.GetBossLine();
			// A player found left of a positive boss line is put back on the line, hit through
			// AttackOther, and has its move request cleared.
			if ( bossline > 0.0f ) {
				if ( _charaTransform.position.x < bossline ) {
					_charaTransform.position = new UnityEngine.Vector3 ( bossline, _charaTransform.position.y, _charaTransform.position.z );
					CharaBehavior.AttackOther( eDamageType.Skill, _chara, 10, 2.0f, 0 );
					_chara._isMoveReq = false;
					// A pending DamageL with _pushedPower under 0.2 places the player a further
					// 0.2 past the line.
					if ( (_chara.isStateReq == eCharaState.DamageL) && _chara._charaStatus._pushedPower < 0.2f ) {
						_charaTransform.position = new UnityEngine.Vector3 ( bossline+0.2f, _charaTransform.position.y, _charaTransform.position.z );
					}
				}
			}
		}
	}

	private bool inner_AdjustPosition(){
		float	movex = 0.0f;
		float	movez = 0.0f;
		bool	adjusted = false;
		
		// 動いているもの、壁に接しているものを対象に
		do {
			eCharaState state = _chara.GetState();
			// This character is skipped when it is standing or dead, unless it is touching a wall.
			if ( (state == eCharaState.Stand || state == eCharaState.Dead) && !_chara._charaStatus._wallContact ) {
				break;
			}

			_AdjustMemberList.Clear();
			_battleManager.GetMemberList( _AdjustMemberList, eCharaType.ALL, true, false, true, false	);

			float bodywide = _charaBattleParam.bodyRadius;
			float dt = BattleManager.GetDeltaTime();
			float jh = _chara.JumpHeight;
			int mc = _AdjustMemberList.Count;	// キャラ最大個数
			for( int j=0;j<mc;++j ){
				CharaBehavior	c = _AdjustMemberList[j];
				if ( c == _chara ) {
					continue;	// 自分自身なら飛ばし
				}

				float c_jh = c.JumpHeight;
				float djh = (jh-c_jh);
				if ( (djh > 1.4f) || (djh < -1.4f) ) {
					continue;	//ジャンプしている高さが違ったらどのみちぶつからないので飛ばし
				}

				// Others in wall contact are always considered; the rest are skipped if they are
				// big bosses, standing or dead.
				if ( !c._charaStatus._wallContact ) {
					// 押し出しが起きていないときには無視する対象
					if ( c._param.isBigBossType() ) {
						continue;	// ボス飛ばし
					}

					eCharaState c_state = c.GetState();
					if ( c_state == eCharaState.Stand || c_state == eCharaState.Dead ) {
						continue;
					}
				}

				UnityEngine.Vector3 dist = _charaTransform.position - c._transform.position;
				// m is half the summed radii: radii 1.0 and 0.6 give 0.8; the cheap per-axis test
				// runs first, then the true distance.
				float m = (bodywide + c._param.bodyRadius)*0.5f;
				if ( UnityEngine.Mathf.Abs( dist.x ) >= m || UnityEngine.Mathf.Abs( dist.z ) >= m ) {
					continue;
				}

				// キャラのサイズ以下の距離にいたら
				float distmag = dist.magnitude;
				if ( distmag < m ) {
					// 一旦目標の方向だけ避ける
					// Linerな場合
					float maxv = UnityEngine.Mathf.Min( 0.5f*dt, m - distmag );
					// The push defaults to z; when the move target, or else the enemy target, lies
					// more along z than along x, the push goes along x, across the direction of
					// travel.
					bool isdirz = true;
					if( _chara._isMoveReq ) {
						UnityEngine.Vector3 tdist = _chara._moveTarget - _charaTransform.position;
						if ( UnityEngine.Mathf.Abs( tdist.x ) < UnityEngine.Mathf.Abs( tdist.z ) ) {
							isdirz = false;
						}
					}else if ( _chara._enemyTarget != null ) {
						UnityEngine.Vector3 tdist = _chara._enemyTarget._transform.position - _charaTransform.position;
						if ( UnityEngine.Mathf.Abs( tdist.x ) < UnityEngine.Mathf.Abs( tdist.z ) ) {
							isdirz = false;
						}
					}

					if ( isdirz ) {
						// Both characters move the same amount in opposite directions; a zero
						// offset pushes this character negative.
						float mv = dist.z > 0.0f ? maxv : -maxv;
						_chara.MoveCore( new UnityEngine.Vector3( 0.0f, 0.0f, mv ) );
						c.MoveCore( new UnityEngine.Vector3( 0.0f, 0.0f, -mv ) );
						if( UnityEngine.Mathf.Abs( mv ) > float.Epsilon ) {
							adjusted = true;
						}
					} else {
						float mv = dist.x > 0.0f ? maxv : -maxv;
						_chara.MoveCore( new UnityEngine.Vector3( mv, 0.0f, 0.0f ) );
						c.MoveCore( new UnityEngine.Vector3( -mv, 0.0f, 0.0f ) );
						if( UnityEngine.Mathf.Abs( mv ) > float.Epsilon ) {
							adjusted = true;
						}
					}
				}
			}
			_AdjustMemberList.Clear();
		} while( false );

		// True when any nonzero push happened, which makes the next AdjustPosition call run the
		// adjustment again.
		return adjusted;
	}
#endregion	
}
