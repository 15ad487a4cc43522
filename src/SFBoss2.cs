/*
 * Second boss, whose health is a counter lowered by goo hits on its head. The hits come through a
 * collision notifier, with 2 s between accepted hits. Methods that take simple arguments drive the
 * fight from the animator: spawning bullets, rubble and bullet rain, shaking the camera, changing
 * time scale and setting the boss and level Phase values. A shared shot counter moves the animator
 * from gun phase to 2 after six shots, and from mouth phase to 0 after five. FixedUpdate pins the
 * boss to its starting x until health reaches 0.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFBoss2 : SFBossBase {

	public Animator anim;
	public Animator level_anim;
	public Transform bullet;
	public Transform bullet2;
	public Transform bullet3;
	public Transform bulletBG;
	public Transform gun1;
	public Transform gun2;
	public Transform gunbg1;
	public Transform gunbg2;
	public Transform mouthpoint;
	public Transform[] rubble;
	public Transform hit_effect;
	public SFCollisionNotifier notifier;
	public float startx;
	int shots;
	static float ypos;
	float hit_time;
	public float TEST_HEALTH = 5;
    public SFPlaySound playsnd;

	int _gooLayer;

	public override void Start()
	{
		// Resolved once by name, so the head check compares plain layer numbers.
		_gooLayer = LayerMask.NameToLayer("PlayerBalls");

		base.Start();

		// Damage comes from the notifier's collider, not from this object's own collisions.
		this.notifier.CollisionEnterHandler = this.OnHeadCollision;

		startx = transform.position.x;
		SFEventDelegator.Broadcast(SFEventType.BossAttacked, TEST_HEALTH, Color.clear, Color.clear, -1f);
	}


	void FixedUpdate () {
		if (TEST_HEALTH == 0) {
			return;
		}
		// Only x is restored; y and z move freely.
		if (transform.position.x != startx) {
			transform.position = new Vector3(startx, transform.position.y, transform.position.z);
		}
	}

	void Shake(float amount) {
		SFCamera.shake = amount;
	}

	void TimeScale(float amount) {

        // Each external source's pitch follows the time scale, so their sounds slow or speed with
        // the game.
        Time.timeScale = (amount);
        for (int i = 0; i < playsnd.ExternalSource.Length; i++)
        {
            playsnd.ExternalSource[i].pitch = Time.timeScale;
            
        }

	}

	void Shoot(int gun) {
		if (gun == 0) {
			var newBullet = Instantiate(bullet, gun1.position, bullet.rotation) as Transform;
			var script = newBullet.GetComponent<SFBoss2Bullet>();
			// Integer Range excludes the max, so ypos is -1, 0 or 1.
			script.ypos = UnityEngine.Random.Range(-1,2);
			GameObject.Destroy(newBullet.gameObject, 7);
		}
		else {
			var newBullet = Instantiate(bullet, gun2.position, bullet.rotation) as Transform;
			var script = newBullet.GetComponent<SFBoss2Bullet>();
			script.ypos = UnityEngine.Random.Range(-1,2);
			GameObject.Destroy(newBullet.gameObject, 7);
		}
		shots++;
		// shots starts at 0, so the sixth call makes it 6, resets it and sets Phase 2.
		if (shots > 5) {
			shots = 0;
			anim.SetInteger("Phase", 2);
		}
	}

	void Shoot2() {
		var newBullet = Instantiate(bullet3, mouthpoint.position, bullet3.rotation) as Transform;
		var script = newBullet.GetComponent<SFBoss2Bullet>();
		script.ypos = -2;
		GameObject.Destroy(newBullet.gameObject, 7);
		shots++;
		// The counter is shared with Shoot; here the fifth shot resets it and sets Phase 0.
		if (shots > 4) {
			shots = 0;
			anim.SetInteger("Phase", 0);
		}
	}

	void ShootBG(int gun) {
		if (gun == 0) {
			var newBullet = Instantiate(bulletBG, gunbg1.position, gunbg1.rotation) as Transform;
			var script = newBullet.GetComponent<SFBoss2Bullet>();
			script.ypos = UnityEngine.Random.Range(-1,2);
			GameObject.Destroy(newBullet.gameObject, 7);
		}
		else {
			var newBullet = Instantiate(bulletBG, gunbg2.position, gunbg2.rotation) as Transform;
			var script = newBullet.GetComponent<SFBoss2Bullet>();
			script.ypos = UnityEngine.Random.Range(-1,2);
			GameObject.Destroy(newBullet.gameObject, 7);
		}
		Shake(0.2f);
	}

	void SpawnBulletRain(int count) {
		for (int i=0; i<count; i++) {
			// Float Range spreads x from 15 left to 30 right of the boss; each bullet spawns 5
			// units higher and lives 2 s longer than the previous one.
			var newBullet = Instantiate(bullet2, transform.position  + new Vector3(-15 + UnityEngine.Random.Range(0f, 45f), 30 + i*5, 0), Quaternion.Euler(new Vector3(0,0,-90))) as Transform;
			GameObject.Destroy(newBullet.gameObject, 7 + i*2);
		}
		// Advances the animator's Cycle counter once per rain.
		anim.SetInteger("Cycle", anim.GetInteger("Cycle") + 1);
	}

	void SpawnRubble(int count) {
		for (int i=0; i<count; i++) {
			// x falls from 13 to 28 and y from 20 to 50 relative to the boss, and the integer
			// rotation range gives 0 to 359 degrees.
			Instantiate(rubble[UnityEngine.Random.Range(0, rubble.Length)], transform.position  + new Vector3(13 + UnityEngine.Random.Range(0f, 15f), 20 + UnityEngine.Random.Range(0f, 30f), 0), Quaternion.Euler(new Vector3(0,0,UnityEngine.Random.Range(0, 360))));
		}
	}

	void LevelPhase(int phase) {
		level_anim.SetInteger("Phase", phase);
	}
	void Phase(int phase) {
		anim.SetInteger("Phase", phase);
	}

	void OnHeadCollision(Collision2D coll) {
		if (coll.gameObject.layer == _gooLayer) {
			// Hits within 2 seconds of the previous one, or after death, are ignored.
			if (hit_time < Time.time - 2 && TEST_HEALTH > 0) {
				anim.SetTrigger("OnHit");
				hit_time = Time.time;
				TEST_HEALTH--;
				
				SFEventDelegator.Broadcast(SFEventType.BossHealthReduce, TEST_HEALTH);
				
				if (TEST_HEALTH <= 0) {
					OnDeath(6);
				}
			}
		}
	}

	public override void OnDeath(float cutSceneDelay) 
	{
		// Base death handling runs before the death animation trigger.
		base.OnDeath(cutSceneDelay);
		anim.SetTrigger("OnDeath");
	}
}
