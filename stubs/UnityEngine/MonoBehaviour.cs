// Stand-in for the Unity engine: MonoBehaviour, coroutines and yield instructions.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { _routine = routine, _owner = this };
			EngineHost._coroutines.Add(c);
			c.Advance();
			return c;
		}
	}

	public class YieldInstruction
	{
		internal virtual bool Waiting { get { return false; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator _routine;
		internal MonoBehaviour _owner;
		internal bool _done;
		object _wait;

		internal override bool Waiting { get { return !_done; } }

		// Runs the routine up to its next yield; false when it has finished.
		internal bool Advance()
		{
			try
			{
				if (!_routine.MoveNext()) { _done = true; return false; }
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				_done = true;
				return false;
			}
			_wait = _routine.Current;
			if (_wait is IEnumerator nested) _wait = _owner.StartCoroutine(nested);
			return true;
		}

		// Called once a frame; true while the coroutine goes on.
		internal bool Tick()
		{
			if (_done || _owner == null || !_owner.gameObject.activeInHierarchy) { _done = true; return false; }
			if (_wait is YieldInstruction y && y.Waiting) return true;
			return Advance();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		readonly float _until;
		/// <summary>
		/// The wait is timed from construction here, whereas Unity times it from the moment the
		/// coroutine yields it, so a reused instance in Unity waits again.
		/// </summary>
		public WaitForSeconds(float seconds) { _until = Time.time + seconds; }
		internal override bool Waiting { get { return Time.time < _until - 1e-5f; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int _sceneIndex;
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
		public float progress { get { return isDone ? 1f : 0.9f; } }
		internal override bool Waiting { get { return !isDone; } }
	}
}
