using UnityEngine;

/// <summary>
/// A pool of water: CreateWater sizes the water's surface object to its box collider; bodies in
/// it are slowed and float up.
/// </summary>
public class SFWater : MonoBehaviour {

	public Transform WaterBody;
	public float Buoyancy = 20;
	public float Drag = 2;

	BoxCollider2D _col;

	void Start()
	{
		CreateWater();
	}

	public void CreateWater()
	{
		_col = GetComponentInChildren<BoxCollider2D>();
		if (_col == null || WaterBody == null)
		{
			return;
		}
		WaterBody.localPosition = new Vector3(_col.offset.x, _col.offset.y, WaterBody.localPosition.z);
		WaterBody.localScale = new Vector3(_col.size.x, _col.size.y, 1);
	}

	void OnTriggerStay2D(Collider2D coll)
	{
		Rigidbody2D rig = coll.GetComponent<Rigidbody2D>();
		if (rig == null || rig.isKinematic)
		{
			return;
		}
		float t = Time.fixedDeltaTime;
		rig.velocity = rig.velocity * (1 - Drag * t) + new Vector2(0, Buoyancy * t);
	}
}
