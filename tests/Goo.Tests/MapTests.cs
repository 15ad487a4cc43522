using System;
using System.IO;
using System.Linq;
using GooPlayer;
using Soomla.Levelup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Goo.Tests
{
	// Issue 4: the map screen (locks, selection, modes, unlocks, back) and the intro.
	public class MapTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "goo-map-" + Guid.NewGuid().ToString("N"));
		Player _p;

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		void Run(params string[] lines) { foreach (string l in lines) _p.Execute(l); }

		internal static SFMapScreen Map() { return UnityEngine.Object.FindObjectOfType<SFMapScreen>(); }

		// Play on a new run (the map fades in for 3.5 s); a first play goes to the intro, so another run follows.
		internal static Player OpenMap(string dir)
		{
			while (true)
			{
				Player p = new Player(dir);
				p.Execute("click PlayButton");
				p.Execute("wait 4");
				if (Application.loadedLevelName == "main")
					return p;
			}
		}

		// Ends a level through Soomla: all blobs, and with allModes no life lost and a fast time.
		internal static void Complete(int id, bool allModes = true)
		{
			Level level = SoomlaLevelUp.GetLevel("Level" + id);
			level.Start();
			SoomlaLevelUp.GetScore("CollectibleScore" + id).SetTempScore(100);
			SoomlaLevelUp.GetScore("SurvivalScore" + id)?.SetTempScore(allModes ? 0 : 1000);
			SoomlaLevelUp.GetScore("TimeTrialScore" + id)?.SetTempScore(allModes ? 10 : 100000);
			level.End(true);
		}

		[Fact]
		public void FreshMapHasLevel1OpenTheRestLockedNoCrystalAndOnlyNormalModeEnabled()
		{
			_p = OpenMap(_dir);
			Assert.Equal(new[] { false, true, true, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			Assert.Equal(" x 0", Map().CrystalCountText.text);
			Assert.Equal(new[] { "Level1NormalMode" }, Map().ScrollRect.content.GetComponentsInChildren<Button>(true).Where(b => b.interactable).Select(b => b.name));
		}

		[Fact]
		public void LockedLevelIgnoresClicksAndLevel1IsSelectedFocusedWithItsMission()
		{
			_p = OpenMap(_dir);
			Run("click Level2", "wait 1");
			Assert.False(Map().CameraFocus);
			Assert.Equal("", Map().MissionText.text);
			Run("click Level1", "wait 1");
			Assert.True(Map().CameraFocus);
			Assert.Equal(-28f, Map().MainCamera.transform.position.z, 2);
			Assert.Equal(Map().NormalModeOnlyText, Map().MissionText.text);
			Assert.NotNull(GameObject.Find("Level1NormalMode"));
		}

		[Fact]
		public void NormalModeOfLevel1SetsTheGlobalsAndGoesThroughTheIntro()
		{
			_p = OpenMap(_dir);
			SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
			Run("click Level1", "wait 1", "click Level1NormalMode", "wait 0.5");
			Assert.Equal("intro", Application.loadedLevelName);
			Assert.Equal(SFGooPlayMode.Normal, SFGooGlobals.GooPlayMode);
			Assert.Equal(1, SFGooGlobals.LevelIndex);
			Run("click IntroTouch", "click IntroTouch", "wait 1");
			Assert.Equal("intro", Application.loadedLevelName);
			Run("click IntroTouch", "wait 3");
			Assert.Equal("1", Application.loadedLevelName);
		}

		[Fact]
		public void FinishingLevel1UnlocksLevel2WithItsAnimationAndKeepsItAfterARestart()
		{
			_p = OpenMap(_dir);
			Run("click Level1", "wait 1", "click Level1NormalMode", "wait 0.5", "click IntroTouch", "click IntroTouch", "click IntroTouch",
				"wait 3", "hold D 25", "wait 8", "click NextButton", "wait 1.5");
			Assert.True(Map().LevelButtons[1].IsLocked());
			Run("wait 3");
			Assert.False(Map().LevelButtons[1].IsLocked());
			Assert.NotNull(GameObject.Find("Level2NormalMode"));
			Assert.Equal(Map().NormalModeNotToSurvivalText, Map().MissionText.text);
			Assert.Equal(" x 1", Map().CrystalCountText.text);

			_p = OpenMap(_dir);
			Assert.Equal(new[] { false, false, true, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			Assert.Equal(1, Map().Walker.GetCurrentPathIndex());
			Assert.Equal(Map().LevelButtons[1].transform.position, Map().Walker.transform.position);
		}

		[Fact]
		public void ALaterCompletionOpensTheNextLevelWithoutTheAnimation()
		{
			_p = OpenMap(_dir);
			Run("click Level1", "wait 1", "click Level1NormalMode", "wait 0.5");
			Complete(1);
			Complete(1);
			SFGooGlobals.ShowMapScreen = SFGooGlobals.LevelCompleted = true;
			SFGooLevelLoader.GetInstance().LoadLevel("main");
			Run("wait 4");
			Assert.False(Map().LevelButtons[1].IsLocked());
			Assert.Null(GameObject.Find("Level2NormalMode"));
			Assert.Equal(1, Map().Walker.GetCurrentPathIndex());
		}

		[Fact]
		public void SurvivalOpensWithTheNormalMissionAndTheCrystalWaitsForTheLastMission()
		{
			_p = OpenMap(_dir);
			Complete(1);
			Complete(2, false);
			_p = OpenMap(_dir);
			Assert.Equal(new[] { false, false, false, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			Assert.Equal(" x 1", Map().CrystalCountText.text);
			Run("click Level2", "wait 1");
			Assert.Equal(Map().NormalModeCompletedToSurvivalText, Map().MissionText.text);
			Assert.True(GameObject.Find("Level2SurvivalMode").GetComponent<Button>().interactable);
			Assert.False(GameObject.Find("Level2TimeTrialMode").GetComponent<Button>().interactable);
			Run("click Level2TimeTrialMode", "click Level2SurvivalMode", "wait 2");
			Assert.Equal("2", Application.loadedLevelName);
			Assert.Equal(SFGooPlayMode.Survival, SFGooGlobals.GooPlayMode);

			Complete(2);
			_p = OpenMap(_dir);
			Assert.Equal(" x 2", Map().CrystalCountText.text);
			Assert.True(Map().LevelButtons[3].IsLocked());
			Complete(3);
			_p = OpenMap(_dir);
			Run("click Level4", "wait 1");
			Assert.Equal(Map().BossText, Map().MissionText.text);
			Assert.NotNull(GameObject.Find("Level4ChallengeMode"));
		}

		[Fact]
		public void BackClosesTheDialogThenUnselectsThenFadesToTheStartScreen()
		{
			_p = OpenMap(_dir);
			SFMapScreen map = Map();
			Run("click UpgradeButton", "wait 0.5", "click Level1", "wait 1");
			Assert.Null(GameObject.Find("Level1NormalMode"));
			Run("key Escape");
			Assert.False(map.UpgradeDialog.gameObject.activeSelf);
			Run("click Level1", "wait 1", "click MapBackButton");
			Assert.Null(GameObject.Find("Level1NormalMode"));
			Assert.True(map.gameObject.activeSelf);
			Run("key Escape", "wait 1.5");
			Assert.False(map.gameObject.activeSelf);
			Assert.True(map.StartScreen.gameObject.activeSelf);
		}
	}
}
