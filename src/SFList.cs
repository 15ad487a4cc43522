/*
 * Lays out a vertical list of RectTransforms from the top down, scrolls it with vertical drags,
 * and expands a tapped item through its Animator. Start caches the RectTransform and adds
 * EventTrigger entries for drag and pointer events. UpdatePositions stacks the items using Spacing
 * and each item's tallest descendant, shifts them all by _scrollPosition, and derives the maximum
 * scroll. After an expand, Update re-runs the layout for ExpandDuration seconds so positions
 * follow the changing heights.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class SFList : MonoBehaviour {
	public float Spacing = 5;
	public RectTransform[] Items;
	public float ExpandDuration = 1;

	private float _scrollPosition;
	private float _lastPosY;
	private float _totalHeight;
	private float _lastExpandTime = -1;

	private RectTransform _rectTransform;
	private Vector2 _clickPos;
	private Animator _expandedItem;
	
	void Start() {
		Debug.Log("testStart");
		_rectTransform = GetComponent<RectTransform>();

		AddEventHandler(EventTriggerType.Drag, OnDrag);
		AddEventHandler(EventTriggerType.BeginDrag, OnDragStart);
		AddEventHandler(EventTriggerType.EndDrag, OnDragEnd);
		AddEventHandler(EventTriggerType.PointerDown, OnPointerDown);
		AddEventHandler(EventTriggerType.PointerUp, OnPointerUp);

		UpdatePositions();
	}

	/// <summary>
	/// Reuses the object's EventTrigger or adds one, then appends a new entry on each call.
	/// </summary>
	private void AddEventHandler(EventTriggerType triggerType, UnityEngine.Events.UnityAction<BaseEventData> callback) {
		EventTrigger trigger = GetComponent<EventTrigger>();
		if(trigger == null) {
			trigger = gameObject.AddComponent<EventTrigger>();
		}

		if(trigger.triggers == null) {
			trigger.triggers = new List<EventTrigger.Entry>();
		}
				
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = triggerType;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(callback);
		trigger.triggers.Add(entry);
	}

	void Update () {
		// _lastExpandTime starts at -1, so no re-layout happens here until an item has expanded.
		if(Time.time - _lastExpandTime < ExpandDuration) {
			UpdatePositions();
		}
	}
	
	public void UpdatePositions() {
		if(Items.Length == 0) return;
		
		float position = 0f;
		foreach(RectTransform item in Items) {
			// GetComponentsInChildren includes the item itself, so an item's height is the tallest
			// of it and all its descendants.
			RectTransform[] children = item.GetComponentsInChildren<RectTransform>();
			float childMaxHeight = 0;

			foreach(RectTransform rectTransform in children) {
				if(rectTransform.rect.height > childMaxHeight) {
					childMaxHeight = rectTransform.rect.height;
				}
			}
			
			// Example: with Spacing 5 and heights 40 and 60, the items sit at y = -5 and -50
			// before scrolling, and the content extends 110 down.
			position -= Spacing;
			Vector2 anchoredPos = item.anchoredPosition;
			anchoredPos.y = position + _scrollPosition;
			item.anchoredPosition = anchoredPos;
			position -= childMaxHeight;
		}

		// If this runs before Start caches the RectTransform, the items are placed but the maximum
		// scroll is not updated.
		if(_rectTransform == null) return;

		// Maximum scroll is content height minus visible height, floored at 0; 110 of content in a
		// 100-tall view gives 10.
		_totalHeight = -position - _rectTransform.rect.height;
		
		if(_totalHeight < 0) {
			_totalHeight = 0;
		}
	}

	public void OnPointerDown(BaseEventData baseEventData) {
		PointerEventData eventData = (PointerEventData)baseEventData;
		_clickPos = transform.InverseTransformPoint(eventData.position);

	}

	public void OnPointerUp(BaseEventData baseEventData) {
		PointerEventData eventData = (PointerEventData)baseEventData;
		// A release more than 5 units from the press counts as a drag and expands nothing.
		if(((Vector2)transform.InverseTransformPoint(eventData.position) - _clickPos).magnitude > 5) {
			return;
		}		

		foreach(RectTransform rect in Items) {
			Animator animator = rect.GetComponentInChildren<Animator>();
			// The already expanded item is skipped, so tapping it again leaves it open.
			if(animator == _expandedItem) {
				continue;
			}
			RectTransform[] children = rect.GetComponentsInChildren<RectTransform>();
			
			foreach(RectTransform rectTransform in children) {
				if(rectTransform.rect.Contains(rectTransform.InverseTransformPoint(eventData.position))) {
					if(animator != null) {
						if(_expandedItem != null) {
							_expandedItem.SetBool("IsExpanded", false);
						}
						_expandedItem = animator;
						animator.SetBool("IsExpanded", true);
						_lastExpandTime = Time.time;
					}
					// The first item hit ends the search, whether or not it has an Animator to
					// expand.
					return;
				}
			}
		}
	}
	
	public void OnDragStart(BaseEventData baseEventData) {
		PointerEventData eventData = (PointerEventData)baseEventData;
		Vector2 startPosition = transform.InverseTransformPoint(eventData.position);
		_lastPosY = startPosition.y;
	}

	public void OnDrag(BaseEventData baseEventData) {
		PointerEventData eventData = (PointerEventData)baseEventData;
        Vector2 newPosition = transform.InverseTransformPoint(eventData.position);

		// Dragging up raises the scroll and moves the items up, clamped between 0 and the maximum
		// from UpdatePositions.
		_scrollPosition += newPosition.y - _lastPosY;
		_lastPosY = newPosition.y;

        if(_scrollPosition < 0) {
			_scrollPosition = 0;
		}

		if(_scrollPosition > _totalHeight) {
			_scrollPosition = _totalHeight;
		}

		UpdatePositions();
    }

	public void OnDragEnd(BaseEventData baseEventData) {
	}
}
