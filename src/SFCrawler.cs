using UnityEngine;

/// <summary>
/// Crawls back and forth along its right direction, Range either side of its start, turning at
/// the ends; StartReversed makes it set off the other way.
/// </summary>
public class SFCrawler : MonoBehaviour {

	public bool StartReversed = false;
	public float Speed = 2;
	public float Range = 3;

	Vector3 _start;
	Vector3 _axis;
	float _pos;
	float _dir;
	SFEnemy _enemy;

	void Start()
	{
		_start = transform.position;
		_axis = transform.right;
		_dir = StartReversed ? -1 : 1;
		_enemy = GetComponent<SFEnemy>();
	}

	void FixedUpdate()
	{
		if (_enemy != null && _enemy.dead)
		{
			return;
		}
		_pos += _dir * Speed * Time.fixedDeltaTime;
		if (Mathf.Abs(_pos) >= Range)
		{
			_pos = Mathf.Clamp(_pos, -Range, Range);
			_dir = -_dir;
		}
		transform.position = _start + _axis * _pos;
	}
}
