/*
 * Runs a fixed attack cycle: after AttackInterval plus a one-time Delay, the enemy attacks for
 * AttackDuration and cannot be killed, then becomes killable and waits another interval.
 */
using UnityEngine;

public class SFStaticEnemy : MonoBehaviour
{
	public float AttackInterval = 4.0f;
	public float AttackDuration = 3.0f;
	public float Delay = 0;

	[HideInInspector]
	public bool Attacking = false;

	Animator _anim = null;
	SFEnemy _enemy;
	float _attackTime = 0;

	void Start()
	{
		_anim = GetComponent<Animator>();
		_enemy = GetComponent<SFEnemy>();

		_attackTime = Time.time + AttackInterval;

		_attackTime += Delay;
	}

	void Update()
	{
		if (!Attacking && (Time.time > _attackTime))
		{
			_enemy.CanBeKilled = false;
			if (_anim != null)
			{
				_anim.SetBool("attacking", true);
			}
			Attacking = true;
		}

		if (Attacking && (Time.time > _attackTime + AttackDuration))
		{
			if (_anim != null)
			{
				_anim.SetBool("attacking", false);
			}
			Attacking = false;
			_enemy.CanBeKilled = true;

			// With the defaults and Delay 0, the first attack lasts from 4 s to 7 s and the next
			// begins at 11 s.
			_attackTime = Time.time + AttackInterval;
		}
	}
}
