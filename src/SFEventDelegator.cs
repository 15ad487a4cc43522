/*
 * Keeps one combined delegate per enum id. Add merges listeners into it, Remove splits them off,
 * and Broadcast invokes it only when its type matches the argument types. A hidden watcher object
 * that survives scene loads clears every id not marked permanent after each load, so listeners
 * must be added again by whatever the new scene starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Typed listeners keyed by enum ids (SFEventType, SFCallback.Types). When a level has loaded,
/// listeners of ids not marked permanent are dropped, including those added by the new scene's
/// Awake/OnEnable.
/// </summary>
public static class SFEventDelegator
{
	/// <summary>
	/// The first listener added under an id fixes that id's delegate type.
	/// </summary>
	private static Dictionary<Enum, Delegate> _listeners = new Dictionary<Enum, Delegate>();
	private static HashSet<Enum> _permanent = new HashSet<Enum>();
	/// <summary>
	/// Created once by Watch and kept across loads.
	/// </summary>
	private static LevelLoadWatcher _watcher;

	private class LevelLoadWatcher : MonoBehaviour
	{
		void OnLevelWasLoaded(int level)
		{
			// Iterates over a copy of the keys, because removing from the dictionary while
			// enumerating it throws.
			foreach (Enum id in new List<Enum>(_listeners.Keys))
			{
				if (!_permanent.Contains(id))
				{
					_listeners.Remove(id);
				}
			}
		}
	}

	public static void MarkAsPermanent(Enum id)
	{
		// Any registration starts the watcher, so clearing happens even if only permanent ids were
		// added.
		Watch();
		_permanent.Add(id);
	}

	public static void AddListener(Enum id, UnityAction listener) { Add(id, listener); }
	public static void AddListener<T>(Enum id, UnityAction<T> listener) { Add(id, listener); }
	public static void AddListener<T1, T2>(Enum id, UnityAction<T1, T2> listener) { Add(id, listener); }
	public static void AddListener<T1, T2, T3, T4>(Enum id, UnityAction<T1, T2, T3, T4> listener) { Add(id, listener); }

	public static void RemoveListener(Enum id, UnityAction listener) { Remove(id, listener); }
	public static void RemoveListener<T>(Enum id, UnityAction<T> listener) { Remove(id, listener); }
	public static void RemoveListener<T1, T2>(Enum id, UnityAction<T1, T2> listener) { Remove(id, listener); }
	public static void RemoveListener<T1, T2, T3, T4>(Enum id, UnityAction<T1, T2, T3, T4> listener) { Remove(id, listener); }

	public static void Broadcast(Enum id)
	{
		// If the id holds another signature, the cast yields null and nothing is called.
		UnityAction listeners = Get(id) as UnityAction;
		if (listeners != null) listeners();
	}

	public static void Broadcast<T>(Enum id, T arg)
	{
		UnityAction<T> listeners = Get(id) as UnityAction<T>;
		if (listeners != null) listeners(arg);
	}

	public static void Broadcast<T1, T2>(Enum id, T1 arg1, T2 arg2)
	{
		UnityAction<T1, T2> listeners = Get(id) as UnityAction<T1, T2>;
		if (listeners != null) listeners(arg1, arg2);
	}

	public static void Broadcast<T1, T2, T3, T4>(Enum id, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
	{
		UnityAction<T1, T2, T3, T4> listeners = Get(id) as UnityAction<T1, T2, T3, T4>;
		if (listeners != null) listeners(arg1, arg2, arg3, arg4);
	}

	private static void Add(Enum id, Delegate listener)
	{
		Watch();
		// Combining listeners of another signature under the same id throws.
		_listeners[id] = Delegate.Combine(Get(id), listener);
	}

	private static void Remove(Enum id, Delegate listener)
	{
		// When the last listener goes, the id is dropped, so Get and Broadcast find nothing.
		Delegate rest = Delegate.Remove(Get(id), listener);
		if (rest == null)
		{
			_listeners.Remove(id);
		}
		else
		{
			_listeners[id] = rest;
		}
	}

	private static Delegate Get(Enum id)
	{
		Delegate listeners;
		_listeners.TryGetValue(id, out listeners);
		return listeners;
	}

	private static void Watch()
	{
		// Unity's null check also catches a destroyed watcher, which is then recreated.
		if (_watcher != null)
		{
			return;
		}
		GameObject go = new GameObject("SFEventDelegator");
		UnityEngine.Object.DontDestroyOnLoad(go);
		_watcher = go.AddComponent<LevelLoadWatcher>();
	}
}
