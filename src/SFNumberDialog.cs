/*
 * Round-trips a float through a text field in invariant culture: Show writes it with at most two
 * decimals and opens the dialog, OK parses it back and closes, Cancel just closes.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Asks for a number; OK hands a valid entry to OnValueChangedAction.
/// </summary>
public class SFNumberDialog : MonoBehaviour
{
	public InputField ValueField;
	public UnityAction<float> OnValueChangedAction;

	public void Show(float value)
	{
		ValueField.text = value.ToString("0.##", CultureInfo.InvariantCulture);
		gameObject.SetActive(true);
	}

	public void OnOkClicked()
	{
		float value;
		// Unparsable text leaves the dialog open and sends nothing; 1.234 is shown as 1.23.
		if (!float.TryParse(ValueField.text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return;
		}
		gameObject.SetActive(false);
		if (OnValueChangedAction != null)
		{
			OnValueChangedAction(value);
		}
	}

	public void OnCancelClicked()
	{
		gameObject.SetActive(false);
	}
}
