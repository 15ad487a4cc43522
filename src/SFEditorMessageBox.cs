/*
 * One reusable modal box. ShowMessage sets its text, button set and callback, replacing any
 * earlier callback, and the button handlers hide the box before calling back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SFEditorMessageBox : MonoBehaviour
{
	public Text MessageText;
	public Canvas MessageBoxCanvas;

	/// <summary>
	/// Callback for the OK/Cancel buttons; the clicked button supplies the bool.
	/// </summary>
	private UnityAction<bool> _action;
	private UnityAction<int> _yesNoCancelAction;
	
	public Button OkButton;
	public Button CancelButton;

	public RectTransform OkCancelButtons;
	public RectTransform YesNoCancelButtons;
	
	public void ShowMessage(string message, UnityAction<bool> action = null, bool showCancelButton = false, UnityAction<int> yesNoCancelAction = null)
	{
		_yesNoCancelAction = yesNoCancelAction;
		// A yes/no/cancel callback switches to that button set; without one, OK/Cancel shows.
		OkCancelButtons.gameObject.SetActive(yesNoCancelAction == null);
		YesNoCancelButtons.gameObject.SetActive(yesNoCancelAction != null);
		MessageText.text = message;
		MessageBoxCanvas.gameObject.SetActive(true);
		_action = action;
		CancelButton.gameObject.SetActive(showCancelButton);
	}

	public void OnOkButtonClicked(bool ok)
	{
		// Hidden before the callback runs, so a callback can open another message.
		MessageBoxCanvas.gameObject.SetActive(false);
		if(_action != null)
		{
			_action(ok);
		}
	}

	public void OnYesButtonClicked(int res)
	{
		MessageBoxCanvas.gameObject.SetActive(false);
		if(_yesNoCancelAction != null)
		{
			_yesNoCancelAction(res);
		}
	}
}
