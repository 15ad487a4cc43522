/*
 * Hurts whatever enters or stays in its trigger. A goo, found directly or as the rider of a mount,
 * is injured unless it is invincible, or killed when InjureGoo is off. An enemy is killed when
 * trap kills are allowed.
 */
using UnityEngine;

public class SFTrap : MonoBehaviour
{
	public bool DismemberGoo = false;
	public bool InjureGoo = true;
	public bool InjureEnemies = true;

	public Animator anim;

	void Start()
	{
		if (anim) {
			// A small random speed keeps neighbouring traps from animating in lockstep.
			anim.speed = Random.Range (0.9f, 1.1f);
		}
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		HandleTrigger(collider);
	}

	public void OnTriggerStay2D(Collider2D collider)
	{
		HandleTrigger(collider);
	}

	void HandleTrigger(Collider2D collider)
	{
		// Other triggers are ignored, so only solid colliders set the trap off.
		if (collider.isTrigger)
			return;

		SFGoo goo = null;

		SFMount mount = collider.gameObject.GetComponentInParent<SFMount>();
		if (mount != null)
		{
			// A mount's rider is checked first, so a goo riding a mount is hit when the mount
			// touches the trap.
			goo = mount.GetRider();
		}

		if (goo == null)
		{
			goo = collider.gameObject.GetComponentInParent<SFGoo>();
		}
		
		if (goo != null)
		{
			if (InjureGoo)
			{
				if (!goo.IsInvincible())
				{
					goo.Injure();
				}
			}
			else
			{
				// With InjureGoo off, DismemberGoo chooses how the goo dies.
				goo.Die(DismemberGoo);
			}

			if (anim) {
				anim.SetTrigger("OnAttack");
			}
		}

		SFEnemy enemy = collider.GetComponent<SFEnemy>();
		if (enemy == null)
		{
			enemy = collider.GetComponentInParent<SFEnemy>();
		}

		if (enemy != null && !enemy.dead && InjureEnemies && enemy.CanBeKilledByTrap)
		{
			enemy.Kill(deformObject: true);
		}
	}
}
