/*
 * Moves a body up and down around its starting height. After an initial hold, each physics step
 * nudges its vertical velocity by 0.1 toward MaxVel or MinVel, reverses direction once the body
 * leaves the band, and mirrors the direction in an Animator bool.
 */
using UnityEngine;

public class SFMedussa : MonoBehaviour {

    public float range;
    public Rigidbody2D rig;
    public Animator anim;
    public float MinVel = -1;
    public float MaxVel = 3;

    public float Delay;
    /// <summary>
    /// Until this time FixedUpdate keeps the body still; Start sets it, and OnEnable resets it as
    /// well when GlobalDelay is false.
    /// </summary>
    private float _holdUntilTime;

    public bool GlobalDelay = true;


    private float starty;
    /// <summary>
    /// Starts false, so the first motion is downward.
    /// </summary>
    private bool move_up;


	// Use this for initialization
	void Start () {
        starty = this.transform.position.y;
        _holdUntilTime = Time.time + Delay;
	}

    private void OnEnable()
    {
        if(!GlobalDelay)
            _holdUntilTime = Time.time + Delay;
    }

	void FixedUpdate () {
        if (Time.time < _holdUntilTime)
        {
            rig.velocity = Vector2.zero;
            return;
        }
        if (move_up == true)
        {
            if(rig.velocity.y < MaxVel)
                rig.velocity += new Vector2(0, 0.1f);
            // The upper turn point is range - 1 above the start and the lower one is range below
            // it; e.g. range 5 from y 0 turns down above 4 and up below -5.
            if (this.transform.position.y > starty + range - 1)
            {
                move_up = false;
                if (anim != null)
                {
                    anim.SetBool("move_up", false);
                }
            }
        }
        else
        {
            if (rig.velocity.y > MinVel)
                rig.velocity -= new Vector2(0, 0.1f);
            if (this.transform.position.y < starty - range)
            {
                move_up = true;
                if (anim != null)
                {
                    anim.SetBool("move_up", true);
                }
            }
        }
    }
}
