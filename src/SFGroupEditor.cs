/*
 * Edits a group's members by tapping objects in the editor world. Each short tap finds the first
 * editor object under the finger and toggles its membership. Every change sets the level's
 * Modified flag and refreshes the count. OnDoneClicked returns to the editor canvas.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits a group's members: a tap on an object adds it to the group or takes it out again.
/// </summary>
public class SFGroupEditor : MonoBehaviour
{
	public SFGooEditor Editor;
	public Text MembersText;

	SFEditorGroup _group;
	float _touchStart;

	public void SetGroup(SFEditorGroup group)
	{
		_group = group;
		UpdateText();
	}

	void UpdateText()
	{
		MembersText.text = "Members: " + _group.Members.Count;
	}

	void Update()
	{
		if (Input.touchCount != 1 || SFTouchBlocker.IsTouchBlocked())
		{
			return;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began)
		{
			_touchStart = Time.realtimeSinceStartup;
		}
		// Only a tap counts: it must end within 0.3 seconds of starting.
		if (touch.phase != TouchPhase.Ended || Time.realtimeSinceStartup - _touchStart > 0.3f)
		{
			return;
		}
		Vector3 world = SFGooEditor.ScreenToWorld(touch.position, Editor.WorldCamera);
		foreach (SFEditorObject obj in FindObjectsOfType<SFEditorObject>())
		{
			Transform t = obj.transform;
			// Skips the group itself, prefab templates and the group's own ancestors, since adding
			// those would make a parent loop.
			if (t == _group.transform || t.IsChildOf(Editor.PrefabSpace.transform) || _group.transform.IsChildOf(t) || !Hit(obj, world))
			{
				continue;
			}
			if (_group.Members.Remove(t))
			{
				// Removed members are unparented but keep their world position.
				t.SetParent(null, true);
			}
			else
			{
				_group.AddMember(t);
			}
			SFGooGlobals.Modified = true;
			UpdateText();
			// One tap toggles only the first object hit.
			return;
		}
	}

	static bool Hit(SFEditorObject obj, Vector3 world)
	{
		PolygonCollider2D col = obj.GetComponent<PolygonCollider2D>();
		// Shapes test against their polygon collider; other objects test against their renderers'
		// bounds in x and y only.
		if (obj.GetComponent<SFSpline>() != null)
		{
			return col.OverlapPoint(world);
		}
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
		{
			Bounds b = r.bounds;
			if (world.x >= b.min.x && world.x <= b.max.x && world.y >= b.min.y && world.y <= b.max.y)
			{
				return true;
			}
		}
		return false;
	}

	public void OnDoneClicked()
	{
		gameObject.SetActive(false);
		Editor.EditorCanvas.gameObject.SetActive(true);
		Editor.SelectionGizmo.UpdateGizmo();
	}
}
