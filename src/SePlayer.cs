using System.Collections.Generic;
using UnityEngine;

// Plays sound effects and voices on a few channels (AudioSources on child objects placed where the sound is);
// a free channel is used first, else the one that started longest ago. Each channel's clip is named after what it plays.
public class SePlayer : MonoBehaviour
{
	const int Channels = 8;

	readonly List<AudioSource> _channels = new List<AudioSource>();
	int _next;

	void Awake()
	{
		for (int i = 0; i < Channels; i++)
		{
			GameObject ch = new GameObject("SE" + i);
			ch.transform.parent = transform;
			AudioSource src = ch.AddComponent<AudioSource>();
			src.playOnAwake = false;
			_channels.Add(src);
		}
	}

	// The user's sound-effect volume from the options (0..1).
	public float GetUserSEVolume()
	{
		return PlayerPrefs.GetFloat("SEVolume", 1f);
	}

	public void PlaySE(string name, Vector3 pos = default(Vector3), float volume = 1f, bool loop = false)
	{
		Play("Sound/SE/" + name, pos, volume, loop);
	}

	public void PlayVoice(string name, Vector3 pos, float volume)
	{
		Play("Sound/Voice/" + name, pos, volume, false);
	}

	void Play(string path, Vector3 pos, float volume, bool loop)
	{
		AudioSource src = _channels.Find(c => !c.isPlaying);
		if (src == null)
		{
			src = _channels[_next];
			_next = (_next + 1) % Channels;
		}
		src.Stop();
		src.transform.position = pos;
		src.clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		src.volume = volume * GetUserSEVolume();
		src.loop = loop;
		src.Play();
	}
}
