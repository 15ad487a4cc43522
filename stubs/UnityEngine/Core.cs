// Stand-in for the Unity engine: Time, Input, Application, PlayerPrefs, Debug, LayerMask and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		const float FrameTime = 1f / 60f;
		internal static float _fixedAcc;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = FrameTime;
		public static float timeScale = 1f;

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = unscaledDeltaTime = _fixedAcc = 0;
			fixedDeltaTime = FrameTime;
			timeScale = 1f;
		}
		internal static void Advance()
		{
			// Every frame lasts exactly 1/60 s here, and realtimeSinceStartup advances by that
			// same amount instead of by wall-clock time as in Unity. So timing depends only on how
			// many frames have been stepped.
			unscaledDeltaTime = FrameTime;
			realtimeSinceStartup += FrameTime;
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
		}
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2,
		Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
		Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9
	}

	// Input is state the host sets; presses and touch phases are derived once a frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _last = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
		// Two fingers: touch phases are derived for each, in finger order.
		static readonly bool[] _touchHeld = new bool[2], _touchWas = new bool[2];
		static readonly Vector2[] _touchPos = new Vector2[2], _touchLast = new Vector2[2];
		static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static bool GetKey(KeyCode key) { return _last.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static void HostSetKey(KeyCode key, bool held) { if (held) _held.Add(key); else _held.Remove(key); }
		public static void HostSetMouse(Vector3 position, bool button0Held) { mousePosition = position; HostSetKey(KeyCode.Mouse0, button0Held); }
		public static void HostSetTouch(Vector2 position, bool held, int finger = 0) { _touchPos[finger] = position; _touchHeld[finger] = held; }

		internal static void Reset()
		{
			_held.Clear(); _last.Clear(); _down.Clear();
			Array.Clear(_touchHeld); Array.Clear(_touchWas);
			_touches = new Touch[0];
			mousePosition = Vector3.zero;
		}

		internal static void BeginFrame()
		{
			_down.Clear();
			_down.UnionWith(_held.Except(_last));
			_last.Clear(); _last.UnionWith(_held);
			List<Touch> touches = new List<Touch>();
			for (int f = 0; f < 2; f++)
			{
				if (_touchHeld[f] || _touchWas[f])
				{
					Touch t = new Touch();
					t.position = _touchPos[f];
					t.phase = !_touchWas[f] ? TouchPhase.Began : !_touchHeld[f] ? TouchPhase.Ended
						: _touchPos[f] == _touchLast[f] ? TouchPhase.Stationary : TouchPhase.Moved;
					touches.Add(t);
				}
				_touchWas[f] = _touchHeld[f];
				_touchLast[f] = _touchPos[f];
			}
			_touches = touches.ToArray();
		}
	}

	public static class Application
	{
		public static string persistentDataPath { get; private set; }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get { return EngineHost.SceneName(loadedLevel); } }
		/// <summary>
		/// This is always false here, whereas Unity reports true when running on a mobile platform.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }

		internal static void Reset(string path)
		{
			Directory.CreateDirectory(path);
			persistentDataPath = path;
			loadedLevel = -1;
		}

		public static void LoadLevel(int index) { EngineHost.RequestLoad(index, index); }
		public static void LoadLevel(string name) { EngineHost.RequestLoad(EngineHost.SceneIndex(name), name); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLoad(EngineHost.SceneIndex(name), name); }
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	// Kept in "PlayerPrefs.json" in persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> _data;

		static Dictionary<string, string> Data
		{
			get
			{
				if (_data == null)
				{
					string f = FilePath;
					_data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
				}
				return _data;
			}
		}
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static void Set(string key, string typed) { Data[key] = typed; File.WriteAllText(FilePath, JsonSerializer.Serialize(_data)); }
		static string Get(string key, char type)
		{
			return Data.TryGetValue(key, out string v) && v[0] == type ? v.Substring(2) : null;
		}

		public static void SetInt(string key, int value) { Set(key, "i:" + value); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
	}

	public static class Debug
	{
		/// <summary>
		/// This is always false here, whereas Unity reports true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		/// <summary>
		/// Messages go to standard output rather than to Unity's console and player log, with a
		/// plain prefix for errors and exceptions.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public static class LayerMask
	{
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "PlayerBalls" };
		public static int NameToLayer(string name) { return Array.IndexOf(_names, name); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.SceneManagement { public struct Scene { } }
namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field)]
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
namespace UnityEngine.SocialPlatforms { public interface ILocalUser { } }
