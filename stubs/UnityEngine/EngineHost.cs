// Stand-in for the Unity engine: the player loop (frames, messages, destruction, scenes) and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// The host's side of the engine: only the player and tests call it.
	public static class EngineHost
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<KeyValuePair<Object, float>> _doomed = new List<KeyValuePair<Object, float>>();
		static AsyncOperation _load;
		internal static int _suspend;

		public static bool QuitRequested { get; internal set; }

		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject g in _objects) { g._destroyed = true; g._components.ForEach(c => c._destroyed = true); }
			_objects.Clear(); _coroutines.Clear(); _scenes.Clear(); _doomed.Clear();
			_load = null; _suspend = 0; QuitRequested = false;
			Time.Reset(); Input.Reset(); Physics2DHost.Reset(); Random.HostReset();
			Application.Reset(persistentDataPath);
			PlayerPrefs._data = null;
		}

		public static void RegisterScene(string name, Action build) { _scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static string SceneName(int index) { return index >= 0 && index < _scenes.Count ? _scenes[index].Key : null; }
		public static int SceneIndex(string name) { return _scenes.FindIndex(s => s.Key == name); }

		// Unloads the scene and builds scene `index` at once (Application.LoadLevel does this at the end of the frame).
		public static void LoadScene(int index)
		{
			foreach (GameObject g in _objects.ToArray())
				if (g.transform.parent is null && !g._keep) DestroyNow(g);
			Application.loadedLevel = index;
			_suspend++;
			try { _scenes[index].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { _suspend--; }
			foreach (GameObject g in _objects.ToArray()) if (g.transform.parent is null) Refresh(g);
			Each("OnLevelWasLoaded", index, false);
		}

		// Takes a built hierarchy out of the scene: a prefab, used only as the original of Instantiate.
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (Transform t in Subtree(go.transform)) { t.gameObject._prefab = true; _objects.Remove(t.gameObject); }
			return go;
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds * 60f); i > 0 && !QuitRequested; i--) Step();
		}

		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (Component c in Components())
				if (!c._started && c.Live)
				{
					c._started = true;
					if (Messages.Call(c, "Start", null, false, out object r) && r is IEnumerator e && c is MonoBehaviour mb)
						mb.StartCoroutine(e);
				}
			Time._fixedAcc += Time.deltaTime;
			while (Time._fixedAcc >= Time.fixedDeltaTime - 1e-5f)
			{
				Time._fixedAcc -= Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics2DHost.Step(Time.fixedDeltaTime);
			}
			Each("Update");
			foreach (Coroutine c in _coroutines.ToArray())
				if (!c.Tick()) _coroutines.Remove(c);
			Each("LateUpdate");
			foreach (Component cam in Components().Where(c => c is Camera && c.Live).ToArray())
				Messages.Send(cam.gameObject, "OnPostRender", null);
			// Objects destroyed during a frame are removed only after OnPostRender has been sent,
			// whereas Unity removes them before rendering. So post-render handlers here can still
			// find objects that were destroyed this frame.
			foreach (KeyValuePair<Object, float> d in _doomed.ToArray())
				if (d.Value <= Time.time + 1e-5f) { _doomed.Remove(d); DestroyNow(d.Key); }
			// An asynchronous load finishes at the end of the same frame in which it was
			// requested, as soon as activation is allowed. Unity's asynchronous loads complete on
			// a later frame.
			if (_load != null && _load.allowSceneActivation)
			{
				AsyncOperation op = _load;
				_load = null;
				LoadScene(op._sceneIndex);
				op.isDone = true;
			}
		}

		internal static AsyncOperation RequestLoad(int index, object label)
		{
			if (index < 0 || index >= _scenes.Count)
			{
				Debug.LogError("Scene '" + label + "' couldn't be loaded: it is not registered");
				return new AsyncOperation();
			}
			return _load = new AsyncOperation { _sceneIndex = index };
		}

		internal static void Register(GameObject g) { _objects.Add(g); }
		internal static IEnumerable<GameObject> Live() { return _objects.Where(g => g.activeInHierarchy).ToArray(); }
		static IEnumerable<Component> Components() { return _objects.ToArray().SelectMany(g => g._components.ToArray()); }
		static void Each(string message, object arg = null, bool startedOnly = true)
		{
			foreach (Component c in Components())
				if (c.Live && (c._started || !startedOnly)) Messages.Call(c, message, arg, arg != null, out _);
		}

		internal static IEnumerable<Transform> Subtree(Transform t)
		{
			yield return t;
			foreach (Transform c in t._children.ToArray())
				foreach (Transform d in Subtree(c)) yield return d;
		}

		// Brings the components of a hierarchy up to date with its active state: Awake, OnEnable, OnDisable.
		internal static void Refresh(GameObject go, Component only = null)
		{
			if (_suspend > 0 || go._destroyed || go._prefab) return;
			foreach (Transform t in Subtree(go.transform).ToArray())
				foreach (Component c in t.gameObject._components.ToArray())
				{
					if (c._destroyed || (only != null && c != only)) continue;
					if (!c._awoken && c._gameObject.activeInHierarchy) { c._awoken = true; Messages.Call(c, "Awake"); }
					bool on = c._awoken && c.Live;
					if (on && !c._onEnabled) { c._onEnabled = true; Messages.Call(c, "OnEnable"); }
					else if (!on && c._onEnabled) { c._onEnabled = false; Messages.Call(c, "OnDisable"); }
				}
		}

		internal static void ScheduleDestroy(Object o, float t)
		{
			if (o is GameObject || o is Component) _doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
			else o._destroyed = true;
		}

		internal static void DestroyNow(Object o)
		{
			if (o._destroyed) return;
			if (o is Component comp && !(o is Transform))
			{
				Bury(comp);
				comp._gameObject._components.Remove(comp);
				return;
			}
			// Here a Transform stands for its whole object, so destroying it destroys the
			// GameObject and its subtree. Unity refuses to destroy a Transform and logs an error
			// instead.
			GameObject go = o as GameObject ?? (o as Transform)?.gameObject;
			if (go == null) { o._destroyed = true; return; }
			Transform[] all = Subtree(go.transform).ToArray();
			foreach (Transform t in all) t.gameObject._components.ToList().ForEach(Bury);
			foreach (Transform t in all) { t.gameObject._destroyed = true; _objects.Remove(t.gameObject); }
			go.transform.parent?._children.Remove(go.transform);
			_coroutines.RemoveAll(c => c._owner._destroyed);
		}

		static void Bury(Component c)
		{
			if (c._destroyed) return;
			if (c._onEnabled) { c._onEnabled = false; Messages.Call(c, "OnDisable"); }
			if (c._awoken) Messages.Call(c, "OnDestroy");
			c._destroyed = true;
		}
	}

	// Finds and calls message methods (any access level) on components by name.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> _cache = new Dictionary<(Type, string, bool), MethodInfo>();

		static MethodInfo Find(Type type, string name, bool hasArg)
		{
			var key = (type, name, hasArg);
			if (_cache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1).ToArray();
				m = ms.OrderBy(x => x.GetParameters().Length == (hasArg ? 1 : 0) ? 0 : 1).FirstOrDefault();
			}
			return _cache[key] = m;
		}

		internal static bool Call(Component c, string name, object arg = null, bool hasArg = false) { return Call(c, name, arg, hasArg, out _); }

		internal static bool Call(Component c, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			MethodInfo m = Find(c.GetType(), name, hasArg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				object a = arg;
				if (a != null && !pt.IsInstanceOfType(a) && a is IConvertible && (pt.IsPrimitive || pt == typeof(string)))
					a = Convert.ChangeType(a, pt, System.Globalization.CultureInfo.InvariantCulture);
				else if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
				args = new[] { a };
			}
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool found = false;
			foreach (Component c in go._components.ToArray())
				if (!c._destroyed && Call(c, name, arg, arg != null)) found = true;
			return found;
		}
	}

	// Instantiate: copies a hierarchy with its components' serialized state, remapping references inside it.
	internal static class Cloner
	{
		static readonly MethodInfo _memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Assembly _engine = typeof(Object).Assembly;

		internal static Object Clone(Object original)
		{
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				// An object outside a hierarchy gets a shallow memberwise copy with a new id, so
				// its reference-typed fields stay shared with the original. Unity's Instantiate
				// copies such objects through serialization instead.
				Object copy = (Object)_memberwise.Invoke(original, null);
				copy._id = Object.NewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			EngineHost._suspend++;
			try
			{
				Make(root, map);
				foreach (KeyValuePair<object, object> p in map.ToArray())
					if (p.Key is Component c) CopyFields(c, (Component)p.Value, map);
			}
			finally { EngineHost._suspend--; }
			GameObject dst = (GameObject)map[root];
			dst.name = root.name + "(Clone)";
			dst.transform._parent = null;
			EngineHost.Refresh(dst);
			return (Object)map[original];
		}

		static void Make(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			dst._activeSelf = src._activeSelf;
			map[src] = dst;
			foreach (Component c in src._components)
				if (!c._destroyed) map[c] = dst.AddComponent(c.GetType());
			foreach (Transform child in src.transform._children) Make(child.gameObject, map);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
			for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == _engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map, 0));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
			return !t.IsGenericType || t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (Delegate x in d.GetInvocationList())
					r = Delegate.Combine(r, x.Target is Object && map.TryGetValue(x.Target, out object nt)
						? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
				return r;
			}
			if (v is Array a)
			{
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
				return na;
			}
			Type type = v.GetType();
			if (v is IList list)
			{
				IList nl = (IList)Activator.CreateInstance(type);
				foreach (object o in list) nl.Add(Copy(o, map, depth));
				return nl;
			}
			if (v is IDictionary dict)
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict) nd[Copy(e.Key, map, depth)] = Copy(e.Value, map, depth);
				return nd;
			}
			// Instances of user classes that lack [Serializable] come back as the same reference,
			// so the clone shares them with the original. Unity does not carry such fields over to
			// the copy at all.
			if (depth > 10 || !(type.Assembly == _engine || (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly))) return v;
			object n = RuntimeHelpers.GetUninitializedObject(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
			return n;
		}
	}
}
