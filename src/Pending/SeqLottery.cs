using UnityEngine;

// Until issue 8 puts src/SeqLottery.cs in the build (delete this file then): the gacha sequence's mode setters, as
// that file writes them, which the home (PanelHome, PanelMainMenu) calls before it changes to "Lottery".
public class SeqLottery : MonoBehaviour
{
	public enum ExecMode { Global, AreaPlace }

	public static ExecMode _execMode = ExecMode.Global;
	public static bool _ringMode;
	public static int _areaID = -1;
	public static int _placeID = -1;

	public static void SetGlobalMode()
	{
		_execMode = ExecMode.Global;
		_ringMode = false;
		_areaID = _placeID = -1;
	}

	public static void SetAreaPlaceMode(int areaID, int placeID)
	{
		_execMode = ExecMode.AreaPlace;
		_ringMode = false;
		_areaID = areaID;
		_placeID = placeID;
	}

	public static void SetRingMode()
	{
		SetGlobalMode();
		_ringMode = true;
	}
}
