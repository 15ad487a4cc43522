/*
 * Forwards pointer down, drag and up on one ability slot to SFEventDelegator with the slot's Type,
 * and shows the ability's level as the fill of a colored ring.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFAbilityGui : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	public SFAbilityTypes Type;
	public Image CircleFillImage;
	public Image HandFillImage;

	public void OnPointerDown(PointerEventData data) {
		SFEventDelegator.Broadcast(SFCallback.Types.ON_ABILITY_POINTER_DOWN, data, Type);
	}

	public void OnDrag(PointerEventData data) {
		SFEventDelegator.Broadcast(SFCallback.Types.ON_ABILITY_DRAGGED, data, Type);
	}

	public void OnPointerUp(PointerEventData data) {
		SFEventDelegator.Broadcast(SFCallback.Types.ON_ABILITY_POINTER_UP, data, Type);
	}

	public void UpdateInfo(Color color, int currentLevel, int maxLevel) {
		CircleFillImage.color = color;
		HandFillImage.color = color;

		// Fill is (level + 1) / levels, so level 0 of 4 levels fills a quarter of the ring.
		CircleFillImage.fillAmount = (float)(currentLevel + 1) / maxLevel; //level can start at zero for example
	}

	public void UpdateLevel(int currentLevel, int maxLevel) {

		float from = CircleFillImage.fillAmount;
		float to = (float)(currentLevel + 1) / maxLevel; //level can start at zero for example

		// Animates the fill from its present amount to the new one over 0.3 s instead of setting
		// it at once.
		SFTimerManager.GetInstance().AddAnimator(from, to, 0.3f, delegate (float amount) {
			CircleFillImage.fillAmount = amount;
		});
	}

	public bool FocusGain() {
		SFDebug.Log("Ability : " + Type.ToString() + " gained focus");
		return true;
	}

	public bool FocusLost() {
		SFDebug.Log("Ability : " + Type.ToString() + " lost focus");
		return true;
	}
}
