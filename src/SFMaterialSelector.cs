using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Material picker for shapes: a button opens Panel, whose buttons pick one of Materials.
/// </summary>
public class SFMaterialSelector : MonoBehaviour
{
	public Material[] Materials = new Material[0];
	public RectTransform Panel;
	public Text SelectedText;
	public UnityAction<int> OnMaterialSelected;

	public void OnButtonClicked()
	{
		Panel.gameObject.SetActive(!Panel.gameObject.activeSelf);
	}

	public void OnMaterialButtonClicked(int index)
	{
		Panel.gameObject.SetActive(false);
		SetSelectedMaterial(index);
		if (OnMaterialSelected != null)
		{
			OnMaterialSelected(index);
		}
	}

	public void SetSelectedMaterial(int index)
	{
		SelectedText.text = Materials[index].name;
	}
}
