using UnityEngine;

// The party screen's part of the tutorial (step PartyEdit): a guide line for each chapter, from tapping a slot
// to choosing the new card; then the map button, which the screen keeps off during the tutorial, is turned on.
public class SeqPartyTutorial : MonoBehaviour
{
	public UILabel _txtGuide;

	static readonly string[] _guides = {
		"点击队伍的空位，\n编入新的伙伴吧。",
		"选择新的伙伴吧。",
		"编成完成了！\n点击MAP返回地图吧。",
	};

	public void StartTutorial()
	{
		gameObject.SetActive(true);
		ShowGuide();
	}

	// The card list opened or closed: the next chapter.
	public void OnTapGUI()
	{
		TutorialManager.NextChapter();
		ShowGuide();
	}

	void ShowGuide()
	{
		int chapter = Mathf.Min(TutorialManager.GetCurrentChapterNo(), _guides.Length - 1);
		_txtGuide.text = _guides[chapter];
		if (chapter < _guides.Length - 1) return;
		UIButton btnMap = NGUITools.FindInParents<SeqParty>(gameObject)._btnMap;
		btnMap.isEnabled = true;
		btnMap.UpdateColor(true, true);
	}
}
