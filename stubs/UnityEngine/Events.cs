// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvent listener lists).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> _calls = new List<Delegate>();
		public void RemoveAllListeners() { _calls.Clear(); }
		protected void Add(Delegate d) { _calls.Add(d); }
		/// <summary>
		/// Only the first matching registration is removed. Unity removes every registration of
		/// that listener.
		/// </summary>
		protected void Remove(Delegate d) { _calls.Remove(d); }
		protected void Each<T>(Action<T> call) where T : Delegate
		{
			foreach (Delegate d in _calls.ToArray()) call((T)d);
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { Each<UnityAction>(c => c()); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { Each<UnityAction<T0>>(c => c(arg0)); }
	}
}
