/*
 * First boss. Its hp mirrors the SFEnemy's boss_hp, and LateUpdate reacts to each drop with a hit
 * animation, camera shake, short-lived particles and a health broadcast; at zero it breaks the
 * enemy and starts OnDeath. Started, Move and Flip set the state FixedUpdate reads: after Started,
 * an attack triggers at most every 12 s, and while moving the boss accelerates toward its facing
 * side until it hits a wall.
 */
using UnityEngine;

public class SFBoss1 : SFBossBase {

	public Animator anim;
	public Rigidbody2D rig;
	public Transform gfx;
	float start_time;
	bool started;
	bool face_left = true;
	float attack_time;
	bool moving;
	int hp;
	SFEnemy scr_enemy;
	public Collider2D[] side_colliders;
	public Transform enemy_parts;

	bool _musicThemeChanged;

	public override void Start () {
		base.Start();
		scr_enemy = GetComponent<SFEnemy>();
		// Cached so LateUpdate can detect damage by comparing against the enemy's current boss_hp.
		hp = scr_enemy.boss_hp;

		SFEventDelegator.Broadcast(SFEventType.BossAttacked, (float)hp, Color.clear, Color.clear, -1f);
	}

	void LateUpdate () {
		if (hp > scr_enemy.boss_hp) {
			hp = scr_enemy.boss_hp;
			anim.SetTrigger("get_hit");
			SFCamera.shake = 0.5f;
			var particles = Instantiate(enemy_parts, transform.position, enemy_parts.rotation) as Transform; GameObject.Destroy(particles.gameObject, 1.5f);
			SFEventDelegator.Broadcast(SFEventType.BossHealthReduce, (float)hp);

			if (hp <= 0) {
				scr_enemy.Break();
				this.enabled = false;
				Destroy(gfx.gameObject);
				// After the graphics are destroyed, the remaining object is moved 100 units up,
				// and death handling runs with a 3 s delay.
				transform.position += new Vector3(0,100,0);

				OnDeath(3);
			}
		}
	}

	void FixedUpdate () {
		// attack_time starts at 0, so the first attack needs 3 s since Started and a game time
		// above 12 s.
		if (started && Time.time > start_time + 3 && Time.time > attack_time + 12 ) {
			anim.SetTrigger("attack");
			attack_time = Time.time;
		}
		if (moving) {
			if (face_left) {
				// Accelerates 30 units/s² toward the facing side; a speed past 15 either way is
				// cut back to 10.
				rig.velocity -= new Vector2(30 * Time.deltaTime, 0);
			}
			if (rig.velocity.x > 15) {
				rig.velocity = new Vector2(10, rig.velocity.y);
			}
			if (!face_left) {
				rig.velocity += new Vector2(30 * Time.deltaTime, 0);
			}
			if (rig.velocity.x < -15) {
				rig.velocity = new Vector2(-10, rig.velocity.y);
			}
		}
	}

	void Move() {
		moving = true;
	}

	void Started() {
		start_time = Time.time;
		started = true;
	}

	public void SetExhaust(int value) {
		anim.SetInteger("angry", value);
	}
	public void SetVulnerable(int value) {
		if (value == 1) {
			scr_enemy.BossVulnerable = true;
		}
		else {
			scr_enemy.BossVulnerable = false;
		}
	}

	public void Flip() {
		if (face_left) {
			face_left = false;
			gfx.rotation = Quaternion.Euler(0,0,0);
			side_colliders[0].enabled = false;
			side_colliders[1].enabled = true;
		}
		else {
			face_left = true;
			gfx.rotation = Quaternion.Euler(0,180,0);
			side_colliders[0].enabled = true;
			side_colliders[1].enabled = false;
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if (coll.gameObject.layer != 8) {
			// Only contacts above one unit below the center, during a charge, stop the movement.
			if (coll.contacts[0].point.y > transform.position.y - 1 && moving) {
				moving = false;
				anim.SetTrigger("hit_wall");
				SFCamera.shake = 0.75f;
			}
		}
	}

    public void ChangeMusicTheme(AudioClip clip)
    {
		// Latch, so the theme changes at most once.
		if (_musicThemeChanged) return;
		_musicThemeChanged = true;

		SFSingleton<SFMusicThemeManager>.Instance.PlayClip(clip, true);
    }
}
