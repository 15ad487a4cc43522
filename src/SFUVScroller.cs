/*
 * Scrolls the main texture of each listed material. The offset comes from total time rather than
 * being accumulated, so USpeed 0.5 at 10 s gives a U offset of 5.
 */
using UnityEngine;

public class SFUVScroller : MonoBehaviour
{
	public Material[] Materials = null;
	public float USpeed = 0;
	public float VSpeed = 0;

	void Update()
	{
		foreach (Material material in Materials)
		{
			material.SetTextureOffset("_MainTex", new Vector2(Time.time * USpeed, Time.time * VSpeed));
		}
	}

}
