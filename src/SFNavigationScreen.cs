/*
 * Inspector description of one menu screen: its type and orientation, the events that activate and
 * deactivate it, its selectable objects, and what runs on cancel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[Serializable]
public class SFNavigationScreen : MonoBehaviour {

	[Header("Navigation config")]
	[SerializeField]
	public SFNavigationScreensType Type;
	
	[SerializeField]
	public SFNavigationOrientation NavigationOrientation;
	
	[SerializeField]
	public SFNavigationScreenActivationEvent ActivationEvent;
	
	[SerializeField]
	public SFNavigationScreenDeactivationEvent DeactivationEvent;

	[SerializeField]
	public SFSelectableConfig[] SelectableObjects;
	
	[SerializeField]
	public UnityEvent OnCancel;

	[Header("Navigational components")]
	[SerializeField]
	public int DefaultSelectedObjectIndex = -1;

	[SerializeField]
	[Header("Events")]
	public bool ListenForCancelCode = true;
}
