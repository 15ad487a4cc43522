/*
 * Runs the title screen. On Start it initializes the Soomla store once, registers with the server
 * singleton, reads the stored "secondPlay" flag and wires the play, editor and exit buttons. The
 * first Play saves that flag, turns the tutorial on and loads the "intro" scene. Later Plays fade
 * from this screen to the map screen instead. When a scene loads with SFGooGlobals.ShowMapScreen
 * set, it jumps straight to the map and clears the flag, so the next load shows the title again.
 */
using UnityEngine;

public class SFStartScreen : MonoBehaviour
{
	public SFGooLevelLoader GooLevelLoader = null;
	public SFMapScreen MapScreen = null;
	public SFTheButton PlayButton = null;
	public SFTheButton EditorButton = null;
	public SFTheButton ExitButton = null;
	public SFTheButton OptionsButton = null;
	public GameObject OptionsMenu = null;
	public SFScreenFader ScreenFader = null;
	public Material LogoParticlesMat = null;
	public float LogoPartsAlpha = 1f;

	/// <summary>
	/// Stays false when the stored value is missing or is not a boolean, because bool.TryParse
	/// writes false when it fails.
	/// </summary>
	bool _secondPlay = false;

	void OnLevelWasLoaded()
	{
		// Theme 1 goes with the map screen and theme 0 with the title, matching the branch below.
		SFMusicThemeManager.Instance.StartPlaying(SFGooGlobals.ShowMapScreen ? 1 : 0, null);
		if (SFGooGlobals.ShowMapScreen)
		{
			SFGooGlobals.ShowMapScreen = false;
			gameObject.SetActive(false);
			MapScreen.gameObject.SetActive(true);
		}
	}

	void Start()
	{
		// The store is handed its assets once per game.
		if (!Soomla.Store.SoomlaStore.Initialized)
			Soomla.Store.SoomlaStore.Initialize(new SFStoreAssets());
		SFCyvaFenServer.GetInstance ().GameId = "YOUR_GAME_ID";
		SFCyvaFenServer.GetInstance ().GameKey = "YOUR_GAME_KEY";
		SFCyvaFenServer.GetInstance ().SendRegistrationRequest ();

		string secondPlay = Soomla.KeyValueStorage.GetValue("secondPlay");
		bool.TryParse (secondPlay, out _secondPlay);

		PlayButton.OnClickAction = OnPlayButtonClicked;
		EditorButton.OnClickAction = OnEditorButtonClicked;
		ExitButton.OnClickAction = OnExitButtonClicked;
	}

	public void OnExitButtonClicked()
	{
		Application.Quit();
	}

	public void OnPlayButtonClicked()
	{
		// The fader object is enabled only when no fader instance exists yet, so FadeOut can later
		// reach one through GetInstance.
		if (SFScreenFader.GetInstance() == null)
			ScreenFader.gameObject.SetActive(true);

		if (_secondPlay)
		{
			SFTimerManager.GetInstance().AddTimer (0.1f, FadeOut);
			SFMusicThemeManager.Instance.StartPlaying (1, null);
		} 
		else
		{

			// Enabling this screen's loader only when no instance exists keeps a single loader;
			// otherwise the copy attached here is destroyed.
			if (SFGooLevelLoader.GetInstance() == null)
				GooLevelLoader.gameObject.SetActive(true);
			else
				Destroy(GooLevelLoader);
			Soomla.KeyValueStorage.SetValue("secondPlay", bool.TrueString);
			SFGooGlobals.ActivateTutorial = true;
			MapScreen.SetupSoomlaWorld();
			Application.LoadLevel("intro");
		}
	}

	void OnEditorButtonClicked()
	{
		if (SFGooLevelLoader.GetInstance() == null)
			GooLevelLoader.gameObject.SetActive(true);
		else
			Destroy(GooLevelLoader);
		// The short delay gives the loader enabled just above a chance to become the instance
		// before LoadLevel is called on it.
		SFTimerManager.GetInstance().AddTimer(0.05f, () => SFGooLevelLoader.GetInstance().LoadLevel("editor", null, false));
	}

	public void FadeOut()
	{
		SFScreenFader.GetInstance().FadeOut (0.2f, () => {
			gameObject.SetActive(false);
			MapScreen.gameObject.SetActive(true);
			SFScreenFader.GetInstance().FadeIn(3.5f, () => {});	
		});

	}

	public void Update() 
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
			OnExitButtonClicked();
	}

	public void OnOptionsMenuButtonClicked()
	{
		OptionsMenu.SetActive(true);
	}

}
