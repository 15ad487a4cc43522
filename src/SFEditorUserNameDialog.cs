using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Asks for the name shown as author of uploaded levels and stores it in PlayerPrefs "UserName".
/// The lobby finds it with FindObjectOfType, so it stays active and shows or hides its Panel.
/// </summary>
public class SFEditorUserNameDialog : MonoBehaviour
{
	public GameObject Panel;
	public InputField UserNameField;
	public UnityAction<bool> OnNameChangedAction;

	public void Show()
	{
		UserNameField.text = PlayerPrefs.GetString("UserName", string.Empty);
		Panel.SetActive(true);
	}

	/// <summary>
	/// The OK (true) and Cancel (false) buttons; OK with a blank name keeps the dialog open.
	/// </summary>
	public void OnButtonClicked(bool ok)
	{
		string userName = UserNameField.text.Trim();
		if (ok && userName.Length == 0)
		{
			return;
		}
		if (ok)
		{
			UserNameField.text = userName;
			PlayerPrefs.SetString("UserName", userName);
		}
		Panel.SetActive(false);
		if (OnNameChangedAction != null)
		{
			OnNameChangedAction(ok);
		}
	}
}
