/*
 * Bomb that can set its animator speed on Start. Explode injures the goo if its average position
 * is within ExplosionRadius, spawns the explosion prefab and destroys itself. When InjureEnemies
 * is set, it also reduces HP of each living, killable enemy in range.
 */
using UnityEngine;

public class SFBomb : MonoBehaviour {

	public float ExplosionRadius;
	public Transform explosion;
	public bool InjureEnemies = false;
	public bool OverrideAnimationSpeed = true;
	public float AnimationSpeed = 1;

	public void Start()
	{
		if (this.OverrideAnimationSpeed)
		{
			var animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.speed = this.AnimationSpeed;
			}
		}
	}

	void Explode () {
		var goo = GameObject.FindObjectOfType<SFGoo>();
		Vector3 targ = goo.GetAveragePos();
		Vector3 dist = targ - transform.position;
		if (dist.magnitude <= ExplosionRadius) {
			goo.Injure();
		}
		Instantiate(explosion, transform.position, explosion.rotation);
		// Destroy takes effect at the end of the frame, so the enemy loop below still runs.
		GameObject.Destroy(gameObject);

		//Explode enemies:
		if (this.InjureEnemies)
		{
			var allEnemies = GameObject.FindObjectsOfType<SFEnemy>();
			foreach (var currEnemy in allEnemies)
			{
				if (!currEnemy.dead && currEnemy.CanBeKilled)
				{
					Vector3 distToEnemy = currEnemy.transform.position - transform.position; 
					if (distToEnemy.magnitude <= ExplosionRadius) {
						currEnemy.ReduceHP();
					}
				}
			}
		}

	}

}
