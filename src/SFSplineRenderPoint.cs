using UnityEngine;

/// <summary>
/// A point of a shape's outline in the shape's local space, with its outward normal and the
/// index of the SFSplinePoint (segment) whose styles it uses.
/// </summary>
public class SFSplineRenderPoint
{
	public Vector3 Pos;
	public Vector3 Normal;
	public int Segment;
}
