/// <summary>
/// The menu screens that take part in joystick navigation.
/// </summary>
public enum SFNavigationScreensType
{
	StartScreen,
	OptionsMenu,
	MapScreen,
	PowerUpsDialog,
	PauseMenu
}
