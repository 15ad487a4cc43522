using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's blob: ball bodies on layer 8 kept together around their average, moved by the
/// HUD's buttons, hurt by hazards and restarted from the last checkpoint when it dies.
/// </summary>
public class SFGoo : MonoBehaviour {

	public int CollectibleCount = 0;
	public bool Flawless = true;
	public bool HasInput = true;
	public bool PushGoo = false;

	public float MoveSpeed = 6;
	public float JumpSpeed = 14;
	public float SmashSpeed = 18;
	public float Gravity = 30;
	public float BallRadius = 0.5f;
	public float InvincibleTime = 2;
	public float RespawnDelay = 1.5f;

	Rigidbody2D[] _balls;
	Vector3[] _shape;
	Vector2[] _given;
	Vector2 _vel;
	float _lastGroundedTime = -100;
	float _lastInjuredTime = -100;
	bool _jumpHeld;
	bool _smashing;
	bool _dead;
	bool _dismembered;
	int _health;
	SFHUD _hud;
	List<Collider2D> _solids = new List<Collider2D>();
	float _solidsTime;

	public int TotalCollectibleCount
	{
		get { return SFGooGlobals.Collectibles.Count; }
	}

	void Awake()
	{
		SFGooGlobals.IsBossLevel = false;
		List<Rigidbody2D> balls = new List<Rigidbody2D>();
		foreach (Rigidbody2D rig in GetComponentsInChildren<Rigidbody2D>())
		{
			if (rig.gameObject.layer == 8)
			{
				balls.Add(rig);
			}
		}
		_balls = balls.ToArray();
		Vector3 center = GetAveragePos();
		_shape = new Vector3[_balls.Length];
		_given = new Vector2[_balls.Length];
		for (int i = 0; i < _balls.Length; i++)
		{
			_shape[i] = _balls[i].transform.position - center;
		}
	}

	void Start()
	{
		// The level's clock starts with the level; the loader starts it again once its screen is gone.
		SFGooGlobals.LevelStartTime = Time.time;
		// A checkpoint of this level moves the goo there; otherwise it starts where it was placed.
		if (SFCheckPoint.GetLastCheckPointLevelId() == Application.loadedLevel)
		{
			Vector3 offset = GetAveragePos() - transform.position;
			transform.position = SFCheckPoint.GetLastCheckPointPosition() - offset;
		}

		_hud = FindObjectOfType<SFHUD>();
		_health = SFHUD.CurrentMaxHealthSlots;
		if (_hud != null && _hud.Hearts != null)
		{
			for (int i = 0; i < _hud.Hearts.Length; i++)
			{
				_hud.Hearts[i].gameObject.SetActive(i < _health);
				_hud.Hearts[i].sprite = _hud.HeartOn;
			}
		}

		if (SFGooLevelLoader.GetInstance() != null)
		{
			SFGooLevelLoader.GetInstance().GooFinishedLoading();
		}
	}

	public Vector3 GetAveragePos()
	{
		if (_balls == null || _balls.Length == 0)
		{
			return transform.position;
		}
		Vector3 sum = Vector3.zero;
		foreach (Rigidbody2D ball in _balls)
		{
			sum += ball.transform.position;
		}
		return sum / _balls.Length;
	}

	public Vector3 GetAverageVelocity()
	{
		if (_balls == null || _balls.Length == 0)
		{
			return Vector3.zero;
		}
		Vector2 sum = Vector2.zero;
		foreach (Rigidbody2D ball in _balls)
		{
			sum += ball.velocity;
		}
		return sum / _balls.Length;
	}

	public float GetLastGroundedTime()
	{
		return _lastGroundedTime;
	}

	public bool IsSmashing()
	{
		return _smashing;
	}

