using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Sorting and filters of the online level list, applied by the server: Sorting 0 newest first,
/// 1 best rated, 2 level name A-Z, 3 author A-Z; an empty filter matches every level.
/// </summary>
public class SFEditorSortingDialog : MonoBehaviour
{
	public int Sorting;
	public string LevelNameFilter = string.Empty;
	public string AuthorFilter = string.Empty;
	/// <summary>
	/// One toggle per Sorting value, in that order.
	/// </summary>
	public Toggle[] SortingToggles;
	public InputField LevelNameField;
	public InputField AuthorField;
	public UnityAction<bool> OnFinishedAction;

	public void Show()
	{
		for (int i = 0; i < SortingToggles.Length; i++)
		{
			SortingToggles[i].isOn = (i == Sorting);
		}
		LevelNameField.text = LevelNameFilter;
		AuthorField.text = AuthorFilter;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The OK (true) and Cancel (false) buttons; Cancel keeps the previous settings.
	/// </summary>
	public void OnButtonClicked(bool ok)
	{
		if (ok)
		{
			Sorting = Math.Max(0, Array.FindIndex(SortingToggles, t => t.isOn));
			LevelNameFilter = LevelNameField.text.Trim();
			AuthorFilter = AuthorField.text.Trim();
		}
		gameObject.SetActive(false);
		if (OnFinishedAction != null)
		{
			OnFinishedAction(ok);
		}
	}
}
