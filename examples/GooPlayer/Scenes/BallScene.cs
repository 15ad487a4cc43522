/*
 * Builds a minimal physics scene: a wide static floor, a tagged main camera, and a ball whose
 * SFBall script is given that camera.
 */
using UnityEngine;

namespace GooPlayer
{
	// The test ball on a floor, with the camera it moves.
	public static class BallScene
	{
		public static void Build()
		{
			GameObject floor = new GameObject("Floor", typeof(BoxCollider2D));
			// A box 1 unit tall centred at y = -0.5 puts the floor's top at y = 0.
			floor.transform.position = new Vector3(0, -0.5f, 0);
			floor.GetComponent<BoxCollider2D>().size = new Vector2(100, 1);
			GameObject cam = new GameObject("Main Camera", typeof(Camera));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0.5f, -10);
			GameObject ball = new GameObject("Ball", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SFBall));
			ball.transform.position = new Vector3(0, 0.45f, 0);
			ball.GetComponent<SFBall>().MainCamera = cam.GetComponent<Camera>();
		}
	}
}
