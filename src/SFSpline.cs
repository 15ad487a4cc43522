/*
 * Builds a 2D shape from a closed outline of local-space points. BuildMesh copies the outline,
 * triangulates it by ear clipping for the fill, gives the same points to the polygon collider and
 * recreates one LineRenderer per styled run. Points holds per-segment style flags, reached through
 * each render point's Segment. Painters change those flags and call BuildMesh again.
 * SmoothRenderPoints and UpdateNormals work on RenderPoints in place.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A painted shape: its outline (RenderPoints, in local space) gives the fill mesh and the
/// PolygonCollider2D; each outline segment (Points) can carry outline styles, drawn as lines.
/// </summary>
public class SFSpline : MonoBehaviour
{
	public SFSplinePoint[] Points = new SFSplinePoint[0];
	public List<SFSplineRenderPoint> RenderPoints = new List<SFSplineRenderPoint>();
	public bool Fill = true;
	public Material FillMaterial;
	public float FillUScale = 0.25f;
	public float FillVScale = 0.25f;
	public SFSplineStyles Styles;
	public GameObject CollectiblePrefab;

	readonly List<GameObject> _outlines = new List<GameObject>();
	Material _materialSource;

	/// <summary>
	/// Rebuilds mesh, collider and outlines from the outline. The segments are kept while their
	/// count matches the outline; otherwise each point gets a fresh segment without styles.
	/// </summary>
	public void BuildMesh(List<SFSplineRenderPoint> points)
	{
		// Copying the list keeps later changes to the caller's list out of RenderPoints, but the
		// point objects themselves stay shared.
		RenderPoints = new List<SFSplineRenderPoint>(points);
		int count = RenderPoints.Count;
		if (Points.Length != count)
		{
			Points = new SFSplinePoint[count];
			for (int i = 0; i < count; i++)
			{
				Points[i] = new SFSplinePoint(RenderPoints[i].Pos, Vector3.zero, Vector3.zero, false);
				// Style arrays are sized to the Styles material count, or left empty when Styles
				// is null; HasStyle's length check handles both.
				Points[i].Styles = new bool[Styles != null ? Styles.Materials.Length : 0];
				RenderPoints[i].Segment = i;
			}
		}

		Vector3[] vertices = new Vector3[count];
		Vector2[] uv = new Vector2[count];
		Vector2[] outline = new Vector2[count];
		for (int i = 0; i < count; i++)
		{
			Vector3 p = RenderPoints[i].Pos;
			vertices[i] = new Vector3(p.x, p.y, 0);
			// The UVs scale with local position, so the fill texture tiles: with a scale of 0.25,
			// a point at x = 8 gets u = 2.
			uv[i] = new Vector2(p.x * FillUScale, p.y * FillVScale);
			outline[i] = p;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		// With Fill off the triangle list is empty, so the mesh keeps its vertices and bounds but
		// draws nothing.
		mesh.triangles = Fill ? Triangulate(outline) : new int[0];
		mesh.RecalculateBounds();

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		filter.mesh = mesh;
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		// The material is reassigned only when FillMaterial changes; a null FillMaterial leaves
		// the renderer's material as it was.
		if (FillMaterial != null && FillMaterial != _materialSource)
		{
			meshRenderer.sharedMaterial = FillMaterial;
			_materialSource = FillMaterial;
		}

		PolygonCollider2D col = GetComponent<PolygonCollider2D>();
		if (col == null)
		{
			col = gameObject.AddComponent<PolygonCollider2D>();
		}
		col.points = outline;

		BuildOutlines();
	}

	bool HasStyle(int renderPoint, int style)
	{
		// Goes through the render point's Segment, so several render points can share one
		// segment's flags; styles beyond the array count as off.
		bool[] styles = Points[RenderPoints[renderPoint].Segment].Styles;
		return style < styles.Length && styles[style];
	}

	/// <summary>
	/// One line per run of consecutive segments carrying a style; a style on every segment closes
	/// the loop.
	/// </summary>
	void BuildOutlines()
	{
		foreach (GameObject outline in _outlines)
		{
			Destroy(outline);
		}
		_outlines.Clear();
		if (Styles == null)
		{
			return;
		}
		int count = RenderPoints.Count;
		for (int s = 0; s < Styles.Materials.Length; s++)
		{
			// start is the first point without style s, and the scan begins just after it so no
			// run is split at index 0; if every point has the style, start equals count.
			int start = 0;
			while (start < count && HasStyle(start, s))
			{
				start++;
			}
			List<Vector3> run = new List<Vector3>();
			for (int k = 1; k <= count; k++)
			{
				int i = (start + k) % count;
				bool styled = HasStyle(i, s);
				if (styled || run.Count > 0)
				{
					run.Add(RenderPoints[i].Pos);
				}
				// A run ends at the first unstyled point, which is still added to finish the last
				// segment, or after a full lap. Example: with count 5 and style on points 1 and 2,
				// start is 0 and one line goes through points 1, 2 and 3.
				if (run.Count > 0 && (!styled || k == count))
				{
					// When every point is styled, the run starts at point 1; repeating its first
					// point closes the loop.
					if (start == count)
					{
						run.Add(run[0]);
					}
					AddOutline(run, Styles.Materials[s]);
					run = new List<Vector3>();
				}
			}
		}
	}

	void AddOutline(List<Vector3> run, Material material)
	{
		GameObject go = new GameObject("Outline");
		go.transform.SetParent(transform, false);
		LineRenderer line = go.AddComponent<LineRenderer>();
		line.useWorldSpace = false;
		line.material = material;
		line.SetWidth(Styles.Width, Styles.Width);
		line.SetVertexCount(run.Count);
		for (int i = 0; i < run.Count; i++)
		{
			// Each vertex is offset by -0.01 in local z from the fill's plane at z 0.
			line.SetPosition(i, run[i] + new Vector3(0, 0, -0.01f));
		}
		_outlines.Add(go);
	}

	public void SmoothRenderPoints()
	{
		int n = RenderPoints.Count;
		if (n < 3)
		{
			return;
		}
		Vector3[] smoothed = new Vector3[n];
		for (int i = 0; i < n; i++)
		{
			// Weights 1-2-1 over each point and its two neighbours, wrapping around the outline: a
			// point at (0,0) between (-1,0) and (1,2) moves to (0,0.5). Results go to a separate
			// array, so each point uses unsmoothed neighbours.
			smoothed[i] = (RenderPoints[(i + n - 1) % n].Pos + RenderPoints[i].Pos * 2 + RenderPoints[(i + 1) % n].Pos) * 0.25f;
		}
		for (int i = 0; i < n; i++)
		{
			RenderPoints[i].Pos = smoothed[i];
		}
		// Moving the points changes their tangents, so the normals are recomputed.
		UpdateNormals(RenderPoints);
	}

	static float SignedArea(IList<Vector2> pts)
	{
		float area = 0;
		for (int i = 0; i < pts.Count; i++)
		{
			Vector2 a = pts[i];
			Vector2 b = pts[(i + 1) % pts.Count];
			// Shoelace sum: the result is positive for counter-clockwise winding with x to the
			// right and y up.
			area += a.x * b.y - b.x * a.y;
		}
		return area * 0.5f;
	}

	/// <summary>
	/// Outward normals from the neighbours of each point, whichever way the outline winds.
	/// </summary>
	public static void UpdateNormals(List<SFSplineRenderPoint> points)
	{
		int n = points.Count;
		List<Vector2> pts = points.ConvertAll(p => (Vector2)p.Pos);
		float sign = SignedArea(pts) >= 0 ? 1 : -1;
		for (int i = 0; i < n; i++)
		{
			// The tangent runs from the previous point to the next; (t.y, -t.x) points outward on
			// a counter-clockwise outline, and sign flips it for clockwise ones.
			Vector2 t = pts[(i + 1) % n] - pts[(i + n - 1) % n];
			points[i].Normal = new Vector3(t.y, -t.x, 0).normalized * sign;
		}
	}

	public static bool Contains(List<SFSplineRenderPoint> points, Vector2 p)
	{
		bool inside = false;
		for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
		{
			Vector3 a = points[i].Pos;
			Vector3 b = points[j].Pos;
			// Even-odd ray cast toward +x. The half-open y test skips horizontal edges, which
			// avoids dividing by zero, and counts a shared vertex only once.
			if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
			{
				inside = !inside;
			}
		}
		return inside;
	}

	static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}

	/// <summary>
	/// Ear clipping of a simple polygon.
	/// </summary>
	static int[] Triangulate(Vector2[] pts)
	{
		List<int> idx = new List<int>();
		for (int i = 0; i < pts.Length; i++)
		{
			idx.Add(i);
		}
		// The ear test below assumes counter-clockwise order, so clockwise input is reversed
		// first.
		if (SignedArea(pts) < 0)
		{
			idx.Reverse();
		}
		List<int> tris = new List<int>();
		bool clipped = true;
		// Stops after a full pass finds no ear, leaving any remaining vertices untriangulated.
		while (idx.Count > 3 && clipped)
		{
			clipped = false;
			for (int i = 0; i < idx.Count && !clipped; i++)
			{
				int a = idx[(i + idx.Count - 1) % idx.Count];
				int b = idx[i];
				int c = idx[(i + 1) % idx.Count];
				// A right turn makes a reflex corner, which can't be an ear; collinear corners
				// (cross 0) are still tried.
				if (Cross(pts[b] - pts[a], pts[c] - pts[b]) < 0)
				{
					continue;
				}
				clipped = true;
				foreach (int j in idx)
				{
					// Any other remaining vertex strictly inside triangle a-b-c blocks the ear;
					// vertices on its edges do not.
					if (j != a && j != b && j != c && Cross(pts[b] - pts[a], pts[j] - pts[a]) > 0 &&
						Cross(pts[c] - pts[b], pts[j] - pts[b]) > 0 && Cross(pts[a] - pts[c], pts[j] - pts[c]) > 0)
					{
						clipped = false;
						break;
					}
				}
				if (clipped)
				{
					tris.Add(a);
					tris.Add(b);
					tris.Add(c);
					// Removing b shrinks the polygon; clipped ends this pass, and the next pass
					// starts again from index 0.
					idx.RemoveAt(i);
				}
			}
		}
		// The last three indices form the final triangle; with fewer than three points no
		// triangles come out.
		if (idx.Count == 3)
		{
			tris.AddRange(idx);
		}
		return tris.ToArray();
	}
}
