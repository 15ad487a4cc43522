/*
 * Builds the map screen under the main canvas. It first creates two cameras and a navigation
 * manager, then an inactive screen root whose scroll content holds four level buttons that also
 * serve as the walker's path. Mode buttons and the mission gear are templates under a hidden
 * parent. BuildPowerUpsDialog fills the ability manager's eight representations and info views
 * from four parallel arrays indexed by the SFAbilityTypes value, and five tutorials are added
 * last.
 */
using UnityEngine;
using UnityEngine.UI;
using static GooPlayer.Scenes;

namespace GooPlayer
{
	// The map screen of scene "main": four level buttons on a scrolling map, the mode and
	// gear templates, the walker, the power-ups dialog with the ability wheel, and the tutorials. The
	// caller links StartScreen and GooLevelLoader.
	public static partial class MainScene
	{
		/// <summary>
		/// These arrays are read together by index 0 to 7, each index cast to SFAbilityTypes, so
		/// every array must keep eight entries in the order of that enum's values.
		/// </summary>
		static readonly string[] AbilityNames = { "Thick Skin", "Bouncy Jump", "Quick Crawl", "Orb Magnet", "Heavy Smash", "Sticky Grip", "Regrowth", "Slow Time" };
		static readonly string[] AbilityTexts = { "Takes {0} hits before it bursts", "Jumps {0}% higher", "Crawls {0}% faster", "Pulls in blobs from {0} m away",
			"Smash breaks walls {0} m thick", "Clings to walls for {0} s", "Heals one hit every {0} s", "Slows time for {0} s" };
		static readonly Color[] AbilityColors = { new Color(0.9f, 0.3f, 0.3f), new Color(1, 0.6f, 0.2f), new Color(1, 0.9f, 0.2f), new Color(0.4f, 0.9f, 0.3f),
			new Color(0.2f, 0.8f, 0.8f), new Color(0.3f, 0.5f, 1), new Color(0.6f, 0.3f, 1), new Color(1, 0.4f, 0.8f) };
		/// <summary>
		/// A level's value is AbilityBase + AbilityStep × level. Bouncy Jump gives 10, 20, 30, 40;
		/// Regrowth, with step −5, gives 30, 25, 20.
		/// </summary>
		static readonly int[] AbilityBase = { 3, 10, 10, 2, 1, 2, 30, 2 }, AbilityStep = { 1, 10, 10, 1, 1, 2, -5, 1 };

		public static SFMapScreen BuildMapScreen(Transform canvas)
		{
			GameObject cam = new GameObject("MainCamera", typeof(Camera));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -38);
			Camera ui = new GameObject("UICamera").AddComponent<Camera>();
			ui.orthographic = true;
			// An orthographic size of half the screen height, with the camera centred at half the
			// screen size, makes one world unit equal one pixel on the screen.
			ui.orthographicSize = Screen.height / 2f;
			ui.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
			new GameObject("NavigationManager").AddComponent<SFNavigationManager>();

			RectTransform root = Ui("MapScreen", canvas, 0, 0, Screen.width, Screen.height);
			root.gameObject.SetActive(false);
			root.gameObject.AddComponent<Animator>();
			SFMapScreen map = root.gameObject.AddComponent<SFMapScreen>();
			map.MainCamera = cam.GetComponent<Camera>();

			RectTransform scroll = Ui("MapScroll", root, 0, 0, Screen.width, Screen.height);
			scroll.gameObject.AddComponent<Image>();
			scroll.gameObject.AddComponent<SFScrollRectSnapper>();
			map.ScrollRect = scroll.gameObject.AddComponent<ScrollRect>();
			// The content is twice the screen in each direction, leaving room for the spread of
			// level buttons below.
			map.ScrollRect.content = Ui("MapContent", scroll, 0, 0, Screen.width * 2, Screen.height * 2);

