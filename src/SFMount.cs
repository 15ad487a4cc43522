using UnityEngine;

/// <summary>
/// Something the goo can ride: the goo touching it is its rider until it leaves.
/// </summary>
public class SFMount : MonoBehaviour {

	SFGoo _rider;

	public SFGoo GetRider()
	{
		return _rider;
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		SFGoo goo = coll.gameObject.GetComponentInParent<SFGoo>();
		if (goo != null)
		{
			_rider = goo;
		}
	}

	void OnCollisionExit2D(Collision2D coll)
	{
		if (coll.gameObject.GetComponentInParent<SFGoo>() == _rider)
		{
			_rider = null;
		}
	}
}
