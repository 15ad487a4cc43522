/// <summary>
/// The eight abilities of the wheel, one a slot; the wheel orders its slots by these values.
/// </summary>
public enum SFAbilityTypes
{
	ThickSkin = 0,
	BouncyJump = 1,
	QuickCrawl = 2,
	OrbMagnet = 3,
	HeavySmash = 4,
	StickyGrip = 5,
	Regrowth = 6,
	SlowTime = 7
}