			string[] names = { "Incubator", "Sewer Pipes", "Acid Lab", "Boss Lair" };
			map.LevelButtons = new SFLevelButton[4];
			Transform[] path = new Transform[4];
			for (int i = 0; i < 4; i++)
			{
				// The buttons climb diagonally: x −900 + 600i and y −400 + 280i give (−900, −400),
				// (−300, −120), (300, 160) and (900, 440).
				RectTransform b = Ui("Level" + (i + 1), map.ScrollRect.content, -900 + 600 * i, -400 + 280 * i, 160, 160);
				b.gameObject.AddComponent<Image>();
				// The UnLock clip calls OnUnLockAnimationFinished at time 1.
				b.gameObject.AddComponent<Animator>().HostAddEvent("UnLock", 1f, "OnUnLockAnimationFinished");
				SFLevelButton level = b.gameObject.AddComponent<SFLevelButton>();
				level.UniqueId = level.LevelIndex = i + 1;
				level.LevelName = names[i];
				level.LevelNameText = Txt(b.name + "Name", b, 0, 100, names[i]);
				level.LockIcon = Txt(b.name + "Lock", b, 0, 0, "Locked").gameObject;
				map.LevelButtons[i] = level;
				path[i] = b;
			}
			map.LevelButtons[0].IsFirstLevel = true;
			// Only level 2 has a time trial (10 s); levels 2 and 4 have survival, and level 4 is
			// also flagged as the boss level.
			map.LevelButtons[1].HasSurvival = map.LevelButtons[1].HasTimeTrial = true;
			map.LevelButtons[1].TimeTrialSecs = 10;
			map.LevelButtons[3].IsBossLevel = map.LevelButtons[3].HasSurvival = true;

			map.Walker = Ui("MapWalker", map.ScrollRect.content, 0, 0, 60, 60).gameObject.AddComponent<SFSplineWalker>();
			// The walker's path points are the four level buttons themselves, in level order.
			map.Walker.PathPoints = path;

			RectTransform templates = Ui("MapTemplates", root, 0, 0, 0, 0);
			// The templates' parent is inactive, so the templates themselves never show; Normal
			// and Challenge share x −90.
			templates.gameObject.SetActive(false);
			map.NormalButtonTemplate = ModeTemplate("NormalMode", templates, -90, "Normal");
			map.SurvivalButtonTemplate = ModeTemplate("SurvivalMode", templates, 0, "Survival");
			map.TimeTrialButtonTemplate = ModeTemplate("TimeTrialMode", templates, 90, "Time Trial");
			map.ChallengeButtonTemplate = ModeTemplate("ChallengeMode", templates, -90, "Challenge");
			map.MissionGearTemplate = Ui("MissionGear", templates, 70, 70, 30, 30).gameObject;
			map.MissionGearTemplate.AddComponent<Image>().type = Image.Type.Filled;

			map.BackButton = TheButton("MapBackButton", root, -560, 300);
			map.MapUpgradeButton = TheButton("UpgradeButton", root, 560, 300);
			map.MapUpgradeButton.gameObject.AddComponent<Animator>();
			map.MissionText = Txt("MissionText", root, 0, -300);
			RectTransform crystals = Ui("MapCrystals", root, -520, -300, 160, 60);
			map.CrystalCountText = Txt("CrystalCountText", crystals, 0, 0);
			map.StaticObjectsCanvas = Ui("MapStaticObjects", root, 0, 0, 0, 0).gameObject.AddComponent<Canvas>();

			map.UpgradeDialog = BuildPowerUpsDialog(root, ui);
			map.UpgradeDialog.ButtonsToHide = new[] { map.MapUpgradeButton };
			map.UpgradeDialog.CrystalTransform = crystals;

