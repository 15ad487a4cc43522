/*
 * Shows one-time tutorial overlays. Each tutorial adds itself to a static list on Start and is
 * looked up by its GameObject name, which is also its PlayerPrefs "shown" key. ShowTutorial does
 * nothing once "tutorialfinished" is set or tutorials are switched off. Otherwise it hides other
 * tutorials that are fully faded in, and after a delay shows the chosen one and deactivates any
 * other active canvas. Hiding fades out over 0.5 s, then calls the finish callback with true and
 * the end event; a tutorial already shown reports false at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;

public class SFTutorial : MonoBehaviour
{
	public Canvas UiCanvas =  null;
	public CanvasGroup UiGroup = null;
	public SFHandState HandState = SFHandState.Tap;
	public Animator HandAnimator = null;
	public bool FadeOut = true;
	public bool DismissOnTap = false;
    public bool DeactivateOnDismiss = false;

    public UnityEvent TutorialStartAction;
    public UnityEvent TutorialEndAction;
    private UnityAction<bool> _onFinishedAction;

	public bool IsLastTutorial;

	public Text ArrowText;

	/// <summary>
	/// Shared by all instances; OnDestroy removes entries, so the list holds only live tutorials.
	/// </summary>
	private static List<SFTutorial> _tutorials = new List<SFTutorial>();
	private float _showStartTime;

	void Start ()
	{
		UiCanvas.gameObject.SetActive (false);
		_tutorials.Add (this);
	}

	void OnDestroy()
	{
		_tutorials.Remove (this);
	}

	bool IsShown()
	{
		// Because the key is the object name, two tutorials with the same name share one flag, and
		// lookup returns the first one registered.
		return PlayerPrefs.GetInt(gameObject.name, 0) == 1;
	}

    public void Show()
    {
        if (IsShown())
        {
            if (_onFinishedAction != null)
                _onFinishedAction(false);
            return;
        }

		if (ArrowText != null)
		{
			ArrowText.gameObject.SetActive(DismissOnTap);
		}

		UiCanvas.gameObject.SetActive (true);
		
		// Fades in from 0 to 1 over 0.5 s, and Update waits for alpha 1 before it accepts taps.
		SFTimerManager.GetInstance().AddAnimator(0f, 1f, 0.5f, (float v) => {
			UiGroup.alpha = v;
		});

		// Marked as shown the moment it appears, so it will not return even if it is never
		// dismissed.
		PlayerPrefs.SetInt(gameObject.name , 1);

		if (HandState.Equals (SFHandState.Tap))
			HandAnimator.SetInteger ("handstate", (int)SFHandState.Tap);

		_showStartTime = Time.time;

		if (TutorialStartAction != null)
		{
			TutorialStartAction.Invoke();
		}
	}

	void Hide(bool deactivateCanvas = true)
	{
		// Once this is set, every later ShowTutorial call without force returns at once.
		if (IsLastTutorial)
			PlayerPrefs.SetInt ("tutorialfinished", 1);

		SFTimerManager.GetInstance().AddAnimator(1f, 0f, 0.5f, (float v) => {
            if (FadeOut)
                UiGroup.alpha = v;
			// The closing steps run only when the animated value reaches exactly 0.
			if (v == 0f)
			{
                // With deactivateCanvas false, the canvas stays active after fading, and
                // IsTutorialActive still counts it.
                if (deactivateCanvas)
				    UiCanvas.gameObject.SetActive (false);

                if (_onFinishedAction != null)
                    _onFinishedAction(true);
                if (TutorialEndAction != null)
                    TutorialEndAction.Invoke();
			}
		});
	}

	public void OnClick (BaseEventData bdata) 
	{
		PointerEventData data = (PointerEventData)bdata;
		SFDebug.Log("data=" + data.pointerCurrentRaycast.gameObject.name);
	}

	public void Update()
	{
		if (!DismissOnTap)
		{
			return;
		}

		if (!UiCanvas.gameObject.activeSelf)
		{
			return;
		}

		if (UiGroup.alpha < 1f )
		{
			return;
		}

		// A tap counts only once the tutorial has been up for at least 2 s; a Show at 10 s ignores
		// input until 12 s.
		if (Time.time - _showStartTime < 2f)
		{
			return;
		}

		// touchCount above 0 includes touches that are held, not only new ones, while the mouse
		// needs a fresh press.
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
            Hide(DeactivateOnDismiss);
		}
	}

	static SFTutorial GetTutorial(string tutorialId)
	{
		SFTutorial tutorial = _tutorials.FirstOrDefault (x => x.gameObject.name == tutorialId);
		if (tutorial == null) {
			SFDebug.LogError ("Tutorial with tutorial id " + tutorialId + " was not found !!!! please check!");
			return null;
		}

		return tutorial;
	}

    public static void ShowTutorial(string tutorialId, UnityAction<bool> onFinishedAction = null, float delay = 0, bool force = false)
    {
		// force skips only these two checks; Show still refuses a tutorial whose own flag is set.
		if (!force)
		{
			if (PlayerPrefs.GetInt ("tutorialfinished", 0) == 1)
				return;

			if (!SFGooGlobals.ActivateTutorial)
				return;
		}

		SFTutorial tutorial = GetTutorial (tutorialId);

		if (tutorial == null)
		{
			if (onFinishedAction != null)
				onFinishedAction (false);
			return;
		}

		// Only fully faded-in tutorials are hidden here; the timer below deactivates any canvas
		// still active, including ones in the middle of a fade.
		foreach (SFTutorial tut in _tutorials) {
			if (tut != tutorial && tut.UiCanvas.gameObject.activeSelf) {
                if (tut.UiGroup.alpha == 1)
                {
                    tut.Hide(false);
                }
			}
		}

		
		SFTimerManager.GetInstance ().AddTimer (delay, () => {
            // The callback is stored before Show, because Show on an already shown tutorial calls
            // it at once with false.
            tutorial._onFinishedAction = onFinishedAction;
			tutorial.Show ();
			foreach (SFTutorial tut in _tutorials) {
				if (tut != tutorial && tut.UiCanvas.gameObject.activeSelf) {
                    tut.UiCanvas.gameObject.SetActive(false);
                    
				}
			}
		});
    }

	public static void HideTutorial(string tutorialId)
	{
		SFTutorial tutorial = GetTutorial (tutorialId);

		if (tutorial == null) {
			return;
		}

        tutorial.Hide(true);
	}

	/// <summary>
	/// Any active canvas counts, including one that is still fading out.
	/// </summary>
	public static bool IsTutorialActive()
	{
		foreach (SFTutorial tutorial in _tutorials)
		{
			if (tutorial.UiCanvas.gameObject.activeSelf)
			{
				return true;
			}
		}
		
		return false;
	}
}
