// Stand-in for NGUI 2.x's UICamera: the static touch state, Notify, and Tap/Drag doing what NGUI's input loop sends (called by the host and tests).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current, pressed;
		public float clickTime;
	}

	static readonly List<UICamera> mList = new List<UICamera>();
	static GameObject mSel;

	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static Camera currentCamera;
	public static GameObject hoveredObject;
	public static GameObject genericEventHandler;
	public static bool inputHasFocus;

	public Camera cachedCamera => NGUITools.Get<Camera>(gameObject);

	// The first enabled UICamera of an active object.
	public static UICamera eventHandler
	{
		get { foreach (UICamera c in mList) if (c != null && c.enabled && NGUITools.GetActive(c.gameObject)) return c; return null; }
	}

	// Changing the selection sends OnSelect(false) to the old object and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get => mSel;
		set
		{
			if (mSel == value) return;
			if (mSel != null) Notify(mSel, "OnSelect", false);
			mSel = value;
			inputHasFocus = false;
			if (mSel != null) Notify(mSel, "OnSelect", true);
		}
	}

	void Awake() { mList.Add(this); }
	void OnDestroy() { mList.Remove(this); }

	public static bool IsHighlighted(GameObject go) => hoveredObject != null && hoveredObject == go;

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go) genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// Whether a finger can reach go: it is active, its collider (if any) is on, and a button on it is enabled.
	public static bool IsTouchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = NGUITools.Get<Collider>(go);
		if (col != null && !col.enabled) return false;
		UIButton btn = NGUITools.Get<UIButton>(go);
		return btn == null || btn.isEnabled;
	}

	// A finger lands on go, as NGUI's raycast would find it: lastHit on its collider (default when it has none),
	// hoveredObject, and a new currentTouch at its screen point.
	public static void SetHit(GameObject go)
	{
		lastHit = new RaycastHit();
		Transform t = go.transform;
		Collider col = NGUITools.Get<Collider>(go);
		if (col != null)
		{
			Vector3 center = col is BoxCollider box ? t.TransformPoint(box.center) : col is SphereCollider sph ? t.TransformPoint(sph.center) : t.position;
			Vector3 fwd = t.forward;
			RaycastHit hit;
			if (col.Raycast(new Ray(center - fwd * 10000f, fwd), out hit, 20000f)) lastHit = hit;
			else { hit.point = t.position; lastHit = hit; }
		}
		UICamera cam = eventHandler;
		currentCamera = cam != null ? cam.cachedCamera : null;
		Vector2 pos = currentCamera != null ? (Vector2)currentCamera.WorldToScreenPoint(t.position) : lastTouchPosition;
		currentTouchID = 0;
		currentTouch = new MouseOrTouch { pos = pos, current = go, clickTime = Time.realtimeSinceStartup };
		lastTouchPosition = pos;
		hoveredObject = go;
	}

	// A tap on go: OnPress(true), selection, OnPress(false) and OnClick, as NGUI sends them. False when go can't be touched.
	public static bool Tap(GameObject go)
	{
		if (!IsTouchable(go)) return false;
		SetHit(go);
		currentTouch.pressed = go;
		Notify(go, "OnPress", true);
		selectedObject = go;
		hoveredObject = null;
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		currentTouch.pressed = null;
		return true;
	}

	// A finger pressed on go, moved by delta (pixels) within a frame and lifted: OnPress(true), OnDrag(delta), OnPress(false); no click.
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!IsTouchable(go)) return false;
		SetHit(go);
		currentTouch.pressed = go;
		Notify(go, "OnPress", true);
		currentTouch.pos += delta;
		Notify(go, "OnDrag", delta);
		hoveredObject = null;
		Notify(go, "OnPress", false);
		currentTouch.pressed = null;
		return true;
	}
}
