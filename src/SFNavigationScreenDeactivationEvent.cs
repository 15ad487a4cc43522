using System;
using UnityEngine.Events;

/// <summary>
/// Inspector event run when a navigation screen is left.
/// </summary>
[Serializable]
public class SFNavigationScreenDeactivationEvent : UnityEvent
{
}
