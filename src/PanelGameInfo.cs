/*
 * Shows how many normal and event missions are cleared, as a number on a badge. Awake creates the
 * badge and its label as children when they aren't assigned, so UpdateMissionStatus has both to
 * write to.
 */
using UnityEngine;

// The home's game-info strip: a badge with the number of cleared missions whose reward waits.
public class PanelGameInfo : MonoBehaviour
{
	public GameObject _missionBadge;
	public UILabel _missionNum;

	void Awake()
	{
		if (_missionBadge == null)
		{
			_missionBadge = NGUITools.AddChild(gameObject);
			_missionBadge.name = "MissionBadge";
		}
		if (_missionNum == null)
		{
			// The label sits under the badge, so hiding the badge hides the number too.
			_missionNum = NGUITools.AddChild(_missionBadge).AddComponent<UILabel>();
			_missionNum.name = "MissionNum";
		}
	}

	public void UpdateMissionStatus()
	{
		// For example, 2 cleared normal missions and 1 cleared event mission show "3". A total of
		// zero hides the badge.
		int cleared = PanelMissionBase.GetMissions(MissionType.NormalMission).FindAll(m => m.status == MissionStatus.Cleared).Count
			+ PanelMissionBase.GetMissions(MissionType.EventMission).FindAll(m => m.status == MissionStatus.Cleared).Count;
		_missionNum.text = cleared.ToString();
		_missionBadge.SetActive(cleared > 0);
	}
}
