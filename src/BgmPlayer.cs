using UnityEngine;

// Plays the music on one AudioSource: a tune, or an intro followed by its loop; fades out, volume and speed.
// It keeps the name of the tune that plays (the loop's name while its intro runs), null when none does.
public class BgmPlayer : MonoBehaviour
{
	AudioSource _source;
	string _playName;		// the tune
	string _loopName;		// the loop still to follow the intro
	float _volume = 1f, _speed = 1f;
	float _fadeTime, _fadeLeft;

	void Awake()
	{
		_source = gameObject.AddComponent<AudioSource>();
		_source.playOnAwake = false;
	}

	// The user's music volume from the options (0..1).
	public float GetUserBGMVolume()
	{
		return PlayerPrefs.GetFloat("BGMVolume", 1f);
	}

	public string GetPlayName()
	{
		return _playName;
	}

	public float GetPlaySpeed()
	{
		return _speed;
	}

	// The tune that already plays goes on (only volume and speed change) unless it is fading out.
	public void Play(string name, float volume = 1f, bool loop = true, float speed = 1f)
	{
		if (name == _playName && _loopName == null && _fadeLeft <= 0f && _source.isPlaying)
		{
			SetVolume(volume);
			changeSpeed(speed);
			return;
		}
		Debug.Log("[BGM] " + name);
		_playName = name;
		_loopName = null;
		StartClip(name, volume, loop, speed);
	}

	public void PlayIntroLoop(string intro, string loop, float volume = 1f, float speed = 1f)
	{
		Debug.Log("[BGM] " + intro + " + " + loop);
		_playName = loop;
		_loopName = loop;
		StartClip(intro, volume, false, speed);
	}

	public void FadeOut(float time)
	{
		if (_playName == null) return;
		_fadeTime = _fadeLeft = Mathf.Max(time, 0.0001f);
	}

	public void SetVolume(float volume)
	{
		_volume = volume;
		Apply();
	}

	public void changeSpeed(float speed)
	{
		_speed = speed;
		_source.pitch = speed;
	}

	void StartClip(string name, float volume, bool loop, float speed)
	{
		_fadeLeft = 0f;
		_source.Stop();
		_source.clip = Resources.Load("Sound/BGM/" + name, typeof(AudioClip)) as AudioClip;
		_source.loop = loop;
		_volume = volume;
		changeSpeed(speed);
		Apply();
		_source.Play();
	}

	void Apply()
	{
		_source.volume = _volume * GetUserBGMVolume() * (_fadeLeft > 0f ? _fadeLeft / _fadeTime : 1f);
	}

	void Update()
	{
		if (_fadeLeft > 0f)
		{
			_fadeLeft -= Time.unscaledDeltaTime;
			if (_fadeLeft <= 0f)
			{
				_source.Stop();
				_playName = _loopName = null;
			}
			Apply();
		}
		else if (_loopName != null && !_source.isPlaying)
		{
			string loop = _loopName;
			_loopName = null;
			StartClip(loop, _volume, true, _speed);
		}
	}
}
