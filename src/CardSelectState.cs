using UnityEngine;

// The state shown over a card of a list (prefab "2D/Prefab/Party/SelectState"): a short text saying why
// the card can't be chosen, or that it is chosen; hidden when the card can be chosen.
public class CardSelectState : MonoBehaviour
{
	public enum SelectState
	{
		None,			// can be chosen: nothing shown
		InvalidCard,
		Selecting,		// chosen in a card list
		Select,			// the current supporter
		IsSupporter,	// supports another member
		SameCharacter,
		CostOver,
		NeedEncount,
		DifferentWeapon,
		Max,
	}

	public UILabel _txtState;

	SelectState _state = SelectState.None;

	// The text shown when the caller gives none.
	static string DefaultText(SelectState state)
	{
		switch (state)
		{
		case SelectState.InvalidCard: return "无法选择";
		case SelectState.Selecting: return "选择中";
		case SelectState.IsSupporter: return "羁绊设定中";
		case SelectState.SameCharacter: return "相同角色";
		case SelectState.CostOver: return "COST超过";
		case SelectState.NeedEncount: return "未遭遇";
		case SelectState.DifferentWeapon: return "无法使用";
		default: return string.Empty;
		}
	}

	public void SetState(SelectState state, string msg = null)
	{
		_state = state;
		bool show = state != SelectState.None && state != SelectState.Max;
		gameObject.SetActive(show);
		_txtState.text = show ? (string.IsNullOrEmpty(msg) ? DefaultText(state) : msg) : string.Empty;
		_txtState.gameObject.SetActive(true);
	}

	public SelectState GetSelectState()
	{
		return _state;
	}

	// Hides the text while something else (an ability window) covers the card; HideText() shows it again.
	public void HideText(bool hide = false)
	{
		_txtState.gameObject.SetActive(!hide);
	}
}
