/*
 * Checks the map screen through the Map helper: level locks, crystal count, mode buttons, camera
 * focus, unlock animation and back navigation. Progress comes either from playing level 1 through
 * the intro with real input or from Complete. OpenMap is called again after progress to check what
 * persisted. Some tests also read the globals (play mode, level index) that the map sets before a
 * level loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Goo.Tests
{
	// The map screen (locks, selection, modes, unlocks, back) and the intro.
	public class MapTests : GameTest
	{
		[Fact]
		public void FreshMapHasLevel1OpenTheRestLockedNoCrystalAndOnlyNormalModeEnabled()
		{
			OpenMap();
			// Four level buttons, and only the first is open on a fresh profile.
			Assert.Equal(new[] { false, true, true, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			Assert.Equal(" x 0", Map().CrystalCountText.text);
			// Passing true includes inactive children, so hidden mode buttons are found too; the
			// interactable filter leaves one.
			Assert.Equal(new[] { "Level1NormalMode" }, Map().ScrollRect.content.GetComponentsInChildren<Button>(true).Where(b => b.interactable).Select(b => b.name));

			// A bonus level has no gate: it is open from the start.
			_p = new GooPlayer.Player(_dir);
			Find<SFStartScreen>().MapScreen.LevelButtons[2].IsBonusLevel = true;
			Run("click PlayButton", "wait 4");
			Assert.Equal(new[] { false, true, false, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			Assert.Equal(" x 0", Map().CrystalCountText.text);
		}

		[Fact]
		public void LockedLevelIgnoresClicksAndLevel1IsSelectedFocusedWithItsMission()
		{
			OpenMap();
			Run("click Level2", "wait 1");
			// Clicking a locked level neither focuses the camera nor sets the mission text.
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
			OpenMap();
			SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
			// The mode is set to TimeTrial first, so the check below shows that the click resets
			// it to Normal.
			Run("click Level1", "wait 1", "click Level1NormalMode", "wait 0.5");
			Assert.Equal("intro", Application.loadedLevelName);
			Assert.Equal(SFGooPlayMode.Normal, SFGooGlobals.GooPlayMode);
			Assert.Equal(1, SFGooGlobals.LevelIndex);
			// Two touches leave the intro running; the third loads scene "1".
			Run("click IntroTouch", "click IntroTouch", "wait 1");
			Assert.Equal("intro", Application.loadedLevelName);
			Run("click IntroTouch", "wait 3");
			Assert.Equal("1", Application.loadedLevelName);
		}

		[Fact]
		public void FinishingLevel1UnlocksLevel2WithItsAnimationAndKeepsItAfterARestart()
		{
			OpenMap();
			Run("click Level1", "wait 1", "click Level1NormalMode", "wait 0.5", "click IntroTouch", "click IntroTouch", "click IntroTouch",
				"wait 3", "hold D 25", "wait 8", "click NextButton", "wait 1.5");
			// Right after the return, Level2 still reads locked while the upgrade button glows;
			// three seconds later the unlock animation has opened and selected it and set its
			// mission.
			Assert.True(Map().LevelButtons[1].IsLocked());
			Assert.True(Map().MapUpgradeButton.GetComponent<Animator>().GetBool("Glow"));
			Run("wait 3");
			Assert.False(Map().LevelButtons[1].IsLocked());
			Assert.NotNull(GameObject.Find("Level2NormalMode"));
			Assert.Equal(Map().NormalModeNotToSurvivalText, Map().MissionText.text);
			Assert.Equal(" x 1", Map().CrystalCountText.text);

			// Reopening shows the unlock persisted, with the walker at path index 1 on Level2's
			// button.
			OpenMap();
			Assert.Equal(new[] { false, false, true, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			Assert.Equal(1, Map().Walker.GetCurrentPathIndex());
			Assert.Equal(Map().LevelButtons[1].transform.position, Map().Walker.transform.position);
		}

		[Fact]
		public void ALaterCompletionOpensTheNextLevelWithoutTheAnimation()
		{
			OpenMap();
			Run("click Level1", "wait 1", "click Level1NormalMode", "wait 0.5");
			Complete(1);
			Complete(1);
			// After two completions, returning through these globals opens Level2 with no
			// animation, so it is not selected and no mode button exists.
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
			OpenMap();
			Complete(1);
			Complete(2, 1000, 100000);
			OpenMap();
			Assert.Equal(new[] { false, false, false, true }, Map().LevelButtons.Select(b => b.IsLocked()));
			// The crystal count stays at 1 after this completion; the second crystal only comes
			// after the next Complete(2).
			Assert.Equal(" x 1", Map().CrystalCountText.text);
			Run("click Level2", "wait 1");
			Assert.Equal(Map().NormalModeCompletedToSurvivalText, Map().MissionText.text);
			Assert.True(GameObject.Find("Level2SurvivalMode").GetComponent<Button>().interactable);
			Assert.False(GameObject.Find("Level2TimeTrialMode").GetComponent<Button>().interactable);
			// Clicking the disabled TimeTrial button does nothing, so the Survival click loads
			// scene "2".
			Run("click Level2TimeTrialMode", "click Level2SurvivalMode", "wait 2");
			Assert.Equal("2", Application.loadedLevelName);
			Assert.Equal(SFGooPlayMode.Survival, SFGooGlobals.GooPlayMode);

			Complete(2);
			OpenMap();
			Assert.Equal(" x 2", Map().CrystalCountText.text);
			// Level 4 stays locked until level 3 is completed.
			Assert.True(Map().LevelButtons[3].IsLocked());
			Complete(3);
			OpenMap();
			Run("click Level4", "wait 1");
			Assert.Equal(Map().BossText, Map().MissionText.text);
			Assert.NotNull(GameObject.Find("Level4ChallengeMode"));
		}

		[Fact]
		public void BackClosesTheDialogThenUnselectsThenFadesToTheStartScreen()
		{
			OpenMap();
			SFMapScreen map = Map();
			// While the upgrade dialog is open, clicking Level1 selects nothing.
			Run("click UpgradeButton", "wait 0.5", "click Level1", "wait 1");
			Assert.Null(GameObject.Find("Level1NormalMode"));
			Run("key Escape");
			Assert.False(map.UpgradeDialog.gameObject.activeSelf);
			// Escape has closed the dialog; MapBackButton now unselects the level but stays on the
			// map, and a second Escape fades to the start screen.
			Run("click Level1", "wait 1", "click MapBackButton");
			Assert.Null(GameObject.Find("Level1NormalMode"));
			Assert.True(map.gameObject.activeSelf);
			Run("key Escape", "wait 1.5");
			Assert.False(map.gameObject.activeSelf);
			Assert.True(map.StartScreen.gameObject.activeSelf);
		}
	}
}
