using UnityEngine;
using UnityEngine.Events;
using Soomla.Levelup;
using UnityEngine.UI;

public class SFHUD : MonoBehaviour {
	[HideInInspector]
	public static int InitialHealthSlots = 3;
	[HideInInspector]
	public static int MaxHealthSlots = 6;
	[HideInInspector]
	public static int CurrentMaxHealthSlots = 3;

	[HideInInspector]
	public SFButtonHandler ButtonHandler = new SFButtonHandler();
	public Button LeftButton;
	public Button RightButton;
	public Button JumpButton;
	public Button SmashButton;
	public Button CrouchButton;
	public SFVirtualPad VirtualPadRight;
	public SFVirtualPad VirtualPadLeft;
	public Text LevelNameText;

	public Text JumpText;

	public GameObject CollectiblesGameObject;
	public GameObject TimeCountDownObject;
	public Text TimeText;
	public Text CollectibleText;

	public GameObject PauseMenu;

	public GameObject FinishMenu;
	public Text FinalCollectiblesText;
	public Text DeathCountText;
	public Text FinalTimeText;

	public Font PreloadFont;

	public bool Paused;

	public Animator anim;

	[HideInInspector]
	public int collectible_text=0;
	private SFGoo goo;
	private float collect_time;
	private bool collecting=false;
	[HideInInspector]
	public bool show_hearts=false;
	[HideInInspector]
	public float hearts_time;
	public Image[] Hearts;
	public Sprite HeartOff;
	public Sprite HeartOn;
	public Transform end_level;

	public SFHealthBar HealthBar;
	private bool _healthBarWasActive = false;

	private bool _runOutOfTime = false;

	private bool PauseMenuAnimationIsPlaying = false;

	private Button[] buttons;
	private bool _finished = false;

