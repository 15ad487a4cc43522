/*
 * Loads scene 3 or 4 directly, or reaches level 4 through the map, and checks hazards, enemies,
 * both bosses and the ball. The goo is moved by teleporting it, objects are driven by sent
 * messages or by calling trigger callbacks directly, and state is sampled after timed waits. Load
 * sets the play mode global before the scene loads, so the scene starts in that mode. Damage is
 * measured with Hearts, which counts active hearts showing the on sprite.
 */
using System.Linq;
using GooPlayer;
using Soomla.Levelup;
using UnityEngine;
using Xunit;

namespace Goo.Tests
{
	// The hazards of level 3, the enemies, the two bosses of level 4 and the test ball.
	public class HazardTests : GameTest
	{
		/// <summary>
		/// Throws NullReferenceException when no object has that name.
		/// </summary>
		static T Named<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

		void Load(int scene, SFGooPlayMode mode = SFGooPlayMode.Normal)
		{
			_p = new Player(_dir);
			SFGooGlobals.GooPlayMode = mode;
			Application.LoadLevel(scene);
			// LoadLevel completes on the next frame, so a short wait comes before any lookup.
			Run("wait 0.1");
		}

		static SFGoo MoveGoo(float x, float y)
		{
			SFGoo goo = Find<SFGoo>();
			// Moves the root by the gap between the target and the average position, so the whole
			// goo shifts together: average (1, 0) to target (-8, 0.7) is a move of (-9, 0.7).
			goo.transform.position += new Vector3(x, y, 0) - goo.GetAveragePos();
			return goo;
		}

		// The highest the goo gets in the next second.
		float Peak()
		{
			// Ten samples 0.1 s apart; a peak between samples is missed, so the result is a lower
			// bound.
			float peak = float.MinValue;
			for (int i = 0; i < 10; i++)
			{
				Run("wait 0.1");
				peak = Mathf.Max(peak, Find<SFGoo>().GetAveragePos().y);
			}
			return peak;
		}

		/// <summary>
		/// Only active hearts showing HeartOn count, so an unhurt goo reads 3 and each hit removes
		/// one.
		/// </summary>
		static int Hearts() { SFHUD hud = Find<SFHUD>(); return hud.Hearts.Count(h => h.gameObject.activeSelf && h.sprite == hud.HeartOn); }

		[Fact]
		public void AcidAndBeamCycleTheirIntervalsWithTheirColliders()
		{
			Load(3);
			MoveGoo(-8, 0.7f);
			SFAcid acid = Find<SFAcid>();
			Collider2D ray = Named<Collider2D>("BeamRay");
			LineRenderer line = Named<LineRenderer>("BeamLine");
			// The acid and the beam run out of phase: at 1 s the acid is on and the beam off, at
			// 2.5 s the acid's particles stop and the beam fires, at 3.5 s both are off, and at
			// 4.5 s the acid is back with the beam 0.3 s later.
			Run("wait 1");
			Assert.True(acid.col.enabled && acid.parts.enableEmission);
			Assert.False(ray.enabled || line.enabled);
			Run("wait 1.5");
			Assert.False(acid.parts.enableEmission);
			Assert.True(ray.enabled && line.enabled);
			Run("wait 1");
			Assert.False(acid.col.enabled);
			Assert.False(ray.enabled || line.enabled);
			Run("wait 1");
			Assert.True(acid.col.enabled && acid.parts.enableEmission);
			Run("wait 0.3");
			Assert.True(ray.enabled);
		}

		[Fact]
		public void TheButtonTriggerHidesItsBeamUntilItResets()
		{
			Load(3);
			Collider2D ray = Named<Collider2D>("SwitchedBeamRay");
			Assert.True(ray.enabled);
			// Half a second on the button at x 19 presses it. After the goo moves off to 17.5 the
			// beam stays off and the animator's Active flag is set.
			MoveGoo(19, 0.7f);
			Run("wait 0.5");
			MoveGoo(17.5f, 0.7f);
			Assert.False(ray.enabled || Named<LineRenderer>("SwitchedBeamLine").enabled);
			Assert.True(Named<Animator>("SwitchedBeam").GetBool("Active"));
			// Five seconds later the trigger has reset and the ray is back.
			Run("wait 5");
			Assert.True(ray.enabled);
		}

		[Fact]
		public void TheBombHurtsTheGooAndKillsEnemiesInItsRadius()
		{
			Load(3);
			MoveGoo(40, 0.7f);
			SFEnemy victim = Named<SFEnemy>("BombVictim");
			// Explode is sent as a message. The goo placed at x 40 loses one heart, and the enemy
			// in range dies.
			Run("wait 0.5", "send Bomb Explode");
			Assert.Equal(2, Hearts());
			Assert.True(victim.dead);
			Assert.Null(GameObject.Find("Bomb"));
			Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		}

