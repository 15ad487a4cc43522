/*
 * Selectable subclass that only adds a private ability GUI reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;

class SFSelectableAbility : SFSelectableDefault {
	private SFAbilityGui _ability;
}
