// The "Lottery" scene and the lottery's prefabs, as the saved scene and prefabs hold them: the lottery panel with the top buttons
// and the counts, the backgrounds whose crossfades tell the sequence, the fortune teller, the fader, the bar list and the event,
// and the buttons sending the messages that the scene's UIButtonMessages send.
using UnityEngine;
using static SceneKit;

public static class LotteryScene
{
	public static void Register()
	{
		EngineDriver.RegisterScene("Lottery", Build);
		// the tutorial's own draw button (SeqLottery sets its target)
		GameObject tutorialGacha = Prefab("2D/Prefab/Lottery/Null_tut_gacha");
		ScreenButton(Child(tutorialGacha.transform, "Button"), "Btn_TutorialGacha", null, null).AddComponent<UIButtonMessage>();
		Button(Prefab("2D/Prefab/Shop/Null_CoinShop").AddComponent<PanelCoinShop>()._btnClose, "Btn_ShopClose", null, null);
		Button(Prefab("2D/Prefab/Tutorial/Panel_Tutorial").AddComponent<PanelTutorialDialog>()._window, "Tutorial_Window", null, null);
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

		ScreenButton(seq._backBtn, "Btn_Back", root, "Back");
		ScreenButton(seq._shopButton, "Btn_Shop", root, "Shop");
		ScreenButton(seq._reloadButton, "Btn_Reload", root, "OnClickReload");
		ScreenButton(seq._selectBarBtn, "Btn_SelectBar", root, "OnClickSelectBar");
		ScreenButton(seq._ringBtn, "Btn_Ring", root, "OnClickRing");
		ScreenButton(seq._gachaTopBtn, "Btn_GachaTop", root, "OnClickTop");
		foreach (Component c in new Component[] { seq._backBtn, seq._shopButton.transform, seq._reloadButton.transform, seq._selectBarBtn, seq._ringBtn, seq._gachaTopBtn })
			c.transform.SetParent(panel, false);
		seq._cardNumTxt = new[] { Label(panel, "CardNum") };
		seq._arcanaPt = new[] { Label(panel, "ArcanaPt") };
		seq._soulStone = new[] { Label(panel, "SoulStone") };
		seq._fortuneRing = new[] { Label(panel, "FortuneRing") };

		seq._BgTexArr = new UITexture[3];
		for (int i = 0; i < seq._BgTexArr.Length; i++) {
			UITexture bg = seq._BgTexArr[i] = Child(root.transform, "Bg_" + i).AddComponent<UITexture>();
			Tween(bg.gameObject.AddComponent<TweenColor>(), root, "TweenBgEnd", 0.3f);
		}
		Tween(seq._fortuneTeller, null, null, 0.3f);
		seq._fader.gameObject.SetActive(false);

		seq._panelEvent = Replace(seq._panelEvent);
		seq._panelEvent.name = "Panel_Event";
		seq._panelEvent.gameObject.SetActive(false);
		seq._panelSelectBar = Replace(seq._panelSelectBar);
		seq._panelSelectBar.name = "Panel_SelectBar";
		Button(seq._panelSelectBar._btnBack, "Btn_CloseBar", null, null);
		root.SetActive(true);
	}
}
