/*
 * Passes a UI pointer click on this object to the assigned cut scene's Touch method.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SFTouchNotifier : MonoBehaviour, IPointerClickHandler
{
	public SFCutScene CutScene = null;
	
	public void OnPointerClick (PointerEventData data)
	{
		CutScene.Touch();
	}
}
