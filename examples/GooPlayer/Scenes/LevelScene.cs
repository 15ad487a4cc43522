/*
 * Builds a playable level at run time. Build clones the goo root made by BuildGameRoot, adds a
 * level object with a floor and a HUD from BuildHud, and then fills the level with the parts its
 * index picks. Objects placed through Go are parented first and then given a world position, so
 * every coordinate passed here is a world coordinate, not an offset from the parent. Box and
 * Trigger<T> add sized colliders, Ui adds components after Scenes.Ui, and Prefab passes objects to
 * EngineHost.MakePrefab. Animator events are added with HostAddEvent before the trigger or
 * parameter that starts their clips.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static GooPlayer.Scenes;

namespace GooPlayer
{
	// Levels 1..4 (4: boss 1; boss 2 in survival mode or as level 5): the game root, the HUD and the level's parts.
	public static class LevelScene
	{
		public static void Build(int index)
		{
			GameObject root = UnityEngine.Object.Instantiate(BuildGameRoot());
			// Instantiate names the clone with a "(Clone)" suffix; this gives it the plain name
			// back.
			root.name = "GooGame";
			// The level object takes its name from the index as passed, before the survival remap
			// below, so boss 2 in survival mode still sits under "Level4".
			Transform level = Go("Level" + index, null, 0, 0, typeof(SFLevelInfo)).transform;
			// The floor spans x −15 to 95 and y −1 to 0, so its top is at y 0. A part whose centre
			// y is half its height rests on it, such as the 1.5-high static enemy at y 0.75.
			Box("Floor", level, 40, -0.5f, 110, 1, false);
			SFHUD hud = BuildHud();
			Go("LevelTitle", hud.transform, 640, 500, typeof(SFLevelTitle)).GetComponent<SFLevelTitle>().TitleText = Txt("LevelTitleText", hud.transform, 0, 140);
			// Survival play of level 4 switches to boss 2 (index 5). The title and HUD are already
			// built at this point, so only the level's parts change. An index of 5 passed in
			// directly also reaches Boss2 through the final else.
			if (index == 4 && SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
				index = 5;
			if (index <= 2)
			{
				// Levels 1 and 2 share one layout scaled by index. Level 1 spaces its ten orbs 2
				// apart (x 3 to 21), with checkpoint 25, end 40 and camera point 35. Level 2
				// spaces them 1.2 apart (x 3 to 13.8), with 12, 18 and 16.
				GameObject orbs = Go("Orbs", level, 0, 0, typeof(SFModeSelector));
				// The selector sits on the orbs' parent, so SpawnInTimeTrial governs the whole
				// group at once.
				orbs.GetComponent<SFModeSelector>().SpawnInTimeTrial = false;
				for (int i = 0; i < 10; i++)
					Orb(orbs.transform, 3 + i * (index == 1 ? 2 : 1.2f), 0.7f);
				Trigger<SFCheckPoint>("CheckPoint", level, index == 1 ? 25 : 12, 1.5f, 1, 3);
				Trigger<SFLevelEnd>("LevelEnd", level, index == 1 ? 40 : 18, 2, 1, 4);
				CameraPoint(level, index == 1 ? 35 : 16);
				if (index == 1)
				{
					// Only level 1 gets these two spike traps, at x 30 and 33, between its
					// checkpoint and its end; the second one carries its own selector with
					// SpawnInNormalNode off.
					Trigger<SFTrap>("Spikes", level, 30, 0.25f, 1, 0.5f);
					Trigger<SFTrap>("HardSpikes", level, 33, 0.25f, 1, 0.5f).gameObject.AddComponent<SFModeSelector>().SpawnInNormalNode = false;
				}
			}
			else if (index == 3)
				Hazards(level);
			else if (index == 4)
				Boss1(level);
			else
				Boss2(level);
		}

		// The goo (balls on layer 8 with tentacles, glow) and the following camera; a prefab, out of the scene. The balls take
		// the goo's own gravity (SFGoo.Gravity), not the engine's.
		public static GameObject BuildGameRoot()
		{
			// The root stays inactive while its children are built, so Unity runs no Awake or
			// OnEnable on the new components until the SetActive(true) at the end, after every
			// reference below is wired.
			GameObject root = new GameObject("GooGame");
			root.SetActive(false);
			GameObject goo = Go("Goo", root.transform, 0, 0, typeof(SFGoo), typeof(SkinnedMeshRenderer));
			for (int i = 0; i < 4; i++)
			{
				// The balls form a 2×2 square. i % 2 − 0.5 gives x −0.5 or 0.5; balls 0 and 1 make
				// the lower row at y 0.5, and balls 2 and 3 the upper row at y 1.
				GameObject ball = Go("Ball" + i, goo.transform, i % 2 - 0.5f, i < 2 ? 0.5f : 1f, typeof(Rigidbody2D), typeof(CircleCollider2D));
				ball.layer = 8;
				ball.GetComponent<Rigidbody2D>().gravityScale = 0;
				// Only the two lower balls get a tentacle, at x −0.5 or 0.5 and y 0.1, just under
				// its ball.
				if (i >= 2)
					continue;
				GameObject leg = Go("Tentacle" + i, ball.transform, i - 0.5f, 0.1f, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(ParticleSystem), typeof(MeshRenderer), typeof(SFTentacle));
				leg.layer = 15;
				leg.GetComponent<Rigidbody2D>().isKinematic = true;
				leg.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
				SFTentacle tentacle = leg.GetComponent<SFTentacle>();
				tentacle.parts = leg.GetComponent<ParticleSystem>();
				tentacle.LegMaterial1 = new Material((Shader)null) { name = "LegMaterial1" };
				tentacle.LegMaterial2 = new Material((Shader)null) { name = "LegMaterial2" };
			}
			// includeInactive must be true because the root is still inactive. The search finds
			// only the four balls, since tentacles carry box colliders; they come in hierarchy
			// order Ball0 to Ball3 and become the skinned mesh's bones.
			goo.GetComponent<SkinnedMeshRenderer>().bones = Array.ConvertAll(goo.GetComponentsInChildren<CircleCollider2D>(true), c => c.transform);
			SFBlobGlow glow = Go("Glow", root.transform, 0, 0.7f, typeof(SFBlobGlow)).GetComponent<SFBlobGlow>();
			// Child 0 of the goo is Ball0, the first object created under it.
			glow.CenterObject = goo.transform.GetChild(0);
			glow.GooTransform = goo.transform;
			glow.Renderer = goo.GetComponent<SkinnedMeshRenderer>();
			GameObject cam = Go("Main Camera", root.transform, 0, 1, typeof(Camera), typeof(SFCamera));
			cam.tag = "MainCamera";
			// Overrides the (0, 1, 0) that Go gave, moving the camera back to z −10 in front of
			// the z 0 plane.
			cam.transform.position = new Vector3(0, 1, -10);
			// The return value of MakePrefab is not kept; the root itself is reactivated and
			// returned, and Build clones it.
			EngineHost.MakePrefab(root);
			root.SetActive(true);
			return root;
		}

		// The HUD canvas with SFHUD's buttons, texts, hearts and boss health bar; the pause menu on its own canvas (the HUD's
		// group blocks input while paused); the end gears as its prefab.
		public static SFHUD BuildHud()
		{
			// The HUD canvas fills the screen, centred at half its width and height, with its
			// Animator and SFHUD on the same object.
			GameObject canvas = Ui("HUD", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(Canvas), typeof(CanvasGroup), typeof(Animator), typeof(SFHUD));
			SFHUD hud = canvas.GetComponent<SFHUD>();
			Transform t = canvas.transform;
			hud.anim = canvas.GetComponent<Animator>();
			// The four move buttons get no callback; SFHUD reaches them through these fields. The
			// pause and menu buttons, by contrast, are wired to SFHUD handlers here.
			hud.LeftButton = Btn("LeftButton", t, -560, -280, null, 140, 60);
			hud.RightButton = Btn("RightButton", t, -400, -280, null, 140, 60);
			hud.SmashButton = Btn("SmashButton", t, 400, -280, null, 140, 60);
			hud.JumpButton = Btn("JumpButton", t, 560, -280, null, 140, 60);
			Btn("PauseButton", t, 580, 300, hud.OnPauseButtonClicked);
			hud.JumpText = Txt("JumpText", t, 0, 240, "Jump");
			hud.CollectiblesGameObject = Ui("Collectibles", t, -540, 300, 100, 40);
			hud.CollectibleText = Txt("CollectibleText", hud.CollectiblesGameObject.transform, 0, 0, "0");
			hud.TimeText = Txt("TimeText", t, -340, 300);
			hud.TimeCountDownObject = Ui("TimeCountDown", t, 0, 300, 100, 40);
			Txt("CountDownText", hud.TimeCountDownObject.transform, 0, 0);
			// The countdown is built hidden, and no field holds its text; it is reached only as a
			// child of TimeCountDownObject.
			hud.TimeCountDownObject.SetActive(false);
			hud.HeartOn = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			hud.HeartOff = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			// There is one heart per SFHUD.MaxHealthSlots, 40 px apart from x −140 (−140, −100,
			// −60, …), along the top row at y 300.
			hud.Hearts = new Image[SFHUD.MaxHealthSlots];
			for (int i = 0; i < hud.Hearts.Length; i++)
				hud.Hearts[i] = Ui("Heart" + i, t, i * 40 - 140, 300, 32, 32, typeof(Image)).GetComponent<Image>();
			// The pause menu is a separate root canvas at a fixed (640, 360) rather than at the
			// screen centre like the HUD, and it is built hidden.
			GameObject pause = Ui("PauseMenu", null, 640, 360, 600, 400, typeof(Canvas), typeof(Animator));
			hud.PauseMenu = pause;
			hud.LevelNameText = Txt("PauseLevelName", pause.transform, 0, 160);
			hud.FinalCollectiblesText = Txt("PauseCollectibles", pause.transform, 0, 120);
			hud.FinalTimeText = Txt("PauseTime", pause.transform, 0, 80);
			hud.DeathCountText = Txt("PauseDeaths", pause.transform, 0, 40);
			Btn("ResumeButton", pause.transform, 0, -40, hud.OnResumeButtonClicked);
			Btn("PauseMainMenuButton", pause.transform, 0, -100, hud.OnMainMenuClicked);
			Btn("QuitButton", pause.transform, 0, -160, hud.OnQuitButtonClicked);
			pause.SetActive(false);
			hud.FinishMenu = Ui("FinishMenu", t, 0, 0, 600, 400);
			hud.FinishMenu.SetActive(false);
			hud.HealthBar = Ui("BossHealth", t, 0, 260, 400, 30, typeof(SFHealthBar)).GetComponent<SFHealthBar>();
			hud.HealthBar.Fill = Ui("BossHealthFill", hud.HealthBar.transform, 0, 0, 400, 30, typeof(Image)).GetComponent<Image>();
			// The Filled type makes the image draw only its fillAmount share, which is what lets
			// it act as a bar.
			hud.HealthBar.Fill.type = Image.Type.Filled;
			// The FPS text is placed at the same point as the Fps object but as its sibling, not
			// its child; SFFps reaches it through txt.
			Ui("Fps", t, 560, 260, 100, 30, typeof(SFFps)).GetComponent<SFFps>().txt = Txt("FpsText", t, 560, 260);
			// The gears are a separate root canvas passed through MakePrefab; end_level holds the
			// transform of the object it returns.
			hud.end_level = BuildEndGears().transform;
			return hud;
		}

		static GameObject BuildEndGears()
		{
			GameObject gears = Ui("EndGears", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(Canvas), typeof(SFEndlevelgears));
			SFEndlevelgears g = gears.GetComponent<SFEndlevelgears>();
			Transform t = gears.transform;
			g.Gears = new Image[3];
			string[] names = { "GearNormal", "GearHard", "GearTime" };
			// The three gear images sit at x −200, 0 and 200, in the order normal, hard, time. The
			// retry, next and main-menu buttons sit below them at the same x values.
			for (int i = 0; i < 3; i++)
				g.Gears[i] = Ui(names[i], t, i * 200 - 200, 60, 160, 160, typeof(Image)).GetComponent<Image>();
			g.ResultText = Txt("EndResult", t, 0, -60);
			g.RetryButton = GearButton("RetryButton", t, -200, "Retry");
			g.NextButton = GearButton("NextButton", t, 0, "Next");
			g.MainMenuButton = GearButton("MainMenuButton", t, 200, "Main menu");
			return EngineHost.MakePrefab(gears);
		}

		static SFTheButton GearButton(string name, Transform t, float x, string label)
		{
			// Each button is 160 × 60 at y −210, below the result text at −60, with its label as a
			// child.
			GameObject b = Ui(name, t, x, -210, 160, 60, typeof(Image), typeof(SFTheButton));
			Txt(name + "Label", b.transform, 0, 0, label);
			return b.GetComponent<SFTheButton>();
		}

		// Level 3: the hazards, in a row along the floor.
		static void Hazards(Transform level)
		{
			// Ten orbs run along the floor from x 8 to 59, all before the level end at 62.
			foreach (float x in new float[] { 8, 13, 17, 23, 28, 36, 40, 45, 50, 59 })
				Orb(level, x, 0.5f);
			SFSpring spring = Trigger<SFSpring>("Spring", level, 5, 0.25f, 1, 0.5f);
			spring.anim = spring.gameObject.AddComponent<Animator>();
			// The acid sits at (10, 5) and its end point at world (10, 1), four units straight
			// below. Its trigger collider starts disabled.
			SFAcid acid = Go("Acid", level, 10, 5, typeof(SFAcid), typeof(SFTrap), typeof(LineRenderer), typeof(ParticleSystem), typeof(BoxCollider2D)).GetComponent<SFAcid>();
			acid.lineren = acid.GetComponent<LineRenderer>();
			acid.end = Go("AcidEnd", acid.transform, 10, 1, null).transform;
			acid.parts = acid.GetComponent<ParticleSystem>();
			acid.col = acid.GetComponent<BoxCollider2D>();
			acid.col.isTrigger = true;
			acid.col.enabled = false;
			acid.interval = 2;
			// The first beam runs on its own intervals {2, 1}. The second gets none and is instead
			// linked to the button at x 19 through the Animator set as the button's Target.
			Beam(level, "Beam", 15, new float[] { 2, 1 });
			GameObject switchedBeam = Beam(level, "SwitchedBeam", 21, new float[0]);
			SFButtonTrigger button = Trigger<SFButtonTrigger>("BeamButton", level, 19, 0.1f, 1, 0.2f);
			button.Target = switchedBeam.AddComponent<Animator>();
			switchedBeam.AddComponent<SFButtonTriggerTarget>();
			button.AutoReset = button.AutoResetTarget = true;
			button.AutoResetTime = 5;
			Trigger<SFTrap>("Spikes", level, 26, 0.25f, 1, 0.5f);
			GameObject statue = Box("StaticEnemy", level, 30, 0.75f, 1, 1.5f, false).gameObject;
			statue.AddComponent<SFEnemy>();
			statue.AddComponent<Animator>();
			statue.AddComponent<SFStaticEnemy>();
			Box("Crawler", level, 34, 0.3f, 1, 0.6f, false).gameObject.AddComponent<SFEnemy>().gameObject.AddComponent<SFCrawler>().Range = 1.5f;
			Trigger<SFCheckPoint>("CheckPoint", level, 38, 1.5f, 1, 3);
			// The fuse event is added before SetTrigger starts the clip, so Explode is called at
			// time 12 of the fuse clip.
			SFBomb bomb = Go("Bomb", level, 42, 0.5f, typeof(Animator), typeof(SFBomb)).GetComponent<SFBomb>();
			bomb.ExplosionRadius = 3;
			bomb.InjureEnemies = true;
			bomb.explosion = Prefab(new GameObject("Explosion", typeof(ParticleSystem))).transform;
			Animator fuse = bomb.GetComponent<Animator>();
			fuse.HostAddEvent("fuse", 12, "Explode");
			fuse.SetTrigger("fuse");
			// The victim's centre (44, 2.5) is √8 ≈ 2.83 from the bomb at (42, 0.5), which is
			// inside ExplosionRadius 3, and InjureEnemies is on.
			Box("BombVictim", level, 44, 2.5f, 1, 1, true).gameObject.AddComponent<SFEnemy>();
			SFValve valve = Go("Valve", level, 48, 2, typeof(SFValve)).GetComponent<SFValve>();
			valve.ParticleSystems = new[] { Go("Steam", level, 49, 3, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			// The push box shares the steam's point (49, 3) and starts inactive; the valve holds
			// both in its lists.
			valve.GameObjects = new[] { Box("SteamPush", level, 49, 3, 1, 2, true).gameObject };
			valve.GameObjects[0].AddComponent<AreaEffector2D>().forceMagnitude = 20;
			valve.GameObjects[0].SetActive(false);
			SFSpinner spinner = Box("Spinner", level, 51, 4, 3, 0.3f, false).gameObject.AddComponent<SFSpinner>();
			spinner.rig = spinner.gameObject.AddComponent<Rigidbody2D>();
			spinner.rig.gravityScale = 0;
			SFMedussa medusa = Trigger<SFMedussa>("Medusa", level, 53, 5, 1, 1);
			medusa.gameObject.AddComponent<SFTrap>();
			medusa.rig = medusa.gameObject.AddComponent<Rigidbody2D>();
			medusa.rig.gravityScale = 0;
			medusa.range = 2;
			// These spikes are narrower (0.6) and have InjureGoo off.
			Trigger<SFTrap>("KillerSpikes", level, 56, 0.25f, 0.6f, 0.5f).InjureGoo = false;
			// The torpedo starts at x −20, left of the floor's start at −15, with velocity (10,
			// 0). Its blast is a 2 × 2 trigger trap built at the origin with no parent, then
			// passed to Prefab.
			SFTorpedo torpedo = Trigger<SFTorpedo>("Torpedo", level, -20, 1.3f, 1, 0.4f);
			torpedo.StartVelocity = new Vector2(10, 0);
			torpedo.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0;
			torpedo.ExplosionPrefab = Prefab(Trigger<SFTrap>("TorpedoBlast", null, 0, 0, 2, 2).gameObject);
			Trigger<SFLevelEnd>("LevelEnd", level, 62, 2, 1, 4);
			SFUVScroller conveyor = Go("Conveyor", level, 60, 0, typeof(SFUVScroller)).GetComponent<SFUVScroller>();
			conveyor.Materials = new[] { new Material((Shader)null) };
			conveyor.USpeed = 1;
		}

		/// <summary>
		/// The start and end points sit at (x, 4) and (x, 0). The ray trap is a 0.4-wide trigger
		/// centred at (x, 2) with height 4, so it spans the same 0 to 4 as the beam. Both line
		/// renderers get two positions, one per point, and the beam object is returned so a caller
		/// can attach more to it.
		/// </summary>
		static GameObject Beam(Transform level, string name, float x, float[] intervals)
		{
			SFBeam beam = Go(name, level, x, 0, typeof(AudioSource), typeof(SFBeam)).GetComponent<SFBeam>();
			beam.Intervals = intervals;
			beam.start_point = Go(name + "Start", beam.transform, x, 4, null).transform;
			beam.end_point = Go(name + "End", beam.transform, x, 0, null).transform;
			beam.lineren = Go(name + "Line", beam.transform, x, 0, typeof(LineRenderer)).GetComponent<LineRenderer>();
			beam.lineren2 = Go(name + "Line2", beam.transform, x, 0, typeof(LineRenderer)).GetComponent<LineRenderer>();
			beam.lineren.positionCount = beam.lineren2.positionCount = 2;
			Trigger<SFTrap>(name + "Ray", beam.transform, x, 2, 0.4f, 4);
			return beam.gameObject;
		}

		// Level 4: boss 1 between two walls, charging from one to the other; its clips' events come from the animator, as the
		// clips would send them.
		static void Boss1(Transform level)
		{
			// The walls at x −5 and 25 bound the arena; the boss starts at x 15 between them.
			Box("LeftWall", level, -5, 3, 1, 6, false);
			Box("RightWall", level, 25, 3, 1, 6, false);
			GameObject boss = Go("Boss1", level, 15, 0.8f, typeof(Animator), typeof(Rigidbody2D), typeof(SFEnemy), typeof(SFBoss1));
			Box("BossBody", boss.transform, 15, 0.8f, 2, 1.6f, false);
			SFBoss1 b = boss.GetComponent<SFBoss1>();
			b.anim = boss.GetComponent<Animator>();
			b.rig = boss.GetComponent<Rigidbody2D>();
			b.rig.gravityScale = 0;
			b.rig.fixedAngle = true;
			b.gfx = Go("BossGfx", boss.transform, 15, 0.8f, null).transform;
			// The side colliders at x 14 and 16 are the left and right edges of the 2-wide body
			// (14 to 16); only the left one starts enabled.
			b.side_colliders = new Collider2D[] { Box("BossLeftSide", boss.transform, 14, 0.8f, 0.2f, 1, false), Box("BossRightSide", boss.transform, 16, 0.8f, 0.2f, 1, false) };
			b.side_colliders[1].enabled = false;
			// Boss 1's parts on layer 9, which the project's collision matrix keeps apart from the goo's legs.
			foreach (Collider2D c in boss.GetComponentsInChildren<Collider2D>())
				c.gameObject.layer = 9;
			b.enemy_parts = Prefab(new GameObject("BossParts", typeof(ParticleSystem))).transform;
			SFEnemy enemy = boss.GetComponent<SFEnemy>();
			enemy.boss_hp = 3;
			enemy.CanBeKilledByTrap = false;
			Animator a = b.anim;
			// The intro switches the music theme at its start and calls Started at 1.5; attack
			// calls Move and sets the second theme at 1.
			a.HostAddEvent("intro", 0, "ChangeMusicTheme", AudioClip.Create("Boss1Theme", 1000, 1, 1000, false));
			a.HostAddEvent("intro", 1.5f, "Started");
			a.HostAddEvent("attack", 1, "Move");
			a.HostAddEvent("attack", 1, "ChangeMusicTheme", AudioClip.Create("Boss1Theme2", 1000, 1, 1000, false));
			// After hit_wall, exhaust and vulnerability are on from 0.5 to 4.5, a 4-unit window,
			// switched off in the reverse order, and Flip follows at 5.
			a.HostAddEvent("hit_wall", 0.5f, "SetExhaust", 1);
			a.HostAddEvent("hit_wall", 0.5f, "SetVulnerable", 1);
			a.HostAddEvent("hit_wall", 4.5f, "SetVulnerable", 0);
			a.HostAddEvent("hit_wall", 4.5f, "SetExhaust", 0);
			a.HostAddEvent("hit_wall", 5, "Flip");
			a.SetTrigger("intro");
			// A stronger spring (power 16) sits at x 10, between the left wall and the boss's
			// start.
			SFSpring spring = Trigger<SFSpring>("Spring", level, 10, 0.25f, 1, 0.5f);
			spring.anim = spring.gameObject.AddComponent<Animator>();
			spring.power = 16;
		}

		// Boss 2: a stationary shooter whose head, low in front of it, takes the goo's hits.
		static void Boss2(Transform level)
		{
			GameObject boss = Go("Boss2", level, 20, 3, typeof(Animator), typeof(SFPlaySound), typeof(SFBoss2));
			SFBoss2 b = boss.GetComponent<SFBoss2>();
			b.anim = boss.GetComponent<Animator>();
			// level_anim is an Animator added to the level object itself, not to the boss.
			b.level_anim = level.gameObject.AddComponent<Animator>();
			b.playsnd = boss.GetComponent<SFPlaySound>();
			b.playsnd.ExternalSource = new[] { boss.AddComponent<AudioSource>() };
			// The head is a 1 × 1.5 box resting on the floor at x 16, four units in front of the
			// boss at 20.
			b.notifier = Box("Boss2Head", boss.transform, 16, 0.75f, 1, 1.5f, false).gameObject.AddComponent<SFCollisionNotifier>();
			// All four bullets are built with no parent and made prefabs; only RainBullet passes
			// rotation 0 (see Bullet).
			b.bullet = Bullet("Bullet", 180);
			b.bullet2 = Bullet("RainBullet", 0);
			b.bullet3 = Bullet("MouthBullet", 180);
			b.bulletBG = Bullet("BackgroundBullet", 180);
			b.gun1 = Go("Gun1", boss.transform, 18, 4, null).transform;
			b.gun2 = Go("Gun2", boss.transform, 18, 6, null).transform;
			b.gunbg1 = Go("GunBG1", boss.transform, 22, 6, null).transform;
			b.gunbg2 = Go("GunBG2", boss.transform, 22, 8, null).transform;
			b.mouthpoint = Go("Mouth", boss.transform, 17, 2, null).transform;
			b.rubble = new[] { Prefab(Box("Rubble", null, 0, 0, 1, 1, false).gameObject).transform };
			b.hit_effect = Prefab(new GameObject("HitEffect", typeof(ParticleSystem))).transform;
			Animator a = b.anim;
			// Phase 1 calls Shoot at 1 to 6 with the arguments 1, 0, 1, 0, 1, 0 (i % 2); phase 2
			// calls Shoot2 at 1 to 5.
			for (int i = 1; i <= 6; i++)
				a.HostAddEvent("Phase=1", i, "Shoot", i % 2);
			for (int i = 1; i <= 5; i++)
				a.HostAddEvent("Phase=2", i, "Shoot2");
			// Phase 0 runs a fixed sequence: background shots at 1 and 1.5, bullet rain at 2,
			// rubble at 2.5, a shake at 3, and at 4 it sets Phase back to 1.
			a.HostAddEvent("Phase=0", 1, "ShootBG", 0);
			a.HostAddEvent("Phase=0", 1.5f, "ShootBG", 1);
			a.HostAddEvent("Phase=0", 2, "SpawnBulletRain", 3);
			a.HostAddEvent("Phase=0", 2.5f, "SpawnRubble", 2);
			a.HostAddEvent("Phase=0", 3, "Shake", 0.5f);
			a.HostAddEvent("Phase=0", 4, "Phase", 1);
			a.HostAddEvent("Cycle=2", 0, "LevelPhase", 1);
			// On death, time scale drops to 0.3 and returns to 1 at 2; Phase 3 is set at time 0.
			a.HostAddEvent("OnDeath", 0, "TimeScale", 0.3f);
			a.HostAddEvent("OnDeath", 2, "TimeScale", 1f);
			a.HostAddEvent("OnDeath", 0, "Phase", 3);
			// Phase is set only after every event is in place, so the first phase-1 clip already
			// carries them.
			a.SetInteger("Phase", 1);
		}

		static Transform Bullet(string name, float yRotation)
		{
			SFBoss2Bullet bullet = Trigger<SFBoss2Bullet>(name, null, 0, 0, 0.5f, 0.5f);
			// For 180 the bullet gets Euler(0, 180, 0), which turns its x-axis to −x. For 0 it
			// gets Euler(0, 0, −90), which turns its x-axis downward.
			bullet.transform.rotation = Quaternion.Euler(0, yRotation, yRotation == 0 ? -90 : 0);
			return Prefab(bullet.gameObject).transform;
		}

		static void Orb(Transform parent, float x, float y)
		{
			// Each orb is a 0.3-radius trigger, so it reports contact without blocking movement.
			CircleCollider2D orb = Go("Orb", parent, x, y, typeof(CircleCollider2D), typeof(SFCollectible)).GetComponent<CircleCollider2D>();
			orb.isTrigger = true;
			orb.radius = 0.3f;
		}

		static void CameraPoint(Transform level, float x)
		{
			SFCameraPoint point = Go("CameraPoint", level, x, 2, typeof(SFCameraPoint)).GetComponent<SFCameraPoint>();
			point.distance = new Vector2(4, 4);
			point.zoom_level = -2;
		}

		static GameObject Prefab(GameObject go) { return EngineHost.MakePrefab(go); }

		static GameObject Go(string name, Transform parent, float x, float y, params Type[] types)
		{
			// Callers pass a lone null for types, which C# binds as a null array rather than an
			// array holding null; ?? turns that into an empty array.
			GameObject go = new GameObject(name, types ?? new Type[0]);
			// SetParent keeps the world position, and the next line sets the world position
			// anyway, so x and y are world coordinates whatever the parent's place.
			go.transform.SetParent(parent);
			go.transform.position = new Vector3(x, y, 0);
			return go;
		}

		static BoxCollider2D Box(string name, Transform parent, float x, float y, float w, float h, bool trigger)
		{
			BoxCollider2D box = Go(name, parent, x, y, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
			box.size = new Vector2(w, h);
			box.isTrigger = trigger;
			return box;
		}

		static T Trigger<T>(string name, Transform parent, float x, float y, float w, float h) where T : Component
		{
			// The box is always a trigger, and T is added to that same object and returned.
			return Box(name, parent, x, y, w, h, true).gameObject.AddComponent<T>();
		}

		static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
		{
			// Scenes.Ui builds and places the rect; the given types are then added in order.
			GameObject go = Scenes.Ui(name, parent, x, y, w, h).gameObject;
			foreach (Type type in types)
				go.AddComponent(type);
			return go;
		}
	}
}
