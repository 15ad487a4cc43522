using UnityEngine;

/// <summary>
/// Holds the goo shown in the wheel centre.
/// </summary>
public class SFCenterGooContainer : MonoBehaviour {
	public SFGoo Goo;
	private int _currentSkinIndex = 0;
}
