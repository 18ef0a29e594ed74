using UnityEngine;

// The fairy Pilica's help in a boss wave: she waits on the side with her message, comes in to help for a while (then
// IsPilicaHelpEnd), and goes out or is hidden when the boss wave ends.
public class PanelPilicaHelp : MonoBehaviour
{
	const float HELP_TIME = 3.0f;
	const float OUT_TIME = 0.5f;

	public GameObject _pilica;
	public UILabel _txtMsg;

	float _helpTime, _outTime;
	bool _helping;

	void Awake()
	{
		_txtMsg.text = string.Empty;
		_pilica.SetActive(false);
	}

	public void SetPilicaMsg(string msg)
	{
		_txtMsg.text = msg;
		_pilica.SetActive(true);
	}

	public void SetHelpPilica()
	{
		_pilica.SetActive(true);
		_helping = true;
		_helpTime = HELP_TIME;
		_txtMsg.text = Localization.instance.Get("ID_PILICA_HELP");
	}

	public bool IsPilicaHelpEnd()
	{
		return _helping && _helpTime <= 0f;
	}

	public void SetPilicaOut()
	{
		_helping = false;
		_outTime = OUT_TIME;
	}

	public void HidePilica()
	{
		_helping = false;
		_outTime = 0f;
		_txtMsg.text = string.Empty;
		_pilica.SetActive(false);
	}

	void Update()
	{
		if (_helping && _helpTime > 0f) {
			_helpTime -= Time.deltaTime;
			if (_helpTime <= 0f) _txtMsg.text = string.Empty;
		}
		if (_outTime > 0f) {
			_outTime -= Time.deltaTime;
			if (_outTime <= 0f) HidePilica();
		}
	}
}
