using UnityEngine;

/// <summary>
/// The goal: the goo touching it finishes the level through the HUD.
/// </summary>
public class SFLevelEnd : MonoBehaviour {

	bool _reached = false;

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (_reached)
		{
			return;
		}
		SFGoo goo = coll.GetComponentInParent<SFGoo>();
		if (goo == null || goo.IsDead())
		{
			return;
		}
		SFHUD hud = FindObjectOfType<SFHUD>();
		if (hud != null)
		{
			_reached = true;
			hud.ShowFinishMenu();
		}
	}
}
