/*
 * Builds scene 0 in order: timer and music managers, then a screen-sized canvas holding the start
 * screen with its buttons, options menu and title camera, followed by the map screen and a screen
 * fader. The level loader is built before the map so that the map can share the start screen's
 * loader, and the start screen and map are linked both ways. The loader is a separate root canvas,
 * and the options menu, loader and fader are all built inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using static GooPlayer.Scenes;

namespace GooPlayer
{
	// Scene 0 "main": the start screen with its buttons, options menu and fader, the services (timers,
	// music themes), the level loader with its tips, and the map screen (MainScene.Map.cs), inactive.
	public static partial class MainScene
	{
		public static void Build()
		{
			new GameObject("TimerManager").AddComponent<SFTimerManager>();
			SFMusicThemeManager music = new GameObject("MusicThemeManager", typeof(AudioSource)).AddComponent<SFMusicThemeManager>();
			// Two themes, each a 60 s clip made by Clip.
			music.Themes = new[] { Clip("StartTheme"), Clip("MapTheme") };

			RectTransform canvas = Ui("Canvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
			canvas.gameObject.AddComponent<Canvas>();

			SFStartScreen start = Ui("StartScreen", canvas, 0, 0, Screen.width, Screen.height).gameObject.AddComponent<SFStartScreen>();
			start.PlayButton = TheButton("PlayButton", start.transform, 0, 120);
			start.EditorButton = TheButton("EditorButton", start.transform, 0, 40);
			start.OptionsButton = TheButton("OptionsButton", start.transform, 0, -40);
			start.ExitButton = TheButton("ExitButton", start.transform, 0, -120);
			// Of the four buttons, only the options button gets a click listener here, wired to
			// the start screen's handler.
			start.OptionsButton.GetComponent<Button>().onClick.AddListener(start.OnOptionsMenuButtonClicked);
			start.OptionsMenu = BuildOptionsMenu(canvas);
			start.GooLevelLoader = BuildLevelLoader();
			GameObject titleCamera = new GameObject("TitleCamera", typeof(Camera), typeof(SFTitleCamera));
			// worldPositionStays false puts the camera at zero local offset under the start
			// screen.
			titleCamera.transform.SetParent(start.transform, false);

			SFMapScreen map = BuildMapScreen(canvas);
			start.MapScreen = map;
			map.StartScreen = start;
			// The map shares the loader built above, so BuildLevelLoader must run before this
			// point.
			map.GooLevelLoader = start.GooLevelLoader;

			// Built last under the canvas, the fader is the last sibling and so draws over the
			// other screens; it starts as fully transparent black and inactive.
			RectTransform fader = Ui("ScreenFader", canvas, 0, 0, Screen.width, Screen.height);
			fader.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0);
			start.ScreenFader = fader.gameObject.AddComponent<SFScreenFader>();
			fader.gameObject.SetActive(false);
		}

		// Options: a list of settings that scrolls by drag; a tap expands one item (its Animator's IsExpanded).
		static GameObject BuildOptionsMenu(Transform canvas)
		{
			RectTransform menu = Ui("OptionsMenu", canvas, 0, 0, 600, 400);
			menu.gameObject.AddComponent<Image>();
			RectTransform list = Ui("OptionsList", menu, 0, 0, 500, 200);
			list.gameObject.AddComponent<Image>();
			SFList options = list.gameObject.AddComponent<SFList>();
			string[] names = { "Music", "Sound", "Controls", "Credits" };
			options.Items = new RectTransform[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				RectTransform item = Ui(names[i] + "Option", list, 0, 0, 480, 60);
				// Each item is anchored and pivoted at its top centre.
				item.anchorMin = item.anchorMax = item.pivot = new Vector2(0.5f, 1);
				item.gameObject.AddComponent<Image>();
				item.gameObject.AddComponent<Animator>();
				Txt(names[i] + "Label", item, 0, 0, names[i]);
				options.Items[i] = item;
			}
			// The close button's handler only hides the menu.
			Btn("OptionsCloseButton", menu, 260, 170, () => menu.gameObject.SetActive(false), 60, 40);
			menu.gameObject.SetActive(false);
			return menu.gameObject;
		}

		// The loading screen: its own canvas that stays across loads. Its animation's events start the
		// load once shown (IsVisible on) and finish it once hidden (IsVisible off).
		static SFGooLevelLoader BuildLevelLoader()
		{
			RectTransform root = Ui("GooLevelLoader", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
			root.gameObject.AddComponent<Canvas>();
			root.gameObject.AddComponent<Image>().color = Color.black;
			Animator animator = root.gameObject.AddComponent<Animator>();
			animator.HostAddEvent("IsVisible=true", 0.5f, "OnStartLoading");
			animator.HostAddEvent("IsVisible=false", 0.5f, "OnLoadCompletedAnimationFinished");
			SFGooLevelLoader loader = root.gameObject.AddComponent<SFGooLevelLoader>();
			loader.FillImage = Ui("FillImage", root, 0, -200, 400, 20).gameObject.AddComponent<Image>();
			loader.FillImage.type = Image.Type.Filled;
			loader.LampImage = Ui("LampImage", root, 0, 0, 100, 100).gameObject.AddComponent<Image>();
			loader.PatchImage = Ui("PatchImage", root, 0, 0, 300, 300).gameObject.AddComponent<Image>();
			// Three 4 × 4 patch sprites, each pivoted at its centre.
			loader.RandomPatches = new[] { Patch(), Patch(), Patch() };
			SFTipsManager tips = Ui("TipText", root, 0, 250, 800, 60).gameObject.AddComponent<SFTipsManager>();
			// The tip Text sits on the same object as SFTipsManager.
			tips.Tip = tips.gameObject.AddComponent<Text>();
			tips.Tips = new[]
			{
				"Tip: collect every blob of a level to unlock its survival mode.",
				"Tip: crystals buy ability upgrades on the power-ups wheel.",
				"Tip: beat the time trial to earn the level's energy crystal."
			};
			root.gameObject.SetActive(false);
			return loader;
		}

		static SFTheButton TheButton(string name, Transform parent, float x, float y)
		{
			GameObject go = Ui(name, parent, x, y, 80, 60).gameObject;
			go.AddComponent<Image>();
			go.AddComponent<Button>();
			return go.AddComponent<SFTheButton>();
		}

		/// <summary>
		/// 44100 × 60 samples at 44100 Hz in one channel gives a 60 s clip.
		/// </summary>
		static AudioClip Clip(string name) { return AudioClip.Create(name, 44100 * 60, 1, 44100, false); }

		static Sprite Patch() { return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); }
	}
}
