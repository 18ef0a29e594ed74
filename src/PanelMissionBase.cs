using System.Collections.Generic;
using UnityEngine;

// A mission list of the quick-info overlay (normal or event missions, by _missionType): a row for each open mission
// with its name, text and progress. Missions cleared since the list was last shown pop in when it is brought in;
// a tapped row becomes the selected mission.
public class PanelMissionBase : MonoBehaviour
{
	public static int _selectedQuestMission = -1;	// the mission chosen in the list (its quest's icons are marked)

	const float PopTime = 0.4f;

	public MissionType _missionType;
	public UIGrid _grid;

	Vector3 _gridPos;
	int _effects;	// pop tweens running

	// The open missions (those with progress) of a type, in master order.
	public static List<MissionDigest> GetMissions(MissionType type)
	{
		List<MissionDigest> list = new List<MissionDigest>();
		MissionDigest m;
		for (int i = 0; (m = DataManager.missionlist.GetDigestProgress(i)) != null; i++)
			if (m.type == type && m.status != MissionStatus.None) list.Add(m);
		return list;
	}

	void Awake()
	{
		if (_grid == null)
		{
			_grid = NGUITools.AddChild(gameObject).AddComponent<UIGrid>();
			_grid.name = "Grid";
			_grid.arrangement = UIGrid.Arrangement.Vertical;
			_grid.cellHeight = 100f;
		}
		_gridPos = _grid.transform.localPosition;
	}

	public void BringIn()
	{
		gameObject.SetActive(true);
		ResetList();
		HashSet<int> fresh = new HashSet<int>();
		foreach (MissionDigest m in DataManager.missionlist.GetNewMissionList(_missionType)) fresh.Add(m.id);
		foreach (MissionDigest m in GetMissions(_missionType))
		{
			GameObject row = CreateRow(m);
			if (!fresh.Contains(m.id)) continue;
			// newly cleared: the row pops in
			row.transform.localScale = Vector3.one * 0.01f;
			_effects++;
			TweenScale.Begin(row, PopTime, Vector3.one).onFinished = t => _effects--;
		}
		DataManager.missionlist.ClearNewMissionList(_missionType);
		_grid.Reposition();
	}

	public void Dismiss()
	{
		_effects = 0;
		gameObject.SetActive(false);
	}

	public bool IsEffectPlaying() { return _effects > 0; }

	public bool IsMissionOpen() { return GetMissions(_missionType).Count > 0; }

	public bool IsExistClearedMission() { return GetMissions(_missionType).Exists(m => m.status == MissionStatus.Cleared); }

	public void ResetList()
	{
		Transform t = _grid.transform;
		for (int i = t.childCount - 1; i >= 0; i--) NGUITools.Destroy(t.GetChild(i).gameObject);
		foreach (SpringPanel sp in _grid.GetComponents<SpringPanel>()) sp.enabled = false;
		t.localPosition = _gridPos;
		_effects = 0;
	}

	// Scrolls the list so that the mission's row comes to its top.
	public void ShowMissionItem(int missionId)
	{
		Transform row = _grid.transform.Find("Mission_" + missionId);
		if (row != null) SpringPanel.Begin(_grid.gameObject, _gridPos - row.localPosition, 13f);
	}

	GameObject CreateRow(MissionDigest m)
	{
		GameObject row = NGUITools.AddChild(_grid.gameObject);
		row.name = "Mission_" + m.id;
		Color color = m.status == MissionStatus.Received ? Color.gray : Color.white;
		AddLabel(row, "Name", m.name, new Vector3(0f, 0f), color);
		AddLabel(row, "Text", m.text, new Vector3(0f, -30f), color);
		AddLabel(row, "Progress", Mathf.Min(m.crnt, m.max) + "/" + m.max, new Vector3(300f, 0f), color);
		if (m.status == MissionStatus.Cleared) AddLabel(row, "Clear", NGUIFontColorTag.red + "CLEAR[-]", new Vector3(300f, -30f), color);
		NGUITools.AddWidgetCollider(row);
		int id = m.id;
		UIEventListener.Get(row).onClick = go => {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_selectedQuestMission = id;
		};
		return row;
	}

	static void AddLabel(GameObject row, string name, string text, Vector3 pos, Color color)
	{
		UILabel label = NGUITools.AddChild(row).AddComponent<UILabel>();
		label.name = name;
		label.text = text;
		label.color = color;
		label.transform.localPosition = pos;
	}
}
