using System;
using UnityEngine.Events;

/// <summary>
/// Inspector event run when a navigation screen becomes active.
/// </summary>
[Serializable]
public class SFNavigationScreenActivationEvent : UnityEvent
{
}
