/*
 * Shows the end-of-level result for the current mode's gear. Initialize dims every gear but
 * current_gear, shows only the gears of available modes, hides the buttons, and then either shows
 * the final result at once or counts it up from zero through the timer manager. The buttons appear
 * once the count ends, and ShowButtonsAction tells the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// The end of level screen: the HUD fills in the mode's result, Initialize counts it up on the
/// gear of the mode, then shows the Retry, Next and Main menu buttons.
/// </summary>
public class SFEndlevelgears : MonoBehaviour {

	public SFTheButton RetryButton;
	public SFTheButton NextButton;
	public SFTheButton MainMenuButton;
	public Image[] Gears;
	public Text ResultText;
	public float CountDuration = 1.5f;

	[HideInInspector]
	public bool normal_mode = true;
	[HideInInspector]
	public bool hard_mode;
	[HideInInspector]
	public bool time_trial;
	[HideInInspector]
	public int current_gear;
	[HideInInspector]
	public int max_collectibles;
	[HideInInspector]
	public int collected_collectibles;
	[HideInInspector]
	public float time_elapsed;
	[HideInInspector]
	public int time_limit;
	[HideInInspector]
	public bool JumpToEnd;
	public UnityAction ShowButtonsAction;

	public void Initialize()
	{
		// Indexed by gear, so Gears may hold at most three images.
		bool[] shown = { normal_mode, hard_mode, time_trial };
		for (int i = 0; i < Gears.Length; i++)
		{
			// The current gear always shows, even when its mode is off.
			Gears[i].gameObject.SetActive(shown[i] || i == current_gear);
			Gears[i].color = i == current_gear ? Color.white : new Color(1, 1, 1, 0.3f);
		}
		SetButtonsVisible(false);

		// Skips the count: the full result and the buttons appear at once.
		if (JumpToEnd)
		{
			ShowResult(1);
			ShowButtons();
			return;
		}
		// Progress runs from 0 to 1 over CountDuration into ShowResult, and ShowButtons follows.
		SFTimerManager.GetInstance().AddAnimator(0, 1, CountDuration, ShowResult, false, 0, "default", true, ShowButtons);
	}

	void ShowResult(float progress)
	{
		// Gear 2 is the time trial gear, matching shown[2].
		if (current_gear == 2)
		{
			ResultText.text = SFGooGlobals.FormatTime(time_elapsed * progress) + " / " + SFGooGlobals.FormatTime(time_limit);
		}
		else
		{
			// For example, 7 of 10 collected at progress 0.5 shows "3/10", since 3.5 truncates to
			// 3.
			ResultText.text = (int)(collected_collectibles * progress) + "/" + max_collectibles;
		}
	}

	void ShowButtons()
	{
		SetButtonsVisible(true);
		if (ShowButtonsAction != null)
		{
			ShowButtonsAction();
		}
	}

	void SetButtonsVisible(bool visible)
	{
		RetryButton.gameObject.SetActive(visible);
		NextButton.gameObject.SetActive(visible);
		MainMenuButton.gameObject.SetActive(visible);
	}
}
