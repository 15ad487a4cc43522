/*
 * Destroys its GameObject at Start when the flag for the current play mode is false;
 * SpawnInNormalNode covers Normal, SpawnInHardMode covers Survival and SpawnInTimeTrial covers
 * TimeTrial.
 */
using UnityEngine;

public class SFModeSelector : MonoBehaviour {
    public bool SpawnInNormalNode = true;
    public bool SpawnInHardMode = true;
    public bool SpawnInTimeTrial = true;

    // Use this for initialization
    void Start()
    {
        if ((SpawnInNormalNode == false && SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal) || 
            SpawnInHardMode == false && SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival ||
            SpawnInTimeTrial == false && SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
        {
            
            GameObject.Destroy(this.gameObject);
        }

    }
}
