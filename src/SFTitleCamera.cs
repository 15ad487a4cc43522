/*
 * Sways the camera around its start position with Perlin noise, moving it at most about an eighth
 * of a unit on x and y.
 */
using UnityEngine;

public class SFTitleCamera : MonoBehaviour
{
	Vector3 basepos = Vector3.zero;

	void Start()
	{
		basepos = transform.position;
	}

	void LateUpdate()
	{
		transform.position = basepos + new Vector3(-0.5f + Mathf.PerlinNoise(Time.time / 6f, 0f), -0.5f + Mathf.PerlinNoise(0f, Time.time / 4f), 0f) / 4f;
	}
}
