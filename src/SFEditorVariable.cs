/*
 * Describes one editable variable: name, type, setter and getter delegates, a numeric range
 * defaulting to 0 to 5, and an optional reference check.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


public class SFEditorVariable
{
	public delegate object DelegateGetValue();
	public delegate bool DelegateIsValidReference(GameObject go);

	public string Name;
	public SFEditorVariableType Type;
	public UnityAction<object> SetValueMethod;
	public DelegateGetValue GetValueMethod;

	public float MinValue;
	public float MaxValue = 5.0f;

	public DelegateIsValidReference IsValidReferenceMethod;
}
