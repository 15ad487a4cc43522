/*
 * Shows progress given in tenths of a percent, from 0 to 1000, as a percentage text and a 0–1 bar
 * fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFProgressBar : MonoBehaviour {
	public Image Bar;
	public Text ProgressText;
	
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void SetProgress(int progress) {
		float percent = progress / 10f;
		ProgressText.text = percent.ToString("n1") + "%";

		// Example: 455 shows "45.5%" and sets the fill to 0.455.
		Bar.fillAmount = progress / 1000f;
	}
}
