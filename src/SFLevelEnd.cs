using UnityEngine;

/// <summary>
/// The goal: the goo touching it finishes the level through the HUD.
/// </summary>
public class SFLevelEnd : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D coll)
	{
		SFGoo goo = coll.GetComponentInParent<SFGoo>();
		if (goo == null || goo.IsDead())
		{
			return;
		}
		SFHUD hud = FindObjectOfType<SFHUD>();
		if (hud != null)
		{
			hud.ShowFinishMenu();
		}
	}
}
