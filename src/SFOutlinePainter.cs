using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints outline styles onto the segments of Splines under the finger (or erases them).
/// </summary>
public class SFOutlinePainter : MonoBehaviour
{
	public List<SFSpline> Splines = new List<SFSpline>();
	public int SelectedStyle;
	public bool Erase;
	public float BrushRadius = 0.5f;

	public void OnStyleSelected(int style)
	{
		SelectedStyle = style;
	}

	public void OnEraseToggled(bool erase)
	{
		Erase = erase;
	}

	/// <summary>
	/// Returns false while one finger paints; other touches go on to the editor (pan and zoom).
	/// </summary>
	public bool CheckInput()
	{
		if (Input.touchCount != 1)
		{
			return true;
		}
		Vector3 world = SFGooEditor.ScreenToWorld(Input.touches[0].position);
		foreach (SFSpline spline in Splines)
		{
			bool changed = false;
			foreach (SFSplineRenderPoint rp in spline.RenderPoints)
			{
				Vector3 p = spline.transform.TransformPoint(rp.Pos);
				if (((Vector2)(p - world)).magnitude > BrushRadius)
				{
					continue;
				}
				SFSplinePoint pt = spline.Points[rp.Segment];
				if (pt.Styles.Length <= SelectedStyle)
				{
					System.Array.Resize(ref pt.Styles, SelectedStyle + 1);
				}
				if (pt.Styles[SelectedStyle] != !Erase)
				{
					pt.Styles[SelectedStyle] = !Erase;
					changed = true;
				}
			}
			if (changed)
			{
				spline.BuildMesh(spline.RenderPoints);
				SFGooGlobals.Modified = true;
			}
		}
		return false;
	}
}
