using UnityEngine;

public class SFEditorMusic : MonoBehaviour
{
	public AudioClip[] MusicClips;

	private AudioSource _audioSource;

	// Use this for initialization
	void Start ()
	{
		_audioSource = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// -1 means no music. Other indexes wrap around the clip list, so with 3 clips index 4 plays
	/// clip 1.
	/// </summary>
	public void Play(int index)
	{
		if (index == -1)
		{
			return;
		}
		AudioClip clip = MusicClips[index % MusicClips.Length];
		_audioSource.clip = clip;
		_audioSource.Play();
	}

	public void Stop()
	{
		_audioSource.Stop();
	}
}
