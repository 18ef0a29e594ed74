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
	PanelCommonDialog _errorDialog;	// shows the first error window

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

	// Opens an error window, shown in a common dialog whose buttons answer it (or answered with CloseErrorWindow).
	public static void SetErrorWindow(Action<bool> callback, string message, string okText, string cancelText = null)
	{
		Debug.LogWarning("[Error] " + message);
		Inst._errors.Enqueue(new ErrorWindow { callback = callback, message = message, okText = okText, cancelText = cancelText });
		Inst.ShowErrorDialog();
	}

	// Answers the open error window (true: OK, false: cancel): closes its dialog, runs its callback, shows the next.
	public static void CloseErrorWindow(bool isOK)
	{
		SequenceManager sm = Inst;
		if (sm._errors.Count == 0) return;
		ErrorWindow w = sm._errors.Dequeue();
		if (sm._errorDialog != null) sm._errorDialog.Dismiss(true);
		sm._errorDialog = null;
		if (w.callback != null) w.callback(isOK);
		sm.ShowErrorDialog();
	}

	// The first waiting error window in a dialog on this (kept) object, where the dialog prefab can be had.
	void ShowErrorDialog()
	{
		if (_errorDialog != null || _errors.Count == 0) return;
		GameObject prefab = Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject;
		if (prefab == null) return;
		ErrorWindow w = _errors.Peek();
		GameObject obj = NGUITools.AddChild(gameObject, prefab);
		obj.name = "Panel_Error";
		_errorDialog = obj.GetComponent<PanelCommonDialog>();
		_errorDialog.SetCommonDialog(CloseErrorWindow, PanelCommonDialog.TitleType.None, string.Empty, w.message, true, w.cancelText != null);
		_errorDialog.SetOKButtonTxt(w.okText);
		if (w.cancelText != null) _errorDialog.SetCancelButtonTxt(w.cancelText);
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
