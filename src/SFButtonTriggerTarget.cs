using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Marks an object a button trigger switches; TriggerHandler hears the button go on and off.
/// </summary>
public class SFButtonTriggerTarget : MonoBehaviour {

	public UnityAction<bool> TriggerHandler;
}
