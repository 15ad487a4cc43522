using UnityEngine;

/// <summary>
/// One outline segment of a shape: its position, tangents and which outline styles it carries.
/// </summary>
public class SFSplinePoint
{
	public Vector3 Pos;
	public Vector3 InTangent;
	public Vector3 OutTangent;
	public bool Corner;
	public bool[] Styles = new bool[0];

	public SFSplinePoint(Vector3 pos, Vector3 inTangent, Vector3 outTangent, bool corner)
	{
		Pos = pos;
		InTangent = inTangent;
		OutTangent = outTangent;
		Corner = corner;
	}
}
