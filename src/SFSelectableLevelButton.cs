/*
 * Selectable subclass that only adds a private level button reference.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

public class SFSelectableLevelButton : SFSelectableDefault {
	private SFLevelButton _levelButton;

	
}
