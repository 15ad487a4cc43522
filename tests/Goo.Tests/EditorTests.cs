/*
 * Drives the level editor through a Player that runs text commands (clicks, touches, drags,
 * waits), then inspects the scene directly to check placing, selecting, editing, painting, saving,
 * loading, file headers and play-testing. Most tests start with Editor(), which opens a new empty
 * level and caches the SFGooEditor. Drop, Tap and Shape build on Run and need that editor open.
 * All, Find and Scene skip objects under an SFPrefabCategory, so the prefab panel's own copies are
 * never counted as level content. Every touch is a fixed pixel position, so the checks depend on
 * the editor's layout and camera.
 */
using System.IO;
using System.Linq;
using GooPlayer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Goo.Tests
{
	// The level editor (placing, selecting, editing, painting, saving, loading and play-testing levels).
	public class EditorTests : GameTest
	{
		/// <summary>
		/// Set by Editor(); Selected and the orb painter checks read it, so Editor() has to run
		/// first.
		/// </summary>
		SFGooEditor _ed;

		// A new level from the lobby, in the editor.
		void Editor()
		{
			// The player works in this test's own temporary data folder.
			_p = new Player(_dir);
			// Lobby, then a new level named Test, then edit mode; the waits let each screen load
			// before FindObjectOfType looks for the editor.
			Run("click EditorButton", "wait 2", "click NewLevelButton", "type LevelNameField Test", "click PropertiesOk", "click EditButton", "wait 1.5");
			_ed = Object.FindObjectOfType<SFGooEditor>();
		}

		// Drags prefab `index` of a category to the screen point; returns the selection.
		Transform Drop(string category, int index, int x, int y)
		{
			// The panel lists prefabs in a column at x 960, starting at y 547 and stepping 125
			// pixels, so index 1 starts at y 422 and index 3 at y 172. The wait lets the drop
			// finish before the selection is read.
			Run("toggle ObjectToggle on", "click Category" + category, $"drag 960 {547 - 125 * index} {x} {y}", "wait 0.8");
			// A drop selects the new object, so the last selected transform is the one just
			// placed.
			return Selected();
		}

		/// <summary>
		/// Null when the selection is empty.
		/// </summary>
		Transform Selected() { return _ed.SelectionGizmo.GetSelection().LastOrDefault(); }

		/// <summary>
		/// A touch released at the same point, which the editor reads as a tap.
		/// </summary>
		void Tap(int x, int y) { Run($"touch {x} {y}", "release", "wait 0.3"); }

		// Level objects, not the panel prefabs.
		static T[] All<T>() where T : Component { return Object.FindObjectsOfType<T>().Where(o => o.GetComponentInParent<SFPrefabCategory>() == null).ToArray(); }

		/// <summary>
		/// Hides GameTest.Find, so Find calls in this class skip panel prefabs; null when no level
		/// object has T.
		/// </summary>
		static new T Find<T>() where T : Component { return All<T>().FirstOrDefault(); }

		/// <summary>
		/// Placed objects are identified by their SFEditorObject; a new level already holds one,
		/// the GooStart.
		/// </summary>
		static GameObject[] Scene() { return All<SFEditorObject>().Select(o => o.gameObject).ToArray(); }

		/// <summary>
		/// Compares by distance with a 0.05 tolerance, because positions set by pixel drags are not
		/// exact; the message shows both vectors.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.05f, expected + " != " + actual); }

		/// <summary>
		/// Two horizontal strokes 30 pixels apart, then accept; the new shape ends up selected.
		/// </summary>
		void Shape() { Run("click CreateShapeButton", "drag 600 360 700 360", "drag 600 330 700 330", "click AcceptShape", "wait 0.2"); }

		[Fact]
		public void NewLevelSavesAndLoadsEveryPart()
		{
			Editor();
			Assert.Equal("GooStart", Scene().Single().name);
			Shape();
			SFSpline shape = Find<SFSpline>();
			// Only point 3 gets style 1, so the reload can show that styles are stored per point.
			shape.Points[3].Styles[1] = true;
			// A mover never animated, before other objects.
			Drop("Mechanics", 3, 200, 600);
			Transform spinner = Drop("Hazards", 1, 400, 200);
			// A non-default speed and an added physics component, both checked after the reload.
			spinner.GetComponent<spin>().speed = 7;
			spinner.GetComponent<SFEditorObject>().AddComponent("physics");
			Transform mover = Drop("Mechanics", 3, 550, 150);
			// Point 1 sits one unit up with a two-second wait, read back at the end only through
			// the trigger's link.
			mover.GetComponent<SFMover>().Points = new[] { new SFMoverPoint(), new SFMoverPoint { Pos = Vector3.up, WaitTime = 2 } };
			Transform trigger = Drop("Mechanics", 1, 300, 500);
			trigger.GetComponent<SFButtonTrigger>().TargetMover = mover.GetComponent<SFMover>();
			// Making the shape a group and the spinner its member reparents the spinner, which is
			// checked after the reload as spinner.parent.
			shape.GetComponent<SFEditorObject>().AddComponent("group");
			shape.GetComponent<SFEditorGroup>().AddMember(spinner);
			// The grid orb added at (2.2, 3.1) comes back at exactly (2, 3), while the free orb
			// keeps its fractions.
			_ed.OrbsPainter.AddOrb(2.2f, 3.1f, true);
			_ed.OrbsPainter.AddFreeOrb(-1.5f, 2.5f);
			// Kept before saving, because the reload builds new objects and spinner is reassigned
			// to one of them.
			Vector3 spinnerPos = spinner.position;
			Run("click SaveButton", "click LobbyButton", "wait 1", "click EditButton", "wait 1.5");

			// Two MoverPlatforms, because mechanics index 3 was dropped twice. The names are
			// sorted, so load order does not matter.
			Assert.Equal(new[] { "ButtonTrigger", "GooStart", "MoverPlatform", "MoverPlatform", "Shape", "Spinner" }, Scene().Select(g => g.name).OrderBy(n => n));
			shape = Find<SFSpline>();
			// Point 2 has to stay unstyled, which proves the style was not spread along the
			// outline.
			Assert.True(shape.Points[3].Styles[1] && !shape.Points[2].Styles[1] && shape.GetComponent<PolygonCollider2D>().points.Length == 40);
			spinner = Find<spin>().transform;
			Assert.True(spinner.GetComponent<spin>().speed == 7 && spinner.GetComponent<Rigidbody2D>() && spinner.position == spinnerPos);
			Assert.Same(shape.transform, spinner.parent);
			Assert.Equal(2, Find<SFButtonTrigger>().TargetMover.Points[1].WaitTime);
			Assert.Equal(new Vector3(2, 3, 0), _ed.OrbsPainter.Orbs.Values.Single().transform.position);
			Assert.Equal(new Vector3(-1.5f, 2.5f, 0), _ed.OrbsPainter.FreeOrbs.Single().transform.position);
		}

		[Fact]
		public void OlderLevelFileIsRead()
		{
			// Writes a version-4 level file by hand, so only the reader for that layout is
			// exercised.
			_p = new Player(_dir);
			using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(_dir, "old.goo"))))
			{
				// The header is written in the version 4 layout.
				new SFEditorLevelInfo { Id = "old", Name = "Old" }.Serialize(w, 4);
				w.Write(1); w.Write("Spinner");
				// The first three floats come back as the spinner's position (3, 1, 0).
				foreach (float f in new float[] { 3, 1, 0, 0, 0, 0, 1, 1, 1, 1 }) w.Write(f);
				w.Write(0); w.Write(new byte[25]);
				// One variable named Speed, of float type, with value 9; it reappears as
				// spin.speed.
				w.Write(1); w.Write("Speed"); w.Write((int)SFEditorVariableType.Float); w.Write(9f);
				// The last block yields the single orb asserted below.
				w.Write(1); w.Write(4f); w.Write(5f);
			}
			// EditButton opens the existing file directly, without NewLevelButton.
			Run("click EditorButton", "wait 2", "click EditButton", "wait 1.5");
			Assert.True(Find<spin>().speed == 9 && Find<spin>().transform.position == new Vector3(3, 1, 0));
			Assert.Single(Find<SFGooEditor>().OrbsPainter.Orbs);
		}

		[Fact]
		public void HeaderIsWrittenInTheLayoutOfItsVersion()
		{
			// Every field is set away from its default, so the fields the old layout drops show
			// up.
			SFEditorLevelInfo info = new SFEditorLevelInfo { Name = "N", Music = 2, AllowEdit = true, ThumbnailData = new byte[] { 1, 2 } };
			MemoryStream ms = new MemoryStream();
			// Both headers go one after another into the same stream and are read back in that
			// order.
			info.Serialize(new BinaryWriter(ms), 4);
			// -1 writes the current layout, which Deserialize reports as version 8.
			info.Serialize(new BinaryWriter(ms), -1);
			ms.Position = 0;
			BinaryReader r = new BinaryReader(ms);
			SFEditorLevelInfo old = new SFEditorLevelInfo(), current = new SFEditorLevelInfo();
			Assert.Equal(4, old.Deserialize(r));
			// Only the name survives version 4; Music, AllowEdit and Revision come back as -1,
			// false and 0.
			Assert.Equal(new object[] { "N", -1, false, 0 }, new object[] { old.Name, old.Music, old.AllowEdit, old.Revision });
			Assert.Equal(8, current.Deserialize(r));
			Assert.Equal(new object[] { 2, true, 1, 2 }, new object[] { current.Music, current.AllowEdit, current.Revision, current.ThumbnailData.Length });
			ms.Position = 0;
			// With the first byte overwritten by 9 and the stream rewound, the same reader throws
			// InvalidDataException.
			ms.WriteByte(9);
			ms.Position = 0;
			Assert.Throws<InvalidDataException>(() => old.Deserialize(r));
		}

		[Fact]
		public void DownloadIsUpToDateAtTheServersRevision()
		{
			_p = new Player(_dir);
			// A level that isn't owned counts as current only when a local file at its revision
			// exists.
			SFEditorLevelInfo remote = new SFEditorLevelInfo { IsOwned = false, Revision = 3 };
			Assert.False(remote.IsUpToDate());
			// GetFullFileName gives this level's path in the player's data folder; the file is
			// saved there at revision 3.
			using (FileStream f = File.Create(remote.GetFullFileName()))
				remote.Serialize(new BinaryWriter(f), -1);
			Assert.True(remote.IsUpToDate());
			// The server revision moving past the file's makes it stale again.
			remote.Revision = 4;
			Assert.False(remote.IsUpToDate());
			// An owned level is up to date even though the file holds revision 3 and the level
			// says 4.
			remote.IsOwned = true;
			Assert.True(remote.IsUpToDate());
		}

		[Fact]
		public void PrefabIsDraggedInOrDroppedBackOnThePanel()
		{
			Editor();
			Transform orb = Drop("Basics", 1, 400, 200);
			Assert.True(orb.name == "Collectible" && orb.position.x < -7.6f);
			// The same drag as Drop index 1 (547 - 125 = 422), but it ends at x 900 over the
			// panel, so nothing is added: only the goo start and the first orb remain.
			Run("toggle ObjectToggle on", "click CategoryBasics", "drag 960 422 900 200", "wait 0.8");
			Assert.Equal(2, Scene().Length);
		}

		[Fact]
		public void SelectionCyclesMovesScalesDepthCloneDelete()
		{
			Editor();
			Transform spinner = Drop("Hazards", 1, 625, 360);
			// Both the goo start and the spinner lie under this point. The first tap picks the goo
			// start; the second cycles to the spinner.
			Tap(630, 360);
			Assert.Equal("GooStart", Selected().name);
			Tap(630, 360);
			Assert.Same(spinner, Selected());
			Vector3 start = spinner.position;
			// The touch and half-second hold grab the selected spinner; a 62-pixel drag to the
			// right moves it 2 world units.
			Run("toggle LockY off", "touch 625 360", "wait 0.5", "drag 625 360 687 400");
			Near(new Vector3(2, 0, 0), spinner.position - start);
			// A second finger turns it about 76 degrees around the held one: 15-degree snapping gives 75.
			Run("touch 687 360", "wait 0.5", "drag 737 360 697 400", "release");
			Assert.Equal(75f, spinner.eulerAngles.z, 3);
			// A 20-pixel drag with scaling on doubles x and y; z stays 1.
			Run("toggle ScaleToggle on", "touch 707 360", "wait 0.3", "drag 707 360 727 360", "toggle ScaleToggle off");
			Assert.Equal(new Vector3(2, 2, 1), spinner.localScale);
			Shape();
			Transform trap = Drop("Hazards", 0, 630, 345);
			Run("click DepthButton", "type NumberField 2", "click NumberOk");
			// A typed depth of 2 puts the trap at z -2.
			Assert.Equal(-2, trap.position.z, 3);
			Run("click SnapToWall", "click DepthUp");
			// Snapping to the wall and then one step up gives z -0.1.
			Assert.Equal(-0.1f, trap.position.z, 3);
			Run("click Prop_Clone");
			trap.GetComponent<SFEditorObject>().AddComponent("group");
			// The clone is the other SFTrap. Grouping it under trap makes the delete of trap
			// remove both.
			trap.GetComponent<SFEditorGroup>().AddMember(All<SFTrap>().Single(t => t.transform != trap).transform);
			Run("click Prop_Delete");
			Assert.Empty(All<SFTrap>());
			// Three objects are left: the goo start, the spinner and the shape.
			Assert.Equal(3, Scene().Length);
		}

		[Fact]
		public void PropertiesPanelEditsVariablesAndComponents()
		{
			Editor();
			Transform mover = Drop("Mechanics", 3, 500, 200);
			SFButtonTrigger trigger = Drop("Mechanics", 1, 400, 200).GetComponent<SFButtonTrigger>();
			// Prop_Target waits for the next tap, and tapping the mover makes it the trigger's
			// target.
			Run("click Prop_Target");
			Tap(500, 200);
			Assert.Same(mover.GetComponent<SFMover>(), trigger.TargetMover);
			Run("click Prop_AutoReset", "click Prop_AutoResetTime_Num", "type NumberField 5", "click NumberOk");
			Assert.True(trigger.AutoReset && trigger.AutoResetTime == 5);
			Run("click Prop_Color", "click Swatch1", "click ColorOk");
			Assert.Equal(Color.red, trigger.GetComponent<SpriteRenderer>().material.color);
			// Adding physics gives a Rigidbody2D and a Mass row in the panel. Removing it takes
			// both away after a short wait, because Unity destroys objects at the end of the
			// frame.
			Run("click AddComponentButton", "click Comp_physics");
			Assert.True(trigger.GetComponent<Rigidbody2D>() && GameObject.Find("Prop_Mass"));
			Run("click RemoveComponentButton", "click Comp_physics", "wait 0.2");
			Assert.False(trigger.GetComponent<Rigidbody2D>() || GameObject.Find("Prop_Mass"));
			BoxCollider2D water = Drop("Mechanics", 0, 300, 500).GetComponent<BoxCollider2D>();
			// The drag starts 4 units right of and 2 units below the water's centre.
			Vector3 c = Camera.main.WorldToScreenPoint(water.transform.position + new Vector3(4, -2, 0));
			// 31.18 pixels is about one world unit at this camera (62 pixels moved the spinner 2),
			// and the area's size becomes (5, 2).
			Run("click Prop_Area", $"touch {c.x} {c.y}", "wait 0.3", $"drag {c.x} {c.y} {c.x + 31.18f} {c.y}");
			Near(new Vector2(5, 2), water.size);
		}

		[Fact]
		public void ShapeIsPaintedEditedSmoothedAndStyled()
		{
			Editor();
			Shape();
			SFSpline shape = Find<SFSpline>();
			Assert.Same(shape.transform, Selected());
			// A filled polygon with n outline points has n - 2 triangles of 3 indices each: 40
			// points give 114 indices.
			Assert.Equal(3 * (shape.RenderPoints.Count - 2), shape.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
			Assert.Equal(shape.RenderPoints.Count, shape.GetComponent<PolygonCollider2D>().points.Length);
			float height = shape.GetComponent<MeshRenderer>().bounds.size.y;
			// The edit stroke spans 600 pixels; the same spline object is kept, not replaced.
			Run("click Prop_Edit_Shape", "drag 350 300 950 300", "click AcceptShape", "wait 0.2");
			Assert.Same(shape, Find<SFSpline>());
			Assert.True(shape.GetComponent<MeshRenderer>().bounds.size.y > height + 0.5f);
			// The fast stroke (60 pixels a frame) paints its whole way.
			Assert.True(shape.GetComponent<MeshRenderer>().bounds.size.x > 15);
			Vector3 before = shape.RenderPoints[0].Pos;
			// Smoothing moves the render points; Material1 is the Ice fill.
			Run("click Prop_Smooth", "click MaterialButton", "click Material1");
			Assert.NotEqual(before, shape.RenderPoints[0].Pos);
			Assert.Equal("Ice", shape.FillMaterial.name);
			// The screen position of render point 5, which is tapped on the outline.
			Vector3 edge = Camera.main.WorldToScreenPoint(shape.transform.TransformPoint(shape.RenderPoints[5].Pos));
			Run("click OutlinesButton", "click Style1", $"touch {edge.x} {edge.y}", "release", "click ExitOutlines");
			// Each render point records the control point of its segment; that point gets style 1,
			// and an outline LineRenderer appears.
			Assert.True(shape.Points[shape.RenderPoints[5].Segment].Styles[1]);
			Assert.NotNull(shape.GetComponentInChildren<LineRenderer>());
		}

		[Fact]
		public void OrbsMoverAndGroupAreEdited()
		{
			Editor();
			// The 100-pixel stroke paints four grid orbs; with OrbsFree on, the tap adds one free
			// orb.
			Run("click OrbsButton", "drag 300 500 400 500", "toggle OrbsFree on", "touch 200 200", "release", "click ExitOrbs");
			Assert.Equal(4, _ed.OrbsPainter.Orbs.Count);
			Assert.Single(_ed.OrbsPainter.FreeOrbs);
			Transform mover = Drop("Mechanics", 3, 500, 200);
			// In animate mode a 62-pixel drag gives point 1 an offset of 2 units, while the mover
			// itself stays where it was dropped.
			Run("click Prop_Animate", "touch 500 200", "wait 0.5", "drag 500 200 562 200", "click AddPoint", "click ExitAnimator");
			Near(new Vector3(2, 0, 0), mover.GetComponent<SFMover>().Points[1].Pos);
			Near(Camera.main.ScreenToWorldPoint(new Vector3(500, 200, 20)), mover.position);
			// In group edit mode, tapping the goo start at the screen centre adds it to the
			// mover's group, so the mover becomes its parent.
			Run("click AddComponentButton", "click Comp_group", "click Prop_Edit");
			Tap(640, 360);
			Run("click GroupDone");
			Assert.Same(mover, Find<SFGooStart>().transform.parent);
		}

		[Fact]
		public void PlayTestRunsFromTheStartAndStopRestores()
		{
			Editor();
			Drop("Basics", 1, 620, 360);
			Drop("Basics", 2, 600, 360);
			// Play-testing writes play.goo to the data folder and runs the level; within 1.5 s the
			// end screen shows the orb collected.
			Run("click PlayTestButton", "wait 1.5");
			Assert.True(File.Exists(Path.Combine(_dir, "play.goo")));
			Assert.Equal("1/1", Text("EndLevelOrbs"));
			// A retry brings the collected orb back.
			Run("click EndRetryButton", "wait 1.5");
			Assert.Equal("1/1", Text("EndLevelOrbs"));
			// Back in the editor, the held touch at x 796 sets where Play From Here starts. The
			// goo then begins near x 5, and the start's sprite is hidden while playing.
			Run("click EndExitButton", "wait 1", "touch 796 360", "wait 0.6", "release", "click PlayFromHereButton", "click PlayTestButton", "wait 1");
			Assert.Equal(5, Find<SFGoo>().GetAveragePos().x, 0);
			Assert.False(Find<SFGooStart>().GetComponent<SpriteRenderer>().enabled);
			// A thumbnail taken during play fills ThumbnailData. Stop removes the goo and shows
			// the start again.
			Run("click ThumbnailButton", "click StopButton");
			Assert.Null(Find<SFGoo>());
			Assert.True(Find<SFGooStart>().GetComponent<SpriteRenderer>().enabled);
			Assert.NotEmpty(_ed.EditorLevelInfo.ThumbnailData);
			// The editor scene is restored: the goo start plus the two dropped objects.
			Assert.Equal(3, Scene().Length);
		}

		[Fact]
		public void LeavingWithUnsavedChangesAsksYesNoOrCancel()
		{
			Editor();
			Drop("Hazards", 1, 400, 200);
			// Cancel keeps the editor open.
			Run("click LobbyButton", "click CancelYesNoButton", "wait 1");
			Assert.NotNull(Find<SFGooEditor>());
			// No leaves without saving, so the spinner is gone on return.
			Run("click LobbyButton", "click NoButton", "wait 1", "click EditButton", "wait 1.5");
			Assert.Single(Scene());
			Drop("Hazards", 1, 400, 200);
			// Yes saves before leaving, so the reload holds the start and the spinner.
			Run("click LobbyButton", "click YesButton", "wait 1", "click EditButton", "wait 1.5");
			Assert.Equal(2, Scene().Length);
		}
	}
}
