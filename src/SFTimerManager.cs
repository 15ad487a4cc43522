using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Delayed actions and value animators, in real time (going on at timeScale 0) or game time.
/// The first instance lives across level loads; later ones remove themselves.
/// </summary>
public class SFTimerManager : MonoBehaviour
{
	private class Timer
	{
		public float Elapsed;
		public float Delay;
		public float Duration;
		public float From;
		public float To;
		public bool Smooth;
		public bool Realtime;
		public UnityAction Action;
		public UnityAction<float> Step;
	}

	private static SFTimerManager _instance;
	private List<Timer> _timers = new List<Timer>();

	public static SFTimerManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(this);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void AddTimer(float delay, UnityAction action, bool realtime = true, string tag = "default")
	{
		_timers.Add(new Timer { Delay = delay, Realtime = realtime, Action = action });
	}

	/// <summary>
	/// Calls action each frame with a value going from 'from' to 'to' over duration seconds after
	/// delay; the last call passes exactly 'to', then onFinished runs. Smooth eases in and out.
	/// </summary>
	public void AddAnimator(float from, float to, float duration, UnityAction<float> action, bool smooth = false,
		float delay = 0, string tag = "default", bool realtime = true, UnityAction onFinished = null)
	{
		_timers.Add(new Timer { Delay = delay, Duration = duration, From = from, To = to, Smooth = smooth,
			Realtime = realtime, Step = action, Action = onFinished });
	}

	/// <summary>
	/// Lowers the source's volume to 0 over duration, then stops it and puts its volume back.
	/// </summary>
	public void FadeoutAudioSource(AudioSource source, float duration, bool realtime)
	{
		float volume = source.volume;
		AddAnimator(volume, 0, duration, (float v) => source.volume = v, false, 0, "default", realtime, () =>
		{
			source.Stop();
			source.volume = volume;
		});
	}

	void Update()
	{
		foreach (Timer timer in _timers.ToArray())
		{
			timer.Elapsed += timer.Realtime ? Time.unscaledDeltaTime : Time.deltaTime;
			float t = timer.Elapsed - timer.Delay;
			if (t < 0)
			{
				continue;
			}
			bool done = t >= timer.Duration;
			if (done)
			{
				_timers.Remove(timer);
			}
			if (timer.Step != null)
			{
				float p = done ? 1 : t / timer.Duration;
				timer.Step(done ? timer.To : Mathf.Lerp(timer.From, timer.To, timer.Smooth ? p * p * (3 - 2 * p) : p));
			}
			if (done && timer.Action != null)
			{
				timer.Action();
			}
		}
	}
}
