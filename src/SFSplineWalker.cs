using UnityEngine;

/// <summary>
/// The goo on the map path: after an optional delay it walks point by point to its destination
/// point, one point per level. The destination index is kept in PlayerPrefs, so the map opens
/// where the last level was chosen.
/// </summary>
public class SFSplineWalker : MonoBehaviour
{
	public Transform[] PathPoints;
	public float PointsPerSecond = 2f;

	private const string PathIndexKey = "MapWalkerPathIndex";
	private float _position;
	private float _delay;

	public int GetCurrentPathIndex()
	{
		return PlayerPrefs.GetInt(PathIndexKey, 0);
	}

	public void SetDestinationIndex(int index, float delay = 0)
	{
		PlayerPrefs.SetInt(PathIndexKey, (int)Mathf.Clamp(index, 0, PathPoints.Length - 1));
		_delay = delay;
	}

	/// <summary>
	/// The map opens with the walker standing at its stored point.
	/// </summary>
	public void OnMapScreenEnabled()
	{
		_position = GetCurrentPathIndex();
		PlaceAt(_position);
	}

	void Update()
	{
		if (_delay > 0)
		{
			_delay -= Time.deltaTime;
			return;
		}

		float target = GetCurrentPathIndex();
		float step = PointsPerSecond * Time.deltaTime;
		_position = Mathf.Abs(target - _position) <= step ? target : _position + (target > _position ? step : -step);
		PlaceAt(_position);
	}

	private void PlaceAt(float position)
	{
		int from = (int)Mathf.Floor(position);
		int to = (int)Mathf.Min(from + 1, PathPoints.Length - 1);
		Vector3 start = PathPoints[from].position;
		transform.position = start + (PathPoints[to].position - start) * (position - from);
	}
}
