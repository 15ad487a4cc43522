/*
 * Selectable subclass that only adds a private UI Slider reference.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFSelectableSlider : SFSelectableDefault {
	private Slider _slider;
}
