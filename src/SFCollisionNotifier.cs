using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Passes the collisions of its object on to CollisionEnterHandler.
/// </summary>
public class SFCollisionNotifier : MonoBehaviour {

	public UnityAction<Collision2D> CollisionEnterHandler;

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (CollisionEnterHandler != null)
		{
			CollisionEnterHandler(coll);
		}
	}
}
