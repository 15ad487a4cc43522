/// <summary>
/// Axis along which a navigation screen moves between its items.
/// </summary>
public enum SFNavigationOrientation
{
	Horizontal,
	Vertical
}
