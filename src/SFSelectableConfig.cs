/*
 * Serializable inspector entry: a selectable's name, type, object, and whether it takes input.
 */
using System;
using UnityEngine;

[Serializable]
public class SFSelectableConfig {

	[SerializeField]
	public string Name;

	[SerializeField]
	public SFSelectableObjectType Type;

	[SerializeField]
	public GameObject Object;

	[SerializeField]
	public bool Interactable = true;
}
