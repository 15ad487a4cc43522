/*
 * Base selectable that forwards pointer events to its GameObject through Unity's event system,
 * returning false when it is not interactable or no handler ran. The value change hooks return
 * false until a subclass overrides them.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

[Serializable]
public class SFSelectableDefault {

	private string _name;
	private SFSelectableObjectType _type;
	private GameObject _selectableObject;

	private bool _interactable;

	protected virtual bool OnPointerEnter(PointerEventData pointer) {
		// All five pointer methods share this guard; _interactable defaults to false, so nothing
		// is forwarded until it is set.
		if (!_interactable) return false;
		// Execute returns true only when a handler for that interface was found on the target
		// object itself and invoked.
		return ExecuteEvents.Execute<IPointerEnterHandler>(_selectableObject, pointer, ExecuteEvents.pointerEnterHandler);
	}
	
	protected virtual bool OnPointerExited(PointerEventData pointer) {
		if (!_interactable) return false;
		return ExecuteEvents.Execute<IPointerExitHandler>(_selectableObject, pointer, ExecuteEvents.pointerExitHandler);
	}

	protected virtual bool OnClick(PointerEventData pointer) {
		if (!_interactable) return false;
		return ExecuteEvents.Execute<IPointerClickHandler>(_selectableObject, pointer, ExecuteEvents.pointerClickHandler);
	}

	protected virtual bool OnPointerDown(PointerEventData pointer) {
		if (!_interactable) return false;
		return ExecuteEvents.Execute<IPointerDownHandler>(_selectableObject, pointer, ExecuteEvents.pointerDownHandler);
	}

	protected virtual bool OnPointerUp(PointerEventData pointer) {
		if (!_interactable) return false;
		return ExecuteEvents.Execute<IPointerUpHandler>(_selectableObject, pointer, ExecuteEvents.pointerUpHandler);
	}
	
	protected virtual bool OnIncreaseValue() {
		return false;
	}

	protected virtual bool OnDecreaseValue() {
		return false;
	}
}
