/*
 * Gives keyboard control of a rolling ball and a camera that follows it with a dead zone. Space
 * jumps only while a collision is active, A and D push sideways, horizontal speed is capped at 3
 * and spin at 800. The camera moves only when the ball leaves 0.2 horizontally or 1 vertically
 * from it.
 */
using UnityEngine;

public class SFBall : MonoBehaviour {

    public Camera MainCamera;
    
    bool _grounded;

	void Update () {
	
		Rigidbody2D rig = gameObject.GetComponent<Rigidbody2D>();
		Vector2 vel = rig.velocity;
		if (Input.GetKey (KeyCode.Space) && _grounded) {
			// Holding Space keeps resetting upward speed to 3.5 every frame while grounded.
			vel.y = 3.5f;
		}
		if (Input.GetKey (KeyCode.D)) {
			rig.AddForce (new Vector2 (5, 0));
		}
		if (Input.GetKey (KeyCode.A)) {
			rig.AddForce (new Vector2 (-5, 0));
		}
        vel.x = Mathf.Clamp(vel.x, -3, 3);
		rig.angularVelocity = Mathf.Clamp(rig.angularVelocity, -800, 800);
		rig.velocity = vel;
		
        Vector3 camPos = MainCamera.transform.position;
		Vector3 dist = transform.position - MainCamera.transform.position;
		float rightBorder = 0.2f; 
		float newCameraX = camPos.x;
		// Example: camera x 0 and ball x 0.5 give dist 0.5, so the camera moves to 0.3 and the
		// ball sits on the dead-zone edge.
		if (dist.x > rightBorder) {
			newCameraX = transform.position.x - rightBorder;
		}
		else if (dist.x < -rightBorder) {
			newCameraX = transform.position.x + rightBorder;
		}
		
		float topBorder = 1;
		float newCameraY = camPos.y;
		if (dist.y > topBorder) {
			newCameraY = transform.position.y - topBorder;
		}
		if (dist.y < -topBorder) {
			newCameraY = transform.position.y + topBorder;
		}
		
        MainCamera.transform.position = new Vector3(newCameraX, newCameraY, camPos.z);
	}

	public void OnCollisionEnter2D (Collision2D col) {
        _grounded = true;	
	}

	public void OnCollisionExit2D (Collision2D col) {
        _grounded = false;

	}



}
