using UnityEngine;

/// <summary>
/// The outline styles shapes can carry: style i draws the flagged segments with Materials[i].
/// </summary>
public class SFSplineStyles : MonoBehaviour
{
	public Material[] Materials = new Material[0];
	public float Width = 0.3f;
}
