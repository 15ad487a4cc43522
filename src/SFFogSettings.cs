using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's fog: colour and the distances where it starts and is full. Materials made at
/// runtime (tinted sprites and shapes) are registered so the fog reaches them too.
/// </summary>
public class SFFogSettings : MonoBehaviour
{
	public Color FogColor = Color.white;
	public float FogMinDistance;
	public float FogMaxDistance = 12;

	static readonly List<Material> _dynamicMaterials = new List<Material>();
	static SFFogSettings _active;

	void OnEnable()
	{
		_active = this;
		ApplyFog(FogColor, FogMinDistance, FogMaxDistance);
	}

	void OnDisable()
	{
		if (_active == this)
		{
			_active = null;
		}
	}

	public void ApplyFog(Color color, float minDistance, float maxDistance)
	{
		foreach (Material m in _dynamicMaterials)
		{
			Apply(m, color, minDistance, maxDistance);
		}
	}

	static void Apply(Material m, Color color, float minDistance, float maxDistance)
	{
		m.SetColor("_FogColor", color);
		m.SetFloat("_FogMinDistance", minDistance);
		m.SetFloat("_FogMaxDistance", maxDistance);
	}

	public static void AddDynamicMaterial(Material material)
	{
		if (!_dynamicMaterials.Contains(material))
		{
			_dynamicMaterials.Add(material);
		}
		if (_active != null)
		{
			Apply(material, _active.FogColor, _active.FogMinDistance, _active.FogMaxDistance);
		}
	}

	public static void ClearDynamicMaterials()
	{
		_dynamicMaterials.Clear();
	}
}
