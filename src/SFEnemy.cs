using UnityEngine;

/// <summary>
/// An enemy: touching the goo hurts it, unless the goo smashes it while it can be killed. A boss
/// (boss_hp above 0) loses one hit point per smash while vulnerable.
/// </summary>
public class SFEnemy : MonoBehaviour {

	public bool dead = false;
	public bool CanBeKilled = true;
	public bool CanBeKilledByTrap = true;
	public int boss_hp = 0;
	public bool BossVulnerable = false;
	public float RemoveDelay = 1;

	void Awake()
	{
		SFGooGlobals.Enemies.Add(this);
	}

	void OnDestroy()
	{
		SFGooGlobals.Enemies.Remove(this);
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		Touch(coll.gameObject);
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (!coll.isTrigger)
		{
			Touch(coll.gameObject);
		}
	}

	void Touch(GameObject other)
	{
		SFGoo goo = other.GetComponentInParent<SFGoo>();
		if (goo == null || dead || goo.IsDead())
		{
			return;
		}
		if (goo.IsSmashing() && CanBeKilled)
		{
			// A smash bounces the goo off what it hit.
			ReduceHP();
			goo.GooJump(Vector3.up * goo.JumpSpeed);
		}
		else
		{
			goo.Injure();
		}
	}

	public void ReduceHP()
	{
		if (dead)
		{
			return;
		}
		if (boss_hp > 0)
		{
			// A boss is hit only while vulnerable, and once per vulnerable phase.
			if (BossVulnerable)
			{
				BossVulnerable = false;
				boss_hp--;
				// The last hit ends the boss at once, so a touch later in the frame cannot kill it like an enemy.
				dead = boss_hp == 0;
			}
			return;
		}
		Kill(true);
	}

	public void Kill(bool deformObject)
	{
		if (dead)
		{
			return;
		}
		Break();
		if (deformObject)
		{
			// Squashed flat.
			Vector3 scale = transform.localScale;
			transform.localScale = new Vector3(scale.x * 1.3f, scale.y * 0.3f, scale.z);
		}
		Destroy(gameObject, RemoveDelay);
	}

	public void Break()
	{
		dead = true;
		CanBeKilled = false;
		SFGooGlobals.Enemies.Remove(this);
		foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
		{
			col.enabled = false;
		}
	}
}
