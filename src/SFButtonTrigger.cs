using UnityEngine;

/// <summary>
/// A button the goo presses: it switches its Target animator ("Active"), starts its TargetMover and
/// tells the target's SFButtonTriggerTarget; with AutoReset it pops up again after AutoResetTime,
/// switching the target back when AutoResetTarget is set.
/// </summary>
public class SFButtonTrigger : MonoBehaviour {

	public Animator Target;
	public SFMover TargetMover;
	public bool AutoReset = false;
	public bool AutoResetTarget = false;
	public float AutoResetTime = 3;

	bool _pressed = false;

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (_pressed || coll.GetComponentInParent<SFGoo>() == null)
		{
			return;
		}
		SetPressed(true, true);
		if (AutoReset)
		{
			SFTimerManager.GetInstance().AddTimer(AutoResetTime, () => {
				if (this != null)
				{
					SetPressed(false, AutoResetTarget);
				}
			}, false);
		}
	}

	void SetPressed(bool pressed, bool switchTarget)
	{
		_pressed = pressed;
		if (!switchTarget)
		{
			return;
		}
		if (Target != null)
		{
			Target.SetBool("Active", pressed);
			SFButtonTriggerTarget target = Target.GetComponent<SFButtonTriggerTarget>();
			if (target != null && target.TriggerHandler != null)
			{
				target.TriggerHandler(pressed);
			}
		}
		if (TargetMover != null)
		{
			TargetMover.Play();
		}
	}
}