		[Fact]
		public void TrapsIgnoreTriggersHurtOrKillAndKillEnemies()
		{
			Load(3);
			SFGoo goo = MoveGoo(-8, 0.7f);
			Collider2D ball = goo.GetComponentInChildren<Collider2D>();
			SFTrap spikes = Named<SFTrap>("Spikes"), killer = Named<SFTrap>("KillerSpikes");
			// A trigger collider is ignored even by the killer spikes.
			ball.isTrigger = true;
			killer.OnTriggerEnter2D(ball);
			Assert.False(goo.IsDead());
			ball.isTrigger = false;
			// Enter and stay together cost only one heart: 3 becomes 2.
			spikes.OnTriggerEnter2D(ball);
			spikes.OnTriggerStay2D(ball);
			Assert.Equal(2, Hearts());
			killer.OnTriggerEnter2D(ball);
			Assert.True(goo.IsDead());

			SFEnemy crawler = Named<SFEnemy>("Crawler"), statue = Named<SFEnemy>("StaticEnemy");
			// With CanBeKilledByTrap off, the statue survives the same spikes that kill the
			// crawler.
			statue.CanBeKilledByTrap = false;
			spikes.OnTriggerEnter2D(statue.GetComponent<Collider2D>());
			spikes.OnTriggerEnter2D(crawler.GetComponent<Collider2D>());
			Assert.False(statue.dead);
			Assert.True(crawler.dead);
		}

		[Fact]
		public void TheTorpedoExplodesOnTheGooAndTheSpringLaunchesIt()
		{
			Load(3);
			// With no input, the torpedo reaches the goo within 2.3 s, leaves a TorpedoBlast and
			// takes one heart.
			Run("wait 2.3");
			Assert.Null(GameObject.Find("Torpedo"));
			Assert.NotNull(GameObject.Find("TorpedoBlast(Clone)"));
			Assert.Equal(2, Hearts());
			// Walking right onto the spring launches the goo: above 1.5 after 0.8 s of D, and
			// above 3 0.2 s later.
			Run("hold D 0.8");
			Assert.True(Find<SFGoo>().GetAveragePos().y > 1.5f);
			Run("wait 0.2");
			Assert.True(Find<SFGoo>().GetAveragePos().y > 3);
		}

		[Fact]
		public void TurningTheValveSwitchesItsObjectsAndParticles()
		{
			Load(3);
			ParticleSystem steam = Named<ParticleSystem>("Steam");
			Assert.False(steam.enableEmission);
			Assert.Null(GameObject.Find("SteamPush"));
			// Turning the valve to 90 degrees starts the steam and creates SteamPush by the next
			// check; at x 49 the push drives the goo right.
			GameObject.Find("Valve").transform.rotation = Quaternion.Euler(0, 0, 90);
			Run("wait 0.1");
			Assert.True(steam.enableEmission);
			Assert.NotNull(GameObject.Find("SteamPush"));
			MoveGoo(49, 3);
			Run("wait 0.2");
			Assert.True(Find<SFGoo>().GetAverageVelocity().x > 0.5f);
		}

		[Fact]
		public void SmashKillsKillableEnemiesAndTouchHurts()
		{
			Load(3);
			SFEnemy crawler = Named<SFEnemy>("Crawler"), statue = Named<SFEnemy>("StaticEnemy");
			// Placed above the crawler at height 2.5, the goo smashes down on it with C without
			// losing a heart.
			MoveGoo(crawler.transform.position.x, 2.5f);
			Run("key C", "wait 0.3");
			Assert.True(crawler.dead);
			Assert.Equal(3, Hearts());
			// The smash bounces the goo a jump's height: the step's push out of the crawler is not added on top.
			Assert.InRange(Peak(), 3, 5.5f);
			// The dead crawler is removed within three seconds.
			Run("wait 3");
			Assert.Null(GameObject.Find("Crawler"));
			// Landed after the bounce, the goo rests on the floor and jumps again.
			Run("key Space", "wait 0.2");
			Assert.True(Find<SFGoo>().GetAveragePos().y > 2);

			// An attacking statue cannot be smashed; trying it costs a heart instead.
			Assert.True(statue.GetComponent<SFStaticEnemy>().Attacking);
			MoveGoo(30, 3);
			Run("key C", "wait 0.3");
			Assert.False(statue.dead);
			Assert.Equal(2, Hearts());
		}

