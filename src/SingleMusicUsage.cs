/// <summary>
/// Music used on its own outside the levels; the value is the theme index it plays.
/// </summary>
public enum SingleMusicUsage
{
	InMenus = 0
}
