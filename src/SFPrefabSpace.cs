using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The prefab panel on the right of the screen. Its categories (children with SFPrefabCategory)
/// are seen through PrefabCamera, one at a time; a finger that presses a prefab and moves drags
/// a new instance of it out into the world.
/// </summary>
public class SFPrefabSpace : MonoBehaviour
{
	public Camera PrefabCamera;
	public SFGooStart GooStart;
	public GameObject CategoryButtons;
	public float DragDistance = 10;
	[HideInInspector] public float Size = 1;
	[HideInInspector] public SFPrefabCategory ActiveCategory;
	public UnityAction<GameObject> OnDragStarted;

	GameObject _pressedPrefab;
	Vector2 _pressPos;
	bool _touchInPanel;
	bool _dragging;
	Vector3 _cameraHome;

	void Awake()
	{
		_cameraHome = PrefabCamera.transform.position;
		ShowCategory(-1);
	}

	/// <summary>
	/// Shows the category at the child index (-1: none) and puts the panel's camera back over it.
	/// </summary>
	public void ShowCategory(int index)
	{
		SFPrefabCategory shown = null;
		for (int i = 0; i < transform.childCount; i++)
		{
			SFPrefabCategory category = transform.GetChild(i).GetComponent<SFPrefabCategory>();
			if (category == null)
			{
				continue;
			}
			bool show = i == index;
			category.gameObject.SetActive(show);
			if (show)
			{
				shown = category;
			}
		}
		ActiveCategory = shown;
		PrefabCamera.transform.position = _cameraHome;
	}

	public void SetVisible(bool visible)
	{
		PrefabCamera.enabled = visible;
		if (CategoryButtons != null)
		{
			CategoryButtons.SetActive(visible);
		}
		if (ActiveCategory != null)
		{
			ActiveCategory.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Returns false while the panel uses the touch: a single finger that went down on the panel,
	/// until it starts dragging a prefab.
	/// </summary>
	public bool UpdateInput()
	{
		if (Input.touchCount != 1 || _dragging)
		{
			return true;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began)
		{
			_touchInPanel = PrefabCamera.enabled && touch.position.x > Size * Screen.width;
			_pressedPrefab = _touchInPanel ? FindPrefabAt(touch.position) : null;
			_pressPos = touch.position;
		}
		if (!_touchInPanel)
		{
			return true;
		}
		if (_pressedPrefab != null && (touch.position - _pressPos).magnitude > DragDistance)
		{
			GameObject instance = Instantiate(_pressedPrefab);
			instance.name = _pressedPrefab.name;
			_pressedPrefab = null;
			_dragging = true;
			UpdateSortingOrder(instance);
			OnDragStarted(instance);
			return true;
		}
		return false;
	}

	public void NotifyDragEnded()
	{
		_dragging = false;
	}

	GameObject FindPrefabAt(Vector2 screenPos)
	{
		if (ActiveCategory == null)
		{
			return null;
		}
		foreach (Transform prefab in ActiveCategory.transform)
		{
			if (SFGooEditor.CheckObjectPoint(prefab.gameObject, screenPos, PrefabCamera))
			{
				return prefab.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Level files name each object by its prefab's name.
	/// </summary>
	public GameObject GetPrefabByName(string prefabName)
	{
		foreach (Transform category in transform)
		{
			if (category.GetComponent<SFPrefabCategory>() == null)
			{
				continue;
			}
			foreach (Transform prefab in category)
			{
				if (prefab.name == prefabName)
				{
					return prefab.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Sprites nearer the camera (smaller z) draw over farther ones: 0.05 of depth is one step.
	/// </summary>
	public void UpdateSortingOrder(GameObject obj)
	{
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
		{
			r.sortingOrder = Mathf.RoundToInt(-r.transform.position.z * 20);
		}
	}
}
