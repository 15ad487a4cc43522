using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// A level on the map: its data, its lock, and the mode ("leg") buttons and mission gears made from
/// the map's templates. A click selects it unless it is locked or disabled; the legs show while it
/// is selected. The unlock animation's end (an animation event) finishes the unlock.
/// </summary>
public class SFLevelButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
	public int UniqueId;
	public int LevelIndex;
	public string LevelName;
	public Text LevelNameText;
	public bool IsFirstLevel;
	public bool IsBonusLevel;
	public bool IsBossLevel;
	public bool HasSurvival;
	public bool HasTimeTrial;
	public int TimeTrialSecs = 120;
	public GameObject LockIcon;

	[HideInInspector] public bool NormalModeCompleted;
	[HideInInspector] public bool SurvivalModeCompleted;
	[HideInInspector] public bool TimetrialModeCompleted;

	public UnityAction<SFLevelButton> OnSelected;
	public UnityAction<SFLevelButton> OnUnLocked;
	public UnityAction<SFLevelButton> OnUnLockedFinished;
	public UnityAction<SFLevelButton> OnFocus;
	public UnityAction<int> OnLegClickedAction;

	private bool _locked;
	private bool _selected;
	private List<GameObject> _legs = new List<GameObject>();

	public void OnPointerClick(PointerEventData data)
	{
		if (!_locked && OnSelected != null)
		{
			OnSelected(this);
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		if (!_locked && OnFocus != null)
		{
			OnFocus(this);
		}
	}

	public void SetLocked(bool locked)
	{
		_locked = locked;
		LockIcon.SetActive(locked);
		GetComponent<Animator>().SetBool("Locked", locked);
	}

	public bool IsLocked()
	{
		return _locked;
	}

	public void SetSelected(bool selected)
	{
		_selected = selected;
		foreach (GameObject leg in _legs)
		{
			leg.SetActive(selected);
		}
	}

	/// <summary>
	/// Makes mode button index from the template (an SFTheButton with a Button); a disabled one
	/// shows as not interactable and ignores clicks.
	/// </summary>
	public void AttachButton(GameObject template, int index, bool enabled)
	{
		GameObject leg = Instantiate(template);
		leg.name = name + template.name;
		leg.transform.SetParent(transform, false);
		leg.SetActive(_selected);
		_legs.Add(leg);

		Button button = leg.GetComponent<Button>();
		button.interactable = enabled;
		leg.GetComponent<SFTheButton>().OnClickAction = () =>
		{
			// A disabled level button (dialog open) ignores its legs too.
			if (this.enabled && button.interactable && OnLegClickedAction != null)
			{
				OnLegClickedAction(index);
			}
		};
	}

	/// <summary>
	/// Shows the gear of mode index, lit (filled) when that mode's mission is completed.
	/// </summary>
	public void AttachGear(GameObject template, int index, bool completed)
	{
		GameObject gear = Instantiate(template);
		gear.name = name + "Gear" + index;
		gear.transform.SetParent(transform, false);
		gear.SetActive(true);
		gear.GetComponent<Image>().fillAmount = completed ? 1 : 0;
	}

	public void UnLock()
	{
		if (OnUnLocked != null)
		{
			OnUnLocked(this);
		}
		GetComponent<Animator>().SetTrigger("UnLock");
	}

	// Animation event at the end of the unlock animation.
	private void OnUnLockAnimationFinished()
	{
		if (OnUnLockedFinished != null)
		{
			OnUnLockedFinished(this);
		}
	}

	public void OnButtonUnLocked()
	{
		SetLocked(false);
	}
}
