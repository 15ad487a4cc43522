/*
 * Builds, for the game object it sits on, a flat list of editable properties and a flat list of
 * actions, grouped into named categories. InitializeVariables, run from Start, clears all three
 * lists and then calls each Add…Variables method in a fixed order. Each of those looks for one
 * kind of component on the object or its children and, if it finds one, adds getter and setter
 * delegates that capture that component. MarkCategoryStart and MarkCategoryEnd bracket each group,
 * recording start indexes and counts so a consumer can slice EditorVariables and EditorActions by
 * category. AddComponent and RemoveComponent map string keys to component types through the static
 * ComponentTypes table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SFEditorObject : MonoBehaviour
{
	/// <summary>
	/// Keys of components added through AddComponent; a key goes in only when its component was
	/// actually created, and RemoveComponent drops a key even if its type is unknown.
	/// </summary>
	public List<string> Components = new List<string>();
	/// <summary>
	/// Flat list shared by all categories; a category's VarStart is an index into it, so it is only
	/// meaningful until the next InitializeVariables.
	/// </summary>
	public List<SFEditorVariable> EditorVariables = new List<SFEditorVariable>();
	/// <summary>
	/// Flat action list indexed by each category's ActionStart, rebuilt on every
	/// InitializeVariables just like EditorVariables.
	/// </summary>
	public List<SFEditorAction> EditorActions = new List<SFEditorAction>();

	/// <summary>
	/// One entry per non-empty group, in the order the Add…Variables methods run in
	/// InitializeVariables.
	/// </summary>
	public List<SFVariableCategory> VariableCategories = new List<SFVariableCategory>();

	/// <summary>
	/// Lookup from editor key to component type; the key need not match the type name, for example
	/// "animator" yields SFMover and "physics" yields Rigidbody2D.
	/// </summary>
	public static Dictionary<string, Type> ComponentTypes;
	
	[HideInInspector] public float LastSelectionTime;
	/// <summary>
	/// Boxed Color written by the shape Color setter; while it is non-null the getter returns it
	/// instead of reading the renderer's material.
	/// </summary>
	public object OriginalColor;
	public bool IgnoreAdditive = true;
	/// <summary>
	/// When true, AddCommonVariables leaves out the sprite Color variable.
	/// </summary>
	public bool HideInGame;

	SFEditorObject _tempMover;

	/// <summary>
	/// Last tint applied through the Color variable; the getter reports this cached value rather
	/// than reading the sprites, so it starts as white whatever the sprites show.
	/// </summary>
	Color _tintColor = Color.white;

	/// <summary>
	/// Runs once before the type is first used; Dictionary.Add throws on a duplicate key, so each
	/// key may appear only once here.
	/// </summary>
	static SFEditorObject()
	{
		ComponentTypes = new Dictionary<string, Type>();
		ComponentTypes.Add("group", typeof(SFEditorGroup));
		ComponentTypes.Add("spin", typeof(spin));
		ComponentTypes.Add("physics", typeof(Rigidbody2D));
		ComponentTypes.Add("animator", typeof(SFMover));
		ComponentTypes.Add("trap", typeof(SFTrap));
	}

	// Use this for initialization
	void Start ()
	{
		// Delegates capture components found at this moment, so components added or removed later
		// show up only after InitializeVariables is called again.
		InitializeVariables();
	}

	/// <summary>
	/// An unknown key logs an error and changes nothing; a key whose component already exists is
	/// not appended again, so Components gets no duplicate from a repeated call.
	/// </summary>
	public void AddComponent(string comp)
	{
		Type type = null;
		// On a miss TryGetValue leaves type null, which the check below catches.
		ComponentTypes.TryGetValue(comp, out type);
		if (type == null)
		{
			SFDebug.LogError("failed to find compnent type " + comp);
			return;
		}
		var component = gameObject.GetComponent(type);
		if (component == null)
		{
			gameObject.AddComponent(type);
			Components.Add(comp);
		}
	}
	
	/// <summary>
	/// Destroy removes the component at the end of the frame, not right away; List.Remove removes
	/// the first matching key and does nothing if the key is absent.
	/// </summary>
	public void RemoveComponent(string comp)
	{
		Type type;
		ComponentTypes.TryGetValue(comp, out type);
		if (type != null)
		{
			var component = gameObject.GetComponent(type);
			if (component != null)
			{
				Destroy(component);
			}
		}
		Components.Remove(comp);
	}

	public GameObject GetTarget()
	{
		// Uses the first SFButtonTrigger on this object or its children and returns the game
		// object of its Animator target, or null when there is no trigger or no target.
		var trigger = GetComponentInChildren<SFButtonTrigger>();
		if (trigger != null && trigger.Target != null)
		{
			return trigger.Target.gameObject;
		}

		return null;
	}

	public void SetTarget(GameObject go)
	{
		var trigger = GetComponentInChildren<SFButtonTrigger>();
		if (trigger != null)
		{
			// The trigger stores the Animator of go, so a go without an Animator leaves Target
			// null.
			trigger.Target = go.GetComponent<Animator>();
		}
	}

	public void InitializeVariables()
	{
		// Clearing first lets this run many times without duplicating entries; the call order
		// below sets the order of categories, and each method must pair MarkCategoryStart with
		// MarkCategoryEnd because End reads the last category.
		VariableCategories.Clear();
		EditorVariables.Clear();
		EditorActions.Clear();

		AddCommonVariables();
		AddColliderVariables();
		AddWaterVariables();
		AddGroupVariables();
		AddFogSettingsVariables();
		AddButtonTriggerVariables();
		AddSplineVariables();
		AddRigidBodyVariables();
		AddSpinnerVariables();
		AddCameraPointVariables();
		AddMoverVariables();
		AddTrapVariables();
		AddEnemyVariables();
		AddForceFieldVariables();
	}

	void AddCommonVariables()
	{
		MarkCategoryStart("Object");

		// Clone and Delete are always added, so the Object category is never empty; both look up
		// SFGooEditor when executed rather than when built.
		EditorActions.Add(
			new SFEditorAction
			{
				Name = "Clone",
				OnExecute = delegate
				{
					var editor = FindObjectOfType<SFGooEditor>();
					editor.OnCloneSelection();
				}
			});

		EditorActions.Add(
			new SFEditorAction
			{
				Name = "Delete",
				OnExecute = delegate
				{
					var editor = FindObjectOfType<SFGooEditor>();
					editor.OnDeleteSelection();
				}
			});

		// The renderer array is captured now, so sprites added under the object later are not
		// tinted by the setter.
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		if (sprites != null && sprites.Length > 0 && !HideInGame)
		{
			EditorVariables.Add(
				new SFEditorVariable
				{
					Name="Color",
					Type = SFEditorVariableType.Color,
					GetValueMethod = delegate { return _tintColor; },
					SetValueMethod = delegate(object val)
					{
						_tintColor = (Color) val;

						foreach (SpriteRenderer sprite in sprites)
						{
							// Reading SpriteRenderer.material gives each renderer its own material
							// instance, which is then tinted and passed to
							// SFFogSettings.AddDynamicMaterial.
							sprite.material.SetColor("_Color", _tintColor);
							SFFogSettings.AddDynamicMaterial(sprite.material);
						}
					}
				}
			);
		}
		
		MarkCategoryEnd();
	}

	void AddWaterVariables()
	{
		// The Water group needs both an SFWater and a BoxCollider2D; if either is missing nothing
		// is added.
		SFWater water = GetComponentInChildren<SFWater>();
		if (water == null)
			return;

		BoxCollider2D col = GetComponentInChildren<BoxCollider2D>();
		if (col == null)
			return;

		MarkCategoryStart("Water");

		EditorVariables.Add(
			new SFEditorVariable
			{
				Type = SFEditorVariableType.Rectangle, 
				Name="Area",
				GetValueMethod = delegate
				{
					Vector2 size = col.size;
					// The transform position is the top-left corner and the area extends right and
					// down; position (2,5) with size (4,3) gives Rect(2,2,4,3).
					Vector2 pos = (Vector2)transform.position + new Vector2(0, -size.y);
					Rect r = new Rect(pos.x, pos.y, size.x, size.y);
					return r;
				},
				SetValueMethod = delegate(object val)
				{
					Rect r = (Rect) val;
					Rect currentRect = new Rect(transform.position.x, transform.position.y - col.size.y, col.size.x, col.size.y);
					
					// Pins the left and top edges to the current ones so only the right and bottom
					// edges follow the drag; for current Rect(2,2,4,3) and incoming Rect(1,0,6,5),
					// xMin=2 and yMax=5 give size (5,5).
					r.xMin = currentRect.xMin;
					r.yMax = currentRect.yMax;
					
					col.size = r.size;
					// Half-size offset to the right and down keeps the collider's top-left corner
					// on the pivot; size (5,5) gives offset (2.5,-2.5), after which the water is
					// rebuilt.
					col.offset = new Vector2(r.size.x * .5f, -r.size.y * .5f); 
					water.CreateWater();

				}
			}
		);
		
		MarkCategoryEnd();
	}

	void AddColliderVariables()
	{
		// Collision acts on every Collider2D in the hierarchy, while Trigger and Slippery below
		// act only on the first one found.
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		if (cols == null || cols.Length == 0)
			return;
		MarkCategoryStart("Collider");
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Collision", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{
					// Reports true when at least one collider is enabled; the setter enables or
					// disables all of them together.
					bool anyEnabled = false;
					foreach (Collider2D col in cols)
					{
						if(col.enabled)
							anyEnabled = true;
					}
					return anyEnabled;
				},
				SetValueMethod =delegate(object v)
				{
					foreach (Collider2D col in cols)
					{
						col.enabled = (bool) v;
					}
				}
			}
		);

		Collider2D c = GetComponentInChildren<Collider2D>();
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Trigger", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{
					return c.isTrigger;
				},
				SetValueMethod =delegate(object v)
				{
					c.isTrigger = (bool) v;
				}
			}
			
		);

		// Found once here and captured by the Slippery delegates rather than looked up on each
		// call.
		SFGooEditor editor = FindObjectOfType<SFGooEditor>();

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Slippery",
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{
					// True only for the exact same material reference as the editor's
					// SlipperyMaterial.
					return c.sharedMaterial == editor.SlipperyMaterial;
				},
				SetValueMethod = delegate(object v)
				{
					bool enable = (bool) v;
					// Turning Slippery off sets the material to null, not to any material the
					// collider had before.
					c.sharedMaterial = (enable) ? editor.SlipperyMaterial : null;
					// Cycles enabled only when the collider is already enabled, so a disabled
					// collider stays disabled after the material change.
					if (c.enabled)
					{
						c.enabled = false;
						c.enabled = true;
					}
				}
			}
		);
		
		MarkCategoryEnd();
	}

	void AddGroupVariables()
	{
		// Checks this object only, not its children, unlike most of the other groups.
		SFEditorGroup group = GetComponent<SFEditorGroup>();
		if (group == null)
			return;

		MarkCategoryStart("Group");

		EditorActions.Add(
			new SFEditorAction
			{
				Name = "Edit",
				OnExecute = delegate
				{
					SFGooEditor editor = FindObjectOfType<SFGooEditor>();
					editor.OnEditGroupButtonClicked(group);
				}
			}
		);

		MarkCategoryEnd();
	}

	void AddFogSettingsVariables()
	{
		SFFogSettings fogSettings = GetComponentInChildren<SFFogSettings>();
		if (fogSettings == null)
		{
			return;
		}
		
		MarkCategoryStart("FogSettings");
		
		// Each fog setter changes one field and then calls ApplyFog with all three current values,
		// so the other two settings are applied again unchanged.
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "FogColor",
				Type = SFEditorVariableType.Color,
				GetValueMethod = delegate { return fogSettings.FogColor; },
				SetValueMethod = delegate(object val)
				{
					fogSettings.FogColor = (Color) val;
					fogSettings.ApplyFog(fogSettings.FogColor, fogSettings.FogMinDistance, fogSettings.FogMaxDistance);

				}
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "MinFogDist",
				Type = SFEditorVariableType.Float, 
				MinValue = -10, 
				MaxValue = 12, 
				GetValueMethod = delegate { return fogSettings.FogMinDistance; }, 
				SetValueMethod = delegate(object val)
				{
					fogSettings.FogMinDistance = (float) val;
					fogSettings.ApplyFog(fogSettings.FogColor, fogSettings.FogMinDistance, fogSettings.FogMaxDistance);

				}
			}
		);
		
		// Only an upper limit is given here; MinFogDist, unlike this one, also sets MinValue.
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "MaxFogDist",
				Type = SFEditorVariableType.Float, 
				MaxValue= 12,
				GetValueMethod = delegate { return fogSettings.FogMaxDistance; }, 
				SetValueMethod = delegate(object val)
				{
					fogSettings.FogMaxDistance = (float) val;
					fogSettings.ApplyFog(fogSettings.FogColor, fogSettings.FogMinDistance, fogSettings.FogMaxDistance);

				}
			}
		);
		
		MarkCategoryEnd();
	}
	
	void AddButtonTriggerVariables()
	{
		SFButtonTrigger buttonTrigger = GetComponentInChildren<SFButtonTrigger>();
		if (buttonTrigger == null)
			return;
		MarkCategoryStart("ButtonTrigger");

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name="Target", 
				Type=SFEditorVariableType.Reference, 
				GetValueMethod = delegate
				{
					// A mover target takes precedence over an animator target when both are set.
					if (buttonTrigger.TargetMover != null)
					{
						return buttonTrigger.TargetMover.gameObject;
					}
					else if (buttonTrigger.Target != null)
					{
						return buttonTrigger.Target.gameObject;
					}
					return null;

				},
				SetValueMethod = delegate(object val)
				{
					// The setter assigns only; a field whose component go lacks is left as it was,
					// and neither field is ever cleared.
					GameObject go = (GameObject) val;

					SFMover mover = go.GetComponent<SFMover>();
					if (mover != null)
					{
						buttonTrigger.TargetMover = mover;
					}

					Animator anim = go.GetComponent<Animator>();
					if (anim != null)
					{
						buttonTrigger.Target = anim;
					}
				},
				IsValidReferenceMethod = delegate(GameObject go)
				{
					// An object is accepted as a target when it has an Animator or an SFMover.
					Animator anim = go.GetComponent<Animator>();
					if (anim != null)
					{
						return true;
					}

					SFMover mover = go.GetComponent<SFMover>();
					if (mover != null)
					{
						return true;
					}

					return false;
				}
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "AutoReset", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate { return buttonTrigger.AutoReset; },
				SetValueMethod = delegate(object val)
				{
					buttonTrigger.AutoReset = (bool) val;
				}
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "ResetTarget", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate { return buttonTrigger.AutoResetTarget; },
				SetValueMethod = delegate(object val)
				{
					buttonTrigger.AutoResetTarget = (bool) val;
				}
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "AutoResetTime", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate { return buttonTrigger.AutoResetTime; },
				SetValueMethod = delegate(object val)
				{
					buttonTrigger.AutoResetTime =  (float) val;
				}
			}
		);
		MarkCategoryEnd();
	}

	void AddSplineVariables()
	{
		SFSpline spline = GetComponentInChildren<SFSpline>();
		if (spline == null)
			return;

		MarkCategoryStart("Shape");
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Fill", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{
					return spline.Fill;
				},
				SetValueMethod = delegate(object val)
				{
					// The mesh is rebuilt only when the value actually changes, so setting the
					// same value again costs nothing.
					bool enable = (bool) val;

					bool prev = spline.Fill;
					spline.Fill = enable;

					if (enable != prev)
					{
						spline.BuildMesh(spline.RenderPoints);
					}
				}
			}	
		);

		EditorVariables.Add( 
			new SFEditorVariable
		    {
    			Name = "Color", 
    			Type = SFEditorVariableType.Color,
    			GetValueMethod = delegate
    			{
    				// Falls back from the stored OriginalColor to this object's MeshRenderer
    				// material color, and then to red when there is neither.
    				if (OriginalColor != null)
    					return OriginalColor;
    				
    				MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
    				if (mr != null && mr.material != null)
					{
						return mr.material.color;
					}
    
    				return Color.red;
    			},
    			SetValueMethod = delegate(object val)
    			{
    				Color col = (Color) val;

					MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
					// Stored even when there is no renderer, so the getter returns the chosen
					// color anyway.
					OriginalColor = col;

					if (mr != null && mr.material != null)
					{
						mr.material.color = col;
						SFFogSettings.AddDynamicMaterial(mr.material);
					}
    			}
			}
		);

		EditorActions.Add(
			new SFEditorAction
			{
				Name = "Edit Shape",
				OnExecute = delegate
				{
					SFGooEditor editor = FindObjectOfType<SFGooEditor>();
					editor.OnEditShape();
				}
			}
		);

		
	    EditorActions.Add(
		    new SFEditorAction
		    {
			    Name = "Smooth",
			    OnExecute = delegate
			    {
				    // Smooths the render points, rebuilds the mesh from them, and then makes this
				    // object the only selection in the editor gizmo.
				    spline.SmoothRenderPoints();
				    spline.BuildMesh(spline.RenderPoints);

				    SFGooEditor editor = FindObjectOfType<SFGooEditor>();
				    editor.SelectionGizmo.ClearSelection();
				    editor.SelectionGizmo.AddToSelection(transform);
			    }
		    }
	    );
		
		MarkCategoryEnd();
	}

	void AddRigidBodyVariables()
	{
		Rigidbody2D rigidBody = GetComponentInChildren<Rigidbody2D>();
		if (rigidBody == null)
			return;

		MarkCategoryStart("Physics");
		// "Animated" is the rigidbody's isKinematic flag under another label.
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Animated", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate { return rigidBody.isKinematic; },
				SetValueMethod = delegate(object val)
				{
					rigidBody.isKinematic = (bool) val;
				}
			}
		);

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Mass", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate { return rigidBody.mass; },
				SetValueMethod = delegate(object val)
				{
					rigidBody.mass = (float) val;
				}, MaxValue  = 20
			}
		);

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Fixed Angle", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{
					return rigidBody.fixedAngle;
				},
				SetValueMethod = delegate(object val)
				{
					rigidBody.fixedAngle = (bool) val;
				}
			}
		);

		MarkCategoryEnd();
	}

	void AddSpinnerVariables()
	{
		spin spinner = GetComponentInChildren<spin>();
		if (spinner == null)
			return;
		MarkCategoryStart("Spin");

		// Speed is limited to the range -50 to 50, so negative values are allowed.
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Speed", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate{ return spinner.speed; },
				SetValueMethod = delegate(object val)
				{
					spinner.speed = (float) val;
				}, MaxValue  = 50, MinValue=-50
			}
		);

		MarkCategoryEnd();
	}

	void AddCameraPointVariables()
	{
		SFCameraPoint cameraPoint = GetComponentInChildren<SFCameraPoint>();
		if (cameraPoint == null)
			return;

		MarkCategoryStart("Camera");

		EditorVariables.Add(new SFEditorVariable
			{
				Name = "Area", 
				Type = SFEditorVariableType.Rectangle,
				GetValueMethod = delegate
				{
					// distance is a half extent around the camera point; position (10,0) with
					// distance (4,3) gives Rect(6,-3,8,6).
					Vector2 min = cameraPoint.transform.position - (Vector3)cameraPoint.distance;
					Vector2 max = cameraPoint.transform.position + (Vector3)cameraPoint.distance;
					return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
				},
				SetValueMethod = delegate(object val)
				{
					Rect r = (Rect) val;
					// Only the rectangle size is used, so the camera point is not moved; the
					// absolute values turn a negative width or height from a reversed drag into a
					// positive half extent.
					cameraPoint.distance = r.size * .5f;
					cameraPoint.distance.x = Mathf.Abs(cameraPoint.distance.x);
					cameraPoint.distance.y = Mathf.Abs(cameraPoint.distance.y);
				}
			}
		);

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Zoom", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate { return -cameraPoint.zoom_level; },
				SetValueMethod = delegate(object val)
				{
					cameraPoint.zoom_level = -(float) val;
				}, MinValue = 1, MaxValue=30
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "OnlyZoom", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{ 
					return cameraPoint.zoom_point;
				},
				SetValueMethod = delegate(object val) { cameraPoint.zoom_point = (bool) val; }
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "OffsetX", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate { return cameraPoint.offset.x;},
				SetValueMethod = delegate(object val)
				{
					cameraPoint.offset.x = (float) val;
				}, MinValue =-8, MaxValue =8
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "OffsetY", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate { return cameraPoint.offset.y; },
				SetValueMethod = delegate(object val)
				{
					cameraPoint.offset.y = (float) val;
				}, MinValue =-8, MaxValue =8
			}
		);
		MarkCategoryEnd();
	}

	void AddMoverVariables()
	{
		// Looks for SFMover on this object only; the editor is found once here and captured by the
		// Animate action.
		SFMover mover = GetComponent<SFMover>();
		if (mover == null)
			return;
		
		MarkCategoryStart("Animator");

		SFGooEditor editor = FindObjectOfType<SFGooEditor>();

		EditorActions.Add(new SFEditorAction
		{
				Name = "Animate", 
				OnExecute = delegate
				{
					// Hands the mover to the animator tool and shows it, while hiding the top
					// buttons and the create toolbar.
					editor.AnimatorTool.SetMover(mover);
					editor.AnimatorTool.gameObject.SetActive(true);
					editor.TopButtons.gameObject.SetActive(false);
					editor.CreateToolbar.gameObject.SetActive(false);
				}
			}
		);


		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Velocity", 
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate { return mover.Velocity; },
				SetValueMethod = delegate(object val)
				{
					mover.Velocity = (float) val;
				}, MaxValue =20, MinValue=0
			}
		);

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Forward", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate { return mover.MovesForward; },
				SetValueMethod = delegate(object val)
				{
					mover.MovesForward = (bool) val;
				}
			}
		);

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Auto", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate { return mover.AutoPlay; },
				SetValueMethod = delegate(object val)
				{
					mover.AutoPlay = (bool) val;
				}
			}
		);

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Loop", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate { return mover.Looping; },
				SetValueMethod = delegate(object val)
				{
					mover.Looping = (bool) val;
				}
			}
		);

		MarkCategoryEnd();
	}

	void AddTrapVariables()
	{
		SFTrap trap = GetComponentInChildren<SFTrap>();
		if (trap == null)
			return;
		
		MarkCategoryStart("Trap");
		

		EditorVariables.Add(new SFEditorVariable
		{
				Type = SFEditorVariableType.Bool, 
				Name="InstantDeath",
				GetValueMethod = delegate
				{ 
					// InstantDeath is the inverse of InjureGoo, so checking it turns injury off.
					return !trap.InjureGoo;
				},
				SetValueMethod = delegate(object val) { trap.InjureGoo = !((bool) val); }
			}
		);
		
		EditorVariables.Add(new SFEditorVariable
		{
				Type = SFEditorVariableType.Bool, 
				Name="Affect Enemies",
				GetValueMethod = delegate
				{ 
					return trap.InjureEnemies;
				},
				SetValueMethod = delegate(object val) { trap.InjureEnemies = ((bool) val); }
			}
		);
		

		MarkCategoryEnd();
	}

	void AddEnemyVariables()
	{
		// The Enemy group appears when either an SFCrawler or an SFEnemy is on this object.
		SFCrawler crawler = GetComponent<SFCrawler>();
		SFEnemy enemy = GetComponent<SFEnemy>();
		
		if (enemy == null && crawler == null)
			return;
		
		MarkCategoryStart("Enemy");
		
		EditorVariables.Add(new SFEditorVariable
		{
				Name = "Flipped", 
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate
				{
					float y = transform.rotation.eulerAngles.y;
					SFDebug.Log("Angle=" + y);
					// Every read logs the angle; a Euler y of 180 reads as flipped and 0 reads as
					// not flipped.
					return y > 90;

				},
				SetValueMethod = delegate(object val)
				{
					// Only the Y angle is forced to 180 or 0, and the X and Z angles are kept.
					Vector3 angles = transform.rotation.eulerAngles;
					if ((bool) val)
					{
						angles.y = 180;
					}
					else
					{
						angles.y = 0;
					}

					transform.rotation = Quaternion.Euler(angles);
				}
			}
		
		);

		// StartReversed exists only for crawlers, so a plain enemy gets just Flipped.
		if (crawler != null)
		{
			EditorVariables.Add(new SFEditorVariable
				{
					Name = "StartReversed", 
					Type = SFEditorVariableType.Bool,
					GetValueMethod = delegate { return crawler.StartReversed; },
					SetValueMethod = delegate(object val) { crawler.StartReversed = ((bool) val); }
				}
			);
		}
		
		MarkCategoryEnd();

	}

	void AddForceFieldVariables()
	{
		AreaEffector2D effector = GetComponent<AreaEffector2D>();
		if (effector == null)
			return;
		
		// The force area uses the BoxCollider2D on this same object, not one in a child.
		BoxCollider2D trigger = GetComponent<BoxCollider2D>();

		MarkCategoryStart("ForceField");

		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Force", 
				Type=SFEditorVariableType.Float, 
				GetValueMethod = delegate { return effector.forceMagnitude; },
				SetValueMethod = delegate(object val)
				{
					effector.forceMagnitude = (float) val;
				}, MinValue = -10, MaxValue = 10
			}
		);
		
		EditorVariables.Add(
			new SFEditorVariable
			{
				Name = "Angle", 
				Type=SFEditorVariableType.Float, 
				GetValueMethod = delegate { return effector.forceAngle; },
				SetValueMethod = delegate(object val)
				{
					effector.forceAngle = (float) val;
				}, MinValue = 0, MaxValue = 360
			}
		);
		
		EditorVariables.Add(new SFEditorVariable
			{
				Name = "Area", 
				Type = SFEditorVariableType.Rectangle,
				GetValueMethod = delegate
				{
					// Reads the collider's world-space bounds; min (0,0) and size (4,2) give
					// Rect(0,0,4,2).
					Bounds b = trigger.bounds;
					Rect r = new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
					return r;
				},
				SetValueMethod = delegate(object val)
				{
					Rect r = (Rect) val;
					// The offset is the rectangle center minus the object position; center (2,1)
					// at position (1,1) gives offset (1,0) and size (4,2).
					trigger.offset = r.center - (Vector2)transform.position;
					trigger.size = r.size;
				}
			}
		);
		
		MarkCategoryEnd();
	}

	void MarkCategoryStart(string name)
	{
		// Records the current list lengths as the group's start indexes; the counts are filled in
		// by MarkCategoryEnd.
		VariableCategories.Add(new SFVariableCategory
		{
				Name = name, 
				VarStart = EditorVariables.Count, 
				ActionStart = EditorActions.Count
			}
		);
	}

	void MarkCategoryEnd()
	{
		// Needs a matching MarkCategoryStart first, since an empty list would make this index -1.
		SFVariableCategory current = VariableCategories[VariableCategories.Count - 1];
		// The count is the number of items added since the start; VarStart 3 with 5 variables now
		// gives VarCount 2.
		current.VarCount = EditorVariables.Count - current.VarStart;
		current.ActionCount = EditorActions.Count - current.ActionStart;

		// A group that added neither variables nor actions is dropped, so VariableCategories holds
		// only non-empty groups.
		if (current.VarCount == 0 && current.ActionCount == 0)
		{
			VariableCategories.RemoveAt(VariableCategories.Count-1);
		}
	}
}
