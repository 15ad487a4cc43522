using UnityEngine;

/// <summary>
/// Plays its external audio sources when enabled.
/// </summary>
public class SFPlaySound : MonoBehaviour
{
	public AudioSource[] ExternalSource;

	void OnEnable()
	{
		foreach (AudioSource source in ExternalSource)
		{
			source.Play();
		}
	}
}
