using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints a shape with the finger on a grid of cells centred on this object; Polygonize turns the
/// painted area's outline into shape points. Erase removes cells instead of adding them.
/// </summary>
public class SFFingerPainter : MonoBehaviour
{
	public int GridSize = 80;
	public float CellSize = 0.25f;
	public float BrushRadius = 0.75f;
	public bool Erase;
	public Material FillMaterial;

	bool[,] _cells;
	Vector3? _last;

	void Awake()
	{
		_cells = new bool[GridSize, GridSize];
	}

	void Update()
	{
		if (Input.touchCount != 1 || SFTouchBlocker.IsTouchBlocked())
		{
			_last = null;
			return;
		}
		Vector3 to = transform.InverseTransformPoint(SFGooEditor.ScreenToWorld(Input.touches[0].position));
		// A stroke paints along the way from the finger's last position, so a fast one leaves no gaps.
		Vector3 from = Input.touches[0].phase == TouchPhase.Began ? to : _last ?? to;
		_last = to;
		int steps = (int)((to - from).magnitude / CellSize) + 1;
		for (int i = 0; i <= steps; i++)
		{
			Paint(Vector3.Lerp(from, to, (float)i / steps));
		}
	}

	void Paint(Vector3 local)
	{
		int r = (int)(BrushRadius / CellSize) + 1;
		int cx = Mathf.FloorToInt(local.x / CellSize) + GridSize / 2;
		int cy = Mathf.FloorToInt(local.y / CellSize) + GridSize / 2;
		for (int x = cx - r; x <= cx + r; x++)
		{
			for (int y = cy - r; y <= cy + r; y++)
			{
				if ((CellCenter(x, y) - (Vector2)local).magnitude <= BrushRadius)
				{
					SetCell(x, y, !Erase);
				}
			}
		}
	}

	public void OnEraseToggled(bool erase)
	{
		Erase = erase;
	}

	void SetCell(int x, int y, bool filled)
	{
		// The border stays empty so every painted area has a closed outline.
		if (x > 0 && y > 0 && x < GridSize - 1 && y < GridSize - 1)
		{
			_cells[x, y] = filled;
		}
	}

	bool IsFilled(int x, int y)
	{
		return x >= 0 && y >= 0 && x < GridSize && y < GridSize && _cells[x, y];
	}

	Vector2 CellCenter(int x, int y)
	{
		return new Vector2((x - GridSize / 2 + 0.5f) * CellSize, (y - GridSize / 2 + 0.5f) * CellSize);
	}

	public void ClearShape()
	{
		_cells = new bool[GridSize, GridSize];
	}

	/// <summary>
	/// Traces the cell edges between painted and empty cells (painted side on the left), keeps the
	/// longest loop, drops straight-run corners and cuts the stair steps once.
	/// </summary>
	public List<SFSplineRenderPoint> Polygonize()
	{
		Dictionary<Vector2, List<Vector2>> edges = new Dictionary<Vector2, List<Vector2>>();
		for (int x = 0; x < GridSize; x++)
		{
			for (int y = 0; y < GridSize; y++)
			{
				if (!_cells[x, y])
				{
					continue;
				}
				if (!IsFilled(x, y - 1)) AddEdge(edges, x, y, x + 1, y);
				if (!IsFilled(x + 1, y)) AddEdge(edges, x + 1, y, x + 1, y + 1);
				if (!IsFilled(x, y + 1)) AddEdge(edges, x + 1, y + 1, x, y + 1);
				if (!IsFilled(x - 1, y)) AddEdge(edges, x, y + 1, x, y);
			}
		}

		List<Vector2> best = new List<Vector2>();
		while (edges.Count > 0)
		{
			List<Vector2> loop = new List<Vector2>();
			Vector2 start = new List<Vector2>(edges.Keys)[0];
			Vector2 v = start;
			while (edges.ContainsKey(v))
			{
				loop.Add(v);
				List<Vector2> next = edges[v];
				Vector2 to = next[next.Count - 1];
				next.RemoveAt(next.Count - 1);
				if (next.Count == 0)
				{
					edges.Remove(v);
				}
				v = to;
			}
			if (loop.Count > best.Count)
			{
				best = loop;
			}
		}

		List<Vector2> corners = new List<Vector2>();
		int n = best.Count;
		for (int i = 0; i < n; i++)
		{
			Vector2 prev = best[(i + n - 1) % n];
			Vector2 next = best[(i + 1) % n];
			if ((best[i] - prev).normalized != (next - best[i]).normalized)
			{
				corners.Add(best[i]);
			}
		}

		List<SFSplineRenderPoint> points = new List<SFSplineRenderPoint>();
		n = corners.Count;
		for (int i = 0; i < n; i++)
		{
			Vector2 a = corners[i];
			Vector2 b = corners[(i + 1) % n];
			foreach (float t in new float[] { 0.25f, 0.75f })
			{
				Vector2 p = a + (b - a) * t;
				points.Add(new SFSplineRenderPoint
				{
					Pos = new Vector3((p.x - GridSize / 2) * CellSize, (p.y - GridSize / 2) * CellSize, 0),
					Segment = points.Count
				});
			}
		}
		SFSpline.UpdateNormals(points);
		return points;
	}

