using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when a play test reaches the level end: the level name and the orbs collected; its
/// Retry and Exit buttons call the editor.
/// </summary>
public class SFEditorEndLevelDialog : MonoBehaviour
{
	public Text LevelNameText;
	public Text OrbsText;

	public void Show(SFEditorLevelInfo levelInfo)
	{
		LevelNameText.text = levelInfo.Name;
		SFGoo goo = FindObjectOfType<SFGoo>();
		OrbsText.text = goo == null ? string.Empty : goo.CollectibleCount + "/" + goo.TotalCollectibleCount;
		Time.timeScale = 0;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
