using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints orbs (collectibles): one per grid cell where the finger passes, or, in free mode, one
/// exactly where the finger lands. Erase removes orbs under the finger.
/// </summary>
public class SFOrbsPainter : MonoBehaviour
{
	public GameObject OrbPrefab;
	public float CellSize = 1;
	public bool Erase;
	public bool FreeMode;

	public Dictionary<int, SFCollectible> Orbs = new Dictionary<int, SFCollectible>();
	public List<SFCollectible> FreeOrbs = new List<SFCollectible>();

	public void OnEraseToggled(bool erase)
	{
		Erase = erase;
	}

	public void OnFreeModeToggled(bool free)
	{
		FreeMode = free;
	}

	/// <summary>
	/// Returns false while one finger paints; other touches go on to the editor (pan and zoom).
	/// </summary>
	public bool CheckInput()
	{
		if (Input.touchCount != 1)
		{
			return true;
		}
		Touch touch = Input.touches[0];
		Vector3 p = SFGooEditor.ScreenToWorld(touch.position);
		if (Erase)
		{
			AddOrb(p.x, p.y, false);
			FreeOrbs.RemoveAll(orb =>
			{
				bool hit = orb != null && ((Vector2)(orb.transform.position - p)).magnitude < CellSize * 0.5f;
				if (hit)
				{
					Destroy(orb.gameObject);
				}
				return hit;
			});
		}
		else if (!FreeMode)
		{
			AddOrb(p.x, p.y, true);
		}
		else if (touch.phase == TouchPhase.Began)
		{
			AddFreeOrb(p.x, p.y);
		}
		SFGooGlobals.Modified = true;
		return false;
	}

	/// <summary>
	/// Adds (or removes) the orb of the grid cell holding the point; an orb sits at its cell's
	/// centre, so saved positions load into the same cells.
	/// </summary>
	public void AddOrb(float x, float y, bool add)
	{
		int cx = Mathf.RoundToInt(x / CellSize);
		int cy = Mathf.RoundToInt(y / CellSize);
		int key = (cx & 0xFFFF) | (cy << 16);
		SFCollectible orb;
		if (Orbs.TryGetValue(key, out orb))
		{
			if (!add)
			{
				if (orb != null)
				{
					Destroy(orb.gameObject);
				}
				Orbs.Remove(key);
			}
			return;
		}
		if (add)
		{
			Orbs[key] = CreateOrb(cx * CellSize, cy * CellSize);
		}
	}

	public void AddFreeOrb(float x, float y)
	{
		FreeOrbs.Add(CreateOrb(x, y));
	}

	SFCollectible CreateOrb(float x, float y)
	{
		GameObject go = (GameObject)Instantiate(OrbPrefab, new Vector3(x, y, 0), Quaternion.identity);
		return go.GetComponent<SFCollectible>();
	}

	public void Clear()
	{
		FreeOrbs.AddRange(Orbs.Values);
		foreach (SFCollectible orb in FreeOrbs)
		{
			if (orb != null)
			{
				Destroy(orb.gameObject);
			}
		}
		Orbs.Clear();
		FreeOrbs.Clear();
	}
}
