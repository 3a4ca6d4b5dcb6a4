using UnityEngine;

/// <summary>
/// Plays the music on one looping source that lasts across scenes, and 2D sound effects as
/// one-shots. Both sources are AudioSource components, so MuteAll and UnMuteAll reach them
/// together with every other source in the scene.
/// </summary>
public class AudioController : MonoBehaviour
{
	public enum SoundType
	{
		Music,
		SoundEffect2D
	}

	private static AudioController _instance;

	private AudioSource _music;
	private AudioSource _effects;

	/// <summary>
	/// Made on first use, on its own object kept across scene loads.
	/// </summary>
	public static AudioController Instance
	{
		get
		{
			if(_instance == null)
			{
				var audioObject = new GameObject("AudioController");
				DontDestroyOnLoad(audioObject);
				_instance = audioObject.AddComponent<AudioController>();
				_instance._music = audioObject.AddComponent<AudioSource>();
				_instance._music.loop = true;
				_instance._effects = audioObject.AddComponent<AudioSource>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Music replaces whatever music is playing; a 2D effect plays once over it.
	/// </summary>
	public void Play(AudioClip clip, SoundType type)
	{
		if(type == SoundType.Music)
		{
			_music.clip = clip;
			_music.Play();
		}
		else
		{
			_effects.PlayOneShot(clip);
		}
	}

	public void MuteAll()
	{
		SetMute(true);
	}

	public void UnMuteAll()
	{
		SetMute(false);
	}

	private void SetMute(bool mute)
	{
		foreach(AudioSource source in FindObjectsOfType<AudioSource>())
		{
			source.mute = mute;
		}
	}
}
