using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Records a mover's path: move the object with the selection gizmo and add a point at each stop.
/// Points are offsets from where the object stood when recording began; Exit puts it back there.
/// </summary>
public class SFAnimatorTool : MonoBehaviour
{
	public Text PointsText;
	public float WaitTime = 0.5f;

	SFMover _mover;
	Vector3 _origin;

	public void SetMover(SFMover mover)
	{
		_mover = mover;
		_origin = mover.transform.position;
		mover.Points = new SFMoverPoint[] { new SFMoverPoint { Pos = Vector3.zero, WaitTime = WaitTime } };
		UpdateText();
	}

	public void OnAddPointClicked()
	{
		SFMoverPoint[] points = _mover.Points;
		System.Array.Resize(ref points, points.Length + 1);
		points[points.Length - 1] = new SFMoverPoint { Pos = _mover.transform.position - _origin, WaitTime = WaitTime };
		_mover.Points = points;
		SFGooGlobals.Modified = true;
		UpdateText();
	}

	void UpdateText()
	{
		PointsText.text = "Points: " + _mover.Points.Length;
	}

	public void Exit()
	{
		if (_mover != null)
		{
			_mover.transform.position = _origin;
			_mover = null;
		}
		gameObject.SetActive(false);
		FindObjectOfType<SFSelectionGizmo>().UpdateGizmo();
	}
}