			// Only this first tutorial has dismissOnTap off; the next four are dismissed by a tap,
			// and the last of them is flagged IsLastTutorial.
			Tutorial("TutorialMapScreenUpgrades", root, "Spend your crystals on upgrades here", false);
			Tutorial("TutorialWelcomeUpgrades", root, "Welcome to the power-ups wheel", true);
			Tutorial("TutorialRotateWheel", root, "Drag the wheel to pick an ability", true);
			Tutorial("TutorialAbilityLevels", root, "Each ability has levels to reach", true);
			Tutorial("TutorialUseCrystal", root, "Tap the crystal to level the ability up", true).IsLastTutorial = true;
			return map;
		}

		// The dialog holds the ability manager; the wheel's slots carry each ability's representation.
		static SFPowerUpsDialog BuildPowerUpsDialog(Transform root, Camera uiCamera)
		{
			RectTransform d = Ui("PowerUpsDialog", root, 0, 0, Screen.width, Screen.height);
			d.gameObject.SetActive(false);
			d.gameObject.AddComponent<Image>();
			// The dialog, the ability manager and the background image share one object, which
			// starts inactive.
			SFPowerUpsDialog dialog = d.gameObject.AddComponent<SFPowerUpsDialog>();
			SFAbilityManager manager = d.gameObject.AddComponent<SFAbilityManager>();
			dialog.CloseButton = TheButton("PowerUpsCloseButton", d, 560, 300);

			RectTransform w = Ui("AbilityWheel", d, 0, 0, 420, 420);
			w.gameObject.AddComponent<Image>();
			SFAbilitiesWheelContainer wheel = w.gameObject.AddComponent<SFAbilitiesWheelContainer>();
			wheel.UICamera = uiCamera;
			wheel.WheelAnimator = w.gameObject.AddComponent<Animator>();
			wheel.WheelAudioSource = w.gameObject.AddComponent<AudioSource>();
			wheel.ResetAudioSource = w.gameObject.AddComponent<AudioSource>();
			// The snap sound is a 4410-sample mono clip at 44100 Hz, 0.1 s long.
			wheel.SnapSound = AudioClip.Create("Snap", 4410, 1, 44100, false);
			wheel.Speculars = new Transform[0];
			wheel.Skins = new Sprite[0];
			manager.Representations = new SFAbilityRepresentation[8];
			manager.InfoViews = new SFAbilityInfoGui[8];
			for (int i = 0; i < 8; i++)
			{
				SFAbilityTypes type = (SFAbilityTypes)i;
				// The slots sit on a circle of radius 160, 45° apart, going clockwise from the
				// right: slot 0 at (160, 0), slot 2 at (0, −160), slot 4 at (−160, 0).
				float a = -45 * i * Mathf.Deg2Rad;
				RectTransform s = Ui("Ability" + type, w, 160 * Mathf.Cos(a), 160 * Mathf.Sin(a), 80, 80);
				s.gameObject.AddComponent<Image>();
				SFAbilityGui gui = s.gameObject.AddComponent<SFAbilityGui>();
				gui.Type = type;
				gui.CircleFillImage = Ui(s.name + "Fill", s, 0, 0, 80, 80).gameObject.AddComponent<Image>();
				gui.CircleFillImage.type = Image.Type.Filled;
				// The overlay images take no raycasts, so a tap reaches the slot image beneath
				// them.
				gui.CircleFillImage.raycastTarget = false;
				gui.HandFillImage = Ui(s.name + "Hand", s, 0, 0, 40, 40).gameObject.AddComponent<Image>();
				gui.HandFillImage.raycastTarget = false;

				SFAbilityRepresentation rep = s.gameObject.AddComponent<SFAbilityRepresentation>();
				rep.Type = type;
				rep.Name = AbilityNames[i];
				rep.AbilityColor = AbilityColors[i];
				// Abilities at even indexes get 3 levels and those at odd indexes get 4 (3 + i %
				// 2).
				rep.Levels = new SFAbilityRepresentationLevel[3 + i % 2];
				for (int l = 0; l < rep.Levels.Length; l++)
				{
					int value = AbilityBase[i] + AbilityStep[i] * l;
					// LevelUpCost equals the level number, so level 0 costs 0, level 1 costs 1,
					// and so on.
					rep.Levels[l] = new SFAbilityRepresentationLevel { Description = string.Format(AbilityTexts[i], value), LevelAbilityModifier = value, LevelUpCost = l };
				}
				manager.Representations[i] = rep;

				// Each ability's info panel sits at x 420, to the right of the wheel, and is built
				// inactive.
				RectTransform v = Ui("AbilityInfo" + type, d, 420, 0, 320, 220);
				v.gameObject.SetActive(false);
				v.gameObject.AddComponent<Image>();
				SFAbilityInfoGui info = v.gameObject.AddComponent<SFAbilityInfoGui>();
				info.Type = type;
				info.UpgradeColor = rep.AbilityColor;
				info.LevelText = Txt(v.name + "Level", v, 0, 70);
				info.UpgradeDescriptionText = Txt(v.name + "Text", v, 0, 10);
				info.UpgradeButton = TheButton("Upgrade" + type, v, 0, -70);
				manager.InfoViews[i] = info;
			}
			RectTransform centre = Ui("CenterGoo", d, 0, 0, 120, 120);
			centre.gameObject.AddComponent<Image>();
			centre.gameObject.AddComponent<SFCenterGooContainer>();
			wheel.CenterGooContainer = centre;
			// The two glow images are 440 wide, slightly larger than the 420 wheel; they start
			// disabled and take no raycasts.
			wheel.Glow = Glow("WheelGlow", w);
			wheel.Glow2 = Glow("WheelGlow2", w);

			Ui("Crystal", d, 0, -280, 80, 80).gameObject.AddComponent<Image>().gameObject.AddComponent<SFCrystal>();
			wheel.AbilityNameText = Txt("AbilityName", d, 0, 300);
			wheel.AbilityDescriptionText = Txt("AbilityDescription", d, 0, 260);
			wheel.AbilityLevelUpCostText = Txt("AbilityCrystals", d, 100, -280);
			return dialog;
		}

