/*
 * Start hooks DrawLines into the main camera's SFOpenGlRenderer, so that camera must carry one.
 * Update, on a single touch, picks a corner within HandleSize when the touch begins and then moves
 * it with the finger every frame.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Shows a rectangle variable (RectBounds, world units) and, while CanEdit, lets a finger drag
/// its nearest corner; each change goes to OnRectangleChanged.
/// </summary>
public class SFRectGizmo : MonoBehaviour
{
	public Rect RectBounds;
	public bool CanEdit;
	public float HandleSize = 1;
	public UnityAction<Rect> OnRectangleChanged;

	int _corner = -1;

	void Start()
	{
		Camera.main.GetComponent<SFOpenGlRenderer>().OnDrawWorldAction += DrawLines;
	}

	/// <summary>
	/// Corner indices are 0 (xMin,yMin), 1 (xMax,yMin), 2 (xMin,yMax) and 3 (xMax,yMax): even
	/// indices use xMin, indices below 2 use yMin.
	/// </summary>
	Vector2 Corner(int i)
	{
		return new Vector2(i % 2 == 0 ? RectBounds.xMin : RectBounds.xMax, i < 2 ? RectBounds.yMin : RectBounds.yMax);
	}

	void Update()
	{
		if (!CanEdit || Input.touchCount != 1)
		{
			_corner = -1;
			return;
		}
		Touch touch = Input.touches[0];
		Vector2 p = SFGooEditor.ScreenToWorld(touch.position);
		if (touch.phase == TouchPhase.Began)
		{
			_corner = -1;
			// When several corners lie within HandleSize, the last one in index order wins.
			for (int i = 0; i < 4; i++)
			{
				if ((Corner(i) - p).magnitude < HandleSize)
				{
					_corner = i;
				}
			}
		}
		if (_corner < 0)
		{
			return;
		}
		Rect r = RectBounds;
		if (_corner % 2 == 0)
		{
			r.xMin = p.x;
		}
		else
		{
			r.xMax = p.x;
		}
		if (_corner < 2)
		{
			r.yMin = p.y;
		}
		else
		{
			r.yMax = p.y;
		}
		RectBounds = r;
		if (OnRectangleChanged != null)
		{
			OnRectangleChanged(r);
		}
	}

	void DrawLines()
	{
		if (!isActiveAndEnabled)
		{
			return;
		}
		GL.Begin(GL.LINES);
		GL.Color(CanEdit ? Color.yellow : Color.green);
		// Links each corner to a neighbour, so the four segments run 0-1, 1-3, 2-0 and 3-2 around
		// the edge.
		int[] next = { 1, 3, 0, 2 };
		for (int i = 0; i < 4; i++)
		{
			GL.Vertex(Corner(i));
			GL.Vertex(Corner(next[i]));
		}
		GL.End();
	}
}
