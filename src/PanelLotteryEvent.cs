using UnityEngine;

// The fortune teller's greeting on the first visit to a bar: her message for the bar, until a tap on the panel.
public class PanelLotteryEvent : MonoBehaviour
{
	public UILabel _message;

	bool _end = true;

	public void StartEvent(int barID)
	{
		gameObject.SetActive(true);
		_message.text = Localization.instance.Get("ID_MSG_LOTTERY_EVENT_" + barID);
		_end = false;
	}

	public bool IsEventEnd()
	{
		return _end;
	}

	void OnClick()
	{
		if (_end) return;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_end = true;
	}
}