		[Fact]
		public void Boss1TakesVulnerableSmashesBreaksAndFinishes()
		{
			// Finishing levels 1 to 3 through Soomla opens level 4, whose challenge mode is the
			// boss 1 fight.
			OpenMap();
			for (int i = 1; i <= 3; i++)
				Complete(i);
			OpenMap();
			Run("click Level4", "wait 1", "click Level4ChallengeMode", "wait 3");
			SFEnemy boss = Find<SFBoss1>().GetComponent<SFEnemy>();
			SFHealthBar bar = Find<SFHealthBar>();
			Assert.Equal(1, bar.Fill.fillAmount);
			Assert.Equal("Boss1Theme", SFMusicThemeManager.Instance.GetComponent<AudioSource>().clip.name);
			// hp is the health expected after each smash, from 3 down to 0. Before every smash but
			// the first, the loop waits up to 15 s (30 × 0.5) for the vulnerable window.
			for (int hp = 3; hp >= 0; hp--)
			{
				for (int i = 0; hp < 3 && i < 30 && !boss.BossVulnerable; i++)
					Run("wait 0.5");
				// The first charge stopped at the left wall before the window opened.
				if (hp == 2)
					Assert.InRange(boss.transform.position.x, -4.5f, -2);
				MoveGoo(boss.transform.position.x, 3.5f);
				Run("key C", "wait 0.3");
				// Behind the left wall, out of the charges' way.
				MoveGoo(-8, 0.7f);
				Run("wait 0.5");
				Assert.Equal(hp, boss.boss_hp);
				if (hp > 0)
					Assert.Equal(hp / 3f, bar.Fill.fillAmount, 3);
			}
			Assert.True(boss.dead);
			Assert.Null(GameObject.Find("BossHealth"));
			// The boss theme keeps playing after the kill.
			Assert.Equal("Boss1Theme", SFMusicThemeManager.Instance.GetComponent<AudioSource>().clip.name);
			Run("wait 5");
			Assert.Equal("1/1", Text("EndResult"));
			Assert.True(SoomlaLevelUp.GetMission("CollectibleMission4").IsCompleted());
		}

		[Fact]
		public void Boss1ChargesThroughTheGoosLegsIntoTheWall()
		{
			Load(4);
			MoveGoo(0.5f, 0.7f);
			Transform boss = Find<SFBoss1>().transform;
			// The charge hits (and shakes the camera) only at the left wall.
			for (int i = 0; i < 300 && SFCamera.shake == 0; i++)
				Run("wait 0.1");
			// Up to 30 s are allowed for the first shake; the boss then has to stand between x
			// -4.5 and -2.
			Assert.InRange(boss.position.x, -4.5f, -2);
		}

		[Fact]
		public void Boss2CountsHeadHitsEveryTwoSecondsAndFinishes()
		{
			Load(4, SFGooPlayMode.Survival);
			SFBoss2 boss = Find<SFBoss2>();
			SFHealthBar bar = Find<SFHealthBar>();
			Run("wait 2");
			// Each hit is two touches of the head at x 14.7, stepping back to x 12 in between, and
			// health falls by one from 5.
			for (int hit = 1; hit <= 5; hit++)
			{
				for (int touch = 0; touch < 2; touch++)
				{
					MoveGoo(14.7f, 0.7f);
					Run("wait 0.2");
					MoveGoo(12, 0.7f);
					Run("wait 0.2");
				}
				Assert.Equal(5 - hit, boss.TEST_HEALTH);
				// With 1.3 s more, each round lasts 2.1 s (4 × 0.2 + 1.3), past the two-second gap
				// between counted hits.
				Run("wait 1.3");
				if (hit < 5)
					Assert.Equal((5 - hit) / 5f, bar.Fill.fillAmount, 3);
			}
			Assert.Null(GameObject.Find("BossHealth"));
			// A hit on the dead boss's head counts no more.
			Run("wait 1");
			MoveGoo(14.7f, 0.7f);
			Run("wait 0.2");
			MoveGoo(12, 0.7f);
			Assert.Equal(0, boss.TEST_HEALTH);
			// Bullets already in flight may remain, but none may be fired in the seven seconds
			// after death; then the end screen shows and time runs at normal speed.
			SFBoss2Bullet[] flying = Object.FindObjectsOfType<SFBoss2Bullet>();
			Run("wait 7");
			Assert.Empty(Object.FindObjectsOfType<SFBoss2Bullet>().Except(flying));
			Assert.NotNull(Find<SFEndlevelgears>());
			Assert.Equal(1, Time.timeScale);
		}

		[Fact]
		public void TheBallRollsJumpsWhenGroundedAndIsFollowed()
		{
			_p = new Player(_dir, null, "ball");
			Transform ball = GameObject.Find("Ball").transform, cam = Camera.main.transform;
			Run("hold D 1");
			Rigidbody2D rig = ball.GetComponent<Rigidbody2D>();
			Assert.InRange(rig.velocity.x, 0.1f, 3);
			// The camera follows 0.2 units behind the ball on x.
			Assert.Equal(ball.position.x - 0.2f, cam.position.x, 3);
			Run("hold A 2");
			Assert.True(rig.velocity.x < 0);
			Run("key Space");
			Assert.True(ball.position.y > 0.7f);
			// A second Space in the air adds no jump: upward speed stays below 2.
			Run("key Space");
			Assert.True(rig.velocity.y < 2);
			Run("wait 1");
			// At rest, the ball's centre sits at height 0.5, and a grounded Space jumps again.
			Assert.Equal(0.5f, ball.position.y, 2);
			Run("key Space");
			Assert.True(ball.position.y > 0.7f);
		}
	}
}
