using UnityEngine;

/// <summary>
/// One ability of the wheel, read from its representation. Levels are zero-based; level 0 is where
/// every ability starts, and the level reached is kept in PlayerPrefs.
/// </summary>
public class SFAbility
{
	private SFAbilityRepresentation _representation;

	public SFAbility(SFAbilityRepresentation representation)
	{
		_representation = representation;
	}

	public new SFAbilityTypes GetType()
	{
		return _representation.Type;
	}

	public string GetName()
	{
		return _representation.Name;
	}

	public Color GetColor()
	{
		return _representation.AbilityColor;
	}

	public int GetLevels()
	{
		return _representation.Levels.Length;
	}

	public int GetCurrentLevel()
	{
		return PlayerPrefs.GetInt("Ability" + GetType(), 0);
	}

	public bool HasMaxLevel()
	{
		return GetCurrentLevel() >= GetLevels() - 1;
	}

	/// <summary>
	/// Crystals it takes to reach the given level.
	/// </summary>
	public int GetLevelCost(int level)
	{
		return _representation.Levels[level].LevelUpCost;
	}

	public string GetCurrentLevelDescription()
	{
		return _representation.Levels[GetCurrentLevel()].Description;
	}

	public void LevelUp()
	{
		PlayerPrefs.SetInt("Ability" + GetType(), GetCurrentLevel() + 1);
	}
}
