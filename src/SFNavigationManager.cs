/*
 * Scene singleton that holds navigation settings and no logic. It stores camera zoom values for
 * mobile and PC, joystick key codes whose roles the tooltips give, and the axis names for
 * horizontal and vertical navigation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SFNavigationManager : SFSingleton<SFNavigationManager> {

	[Header("Camera Zoom Configuration")]
	public float MobileZoomOut = -45.0f;
	public float MobileZoomIn = -38.0f;
	public float MobileFocus = -28.0f;
	public float PcZoomOut = -45.0f;
	public float PcZoomIn = -38.0f;
	public float PcFocus = -28.0f;

	[Header("Joystick Configuration")]
	[Tooltip("Used to click selected items")]
	public KeyCode JoystickConfirmCode = KeyCode.Joystick1Button2;

	[Tooltip("Used to close submenus and to go back from level selection menu to main menu")]
	public KeyCode JoystickCancelCode = KeyCode.Joystick1Button0;

	[Tooltip("Used to pause/unpause game")]
	public KeyCode JoystickGameStateChangeCode = KeyCode.Joystick1Button4;

	public string HorizontalNavigationID = "Horizontal";
	public string VerticalNavigationID = "Vertical";

}
