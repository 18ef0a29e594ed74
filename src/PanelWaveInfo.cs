using UnityEngine;

// The banner of a new wave ("WAVE n/max") shown during the wave bonus.
public class PanelWaveInfo : MonoBehaviour
{
	public UILabel _txtWave;

	public void Initialize(int wave, int max)
	{
		_txtWave.text = string.Format("WAVE {0}/{1}", wave, max);
	}

	public void Dismiss()
	{
		Destroy(gameObject);
	}
}
