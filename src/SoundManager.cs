using UnityEngine;

// Owns the sound players on one object kept across scenes: sound effects and voices (SePlayer) and the music (BgmPlayer).
public class SoundManager : MonoBehaviour
{
	static SoundManager _inst;

	SePlayer _sePlayer;
	BgmPlayer _bgmPlayer;

	public static void CreateInstance()
	{
		if (_inst != null) return;
		GameObject go = new GameObject("SoundManager");
		DontDestroyOnLoad(go);
		_inst = go.AddComponent<SoundManager>();
	}

	void Awake()
	{
		_sePlayer = gameObject.AddComponent<SePlayer>();
		_bgmPlayer = gameObject.AddComponent<BgmPlayer>();
	}

	public static SePlayer GetSePlayer()
	{
		CreateInstance();
		return _inst._sePlayer;
	}

	public static BgmPlayer GetBgmPlayer()
	{
		CreateInstance();
		return _inst._bgmPlayer;
	}
}
