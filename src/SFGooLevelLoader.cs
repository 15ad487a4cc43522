/*
 * Runs a loading screen that persists across scene loads. LoadLevel stores the target scene and
 * completion actions, then shows the screen through the animator's IsVisible flag. OnStartLoading
 * and OnLoadCompletedAnimationFinished are called from outside this class. The first starts the
 * asynchronous load, which reports progress to the fill image and then hides the screen. The
 * second runs the queued actions, starts the level clock and deactivates the object after a short
 * delay. With waitForGoo set, hiding waits for GooFinishedLoading.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Common.Source;

public class SFGooLevelLoader : MonoBehaviour
{
	private static SFGooLevelLoader _instance = null;

	public Image FillImage = null;
	public Image LampImage = null;
	public Image PatchImage = null;
	private Animator _animator = null;
	private string _levelToLoad = "";
	public bool Loading = false;
	private UnityAction _onLoadCompletedAction = null;
	private bool _waitForGoo = false;

	public Sprite[] RandomPatches;

	private SFPlaySound _playSound = null;
	
	#region Singleton
	
	public static SFGooLevelLoader GetInstance()
	{
		return _instance;
	}
	
	void Start()
	{
		// The first instance becomes the singleton and survives scene loads, and later copies
		// destroy themselves. Until Start runs, GetInstance returns null and callers load scenes
		// directly.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		
		_animator = GetComponent<Animator>();
	}
	
	void Awake()
	{
	}
	
	#endregion

	public void LoadLevel(string levelName, UnityAction onLoadCompletedAction = null, bool waitForGoo = false)
	{
		_waitForGoo = waitForGoo;
		gameObject.SetActive(true);
		Loading = true;
		AddLoadCompletedAction(onLoadCompletedAction);
		FillImage.fillAmount = 0.0f;
		LampImage.color = new Color(1, 1, 1, 0);
		_levelToLoad = levelName;
		
		_animator.SetBool("IsVisible", true);
	}

	public void AddLoadCompletedAction(UnityAction onLoadCompletedAction)
	{
		// Actions build up across calls until OnLoadCompletedAnimationFinished runs and clears
		// them.
		if (_onLoadCompletedAction == null)
		{
			_onLoadCompletedAction = onLoadCompletedAction; 
		}
		else 
		{
			_onLoadCompletedAction += onLoadCompletedAction;
		}
	}
	
	#region Callbacks
	
	public void OnStartLoading()
	{
		SFSingleton<SFLevelLoader>.Instance.ResetState();
		// With waitForGoo no loaded callback is passed, so the screen stays up until
		// GooFinishedLoading hides it.
		if (_waitForGoo)
		{
			StartCoroutine(SFSingleton<SFLevelLoader>.Instance.LoadLevelAsync(_levelToLoad, true,
					null,
					OnLevelProgress,
					false));
		}
		else
		{
			StartCoroutine(SFSingleton<SFLevelLoader>.Instance.LoadLevelAsync(_levelToLoad, true,
					OnLevelLoaded,
					OnLevelProgress,
					false));
		}
	}
	
	void OnLevelProgress(float progress)
	{
		FillImage.fillAmount = progress;
	}
	
	void OnLevelLoaded()
	{
		_animator.SetBool("IsVisible", false);
	}
	
	public void OnLoadCompletedAnimationFinished()
	{
		Loading = false;
		if (_onLoadCompletedAction != null)
		{
			_onLoadCompletedAction();
		}
		// Cleared after the call so that each queued action runs only once.
		_onLoadCompletedAction = null;
		// The level clock starts only here, so loading time does not count as play time.
		SFGooGlobals.LevelStartTime = Time.time;
		SFTimerManager.GetInstance().AddTimer(0.7F, () => {
			gameObject.SetActive(false);
		});
		PatchImage.gameObject.SetActive(false);

		SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
	}

	void OnEnable()
	{
		SFEventDelegator.Broadcast(SFEventType.LoadingScreenShown);
		PatchImage.gameObject.SetActive(true);
		// Range's integer upper bound is exclusive, so any patch can be picked, but the array must
		// not be empty.
		PatchImage.sprite = RandomPatches[UnityEngine.Random.Range(0, RandomPatches.Length)];

		SFSingleton<SFMusicThemeManager>.Instance.StopPlaying(true, SFSingleton<SFMusicThemeManager>.Instance.FadeOutToLevelComplete);
	}

	void OnDisable()
	{
		SFEventDelegator.Broadcast(SFEventType.LoadingScreenHidden);
	}

	public void GooFinishedLoading()
	{
		if (_waitForGoo)
		{
			OnLevelLoaded();
		}
	}
	#endregion
}
