using System.Collections.Generic;

/// <summary>
/// The other end of the ability wheel: keeps the abilities, spends crystals on upgrades and shows an
/// ability's info view. Crystals left are the crystals earned on the map less the cost of every
/// level bought.
/// </summary>
public class SFAbilityManager : SFSingleton<SFAbilityManager>
{
	public SFAbilityRepresentation[] Representations;
	public SFAbilityInfoGui[] InfoViews;

	private SortedDictionary<int, SFAbility> _abilities;

	// Listens only while enabled, so listeners of a destroyed scene's manager never answer.
	private void OnEnable()
	{
		SFEventDelegator.AddListener<SFAbilityTypes>(SFCallback.Types.ON_CRYSTAL_USED_FOR_ABILITY_UPGRADE_CLICKED, OnUpgradeRequested);
		SFEventDelegator.AddListener<SFAbilityTypes>(SFCallback.Types.ON_ABILITY_INFOS_REQUESTED, OnInfosRequested);
	}

	private void OnDisable()
	{
		SFEventDelegator.RemoveListener<SFAbilityTypes>(SFCallback.Types.ON_CRYSTAL_USED_FOR_ABILITY_UPGRADE_CLICKED, OnUpgradeRequested);
		SFEventDelegator.RemoveListener<SFAbilityTypes>(SFCallback.Types.ON_ABILITY_INFOS_REQUESTED, OnInfosRequested);
	}

	public SortedDictionary<int, SFAbility> GetAbilities()
	{
		if (_abilities == null)
		{
			_abilities = new SortedDictionary<int, SFAbility>();
			foreach (SFAbilityRepresentation representation in Representations)
			{
				_abilities[(int)representation.Type] = new SFAbility(representation);
			}
		}
		return _abilities;
	}

	public SFAbility GetAbility(SFAbilityTypes type)
	{
		SFAbility ability;
		GetAbilities().TryGetValue((int)type, out ability);
		return ability;
	}

	public bool HasEnoughCrystals(int count)
	{
		return GetRemainingCrystals() >= count;
	}

	public int GetRemainingCrystals()
	{
		int spent = 0;
		foreach (SFAbility ability in GetAbilities().Values)
		{
			for (int level = 1; level <= ability.GetCurrentLevel(); level++)
			{
				spent += ability.GetLevelCost(level);
			}
		}
		return SFMapScreen.GetCrystalCount() - spent;
	}

	private void OnUpgradeRequested(SFAbilityTypes type)
	{
		SFAbility ability = GetAbility(type);
		if (ability.HasMaxLevel() || !HasEnoughCrystals(ability.GetLevelCost(ability.GetCurrentLevel() + 1)))
		{
			SFEventDelegator.Broadcast(SFCallback.Types.ON_ABILITY_UPGRADE_FAILED, ability);
			return;
		}

		ability.LevelUp();
		foreach (SFAbilityInfoGui view in InfoViews)
		{
			if (view.Type == type && view.gameObject.activeSelf)
			{
				UpdateInfoView(view, ability);
			}
		}
		SFEventDelegator.Broadcast(SFCallback.Types.ON_ABILITY_UPGRADED, ability);
	}

	/// <summary>
	/// Shows the ability's info view and hides the others; asking again for the shown one hides it.
	/// </summary>
	private void OnInfosRequested(SFAbilityTypes type)
	{
		foreach (SFAbilityInfoGui view in InfoViews)
		{
			bool show = view.Type == type && !view.gameObject.activeSelf;
			view.gameObject.SetActive(show);
			if (show)
			{
				UpdateInfoView(view, GetAbility(type));
			}
		}
	}

	private void UpdateInfoView(SFAbilityInfoGui view, SFAbility ability)
	{
		view.LevelText.text = "LEVEL " + (ability.GetCurrentLevel() + 1) + "/" + ability.GetLevels();
		view.UpgradeDescriptionText.text = ability.GetCurrentLevelDescription();
		view.UpgradeDescriptionText.color = view.UpgradeColor;
		view.UpgradeButton.gameObject.SetActive(!ability.HasMaxLevel());
		view.UpgradeButton.OnClickAction = () => SFEventDelegator.Broadcast(SFCallback.Types.ON_CRYSTAL_USED_FOR_ABILITY_UPGRADE_CLICKED, ability.GetType());
	}
}
