// Stand-in for the Unity engine: Screen, Camera (real perspective and orthographic projection, no drawing), GL (no-ops).

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280 by 720 here, whereas Unity reports the actual size of
		/// the window or display.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		float aspect => pixelRect.width / pixelRect.height;

		// Half the view height at a distance along the view direction.
		float HalfHeight(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3(0.5f + l.x / (2 * h * aspect), 0.5f + l.y / (2 * h), l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

		// Nothing is drawn; a render into a target leaves it cleared.
		public void Render()
		{
			if (targetTexture != null)
				targetTexture.Clear(Color.black);
		}
	}

	public static class GL
	{
		public const int LINES = 1, TRIANGLE_STRIP = 5;
		/// <summary>
		/// These GL calls are empty, so nothing is drawn; in Unity they issue immediate-mode
		/// drawing commands.
		/// </summary>
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero, One }
}
