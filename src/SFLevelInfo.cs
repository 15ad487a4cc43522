using UnityEngine;

/// <summary>
/// Marks a level scene; the HUD looks it up.
/// </summary>
public class SFLevelInfo : MonoBehaviour {
}