		// A tutorial: its canvas (faded by a canvas group) with a message, a hand and, when a tap dismisses it, an arrow text.
		static SFTutorial Tutorial(string name, Transform parent, string message, bool dismissOnTap)
		{
			RectTransform t = Ui(name, parent, 0, 0, 0, 0);
			SFTutorial tutorial = t.gameObject.AddComponent<SFTutorial>();
			RectTransform c = Ui(name + "Canvas", t, 0, 200, 600, 120);
			tutorial.UiCanvas = c.gameObject.AddComponent<Canvas>();
			tutorial.UiGroup = c.gameObject.AddComponent<CanvasGroup>();
			// With blocksRaycasts off, taps pass through the tutorial canvas to the controls
			// beneath it.
			tutorial.UiGroup.blocksRaycasts = false;
			Txt(name + "Message", c, 0, 20, message);
			tutorial.HandAnimator = Ui(name + "Hand", c, 200, 0, 40, 40).gameObject.AddComponent<Animator>();
			tutorial.ArrowText = Txt(name + "Arrow", c, 0, -30, "Tap to continue");
			// One flag sets both DismissOnTap and DeactivateOnDismiss.
			tutorial.DismissOnTap = tutorial.DeactivateOnDismiss = dismissOnTap;
			return tutorial;
		}

		static GameObject ModeTemplate(string name, Transform parent, float x, string label)
		{
			GameObject go = TheButton(name, parent, x, -120).gameObject;
			Txt("Label", go.transform, 0, 0, label);
			return go;
		}

		static Image Glow(string name, Transform parent)
		{
			Image glow = Ui(name, parent, 0, 0, 440, 440).gameObject.AddComponent<Image>();
			glow.raycastTarget = false;
			glow.enabled = false;
			return glow;
		}
	}
}
