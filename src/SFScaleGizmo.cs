using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scales ScaledTransform by a finger drag: the scale follows the finger's distance from the
/// object's centre compared with where the drag began, in steps of 0.1 while Snap is on.
/// </summary>
public class SFScaleGizmo : MonoBehaviour
{
	public Transform ScaledTransform;
	public bool Snap = true;
	public UnityAction OnScaledAction;

	Vector3 _startScale;
	float _startDistance;

	void Update()
	{
		if (ScaledTransform == null || Input.touchCount != 1)
		{
			return;
		}
		Touch touch = Input.touches[0];
		Vector2 p = SFGooEditor.ScreenToWorld(touch.position);
		float distance = (p - (Vector2)ScaledTransform.position).magnitude;
		if (touch.phase == TouchPhase.Began)
		{
			_startScale = ScaledTransform.localScale;
			_startDistance = distance;
			return;
		}
		if (_startDistance < 0.01f)
		{
			return;
		}
		float factor = Mathf.Max(distance / _startDistance, 0.05f);
		Vector3 scale = new Vector3(_startScale.x * factor, _startScale.y * factor, _startScale.z);
		if (Snap)
		{
			scale.x = Mathf.Max(Mathf.Round(scale.x * 10) / 10, 0.1f);
			scale.y = Mathf.Max(Mathf.Round(scale.y * 10) / 10, 0.1f);
		}
		if (scale != ScaledTransform.localScale)
		{
			ScaledTransform.localScale = scale;
			SFGooGlobals.Modified = true;
			if (OnScaledAction != null)
			{
				OnScaledAction();
			}
		}
	}
}
