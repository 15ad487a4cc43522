/*
 * Controls one leg of a goo body. Each frame it picks the leg's material: the visible one applies
 * only if the goo was grounded recently and the leg either touched something recently or hangs
 * below the goo's average position. It also switches the colliders to the slide material when the
 * leg points sideways or upward. Collisions record touch times and, while the goo moves fast
 * sideways, sometimes emit step particles. ForceTentacleVisible(true) fixes the look and stops the
 * per-frame check.
 */
using UnityEngine;

public class SFTentacle : MonoBehaviour
{

	public Material LegMaterial1 = null;
	public Material LegMaterial2 = null;
	public Collider2D coll1;

	public PhysicsMaterial2D PhysicsMaterialNormal = null;
	public PhysicsMaterial2D PhysicsMaterialSlide = null;

	public ParticleSystem parts;

	float _lastTouchTime = 0;

	Renderer _renderer = null;
	Collider2D _collider = null;

	bool _visible = false;
	bool _slippery = false;

	Rigidbody2D rig2d;
	float step_time = 0;

	SFGoo goo = null;

	[HideInInspector]
	public bool InWater = false;

	bool _forceVisibility = false;

	PhysicsMaterial2D _physicsMaterialOverride = null;

	void Start()
	{
		_renderer = GetComponentInChildren<Renderer>();
		_collider = GetComponentInChildren<Collider2D>();
		rig2d = GetComponentInChildren<Rigidbody2D>();
		rig2d.centerOfMass = new Vector2 (0f, 0);

		goo = GetComponentInParent<SFGoo>();
	}

	void Update()
	{
		if (!_forceVisibility)
		{
			CheckVisibility();
		}
	}

	void CheckVisibility()
	{
		Vector3 aveGooPos = goo.GetAveragePos();

		bool visible = false;

		// Both windows are 0.1 s, and the leg shows only if the goo itself was grounded within
		// that time.
		if (Time.time - _lastTouchTime < 0.1f || transform.position.y < aveGooPos.y)
		{
			visible = Time.time - goo.GetLastGroundedTime() < 0.1f;
		}

		SetTentacleVisible(visible);

		Vector2 hipToTip = new Vector2(transform.position.x - aveGooPos.x, transform.position.y - aveGooPos.y).normalized;

		// Normalized y above -0.5 means less than 30 degrees below horizontal. A leg pointing
		// straight down (y = -1) grips, while a horizontal one (y = 0) slides.
		SetTentacleSlippery(hipToTip.y > -0.5f);
	}

	void SetTentacleSlippery(bool slippery)
	{
		if (slippery == _slippery)
		{
			return;
		}

		_slippery = slippery;

		foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
		{
			if (slippery)
			{
				col.sharedMaterial = PhysicsMaterialSlide;
				col.enabled = false;
				col.enabled = true;
			}
			else
			{
				// An override material, when one is set, takes the place of the normal material.
				col.sharedMaterial = _physicsMaterialOverride ?? PhysicsMaterialNormal;
				col.enabled = false;
				col.enabled = true;
			}
		}
	}

	public void ForceTentacleVisible(bool visible)
	{
		_forceVisibility = visible;

		SetTentacleVisible(visible);
	}

	void SetTentacleVisible(bool visible)
	{
		if (visible == _visible)
		{
			return;
		}

		_visible = visible;

		if (visible)
		{
			if (_renderer != null)
			{
				_renderer.sharedMaterial = LegMaterial1;
			}
		}
		else
		{
			if (_renderer != null)
			{
				_renderer.sharedMaterial = LegMaterial2;
			}
		}
	}

	private void CheckCollision(Collision2D collision)
	{
		foreach (ContactPoint2D contact in collision.contacts)
		{
			// Only normals with y above -0.1 count as touches, so a contact pushing almost
			// straight down does not refresh the touch time.
			if (contact.normal.y > -0.10f)
			{
				_lastTouchTime = Time.time;
			}
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		CheckCollision(collision);

		// Horizontal speed must exceed 5, and the integer Random.Range(0, 4) gives 0 to 3, so
		// about one collision in four steps.
		if (goo != null)
			if (Mathf.Abs (goo.GetAverageVelocity ().x) > 5 && Random.Range (0, 4) == 0)
				Step (1);
	}
	public void OnCollisionStay2D(Collision2D collision)
	{
		CheckCollision(collision);
	}

	public void Step(int amount)
	{
		// Emits at most once per 0.5 s. Particle speed is twice the leg's x velocity, clamped to
		// ±10, so a velocity of 7 gives 14, clamped to 10.
		if (step_time + 0.5f < Time.time)
		{
			parts.startSpeed = Mathf.Clamp (rig2d.velocity.x * 2, -10f, 10f);
			parts.Emit (amount);
			step_time = Time.time;
		}
	}
}
