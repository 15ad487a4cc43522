using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays the music themes (0 start screen, 1 map) and single clips on one AudioSource. The first
/// instance lives across level loads; later ones remove themselves.
/// </summary>
public class SFMusicThemeManager : SFSingleton<SFMusicThemeManager>
{
	public AudioClip[] Themes;
	public float Volume = 1f;
	public float LoweredVolume = 0.3f;
	public float FadeOutToLevelComplete = 0.5f;

	private AudioSource _source;
	private int _theme = -1;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		_source = GetComponent<AudioSource>();
		if (_source == null)
		{
			_source = gameObject.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// Starts the theme unless it is already playing, then calls onStarted.
	/// </summary>
	public void StartPlaying(int theme, UnityAction onStarted = null)
	{
		if (theme != _theme || !_source.isPlaying)
		{
			PlayClip(Themes[theme], true);
			_theme = theme;
		}
		if (onStarted != null)
		{
			onStarted();
		}
	}

	public void StartPlaying(SingleMusicUsage usage)
	{
		StartPlaying((int)usage);
	}

	public void StopPlaying(bool fadeOut, float duration)
	{
		_theme = -1;
		if (fadeOut)
		{
			SFTimerManager.GetInstance().FadeoutAudioSource(_source, duration, true);
		}
		else
		{
			_source.Stop();
		}
	}

	public void PlayClip(AudioClip clip, bool loop)
	{
		_theme = -1;
		_source.clip = clip;
		_source.loop = loop;
		_source.volume = Volume;
		_source.Play();
	}

	public void LowerVolume()
	{
		_source.volume = Volume * LoweredVolume;
	}

	public void RaiseVolume()
	{
		_source.volume = Volume;
	}

	/// <summary>
	/// A loaded level starts at full volume, also when it was reloaded from the lowered pause menu.
	/// </summary>
	public void NotifyLevelWasLoaded()
	{
		RaiseVolume();
	}
}
