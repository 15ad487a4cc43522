using UnityEngine;

/// <summary>
/// Base of the bosses: marks a boss level; on death the health bar goes and, after the cut scene,
/// the level finishes through the HUD's boss branch.
/// </summary>
public class SFBossBase : MonoBehaviour {

	bool _dying = false;

	public virtual void Start()
	{
		SFGooGlobals.IsBossLevel = true;
	}

	public virtual void OnDeath(float cutSceneDelay)
	{
		if (_dying)
		{
			return;
		}
		_dying = true;
		SFEventDelegator.Broadcast(SFEventType.BossHealthRemove);
		SFTimerManager.GetInstance().AddTimer(cutSceneDelay, () => {
			// Nothing once this boss is gone: a reloaded level has its own.
			SFHUD hud = FindObjectOfType<SFHUD>();
			if (hud != null && this != null)
			{
				// The end buttons bring back normal time after a slow-motion death.
				hud.ShowFinishMenu(false, () => Time.timeScale = 1);
			}
		});
	}
}
