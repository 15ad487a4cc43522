/*
 * Serializable inspector data for an ability: its type, name and color, plus level entries, each
 * with a description, a modifier and a level-up cost in crystals.
 */
using UnityEngine;

[System.Serializable]
public class SFAbilityRepresentationLevel {
    [SerializeField]
    public string Description;
    
    [SerializeField]
    public float LevelAbilityModifier;
	
	[SerializeField]
	[Tooltip("Cost in crystals")]
	public int LevelUpCost;
}

[System.Serializable]
public class SFAbilityRepresentation : MonoBehaviour {
	[SerializeField]
	public SFAbilityTypes Type;

	[SerializeField]
    public string Name;

	[SerializeField]
    public Color AbilityColor;

	[Header("Ability Levels")]
	[SerializeField]
    public SFAbilityRepresentationLevel[] Levels;
}
