/*
 * Selection gizmo for a 2D level editor. It tracks a set of selected transforms and their combined
 * world bounds, and moves or rotates them from touch input in CheckInput. It draws the bounds as a
 * rectangle through the camera renderer's world-draw callback and builds toolbar widgets from each
 * object's editor variables and actions. AddToSelection and ClearSelection are the entry points
 * that change the set. Each then calls UpdateGizmo, which recomputes _bounds, and
 * UpdateSelectionPanel, which rebuilds the UI. Several handlers run off the shared _bounds,
 * _pressed and _selection state, so the bounds must be refreshed after any transform change for
 * hit tests and drawing to stay accurate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFSelectionGizmo : MonoBehaviour
{
	public Text DepthText;
	public Text NameText;
	public SFRectGizmo RectGizmo;
	public Toggle ToggleButtonTemplate;
	public RectTransform FloatSliderTemplate;
	public RectTransform ColorTemplate;
	public Button ActionButtonTemplate;
	public RectTransform RectTemplate;
	public RectTransform SeparatorTemplate;
	public SFColorDialog ColorDialog;
	public SFNumberDialog NumberDialog;
	public RectTransform Toolbar;
	public SFScaleGizmo ScaleGizmo;
	/// <summary>
	/// Objects currently selected; their iteration order is also the order in which _startRotations
	/// is filled and read back.
	/// </summary>
	HashSet<Transform> _selection = new HashSet<Transform>();
	/// <summary>
	/// Union of the selected objects' renderer and collider bounds, padded in z by UpdateGizmo;
	/// used for touch hit tests and drawing.
	/// </summary>
	Bounds _bounds;
	bool _moving;
	bool _rotating;

	Vector3 _lastPos;
	Vector3 _lastDir;
	/// <summary>
	/// Rotation and position of each selected transform when a rotation gesture began, stored in
	/// selection iteration order.
	/// </summary>
	List<SFPair<Quaternion,Vector3> > _startRotations = new List<SFPair<Quaternion,Vector3> >();
	Vector3 _rotationCenter;
	/// <summary>
	/// Negative means no press is being timed; reset to -1 whenever no finger is down.
	/// </summary>
	float _pressStartTime = -1f;
	public SFMaterialSelector MaterialSelector;

	Vector2 _pressPos;
    bool _pressed = false;
    bool _cancelPress = false;
    
    /// <summary>
    /// While true, OnCollisionToggled ignores toggle changes.
    /// </summary>
    bool _lockToggle = false;
    [HideInInspector] public Toggle ReferenceToggle;
    public SFEditorVariable ReferenceVariable;

	public UnityAction<Transform> OnObjectMovedAction;

	public Toggle LockXToggle;
	public Toggle LockYToggle;

	public RectTransform ComponentPanel;
	public Button ComponentButtonTemplate;
	public Button RemoveComponentButton;

	List<GameObject> _tempComponents = new List<GameObject>();

	public UnityAction<Transform> OnSelectionChangedAction;

	public Toggle ScaleToggle;

	bool _snap = true;

	public void Start()
	{
		SFOpenGlRenderer renderer = Camera.main.GetComponent<SFOpenGlRenderer>();
		// DrawLines is driven by the main camera's renderer each frame rather than by this
		// component's own update.
		renderer.OnDrawWorldAction += DrawLines;

		// Scaling changes the objects' extents, so the bounds and rectangle gizmo are recomputed
		// after each scale step.
		ScaleGizmo.OnScaledAction = () => {
			UpdateGizmo();
		};
	}

	/// <summary>
	/// Returns true when this gizmo is not consuming a gesture and false only while a two-finger
	/// rotation is in progress. With no selection, or while the scale gizmo owns a transform, it
	/// does nothing and returns true.
	/// </summary>
	public bool CheckInput()
	{
		if (!isActiveAndEnabled) {
			return true;
		}

		if (_selection.Count == 0) {
			return true;
		}

		if (ScaleGizmo.ScaledTransform != null) {
			return true;
		}

		// Touch points are projected onto the plane through the middle of the bounds' depth so
		// they can be compared with _bounds in world space.
		float centerZ = (_bounds.min.z + _bounds.max.z) * 0.5f;

		if (Input.touchCount == 0) {
			_pressed = false;
			_pressStartTime = -1;
			_cancelPress = false;
		}

		if (Input.touchCount == 1) {
			Touch t = Input.touches[0];
			Vector2 pos = t.position;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, centerZ - Camera.main.transform.position.z));
			if (_bounds.Contains(worldPos)) {
				// A press starts a long-press timer only when the finger lands inside the bounds;
				// the start position is kept to detect drift.
				if (_pressStartTime < 0) {
					_pressStartTime = Time.realtimeSinceStartup;
					_pressPos = Input.touches[0].position;
				}

				if (!_pressed) {
					// Moving further than 2% of screen height before the press registers cancels
					// it; for example, on a 1080-pixel-high screen the limit is 21.6 pixels.
					if ((Input.touches[0].position - _pressPos).magnitude > Screen.height*0.02f) {
						_cancelPress = true;
					}
				}

				// The finger must be held for more than 0.25 seconds without cancelling before the
				// press counts and a drag can begin.
				if (!_cancelPress && Time.realtimeSinceStartup - _pressStartTime > 0.25f) {
					_pressed = true;
				}

				if (_pressed && !_moving) {
					_moving = true;
					_lastPos = worldPos;
				}
			}

			// Once a drag has started it continues even if the finger leaves the bounds, because
			// this block sits outside the Contains check.
			if (_moving) {
				Vector3 dp = (worldPos - _lastPos);

				// X motion is applied only while LockXToggle is on, and the same holds for Y with
				// LockYToggle below.
				if (!LockXToggle.isOn) {
					dp.x = 0.0f;
				}

				if (!LockYToggle.isOn) {
					dp.y = 0.0f;
				}

				foreach (Transform selectedTransform in _selection) {
					selectedTransform.position += dp;
					if (OnObjectMovedAction != null) {
						OnObjectMovedAction(selectedTransform);
					}
					SFGooGlobals.Modified = true;
				}

				_lastPos = worldPos;
				// Bounds follow the moved objects so the next frame's hit test and outline use the
				// new position.
				UpdateGizmo();
			}
		}
		else {
			// Any touch count other than one ends a drag; a second finger therefore turns a drag
			// into a possible rotation.
			_moving = false;
		}

		if (Input.touchCount == 2) {
			Vector2 pos0 = Input.touches[0].position;
			Vector2 pos1 = Input.touches[1].position;
			Vector3 worldPos0 = Camera.main.ScreenToWorldPoint(new Vector3(pos0.x, pos0.y, centerZ - Camera.main.transform.position.z));
			Vector3 worldPos1 = Camera.main.ScreenToWorldPoint(new Vector3(pos1.x, pos1.y, centerZ - Camera.main.transform.position.z));

			Vector3 dir = (worldPos1 - worldPos0).normalized;

			// Rotation only starts after a one-finger long press has set _pressed, which stays
			// true until all fingers lift.
			if (!_rotating && _pressed) {
				_rotationCenter = _bounds.center;
				_rotating = true;
				_lastDir = dir;

				_startRotations.Clear();
				foreach (Transform selectedTransform in _selection) {
					_startRotations.Add(new SFPair<Quaternion, Vector3>(selectedTransform.rotation, selectedTransform.position));
				}
			}

			if (_rotating) {
				// _lastDir is not updated during the gesture, so this is the total angle since the
				// gesture began; it is applied to the stored start poses rather than accumulated.
				float angle = Vector3.Angle(dir, _lastDir);
				if (_snap) {
					// Snapping rounds down to multiples of 15 degrees; for example, 37 degrees
					// gives (int)2.47 = 2, which becomes 30.
					angle = (int)(angle / 15f) * 15;
				}
				// The z component of the cross product gives the turn direction, and its sign
				// decides whether the angle is applied clockwise or counterclockwise.
				float cross = -Vector3.Cross(dir, _lastDir).z;
				int idx = 0;
				foreach (Transform selectedTransform in _selection) {
					// Each transform is reset to its start pose before rotating about the fixed
					// center, so repeated frames do not compound the rotation.
					selectedTransform.position = _startRotations[idx].Second;
					selectedTransform.rotation = _startRotations[idx].First;
					idx++;
					selectedTransform.RotateAround(_rotationCenter, new Vector3(0, 0, 1), angle * Mathf.Sign(cross));
					SFGooGlobals.Modified = true;
				}
				UpdateGizmo();
			}
		}
		else {
			_rotating = false;
		}
		return !_rotating;
	}

	/// <summary>
	/// Shows the toolbar and refreshes depth text, material selector and variable widgets; with an
	/// empty selection it leaves the panel untouched.
	/// </summary>
	public void UpdateSelectionPanel()
	{
		if (_selection.Count == 0)
		{
			return;
		}
		Toolbar.gameObject.SetActive(true);
		UpdateDepthText();
		UpdateSelectedMaterial();
		UpdateVariables();
	}

	/// <summary>
	/// Recomputes _bounds as the union of the selected objects' sprite and mesh renderer bounds and
	/// their first child PolygonCollider2D bounds. It uses an object-typed accumulator so the first
	/// bounds found can seed the union.
	/// </summary>
	public void UpdateGizmo()
	{
		UpdateRectGizmo();

		if (_selection.Count == 0)
		{
			return;
		}
		object resultBounds = null;
		foreach (Transform selectedTransform in _selection) {
			SFEditorObject editorObject = selectedTransform.GetComponent<SFEditorObject>();
			Renderer[] renderers = selectedTransform.GetComponentsInChildren<Renderer>();

			foreach (Renderer r in renderers) {
				if (!(r is SpriteRenderer) && !(r is MeshRenderer)) {
					continue;
				}

				// Renderers whose material uses additive blending are left out of the bounds when
				// the owning editor object asks to ignore additive parts.
				if (r.material.HasProperty("_DestBlendMode") && r.material.GetInt("_DestBlendMode") == (int)UnityEngine.Rendering.BlendMode.One && editorObject.IgnoreAdditive) {
					continue;
				}

				if (resultBounds == null) {
					resultBounds = r.bounds;
				}
				else {
					Bounds b = (Bounds)resultBounds;
					b.Encapsulate(r.bounds);
					resultBounds = b;
				}
			}

			PolygonCollider2D collider = selectedTransform.GetComponentInChildren<PolygonCollider2D>();

			if (collider != null) {
				if (resultBounds == null) {
					resultBounds = collider.bounds;
				}
				else {
					Bounds b = (Bounds)resultBounds;
					b.Encapsulate(collider.bounds);
					resultBounds = b;
				}
			}
		}
		// If nothing contributed bounds, the previous _bounds is kept unchanged.
		if (resultBounds == null) {
			SFDebug.Log ("failed to calculate bounds");
			return;
		}
		_bounds = (Bounds)resultBounds;

		Vector3 center = _bounds.center;
		Vector3 size = _bounds.size;
		
		// Flat sprites have zero depth, so a small z size lets the point projected onto the center
		// plane in CheckInput fall inside Contains.
		size += new Vector3(0,0,0.01f); 
		
		_bounds = new Bounds(center,size);
	}

	/// <summary>
	/// Saves the object's current material color and tints it magenta as the selection highlight,
	/// which ClearSelection restores. It then adds the object, refreshes the gizmo and panel, and
	/// notifies listeners with the added object.
	/// </summary>
	public void AddToSelection(Transform obj) 
	{
		MeshRenderer rend = obj.GetComponent<MeshRenderer>();
		SFEditorObject editorObject = obj.GetComponent<SFEditorObject>();
		
		if (rend != null) {
			editorObject.OriginalColor = rend.material.color;
			rend.material.SetColor("_Color",new Color(1,0,1,1));
		}
		
		_selection.Add(obj);
		UpdateGizmo();
		UpdateSelectionPanel();

		if (OnSelectionChangedAction != null) {
			OnSelectionChangedAction(obj);
		}
	}

	/// <summary>
	/// Restores each object's saved color and hides the toolbar, material selector and component
	/// panel. It then empties the set and notifies listeners with null. Turning off ScaleToggle
	/// first releases any transform held by the scale gizmo.
	/// </summary>
	public void ClearSelection()
	{
		ScaleToggle.isOn = false;
		Toolbar.gameObject.SetActive(false);
		RectGizmo.CanEdit = false;
		foreach (Transform obj in _selection) {
			SFEditorObject editorObject = obj.GetComponent<SFEditorObject>();
			MeshRenderer rend = obj.GetComponent<MeshRenderer>();
			if (rend != null) {
				rend.material.color = (Color)editorObject.OriginalColor;
			}
		}
		MaterialSelector.Panel.gameObject.SetActive(false);
		_selection.Clear();
		UpdateGizmo();
		UpdateSelectionPanel();
		ComponentPanel.gameObject.SetActive(false);

		if (OnSelectionChangedAction != null) {
			OnSelectionChangedAction(null);
		}
	}

	public HashSet<Transform> GetSelection() 
	{
		return _selection;
	}

	public void UpdateDepthText()
	{
		if (_selection.Count == 0) {
			return;
		}
		// Only the first object in the set is shown; depth is displayed negated with two decimals,
		// so z = -3.456 reads "Z=3.46".
		foreach(Transform t in _selection) {
			DepthText.text = "Z=" + string.Format("{0:N2}",(-t.position.z));
			NameText.text = t.name;
			break;
		}
	}

	bool CheckSelectionPoint(Vector3 worldPos)
	{
		foreach(Transform obj in _selection) {
			if (SFGooEditor.CheckObjectPoint(obj.gameObject,worldPos)) {
				return true;
			}
		}
		return false;
	}

	public void OnCollisionToggled(bool val)
	{
		if (_lockToggle) {
			return;
		}

		foreach(Transform obj in _selection) {
			Collider2D[] colliders = obj.GetComponentsInChildren<Collider2D>();

			foreach(Collider2D collider in colliders) {
				collider.enabled = val;
			}
		}
	}

	/// <summary>
	/// Rebuilds the variable panel by destroying the widgets from the previous build and creating
	/// new ones for the editor object of the selected transform reached last in iteration.
	/// </summary>
	void UpdateVariables()
	{
		// destroy all the temp variable fields.
		foreach(GameObject tempObj in _tempComponents) {
			Destroy(tempObj);
		}

		_tempComponents.Clear();

		//process each object
		SFEditorObject editorObject = null;
		foreach(Transform obj in _selection) {
			editorObject = obj.GetComponent<SFEditorObject>();
		}

		RemoveComponentButton.gameObject.SetActive(editorObject.Components.Count > 0);

		SFSpline spline = editorObject.GetComponent<SFSpline>();
		MaterialSelector.gameObject.SetActive(spline != null);

		// Each category indexes a contiguous slice of the object's flat action and variable lists;
		// for example, ActionStart 2 with ActionCount 3 uses actions 2, 3 and 4.
		foreach(SFVariableCategory category in editorObject.VariableCategories) {
			RectTransform newCategorySeparator = Instantiate(SeparatorTemplate);
			newCategorySeparator.SetParent(SeparatorTemplate.transform.parent, false);
			newCategorySeparator.FindChild("Text").GetComponent<Text>().text = category.Name;
			newCategorySeparator.gameObject.SetActive(true);

			_tempComponents.Add(newCategorySeparator.gameObject);

			for(int i=0;i<category.ActionCount;i++) {
				SFEditorAction action = editorObject.EditorActions[category.ActionStart + i];

				Button newButton = Instantiate(ActionButtonTemplate);
				newButton.transform.SetParent(ActionButtonTemplate.transform.parent, false);
				newButton.gameObject.SetActive(true);
				newButton.transform.FindChild("Text").GetComponent<Text>().text = action.Name;
				newButton.onClick.AddListener(action.OnExecute);

				_tempComponents.Add(newButton.gameObject);
			}

			for(int i=0;i<category.VarCount;i++) {
				SFEditorVariable variable = editorObject.EditorVariables[category.VarStart + i];
				_tempComponents.Add(CreateEditorVariable(variable));
			}
		}
	}

	/// <summary>
	/// Instantiates the widget for one editor variable under parent, or under the float slider
	/// template's parent when none is given. It wires the widget so edits call the variable's
	/// setter and mark the level modified. Returns the widget's root object, or null when the type
	/// matches none of the branches.
	/// </summary>
	public GameObject CreateEditorVariable(SFEditorVariable variable, RectTransform parent = null)
	{
		SFEditorVariable editorVariable = variable;
		GameObject container = null;
		if(variable.Type == SFEditorVariableType.Bool) {
			Toggle newToggle =  GameObject.Instantiate(ToggleButtonTemplate.gameObject).GetComponent<Toggle>();
			newToggle.transform.SetParent(parent ?? FloatSliderTemplate.transform.parent,false);
			container = newToggle.gameObject;
			newToggle.gameObject.SetActive(true);
			Text labelText = newToggle.transform.FindChild("Text").GetComponent<Text>();
			labelText.text = editorVariable.Name;
			newToggle.isOn = (bool)variable.GetValueMethod.Invoke();

			// The value is written on PointerUp through an EventTrigger rather than through the
			// toggle's own value-changed event.
			EventTrigger trig = newToggle.gameObject.AddComponent<EventTrigger>();

			EventTrigger.TriggerEvent updateVariableTriggerEvent = new EventTrigger.TriggerEvent();
			updateVariableTriggerEvent.AddListener((UnityEngine.EventSystems.BaseEventData baseData) => {
				SFDebug.Log("pointer up event!toggle=" + newToggle.isOn + " variable name=" + editorVariable.Name);

				// toggles are kind of annoying because it alr auto-toggles itself and also the 
				// At PointerUp the toggle has not yet flipped itself, so the new value is the
				// opposite of isOn.
				editorVariable.SetValueMethod.Invoke(!newToggle.isOn);
				SFGooGlobals.Modified = true;
			});

			trig.triggers = new List<EventTrigger.Entry>();
			trig.triggers.Add(
				new EventTrigger.Entry
				{
					eventID = EventTriggerType.PointerUp, 
					callback = updateVariableTriggerEvent
				}
				);
		}	

		if (variable.Type == SFEditorVariableType.Reference) {
			Toggle newToggle =  GameObject.Instantiate(ToggleButtonTemplate.gameObject).GetComponent<Toggle>();
			newToggle.transform.SetParent(parent ?? FloatSliderTemplate.transform.parent,false);
			container = newToggle.gameObject;
			newToggle.gameObject.SetActive(true);
			GameObject obj = (GameObject)variable.GetValueMethod.Invoke();
			Text labelText = newToggle.transform.FindChild("Text").GetComponent<Text>();
			labelText.text = editorVariable.Name + "=" + (obj != null ? obj.name : "None");
			newToggle.isOn = false;

			EventTrigger trig = newToggle.gameObject.AddComponent<EventTrigger>();

			EventTrigger.TriggerEvent updateVariableTriggerEvent = new EventTrigger.TriggerEvent();
			// Pointer up on an unchecked toggle records it and its variable in the public
			// ReferenceToggle and ReferenceVariable fields; pointer up on a checked one clears
			// them.
			updateVariableTriggerEvent.AddListener((UnityEngine.EventSystems.BaseEventData baseData) => {
				if (newToggle.isOn) {
					ReferenceToggle = null;
					ReferenceVariable = null;
				}
				else {
					ReferenceToggle = newToggle;
					ReferenceVariable = editorVariable;
				}
				SFGooGlobals.Modified = true;
			});
			
			trig.triggers = new List<EventTrigger.Entry>();
			trig.triggers.Add(
				new EventTrigger.Entry
				{
				eventID = EventTriggerType.PointerUp, 
				callback = updateVariableTriggerEvent
			}
				);
		}	

		if (variable.Type == SFEditorVariableType.Float) {
			GameObject newVariableFloatObj = GameObject.Instantiate(FloatSliderTemplate.gameObject);
			newVariableFloatObj.transform.SetParent(parent ?? FloatSliderTemplate.transform.parent,false);
			newVariableFloatObj.SetActive(true);
			container = newVariableFloatObj;
			float initialValue = (float)variable.GetValueMethod.Invoke();

			// Child indices 1, 2 and 3 of the slider template must be the name text, the number
			// text and the slider.
			Slider slider = newVariableFloatObj.transform.GetChild(3).GetComponent<Slider>();
			slider.minValue = variable.MinValue;
			slider.maxValue = variable.MaxValue;
			slider.value = initialValue;

			Text nameText = newVariableFloatObj.transform.GetChild(1).GetComponent<Text>();
			Text numberText = newVariableFloatObj.transform.GetChild(2).GetComponent<Text>();
			nameText.text = editorVariable.Name;

			numberText.text = string.Format("{0:N1}",initialValue);

			slider.onValueChanged.AddListener((float newValue) => {
				numberText.text =  string.Format("{0:N1}",newValue);
				editorVariable.SetValueMethod.Invoke(newValue);
				SFGooGlobals.Modified = true;
			});

			// The number text must already carry an EventTrigger; its triggers are replaced so
			// tapping the number opens the numeric dialog.
			EventTrigger textTrigger = numberText.GetComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			entry.callback = new EventTrigger.TriggerEvent();
			entry.callback.AddListener((UnityEngine.EventSystems.BaseEventData pointerEventData) => {
				// NumberDialog is shared by all float widgets, so its callback is reassigned on
				// each tap to target this variable.
				NumberDialog.OnValueChangedAction = (float newVal) => {
					numberText.text =  string.Format("{0:N1}",newVal);
					variable.SetValueMethod.Invoke(newVal);
					SFGooGlobals.Modified = true;
				};
				NumberDialog.Show((float)variable.GetValueMethod.Invoke());
			});

			textTrigger.triggers = new List<EventTrigger.Entry>();
			textTrigger.triggers.Add(entry);
		}

		if (variable.Type == SFEditorVariableType.Color) {
			RectTransform newColor = Instantiate(ColorTemplate);
			newColor.transform.SetParent(parent ?? FloatSliderTemplate.transform.parent,false);
			newColor.gameObject.SetActive(true);
			container = newColor.gameObject;
			Color varColor = (Color)editorVariable.GetValueMethod.Invoke();
			Transform colorButtonTransform = newColor.transform.FindChild("ColorButton");
			Image image = colorButtonTransform.GetComponent<Image>();
			Button button = colorButtonTransform.GetComponent<Button>();
			image.color = varColor;
			newColor.transform.FindChild("NameText").GetComponent<Text>().text = variable.Name;

			button.onClick.RemoveAllListeners();
			button.onClick.AddListener( 
			()=>{
				Image localImage = image;
				// ColorDialog is shared as well; each click points its callback at this widget's
				// image and variable before showing it with the current value.
				ColorDialog.ColorChangedAction = (Color newCol) => { 
					localImage.color = newCol; 
					editorVariable.SetValueMethod.Invoke(newCol);
					SFGooGlobals.Modified = true;

				};
				ColorDialog.Show((Color)editorVariable.GetValueMethod.Invoke());
			}
			);
		}

		if (variable.Type == SFEditorVariableType.Rectangle) {
			Toggle newToggle = GameObject.Instantiate(RectTemplate.gameObject).GetComponent<Toggle>();
			newToggle.transform.SetParent(parent ?? FloatSliderTemplate.transform.parent,false);
			container = newToggle.gameObject;
			newToggle.gameObject.SetActive(true);
			Text labelText = newToggle.transform.FindChild("Text").GetComponent<Text>();
			labelText.text = editorVariable.Name;
			newToggle.isOn = false;

			newToggle.onValueChanged.AddListener((bool on) => {
				if (on) {
					Rect natRect = (Rect)variable.GetValueMethod.Invoke();
					RectGizmo.gameObject.SetActive(true);
					RectGizmo.CanEdit = true;
					// After writing the new rectangle, the gizmo is reset from the getter so it
					// shows the value the variable actually stored.
					RectGizmo.OnRectangleChanged = (Rect newRect) => {
						variable.SetValueMethod.Invoke(newRect);
						RectGizmo.RectBounds = (Rect)variable.GetValueMethod.Invoke();
						SFGooGlobals.Modified = true;
					};
				}
				else {
					RectGizmo.CanEdit = false;
				}
			});
		}

		return container;
	}

	/// <summary>
	/// Shows the material selector only if some selected object has a spline, selecting that
	/// spline's fill material. An unknown material falls back to index 0, and only the first spline
	/// found is used.
	/// </summary>
	public void UpdateSelectedMaterial()
	{
		MaterialSelector.gameObject.SetActive(false);
		foreach (Transform selectedTransform in _selection) {
			SFSpline spline = selectedTransform.GetComponent<SFSpline>();
			if (spline == null) {
				continue;
			}
			int index = System.Array.IndexOf(MaterialSelector.Materials, spline.FillMaterial);
			if (index == -1) {
				index = 0;
			}
			MaterialSelector.gameObject.SetActive(true);
			MaterialSelector.SetSelectedMaterial (index);
				break;
		}

	}

	/// <summary>
	/// Draws the bounds at their mid depth as an outline and a translucent fill, both yellow while
	/// a press is active.
	/// </summary>
	void DrawLines ()
	{
		if (_selection.Count == 0) {
			return;
		}

		if (!isActiveAndEnabled) {
			return;
		}

		Vector3 minPos = _bounds.min;
		Vector3 maxPos = _bounds.max;
	   
		GL.Begin(GL.LINES);
		GL.Color(_pressed ? Color.yellow : Color.white);
		float d = (minPos.z + maxPos.z)/2.0f;
		GL.Vertex(new Vector3(minPos.x,minPos.y,d));
		GL.Vertex(new Vector3(maxPos.x,minPos.y,d));
		
		GL.Vertex(new Vector3(maxPos.x,minPos.y,d));
		GL.Vertex(new Vector3(maxPos.x,maxPos.y,d));
	  
		GL.Vertex(new Vector3(maxPos.x,maxPos.y,d));
		GL.Vertex(new Vector3(minPos.x,maxPos.y,d));
		
		GL.Vertex(new Vector3(minPos.x,maxPos.y,d));
		GL.Vertex(new Vector3(minPos.x,minPos.y,d));
		GL.End();
		
		// The strip order min-min, max-min, min-max, max-max forms two triangles covering the
		// rectangle.
		GL.Begin(GL.TRIANGLE_STRIP);
		GL.Color(_pressed ? (new Color(Color.yellow.r,Color.yellow.g,Color.yellow.b,0.2f)) : new Color(0.8f,0.8f,.94f,0.15f));
		GL.Vertex(new Vector3(minPos.x,minPos.y,d));
		GL.Vertex(new Vector3(maxPos.x,minPos.y,d));
		GL.Vertex(new Vector3(minPos.x,maxPos.y,d));
		GL.Vertex(new Vector3(maxPos.x,maxPos.y,d));
		GL.End();
	}

	public Bounds GetBounds()
	{
		return _bounds;
	}

	/// <summary>
	/// Shows the rectangle gizmo only if some selected object has a Rectangle variable, using the
	/// first such variable per object; a later object in the set overrides an earlier one's bounds.
	/// </summary>
	void UpdateRectGizmo() 
	{
		RectGizmo.gameObject.SetActive(false);
		//check selection to see if it has
		foreach (Transform t in _selection) {
			SFEditorObject editorObject = t.GetComponent<SFEditorObject>();
			if (editorObject == null) {
				continue;
			}
			foreach(SFEditorVariable var in editorObject.EditorVariables) {
				if (var.Type == SFEditorVariableType.Rectangle) {
					RectGizmo.gameObject.SetActive(true);
					RectGizmo.RectBounds = (Rect)var.GetValueMethod.Invoke();
					break;
				}
			}
		}
	}

	public bool IsPressed()
	{
		return _pressed;
	}

	/// <summary>
	/// Fills the component panel with a button for each registered component type that the editor
	/// object reached last in iteration does not already have.
	/// </summary>
	public void OnAddComponentButtonClicked()
	{
		ClearComponentButtons();
		SFEditorObject editorObject = null;
		foreach (Transform t in _selection) {
			editorObject = t.GetComponent<SFEditorObject>();
		}
		if (editorObject == null) {
			return;
		}
		
		// for each variable, add a button to the component panel, with the action for each button being a delegate that adds the component.
		foreach(string comp in SFEditorObject.ComponentTypes.Keys) {
			if (editorObject.Components.Contains(comp)) {
				continue;
			}
			Button newButton = Instantiate(ComponentButtonTemplate);
			newButton.transform.SetParent(ComponentPanel, false);
			newButton.gameObject.SetActive(true);
			newButton.transform.FindChild("Text").GetComponent<Text>().text = comp;
			// Each button's lambda captures its own copy of the component name.
			string comp2 = comp;
			newButton.onClick.AddListener( () => OnAddComponentButtonClicked(comp2));
		}

		ComponentPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Adds the component to every selected editor object, reinitializes their variables, then
	/// closes the panel and rebuilds the toolbar.
	/// </summary>
	void OnAddComponentButtonClicked(string comp)
	{
		foreach (Transform t in _selection) {
			SFEditorObject editorObject = t.GetComponent<SFEditorObject>();
			if (editorObject == null) {
				continue;
			}

			SFGooGlobals.Modified = true;

			editorObject.AddComponent(comp);
			editorObject.InitializeVariables();
			// NOTE: don't break because we can select multiple objects and it adds to all of them
		}

		ComponentPanel.gameObject.SetActive(false);
		UpdateSelectionPanel();
	}

	/// <summary>
	/// Lists removal buttons for the components of the first selected object with an editor object.
	/// </summary>
	public void OnRemoveComponentButtonClicked()
	{
		ClearComponentButtons();

		foreach (Transform t in _selection) {
			SFEditorObject editorObject = t.GetComponent<SFEditorObject>();
			if (editorObject == null) {
				continue;
			}
			foreach(string comp in editorObject.Components) {
				Button newButton = Instantiate(ComponentButtonTemplate);
				newButton.transform.SetParent(ComponentPanel);
				newButton.gameObject.SetActive(true);
				newButton.transform.FindChild("Text").GetComponent<Text>().text = comp;
				string comp2 = comp;
				newButton.onClick.AddListener( () => OnRemoveComponentButtonClicked(comp2));
			}
			// NOTE: break so that we only pull the unique list for the first object instead of showing duplicates
			break;
		}

		ComponentPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Removes the component from the first selected editor object only. Variable reinitialization
	/// and the panel rebuild are deferred by a 0.05 second timer.
	/// </summary>
	void OnRemoveComponentButtonClicked(string comp)
	{
		foreach (Transform t in _selection) {
			SFEditorObject editorObject = t.GetComponent<SFEditorObject>();
			if (editorObject == null) {
				continue;
			}

			editorObject.RemoveComponent(comp);

			SFGooGlobals.Modified = true;
			SFTimerManager.GetInstance().AddTimer(0.05f, () => {
				editorObject.InitializeVariables();
				UpdateSelectionPanel();
			},true,string.Empty);

			// NOTE: break so that we don't crash.  if we can select multiple objects then that's a problem and we gotta make the code more complex.
			break;
		
		}

		ComponentPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Destroys only active children, so inactive children of the panel are kept.
	/// </summary>
	private void ClearComponentButtons()
	{
		List<GameObject> toDestroy = new List<GameObject>();
		for (int i=0; i<ComponentPanel.childCount; i++) {
			Transform child = ComponentPanel.GetChild(i);
			if (child.gameObject.activeSelf) {
				toDestroy.Add(child.gameObject);
			}
		}
		foreach(GameObject g in toDestroy) {
			Destroy(g);
		}
	}

	/// <summary>
	/// Hands the first selected transform to the scale gizmo; while it holds one, CheckInput
	/// ignores touches.
	/// </summary>
	public void OnScaleToggleChanged(bool toggle) {
		ScaleGizmo.ScaledTransform = toggle ? _selection.FirstOrDefault() : null;
	}

	/// <summary>
	/// One snap setting drives both the 15-degree rotation steps here and the scale gizmo's
	/// snapping.
	/// </summary>
	public void OnSnapToggleChanged(bool snap) {
		_snap = snap;
		ScaleGizmo.Snap = snap;
	}
}
