using UnityEngine;

/// <summary>
/// A point of an SFMover's path, from the mover's start position, and the wait there.
/// </summary>
public class SFMoverPoint
{
	public Vector3 Pos;
	public float WaitTime;
}
