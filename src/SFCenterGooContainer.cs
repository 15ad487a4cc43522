/*
 * Broadcasts a parameterless pointer-down event, which the ability wheel turns into an info
 * request.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SFCenterGooContainer : MonoBehaviour, IPointerDownHandler {
	public SFGoo Goo;
	private int _currentSkinIndex = 0;

	public void OnPointerDown(PointerEventData data) {
		SFEventDelegator.Broadcast(SFCallback.Types.ON_CENTER_GOO_POINTER_DOWN);
	}
}
