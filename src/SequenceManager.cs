using System;
using System.Collections.Generic;
using UnityEngine;

// Owns the flow between screens, on one object kept across scenes: sequence (scene) changes under a LoadingTransition,
// the progress icons, error windows waiting for an answer, and the tutorial, back-key and input-block state.
public class SequenceManager : MonoBehaviour
{
	// An error window: its text and buttons, and the callback that gets the answer (true: OK).
	public class ErrorWindow
	{
		public Action<bool> callback;
		public string message, okText, cancelText;
	}

	static SequenceManager _inst;

	LoadingTransition _transition;
	string _lastName;
	bool _progress, _osProgress;
	readonly Queue<ErrorWindow> _errors = new Queue<ErrorWindow>();

	public static void CreateInstance()
	{
		if (_inst != null) return;
		GameObject go = new GameObject("SequenceManager");
		DontDestroyOnLoad(go);
		_inst = go.AddComponent<SequenceManager>();
	}

	static SequenceManager Inst
	{
		get { CreateInstance(); return _inst; }
	}

	void Awake()
	{
		_transition = gameObject.AddComponent<LoadingTransition>();
	}

	// Covers the screen, then loads the scene of that name.
	public static void ChangeSequence(string name)
	{
		ChangeSequence(name, TransitionType.Fade);
	}

	public static void ChangeSequence(string name, TransitionType type)
	{
		SequenceManager sm = Inst;
		Debug.Log("[Sequence] " + Application.loadedLevelName + " -> " + name);
		sm._transition.Begin(type, () => {
			sm._lastName = Application.loadedLevelName;
			Application.LoadLevel(name);
		});
	}

	public static string GetLastSequenceName()
	{
		return Inst._lastName;
	}

	// Covers the screen and runs onCovered under the cover (a switch inside one sequence).
	public static void StartTransition(TransitionType type, Action onCovered)
	{
		Inst._transition.Begin(type, onCovered);
	}

	// The new screen is ready: a FadeWait cover may lift.
	public static void FinishTransition()
	{
		Inst._transition.Finish();
	}

	public static LoadingTransition.TransitionState GetTransitionState()
	{
		return Inst._transition.state;
	}

	public static void ShowProgressIcon(bool show)
	{
		Inst._progress = show;
	}

	public static void ShowOSProgressIcon(bool show)
	{
		Inst._osProgress = show;
	}

	// Opens an error window; callback gets the answer when the dialog (or the host) calls CloseErrorWindow.
	public static void SetErrorWindow(Action<bool> callback, string message, string okText, string cancelText = null)
	{
		Debug.LogWarning("[Error] " + message);
		Inst._errors.Enqueue(new ErrorWindow { callback = callback, message = message, okText = okText, cancelText = cancelText });
	}

	// The open error window, or null.
	public static ErrorWindow GetErrorWindow()
	{
		return Inst._errors.Count > 0 ? Inst._errors.Peek() : null;
	}

	// Answers the open error window (true: OK, false: cancel) and runs its callback.
	public static void CloseErrorWindow(bool isOK)
	{
		if (Inst._errors.Count == 0) return;
		ErrorWindow w = Inst._errors.Dequeue();
		if (w.callback != null) w.callback(isOK);
	}

	public static bool IsTutorial()
	{
		return TutorialManager.IsRunning();
	}

	// The Android back key, pressed this frame.
	public static bool IsAndroidBack()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	// Input is blocked while a progress icon or an error window is up.
	public static bool GetBlockFlag()
	{
		SequenceManager sm = Inst;
		return sm._progress || sm._osProgress || sm._errors.Count > 0;
	}
}
