/// <summary>
/// Gesture the tutorial hand plays; its value is the hand animator's "handstate".
/// </summary>
public enum SFHandState
{
	Tap
}
