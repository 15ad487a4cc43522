using UnityEngine;

/// <summary>
/// Moves its object through Points (offsets from the start pose) at Velocity units a second,
/// waiting WaitTime at each; forward or back, looping or stopping at the last point, where the
/// next Play goes back the other way.
/// </summary>
public class SFMover : MonoBehaviour {

	public SFMoverPoint[] Points = new SFMoverPoint[0];
	public bool MovesForward = true;
	public bool AutoPlay = true;
	public float Velocity = 2;
	public bool Looping = true;

	Vector3 _startPos;
	bool _snapped = false;
	bool _playing;
	bool _forward;
	int _current;
	int _next;
	float _waitUntil;

	public void SnapInitialWorldMatrix()
	{
		_startPos = transform.position;
		_snapped = true;
	}

	void Start()
	{
		if (!_snapped)
		{
			SnapInitialWorldMatrix();
		}
		_forward = MovesForward;
		_current = _forward ? 0 : Points.Length - 1;
		if (Points.Length > 0)
		{
			transform.position = _startPos + Points[_current].Pos;
			_next = NextIndex();
		}
		_playing = AutoPlay;
	}

	public void Play()
	{
		if (Points.Length < 2)
		{
			return;
		}
		if (_next < 0)
		{
			_forward = !_forward;
			_next = NextIndex();
		}
		_playing = true;
	}

	int NextIndex()
	{
		int next = _current + (_forward ? 1 : -1);
		if (next < 0 || next >= Points.Length)
		{
			if (!Looping)
			{
				return -1;
			}
			next = (next + Points.Length) % Points.Length;
		}
		return next;
	}

	void FixedUpdate()
	{
		if (!_playing || Points.Length < 2 || _next < 0 || Time.time < _waitUntil)
		{
			return;
		}
		Vector3 target = _startPos + Points[_next].Pos;
		Vector3 d = target - transform.position;
		float step = Velocity * Time.fixedDeltaTime;
		if (d.magnitude > step)
		{
			transform.position += d.normalized * step;
			return;
		}
		transform.position = target;
		_current = _next;
		_waitUntil = Time.time + Points[_current].WaitTime;
		_next = NextIndex();
		if (_next < 0)
		{
			_playing = false;
		}
	}
}
