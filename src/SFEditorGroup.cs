using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes an editor object a group: members are parented under it and move, clone and delete with
/// it. TempRefs holds member indices while a level is being loaded.
/// </summary>
public class SFEditorGroup : MonoBehaviour
{
	public HashSet<Transform> Members = new HashSet<Transform>();
	public List<int> TempRefs = new List<int>();

	public void AddMember(Transform member)
	{
		Members.Add(member);
		member.SetParent(transform, true);
	}
}
