/*
 * Launches a projectile at StartVelocity, turned from local into world space. When it enters any
 * trigger, it spawns the optional explosion, removes that explosion after ExplosionDuration and
 * destroys itself.
 */
using UnityEngine;

public class SFTorpedo : MonoBehaviour
{
	public Vector2 StartVelocity = new Vector2(-10, 0);
	public float ExplosionDuration = 1f;
	public GameObject ExplosionPrefab = null;
	
	float _startTime = 0;
	
	void Start()
	{
		_startTime = Time.time;

		Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();

		//  convert the start velocity to world space
		rigidBody.velocity = transform.TransformDirection(StartVelocity);
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		DestroyProjectile();
	}

	public void DestroyProjectile()
	{
		if (ExplosionPrefab != null)
		{
			// The explosion uses the projectile's position and rotation and is not parented to it,
			// so it survives the Destroy below.
			GameObject explosion = Instantiate(ExplosionPrefab, transform.position, transform.rotation) as GameObject;
			
			Destroy(explosion, ExplosionDuration);
		}
		
		Destroy(gameObject);
	}
}
