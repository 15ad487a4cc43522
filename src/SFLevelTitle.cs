using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the level's name when the level starts, then goes away.
/// </summary>
public class SFLevelTitle : MonoBehaviour {

	public Text TitleText;
	public float ShowTime = 3;

	void Start()
	{
		TitleText.text = SFGooGlobals.CurrentLevelName;
		Destroy(gameObject, ShowTime);
	}
}
