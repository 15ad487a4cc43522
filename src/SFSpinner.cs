/*
 * Spins an object by speed degrees per second: through the rigidbody's angular velocity if one is
 * assigned, otherwise by rotating the transform about y each physics step.
 */
using UnityEngine;

public class SFSpinner : MonoBehaviour {

	public Rigidbody2D rig;
	public float speed = 10;

	private float _angle = 0;

	void FixedUpdate () {
		if (rig != null) {
			rig.angularVelocity = speed;
		}
		else {
			var euler = transform.rotation.eulerAngles;
			// Angle accumulates separately; x and z come from the current rotation while y is
			// overwritten.
			_angle += speed*Time.fixedDeltaTime;
			transform.rotation = Quaternion.Euler(euler.x, _angle, euler.z);
		}
	}

}