	static void AddEdge(Dictionary<Vector2, List<Vector2>> edges, int x0, int y0, int x1, int y1)
	{
		Vector2 from = new Vector2(x0, y0);
		if (!edges.ContainsKey(from))
		{
			edges[from] = new List<Vector2>();
		}
		edges[from].Add(new Vector2(x1, y1));
	}

	/// <summary>
	/// A new shape object at the painter's place, named so a level load finds no prefab for it.
	/// </summary>
	public GameObject CreateSplineObject(List<SFSplineRenderPoint> points)
	{
		GameObject go = new GameObject("Shape");
		go.transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		SFSpline spline = go.AddComponent<SFSpline>();
		spline.Styles = FindObjectOfType<SFSplineStyles>();
		spline.FillMaterial = FillMaterial;
		spline.BuildMesh(points);
		go.AddComponent<SFEditorObject>();
		return go;
	}

	/// <summary>
	/// Paints the cells inside an existing shape, to edit it.
	/// </summary>
	public void Rasterize(SFSpline spline)
	{
		ClearShape();
		for (int x = 0; x < GridSize; x++)
		{
			for (int y = 0; y < GridSize; y++)
			{
				Vector3 world = transform.TransformPoint(CellCenter(x, y));
				if (SFSpline.Contains(spline.RenderPoints, spline.transform.InverseTransformPoint(world)))
				{
					SetCell(x, y, true);
				}
			}
		}
	}

	/// <summary>
	/// Each new outline point takes the styles of the old point nearest to it in the world.
	/// </summary>
	public void TransferStyle(List<SFSplineRenderPoint> oldRenderPoints, SFSplinePoint[] oldPoints, Matrix4x4 oldMatrix,
		List<SFSplineRenderPoint> newRenderPoints, SFSplinePoint[] newPoints, Matrix4x4 newMatrix)
	{
		bool[][] styles = new bool[newPoints.Length][];
		foreach (SFSplineRenderPoint rp in newRenderPoints)
		{
			Vector3 pos = newMatrix.MultiplyPoint(rp.Pos);
			float best = float.MaxValue;
			foreach (SFSplineRenderPoint old in oldRenderPoints)
			{
				float d = (oldMatrix.MultiplyPoint(old.Pos) - pos).sqrMagnitude;
				if (d < best)
				{
					best = d;
					styles[rp.Segment] = (bool[])oldPoints[old.Segment].Styles.Clone();
				}
			}
		}
		for (int i = 0; i < newPoints.Length; i++)
		{
			if (styles[i] != null)
			{
				newPoints[i].Styles = styles[i];
			}
		}
	}
}
