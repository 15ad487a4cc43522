using UnityEngine;

/// <summary>
/// Marks the goo's start point in an editor level; play tests place the goo here.
/// </summary>
public class SFGooStart : MonoBehaviour
{
}
