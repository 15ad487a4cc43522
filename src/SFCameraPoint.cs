using UnityEngine;

/// <summary>
/// A camera area: while the goo is within distance of it, the camera takes its zoom and offset,
/// or centres on the point when zoom_point is set.
/// </summary>
public class SFCameraPoint : MonoBehaviour {

	// The zoom the camera has now; a new level starts from 0.
	public static float gzoom = 0;

	public Vector2 distance = new Vector2(5, 5);
	public float zoom_level = 0;
	public bool zoom_point = false;
	public Vector2 offset = Vector2.zero;

	public bool Contains(Vector3 pos)
	{
		Vector3 d = pos - transform.position;
		return Mathf.Abs(d.x) <= distance.x && Mathf.Abs(d.y) <= distance.y;
	}
}
