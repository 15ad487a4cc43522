/*
 * Each time the object is enabled, it shows one tip picked at random from Tips.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFTipsManager : MonoBehaviour
{
	public Text Tip;

	public string[] Tips;

	void OnEnable()
	{
		Tip.text = Tips[Random.Range(0, Tips.Length)];
	}
}
