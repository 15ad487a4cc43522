/*
 * SetupButtons clears the table and gives each non-null button an empty mapping, so it must run
 * before SetMapping, which replaces one button's entry. IsHeld answers from the button's keys
 * first, then from each current touch, testing touches through IsOnButton against the button's
 * rectangle converted to screen pixels and stretched to a screen edge when asked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Tells which of the HUD's mapped buttons is held, from its keys or from a touch on its screen
/// area; a button may take the touches out to the screen edge on its right or left.
/// </summary>
public class SFButtonHandler
{
	public Camera ButtonCamera;
	public Button[] Buttons;

	class Mapping
	{
		public KeyCode[] Keys;
		public bool UseKeys;
		public bool UseTouch;
		public bool ToRightEdge;
		public bool ToLeftEdge;
	}

	Dictionary<Button, Mapping> _mappings = new Dictionary<Button, Mapping>();

	public void SetupButtons()
	{
		_mappings.Clear();
		foreach (Button button in Buttons)
		{
			if (button != null)
			{
				// With no keys and both flags off, IsHeld returns false for this button until
				// SetMapping replaces it.
				_mappings[button] = new Mapping { Keys = new KeyCode[0] };
			}
		}
	}

	public void SetMapping(Button button, KeyCode[] keys, bool useKeys, bool useTouch, bool toRightEdge = false, bool toLeftEdge = false)
	{
		if (button == null)
		{
			return;
		}
		_mappings[button] = new Mapping { Keys = keys, UseKeys = useKeys, UseTouch = useTouch,
			ToRightEdge = toRightEdge, ToLeftEdge = toLeftEdge };
	}

	public bool IsHeld(Button button)
	{
		Mapping mapping;
		if (button == null || !_mappings.TryGetValue(button, out mapping))
		{
			return false;
		}
		if (mapping.UseKeys)
		{
			foreach (KeyCode key in mapping.Keys)
			{
				if (Input.GetKey(key))
				{
					return true;
				}
			}
		}
		// A hidden button ignores touches, though its keys still count.
		if (mapping.UseTouch && button.gameObject.activeInHierarchy)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (IsOnButton(button, mapping, Input.touches[i].position))
				{
					return true;
				}
			}
		}
		return false;
	}

	bool IsOnButton(Button button, Mapping mapping, Vector2 pos)
	{
		Vector3[] corners = new Vector3[4];
		((RectTransform)button.transform).GetWorldCorners(corners);
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
		// bound the rectangle.
		Vector3 min = corners[0];
		Vector3 max = corners[2];
		if (ButtonCamera != null)
		{
			min = ButtonCamera.WorldToScreenPoint(min);
			max = ButtonCamera.WorldToScreenPoint(max);
		}
		if (mapping.ToLeftEdge)
		{
			min.x = 0;
		}
		if (mapping.ToRightEdge)
		{
			max.x = Screen.width;
		}
		return pos.x >= min.x && pos.x <= max.x && pos.y >= min.y && pos.y <= max.y;
	}
}