	void FixedUpdate()
	{
		if (_balls.Length == 0 || _dismembered)
		{
			return;
		}
		// What the physics step did to the balls since they were given their velocities (force fields, floors, walls)
		// stays with the goo.
		Vector2 outside = Vector2.zero;
		for (int i = 0; i < _balls.Length; i++)
		{
			outside += _balls[i].velocity - _given[i];
		}
		_vel += outside / _balls.Length;
		float dir = PushGoo ? 1 : 0;
		bool jump = false;
		bool smash = false;
		if (HasInput && !_dead && _hud != null)
		{
			SFButtonHandler input = _hud.ButtonHandler;
			dir = (input.IsHeld(_hud.RightButton) ? 1 : 0) - (input.IsHeld(_hud.LeftButton) ? 1 : 0);
			bool jumpHeld = input.IsHeld(_hud.JumpButton);
			jump = jumpHeld && !_jumpHeld;
			_jumpHeld = jumpHeld;
			smash = input.IsHeld(_hud.SmashButton);
		}
		_vel.x = Mathf.Lerp(_vel.x, dir * MoveSpeed, 10 * Time.fixedDeltaTime);

		// A goo that one step of gravity would stop is not rising: resting on a floor, it keeps a little lift from the
		// floor stopping the shape's pull into it.
		bool grounded = _vel.y <= Gravity * Time.fixedDeltaTime && IsOnGround();
		if (grounded)
		{
			_lastGroundedTime = Time.time;
			_vel.y = 0;
			_smashing = false;
		}
		else
		{
			_vel.y -= Gravity * Time.fixedDeltaTime;
			if (smash && !_smashing)
			{
				_smashing = true;
				_vel.y = -SmashSpeed;
			}
		}
		// A jump is allowed shortly after leaving the ground.
		if (jump && Time.time - _lastGroundedTime < 0.2f)
		{
			GooJump(Vector3.up * JumpSpeed);
		}

		Vector3 center = GetAveragePos();
		for (int i = 0; i < _balls.Length; i++)
		{
			Vector3 pull = center + _shape[i] - _balls[i].transform.position;
			_balls[i].velocity = _given[i] = _vel + (Vector2)pull * 10;
		}
	}

	bool IsOnGround()
	{
		// The solid colliders of the level are looked up again every half second.
		if (Time.time >= _solidsTime)
		{
			_solidsTime = Time.time + 0.5f;
			_solids.Clear();
			foreach (Collider2D col in FindObjectsOfType<Collider2D>())
			{
				if (!col.isTrigger && col.gameObject.layer != 8 && col.gameObject.layer != 15 &&
					col.GetComponentInParent<SFGoo>() == null)
				{
					_solids.Add(col);
				}
			}
		}
		foreach (Rigidbody2D ball in _balls)
		{
			// Just below the ball, which rests on what it touches.
			Vector2 bottom = ball.transform.position - new Vector3(0, BallRadius + 0.05f, 0);
			foreach (Collider2D col in _solids)
			{
				if (col != null && col.enabled && col.OverlapPoint(bottom))
				{
					return true;
				}
			}
		}
		return false;
	}

	public void GooJump(Vector3 velocity)
	{
		_vel = new Vector2(_vel.x + velocity.x, velocity.y);
		_lastGroundedTime = -100;
		// The bounce sets the speed: what the physics step did to the balls before it is not added on top.
		for (int i = 0; i < _balls.Length; i++)
		{
			_given[i] = _balls[i].velocity;
		}
	}

	public bool IsInvincible()
	{
		return Time.time - _lastInjuredTime < InvincibleTime;
	}

	public bool IsDead()
	{
		return _dead;
	}

	public void Injure()
	{
		if (_dead || IsInvincible())
		{
			return;
		}
		_lastInjuredTime = Time.time;
		Flawless = false;
		_health--;
		if (_hud != null && _health >= 0 && _health < _hud.Hearts.Length)
		{
			_hud.Hearts[_health].sprite = _hud.HeartOff;
			_hud.show_hearts = true;
			_hud.hearts_time = Time.time;
			_hud.anim.SetTrigger("hearts");
		}
		if (_health <= 0)
		{
			Die(false);
		}
	}

	public void Die(bool dismember)
	{
		// Once the HUD has finished the level (it takes the input away), the goo no longer dies or restarts.
		if (_dead || !HasInput)
		{
			return;
		}
		_dead = true;
		Flawless = false;
		_vel = Vector2.zero;
		SFGooGlobals.DeathCount++;
		SFGooGlobals.LastDeathTime = Time.time;
		SFDebug.Log("Goo died, deaths=" + SFGooGlobals.DeathCount);

		if (dismember)
		{
			// The balls fly apart from the centre.
			_dismembered = true;
			Vector3 center = GetAveragePos();
			foreach (Rigidbody2D ball in _balls)
			{
				ball.velocity = (ball.transform.position - center).normalized * 8;
			}
		}

		SFTimerManager.GetInstance().AddTimer(RespawnDelay, Restart);
	}

	void Restart()
	{
		if (SFGooGlobals.GooEditor)
		{
			SFGooEditor editor = FindObjectOfType<SFGooEditor>();
			if (editor == null)
			{
				return;
			}
			editor.StopGame(false);
			if (editor.FromLobby)
			{
				editor.EditorLobby.gameObject.SetActive(false);
				editor.gameObject.SetActive(true);
			}
			editor.PlayGame(editor.FromLobby);
			return;
		}
		if (this == null || !HasInput)
		{
			return;
		}
		if (SFGooLevelLoader.GetInstance() != null)
		{
			SFGooLevelLoader.GetInstance().LoadLevel("" + Application.loadedLevel, null, true);
		}
		else
		{
			Application.LoadLevel(Application.loadedLevel);
		}
	}
}
