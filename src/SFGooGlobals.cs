/*
 * Holds the static state that scenes and scripts share: play mode, level index, death count,
 * timing values, collectible and enemy lists, and progress flags. The Id constants are key
 * prefixes that callers join with LevelIndex, so IdLevel with index 3 gives "Level3". FormatTime
 * turns a count of seconds into a clock string for the HUD.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SFGooGlobals
{
	public static bool GooEditor = false;
	public static bool ShowMapScreen = false;
	public static bool LevelCompleted = false;
	public static int LevelIndex = 1;
	public static string CurrentLevelName = "Incubator";
	public static SFGooPlayMode GooPlayMode = SFGooPlayMode.Normal;
	public static int DeathCount = 0;
	public static float LastDeathTime = 0.0f;
	/// <summary>
	/// Set to Time.time when the loading screen's closing animation ends, so elapsed play time is
	/// Time.time minus this value.
	/// </summary>
	public static float LevelStartTime = 0.0f;
	public static float TimeTrialTime = 120.0f; //default 2 minutes
	public static List<SFCollectible> Collectibles = new List<SFCollectible>();
	public static List<SFEnemy> Enemies = new List<SFEnemy>();
	public static bool IsBossLevel = false;

	public static bool Modified = false;
	public static bool GainedCrystal = false;

	public const string IdLevel = "Level";
	public const string IdGate = "Gate";
	public const string IdCollectibleScore = "CollectibleScore";
	public const string IdSurvivalScore = "SurvivalScore";
	public const string IdTimeTrialScore = "TimeTrialScore";
	public const string IdCollectibleMission = "CollectibleMission";
	public const string IdSurvivalMission = "SurvivalMission";
	public const string IdTimeTrialMission = "TimeTrialMission";

	public static bool ActivateTutorial = false;

	public static string GetCurrentLevelId()
	{
		// Joins the mode name with the scene build index, so Normal mode in scene 3 gives
		// "Normal3".
		return GooPlayMode.ToString() + Application.loadedLevel;
	}

	public static string FormatTime(float secs) 
	{
		TimeSpan fromSeconds = TimeSpan.FromSeconds(secs);
		// Counting ticks from DateTime's zero lets clock format strings print the span. Negative
		// seconds are out of range here, so the HUD clamps remaining time to zero first. For
		// example, 125 seconds prints as 02:05 and 3725 seconds as 01:02:05.
		DateTime dateTime = new DateTime(fromSeconds.Ticks);
		if (secs >= 3600.0f)
		{
			return dateTime.ToString("HH:mm:ss");
		} 
		else 
		{
			return dateTime.ToString("mm:ss");
		}
	}
}
