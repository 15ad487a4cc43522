/*
 * Holds inspector references for one ability's info panel: its type, upgrade color, texts and
 * upgrade button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFAbilityInfoGui : MonoBehaviour {
	public SFAbilityTypes Type;
	public Color UpgradeColor;
	public Text UpgradeDescriptionText;
	public Text LevelText;
	public SFTheButton UpgradeButton;
}
