using UnityEngine;

/// <summary>
/// An on-screen pad of the HUD; the HUD holds one for each side.
/// </summary>
public class SFVirtualPad : MonoBehaviour {
}
