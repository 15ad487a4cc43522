/*
 * Turns the listed particle emitters and objects on while the valve is turned away from its rest
 * angle, and off again when it returns.
 */
using UnityEngine;

public class SFValve : MonoBehaviour
{
	public GameObject[] GameObjects = null;
	public ParticleSystem[] ParticleSystems = null;

	bool _rotated = false;

	void Start()
	{
		foreach (ParticleSystem particleSystem in ParticleSystems)
		{
			particleSystem.enableEmission = false;
		}
	}

	void Update()
	{
		float rotation = transform.rotation.eulerAngles.z;
		// A z angle between 1 and 359 degrees counts as turned. Within 1 degree of zero counts as
		// at rest.
		bool rotated = rotation >= 1 && rotation <= 359;
		// Changes apply only when the state flips; because _rotated starts false, the objects keep
		// their scene state until the valve is first turned.
		if (rotated != _rotated)
		{
			_rotated = rotated;
			
			foreach (ParticleSystem particleSystem in ParticleSystems)
			{
				particleSystem.enableEmission = _rotated;
			}
			
			foreach (GameObject go in GameObjects)
			{
				go.SetActive(_rotated);
			}
		}
	}

}
