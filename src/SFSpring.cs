/*
 * When a layer 8 or 15 collider enters the trigger, plays the activation animation and launches
 * the parent goo along the spring's up axis times power.
 */
using UnityEngine;

public class SFSpring : MonoBehaviour {

	public Animator anim;
	public float power = 20;

	void OnTriggerEnter2D (Collider2D coll) {
		if (coll.gameObject.layer == 8 || coll.gameObject.layer == 15) {
			anim.SetTrigger("OnActivate");
			var gooScript = coll.GetComponentInParent<SFGoo>();
			if (gooScript != null) {
				gooScript.GooJump(transform.up * power);
			}
		}
	}

}
