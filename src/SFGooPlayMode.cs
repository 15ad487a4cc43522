/// <summary>
/// Which mode of a level the goo is playing.
/// </summary>
public enum SFGooPlayMode
{
	Normal,
	Survival,
	TimeTrial
}
