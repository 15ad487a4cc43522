using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A click calls OnClickAction; PlayGlowEffect starts the glow animation of its Animator.
/// </summary>
public class SFTheButton : MonoBehaviour, IPointerClickHandler
{
	public UnityAction OnClickAction;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClickAction != null)
		{
			OnClickAction();
		}
	}

	public void PlayGlowEffect()
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("Glow");
		}
	}
}
