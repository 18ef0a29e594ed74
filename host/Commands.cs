// The host's commands: frames, tap, drag, web and screen, as a user types them.
using System;
using System.Text;
using UnityEngine;

public static class Commands
{
	public static string Run(string line)
	{
		string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
		case "frames":
			// At least a millisecond a frame, so that the work the game hands to other threads goes on meanwhile.
			for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--)
			{
				EngineDriver.Step(1);
				System.Threading.Thread.Sleep(1);
			}
			return "ok";
		case "tap":
			if (w.Length < 2) return "usage: tap NAME";
			return Tap(w[1]) ? "tapped " + w[1] : "no active object " + w[1] + " to tap";
		case "drag":
			if (w.Length < 3) return "usage: drag A B";
			return Drag(w[1], w[2]) ? "dragged " + w[1] + " to " + w[2] : "no active object " + w[1] + " or " + w[2];
		case "web":
			if (w.Length < 2) return "usage: web LINK";
			string link = line.Substring(4).Trim();
			return WebViewObject.Current != null && WebViewObject.Current.Follow(link) ? "followed " + link : "no such link on the page";
		case "screen":
			return Screen();
		default:
			return "commands: frames N, tap NAME, drag A B, web LINK, screen, quit";
		}
	}

	public static bool Tap(string name)
	{
		GameObject go = Find(name);
		if (go == null || !UICamera.Tap(go)) return false;
		FingerGestures.SimulateTap(ScreenPoint(go));	// the same touch, as the field's finger events see it
		return true;
	}

	public static bool Drag(string from, string to)
	{
		GameObject a = Find(from), b = Find(to);
		if (a == null || b == null) return false;
		UICamera.SetHit(a);
		FingerGestures.SimulateDrag(ScreenPoint(a), ScreenPoint(b));
		return true;
	}

	// The active object of that name, the last one made first (the newest screen is on top).
	public static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject root in EngineDriver.RootObjects)
			Walk(root.transform, t => { if (t.name == name) found = t.gameObject; });
		return found;
	}

	static Vector2 ScreenPoint(GameObject go)
	{
		Camera cam = null;
		foreach (Camera c in Camera.allCameras)
			if ((c.cullingMask & (1 << go.layer)) != 0) { cam = c; break; }
		if (cam == null) cam = Camera.main;
		return cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(Aim(go));
	}

	// Where a finger touches the object: the centre of its first enabled collider (a fighter's body stands off
	// its root), else its position.
	static Vector3 Aim(GameObject go)
	{
		Collider c = Body(go.transform);
		return c == null ? go.transform.position : c.transform.TransformPoint(c is SphereCollider s ? s.center : c is BoxCollider b ? b.center : Vector3.zero);
	}

	// (GetComponents: a prefab's placeholder object would add what GetComponentsInChildren asks of it)
	static Collider Body(Transform t)
	{
		foreach (Collider c in t.GetComponents<Collider>()) if (c.enabled) return c;
		foreach (Transform k in t) { Collider c = Body(k); if (c != null) return c; }
		return null;
	}

	static void Walk(Transform t, Action<Transform> visit)
	{
		if (!t.gameObject.activeInHierarchy) return;
		visit(t);
		for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), visit);
	}

	// The battle's field objects and bullets that skills make, listed by the screen with the fighters' states and the chain popup.
	static readonly string[] FieldObjects = { "ObjectTrap", "ObjectWall", "BombThrowCtrl", "FloatingBullet", "BitBullet", "BitBulletCtrl",
		"BulletSpiralLaser", "SpreadBullet", "HomingEffect", "BtEffect_DamageLine" };

	// The current scene and the active UI in hierarchy order: each label's text, each button and whether it is enabled.
	public static string Screen()
	{
		var sb = new StringBuilder("scene: " + EngineDriver.CurrentScene);
		foreach (GameObject root in EngineDriver.RootObjects)
			Walk(root.transform, t => {
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c is UILabel label && label.enabled && !string.IsNullOrEmpty(label.text)) sb.Append("\n  label ").Append(t.name).Append(": ").Append(label.text.Replace("\n", " / "));
					if (c is UIButton button) sb.Append("\n  button ").Append(t.name).Append(button.isEnabled ? "" : " (disabled)");
					if (Array.IndexOf(FieldObjects, c.GetType().Name) >= 0) sb.Append("\n  object ").Append(c.GetType().Name);
					if (c is ChainInfo chain) sb.Append("\n  chain ").Append(chain._numSprite.spriteName);
					if (c is CharaBehavior chara && chara._charaStatus is CharaStatus s)
					{
						string states = (s.isPoison() ? " poison" : "") + (s.isSlow() ? " slow" : "") + (s.isBone() ? " bone" : "")
							+ (s.isBlind() ? " blind" : "") + (s.isSilent() ? " silent" : "") + (s.isCrackup() ? " crackup" : "");
						if (states != "") sb.Append("\n  state ").Append(t.name).Append(':').Append(states);
					}
				}
			});
		WebViewObject page = WebViewObject.Current;
		if (page != null && page.GetVisibility())
		{
			sb.Append("\n  page ").Append(page.Url);
			foreach (var link in page.Links) sb.Append("\n    link ").Append(link.text);
		}
		return sb.ToString();
	}
}
