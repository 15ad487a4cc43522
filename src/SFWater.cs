using UnityEngine;

/// <summary>
/// A pool of water: CreateWater sizes the water's surface object to its box collider.
/// </summary>
public class SFWater : MonoBehaviour {

	public Transform WaterBody;

	void Start()
	{
		CreateWater();
	}

	public void CreateWater()
	{
		BoxCollider2D col = GetComponentInChildren<BoxCollider2D>();
		if (col == null || WaterBody == null)
		{
			return;
		}
		WaterBody.localPosition = new Vector3(col.offset.x, col.offset.y, WaterBody.localPosition.z);
		WaterBody.localScale = new Vector3(col.size.x, col.size.y, 1);
	}
}
