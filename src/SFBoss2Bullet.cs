using UnityEngine;

/// <summary>
/// A boss 2 bullet: flies along its right, easing sideways into its lane (ypos lanes of
/// LaneHeight), hurts the goo on contact and is gone after Life seconds.
/// </summary>
public class SFBoss2Bullet : MonoBehaviour {

	public float ypos = 0;
	public float Speed = 8;
	public float LaneHeight = 2;
	public float Life = 7;

	Vector3 _start;
	float _lane;
	float _distance;

	void Start()
	{
		_start = transform.position;
		Destroy(gameObject, Life);
	}

	void Update()
	{
		_distance += Speed * Time.deltaTime;
		_lane = Mathf.Lerp(_lane, ypos * LaneHeight, 2 * Time.deltaTime);
		transform.position = _start + transform.right * _distance + transform.up * _lane;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		SFGoo goo = coll.GetComponentInParent<SFGoo>();
		if (goo == null)
		{
			return;
		}
		goo.Injure();
		Destroy(gameObject);
	}
}
