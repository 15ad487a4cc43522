// Stand-in for the Unity engine: RectTransform, Canvas and CanvasGroup (UI layout rectangles, no rendering).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		// The point of the parent's rect that the anchors and pivot refer to, in the parent's local space.
		Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if (p == null)
				return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference(); }
			set { Vector2 p = value + AnchorReference(); localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Vector2 s = sizeDelta;
				RectTransform p = parent as RectTransform;
				if (p != null)
				{
					Rect r = p.rect;
					s = new Vector2(s.x + r.width * (anchorMax.x - anchorMin.x), s.y + r.height * (anchorMax.y - anchorMin.y));
				}
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;

		// False when an enabled group on t or up its parents has the flag off.
		internal static bool Allow(Transform t, System.Func<CanvasGroup, bool> flag)
		{
			for (; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !flag(g))
					return false;
			}
			return true;
		}
	}
}
