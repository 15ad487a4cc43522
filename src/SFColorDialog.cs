using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Colour picker: a swatch's colour shows in Preview, OK hands it to ColorChangedAction.
/// </summary>
public class SFColorDialog : MonoBehaviour
{
	public Image Preview;
	public UnityAction<Color> ColorChangedAction;

	public void Show(Color color)
	{
		Preview.color = color;
		gameObject.SetActive(true);
	}

	public void OnSwatchClicked(Image swatch)
	{
		Preview.color = swatch.color;
	}

	public void OnOkClicked()
	{
		gameObject.SetActive(false);
		if (ColorChangedAction != null)
		{
			ColorChangedAction(Preview.color);
		}
	}

	public void OnCancelClicked()
	{
		gameObject.SetActive(false);
	}
}
