using System;
using UnityEngine;

// The tutorial's progress. The server keeps the step in player.tutorial (a TutorialStep value, see TUTORIAL_FLAG):
// a value from 0 up to TUTORIAL_FINISHED is the tutorial, anything else means it is over. Each step runs in one
// sequence and counts its chapters (the parts of its drama) locally.
public static class TutorialManager
{
	public enum TutorialStep
	{
		FirstQuest = 0,				// the first quest, chosen on the map, and its battle
		Lottery = 1,				// the fortune teller's drama and the first draw
		FortuneTellerComment = 2,	// her comment after the reward
		PartyEdit = 3,				// putting the new card in the party
		Finished = TUTORIAL_FLAG.TUTORIAL_FINISHED,	// back on the map; the next step ends the tutorial
	}

	static readonly TutorialStep[] _steps = (TutorialStep[])Enum.GetValues(typeof(TutorialStep));
	static int _chapter;

	public static bool IsRunning()
	{
		if (DataManager.user == null || DataManager.user.player == null) return false;
		int t = DataManager.user.player.tutorial;
		return t >= 0 && t <= TUTORIAL_FLAG.TUTORIAL_FINISHED;
	}

	// The last step the server's value has reached.
	public static TutorialStep GetCurrentTutorialStep()
	{
		int t = DataManager.user.player.tutorial;
		TutorialStep step = _steps[0];
		foreach (TutorialStep s in _steps) if ((int)s <= t) step = s;
		return step;
	}

	// The sequence in which the current step runs.
	public static string GetStepSequence()
	{
		switch (GetCurrentTutorialStep())
		{
		case TutorialStep.Lottery:
		case TutorialStep.FortuneTellerComment:
			return "Lottery";
		case TutorialStep.PartyEdit:
			return "Party";
		default:
			return "Map";
		}
	}

	public static int GetCurrentChapterNo()
	{
		return _chapter;
	}

	public static void NextChapter()
	{
		_chapter++;
	}

	public static bool IsTutorialBattle()
	{
		return IsRunning() && GetCurrentTutorialStep() == TutorialStep.FirstQuest;
	}

	// The tutorial still leads the flow: the sequence hands the next move to NextTutorialSequence.
	public static bool IsTutorialSequence()
	{
		return IsRunning() && GetCurrentTutorialStep() < TutorialStep.Finished;
	}

	// Tells the server the next step; once it answers, the chapters start again and, if asked, its sequence opens.
	public static void NextTutorialSequence(bool changeSequence)
	{
		TutorialStep step = GetCurrentTutorialStep();
		int idx = Array.IndexOf(_steps, step);
		int next = idx + 1 < _steps.Length ? (int)_steps[idx + 1] : TUTORIAL_FLAG.TUTORIAL_FINISHED + 1;
		Debug.Log("[Tutorial] " + step + " -> " + next);
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.proceedTutorial(res => {
			SequenceManager.ShowProgressIcon(false);
			if (res != DP_RESULT.OK)
			{
				SequenceManager.SetErrorWindow(ok => NextTutorialSequence(changeSequence),
					Localization.instance.Get("ID_MSG_ACCESS_ERROR"), Localization.instance.Get("ID_UI_RETRY"), null);
				return;
			}
			_chapter = 0;
			if (changeSequence) SequenceManager.ChangeSequence(IsRunning() ? GetStepSequence() : "Map");
		}, next);
	}

	// The server's step is past TUTORIAL_FINISHED: IsRunning now answers false.
	public static void FinishTutorial()
	{
		_chapter = 0;
		Debug.Log("[Tutorial] finished");
	}
}
