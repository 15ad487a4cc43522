/// <summary>
/// Type tag of an editor variable; the level file stores it as an int, so the order is fixed.
/// </summary>
public enum SFEditorVariableType
{
	Bool,
	Float,
	Color,
	Reference,
	Rectangle,
	String
}
