public enum SFEventType
{
	ChangePause,
	LoadingScreenShown,
	LoadingScreenHidden,
	SetupBossHealth,
	BossHealthUpdated,
	BossHealthRemove,
	// The bosses' names for the HUD's boss events: the same ids.
	BossAttacked = SetupBossHealth,
	BossHealthReduce = BossHealthUpdated
}
