using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends this user's rating and difficulty (1 to 5 each) of a level to the server, which answers
/// with the level's new averages. Found with FindObjectOfType, so it shows or hides its Panel.
/// </summary>
public class SFRateDialog : MonoBehaviour
{
	public GameObject Panel;
	public Text LevelNameText;
	/// <summary>
	/// Five toggles each, for 1 to 5; the first one on is the choice.
	/// </summary>
	public Toggle[] RatingToggles;
	public Toggle[] DifficultyToggles;

	private SFEditorLevelInfo _levelInfo;

	public void Show(SFEditorLevelInfo levelInfo)
	{
		_levelInfo = levelInfo;
		LevelNameText.text = levelInfo.Name;
		foreach (Toggle toggle in RatingToggles)
		{
			toggle.isOn = false;
		}
		foreach (Toggle toggle in DifficultyToggles)
		{
			toggle.isOn = false;
		}
		Panel.SetActive(true);
	}

	/// <summary>
	/// The OK (true) and Cancel (false) buttons; OK waits until both values are chosen.
	/// </summary>
	public void OnButtonClicked(bool ok)
	{
		int rating = Array.FindIndex(RatingToggles, t => t.isOn) + 1;
		int difficulty = Array.FindIndex(DifficultyToggles, t => t.isOn) + 1;
		if (ok && (rating == 0 || difficulty == 0))
		{
			return;
		}
		Panel.SetActive(false);
		if (!ok)
		{
			return;
		}
		SFEditorLevelInfo levelInfo = _levelInfo;
		JSONObject request = new JSONObject();
		request.AddField("Id", levelInfo.Id);
		request.AddField("Rating", rating);
		request.AddField("Difficulty", difficulty);
		SFCyvaFenServer.GetInstance().SendRequest("goolevelrate", request, delegate(bool v, JSONObject answer, byte[] raw) {
			SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
			if (!v)
			{
				messageBox.ShowMessage("Failed to send rating to server");
				return;
			}
			double averageRating = levelInfo.AverageRating;
			answer.GetField(ref averageRating, "AverageRating");
			double averageDiff = levelInfo.Difficulty;
			answer.GetField(ref averageDiff, "AverageDifficulty");
			levelInfo.AverageRating = (float)averageRating;
			levelInfo.Difficulty = (float)averageDiff;
			messageBox.ShowMessage("Thank you for rating " + levelInfo.Name);
		});
	}
}
