/*
 * Builds the editor scene in one pass and ends by handing the editor to BuildLobby. It makes the
 * world camera, a prefab space of placeable items grouped in categories, the SFGooEditor with its
 * tools and their canvases, the editor canvas with toolbars and the selection panel, and
 * full-screen dialogs. Objects are wired by assigning fields and adding listeners as they are
 * made, so a later step can use only what earlier steps stored. The shared sprite, the fill
 * materials and the music clips must exist before the items, selector and lobby that use them.
 * Tools, dialogs and templates are built active and switched off together near the end.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GooPlayer.Scenes;

namespace GooPlayer
{
	// The `editor` scene: the level editor; BuildLobby (EditorScene.Lobby.cs) adds the lobby.
	public static partial class EditorScene
	{
		/// <summary>
		/// Implemented in the lobby file; the ref parameter lets it store the lobby straight into
		/// the editor's field.
		/// </summary>
		static partial void BuildLobby(SFGooEditor editor, ref SFEditorLobby lobby);

		public static void Build()
		{
			GameObject cam = Go("WorldCamera", null, typeof(Camera), typeof(SFOpenGlRenderer));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -20);
			// Created before any Item call, since every item's SpriteRenderer shares this one
			// sprite.
			_sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
			// Rock and Ice are shared by the finger painter (Rock) and the material selector
			// (both).
			Material[] fills = { Mat("Rock"), Mat("Ice") };
			Go("SplineStyles", null, typeof(SFSplineStyles)).GetComponent<SFSplineStyles>().Materials = new[] { Mat("Grass"), Mat("Spikes") };
			// Built with no category, so it sits at the origin with a trigger box and no
			// SFEditorObject; the same result serves as the collectible prefab and the orbs
			// painter's prefab.
			GameObject orb = EngineHost.MakePrefab(Item("Orb", null, 2, typeof(SFCollectible)));

			// The prefab panel: categories of prefabs, seen by the prefab camera.
			SFPrefabSpace space = Go("PrefabSpace", null).AddComponent<SFPrefabSpace>();
			// Placed at x = 1000, with its camera at the same x, well apart from the world camera
			// at x = 0.
			space.transform.position = new Vector3(1000, 0, 0);
			space.PrefabCamera = Go("PrefabCamera", null, typeof(Camera)).GetComponent<Camera>();
			space.PrefabCamera.transform.position = new Vector3(1000, 0, -20);
			Func<string, Transform> category = n => Go(n, space.transform, typeof(SFPrefabCategory)).transform;
			// This child order (Basics 0, Hazards 1, Mechanics 2) is what the category buttons
			// later read with GetChild.
			Transform basics = category("Basics"), hazards = category("Hazards"), mechanics = category("Mechanics");
			space.GooStart = Item("GooStart", basics, 0, typeof(SFGooStart)).GetComponent<SFGooStart>();
			Item("Collectible", basics, 2, typeof(SFCollectible));
			Item("LevelEnd", basics, 2, typeof(SFLevelEnd));
			Item("CameraPoint", basics, 0, typeof(SFCameraPoint));
			Item("Fog", basics, 0, typeof(SFFogSettings));
			Item("Trap", hazards, 2, typeof(SFTrap));
			Item("Spinner", hazards, 1, typeof(spin));
			Item("Crawler", hazards, 1, typeof(SFEnemy), typeof(SFCrawler));
			BoxCollider2D water = Item("Water", mechanics, 2, typeof(SFWater)).GetComponent<BoxCollider2D>();
			water.GetComponent<SFWater>().WaterBody = Go("WaterBody", water.transform).transform;
			// With offset (2, -1), the 4x2 box spans x 0 to 4 and y -2 to 0 from the object's
			// position, hanging down and to the right.
			water.size = new Vector2(4, 2);
			water.offset = new Vector2(2, -1);
			Item("ButtonTrigger", mechanics, 2, typeof(SFButtonTrigger));
			Item("ForceField", mechanics, 2, typeof(AreaEffector2D)).GetComponent<BoxCollider2D>().size = new Vector2(3, 3);
			Item("MoverPlatform", mechanics, 1, typeof(SFMover));

			// The editor, its tools; the levels' game root with the HUD (its level end calls the editor).
			Transform root = Go("GooEditor", null).transform;
			SFGooEditor ed = root.gameObject.AddComponent<SFGooEditor>();
			ed.WorldCamera = cam.GetComponent<Camera>();
			ed.PrefabSpace = space;
			ed.CollectiblePrefab = orb;
			ed.SlipperyMaterial = new PhysicsMaterial2D { friction = 0 };
			ed.GooGamePrefab = LevelScene.BuildGameRoot();
			SFHUD hud = LevelScene.BuildHud();
			// HUD and pause menu go through EngineHost.MakePrefab, and what it returns is parented
			// under the game root prefab, keeping world position.
			foreach (GameObject g in new[] { hud.gameObject, hud.PauseMenu })
				EngineHost.MakePrefab(g).transform.SetParent(ed.GooGamePrefab.transform, true);
			ed.EditorMusic = Go("EditorMusic", root, typeof(AudioSource), typeof(SFEditorMusic)).GetComponent<SFEditorMusic>();
			// Two clips of one sample each at 8000 Hz; their count decides how many music toggles
			// the lobby's properties dialog gets.
			ed.EditorMusic.MusicClips = Array.ConvertAll(new[] { "Music1", "Music2" }, n => AudioClip.Create(n, 1, 1, 8000, false));
			SFSelectionGizmo gz = ed.SelectionGizmo = Go("SelectionGizmo", root).AddComponent<SFSelectionGizmo>();
			// The rect gizmo is shared by the editor and the selection gizmo.
			gz.RectGizmo = ed.RectGizmo = Go("RectGizmo", root).AddComponent<SFRectGizmo>();
			gz.ScaleGizmo = Go("ScaleGizmo", root).AddComponent<SFScaleGizmo>();

			// c is reused for each canvas in turn; the buttons below go on whichever canvas it
			// holds at that point.
			Transform painter = Go("FingerPainterRoot", root).transform, c = Canvas("PainterCanvas", painter);
			ed.FingerPainter = Go("FingerPainter", painter).AddComponent<SFFingerPainter>();
			ed.FingerPainter.FillMaterial = fills[0];
			Btn("AcceptShape", c, 560, 320, ed.OnAcceptShape);
			Btn("DiscardShape", c, 460, 320, ed.OnDiscardShape);
			Tgl("PaintErase", c, 360, 320, ed.FingerPainter.OnEraseToggled);
			SFOutlinePainter op = ed.OutlinePainter = Tool<SFOutlinePainter>("OutlinePainter", root, out c);
			Btn("Style0", c, 360, 320, () => op.OnStyleSelected(0));
			Btn("Style1", c, 460, 320, () => op.OnStyleSelected(1));
			Tgl("OutlineErase", c, 260, 320, op.OnEraseToggled);
			Btn("ExitOutlines", c, 560, 320, ed.OnExitOutlines);
			ed.OrbsPainter = Tool<SFOrbsPainter>("OrbsPainter", root, out c);
			ed.OrbsPainter.OrbPrefab = orb;
			Tgl("OrbsErase", c, 360, 320, ed.OrbsPainter.OnEraseToggled);
			Tgl("OrbsFree", c, 460, 320, ed.OrbsPainter.OnFreeModeToggled);
			Btn("ExitOrbs", c, 560, 320, ed.OnExitOrbsButtonClicked);
			ed.AnimatorTool = Tool<SFAnimatorTool>("AnimatorTool", root, out c);
			ed.AnimatorTool.PointsText = Txt("PointsText", c, 360, 320);
			Btn("AddPoint", c, 460, 320, ed.AnimatorTool.OnAddPointClicked);
			Btn("ExitAnimator", c, 560, 320, ed.OnExitAnimatorToolButtonClicked);
			ed.GroupEditor = Tool<SFGroupEditor>("GroupEditor", root, out c);
			ed.GroupEditor.Editor = ed;
			ed.GroupEditor.MembersText = Txt("MembersText", c, 460, 320);
			Btn("GroupDone", c, 560, 320, ed.GroupEditor.OnDoneClicked);
			ed.InGameUi = (c = Canvas("InGameUi", root)).gameObject;
			Btn("StopButton", c, 580, -320, ed.OnStopButtonClicked);
			Btn("ThumbnailButton", c, 480, -320, ed.OnThumbnailButtonClicked);

			// The editor's canvas: toolbars, prefab categories, selection panel.
			c = Canvas("EditorCanvas", root);
			ed.EditorCanvas = c.GetComponent<Canvas>();
			Transform top = Panel("TopButtons", c, -140, 330, 1000, 60);
			ed.TopButtons = top.gameObject;
			Btn("PlayTestButton", top, -450, 0, ed.OnPlayButtonClicked);
			Btn("SaveButton", top, -350, 0, ed.OnSave);
			Btn("LobbyButton", top, -250, 0, ed.OnLobbyButtonClicked);
			Tgl("GroupSelectToggle", top, 250, 0, ed.OnGroupSelectionToggled);
			Btn("ExpandButton", top, 350, 0, ed.OnExpandButton);
			ed.ObjectToggleButton = Tgl("ObjectToggle", top, 450, 0, ed.OnObjectToggleButton);
			Transform p = ed.CreateToolbar = Panel("CreateToolbar", c, 590, 100, 100, 200);
			Btn("CreateShapeButton", p, 0, 60, ed.OnCreateShape);
			Btn("OrbsButton", p, 0, 0, ed.OnOrbsButtonClicked);
			Btn("OutlinesButton", p, 0, -60, ed.OnEditOutlines);
			p = ed.ToggleToolBar = Panel("ToggleToolBar", c, 440, -330, 400, 60);
			// With no handler, these two get Text labels and start on; the snap toggle also starts
			// on, but Tgl sets isOn before adding its listener, so its handler does not run during
			// building.
			gz.LockXToggle = Tgl("LockX", p, -100, 0, null, true);
			gz.LockYToggle = Tgl("LockY", p, 0, 0, null, true);
			Tgl("SnapToggle", p, 100, 0, gz.OnSnapToggleChanged, true);
			space.CategoryButtons = (p = Panel("CategoryButtons", c, 590, -100, 100, 200)).gameObject;
			for (int i = 0; i < 3; i++)
			{
				// Each lambda needs its own copy: a for variable is shared by all iterations, so
				// capturing i would make every button call ShowCategory(3).
				int index = i;
				// Buttons are named CategoryBasics, CategoryHazards and CategoryMechanics, at y
				// 60, 0 and -60.
				Btn("Category" + space.transform.GetChild(i).name, p, 0, 60 - 60 * i, () => space.ShowCategory(index));
			}
			ed.PlayFromHereButton = Btn("PlayFromHereButton", c, 0, -300, ed.OnPlayFromHereButtonClicked);

			RectTransform sel = ed.SelectionPanel = Panel("SelectionPanel", c, -490, -40, 300, 560);
			RectTransform bar = gz.Toolbar = Ui("Toolbar", sel, 0, 230, 300, 100);
			gz.NameText = Txt("NameText", bar, -100, 30);
			gz.DepthText = Txt("DepthText", bar, 0, 30);
			gz.ScaleToggle = Tgl("ScaleToggle", bar, 100, 30, gz.OnScaleToggleChanged);
			Btn("DepthUp", bar, -110, -20, () => ed.OnMoveDepth(1));
			Btn("DepthDown", bar, -40, -20, () => ed.OnMoveDepth(-1));
			Btn("DepthButton", bar, 30, -20, ed.OnDepthClicked);
			Btn("SnapToWall", bar, 100, -20, ed.OnSnapToWallClicked);
			Btn("AddComponentButton", bar, -100, -60, gz.OnAddComponentButtonClicked);
			gz.RemoveComponentButton = Btn("RemoveComponentButton", bar, 0, -60, gz.OnRemoveComponentButtonClicked);
			gz.ComponentPanel = Ui("ComponentPanel", sel, 0, 100, 300, 100);
			// PanelNames renames the component rows Comp_… each frame so that scripted clicks can
			// reach them.
			gz.ComponentPanel.gameObject.AddComponent<PanelNames>().Prefix = "Comp_";
			gz.ComponentButtonTemplate = Btn("ComponentButtonTemplate", gz.ComponentPanel, 0, 0, null);

			SFMaterialSelector ms = ed.MaterialSelector = gz.MaterialSelector = Ui("MaterialSelector", sel, 0, 150, 300, 40).gameObject.AddComponent<SFMaterialSelector>();
			ms.Materials = fills;
			Btn("MaterialButton", ms.transform, -100, 0, ms.OnButtonClicked);
			ms.SelectedText = Txt("MaterialText", ms.transform, 0, 0);
			ms.Panel = Ui("MaterialPanel", ms.transform, 0, -40, 300, 40);
			Btn("Material0", ms.Panel, -100, 0, () => ms.OnMaterialButtonClicked(0));
			Btn("Material1", ms.Panel, 0, 0, () => ms.OnMaterialButtonClicked(1));

			// Property rows are clones of these templates.
			RectTransform vars = Ui("Variables", sel, 0, -120, 300, 300);
			vars.gameObject.AddComponent<PanelNames>().Prefix = "Prop_";
			gz.ToggleButtonTemplate = Tgl("ToggleTemplate", vars, 0, 0, null);
			gz.RectTemplate = (RectTransform)Tgl("RectTemplate", vars, 0, 0, null).transform;
			gz.ActionButtonTemplate = Btn("ActionTemplate", vars, 0, 0, null);
			Txt("Text", gz.SeparatorTemplate = Ui("SeparatorTemplate", vars, 0, 0), 0, 0);
			// The float row's children are, in order, Bg, Name, Number and Slider; PanelNames
			// depends on that order, taking the label from child 1 and renaming children 2 and 3.
			RectTransform row = gz.FloatSliderTemplate = Ui("FloatTemplate", vars, 0, 0, 300, 40);
			Ui("Bg", row, 0, 0);
			Txt("Name", row, -100, 0);
			Txt("Number", row, -30, 0).gameObject.AddComponent<EventTrigger>();
			Ui("Slider", row, 80, 0, 140, 30).gameObject.AddComponent<Slider>();
			gz.ColorTemplate = Ui("ColorTemplate", vars, 0, 0, 300, 40);
			Btn("ColorButton", gz.ColorTemplate, 80, 0, null);
			Txt("NameText", gz.ColorTemplate, -100, 0);
			// Every template starts hidden, and PanelNames skips inactive rows.
			foreach (Transform t in vars)
				t.gameObject.SetActive(false);

			// Dialogs (the lobby's too), the fader.
			Transform dc = Canvas("Dialogs", null);
			SFEditorMessageBox box = Go("MessageBox", dc, typeof(RectTransform)).AddComponent<SFEditorMessageBox>();
			// The canvas is a full-screen child of the box and is hidden at the end, leaving the
			// box itself active.
			c = (box.MessageBoxCanvas = Dialog<Canvas>("MessageBoxCanvas", box.transform)).transform;
			box.MessageText = Txt("MessageText", c, 0, 50);
			p = box.OkCancelButtons = Ui("OkCancelButtons", c, 0, -50, 300, 60);
			box.OkButton = Btn("OkButton", p, -60, 0, () => box.OnOkButtonClicked(true));
			box.CancelButton = Btn("CancelButton", p, 60, 0, () => box.OnOkButtonClicked(false));
			p = box.YesNoCancelButtons = Ui("YesNoCancelButtons", c, 0, -50, 300, 60);
			// Yes, No and Cancel pass 0, 1 and 2 to the same handler.
			Btn("YesButton", p, -100, 0, () => box.OnYesButtonClicked(0));
			Btn("NoButton", p, 0, 0, () => box.OnYesButtonClicked(1));
			Btn("CancelYesNoButton", p, 100, 0, () => box.OnYesButtonClicked(2));
			c.gameObject.SetActive(false);

			SFNumberDialog nd = gz.NumberDialog = Dialog<SFNumberDialog>("NumberDialog", dc);
			nd.ValueField = Ui("NumberField", nd.transform, 0, 40, 200, 40).gameObject.AddComponent<InputField>();
			Btn("NumberOk", nd.transform, -60, -50, nd.OnOkClicked);
			Btn("NumberCancel", nd.transform, 60, -50, nd.OnCancelClicked);
			SFColorDialog cd = gz.ColorDialog = Dialog<SFColorDialog>("ColorDialog", dc);
			cd.Preview = Ui("ColorPreview", cd.transform, 0, 60).gameObject.AddComponent<Image>();
			Color[] palette = { Color.white, Color.red, Color.green, Color.yellow, Color.black };
			for (int i = 0; i < palette.Length; i++)
			{
				// swatch is declared inside the loop, so each button's lambda gets its own image;
				// the five swatches sit at x -120, -60, 0, 60 and 120.
				Image swatch = Btn("Swatch" + i, cd.transform, 60 * i - 120, 0, null).GetComponent<Image>();
				swatch.color = palette[i];
				swatch.GetComponent<Button>().onClick.AddListener(() => cd.OnSwatchClicked(swatch));
			}
			Btn("ColorOk", cd.transform, -60, -60, cd.OnOkClicked);
			Btn("ColorCancel", cd.transform, 60, -60, cd.OnCancelClicked);
			SFEditorEndLevelDialog eld = ed.EndLevelDialog = Dialog<SFEditorEndLevelDialog>("EndLevelDialog", dc);
			eld.LevelNameText = Txt("EndLevelName", eld.transform, 0, 80);
			eld.OrbsText = Txt("EndLevelOrbs", eld.transform, 0, 30);
			Btn("EndRetryButton", eld.transform, -60, -60, ed.OnEndLevelRetryButtonClicked);
			Btn("EndExitButton", eld.transform, 60, -60, ed.OnEndLevelExitButtonClicked);
			// Dialog<T> leaves its objects active, unlike the lobby's Dialog, so these dialogs,
			// tools, the in-game UI and templates are hidden here in one pass.
			foreach (Component d in new Component[] { nd, cd, eld, op, ed.OrbsPainter, ed.AnimatorTool, ed.GroupEditor, ed.InGameUi.transform,
				ed.PlayFromHereButton, gz.ComponentButtonTemplate, gz.ComponentPanel, ms.Panel })
				d.gameObject.SetActive(false);
			// The fader stays active, but its Image starts fully transparent and disabled.
			Image fader = Dialog<SFScreenFader>("ScreenFader", dc).gameObject.AddComponent<Image>();
			fader.color = new Color(0, 0, 0, 0);
			fader.enabled = false;

			// Runs last, after EditorMusic has its clips, because the properties dialog counts
			// them.
			BuildLobby(ed, ref ed.EditorLobby);
		}

		/// <summary>
		/// The material takes the name of the shader it is made from.
		/// </summary>
		static Material Mat(string name) { return new Material(Shader.Find(name)) { name = name }; }

		static GameObject Go(string name, Transform parent, params Type[] types)
		{
			GameObject g = new GameObject(name, types);
			// With false, the local position, rotation and scale stay as they are instead of being
			// adjusted to keep the world pose; a null parent leaves the object at the scene root.
			if (parent != null)
				g.transform.SetParent(parent, false);
			return g;
		}

		static Sprite _sprite;

		// A 1x1 sprite, a box if `collider` is 1 (solid) or 2 (trigger); in a category also an editor object.
		static GameObject Item(string name, Transform category, int collider, params Type[] types)
		{
			GameObject g = Go(name, category, types);
			// childCount already includes this item, so slots in a category run 6, 2, -2, -6, -10:
			// in Basics, GooStart is at 6 and Fog at -10. Outside a category the item sits at 0.
			g.transform.localPosition = new Vector3(0, category == null ? 0 : 6 - 4 * (category.childCount - 1), 0);
			g.AddComponent<SpriteRenderer>().sprite = _sprite;
			if (category != null)
				g.AddComponent<SFEditorObject>().HideInGame = name == "GooStart" || name == "CameraPoint";
			if (collider > 0)
				g.AddComponent<BoxCollider2D>().isTrigger = collider == 2;
			return g;
		}

		static T Tool<T>(string name, Transform parent, out Transform canvas) where T : Component
		{
			// The tool's component goes on the parent object, and its canvas is a child returned
			// through canvas.
			canvas = Canvas(name + "Canvas", Go(name, parent).transform);
			return canvas.parent.gameObject.AddComponent<T>();
		}

		static T Dialog<T>(string name, Transform parent) where T : Component { return Ui(name, parent, 0, 0, Screen.width, Screen.height).gameObject.AddComponent<T>(); }

		// An overlay canvas on the 1280x720 screen.
		static Transform Canvas(string name, Transform parent) { return Ui(name, parent, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height).gameObject.AddComponent<Canvas>().transform; }

		// A panel keeping its touches from the level.
		static RectTransform Panel(string name, Transform parent, float x, float y, float w, float h) { return (RectTransform)Ui(name, parent, x, y, w, h).gameObject.AddComponent<SFTouchBlocker>().transform; }

		static Toggle Tgl(string name, Transform parent, float x, float y, UnityAction<bool> action, bool on = false)
		{
			RectTransform rt = Ui(name, parent, x, y);
			rt.gameObject.AddComponent<Image>();
			Toggle t = rt.gameObject.AddComponent<Toggle>();
			// isOn is set before the listener is added, so the initial value never fires the
			// action; only toggles without an action get a Text child.
			t.isOn = on;
			if (action != null)
				t.onValueChanged.AddListener(action);
			else
				Txt("Text", rt, 0, 0, name);
			return t;
		}

		// Player side: names each panel row Prefix + label (spaces as '_') for `click`; a float's number NAME_Num.
		class PanelNames : MonoBehaviour
		{
			public string Prefix;

			void LateUpdate()
			{
				foreach (Transform row in transform)
				{
					// The label is a Text child, else a NameText child, else child 1 in rows with
					// more than three children (the float row's Name); inactive rows and rows
					// without a label are skipped.
					Transform label = row.Find("Text") ?? row.Find("NameText") ?? (row.childCount > 3 ? row.GetChild(1) : null);
					if (!row.gameObject.activeSelf || label == null)
						continue;
					// Only the text before '=' counts, and spaces become '_': a float row labelled
					// 'Gravity Scale' names its slider Prop_Gravity_Scale and its number
					// Prop_Gravity_Scale_Num.
					string name = Prefix + label.GetComponent<Text>().text.Split('=')[0].Replace(' ', '_');
					(row.childCount > 3 ? row.GetChild(3) : row.GetComponent<Selectable>() == null && row.childCount > 1 ? row.GetChild(0) : row).name = name;
					if (row.childCount > 3)
						row.GetChild(2).name = name + "_Num";
				}
			}
		}
	}
}
