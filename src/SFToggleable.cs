/*
 * Passes a toggle value, with itself as sender, to OnToggleAction, and does nothing when no action
 * is set.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Serialization;
using UnityEngine.Events;

public class SFToggleable : MonoBehaviour {

	public UnityAction<SFToggleable, bool> OnToggleAction;
	public int Index = 0;

	public void OnToggle(bool val) {
		if (OnToggleAction != null) {
			OnToggleAction(this, val);
		}
	}
}
