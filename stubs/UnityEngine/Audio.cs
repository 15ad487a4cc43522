// Stand-in for the Unity engine: AudioClip, AudioSource (play state only, no sound) and Animator (parameters and host-attached animation events).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
	}

	/// <summary>
	/// Unlike Unity's AudioSource, nothing is heard here and volume is never read; only play state
	/// and position are tracked.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool playOnAwake = true;
		bool _playing;
		float _position, _oneShotLeft, _lastRealtime;

		public bool isPlaying => _playing || _oneShotLeft > 0;

		public void Play()
		{
			_position = 0;
			_playing = clip != null;
			_lastRealtime = Time.realtimeSinceStartup;
			Advance(0);
		}

		public void Stop()
		{
			_playing = false;
			_oneShotLeft = 0;
			_position = 0;
		}

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1)
		{
			if (oneShot != null)
				_oneShotLeft = Mathf.Max(_oneShotLeft, oneShot.length);
			_lastRealtime = Time.realtimeSinceStartup;
		}

		void Advance(float seconds)
		{
			_oneShotLeft = Mathf.Max(0, _oneShotLeft - seconds);
			if (!_playing)
				return;
			_position += seconds;
			if (_position < clip.length)
				return;
			if (!loop)
				Stop();
			else if (clip.length > 0)
				_position %= clip.length;
		}

		void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		void OnDisable() => Stop();

		void Update()
		{
			float now = Time.realtimeSinceStartup;
			Advance((now - _lastRealtime) * Mathf.Abs(pitch));
			_lastRealtime = now;
		}
	}

	/// <summary>
	/// Unlike Unity's Animator, this has no controller or states and plays no clips. Only
	/// parameters and host events exist, and those events run on unscaled time, where Unity's
	/// default update mode follows Time.timeScale.
	/// </summary>
	public class Animator : Behaviour
	{
		class HostEvent
		{
			public string Parameter, Value, Message;
			public float Delay;
			public object Argument;
		}

		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		readonly List<HostEvent> _events = new List<HostEvent>();
		readonly List<(HostEvent Event, float Left)> _pending = new List<(HostEvent, float)>();
		float _lastRealtime = -1;
		public float speed = 1;

		// Host: when the parameter changes (a trigger: every time), after delay seconds of unscaled time
		// (over speed) the GameObject gets SendMessage(message, argument). "Name=value" fires only for that value, and
		// not once the parameter has left it (leaving a state ends its clip's events).
		public void HostAddEvent(string parameter, float delay, string message, object argument = null)
		{
			string[] p = parameter.Split('=');
			_events.Add(new HostEvent { Parameter = p[0], Value = p.Length > 1 ? p[1] : null, Delay = delay, Message = message, Argument = argument });
		}

		void Set(string name, object value, bool always)
		{
			bool changed = !_parameters.TryGetValue(name, out object old) || !old.Equals(value);
			_parameters[name] = value;
			if (!changed && !always)
				return;
			_pending.RemoveAll(p => p.Event.Parameter == name && p.Event.Value != null);
			foreach (HostEvent e in _events)
				if (e.Parameter == name && (e.Value == null || string.Equals(e.Value, value.ToString(), System.StringComparison.OrdinalIgnoreCase)))
					_pending.Add((e, e.Delay));
		}

		/// <summary>
		/// An unknown parameter gives the default value silently here, where Unity logs a warning.
		/// </summary>
		T Get<T>(string name) => _parameters.TryGetValue(name, out object v) && v is T t ? t : default;

		public void SetBool(string name, bool value) => Set(name, value, false);
		public bool GetBool(string name) => Get<bool>(name);
		public void SetInteger(string name, int value) => Set(name, value, false);
		public int GetInteger(string name) => Get<int>(name);
		public void SetTrigger(string name) => Set(name, true, true);

		void OnEnable() => _lastRealtime = -1;

		void Update()
		{
			float now = Time.realtimeSinceStartup, dt = _lastRealtime < 0 ? 0 : (now - _lastRealtime) * speed;
			_lastRealtime = now;
			var due = new List<HostEvent>();
			for (int i = _pending.Count - 1; i >= 0; i--)
			{
				_pending[i] = (_pending[i].Event, _pending[i].Left - dt);
				if (_pending[i].Left <= 1e-4f)
				{
					due.Insert(0, _pending[i].Event);
					_pending.RemoveAt(i);
				}
			}
			foreach (HostEvent e in due)
				gameObject.SendMessage(e.Message, e.Argument);
		}
	}
}
