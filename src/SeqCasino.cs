/*
 * Runs the casino (roulette) scene as a sequence step. Callers fill the static setters first, then
 * this component's `Awake` starts loading the casino scene additively. `Update` steps through a
 * state machine: it passes the static parameters to the scene's `CasinoManager`, ends the
 * transition and starts the music once resources are loaded, and changes to the next sequence when
 * the casino reports it is finished.
 */
using UnityEngine;
using dutl;

// カジノシーケンス
public class SeqCasino : MonoBehaviour {

	/// <summary>
	/// `kCasinoEnd` has no case in `Update`, so once reached the component stays idle.
	/// </summary>
	private enum CasinoSeq
	{
        kSceneLoadWait = 0,
		kCasinoResourceLoadWait,
		kCasinoEndWait,
		kCasinoEnd,
	};

	/// <summary>
	/// Static, write-only inputs read by `Awake` and `Update`. They must be set before this
	/// component wakes. The scene name defaults to "Roulette" only until `NextScene` or `OnDestroy`
	/// clears it, so later runs must set it again.
	/// </summary>
	private static string _NextSceneName = string.Empty;
	public static string NextSceneName { set{ _NextSceneName = value; } }
	private static string _CasinoScene = "Roulette";
	public static string CasinoScene { set{ _CasinoScene = value; } }
	private static int _RouletteType = 0;
	public static int RouletteType { set{ _RouletteType = value; } }

	private AsyncOperation _sceneLoad;
	private CasinoManager _casinoManager;
	private CasinoSeq _casinoSeq;

	private static QuestDigest _CurrentQuest;
	public static QuestDigest CurrentQuest { set{ _CurrentQuest = value; } }

	private static int _HitRewardIdx;
	public static int HitRewardIdx { set{ _HitRewardIdx = value; } }

	private static int[] _RoulettePayOut = null;
	public static int[] RoulettePayOut { set{ _RoulettePayOut = value; } }

	private static int _ValueUpRate = 0;
	public static int ValueUpRate { set{ _ValueUpRate = value; } }

    public void Awake() {
		_sceneLoad = Application.LoadLevelAdditiveAsync( _CasinoScene );
        _casinoSeq = CasinoSeq.kSceneLoadWait;
	}

    public void Start () {
    }
    
    public void Update () {

		switch(_casinoSeq){
		case CasinoSeq.kSceneLoadWait:
			if(_sceneLoad.isDone == true){
				// The loaded scene must contain an object named exactly "CasinoManager" with that
				// component, or this line throws.
				GameObject mgrObject = GameObject.Find("CasinoManager");
				_casinoManager = mgrObject.GetComponent<CasinoManager>();
				_casinoManager.Init(_CurrentQuest, _RouletteType, _HitRewardIdx, _RoulettePayOut, _ValueUpRate);
				_casinoSeq = CasinoSeq.kCasinoResourceLoadWait;
			}
			break;
        case CasinoSeq.kCasinoResourceLoadWait:
            if(_casinoManager.isLoadDone() == true) {
                SequenceManager.FinishTransition();
                _casinoSeq = CasinoSeq.kCasinoEndWait;

                PlayBGM();
            }
			break;
        case CasinoSeq.kCasinoEndWait:
			if(_casinoManager.isCasinoFinish() == true){
				NextScene();
				_casinoSeq = CasinoSeq.kCasinoEnd;
			}
			break;
		}
	}

	// シーケンスを終了
	void NextScene(){
		SequenceManager.ChangeSequence(_NextSceneName);
		// Only the scene names are cleared. Quest, reward index, payout and rate values stay from
		// this run until overwritten.
		NextSceneName = string.Empty;
		CasinoScene = string.Empty;
	}

	public void OnDestroy() {
		NextSceneName = string.Empty;
		CasinoScene = string.Empty;
	}

	private void PlayBGM()
	{
		// BGMの再生
		SoundManager.GetBgmPlayer().Play("BGM_ROULETTE");
	}

}
