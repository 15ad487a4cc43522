using UnityEngine;

/// <summary>
/// Marks one category of the prefab panel; its children are the prefabs it offers.
/// </summary>
public class SFPrefabCategory : MonoBehaviour
{
}
