using UnityEngine;

/// <summary>
/// Turns its object about Z at speed times ten degrees a second.
/// </summary>
public class spin : MonoBehaviour {

	public float speed = 5;

	void Update()
	{
		Vector3 euler = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(euler.x, euler.y, euler.z + speed * 10 * Time.deltaTime);
	}
}
