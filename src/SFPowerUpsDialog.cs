/*
 * Acts as a modal upgrades dialog: while it is enabled it shows the welcome and rotate-wheel
 * tutorials, disables every SFLevelButton, and hides the crystal and the listed buttons. Hiding
 * the buttons waits 0.15 s on the timer manager, and showing them is immediate. Each button's
 * active state is saved at hide time and restored by index when the dialog is disabled. Closing
 * deactivates the dialog after a 0.15 s timer, or at once when no timer manager exists, which then
 * triggers the restore.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class SFPowerUpsDialog : MonoBehaviour {
	public SFTheButton CloseButton;
	public SFTheButton[] ButtonsToHide;
	public RectTransform CrystalTransform;

	private bool[] _previousButtonsStates;

	private SFLevelButton[] _levelButtons;

	private void Awake() {
		CloseButton.OnClickAction = OnCloseButtonClicked;
		// Level buttons are collected once, here, so any that appear later are not disabled by the
		// dialog.
		_levelButtons = Object.FindObjectsOfType<SFLevelButton>();
		// One saved state per hidden button, matched by index; a close before the delayed hide
		// restores the states the buttons have now.
		_previousButtonsStates = ButtonsToHide.Select(b => b.gameObject.activeSelf).ToArray();
	}
	
	private void OnEnable () {
		SFTutorial.ShowTutorial("TutorialWelcomeUpgrades", delegate(bool obj) 
		{
			SFTutorial.ShowTutorial("TutorialRotateWheel", null, 0.3f);
		}, 0.5f);

		foreach(SFLevelButton btn in _levelButtons) {
			btn.enabled = false;
		}

		SetObjectsActiveState(false);
	}

	private void OnDisable() {
		foreach(SFLevelButton btn in _levelButtons) {
			btn.enabled = true;
		}

		SetObjectsActiveState(true);
	}

	private void SetObjectsActiveState(bool active) {
		// With no buttons to hide, the crystal is left alone as well.
		if(ButtonsToHide == null || ButtonsToHide.Length == 0) {
			return;
		}

		if(CrystalTransform != null) {
			CrystalTransform.gameObject.SetActive(active);
		}

		SFTimerManager timeMgr = SFTimerManager.GetInstance();

		if (timeMgr != null && !active) {
			timeMgr.AddTimer(0.15f, delegate() 
			{ 
				// Nothing to hide once the dialog has closed again.
				if (isActiveAndEnabled)
				{
					UpdateButtonsState(active);
				}
			});
		} else {
			UpdateButtonsState(active);
		}
	}

	private void UpdateButtonsState(bool active) 
	{
		int i = 0;
		foreach(SFTheButton btn in ButtonsToHide) 
		{
			if(!active)
			{
				// Saving happens at hide time, so a later restore brings back whatever state each
				// button had just before the dialog hid it.
				_previousButtonsStates[i] = btn.gameObject.active;
				btn.gameObject.SetActive(active);
			}
			else 
			{
				bool previousStateIsActive = _previousButtonsStates[i];
				btn.gameObject.SetActive(previousStateIsActive);
			}
			i++;
		}
	}


	public void OnCloseButtonClicked() {

		SFTimerManager timeMgr = SFTimerManager.GetInstance();

		if (timeMgr != null) {
			timeMgr.AddTimer(0.15f, delegate() {gameObject.SetActive(false);});
		} else {
			gameObject.SetActive(false);
		}
	}
}
