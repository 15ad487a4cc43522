using UnityEngine;

/// <summary>
/// Remembers the last checkpoint the goo touched, with the build index of its level, so a death
/// restarts the level from there.
/// </summary>
public class SFCheckPoint : MonoBehaviour {

	static int _lastLevelId = -1;
	static Vector3 _lastPosition;

	public static void ClearCheckPoints()
	{
		_lastLevelId = -1;
	}

	public static int GetLastCheckPointLevelId()
	{
		return _lastLevelId;
	}

	public static Vector3 GetLastCheckPointPosition()
	{
		return _lastPosition;
	}

	bool IsLast()
	{
		return _lastLevelId == Application.loadedLevel && _lastPosition == transform.position;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (IsLast() || coll.GetComponentInParent<SFGoo>() == null)
		{
			return;
		}
		_lastLevelId = Application.loadedLevel;
		_lastPosition = transform.position;
		SFDebug.Log("Checkpoint reached at " + _lastPosition);
	}
}
