/*
 * Tests the upgrade dialog opened from the map: how it disables map controls, how the ability
 * wheel snaps and turns, how crystals raise ability levels, and the order of the tutorials.
 * OpenWheel completes the given levels before opening the dialog. Ability levels and crystals are
 * read from the SFAbilityManager singleton, and Shown lists the tutorials whose canvas is active.
 */
using System.IO;
using System.Linq;
using GooPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Goo.Tests
{
	// The power-ups dialog, the ability wheel, crystal upgrades and the tutorials.
	public class PowerUpsTests : GameTest
	{
		/// <summary>
		/// Reads stored ability state from the manager singleton rather than from the UI.
		/// </summary>
		static SFAbility Ability(SFAbilityTypes type) { return SFSingleton<SFAbilityManager>.Instance.GetAbility(type); }

		// The map, with the levels given completed, and the dialog open.
		void OpenWheel(params int[] completed)
		{
			OpenMap();
			// Levels are completed in the order given before the dialog opens.
			foreach (int id in completed)
				Complete(id);
			Run("click UpgradeButton", "wait 1");
		}

		[Fact]
		public void DialogDisablesLevelButtonsAndHidesChosenButtonsUntilClosed()
		{
			OpenWheel();
			SFMapScreen map = Map();
			Assert.All(map.LevelButtons, b => Assert.False(b.enabled));
			Assert.False(map.MapUpgradeButton.gameObject.activeSelf);
			Assert.False(map.UpgradeDialog.CrystalTransform.gameObject.activeSelf);
			Run("click PowerUpsCloseButton", "wait 0.5");
			Assert.All(map.LevelButtons, b => Assert.True(b.enabled));
			Assert.True(map.MapUpgradeButton.gameObject.activeSelf);
			Assert.True(map.UpgradeDialog.CrystalTransform.gameObject.activeSelf);
		}

		[Fact]
		public void DragSnapsToTheNearestSlotAndATapTurnsAnAbilityToTheSpot()
		{
			OpenWheel();
			Transform wheel = GameObject.Find("AbilityWheel").transform;
			// The drag ends between slots, and the wheel settles at 90 degrees with Thick Skin
			// described.
			Run("drag 815 433 599 545", "wait 1.5");
			Assert.Equal(90f, wheel.eulerAngles.z, 1);
			Assert.Equal("Thick Skin <color=white>[LEVEL 1/3]</color>", Text("AbilityName"));
			Assert.Equal("Takes 3 hits before it bursts", Text("AbilityDescription"));
			// Tapping Orb Magnet turns the wheel to 225 degrees and the centre goo to 135.
			Run("click AbilityOrbMagnet", "wait 2.5");
			Assert.Equal(225f, wheel.eulerAngles.z, 1);
			Assert.Equal(135f, GameObject.Find("CenterGoo").transform.eulerAngles.z, 1);
			Assert.StartsWith("Orb Magnet", Text("AbilityName"));
			// A spin that starts on an ability, then a tap on the wheel between abilities: the wheel stays.
			Run("drag 640 520 480 360", "wait 1.5", "touch 732 398", "release", "wait 1.5");
			// The drag moves the wheel to 315 degrees, and the tap between abilities leaves it
			// there.
			Assert.Equal(315f, wheel.eulerAngles.z, 1);
		}

		[Fact]
		public void CrystalUpgradesTheSelectedAbilityWhileCrystalsLastAndNotPastTheTop()
		{
			OpenWheel(1);
			Assert.Equal("x 1", Text("AbilityCrystals"));
			// One crystal raises the selected Regrowth to level 1; with no crystals left the
			// counter text is empty and a second click changes nothing.
			Run("click Crystal", "wait 1");
			Assert.Equal(1, Ability(SFAbilityTypes.Regrowth).GetCurrentLevel());
			Assert.Equal("", Text("AbilityCrystals"));
			Run("click Crystal", "wait 1");
			Assert.Equal(1, Ability(SFAbilityTypes.Regrowth).GetCurrentLevel());

			OpenWheel(2, 3, 4);
			Assert.Equal(3, SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals());
			Run("click Crystal", "wait 1", "click Crystal", "wait 1");
			// With three crystals, two clicks leave Regrowth at level 2, shown as LEVEL 3/3, and
			// one crystal remains.
			Assert.Equal(2, Ability(SFAbilityTypes.Regrowth).GetCurrentLevel());
			Assert.Equal(1, SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals());
			Assert.Contains("[LEVEL 3/3]", Text("AbilityName"));
		}

		[Fact]
		public void CentreGooShowsTheInfoViewWhoseButtonAsksForTheUpgrade()
		{
			OpenWheel(1);
			Run("click CenterGoo", "wait 0.5");
			Assert.Equal("LEVEL 1/3", Text("AbilityInfoRegrowthLevel"));
			Assert.Equal("Heals one hit every 30 s", Text("AbilityInfoRegrowthText"));
			// Two clicks on the info view's button spend the single crystal and raise Regrowth by
			// one level.
			Run("click UpgradeRegrowth", "wait 0.5", "click UpgradeRegrowth", "wait 0.5");
			Assert.Equal("LEVEL 2/3", Text("AbilityInfoRegrowthLevel"));
			Assert.Equal(0, SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals());
			// A second tap on the centre goo closes the info view.
			Run("click CenterGoo", "wait 0.5");
			Assert.Null(GameObject.Find("AbilityInfoRegrowth"));
		}

		/// <summary>
		/// Comma-joined names of the tutorials with an active canvas; an empty string when none
		/// shows.
		/// </summary>
		static string Shown() { return string.Join(",", UnityEngine.Object.FindObjectsOfType<SFTutorial>().Where(t => t.UiCanvas.gameObject.activeSelf).Select(t => t.name)); }

		[Fact]
		public void TutorialsShowOnceEachInOrderOnAFirstPlayAndNeverAfterTheLast()
		{
			_p = new Player(_dir);
			Run("click PlayButton", "wait 0.5");
			// Loading main with ShowMapScreen opens the map directly: the first visit shows the
			// map tutorial, and the next load shows none.
			SFGooGlobals.ShowMapScreen = true;
			Application.LoadLevel("main");
			Run("wait 1");
			Assert.Equal("TutorialMapScreenUpgrades", Shown());
			SFGooGlobals.ShowMapScreen = true;
			Application.LoadLevel("main");
			Run("wait 1");
			Assert.Equal("", Shown());
			Run("click UpgradeButton", "wait 1");
			Assert.Equal("TutorialWelcomeUpgrades", Shown());
			// After each wait, a tap near the corner dismisses the current tutorial, and the next
			// one in the order appears.
			Run("wait 2", "touch 5 5", "release", "wait 1");
			Assert.Equal("TutorialRotateWheel", Shown());
			// Turning three abilities to the spot ends the rotate tutorial.
			Run("click AbilityThickSkin", "wait 1.5", "click AbilityBouncyJump", "wait 1.5", "click AbilityQuickCrawl", "wait 2");
			Assert.Equal("TutorialAbilityLevels", Shown());
			Run("wait 2", "touch 5 5", "release", "wait 1.5");
			Assert.Equal("TutorialUseCrystal", Shown());
			Run("wait 2", "touch 5 5", "release", "wait 1");
			Assert.Equal("", Shown());
			Run("click PowerUpsCloseButton", "wait 0.5", "click UpgradeButton", "wait 1");
			Assert.Equal("", Shown());

			// Tutorials off (not a first play): none shows.
			OpenMap(Path.Combine(_dir, "off"));
			Run("click UpgradeButton", "wait 1");
			Assert.Equal("", Shown());
		}
	}
}
