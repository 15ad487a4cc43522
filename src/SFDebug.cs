/*
 * Forwards log and error messages to Unity's Debug console unchanged.
 */
using UnityEngine;

public static class SFDebug
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
