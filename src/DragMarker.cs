/*
 * Turns battle touches into character commands. A press picks a player character. A drag draws a
 * line from it and previews the ground cell, ally or enemy under the finger. The release issues a
 * move, an enemy-target or a position-swap request. Touch handlers are subscribed one Update after
 * the component is enabled, and each handler first checks for the Battle sequence and fetches its
 * manager references lazily. Selection state (_targetChara, _targetCharaSub, _dragMode, the line
 * and cursor objects) is shared by the handlers and by Update, which replays the last finger
 * position every frame while dragging. A horizontal swipe that starts on the face-flick collider
 * steps the selected player forward or backward through the party instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// タッチ＆スライド時に表示されるゲームオブジェクトを制御するクラス
public class DragMarker : MonoBehaviour, IComparer<RaycastHit> {

	/// <summary>
	/// Tag that marks character body colliders; hits with it are resolved to the CharaBehavior on
	/// the collider's parent transform.
	/// </summary>
	private const string TAG_CHARA_COLLIDER = "Character";
	private const string TAG_GROUND = "Ground";
	/// <summary>
	/// Seconds that the blink countdown in Update starts from after a selection; when it runs out,
	/// the job range is redrawn once.
	/// </summary>
	private const float _DefTargetMarkerBlinkCount = 0.3f;
	/// <summary>
	/// Starting capacity of the job list built during a flick; more distinct jobs still fit because
	/// the List grows.
	/// </summary>
	private const int JOB_MAX = 6;

	private int _spriteIdRed;
	private int _spriteIdBlue;

	public LineRenderer _lineRendererPrefab;

	public GameObject _objTargetSquare;
	public GameObject _objTargetCircle;
	public GameObject _objTargetCursor;
	public GameObject _objTargetCursor2;

	/// <summary>
	/// Used on release only when a character hit yields neither an enemy nor an eligible ally, to
	/// find the ground point under the same ray.
	/// </summary>
	public Collider _ground;

	private LineRenderer _lineRenderer;
    /// <summary>
    /// Destination markers placed on release, paired by index with _activeChara: both lists gain an
    /// entry at the same time and lose one at the same index.
    /// </summary>
    private List<GameObject> _targetPt;
    private List<CharaBehavior> _activeChara;
	/// <summary>
	/// Grid-cell marker shown under the finger during a drag; SelectGround creates it when it is
	/// missing.
	/// </summary>
	private GameObject _TargetField;
	/// <summary>
	/// Cursor parented above the sub target; it is hidden rather than destroyed when the drag moves
	/// onto ground.
	/// </summary>
	private GameObject _TargetCursor;
	/// <summary>
	/// Selected player character; _targetCharaSub is the other ally or enemy currently under the
	/// dragging finger.
	/// </summary>
	private CharaBehavior _targetChara;
	private CharaBehavior _targetCharaSub;
	/// <summary>
	/// Blink countdown in seconds; zero or below means no redraw is pending.
	/// </summary>
	private float _targetCount;
    /// <summary>
    /// Body transform of the selected player and its sphere radius scaled by localScale.y, set when
    /// a player is pressed; correctionTach does nothing while the node is null.
    /// </summary>
    private Transform _targetCollisionNode;
    private float _fTartgetCollisionSphereRadius;

	private DragMode _dragMode;
    /// <summary>
    /// Becomes true once the finger has left the selected character; from then on that character's
    /// own collider is disabled for drag raycasts, so the finger can point past it.
    /// </summary>
    private bool _isDragging;
	private int _dragFingerIndex;
    private Vector2 _dragFingerPos;
	/// <summary>
	/// Top of the selected body's sphere: the body position plus its up vector times the scaled
	/// radius.
	/// </summary>
	private Vector3 _CharaSelectPos;

	/// <summary>
	/// _bPlayerFlickStart allows one flick command and is cleared after it fires; _bPlayerFlicking
	/// lasts until finger up and blocks dragging and release commands for the whole gesture.
	/// </summary>
	private bool _bPlayerFlickStart;
	private bool _bPlayerFlicking;

	private Camera _BattleCamera;
	private SePlayer _SoundSEPlayer;
	private GroundManager _groundManager;
	private InterfaceManager _interfaceManager;
	private BattleManager _battleManager;

	/// <summary>
	/// Bit mask for the layer named Player, used only by the raycast on finger down.
	/// </summary>
	private int _nLayerMask;
	private Vector2 _dragPushPos;
	private Vector2 _PlayerFlickStartPos = Vector2.zero;

	/// <summary>
	/// Touch histories: Down cycles the character chosen by repeated presses, and Up cycles the one
	/// chosen on drag and release, so overlapping characters can each be reached.
	/// </summary>
	private cTouchSupport _TouchSupportData_Down = new cTouchSupport();
	private cTouchSupport _TouchSupportData_Up = new cTouchSupport();

	/// <summary>
	/// Sorts RaycastAll results by distance, nearest first, because Physics.RaycastAll returns them
	/// in no set order.
	/// </summary>
	int IComparer<RaycastHit>.Compare(RaycastHit x, RaycastHit y) {
		return x.distance.CompareTo(y.distance);
	}

	/// <summary>
	/// Sets the starting state only; manager references are fetched later by initializeDragMarker.
	/// </summary>
	public void Awake() {

		_targetPt = new List<GameObject>(4);
        _activeChara = new List<CharaBehavior>(4);
        _lineRenderer = null;
		_TargetField = null;
		_TargetCursor = null;
		_targetChara = null;
		_targetCharaSub = null;
		_targetCount = 0;

		_dragMode = DragMode.None;
        _isDragging = false;

        _nLayerMask = 1 << LayerMask.NameToLayer("Player");
	}

	/// <summary>
	/// Clears every reference field; nothing is destroyed here.
	/// </summary>
	public void OnDestroy() {

		_lineRenderer = null;
		_targetPt = null;
        _activeChara = null;
		_TargetField = null;
		_TargetCursor = null;
		_targetChara = null;
		_targetCharaSub = null;
		_targetCollisionNode = null;

		_BattleCamera = null;
		_SoundSEPlayer = null;
		_groundManager = null;
		_interfaceManager = null;
		_battleManager = null;
	}

    // マーカーをリセット
	public void resetMarker() {

		// Destroys the drag field, the cursor and every destination marker, and forgets the
		// selection, the sub target and the body node; _dragMode, _activeChara and the characters'
		// blink flags are left as they are.
		if (_TargetField != null) {
			Destroy(_TargetField);
			_TargetField = null;
		}

		if (_TargetCursor != null) {
			Destroy( _TargetCursor );
			_TargetCursor = null;
		}

		if (_targetPt != null) {
			foreach (GameObject target in _targetPt) {
				if (target != null) {
					Destroy(target);
				}
			}
			_targetPt.Clear();
		}

		_targetChara = null;
		_targetCharaSub = null;
		_targetCollisionNode = null;
	}

	/// <summary>
	/// Set once initializeDragMarker has fetched the managers; until then Update and every touch
	/// handler return early.
	/// </summary>
	private bool _bStartInit = false;

	// ドラッグマーカー初期化
	public void initializeDragMarker() {

		// Called from Update or any touch handler on the first frame of the Battle sequence, so
		// these singletons must exist by then.
		_interfaceManager = InterfaceManager.Get();
		_BattleCamera = CameraManager.Get().GetCamera();
		_SoundSEPlayer = SoundManager.GetSePlayer();
		_groundManager = GroundManager.Get();
		_battleManager = BattleManager.Get();

		_bStartInit = true;
	}

	public void Update() {

		// Lazy initialization and the battle gate: nothing after this runs outside the Battle
		// sequence.
		BattleManager.eBattleSeq seq = BattleManager.Get().GetBattleSequence();
		if (!_bStartInit &&
			seq == BattleManager.eBattleSeq.Battle) {

			// 初期化処理
			initializeDragMarker();
		}

        if (!_bStartInit ||
            seq != BattleManager.eBattleSeq.Battle) {

            return;
        }

		// タッチイベント登録待ち
		if (_nReqEnableDrag > 0) {
			// Subscription happens one Update after OnEnable: OnEnable sets the request to 1, it
			// drops to 0 here, and the handlers are registered. Because this sits behind the
			// battle gate, no touch handler is registered before battle starts.
			_nReqEnableDrag--;
			if (_nReqEnableDrag <= 0) {
				_nReqEnableDrag = 0;
				OnEnable_callback();
			}
		}

		// アクティブターゲットマーカーチェック 
        for (int i = 0; i < _activeChara.Count; i++) {
			// Drops the first character whose state has left WAIT, together with the marker at the
			// same index; the break removes at most one pair per frame.
			CharaBehavior chara = _activeChara[i];
			eCharaState active_state = chara.GetState();

			if (active_state !=  eCharaState.WAIT) {
				_activeChara.RemoveAt(i);
				DestroyTargetMarker(i);
				break;
			}
		}

        if (_targetChara != null) {
			// Counts the blink down; for example, 0.3 s at 60 fps runs out after about 18 frames,
			// and the job range is then redrawn once. SelectGround sets the count to 0, which
			// stops this.
			if (_targetCount > 0) {

				// マーカー点滅カウント
				_targetCount -= Time.deltaTime;
				if (_targetCount <= 0) {
					_targetChara._marker.DispJobRange( _targetChara._transform.position , _objTargetSquare, _objTargetCircle, false , 1f);
				}
			}
            // A dead, inactive or paused selection is dropped; otherwise the start of the line
            // follows the character, 0.4 above its position.
            if ( _targetChara.IsAlive() == false || _targetChara._isActive == false ||
                    BattleManager.Get().IsPause() == true ) {

				// 生存チェック
                UnselectCharacter();
            }
            else if (_lineRenderer != null) {

				// マーカー更新
                Vector3 point = _targetChara._transform.position;
                point.y += 0.4f;
                _lineRenderer.SetPosition(0, point);
            }
        }
		if (_targetCharaSub != null) {
			// A sub target that has fallen is let go.
			if (!_targetCharaSub.IsAlive()) {
				UnselectCharacterSub();
			}
		}

		// While dragging, the stored finger position is replayed through the move handler each
		// frame, so the line and preview keep up with moving characters even when the finger is
		// still.
		if (_dragMode == DragMode.PlayerDrag) {
			Vector2 fingerPos = _dragFingerPos;
			DragMarker_OnFingerMove(_dragFingerIndex, fingerPos);
		}
		else if ( _dragMode == DragMode.SkillRange ) {
			CharaBehavior chara = _interfaceManager.GetCharaInfo().GetCurrentChara();
			if ( chara != null ) {
				chara._marker.DispSkillRange_Update( _objTargetSquare , _objTargetCircle );
			}
		}
	}

	/*
	 *マーカー表示をリセット 
	 * */
	public void ResetDrag() {

		// Does nothing before initialization; otherwise it restores the ground colour if a skill
		// range is shown and drops the selection.
		if (!_bStartInit) {
			return;
		}

		if ( _dragMode == DragMode.SkillRange ) {
			_groundManager.ResetBGColor ();
		}

		UnselectCharacter();
	}

	/// <summary>
	/// Updates still to wait before subscribing the touch handlers; 0 means no subscription is
	/// pending.
	/// </summary>
	private int _nReqEnableDrag = 0;

	public void OnEnable() {

		_nReqEnableDrag = 1;
	}

	private void OnEnable_callback() {

		// The four handlers are always added and removed as a set.
		FingerGestures.OnFingerDown += new FingerGestures.FingerDownEventHandler( DragMarker_OnFingerDown);
		FingerGestures.OnFingerUp += new FingerGestures.FingerUpEventHandler(DragMarker_OnFingerUp);
		FingerGestures.OnFingerMoveBegin += new FingerGestures.FingerMoveEventHandler(DragMarker_OnFingerMoveBegin);
		FingerGestures.OnFingerMove += new FingerGestures.FingerMoveEventHandler(DragMarker_OnFingerMove);
	}

	public void OnDisable() {

		// New delegate instances still remove the handlers, because C# delegates compare equal by
		// target and method. Clearing the request stops a pending subscription from happening
		// after a disable.
		FingerGestures.OnFingerDown -= new FingerGestures.FingerDownEventHandler( DragMarker_OnFingerDown);
		FingerGestures.OnFingerUp -= new FingerGestures.FingerUpEventHandler(DragMarker_OnFingerUp);
		FingerGestures.OnFingerMoveBegin -= new FingerGestures.FingerMoveEventHandler(DragMarker_OnFingerMoveBegin);
		FingerGestures.OnFingerMove -= new FingerGestures.FingerMoveEventHandler(DragMarker_OnFingerMove);

		_nReqEnableDrag = 0;
	}

	/// <summary>
	/// History of characters already picked by a touch, without duplicates. The touch code skips
	/// characters in it, so the next touch on the same spot picks the next character along the ray,
	/// and it is cleared once every candidate has been used.
	/// </summary>
	private class cTouchSupport {
		private List<CharaBehavior> _histChara = new List<CharaBehavior>(20);

		internal void addCharaHist(CharaBehavior cb) {

			if (!_histChara.Contains(cb)) {
				_histChara.Add(cb);
			}
		}

		internal bool isContainsHist(CharaBehavior cb) {

			bool bRet = _histChara.Contains(cb);
			return bRet;
		}

		internal void reset() {

			_histChara.Clear();
		}
	}

	private void DragMarker_OnFingerDown_touchChara(CharaBehavior chara) {

		// Only player characters become the selection. For them the body node and radius are
		// stored for correctionTach, _isDragging is cleared and the release history is reset.
		// Every touched character, player or not, goes into the press history.
		if (chara._type == eCharaType.PLAYER) {
			// プレイヤー選択
			SelectCharacter(chara);

			// プレイヤー選択時用のCollision用ためのデータを取得
			_targetCollisionNode = chara._bodyTransform;
			_fTartgetCollisionSphereRadius = chara._bodySphereColliderRadius * _targetCollisionNode.localScale.y;
			_CharaSelectPos = _targetCollisionNode.position;
			_CharaSelectPos += _targetCollisionNode.up * _fTartgetCollisionSphereRadius;

			_isDragging = false;

			_TouchSupportData_Up.reset();
		}

		_TouchSupportData_Down.addCharaHist(chara);
	}

	private void DragMarker_OnFingerDown(int fingerIndex, Vector2 fingerPos) {

		// Handles a press. It starts a face flick when UICamera.lastHit is the collider named
		// FlickCollider, stops on layer 9 hits, and otherwise raycasts the Player layer to pick a
		// character.
		BattleManager.eBattleSeq seq = BattleManager.Get().GetBattleSequence();
		if (!_bStartInit &&
			seq == BattleManager.eBattleSeq.Battle) {
			
			// 初期化処理
			initializeDragMarker();
		}

		if (!_bStartInit ||
			seq != BattleManager.eBattleSeq.Battle) {
			
			return;
		}

		RaycastHit hit = UICamera.lastHit;

		_bPlayerFlickStart = false;
		if (hit.collider != null && hit.collider.name == "FlickCollider") {

			// faceフリック開始
			ResetDoubleTap();
			_bPlayerFlickStart = true;
			_bPlayerFlicking = true;
			_PlayerFlickStartPos = fingerPos;

			PanelCharaInfo PanelChara = _interfaceManager.GetCharaInfo();
			bool bIn = PanelChara.IsPanelIn();
			// If the character panel is not shown, the flick first selects the first entry of the
			// member list, so the flick has a current character to step from.
			if ( !bIn ) {
				// パネルにスライドin

				List<CharaBehavior> player_list = _battleManager.GetMemberList( eCharaType.PLAYER , true , false , true , false );
				if ( player_list.Count > 0 ) {
					SelectCharacter( player_list[0] );
				}
			}
		}

		if (hit.collider != null) {
			GameObject touched_object = hit.collider.gameObject;
			
			int nLayer = touched_object.layer;
			// A hit on layer 9 ends the press here, before any world raycast or history change.
			if ( nLayer == 9 ) {
				return;
			}
		}

		_dragPushPos = fingerPos;
		
		Ray ray = _BattleCamera.ScreenPointToRay(fingerPos);
		bool bCharaHit = false;
		
		// Player-layer hits are sorted nearest first. The first living character not yet in the
		// press history wins. If all were in the history, the history is cleared and the nearest
		// of them (restCharaSel) is picked. Example: A is nearer than B and the history is {A}: B
		// is picked and added; on the next press both are in the history, so it is reset and A is
		// picked.
		RaycastHit[] raycastHits = Physics.RaycastAll(ray,float.MaxValue,_nLayerMask);
		if (raycastHits.Length > 0) {
			if (raycastHits.Length > 1) {
				System.Array.Sort(raycastHits, this);
			}
			bool charaSel = false;
			CharaBehavior restCharaSel = null;

			foreach (RaycastHit raycastHit in raycastHits) {

				if (raycastHit.collider.tag != TAG_CHARA_COLLIDER) {
					continue;
				}

				Transform touched_transform = raycastHit.collider.transform;
				CharaBehavior touched_chara = touched_transform.parent.GetComponent<CharaBehavior>();
				if (touched_chara == null ||
					!touched_chara.IsAlive()) {

					continue;
				}

				bCharaHit = true;

				bool bClick = _TouchSupportData_Down.isContainsHist(touched_chara);
				if (!bClick) {
					charaSel = true;
					DragMarker_OnFingerDown_touchChara(touched_chara);
					break;
				}
				else {
					if (restCharaSel == null) {
						restCharaSel = touched_chara;
					}
				}

			}
			if (!charaSel) {
				_TouchSupportData_Down.reset();
				if (restCharaSel != null) {
					DragMarker_OnFingerDown_touchChara(restCharaSel);
				}
			}
		}
		
		// タッチ履歴リセット.
		if ( !bCharaHit ) {
			_TouchSupportData_Down.reset();
		}
	}

	private void DragMarker_OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos) {

		// Starts a face flick only when the press did not already start one; it never selects a
		// character.
		RaycastHit hit = UICamera.lastHit;

		BattleManager.eBattleSeq seq = BattleManager.Get().GetBattleSequence();
		if (!_bStartInit &&
			seq == BattleManager.eBattleSeq.Battle) {
			
			// 初期化処理
			initializeDragMarker();
		}

		if (!_bStartInit ||
			seq != BattleManager.eBattleSeq.Battle) {
			
			return;
		}
		
		
		if (!_bPlayerFlickStart && hit.collider != null && hit.collider.name == "FlickCollider") {

			// faceフリック開始
			ResetDoubleTap();
			_bPlayerFlickStart = true;
			_bPlayerFlicking = true;
			_PlayerFlickStartPos = fingerPos;
		}

		if (hit.collider != null) {
			GameObject touched_object = hit.collider.gameObject;
			
			int nLayer = touched_object.layer;
			if ( nLayer == 9 ) {
				return;
			}
		}
	}

    // 共通処理する
    private bool correctionTach( ref RaycastHit hit, ref Ray ray , Collider target_collider, cTouchSupport supdata , bool bUpdateHist ) {

        // プレイヤー選択時用のCollisionをサーチ
        if ( _targetCollisionNode == null) {
            return false;
        }

        // Fallback for drags and releases whose direct ray found nothing. It looks sideways from
        // where the ray crosses the height of the selected body's top, both toward that point and
        // away from it, and keeps the nearer accepted hit. The selected collider is disabled
        // meanwhile and restored to its earlier state before returning.
        bool bHit = false;

        // 選択中キャラクターの判定位置を更新
        _CharaSelectPos = _targetCollisionNode.position;
        _CharaSelectPos += _targetCollisionNode.up * _fTartgetCollisionSphereRadius;

        bool bColEnabled = target_collider.enabled;
        target_collider.enabled = false;

        // レイと判定位置の高さの平面との交点
        Vector3 crossPos = new Vector3();
        // Ray-plane intersection at y = _CharaSelectPos.y. Example: origin y 10, direction y -0.5,
        // target y 1 gives rate 18, so the crossing point lies 18 direction lengths along the ray.
        float rate = (_CharaSelectPos.y - ray.origin.y) / ray.direction.y;
        crossPos.x = ray.origin.x + rate * ray.direction.x;
        crossPos.y = _CharaSelectPos.y;
        crossPos.z = ray.origin.z + rate * ray.direction.z;

        // A forward hit counts only if it is no farther away than the body point itself; squared
        // lengths are compared, so no square roots are taken.
        Vector3 toChara = _CharaSelectPos - crossPos;
        float sqrDistChara = toChara.sqrMagnitude;

        RaycastHit hitForward;
        RaycastHit hitBackward = new RaycastHit();

        // キャラクター方向に判定
        Ray rayForward = new Ray(crossPos, toChara);
        bool bForward = Touch_OnFingerUp( rayForward , out hitForward , supdata , bUpdateHist );
        float sqrDistForward = 0f;
        if (bForward) {
            sqrDistForward = hitForward.distance * hitForward.distance;
            if (sqrDistForward > sqrDistChara) {
                bForward = false;
            }
        }

        // 反対方向に判定
        Ray rayBackward = new Ray(crossPos, -toChara);
        bool bBackward = false;
        float sqrDistBackward = 0f;
        // The backward ray is cast only when the crossing point is at least 0.5 from the body
        // point (0.25 squared), and it accepts hits within 2 units (4 squared).
        if (sqrDistChara >= 0.25f) {
            bBackward = Touch_OnFingerUp( rayBackward , out hitBackward , supdata , bUpdateHist );
            if (bBackward) {
                sqrDistBackward = hitBackward.distance * hitBackward.distance;
                if (sqrDistBackward > 4f) {
                    bBackward = false;
                }
            }
        }

        // 近いほうを採用
        if (bForward || bBackward) {
            bHit = true;
            if (bForward && !bBackward) {
                hit = hitForward;
            }
            else if (!bForward && bBackward) {
                hit = hitBackward;
            }
            else if (sqrDistForward <= sqrDistBackward) {
                hit = hitForward;
            }
            else {
                hit = hitBackward;
            }
        }

        target_collider.enabled = bColEnabled;

        return bHit;
    }

	/*
	 * 指を下さず上にあげる前 
	 **/
	private void DragMarker_OnFingerMove(int fingerIndex, Vector2 fingerPos) {

		BattleManager.eBattleSeq seq = BattleManager.Get().GetBattleSequence();
		if (!_bStartInit &&
			seq == BattleManager.eBattleSeq.Battle) {
			
			// 初期化処理
			initializeDragMarker();
		}

		if (!_bStartInit ||
			seq != BattleManager.eBattleSeq.Battle) {
			
			return;
		}
		
		// Finger movement is ignored while a skill range is shown; Update refreshes the range
		// instead.
		if (_dragMode == DragMode.SkillRange) {
			return;
		}
		
		if (_bPlayerFlickStart)
		{
			// Horizontal travel beyond 35 screen units from the start fires one flick command.
			// Example: start x 100 and current x 140 give 40 > 35, so kRight fires. Clearing
			// _bPlayerFlickStart stops a second command in the same gesture. Vertical travel is
			// not checked.
			float lim = 35f;
			
			Vector2 spd = (fingerPos - _PlayerFlickStartPos);
			
			if ( spd.x > lim || spd.x < -lim ) {

				if ( spd.x > lim ) {
					faceFlickCommand(eFaceFlickCommand.kRight );
				}
				else {
					faceFlickCommand(eFaceFlickCommand.kLeft );
				}

				_bPlayerFlickStart = false;
				_PlayerFlickStartPos = fingerPos;
			}
			
			// 別ゲームオブジェクトに触れていたらcancel
			ResetDoubleTap();
			
			return;
		}

		// A flick that has already fired blocks dragging until finger up.
		if (_bPlayerFlicking) {
			return;
		}
		
		RaycastHit ui_hit = UICamera.lastHit;
		if (ui_hit.collider != null) {
			GameObject touched_object = ui_hit.collider.gameObject;
			
			int nLayer = touched_object.layer;
			if ( nLayer == 9 ) {
				return;
			}
		}

		// Without a selection there is nothing to drag from.
		if (_targetChara == null) {
			return;
		}

		// Storing the mode, finger index and position lets Update replay this call every frame.
		_dragMode = DragMode.PlayerDrag;
		_dragFingerIndex = fingerIndex;
		_dragFingerPos = fingerPos;

		bool bCharaSelect = false;
		
		if (_targetChara.IsAlive()) {
			// The line is created on the first drag frame and starts 0.4 above the selected
			// character.
			if (_lineRenderer == null) {
				
				// 追える線を作成
				_lineRenderer = Instantiate(_lineRendererPrefab) as LineRenderer;
				Vector3 point = _targetChara._transform.position;
				point.y += 0.4f;
				_lineRenderer.SetPosition(0, point);
			}
			
			Ray ray = _BattleCamera.ScreenPointToRay(fingerPos);

			RaycastHit hit;


			// プレイヤータッチ時判定回数を増やす

			// プレイヤーはセレクトコライダ無効
			Collider col = _targetChara._bodyTransform.collider;
			// Before the finger first leaves the character, its own collider still takes hits, so
			// pointing at itself shows the ground marker under it. Once dragging, the collider is
			// off and the ray passes through. It is switched back on right after the raycasts.
			col.enabled = !_isDragging;

			// プレイヤーコライダを後程再度判定するために有効化・無効化を行う
			bool bColInit = Touch_OnFingerUp( ray , out hit ,_TouchSupportData_Up  ,false );
			if (!bColInit) {
				bColInit = correctionTach( ref hit,ref ray, col , _TouchSupportData_Up  , false );
			}

			// プレイヤーコライダ有効
			col.enabled = true;

			if (bColInit) {

				// プレイヤー双方射線更新
				_lineRenderer.SetPosition(1, hit.point);

				// A character under the finger: the selection itself places the ground marker at
				// its own position, while another living character becomes the sub target and
				// marks the drag as started.
				if (hit.collider.tag == TAG_CHARA_COLLIDER) {
					
					// プレイヤー選択
					CharaBehavior touched_chara = hit.collider.transform.parent.GetComponent<CharaBehavior>();
					
					if (_targetChara == touched_chara) {
						// 自身
						
						// 選択地点マーカー更新
						SelectGround(touched_chara._transform.position);
					}
					else if (_targetChara != touched_chara && 
						(touched_chara != null) && touched_chara.IsAlive()){
						
						// 違うキャラ
						
						// ターゲットマーカー更新
						bCharaSelect = true;
						
						SelectCharacterSub(touched_chara);

						_isDragging = true;
					}

				} else if (hit.collider.tag == TAG_GROUND) {

					// Ground under the finger snaps the preview marker to its cell.
					SelectGround(hit.point);

					_isDragging = true;
				}
			} else {
				// Nothing was hit: the end of the line goes 50 units in front of the camera under
				// the finger, and the ground preview is removed.
				_lineRenderer.SetPosition(1, _BattleCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, 50)));
				Destroy(_TargetField);
				_TargetField = null;
				
				if (_TargetCursor != null) {
					_TargetCursor.SetActive( false );
				}
				CharaMarker.ClearRangeMark();
				_isDragging = true;
			}
		}
		else {
			// A selection that has died is dropped.
			UnselectCharacter();
		}
		// The sub target lasts only while the finger is on another character.
		if (!bCharaSelect) {
			UnselectCharacterSub();
		}
	}

	private bool Touch_OnFingerUp( Ray ray , out RaycastHit ret_hit ,cTouchSupport supdata , bool bUpdateHist) {

		// Returns true and sets ret_hit to the hit a tap or drag should act on, or returns false
		// with a default RaycastHit. All colliders on the ray are considered, not only the Player
		// layer.
		bool bCharaHit = false;

		RaycastHit[] raycastHits = Physics.RaycastAll(ray);
		ret_hit = new RaycastHit();

		if (raycastHits.Length > 0) {

			if (raycastHits.Length > 1) {
				System.Array.Sort(raycastHits, this);
			}
			bool charaSel = false;
			foreach (RaycastHit raycastHit in raycastHits) {

                // If any Character-tagged collider lies on the ray, non-character hits are
                // skipped; otherwise the nearest hit of any kind is returned and the history is
                // reset.
                if (raycastHit.collider.tag == TAG_CHARA_COLLIDER) {
                    charaSel = true;
                    break;
                }
			}

				// tap/goはここで決定
			for (int loop=0; loop<2; loop++) {
				foreach (RaycastHit raycastHit in raycastHits) {

                    Transform touched_transform = raycastHit.collider.transform;
                    CharaBehavior touched_chara = touched_transform.parent.GetComponent<CharaBehavior>();
					if (touched_chara == null && !charaSel) {

						bCharaHit = true;
						ret_hit = raycastHit;
						supdata.reset ();
						break;
					}
                        
                    if ( touched_chara == null || !touched_chara.IsAlive() ) {
                        continue;
                    }

					if(loop == 0){
						bool match = supdata.isContainsHist( touched_chara );
						if( match ){
							// 前回指定した場合は除外
							continue;
						}
					}

                    bCharaHit = true;
					ret_hit = raycastHit;
					if(bUpdateHist) {
						supdata.addCharaHist( touched_chara );
					}

                    break;
				}
				if ( !bCharaHit ) {
					supdata.reset();
                }
                else {
                    break;
                }
			}
        }

        return bCharaHit;
    }

	private void DragMarker_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		
		BattleManager.eBattleSeq seq = BattleManager.Get().GetBattleSequence();
		if (!_bStartInit &&
			seq == BattleManager.eBattleSeq.Battle) {
			
			// 初期化処理
			initializeDragMarker();
		}

		if (!_bStartInit ||
			seq != BattleManager.eBattleSeq.Battle) {
			
			return;
		}
		
		// The release that ends a flick gesture only clears the flag; no command is issued.
		if (_bPlayerFlicking) {

			_bPlayerFlicking = false;

			return;
		}
		
		RaycastHit hit = UICamera.lastHit;
		
		if (hit.collider != null) {
			GameObject touched_object = hit.collider.gameObject;
			
			int nLayer = touched_object.layer;
			if ( nLayer == 9 ) {
				return;
			}
		}

		Ray ray = _BattleCamera.ScreenPointToRay(fingerPos);
		RaycastHit ret_hit;

		bool bChangeSelect = false;
		bool bColInit = false;
		switch (_dragMode) {
		case DragMode.PlayerSelect:
		case DragMode.PlayerDrag:
		case DragMode.PlayerReSelect:

			// プレイヤーはセレクトコライダ無効
			Collider col = _targetChara._bodyTransform.collider;
			// Same collider handling as during a drag, but the release records its choice in the
			// history.
			col.enabled = !_isDragging;

			// プレイヤーコライダを後程再度判定するために有効化・無効化を行う
			bColInit = Touch_OnFingerUp( ray , out ret_hit  ,_TouchSupportData_Up , true );
			if (!bColInit) {
				bColInit = correctionTach( ref ret_hit,ref ray, col , _TouchSupportData_Up  , true );
			}

			// プレイヤーコライダ有効
			col.enabled = true;


			// Commands are issued only if something was resolved and the selection is still alive.
			if (bColInit && _targetChara.IsAlive()) {

				if (ret_hit.collider.tag == TAG_CHARA_COLLIDER) {
					CharaBehavior touched_chara = ret_hit.collider.transform.parent.GetComponent<CharaBehavior>();
					
					Vector3 point = Vector3.zero;
					
					// An enemy becomes the enemy target of the selection; the selection's old
					// destination marker is removed.
					if (touched_chara._type == eCharaType.ENEMY && touched_chara.IsAlive()) {
						
						// 敵が選択された場合
						
						bool bSelFirst = false;
						SelectCharacterSub(touched_chara);
						_targetChara.RequestEnemyTarget(touched_chara , true , bSelFirst );
						CheckExistingTargetMarker(_targetChara);
						
						_SoundSEPlayer.PlaySE("SE_CHARA_MOVE_OK", touched_chara._transform.position, 1.0f, false);
						bChangeSelect = true;
						
					}
					else if (_targetChara == touched_chara) {
						// 自キャラ
					}
					else if (touched_chara._type == eCharaType.PLAYER && 
					         touched_chara.IsAlive() && !touched_chara._isMoveReq) {
						
						// 味方が選択された場合
						if(_dragMode == DragMode.PlayerDrag){
							// An ally that is alive and has no pending move swaps places with the
							// selection, but only at the end of a drag. Each goes to the ground
							// point under the other, with x clamped to 0 through 1.5 times
							// groundWidth. Example: groundWidth 10 and an ally at x 17 send the
							// selection to x 15.
							bool bSelFirst = false;
							
							SelectCharacterSub(touched_chara);

							point = touched_chara.gameObject.transform.position;
							point = GroundManager.GetGroundPos(point);

							// 座標限界突破補正
							if( point.x > GroundManager.groundWidth * 1.5f ){
								point.x = GroundManager.groundWidth * 1.5f;
							}
							if( point.x < 0.0f ){
								point.x = 0.0f;
							}


							_targetChara.RequestMoveTarget(point , true , bSelFirst );
							
							// The selection's current ground position, clamped the same way,
							// becomes the ally's destination.
							point = _targetChara._transform.position;
							point = GroundManager.GetGroundPos(point);

							// 座標限界突破補正
							if( point.x > GroundManager.groundWidth * 1.5f ){
								point.x = GroundManager.groundWidth * 1.5f;
							}
							if( point.x < 0.0f ){
								point.x = 0.0f;
							}

							touched_chara.RequestMoveTarget(point , true , false );
							
							// Both lose their old destination markers; a swap creates no new
							// markers.
							CheckExistingTargetMarker(touched_chara);
							CheckExistingTargetMarker(_targetChara);
							
							_SoundSEPlayer.PlaySE("SE_CHARA_MOVE_OK", touched_chara._transform.position, 1.0f, false);
							bChangeSelect = true;
						}

					} else if (_ground.Raycast(ray, out ret_hit, float.MaxValue)) {
						
						// 地点
						
						bool bSelFirst = false;
						// Reached for other character hits, such as a dead enemy, an ally with a
						// pending move or another type: the move falls back to the ground point
						// under the same ray.
						point = ret_hit.point;
						point = GroundManager.GetGroundPos(point);
						
						_targetChara.RequestMoveTarget(point , true , bSelFirst );
						// Removing before creating keeps one marker per character and keeps
						// _targetPt and _activeChara index-aligned, since both new entries land at
						// the end.
						CheckExistingTargetMarker(_targetChara);
						CreateTargetMarker(point);
						
						_activeChara.Add(_targetChara);

						_SoundSEPlayer.PlaySE("SE_CHARA_MOVE_OK", point, 1.0f, false);
						bChangeSelect = true;
					}
				}
				else if (ret_hit.collider.tag == TAG_GROUND) {

					// The ground collider named EndLine is ignored.
					if( ret_hit.collider.name == "EndLine" ){
						// 最終ラインへのCubeは処理外としておく
					}else{
						bool bSelFirst = false;
						Vector3 point = ret_hit.point;
						point = GroundManager.GetGroundPos(point);
						
						_targetChara.RequestMoveTarget(point , true , bSelFirst );
						CheckExistingTargetMarker(_targetChara);
						CreateTargetMarker(point);
						
						// アクティブリスト更新
						_activeChara.Add(_targetChara);
						
						_SoundSEPlayer.PlaySE("SE_CHARA_MOVE_OK", point, 1.0f, false);
						bChangeSelect = true;
					}

				}
			}
			break;
			
		case DragMode.SkillRange:
			
			// Closing a skill range restores the ground colour and returns to PlayerSelect, or to
			// None when nothing is selected.
			_groundManager.ResetBGColor();
			
			CharaMarker.ClearRangeMark();
			
			if (_targetChara != null) {

				_dragMode = DragMode.PlayerSelect;
			}
			else {
				_dragMode = DragMode.None;
			}
			break;
		}

		// Whatever the branch, the drag visuals are cleared, the cursor is destroyed after 0.5 s,
		// and a drag falls back to PlayerSelect, so the selection survives the release.
		UnselectCharacterSub();
		
		if (_lineRenderer != null) {
			Destroy(_lineRenderer.gameObject);
			_lineRenderer = null;
		}
		
		if (_TargetField != null) {
			Destroy(_TargetField);
			_TargetField = null;
		}
		// スキルレンジマーカー削除
		CharaMarker.ClearRangeMark();
		if (_TargetCursor != null) {
			Destroy(_TargetCursor, 0.5f);
			_TargetCursor = null;
		}

		if(_dragMode == DragMode.PlayerDrag) {
			_dragMode = DragMode.PlayerSelect;
		}
	}

	private void CreateTargetMarker(Vector3 position) {
		
		// Places a copy of the square marker at ground level (y 0) and appends it to _targetPt;
		// callers append the character to _activeChara, so the indexes match.
		GameObject pt = GameObject.Instantiate(_objTargetSquare) as GameObject;
		position.y = 0.0f;
		position.z = position.z;
		pt.transform.position = position;
		
		pt.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 1.0f);

		_targetPt.Add(pt);
	}
	
	private void DestroyTargetMarker(int index) {
		
		// An index outside the list is ignored.
		if (index < 0 || index >= _targetPt.Count) {
			return;
		}
		GameObject target = _targetPt[index];
		_targetPt.RemoveAt(index);
		Destroy(target);
	}
	
	private void CheckExistingTargetMarker(CharaBehavior chara) {
		
		int index = 0;
		// Matches by GameObject name, not by reference, and removes the first match together with
		// the marker at its index. The break ends the loop right after the list changes.
		foreach (CharaBehavior active in _activeChara) {
			if (active.name == chara.name) {
				_activeChara.Remove(active);
				DestroyTargetMarker(index);
				break;
			}
			else {
				index++;
			}
		}
	}

	private void SelectCharacter(CharaBehavior chara) {
		
		// Unselects first, so the previous character stops blinking, then restarts the blink
		// countdown and points the character panel at the new selection.
		UnselectCharacter();

		_targetChara = chara;
		_targetCount = _DefTargetMarkerBlinkCount;

        _dragMode = DragMode.PlayerSelect;

		_targetChara.SetMarkerBlink(true);

		_targetChara.SetCharaBlink(true);

		_SoundSEPlayer.PlaySE("SE_CHARA_SELECT", chara._transform.position, 1.0f, false);

		// パネル表示も更新しておく
		// スタイルはフリックによるアクションが処理に含まれるので適当なフリックは用意しない
		_interfaceManager.GetCharaInfo().BringPanelIn( _targetChara );
	}

    // キャラクター選択:NearMission用の暫定実装.SelectCharacterではList等の都合でエラーが発生するのでそのコードを削除したものとして定義する
    public void SelectPlayerCharacter( CharaBehavior chara ) {
        // Same effect as SelectCharacter with the steps in another order. It leaves
        // _targetCollisionNode null, so correctionTach does nothing until a press sets it.
        UnselectCharacter();
        _targetChara = chara;
        _dragMode = DragMode.PlayerSelect;
		_SoundSEPlayer.PlaySE("SE_CHARA_SELECT", chara._transform.position, 1.0f, false);

		// パネル表示も更新しておく
		// スタイルはフリックによるアクションが処理に含まれるので適当なフリックは用意しない
		_interfaceManager.GetCharaInfo().BringPanelIn( _targetChara );

		_targetCount = _DefTargetMarkerBlinkCount;
		_targetChara.SetMarkerBlink(true);
		_targetChara.SetCharaBlink(true);
    }

	private void SelectPlayerCharacter( CharaBehavior now_chara , CharaBehavior next_chara , PanelCharaInfo.eAnimDir dir ) {

		// A null next_chara keeps the current selection but still refreshes the panel and plays
		// the change animation. A switch leaves the body node null, like the public variant.
		if ( next_chara != null ) {
			// 次キャラクターが存在します
			UnselectCharacter();
			
			_targetChara = next_chara;
			
			_dragMode = DragMode.PlayerSelect;
			_SoundSEPlayer.PlaySE("SE_CHARA_SELECT", next_chara._transform.position, 1.0f, false);
			
			// 通常時マーカー処理
			_targetCount = _DefTargetMarkerBlinkCount;
			
			// プレイヤーキャラクター選択
			_targetChara.SetMarkerBlink(true);
			_targetChara.SetCharaBlink(true);
		}

		// パネル表示も更新しておく
		// スタイルはフリックによるアクションが処理に含まれるので適当なフリックは用意しない
		PanelCharaInfo pPanelChara = _interfaceManager.GetCharaInfo();
		pPanelChara.BringPanelIn( _targetChara );
		
		pPanelChara.setChangeAnimation( now_chara , next_chara , dir );
	}

	private void UnselectCharacter() {
		
		// Immediate unselect: the cursor is destroyed with no delay.
		UnselectCharacter(0.0f);
	}

	private void UnselectCharacter(float time) {

		// Also resets the ground colour when a skill range is shown, and returns _dragMode to
		// None.
		UnselectCharacterSub();
		if (_targetChara != null) {

            _targetChara.SetMarkerBlink(false);

			_targetChara.SetCharaBlink( false );// プレイヤーキャラクター選択
		}
		if ( _dragMode == DragMode.SkillRange ) {
			_groundManager.ResetBGColor();
		}

		_targetChara = null;
		_targetCollisionNode = null;
		_dragMode = DragMode.None;

		if (_lineRenderer != null) {
			Destroy(_lineRenderer.gameObject);
			_lineRenderer = null;
		}

        Destroy(_TargetField);

		// スキルレンジマーカー削除
		CharaMarker.ClearRangeMark();

        // The cursor is destroyed after time seconds; the field is cleared at once, so a new
        // cursor can be made meanwhile.
        Destroy( _TargetCursor , time );

		_TargetField = null;
		_TargetCursor = null;
	}

	private void SelectCharacterSub(CharaBehavior chara) {
		
		// Only a change of sub target plays the cursor sound and sets up the cursor; the field
		// marker and range marks are cleared on every call.
		if (_targetCharaSub != chara) {
			
			_SoundSEPlayer.PlaySE("SE_CHARA_CURSOR", chara._transform.position, 1.0f, false);

			UnselectCharacterSub();

			_targetCharaSub = chara;
			_targetCharaSub.SetMarkerBlink(true);
			_targetCharaSub.SetCharaBlink(true);
			
			if (_targetCharaSub != null) {

				// 次候補カーソル
				if (_TargetCursor == null) {
					// The cursor object is created once and reused until it is destroyed on
					// release or unselect.
					_TargetCursor = GameObject.Instantiate(_objTargetCursor) as GameObject;
					_TargetCursor.name = _objTargetCursor.name;
				}
				_TargetCursor.SetActive( true );

				// 細かいやつ = アニメーション型

				Vector3 offset = GroundManager.GetOffsetMarker();

				// 頭のてっぺんにする
				offset.y += _targetCharaSub._charaMat.GetBoundsRadius() - 0.5f;

				// The cursor is parented to the sub target and placed above it at the marker
				// offset, raised by its bounds radius less 0.5. It is turned 180 degrees about y,
				// then tilted -45 about x.
				Transform transform2 = _TargetCursor.transform;
				transform2.parent = _targetCharaSub._transform;
				transform2.localPosition = offset;
				transform2.rotation = Quaternion.identity;
				transform2.Rotate(new Vector3(0, 180, 0));
				transform2.Rotate(new Vector3(-45, 0, 0));
				

				// Plays the intro clip and queues the loop after it; the cursor is white over a
				// player and red over anything else.
				Animation animation = _TargetCursor.animation;
				animation.Play("target_in");
				animation.PlayQueued("target_loop", QueueMode.CompleteOthers);
				_TargetCursor.renderer.material.color = ( chara._type == eCharaType.PLAYER )? Color.white : Color.red;
			}
		}
		Destroy(_TargetField);
		_TargetField = null;
		// スキルレンジマーカー削除
		CharaMarker.ClearRangeMark();
	}
	
	private void UnselectCharacterSub() {

		if (_targetCharaSub != null) {

			_targetCharaSub.SetMarkerBlink(false);

			_targetCharaSub.SetCharaBlink(false);
		}
		_targetCharaSub = null;
	}

	// 選択マーカー表示 
	private void SelectGround(Vector3 pos) {
		
		// Snaps the point to a ground cell and shows the field marker at that cell's position. A
		// first call compares against -1,-1, so it always counts as a change; later calls react
		// only when the cell changes, so moving within one cell plays no sound.
		int x = GroundManager.GetGroundX(pos.x);
		int z = GroundManager.GetGroundZ(pos.z);
		int old_x = -1;
		int old_z = -1;
		
		// マーカー表示ポジション
		Vector3 dispPositoin = GroundManager.GetPos(x, z);
		
		if (_TargetField == null) {
			_TargetField = GameObject.Instantiate(_objTargetSquare) as GameObject;
			_TargetField.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 1.0f);
		}
		else {
			Vector3 oldDispPosition = _TargetField.transform.position;
			old_x = GroundManager.GetGroundX(oldDispPosition.x);
			old_z = GroundManager.GetGroundZ(oldDispPosition.z);
		}
		_TargetField.transform.position = dispPositoin;

		if (old_x != x || old_z != z) {

			// ジョブレンジマーカー非表示カウントをリセット
			_SoundSEPlayer.PlaySE("SE_CHARA_CURSOR", pos, 1.0f, false);
			// Zeroing the countdown stops Update's delayed redraw while the job range is drawn at
			// the finger.
			_targetCount = 0;

			_targetChara._marker.DispJobRange(pos, _objTargetSquare, _objTargetCircle , true, 0f );
		}

		if (_TargetCursor != null) {
			_TargetCursor.SetActive( false );
		}
	}

	public void DispSkillRange() {

		CharaBehavior chara = _interfaceManager.GetCharaInfo().GetCurrentChara();
		if ( chara != null ) {
				// Works only from PlayerSelect or None; during a drag or an open skill range it
				// does nothing. It dims the ground and switches to SkillRange, which blocks drag
				// handling until the next release.
				if ( _dragMode == DragMode.PlayerSelect || _dragMode == DragMode.None ) {

						Color mask = new Color(0.1f, 0.1f, 0.1f, 1.0f);
						Color checkedColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);

						_groundManager.SetColorMode(GroundManager.eBgColorMode.SkillDisp, mask, checkedColor, 0f , chara );
						_dragMode = DragMode.SkillRange;
						chara._marker.DispSkillRange(_objTargetSquare, _objTargetCircle);
				}
		}
	}

	/*
	 * faceフリック初期化 
	 */
	public void ResetDoubleTap() {
	}

	/*
	 * faceフリック処理（スキルレンジは取り消し状態になるので再計算） 
	 */
	private void faceFlickCommand ( eFaceFlickCommand com ) {

		// 生存選抜中のメンバーを取得
		List<CharaBehavior> player_list = BattleManager.Get().GetMemberList( eCharaType.PLAYER , true , false , true , false );
		// An empty party or no current panel character means the flick does nothing.
		if ( player_list.Count <= 0 ) {
			return;
		}

		// 選択中キャラクターを取得
		CharaBehavior now_chara = _interfaceManager.GetCharaInfo().GetCurrentChara();
		if ( now_chara == null ) {
			return;
		}

		// フリックダイレクション保存
		eFaceFlickMode mode = eFaceFlickMode.kNone;
		PanelCharaInfo.eAnimDir dir = PanelCharaInfo.eAnimDir.kDIR_NONE;

		// Right and Up step forward, and Left and Down step back; DoubleClick opens the selection
		// panel instead of switching.
		switch ( com ) {
		case eFaceFlickCommand.kRight:
			mode = eFaceFlickMode.kNextArcana;
			dir = PanelCharaInfo.eAnimDir.kDIR_RIGHT;
			break;

		case eFaceFlickCommand.kLeft:
			mode = eFaceFlickMode.kPrevArcana;
			dir = PanelCharaInfo.eAnimDir.kDIR_LEFT;
			break;

		case eFaceFlickCommand.kUp:
			mode = eFaceFlickMode.kNextArcana;
			dir = PanelCharaInfo.eAnimDir.kDIR_UP;
			break;

		case eFaceFlickCommand.kDown:
			mode = eFaceFlickMode.kPrevArcana;
			dir = PanelCharaInfo.eAnimDir.kDIR_DOWN;
			break;

		case eFaceFlickCommand.kDoubleClick:
			mode = eFaceFlickMode.kSelectArcana;
			dir = PanelCharaInfo.eAnimDir.kDIR_NONE;
			break;
		}

		// faceフリックモードに応じてキャラクター選択
		CharaBehavior next_chara = faceFlickMode( com , mode , player_list , now_chara);

		// 確定.選択キャラクターを切り替える
		if ( mode != eFaceFlickMode.kSelectArcana ) {
			// A step command switches the selection with the matching panel animation; the
			// double-click path ends flick mode at once instead.
			SelectPlayerCharacter( now_chara , next_chara , dir );// "お着替え"
		}
		else {

			// フリックモード解除
			_bPlayerFlicking = false;
        }
    }

	/*
	 * Face Flick Mode 処理関数 
	 */
	private CharaBehavior faceFlickMode(eFaceFlickCommand com , eFaceFlickMode mode , List<CharaBehavior> player_list , CharaBehavior now_chara ) {

		// とりあえずnull
		CharaBehavior next_player_chara = null;

		// 取得中のアルカナIndex取得
		int now_chara_index = now_chara._index;
		// The current character is found by its _index value, not by reference; if it is not in
		// the list, the flick yields null.
		int now_chara_playerlistindex = -1;
		for ( int i=0; i<player_list.Count; i++ ) {
			CharaBehavior player_chara_tmp = player_list[i];
			if ( player_chara_tmp == null ) {
				continue;
			}

			if ( player_chara_tmp._index == now_chara_index ) {
				now_chara_playerlistindex = i;
				break;
			}
		}

		if ( now_chara_playerlistindex < 0 ) {
			// 存在しないならば
			return null;
		}

		switch( mode ) {
		case eFaceFlickMode.kNone:
		default:
			break;

		case eFaceFlickMode.kNextArcana:
			{
				// Walks forward from the next slot, wrapping to 0, for at most Count steps, so the
				// last slot checked is the current one. Example: with 3 members and current at 1,
				// slots 2, 0, 1 are checked.
				for ( int ii=0, nLen = player_list.Count, idx = now_chara_playerlistindex+1; ii < nLen; ii++ ) {
					if ( idx >= player_list.Count ) {
						idx = 0;
					}
					CharaBehavior check_chara = player_list[idx];

					if ( check_chara != null && check_chara.IsAlive() == true ) {
						next_player_chara = check_chara;
						break;
					}
					idx++;
				}
			}
			break;
			
		case eFaceFlickMode.kNextOtherType:
			{
				// ジョブのリストを生成する
				List<JOB_TYPE> job_list = new List<JOB_TYPE>(JOB_MAX);
				// Distinct jobs are collected in the order they are first seen, and the job after
				// the current one is chosen with wrap. Example: jobs [WARRIOR, WIZARD] with
				// current WIZARD gives WARRIOR.
				for ( int i=0; i<player_list.Count; i++ ) {
					CharaBehavior player_chara_tmp = player_list[i];
					if ( player_chara_tmp != null ) {
						JOB_TYPE job_tmp = player_chara_tmp._param.jobType;
						if ( !job_list.Contains(job_tmp) ) {
							job_list.Add(job_tmp);
						}
					}
				}
				// 全員が同じ職業の場合はNULLなので処理を飛ばす
				if ( job_list.Count > 1 ) {
					JOB_TYPE job_org = now_chara._param.jobType;
					JOB_TYPE job_next = job_org;

					// 次の職業を取得
					for ( int i=0; i<job_list.Count; i++ ) {
						if ( job_org == job_list[i] ) {
							int nNext = i + 1;
							if ( nNext >= job_list.Count ) {
								nNext = 0;
							}
							job_next = job_list[nNext];
						}
					}

					// 次の職業のキャラクターを選択状態にする
					next_player_chara = nextJobChara( job_next , now_chara_playerlistindex , player_list );
				}
			}
			break;
			
		case eFaceFlickMode.kNextSameType:
			{
				JOB_TYPE job_now = now_chara._param.jobType;

				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kNext_WARRIOR:
			{
				JOB_TYPE job_now = JOB_TYPE.WARRIOR;

				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kNext_SHIELD:
			{
				JOB_TYPE job_now = JOB_TYPE.SHIELD;

				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kNext_WIZARD:
			{
				JOB_TYPE job_now = JOB_TYPE.WIZARD;

				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kNext_ARCHERY:
			{
				JOB_TYPE job_now = JOB_TYPE.ARCHERY;

				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kNext_HEALER:
			{
				JOB_TYPE job_now = JOB_TYPE.HEALER;

				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kPrevArcana:
			{
				// Walks backward with wrap for Count steps; the last slot read is the current
				// member, so if no other member is alive the result is the current one, which the
				// check at the end turns into null. Example: with 3 members and current 0, slots
				// 2, 1, 0 are read.
				for ( int ii=0, nLen = player_list.Count, idx = now_chara_playerlistindex - 1; ii < nLen; ii++ ) {
					if ( idx < 0 ) {
						idx = player_list.Count -1 ;
					}
						
					next_player_chara = player_list[idx];
					
					if ( next_player_chara != null && next_player_chara.IsAlive() == true ) {
						break;
					}
					idx--;
				}
			}
			break;
			
		case eFaceFlickMode.kPrevOtherType:
			{
				// ジョブのリストを生成する
				List<JOB_TYPE> job_list = new List<JOB_TYPE>(JOB_MAX);
				for ( int i=0; i<player_list.Count; i++ ) {
					CharaBehavior player_chara_tmp = player_list[i];
					if ( player_chara_tmp != null ) {
						JOB_TYPE job_tmp = player_chara_tmp._param.jobType;
						if ( !job_list.Contains(job_tmp) ) {
							job_list.Add(job_tmp);
						}
					}
				}
				// 全員が同じ職業の場合はNULLなので処理を飛ばす
				if ( job_list.Count > 1 ) {
					JOB_TYPE job_org = now_chara._param.jobType;
					JOB_TYPE job_before = job_org;
					
					// 前の職業を取得
					for ( int i=0; i<job_list.Count; i++ ) {
						if ( job_org == job_list[i] ) {
							int nBefor = i - 1;
							if ( nBefor < 0 ) {
								nBefor = job_list.Count - 1;
							}
							job_before = job_list[nBefor];
						}
					}
					
					// 前の職業のキャラクターを選択状態にする
					next_player_chara = nextJobChara( job_before , now_chara_playerlistindex , player_list );
				}
			}
			break;
			
		case eFaceFlickMode.kPrevSameType:
			{
				JOB_TYPE job_now = now_chara._param.jobType;
				
				// 次の職業のキャラクターを選択状態にする
				next_player_chara = nextJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;
			
		case eFaceFlickMode.kPrev_WARRIOR:
			{
				JOB_TYPE job_now = JOB_TYPE.WARRIOR;
				
				// 前の職業のキャラクターを選択状態にする
				next_player_chara = prevJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;
			
		case eFaceFlickMode.kPrev_SHIELD:
			{
				JOB_TYPE job_now = JOB_TYPE.SHIELD;
				
				// 前の職業のキャラクターを選択状態にする
				next_player_chara = prevJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;
			
		case eFaceFlickMode.kPrev_WIZARD:
			{
				JOB_TYPE job_now = JOB_TYPE.WIZARD;
				
				// 前の職業のキャラクターを選択状態にする
				next_player_chara = prevJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;
			
		case eFaceFlickMode.kPrev_ARCHERY:
			{
				JOB_TYPE job_now = JOB_TYPE.ARCHERY;
				
				// 前の職業のキャラクターを選択状態にする
				next_player_chara = prevJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;
			
		case eFaceFlickMode.kPrev_HEALER:
			{
				JOB_TYPE job_now = JOB_TYPE.HEALER;
				
				// 前の職業のキャラクターを選択状態にする
				next_player_chara = prevJobChara( job_now , now_chara_playerlistindex , player_list );
			}
			break;

		case eFaceFlickMode.kSelectArcana:

			// Hands the command to the battle GUI; no character is returned.
			_interfaceManager.GetBattleGUI().StartCharaSelectPanel( com );

			break;
		}

		// 次キャラクターが現在キャラクターと同じ場合は除外する
		if ( now_chara == next_player_chara ) {
			next_player_chara = null;
		}

		return next_player_chara;
	}

	/// <summary>
	/// Same forward walk as the plain step, limited to living members of the given job; it can
	/// return the current member, which faceFlickMode then turns into null.
	/// </summary>
	private CharaBehavior nextJobChara( JOB_TYPE now_job , int now_chara_index , List<CharaBehavior> player_list ) {
		CharaBehavior	next_player_chara = null;

		// ジョブ遷移させる
		for ( int i=0, nLen = player_list.Count, idx = now_chara_index + 1; i < nLen; i++ ) {
			if (idx >= player_list.Count) {
				idx = 0;
			}

			CharaBehavior player_chara_tmp = player_list[idx];
			if ( player_chara_tmp != null && player_chara_tmp._param.jobType == now_job && player_chara_tmp.IsAlive() ) {
				next_player_chara = player_chara_tmp;
				break;
			}
			idx++;
		}

		return next_player_chara;
	}



	/// <summary>
	/// Backward counterpart of nextJobChara, starting from the previous slot and wrapping to the
	/// end.
	/// </summary>
	private CharaBehavior prevJobChara( JOB_TYPE now_job , int now_chara_index , List<CharaBehavior> player_list ) {
		CharaBehavior	next_player_chara = null;
		
		// ジョブ遷移させる
		for ( int i=0, nLen = player_list.Count, idx = now_chara_index - 1; i < nLen; i++ ) {
			if (idx < 0 ) {
				idx = player_list.Count -1 ;
			}
			
			CharaBehavior player_chara_tmp = player_list[idx];
			if ( player_chara_tmp != null && player_chara_tmp._param.jobType == now_job && player_chara_tmp.IsAlive() ) {
				next_player_chara = player_chara_tmp;
				break;
			}
			idx--;
		}
		
		return next_player_chara;
	}





	/// <summary>
	/// None means no selection; PlayerSelect, a player is chosen; PlayerDrag, the finger is moving
	/// from it; SkillRange, the ground is dimmed for a skill preview.
	/// </summary>
	enum DragMode {
		None,
		PlayerSelect,
		PlayerDrag,
		PlayerReSelect,
		SkillRange,
	};

	/// <summary>
	/// Public because the double-click command is passed on to the battle GUI.
	/// </summary>
	public enum eFaceFlickCommand {
		kRight ,
		kLeft ,
		kDown ,
		kUp ,
		kDoubleClick ,
	}
	private enum eFaceFlickMode {
		kNone ,
		kNextArcana ,
		kNextSameType ,
		kNextOtherType ,
		kNext_WARRIOR ,
		kNext_SHIELD ,
		kNext_WIZARD ,
		kNext_ARCHERY ,
		kNext_HEALER ,
		kPrevArcana ,
		kPrevSameType ,
		kPrevOtherType ,
		kPrev_WARRIOR ,
		kPrev_SHIELD ,
		kPrev_WIZARD ,
		kPrev_ARCHERY ,
		kPrev_HEALER ,
		kSelectArcana
	}


}
