/*
 * Drives the game without a window from typed commands. The constructor resets the scripts' static
 * fields, resets the engine with a data directory and server address, loads a scene and steps
 * once. Each Execute call then splits one line, hands it to Run and, if the command was recognised
 * and well formed, steps a few more frames. Pointer commands share _pointer and _touching, so a
 * touch or drag changes what a later touch, drag or release does. Screen walks the active
 * hierarchies and prints a line for each object with text or a known control, which is how a
 * script reads results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GooPlayer
{
	// Does the Unity player's part: scenes, the frame loop, and typed commands as input.
	public class Player
	{
		/// <summary>
		/// Frames stepped after each recognised, well-formed command so its effects settle before
		/// the next line; Frames stops sooner if the engine asks to quit.
		/// </summary>
		const int FramesAfterCommand = 5;
		bool _quit;
		/// <summary>
		/// Last position given to Press; release lifts there, and drag compares its start with it
		/// to choose between a one- and a two-finger gesture.
		/// </summary>
		Vector2 _pointer;
		/// <summary>
		/// True from Press until Release; while it is set, touch puts down finger 1 and drag may
		/// move finger 1.
		/// </summary>
		bool _touching;

		public bool Ended { get { return _quit || EngineHost.QuitRequested; } }

		// Starts in `scene` (by name), as Unity opens any scene; an unknown name says so and starts in main.
		public Player(string dataDir, string serverUrl = null, string scene = "main")
		{
			ResetScriptStatics();
			EngineHost.Reset(dataDir);
			SFCyvaFenServer.ServerUrl = serverUrl;
			Scenes.RegisterAll();
			int index = EngineHost.SceneIndex(scene);
			if (index < 0)
				Console.WriteLine("Unknown scene: " + scene);
			EngineHost.LoadScene(Math.Max(index, 0));
			EngineHost.Step();
		}

		/// <summary>
		/// Snapshot of every non-constant static field in the scripts' assembly, taken when the
		/// first Player is built and reused by each later one.
		/// </summary>
		static Dictionary<FieldInfo, object> _firstStatics;

		// A new player is a new run of the game: the scripts' static fields get back the values they
		// started with, and collections that started empty are empty again.
		static void ResetScriptStatics()
		{
			if (_firstStatics == null)
				_firstStatics = typeof(SFGooGlobals).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
					.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					.Where(f => !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
			foreach (KeyValuePair<FieldInfo, object> first in _firstStatics)
			{
				// Strings and arrays are enumerable but are not treated as collections here; a
				// null first value is not IEnumerable, so it is simply restored as null.
				bool emptyCollection = first.Value is IEnumerable items && !(first.Value is string) && !(first.Value is Array)
					&& !items.GetEnumerator().MoveNext();
				// A writable field gets a fresh instance of the runtime type when its collection
				// started empty (an empty List<int> becomes a new List<int>), and otherwise its
				// first value, which for an object is the same reference rather than its first
				// state. A readonly field is not reassigned: an empty one is emptied through its
				// own Clear method and a non-empty one is left as it is.
				if (!first.Key.IsInitOnly)
					first.Key.SetValue(null, emptyCollection ? Activator.CreateInstance(first.Value.GetType()) : first.Value);
				else if (emptyCollection)
					first.Key.FieldType.GetMethod("Clear").Invoke(first.Key.GetValue(null), null);
			}
		}

		public void Execute(string line)
		{
			// Empty entries are dropped, so 'click   Play' gives two tokens; a blank line does
			// nothing and steps no frames.
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return;
			try
			{
				if (!Run(w, line))
				{
					Console.WriteLine("Unknown command: " + line);
					return;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("Bad arguments: " + line);
				return;
			}
			if (!Ended)
				Frames(FramesAfterCommand);
		}

		bool Run(string[] w, string line)
		{
			GameObject go;
			// Only the command word is lowercased. Each handled command returns true even when its
			// target is missing, because Named and With have already printed why.
			switch (w[0].ToLowerInvariant())
			{
				case "click":
					if ((go = Named(w[1])) != null) EventSystemHost.Click(go);
					return true;
				case "toggle":
					Toggle toggle = With<Toggle>(w[1]);
					// Only the exact word 'on' checks the toggle; 'off', 'ON' or anything else
					// unchecks it.
					if (toggle != null) toggle.isOn = w[2] == "on";
					return true;
				case "type":
					// Splits the raw line into at most three parts so the text keeps its inner
					// spaces: 'type NameField My Level' gives 'My Level', and with no text the
					// field is set to empty.
					string text = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "";
					InputField field = With<InputField>(w[1]);
					if (field != null)
					{
						field.text = text;
						field.onEndEdit.Invoke(text);
					}
					return true;
				case "key":
					KeyCode key = Key(w[1]);
					Input.HostSetKey(key, true);
					EngineHost.Step();
					Input.HostSetKey(key, false);
					return true;
				case "hold":
					KeyCode held = Key(w[1]);
					Input.HostSetKey(held, true);
					EngineHost.Run(Number(w[2]));
					Input.HostSetKey(held, false);
					return true;
				case "touch":
					Vector2 at = new Vector2(Number(w[1]), Number(w[2]));
					// With a finger already down, a touch puts the second finger down.
					if (_touching)
						Input.HostSetTouch(at, true, 1);
					else
					{
						Press(at);
						EventSystemHost.PointerDown(EventSystemHost.Raycast(_pointer), _pointer);
					}
					return true;
				case "drag":
					Vector2 from = new Vector2(Number(w[1]), Number(w[2])), to = new Vector2(Number(w[3]), Number(w[4]));
					// With a finger already down elsewhere, the second finger drags (a two-finger gesture) and lifts.
					if (_touching && from != _pointer)
					{
						// Eleven positions, i = 0 to 10, each followed by a step; the first finger
						// stays down throughout.
						for (int i = 0; i <= 10; i++)
						{
							Input.HostSetTouch(from + (to - from) * (i / 10f), true, 1);
							EngineHost.Step();
						}
						Input.HostSetTouch(to, false, 1);
						return true;
					}
					// One-finger drag, also used when the start equals the held position. From
					// (0,0) to (100,0) the pointer moves to (10,0), (20,0) … (100,0), with one
					// step before each move, then one more step, the release and EndDrag at the
					// end point.
					Press(from);
					EventSystemHost.BeginDrag(EventSystemHost.Raycast(from), from);
					for (int i = 1; i <= 10; i++)
					{
						EngineHost.Step();
						Press(from + (to - from) * (i / 10f));
						EventSystemHost.DragTo(_pointer);
					}
					EngineHost.Step();
					Release();
					EventSystemHost.EndDrag(to);
					return true;
				case "release":
					Release();
					// The lift and the pointer-up happen at the last pressed position, since
					// release takes no coordinates.
					EventSystemHost.PointerUp(EventSystemHost.Raycast(_pointer), _pointer);
					return true;
				case "wait":
					EngineHost.Run(Number(w[1]));
					return true;
				case "send":
					if ((go = Named(w[1])) != null) go.SendMessage(w[2], w.Length > 3 ? Argument(w[3]) : null);
					return true;
				case "screen":
					Console.Write(Screen());
					return true;
				case "quit":
					_quit = true;
					return true;
			}
			return false;
		}

		// The loaded scene, then every active object that shows text or is a button, toggle, slider or filled image.
		public string Screen()
		{
			StringBuilder sb = new StringBuilder("Scene: " + Application.loadedLevelName + "\n");
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
				Describe(root, sb);
			return sb.ToString();
		}

		static void Describe(Transform t, StringBuilder sb)
		{
			GameObject go = t.gameObject;
			if (!go.activeInHierarchy)
				return;
			string parts = "";
			Text text = go.GetComponent<Text>();
			TextMesh mesh = go.GetComponent<TextMesh>();
			Button button = go.GetComponent<Button>();
			Toggle toggle = go.GetComponent<Toggle>();
			Slider slider = go.GetComponent<Slider>();
			Image image = go.GetComponent<Image>();
			if (text != null && text.enabled) parts += " \"" + Flat(text.text) + "\"";
			if (mesh != null) parts += " \"" + Flat(mesh.text) + "\"";
			if (button != null && button.enabled) parts += button.IsInteractable() ? " [button]" : " [button, disabled]";
			if (toggle != null && toggle.enabled) parts += toggle.isOn ? " [toggle on]" : " [toggle off]";
			// '0.##' keeps at most two decimals: 0.5 prints 0.5, 1 prints 1 and 0.333 prints 0.33.
			if (slider != null && slider.enabled) parts += " [slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]";
			if (image != null && image.enabled && image.type == Image.Type.Filled)
				parts += " [fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "]";
			// Objects with nothing to show are left out, but their children are still visited.
			if (parts.Length > 0)
				sb.Append("  ").Append(go.name).Append(parts).Append('\n');
			foreach (Transform child in t)
				Describe(child, sb);
		}

		static string Flat(string s) { return (s ?? "").Replace("\r", "").Replace("\n", " / "); }

		static void Frames(int n)
		{
			for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
				EngineHost.Step();
		}

		void Press(Vector2 p)
		{
			_pointer = p;
			_touching = true;
			Input.HostSetTouch(p, true);
			Input.HostSetMouse(p, true);
		}

		/// <summary>
		/// Lifts both fingers and the mouse, so one release also ends a two-finger gesture.
		/// </summary>
		void Release()
		{
			_touching = false;
			Input.HostSetTouch(_pointer, false);
			Input.HostSetTouch(_pointer, false, 1);
			Input.HostSetMouse(_pointer, false);
		}

		static GameObject Named(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go == null)
				Console.WriteLine("No active object named " + name);
			return go;
		}

		static T With<T>(string name) where T : Component
		{
			GameObject go = Named(name);
			T c = go == null ? null : go.GetComponent<T>();
			if (go != null && c == null)
				Console.WriteLine(name + " has no " + typeof(T).Name);
			return c;
		}

		/// <summary>
		/// The match ignores case, so 'space' and 'Space' both give KeyCode.Space; an unknown name
		/// throws ArgumentException, which Execute reports as bad arguments.
		/// </summary>
		static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static object Argument(string s)
		{
			// Integer is tried before float, so '3' sends an int, '3.5' a float and 'Play' a
			// string.
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
			return s;
		}
	}
}
