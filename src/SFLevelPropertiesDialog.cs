using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Edits a level header's name, description, music and allow-edit flag. OK writes them into the
/// level info it was given, which then belongs to this user; Cancel leaves it as it was.
/// </summary>
public class SFLevelPropertiesDialog : MonoBehaviour
{
	public InputField NameField;
	public InputField DescriptionField;
	/// <summary>
	/// One toggle per editor music clip; with none on the level has no music (-1).
	/// </summary>
	public Toggle[] MusicToggles;
	public Toggle AllowEditToggle;
	public UnityAction<bool> OnFinished;

	private SFEditorLevelInfo _levelInfo;

	public SFEditorLevelInfo LevelInfo
	{
		get { return _levelInfo; }
	}

	public void SetLevelInfo(SFEditorLevelInfo levelInfo)
	{
		_levelInfo = levelInfo;
		NameField.text = levelInfo.Name;
		DescriptionField.text = levelInfo.Description;
		for (int i = 0; i < MusicToggles.Length; i++)
		{
			MusicToggles[i].isOn = (i == levelInfo.Music);
		}
		AllowEditToggle.isOn = levelInfo.AllowEdit;
	}

	/// <summary>
	/// The OK (true) and Cancel (false) buttons.
	/// </summary>
	public void OnButtonClicked(bool ok)
	{
		if (ok)
		{
			_levelInfo.Name = NameField.text;
			_levelInfo.Description = DescriptionField.text;
			_levelInfo.Music = Array.FindIndex(MusicToggles, t => t.isOn);
			_levelInfo.AllowEdit = AllowEditToggle.isOn;
			_levelInfo.IsOwned = true;
			_levelInfo.AuthorName = PlayerPrefs.GetString("UserName", string.Empty);
		}
		gameObject.SetActive(false);
		if (OnFinished != null)
		{
			OnFinished(ok);
		}
	}
}
