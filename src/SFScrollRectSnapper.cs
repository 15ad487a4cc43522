using UnityEngine;

/// <summary>
/// Marks the map's scroll view; the map screen looks it up when it wakes.
/// </summary>
public class SFScrollRectSnapper : MonoBehaviour
{
}
