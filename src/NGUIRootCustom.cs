using UnityEngine;

// The battle's UI root: it scales the UI so that the screen is manualWidth UI pixels wide, whatever its shape, under an
// orthographic UI camera of size 1.
public class NGUIRootCustom : MonoBehaviour
{
	public int manualWidth = 960;

	void Awake() { Fit(); }
	void Update() { Fit(); }

	void Fit()
	{
		float height = manualWidth * (float)Screen.height / Screen.width;
		float s = height > 0f ? 2f / height : 1f;
		transform.localScale = new Vector3(s, s, s);
	}
}
