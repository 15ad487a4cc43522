/*
 * Run LoadLevelAsync as a coroutine: it reports the monotonic progress once per frame and calls
 * onLoaded once the operation is done. _progress persists between loads, so call ResetState before
 * each new load, or the reports start at the last load's maximum.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Common.Source
{
	/// <summary>
	/// Loads a scene asynchronously, reporting its progress each frame (never going back within one
	/// load), then calls onLoaded.
	/// </summary>
	public class SFLevelLoader : SFSingleton<SFLevelLoader>
	{
		private float _progress;

		public void ResetState()
		{
			_progress = 0;
		}

		public IEnumerator LoadLevelAsync(string levelName, bool allowSceneActivation, UnityAction onLoaded,
			UnityAction<float> onProgress, bool logProgress)
		{
			AsyncOperation operation = Application.LoadLevelAsync(levelName);
			operation.allowSceneActivation = allowSceneActivation;
			while (true)
			{
				// Progress is reported as 1 once the operation is done, even if its raw progress
				// is lower.
				_progress = Mathf.Max(_progress, operation.isDone ? 1 : operation.progress);
				if (onProgress != null)
				{
					onProgress(_progress);
				}
				if (logProgress)
				{
					SFDebug.Log("Loading " + levelName + ": " + (int)(_progress * 100) + "%");
				}
				if (operation.isDone)
				{
					break;
				}
				// With allowSceneActivation false, isDone stays false, so this keeps yielding
				// until activation is allowed.
				yield return null;
			}
			if (onLoaded != null)
			{
				onLoaded();
			}
		}
	}
}
