/// <summary>
/// Older names of delegator events; each is the SFEventType id the sender broadcasts.
/// </summary>
public static class SFEvents
{
	public const SFEventType SF_LOADER_DISABLED = SFEventType.LoadingScreenHidden;
}
