/// <summary>
/// Kind of a navigable menu item (see the SFSelectable* wrappers).
/// </summary>
public enum SFSelectableObjectType
{
	Default,
	LevelButton,
	Slider,
	Ability
}
