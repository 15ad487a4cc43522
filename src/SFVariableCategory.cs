/// <summary>
/// Names a category by start index and count of variables and of actions.
/// </summary>
public class SFVariableCategory
{
	public string Name;
	public int VarStart;
	public int VarCount;
	public int ActionStart;
	public int ActionCount;
}
