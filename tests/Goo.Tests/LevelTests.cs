/*
 * GameTest gives each test a fresh temporary data folder, deleted on Dispose, along with helpers
 * that drive a Player with text commands and read scene objects and UI text. LevelTests uses them
 * to play levels through the real menus and to check the scores and missions stored by Soomla
 * LevelUp. Complete marks a level finished without playing it, which is how later levels and modes
 * are opened before the map is reloaded. A new Player is created whenever a fresh run is needed,
 * and scores are read back as raw stored records.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GooPlayer;
using Soomla;
using Soomla.Levelup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Goo.Tests
{
	// A fresh data folder for each test, and what the tests share.
	public abstract class GameTest : IDisposable
	{
		/// <summary>
		/// A new GUID per instance; xUnit creates one instance per test, so no two tests share
		/// saved data.
		/// </summary>
		protected readonly string _dir = Path.Combine(Path.GetTempPath(), "goo-game-" + Guid.NewGuid().ToString("N"));
		protected Player _p;

		/// <summary>
		/// An IOException during the delete is ignored, so cleanup cannot fail a test.
		/// </summary>
		public virtual void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

		/// <summary>
		/// Runs the commands in order on the current Player, so _p has to be set first.
		/// </summary>
		protected void Run(params string[] lines) { foreach (string l in lines) _p.Execute(l); }

		protected static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port, which is read and released for the
			// caller.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// Matches any Unity object type; null when none is loaded.
		/// </summary>
		protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>
		/// Null when no object has that name; it throws when the object has no Text.
		/// </summary>
		protected static string Text(string name) { GameObject go = GameObject.Find(name); return go == null ? null : go.GetComponent<Text>().text; }

		protected static SFMapScreen Map() { return Find<SFMapScreen>(); }

		// Play on a new run (the map fades in for 3.5 s); a first play goes to the intro, so another run follows.
		protected void OpenMap(string dir = null)
		{
			// A run that shows the intro does not reach the map, so new Players are started until
			// the scene named main is loaded.
			do
			{
				_p = new Player(dir ?? _dir);
				Run("click PlayButton", "wait 4");
			}
			while (Application.loadedLevelName != "main");
		}

		// Ends a level through Soomla with all blobs and the given survival and time-trial scores (by default both missions met).
		protected static void Complete(int id, double survival = 0, double time = 10)
		{
			Level level = SoomlaLevelUp.GetLevel("Level" + id);
			level.Start();
			SoomlaLevelUp.GetScore("CollectibleScore" + id).SetTempScore(100);
			// The ?. skips levels that have no survival or time-trial score.
			SoomlaLevelUp.GetScore("SurvivalScore" + id)?.SetTempScore(survival);
			SoomlaLevelUp.GetScore("TimeTrialScore" + id)?.SetTempScore(time);
			// End(true) records the temporary scores as a completed run.
			level.End(true);
		}
	}

	// Playing a level (goo, HUD, orbs, pause, hurt and death, checkpoints, the finish and its scores).
	public class LevelTests : GameTest
	{
		/// <summary>
		/// Reads the stored record string directly, for example the key
		/// soomla.levelup.scores.CollectibleScore1.record.
		/// </summary>
		static string Record(string score) { return KeyValueStorage.GetValue("soomla.levelup.scores." + score + ".record"); }

		// A first play of the game: the intro, then level 1 in normal mode.
		void PlayLevel1()
		{
			_p = new Player(_dir);
			// Three taps go through the intro.
			Run("click PlayButton", "wait 1", "click IntroTouch", "click IntroTouch", "click IntroTouch", "wait 3");
			Assert.Equal("1", Application.loadedLevelName);
		}

		[Fact]
		public void Level1MovesWithDCollectsOrbsAndCountsTime()
		{
			PlayLevel1();
			SFGoo goo = Find<SFGoo>();
			Run("hold D 3");
			Assert.True(goo.GetAveragePos().x > 10);
			Assert.True(goo.CollectibleCount >= 5);
			// The HUD counts against 8, which is 80 percent of the level's 10 orbs.
			Assert.Equal(goo.CollectibleCount + "/8", Text("CollectibleText"));
			Assert.True(int.Parse(Text("TimeText")) >= 3);
		}

		[Fact]
		public void PauseStopsTimeResumesAndMainMenuEndsTheLevel()
		{
			PlayLevel1();
			Run("hold D 1", "click PauseButton", "wait 1");
			Assert.Equal(0, Time.timeScale);
			// The pause menu counts against all 10 orbs.
			Assert.Equal(Find<SFGoo>().CollectibleCount + "/10", Text("PauseCollectibles"));
			Assert.Equal("0", Text("PauseDeaths"));
			Assert.Equal("Incubator", Text("PauseLevelName"));

			Run("click ResumeButton", "wait 1.5");
			Assert.Equal(1, Time.timeScale);
			Assert.Null(GameObject.Find("PauseMenu"));

			Run("click PauseButton", "wait 1", "click PauseMainMenuButton", "wait 3");
			Assert.Equal("main", Application.loadedLevelName);
			// Leaving through the menu ends the level without completing its mission.
			Assert.Equal(Level.LevelState.Ended, SoomlaLevelUp.GetLevel("Level1").State);
			Assert.False(SoomlaLevelUp.GetMission("CollectibleMission1").IsCompleted());
		}

		[Fact]
		public void HeartsDeathCheckpointRestartAndQuit()
		{
			PlayLevel1();
			Run("hold D 5");
			SFHUD hud = Find<SFHUD>();
			SFGoo goo = Find<SFGoo>();
			// After five seconds the goo has passed checkpoint 1 and lost one heart on the way.
			Assert.Equal(1, SFCheckPoint.GetLastCheckPointLevelId());
			Assert.Equal(hud.HeartOff, hud.Hearts[2].sprite);
			Assert.Equal(hud.HeartOn, hud.Hearts[1].sprite);
			Assert.False(goo.Flawless);

			// Three more injuries, two seconds apart, kill it.
			Run("send Goo Injure", "wait 2", "send Goo Injure", "wait 2", "send Goo Injure");
			Assert.True(goo.IsDead());
			Assert.Equal(1, SFGooGlobals.DeathCount);

			Run("wait 4");
			Assert.Equal("1", Application.loadedLevelName);
			goo = Find<SFGoo>();
			Assert.False(goo.IsDead());
			// It respawns at the checkpoint near x 25 with full hearts.
			Assert.InRange(goo.GetAveragePos().x, 24, 26);
			Assert.Equal(Find<SFHUD>().HeartOn, Find<SFHUD>().Hearts[2].sprite);
			Run("click PauseButton", "wait 1");
			Assert.Equal("1", Text("PauseDeaths"));
			Complete(1);
			Run("click PauseMainMenuButton", "wait 4", "click Level2", "wait 1", "click Level2NormalMode", "wait 4", "click PauseButton", "wait 1");
			// Level 2 starts its own death count at 0.
			Assert.Equal("0", Text("PauseDeaths"));
			Run("click QuitButton");
			Assert.True(_p.Ended);
		}

		[Fact]
		public void ADeathWithoutCheckpointRestartsAtTheStart()
		{
			PlayLevel1();
			// A death before any checkpoint restarts the goo near x 0.
			Run("hold D 1", "send Goo Die true", "wait 4");
			Assert.Equal(1, SFGooGlobals.DeathCount);
			Assert.InRange(Find<SFGoo>().GetAveragePos().x, -1, 1);
		}

		[Fact]
		public void TheEndRecordsTheScoreRetriesAndNextUnlocksLevel2()
		{
			PlayLevel1();
			Run("hold D 8", "wait 3");
			// All 10 orbs against the 8 needed; the record is 100 × 10 / 8 = 125.
			Assert.Equal("10/8", Text("EndResult"));
			Assert.True(SoomlaLevelUp.GetMission("CollectibleMission1").IsCompleted());
			Assert.Equal("125", Record("CollectibleScore1"));

			Run("click RetryButton", "wait 3");
			Assert.Equal("1", Application.loadedLevelName);
			Assert.Equal(0, Find<SFGoo>().CollectibleCount);
			Run("hold D 8", "wait 3", "click NextButton", "wait 4");
			Assert.Equal("main", Application.loadedLevelName);
			// Both finishes are counted.
			Assert.Equal(2, LevelStorage.GetTimesCompleted(SoomlaLevelUp.GetLevel("Level1")));
			Assert.True(SoomlaLevelUp.GetGate("Gate2").IsOpen());

			OpenMap();
			Run("click Level2", "wait 1");
			Assert.True(GameObject.Find("Level2NormalMode").GetComponent<Button>().interactable);
		}

		[Fact]
		public void TheScoreIsThePercentOf80PercentOfTheOrbs()
		{
			OpenMap();
			Complete(1);
			OpenMap();
			Run("click Level2", "wait 1", "click Level2NormalMode", "wait 3", "hold D 1");
			int count = Find<SFGoo>().CollectibleCount;
			Assert.InRange(count, 1, 7);
			Find<SFHUD>().ShowFinishMenu();
			// An integer percent of the 8 needed: 5 orbs give 62.
			Assert.Equal((100 * count / 8).ToString(), Record("CollectibleScore2"));
			Assert.False(SoomlaLevelUp.GetMission("CollectibleMission2").IsCompleted());

			// With one orb left, 80 percent of it is none: the finish scores in full.
			Run("wait 4", "click RetryButton", "wait 3");
			// Keeps orb 0 and destroys the other nine, leaving a level with one orb.
			foreach (SFCollectible orb in SFGooGlobals.Collectibles.GetRange(1, 9))
				UnityEngine.Object.Destroy(orb.gameObject);
			Run("wait 0.1");
			Find<SFHUD>().ShowFinishMenu();
			Assert.Equal("100", Record("CollectibleScore2"));
		}

		// Level 2 with its normal and survival missions done, so its time trial is open.
		void OpenTimeTrial()
		{
			OpenMap();
			Complete(1);
			// A time of 100000 finishes level 2 without meeting its time-trial mission.
			Complete(2, time: 100000);
			OpenMap();
			Run("click Level2", "wait 12", "click Level2TimeTrialMode", "wait 3");
			Assert.Equal("2", Application.loadedLevelName);
		}

		[Fact]
		public void ATimeTrialFinishedInTimeRecordsTheTime()
		{
			OpenTimeTrial();
			// A time trial has no orbs, and the countdown starts under ten seconds.
			Assert.Null(GameObject.Find("Orbs") ?? GameObject.Find("Collectibles"));
			Assert.StartsWith("00:0", Text("CountDownText"));
			Run("hold D 4", "wait 2");
			// The result shows the time against the 00:10 limit, and the record is under 10 s.
			Assert.EndsWith(" / 00:10", Text("EndResult"));
			Assert.True(SoomlaLevelUp.GetMission("TimeTrialMission2").IsCompleted());
			Assert.True(double.Parse(Record("TimeTrialScore2")) < 10);
		}

		[Fact]
		public void RunningOutOfTimeShowsTheFinishWithoutARecord()
		{
			OpenTimeTrial();
			// When time runs out, the finish screen shows but the mission stays open; a retry
			// removes that screen.
			Run("wait 12");
			Assert.NotNull(Find<SFEndlevelgears>());
			Assert.False(SoomlaLevelUp.GetMission("TimeTrialMission2").IsCompleted());
			Run("click RetryButton", "wait 3");
			Assert.Null(Find<SFEndlevelgears>());
		}

		[Fact]
		public void FormatTimeShowsHoursOnlyFromOneHour()
		{
			// 75 s is 01:15; 3725 s is 1 h 2 min 5 s, so the hours field appears.
			Assert.Equal("01:15", SFGooGlobals.FormatTime(75));
			Assert.Equal("01:02:05", SFGooGlobals.FormatTime(3725));
		}

		[Fact]
		public void SurvivalRecordsItsScoreOnFinishing()
		{
			OpenMap();
			Complete(1);
			// Level 2's survival mode opens only once level 2 has been completed.
			Complete(2, 1000, 100000);
			OpenMap();
			Run("click Level2", "wait 1", "click Level2SurvivalMode", "wait 3", "hold D 4", "wait 2");
			Assert.True(SoomlaLevelUp.GetMission("SurvivalMission2").IsCompleted());
			Assert.Equal("1/1", Text("EndResult"));
		}
	}
}
