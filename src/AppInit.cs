using System;
using System.Collections;
using System.Threading;
using UnityEngine;

// The first scene's class: it creates the managers, signs in with the device UUID, loads the file list and the
// master tables, syncs the user and opens the home ("Map"), or the sequence of the tutorial step the user is at.
// A failed step shows an error window whose button tries it again.
public class AppInit : MonoBehaviour
{
	public static readonly string appVersion = "1.0.0";

	static daCharacter _loadedInto;	// the stores of the DataManager the tables were loaded into (versions saved locally)

	// Drops the assets no object uses any more and collects the garbage (between battle phases).
	public static void CleanupMemory()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	IEnumerator Start()
	{
		DataManager.CreateInstance();	// also adds DataAccessor (with ServerProvider)
		SequenceManager.CreateInstance();
		SoundManager.CreateInstance();
		DataAccessor acc = DataManager.accessor;

		Debug.Log("[AppInit] device UUID");
		DataManager.InitUUID();
		while (!DataManager.IsEnableUUID()) yield return null;

		// A login without master versions can't load anything.
		yield return Run("login", cb => acc.startLogin(r => cb(r == DP_RESULT.OK && DataManager.gameinfo.version == null ? DP_RESULT.ERR_DATA_MISMATCH : r, null), true));
		yield return Run("const", acc.getConstConfig);
		yield return Run("file list", cb => acc.getMasterFileList(r => cb(r, null), ErrorRetry.Infinite));

		if (_loadedInto == DataManager.chara && DataManager.MasterDataVersionValid)
		{
			Debug.Log("[AppInit] master tables are current");
		}
		else
		{
			var masters = new (string name, Action<Action<DP_RESULT, Thread>> load)[] {
				("charainfo", acc.getMasterCharaInfo), ("motionlist", acc.getMasterMotionList),
				("weaponlist", acc.getMasterWeaponList), ("skilllist", acc.getMasterSkillList),
				("episodeinfo", acc.getMasterEpisodeData), ("questdigest", acc.getMasterQuestData),
				("worldinfo", acc.getMasterPlaceInfo), ("itemlist", acc.getMasterItemList),
				("booklist", acc.getMasterBookData), ("missionlist", acc.getMasterMissionData),
				("repeatmissionlist", acc.getMasterRepeatMissionData), ("battleinfo", acc.getMasterBattleInfo),
				("bossinfo", acc.getMasterBossInfo), ("supporterskill", acc.getMasterSupporterAbility),
				("homelist", acc.getMasterHomeList), ("various", acc.getMasterVarious),
			};
			foreach (var m in masters) yield return Run(m.name, m.load);
			foreach (var m in masters)
				DataManager.SetLocalMasterVersion(m.name, (int)typeof(VersionInfo).GetField(m.name).GetValue(DataManager.gameinfo.version));
			_loadedInto = DataManager.chara;
		}

		yield return Run("user data", cb => acc.updateAllData(r => cb(r, null)));
		yield return Run("tmp data", cb => acc.refreshTmpData(r => cb(r, null)), false);
		yield return Run("played progress", cb => acc.getUserPlayedProgress(r => cb(r, null)));

		string next = TutorialManager.IsRunning() ? TutorialManager.GetStepSequence() : "Map";
		Debug.Log("[AppInit] done -> " + next);
		SequenceManager.ChangeSequence(next);
	}

	// Runs one server call and waits for its answer and the worker thread it hands back (master tables are mapped on one).
	// Until the call answers OK, an error window offers a retry; a call that is not required goes on anyway.
	IEnumerator Run(string step, Action<Action<DP_RESULT, Thread>> call, bool required = true)
	{
		while (true)
		{
			Debug.Log("[AppInit] " + step);
			bool done = false;
			DP_RESULT res = DP_RESULT.ERR_UNKNOWN;
			Thread thd = null;
			call((r, t) => { res = r; thd = t; done = true; });
			while (!done) yield return null;
			while (thd != null && thd.IsAlive) yield return null;
			if (res == DP_RESULT.OK) yield break;
			if (!required)
			{
				Debug.LogWarning("[AppInit] " + step + ": " + res);
				yield break;
			}
			bool retry = false;
			SequenceManager.SetErrorWindow(ok => retry = true,
				Localization.instance.Get("ID_MSG_ACCESS_ERROR") + " (" + step + ": " + res + ")", Localization.instance.Get("ID_UI_RETRY"), null);
			while (!retry) yield return null;
		}
	}
}
