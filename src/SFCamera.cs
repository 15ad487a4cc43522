/*
 * Each LateUpdate finds the goo if needed, takes the zoom and target from the first camera point
 * containing it, and eases both the shared gzoom and the position towards them, with z set to the
 * starting z plus the zoom; ResetPosition does the same without easing and runs at Start.
 */
using UnityEngine;

/// <summary>
/// Follows the goo, taking the zoom and offset of the camera point it is in; shake moves it
/// randomly and dies away.
/// </summary>
public class SFCamera : MonoBehaviour {

	public static float shake = 0;

	public float FollowSpeed = 5;
	public float ZoomSpeed = 2;
	public Vector2 Offset = new Vector2(0, 1);

	SFGoo _goo;
	float _baseZ;

	void Awake()
	{
		_baseZ = transform.position.z;
		shake = 0;
	}

	void Start()
	{
		ResetPosition();
	}

	void LateUpdate()
	{
		if (!FindGoo())
		{
			return;
		}
		float zoom;
		Vector3 target = GetTarget(out zoom);
		float t = Time.deltaTime;
		// The Lerp factor is a per-frame fraction: with ZoomSpeed 2 and a 0.02 s frame, 4% of the
		// gap closes.
		SFCameraPoint.gzoom = Mathf.Lerp(SFCameraPoint.gzoom, zoom, ZoomSpeed * t);
		Vector3 pos = Vector3.Lerp(transform.position, target, FollowSpeed * t);
		pos.z = _baseZ + SFCameraPoint.gzoom;
		if (shake > 0)
		{
			pos += new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake), 0);
			// Shake shrinks by one per second, so 0.5 dies out in half a second.
			shake = Mathf.Max(0, shake - t);
		}
		transform.position = pos;
	}

	bool FindGoo()
	{
		if (_goo == null)
		{
			_goo = FindObjectOfType<SFGoo>();
		}
		return _goo != null;
	}

	Vector3 GetTarget(out float zoom)
	{
		Vector3 gooPos = _goo.GetAveragePos();
		zoom = 0;
		foreach (SFCameraPoint point in FindObjectsOfType<SFCameraPoint>())
		{
			if (point.Contains(gooPos))
			{
				zoom = point.zoom_level;
				Vector3 center = point.zoom_point ? point.transform.position : gooPos;
				return center + (Vector3)point.offset;
			}
		}
		return gooPos + (Vector3)Offset;
	}

	public void ResetPosition()
	{
		if (!FindGoo())
		{
			return;
		}
		float zoom;
		Vector3 target = GetTarget(out zoom);
		SFCameraPoint.gzoom = zoom;
		transform.position = new Vector3(target.x, target.y, _baseZ + zoom);
	}
}
