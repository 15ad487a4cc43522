using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sits on a camera and lets scripts draw world-space GL lines after the camera has rendered.
/// </summary>
public class SFOpenGlRenderer : MonoBehaviour
{
	public UnityAction OnDrawWorldAction;

	void OnPostRender()
	{
		if (OnDrawWorldAction != null)
		{
			OnDrawWorldAction();
		}
	}
}