	void Start() {
		buttons = PauseMenu.GetComponentsInChildren<Button> ();

		Canvas canvas = GetComponent<Canvas>();

		ButtonHandler.ButtonCamera = canvas.worldCamera;

		if (SFGooGlobals.GooPlayMode != SFGooPlayMode.Normal) {
			CollectiblesGameObject.SetActive(false);
		}

		if (SoomlaLevelUp.InitialWorld != null) {
			Level currentLevel = SoomlaLevelUp.GetLevel(SFGooGlobals.IdLevel + SFGooGlobals.LevelIndex);
			if (currentLevel != null) {
				SFDebug.Log("Starting level : " + currentLevel.Name);
				currentLevel.Start();
				Mission timeTrialMission = SoomlaLevelUp.GetMission(SFGooGlobals.IdTimeTrialMission + SFGooGlobals.LevelIndex);
				SFDebug.Log("hudcanvas start get time trial mission. mission=" + timeTrialMission);
				if (timeTrialMission != null) {
					RecordGate trialgate = (RecordGate)timeTrialMission.Gate;
					SFGooGlobals.TimeTrialTime = (float)trialgate.DesiredRecord;
					SFDebug.Log("hucanvas start timetrialtime=" + SFGooGlobals.TimeTrialTime);
				}
			}
		}

		ButtonHandler.Buttons = new Button[] { LeftButton, RightButton, JumpButton, SmashButton };
		ButtonHandler.SetupButtons();
		ButtonHandler.SetMapping(LeftButton, new KeyCode[] { KeyCode.A },
									true, true, false, true);
		ButtonHandler.SetMapping(RightButton, new KeyCode[] { KeyCode.D },
									true, true, true, false);
		ButtonHandler.SetMapping(JumpButton, new KeyCode[] { KeyCode.Space, KeyCode.Joystick1Button2 },
									true, true);
		ButtonHandler.SetMapping(SmashButton, new KeyCode[] { KeyCode.C, KeyCode.Joystick1Button1 },
									true, true);

		#if !UNITY_EDITOR
		if (!Debug.isDebugBuild) {
			JumpText.gameObject.SetActive(false);
		}
		#endif

		if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal &&
			CollectiblesGameObject != null) {
			CollectiblesGameObject.SetActive(true);
		} else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial &&
			TimeCountDownObject != null) {
			TimeCountDownObject.SetActive(true);
		}
		goo = FindObjectOfType<SFGoo>();
	}

	void Update () {
		float elapsedTime = Time.time - SFGooGlobals.LevelStartTime;
		if (TimeCountDownObject != null && TimeCountDownObject.activeSelf) {
			float remainingTime = SFGooGlobals.TimeTrialTime - elapsedTime;
			if (remainingTime < 0)
			{
				if (!_runOutOfTime) {
					SFDebug.Log("hudcanvas time trial run out of time" + 
									" deltatime=" + elapsedTime + " timetrialtime=" + SFGooGlobals.TimeTrialTime);
					_runOutOfTime = true;
					ShowFinishMenu(true);
				}
				remainingTime = 0.0f;
			}
			var text = TimeCountDownObject.GetComponentInChildren<Text>();
			text.text = SFGooGlobals.FormatTime(remainingTime);
		}
		TimeText.text = "" + (int)elapsedTime;

		if (goo.CollectibleCount > collectible_text) {
			if (!collecting) {
				anim.SetTrigger("collectible");
				collecting = true;
			}
			anim.SetTrigger("collectible_collect");
			collect_time = Time.time;
			collectible_text = goo.CollectibleCount;
			int requiredCollectibles = (int)(goo.TotalCollectibleCount * 0.8f);
			CollectibleText.text = goo.CollectibleCount + "/" + requiredCollectibles;
		}

		if (collecting && collect_time < Time.time - 5) {
			anim.SetTrigger("collectible_end");
			collecting = false;
		}

		if (show_hearts && hearts_time < Time.time - 5) {
			anim.SetTrigger("hearts_end");
			show_hearts = false;
		}
	}

	public void OnPauseButtonClicked() {
		if (PauseMenuAnimationIsPlaying) {
			return;
		}
		PauseMenuAnimationIsPlaying = true;

		Paused = true;

		UpdateHealthBarActiveState(false);

		CanvasGroup group = GetComponent<CanvasGroup>();
		group.interactable = false;
		group.blocksRaycasts = false;

		FinalCollectiblesText.text = goo.CollectibleCount + "/" + goo.TotalCollectibleCount;

		float elapsedTime = Time.time - SFGooGlobals.LevelStartTime;
		FinalTimeText.text = SFGooGlobals.FormatTime(elapsedTime);

		if (SoomlaLevelUp.InitialWorld != null) {
			Level currentLevel = SoomlaLevelUp.GetLevel(SFGooGlobals.IdLevel + SFGooGlobals.LevelIndex);
			if (currentLevel != null) {
				LevelNameText.text = currentLevel.Name;
			}
		}


		DeathCountText.text = "" + SFGooGlobals.DeathCount;

		show_hearts = true;
		hearts_time = Time.time;
		anim.SetTrigger("hearts");

		SFTimerManager.GetInstance().AddAnimator(1, 0, 0.4f, 
			val => {
				Time.timeScale = val;
			}, false, 0, "default", true, () => {
				PauseMenuAnimationIsPlaying = false;
			});

		PauseMenu.SetActive(true);
		SFTimerManager.GetInstance().AddTimer(0.2f, () => {
			Animator anim = PauseMenu.GetComponent<Animator>();
			anim.SetBool("IsVisible", true);
		});

		SFSingleton<SFMusicThemeManager>.Instance.LowerVolume();
		SFEventDelegator.Broadcast<bool>(SFEventType.ChangePause, true);
	}

	public void OnPauseMenuAnimationFinished() {
		PauseMenuAnimationIsPlaying = false;
	}

	public void OnResumeButtonClicked() {
		if (PauseMenuAnimationIsPlaying) {
			return;
		}
		PauseMenuAnimationIsPlaying = true;

		UpdateHealthBarActiveState(true);
		
		CanvasGroup group = GetComponent<CanvasGroup>();
		group.interactable = true;
		group.blocksRaycasts = true;

		Animator anim = PauseMenu.GetComponent<Animator>();
		anim.SetBool("IsVisible", false);

		SFTimerManager.GetInstance().AddTimer(1.0f, () => {
			PauseMenu.SetActive(false);
			Paused=false;
			this.anim.SetTrigger("hearts_end");
			show_hearts = false;
			PauseMenuAnimationIsPlaying = false;
		});

		SFTimerManager.GetInstance().AddAnimator(0, 1, 0.3f, 
			val => {
				Time.timeScale = val;
			}, false, 0, "default");

		SFDebug.Log("OnResumeButtonclicked");
		SFSingleton<SFMusicThemeManager>.Instance.RaiseVolume();
		SFEventDelegator.Broadcast<bool>(SFEventType.ChangePause, false);
	}

	public void OnMainMenuClicked() {
		if (SFGooGlobals.GooEditor) {
			SFGooEditor theEditor = FindObjectOfType<SFGooEditor>();
			if (theEditor != null)
			{
				theEditor.OnEndLevelExitButtonClicked();
			}
			return;
		}
		SFCheckPoint.ClearCheckPoints();
		Time.timeScale = 1;
		if (SoomlaLevelUp.InitialWorld != null) {
			Level currentLevel = SoomlaLevelUp.GetLevel(SFGooGlobals.IdLevel + SFGooGlobals.LevelIndex);
			if (currentLevel.State == Level.LevelState.Running || 
				currentLevel.State == Level.LevelState.Paused) {
				currentLevel.End(false); //clean it up
			}
		}
		SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
		SFGooGlobals.ShowMapScreen = true;
		if (SFGooLevelLoader.GetInstance() != null) {
			SFGooLevelLoader.GetInstance().LoadLevel("main");
		} else {
			Application.LoadLevel("main");
		}
	}

	public void OnQuitButtonClicked() {
		Time.timeScale = 1;
		Application.Quit();
	}

	public void ShowFinishMenu(bool runOutOfTime = false, UnityAction animFinishedAction = null) {
		if (_finished) {
			return;
		}
		_finished = true;
		SFCheckPoint.ClearCheckPoints();
		if (SFGooGlobals.GooEditor) {
			SFGooEditor theEditor = FindObjectOfType<SFGooEditor>();
			theEditor.NotifyLevelFinished();
			return;
		}

		bool hasSurvival = false;
		bool hasTimeTrial = false;
		bool alreadyCompleted = false;
		if (SoomlaLevelUp.InitialWorld != null) {
			Level currentLevel = SoomlaLevelUp.GetLevel(SFGooGlobals.IdLevel + SFGooGlobals.LevelIndex);
			alreadyCompleted = true;
			foreach(Mission mission in currentLevel.Missions)
			{
				if (!mission.IsCompleted())
				{
					alreadyCompleted = false;
				}
			}

			Score normalscore = SoomlaLevelUp.GetScore(SFGooGlobals.IdCollectibleScore + SFGooGlobals.LevelIndex);
			Score survivalscore = SoomlaLevelUp.GetScore(SFGooGlobals.IdSurvivalScore + SFGooGlobals.LevelIndex);
			Score timetrialscore = SoomlaLevelUp.GetScore(SFGooGlobals.IdTimeTrialScore + SFGooGlobals.LevelIndex);

			normalscore.SetTempScore(0);
			if (survivalscore != null)
			{
				survivalscore.SetTempScore(1000.0);
				hasSurvival = true;
			}
			if (timetrialscore != null)
			{
				timetrialscore.SetTempScore(100000.0);
				hasTimeTrial = true;
			}
			if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
			{
				int requiredCollectibles = 80*goo.TotalCollectibleCount/100;
				if (SFGooGlobals.LevelIndex == 1 && goo.CollectibleCount < requiredCollectibles)
				{
					goo.CollectibleCount = requiredCollectibles;
				}
				if (animFinishedAction != null)
				{
					normalscore.SetTempScore(goo.Flawless ? 100 : 0);
				}
				else
				{
					// 80 percent of fewer than two orbs is none, so such a level scores in full.
					int percentage = requiredCollectibles == 0 ? 100 : (100*goo.CollectibleCount)/requiredCollectibles;
					normalscore.SetTempScore(percentage);
				}
			}
			else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
			{
				survivalscore.SetTempScore(0);
			}
			else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
			{
				if (!runOutOfTime)
				{
					float elapsedTime = Time.time - SFGooGlobals.LevelStartTime;
					timetrialscore.SetTempScore(elapsedTime);
				}
			}
			Level level = SoomlaLevelUp.GetLevel(SFGooGlobals.IdLevel + SFGooGlobals.LevelIndex);
			level.End(true);
			// Completing the level's last open mission wins its crystal; the map glows once for it.
			SFGooGlobals.GainedCrystal |= !alreadyCompleted && currentLevel.Missions.TrueForAll(m => m.IsCompleted());
		}

		gameObject.SetActive(false);
		goo.HasInput = false;
		if (SFGooGlobals.GooPlayMode != SFGooPlayMode.TimeTrial && animFinishedAction == null)
		{
			goo.PushGoo = true;
		}
		else
		{
			goo.PushGoo = false;
		}

		SFTimerManager.GetInstance().AddTimer(1, () => {
			Instantiate(end_level, Vector3.zero, Quaternion.identity);

			SFTimerManager.GetInstance().AddTimer(0.01f, () => {
				//HACK: 
				//End_2_2 and End00_2_2 delay a few frames before loading the script, so we have to wait a bit
				if (this == null)
				{
					return;
				}

				SFEndlevelgears gears = FindObjectOfType<SFEndlevelgears>();
				gears.RetryButton.OnClickAction = OnRetryButtonClicked;
				gears.NextButton.OnClickAction = OnContinueButtonClicked;
				gears.MainMenuButton.OnClickAction = OnMainMenuClicked;
				gears.hard_mode = hasSurvival || animFinishedAction != null;
				gears.time_trial = hasTimeTrial;
				gears.current_gear=0;
				gears.ShowButtonsAction = animFinishedAction;

				if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal) {
					if (animFinishedAction == null) {
						gears.current_gear = 0;
						gears.max_collectibles = 80*goo.TotalCollectibleCount/100;
						gears.collected_collectibles = goo.CollectibleCount;
					} else {
						gears.current_gear = 0;
						gears.normal_mode = false;
						gears.hard_mode = true;
						gears.time_trial = false;
						gears.max_collectibles = 1;
						gears.collected_collectibles = goo.Flawless ? 1 : 0;
					}

				} else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival) {
					gears.current_gear = 1;
					gears.max_collectibles = 1;
					gears.collected_collectibles = 1;

				}
				else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
				{
					gears.current_gear = 2;
					gears.time_elapsed = Time.time - SFGooGlobals.LevelStartTime;
					Mission timeTrialMission = SoomlaLevelUp.GetMission(SFGooGlobals.IdTimeTrialMission + SFGooGlobals.LevelIndex);

					RecordGate trialgate = (RecordGate)timeTrialMission.Gate;
					gears.time_limit = (int)trialgate.DesiredRecord;
				}
				gears.JumpToEnd = alreadyCompleted && !runOutOfTime;
				gears.Initialize();
			});
		});
	}

	public void OnRetryButtonClicked() {
		if (SFGooGlobals.GooEditor) {
			SFGooEditor theEditor = FindObjectOfType<SFGooEditor>();
			theEditor.OnEndLevelRetryButtonClicked();
			return;
		}
		Time.timeScale = 1;

		if (SoomlaLevelUp.InitialWorld != null) {
			Level currentLevel = SoomlaLevelUp.GetLevel(SFGooGlobals.IdLevel + SFGooGlobals.LevelIndex);
			if (currentLevel.State == Level.LevelState.Running || 
				currentLevel.State == Level.LevelState.Paused) {
				currentLevel.End(false); //clean it up
			}
		}

		SFGooGlobals.DeathCount = 0;
		SFCheckPoint.ClearCheckPoints();
		if (SFGooLevelLoader.GetInstance() != null) {
			SFGooLevelLoader.GetInstance().LoadLevel("" + Application.loadedLevel, () => {
				Time.timeScale = 1;
			}, true);
		} else {
			Application.LoadLevel(Application.loadedLevel);
			SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
		}
	}

	public void OnContinueButtonClicked() {
		Time.timeScale = 1;
		SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
		SFGooGlobals.ShowMapScreen = true;
		SFGooGlobals.LevelCompleted = true;

		if (SFGooLevelLoader.GetInstance() != null) {
			SFGooLevelLoader.GetInstance().LoadLevel("main");
		} else {
			Application.LoadLevel("main");
		}
	}

	#region Boss
	void OnEnable()
	{
		SFDebug.Log("OnEnable");
		if (HealthBar == null)
		{
			return;
		}
		HealthBar.gameObject.SetActive(false);

		SFEventDelegator.MarkAsPermanent(SFEventType.SetupBossHealth);
		SFEventDelegator.MarkAsPermanent(SFEventType.BossHealthUpdated);
		SFEventDelegator.MarkAsPermanent(SFEventType.BossHealthRemove);

		SFEventDelegator.AddListener<float, Color, Color, float>(SFEventType.SetupBossHealth, OnBossEnabled);
		SFEventDelegator.AddListener<float>(SFEventType.BossHealthUpdated, OnBossHealthUpdated);
		SFEventDelegator.AddListener(SFEventType.BossHealthRemove, OnBossDisabled);
	}

	void OnDisable()
	{
		SFEventDelegator.RemoveListener<float, Color, Color, float>(SFEventType.SetupBossHealth, OnBossEnabled);
		SFEventDelegator.RemoveListener<float>(SFEventType.BossHealthUpdated, OnBossHealthUpdated);
		SFEventDelegator.RemoveListener(SFEventType.BossHealthRemove, OnBossDisabled);
	}

	void UpdateHealthBarActiveState(bool activate) {
		if (HealthBar == null)
		{
			return;
		}
		
		SFTimerManager.GetInstance().AddTimer(0.3F, () => {
			if (activate) {
				if (_healthBarWasActive) {
					HealthBar.gameObject.SetActive(true);
					_healthBarWasActive = false;
				}
			} else {
				if (HealthBar.gameObject.active) {
					HealthBar.gameObject.SetActive(false);
					_healthBarWasActive = true;
				}
			}});
	}

	void OnBossEnabled(float maxHealth, Color startColor, Color endColor, float updateDuration = -1)
	{
		if (HealthBar == null)
		{
			return;
		}
		HealthBar.gameObject.SetActive(true);
		HealthBar.SetHealth(maxHealth);
		
		if (startColor != Color.clear)
		{
			HealthBar.StartColor = startColor;
		}
		if (endColor != Color.clear)
		{
			HealthBar.EndColor = endColor;
		}
		if (updateDuration != -1)
		{
			HealthBar.UpdateDuration = updateDuration;
		}
	}
	
	void OnBossHealthUpdated(float newHealth) {
		if (HealthBar == null)
		{
			return;
		}
		HealthBar.UpdateHealth(newHealth);	
	}

	void OnBossDisabled() {
		if (HealthBar == null)
		{
			return;
		}
		HealthBar.gameObject.SetActive(false);
	}
	#endregion

}
