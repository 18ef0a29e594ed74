// The "Lottery" scene and the lottery's prefabs, as the saved scene and prefabs hold them: the lottery panel with the top buttons
// and the counts, the backgrounds whose crossfades tell the sequence, the fortune teller, the fader, the bar list and the event,
// and the buttons sending the messages that the scene's UIButtonMessages send.
using UnityEngine;

public static class LotteryScene
{
	public static void Register()
	{
		EngineDriver.RegisterScene("Lottery", Build);
		// the tutorial's own draw button (SeqLottery sets its target)
		GameObject tutorialGacha = Resources.Load("2D/Prefab/Lottery/Null_tut_gacha") as GameObject;
		Button(Child(tutorialGacha.transform, "Button"), "Btn_TutorialGacha", null, null);
	}

	static void Build()
	{
		GameObject root = new GameObject("SeqLottery");
		root.SetActive(false);	// woken once wired
		SeqLottery seq = root.AddComponent<SeqLottery>();
		Transform panel = seq._panelLottery.transform;

		seq._uiCamera.orthographic = true;
		seq._uiCamera.orthographicSize = 1f;
		seq._uiCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		seq._nullWebTopLeft.localPosition = new Vector3(-0.9f, 0.7f, 0f);
		seq._nullWebBottomRight.localPosition = new Vector3(0.9f, -0.8f, 0f);

		Button(seq._backBtn, "Btn_Back", root, "Back");
		Button(seq._shopButton, "Btn_Shop", root, "Shop");
		Button(seq._reloadButton, "Btn_Reload", root, "OnClickReload");
		Button(seq._selectBarBtn, "Btn_SelectBar", root, "OnClickSelectBar");
		Button(seq._ringBtn, "Btn_Ring", root, "OnClickRing");
		Button(seq._gachaTopBtn, "Btn_GachaTop", root, "OnClickTop");
		foreach (Component c in new Component[] { seq._backBtn, seq._shopButton.transform, seq._reloadButton.transform, seq._selectBarBtn, seq._ringBtn, seq._gachaTopBtn })
			c.transform.SetParent(panel, false);
		seq._cardNumTxt = new[] { Child(panel, "CardNum").AddComponent<UILabel>() };
		seq._arcanaPt = new[] { Child(panel, "ArcanaPt").AddComponent<UILabel>() };
		seq._soulStone = new[] { Child(panel, "SoulStone").AddComponent<UILabel>() };
		seq._fortuneRing = new[] { Child(panel, "FortuneRing").AddComponent<UILabel>() };

		seq._BgTexArr = new UITexture[3];
		for (int i = 0; i < seq._BgTexArr.Length; i++) {
			UITexture bg = seq._BgTexArr[i] = Child(root.transform, "Bg_" + i).AddComponent<UITexture>();
			Tween(bg.gameObject.AddComponent<TweenColor>(), root, "TweenBgEnd");
		}
		Tween(seq._fortuneTeller, null, null);
		seq._fader.gameObject.SetActive(false);

		seq._panelEvent = Replace(seq._panelEvent);
		seq._panelEvent.name = "Panel_Event";
		seq._panelEvent.gameObject.SetActive(false);
		seq._panelSelectBar = Replace(seq._panelSelectBar);
		seq._panelSelectBar.name = "Panel_SelectBar";
		root.SetActive(true);
	}

	// A new object under parent that fills the serialized fields of what is added to it, as a prefab's object does.
	static GameObject Child(Transform parent, string name)
	{
		GameObject go = Object.Instantiate(Resources.Load("Host/Blank") as GameObject) as GameObject;
		go.name = name;
		go.transform.SetParent(parent, false);
		return go;
	}

	// The component in place of a nested panel whose own fields are empty: a new one, wired with its children.
	static T Replace<T>(T old) where T : Component
	{
		T c = Child(old.transform.parent, old.name).AddComponent<T>();
		Object.DestroyImmediate(old.gameObject);
		return c;
	}

	// A button named as a user taps it, sending fn to target on a tap, as a saved UIButtonMessage does.
	static void Button(Component c, string name, GameObject target, string fn) { Button(c.gameObject, name, target, fn); }
	static void Button(GameObject go, string name, GameObject target, string fn)
	{
		go.name = name;
		if (go.GetComponent<UIButton>() == null) go.AddComponent<UIButton>();
		go.AddComponent<BoxCollider>();
		UIButtonMessage m = go.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = fn;
	}

	// A tween that waits to be played and tells target when it ends.
	static void Tween(UITweener tween, GameObject target, string fn)
	{
		tween.enabled = false;
		tween.duration = 0.3f;
		tween.eventReceiver = target;
		tween.callWhenFinished = fn;
	}
}
