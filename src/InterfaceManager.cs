using UnityEngine;

// The battle screen's owner: it holds the HUD (PanelBattleGUI), the touch orders (DragMarker), the chosen character's
// panel, the mana gauge, the portraits and the parent of the overhead gauges, all found below it; it turns the inputs
// on and off, shows the loading tips and the time counters of raid and time-attack battles.
public class InterfaceManager : MonoBehaviour
{
	// The tier of a time-attack's running time.
	public enum BaseType
	{
		kGOLD,
		kSILVER,
		kBRONZE,
		kNONE,
	}

	static InterfaceManager _instance;

	[System.NonSerialized] public PanelBattleGUI _panelBattleGUI;
	[System.NonSerialized] public DragMarker _dragMarker;
	PanelCharaInfo _charaInfo;
	PanelManaGage _manaGage;
	CharaTexManager _charaTexManager;

	public Transform _parentIndicator;		// parent of the overhead gauges
	public GameObject _tips;
	public UILabel _txtTips;
	public GameObject _timeCounter;
	public UILabel _txtTime;
	public UISprite _timeBase;

	bool _inputTouch, _inputMenu, _inputSPButton, _inputCharaPanel;
	BaseType _baseType = BaseType.kNONE;

	public static InterfaceManager Get()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
		_panelBattleGUI = GetComponentInChildren<PanelBattleGUI>(true);
		_dragMarker = GetComponentInChildren<DragMarker>(true);
		_charaInfo = GetComponentInChildren<PanelCharaInfo>(true);
		_manaGage = GetComponentInChildren<PanelManaGage>(true);
		_charaTexManager = GetComponentInChildren<CharaTexManager>(true);
		_tips.SetActive(false);
		_timeCounter.SetActive(false);
	}

	void Start()
	{
		// DragMarker reads the battle managers from its first Update: they are all awake now.
		_dragMarker.initializeDragMarker();
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	// A new overhead gauge (HP, mana gem, damage numbers) for a character.
	public static StatusGage CreateStatusGage()
	{
		GameObject obj = NGUITools.AddChild(_instance._parentIndicator.gameObject, Resources.Load("2D/Prefab/Battle/StatusGage") as GameObject);
		return obj.GetComponent<StatusGage>();
	}

	public Transform GetParentIndicator() { return _parentIndicator; }
	public PanelCharaInfo GetCharaInfo() { return _charaInfo; }
	public PanelBattleGUI GetBattleGUI() { return _panelBattleGUI; }
	public CharaTexManager GetCharaTexManager() { return _charaTexManager; }
	public PanelManaGage GetManaGagePanel() { return _manaGage; }

	// touch: orders on the field; menu: pause, auto and fast buttons; spButton: skill and range buttons;
	// charaPanel: the portrait's flick.
	public void EnableInput(bool touch, bool menu, bool spButton, bool charaPanel)
	{
		_inputTouch = touch;
		_inputMenu = menu;
		_inputSPButton = spButton;
		_inputCharaPanel = charaPanel;
		_dragMarker.enabled = touch;
		_panelBattleGUI._pauseButton.enabled = menu;
		_panelBattleGUI._autoButton.enabled = menu;
		_panelBattleGUI._fastButton.enabled = menu;
		_panelBattleGUI._skillButton.isEnabled = spButton;
		_panelBattleGUI._rangeButton.isEnabled = spButton;
		_charaInfo.EnableFlick(charaPanel);
	}

	public bool IsEnableInputTouch() { return _inputTouch; }
	public bool IsEnableInputSPButton() { return _inputSPButton; }

	// A loading tip from the tips table while the battle loads.
	public void ShowTips()
	{
		var list = DataManager.tips != null ? DataManager.tips.list : null;
		_txtTips.text = list != null && list.Count > 0 ? list[Random.Range(0, list.Count)] : Localization.instance.Get("ID_UI_NOW_LOADING");
		_tips.SetActive(true);
	}

	public void HideTips() { _tips.SetActive(false); }
	public bool IsHideTips() { return !_tips.activeSelf; }

	// A raid's remaining time, shown as minutes and seconds; red in the last 10 seconds.
	public void SetTimeCounter(float viewTime, float prevTime)
	{
		_timeCounter.SetActive(true);
		int sec = Mathf.Max(0, Mathf.CeilToInt(viewTime));
		_txtTime.text = string.Format("{0:D2}:{1:D2}", sec / 60, sec % 60);
		_txtTime.color = sec <= 10 ? Color.red : Color.white;
	}

	// A time attack's running time (1/100 s), with the time of the next tier still to reach.
	public void SetTimeCounterCasino(int oldTime, int newTime, int goldTime, int silverTime)
	{
		_timeCounter.SetActive(true);
		string text = FormatTime(newTime);
		int limit = newTime <= goldTime ? goldTime : newTime <= silverTime ? silverTime : -1;
		if (limit > 0) text += " / " + FormatTime(limit);
		_txtTime.text = text;
	}

	// mm:ss.hh of a time in 1/100 s.
	public static string FormatTime(int time)
	{
		return string.Format("{0:D2}:{1:D2}.{2:D2}", time / 6000, time / 100 % 60, time % 100);
	}

	public void hideTimeCounter() { _timeCounter.SetActive(false); }

	// Shows the tier's base; true when the tier changed.
	public bool setBaseType(BaseType type)
	{
		if (_baseType == type) return false;
		_baseType = type;
		_timeBase.spriteName = type == BaseType.kNONE ? "btl_gui_time_base" : "btl_gui_time_base_" + type.ToString().Substring(1).ToLower();
		return true;
	}
}
