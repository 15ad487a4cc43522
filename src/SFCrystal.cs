/*
 * Broadcasts the crystal pointer-down event, which the ability wheel handles as an upgrade
 * request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFCrystal : MonoBehaviour, IPointerDownHandler {
	public void OnPointerDown (PointerEventData data) {
		SFEventDelegator.Broadcast(SFCallback.Types.ON_CRYSTAL_POINTER_DOWN);
	}
}
