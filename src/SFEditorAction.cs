/*
 * Holds a display name and the UnityAction to run when the action is executed.
 */
using UnityEngine.Events;

public class SFEditorAction
{
	public string Name;
	public UnityAction OnExecute;
}
