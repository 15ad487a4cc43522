using UnityEngine;

/// <summary>
/// An orb of the level: the goo collects it once on contact, and it hides.
/// </summary>
public class SFCollectible : MonoBehaviour {

	bool _collected = false;

	void Awake()
	{
		// The prefab panel's orb is not one of the level's.
		if (GetComponentInParent<SFPrefabCategory>() == null)
		{
			SFGooGlobals.Collectibles.Add(this);
		}
	}

	void OnDestroy()
	{
		SFGooGlobals.Collectibles.Remove(this);
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (_collected)
		{
			return;
		}
		SFGoo goo = coll.GetComponentInParent<SFGoo>();
		if (goo == null || goo.IsDead())
		{
			return;
		}
		_collected = true;
		goo.CollectibleCount++;
		gameObject.SetActive(false);
	}
}
