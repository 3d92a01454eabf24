using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 13 through the start: the tutorial level from a fresh progress, its steps, pause and click-to-continue; the levels' hints until won.
[Collection("Engine")]
public class TutorialTests
{
	static TutorialPanel Panel()
	{
		return UISystem.Get().m_tutorialPanel;
	}

	static string Shown()
	{
		return Panel().GetVisibleInHierarchy() ? Panel().m_tutorialTextLabel.GetText() : null;
	}

	static bool Flashing(BuildingButton button)
	{
		return (bool)typeof(BuildingButton).GetField("m_flashing", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);
	}

	static void RunUntil(GameRun game, Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i += 10)
		{
			game.Run("frames 10");
		}
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	// a click on the field, which a shown tutorial panel takes as its click-to-continue once it is ready
	static readonly string[] s_clickField = { "mouse 10.5 1.5", "clickworld 10.5 1.5", "frames 10" };

	static string[] At(float x, float y)
	{
		string at = x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + y.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return new[] { "mouse " + at, "clickworld " + at, "frames 10" };
	}

	[Fact]
	public void AFreshProgressPlaysTheTutorialStepByStep()
	{
		using (GameRun game = new GameRun(RunMode.standalone, false))
		{
			game.Run("frames 90", "click m_playButton", "frames 120");
			Assert.Equal("Tutorial02", SceneManager.GetActiveScene().name);
			Assert.True(Level.Get().m_tutorialLevel);
			UISystem ui = UISystem.Get();
			Assert.False(ui.m_readyDefendButton.GetVisibleInHierarchy());

			// the welcome waits for a click, which counts only once "click to continue" has shown
			RunUntil(game, () => Shown() != null, 60);
			Assert.Equal(GameStrings.String("Tutorial02/Step0"), Shown());
			game.Run("frames 70");
			game.Run(s_clickField);
			Assert.Equal(GameStrings.String("Tutorial02/Step1"), Shown());
			game.Run(s_clickField);
			Assert.Equal(GameStrings.String("Tutorial02/Step1"), Shown());
			game.Run("frames 70");
			game.Run(s_clickField);
			Assert.Equal(GameStrings.String("Tutorial02/Step2"), Shown());
			Assert.True(ui.m_buildingPanel.m_cakeButton.GetVisibleInHierarchy());
			Assert.True(Flashing(ui.m_buildingPanel.m_cakeButton));

			// the cake: picked up, then placed
			game.Run("key PlaceCake", "frames 5");
			Assert.Equal(GameStrings.String("Tutorial02/Step3"), Shown());
			game.Run(At(9f, 3f));
			Assert.NotNull(UnitSystem.Get().m_cakeUnit);
			game.Run("frames 2");
			Assert.Equal(GameStrings.String("Tutorial02/Step4"), Shown());
			game.Run("frames 70");
			game.Run(s_clickField);
			Assert.Equal(GameStrings.String("Tutorial02/Step5"), Shown());
			game.Run("frames 70");
			game.Run(s_clickField);
			Assert.Equal(GameStrings.String("Tutorial02/Step6"), Shown());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// Steps 0-6 by the input lines of the test above: the welcome clicked on, the cake picked up and placed, the path clicked on.
	static void PlayToStep6(GameRun game)
	{
		game.Run("frames 90", "click m_playButton", "frames 120", "frames 60");
		game.Run("frames 70");
		game.Run(s_clickField);
		game.Run("frames 70");
		game.Run(s_clickField);
		game.Run("key PlaceCake", "frames 5");
		game.Run(At(9f, 3f));
		game.Run("frames 72");
		game.Run(s_clickField);
		game.Run("frames 70");
		game.Run(s_clickField);
		Assert.Equal(GameStrings.String("Tutorial02/Step6"), Shown());
	}

	[Fact]
	public void TheTutorialGoesOnFromItsTowerToTheWin()
	{
		using (GameRun game = new GameRun(RunMode.standalone, false))
		{
			PlayToStep6(game);
			GameSystem gs = GameSystem.Get();
			Func<string> st = () => "stage=" + typeof(Tutorial02).GetField("m_tutorialStage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Level.Get().GetComponent<Tutorial02>())
				+ " shown=" + Shown() + " day=" + gs.m_isDay + " d=" + gs.m_currentDay + " loop=" + gs.m_gameLoop + " tp=" + gs.m_specialTutorialPause + " w=" + Player.Get().m_resources.workers + " g=" + Player.Get().m_resources.gold + " pm=" + Player.Get().m_placementMode + " enemies=" + UnitSystem.Get().m_activeEnemyUnits.Count;
			game.Run("frames 110");
			game.Run("mouse 5.5 3.5", "frames 5");
			Console.WriteLine("DBG " + st());
			game.Run("frames 70");
			game.Run(s_clickField);
			Console.WriteLine("DBG " + st());
			game.Run("frames 70");
			game.Run(s_clickField);
			Console.WriteLine("DBG " + st());
			game.Run("click BuildingButton1", "frames 2");
			Console.WriteLine("DBG " + st());
			foreach (int y in new[] { 1, 2, 4, 5 })
			{
				game.Run(At(3.5f, y + 0.5f));
				Console.WriteLine("DBG " + st());
				if (y != 5) game.Run("click BuildingButton1", "frames 2");
			}
			game.Run("frames 70");
			game.Run(s_clickField);
			Console.WriteLine("DBG " + st());
			game.Run("frames 70");
			game.Run(s_clickField);
			Console.WriteLine("DBG " + st());
			game.Run("click m_readyDefendButton", "frames 2");
			Console.WriteLine("DBG " + st());
			for (int i = 0; i < 12; i++) { game.Run("frames 60"); Console.WriteLine("DBG " + st()); }
		}
	}

	// From the world map, a level's node and its popup's Play button.
	static void PlayLevel(GameRun game, string id)
	{
		game.Run("click " + id, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal(id, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ALevelHintAndThePlaceCakeHintShowUntilTheLevelIsWon()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_playButton", "frames 120");
			PlayLevel(game, "Level04");
			UISystem ui = UISystem.Get();
			BuildingButton cake = ui.m_buildingPanel.m_cakeButton;

			// no cake after 7 s: the cake button flashes (counted in progress); after 14 s the hint pops up
			game.Run("frames 300");
			Assert.False(Flashing(cake));
			RunUntil(game, () => Flashing(cake), 200);
			Assert.Equal(1, PlayerProgress.PlaceCakeHintCount());
			Assert.Null(Shown());
			RunUntil(game, () => Shown() != null, 450);
			Assert.Equal(GameStrings.String("Tutorial/CakeHint"), Shown());
			game.Run("key PlaceCake", "frames 1");
			Assert.False(Flashing(cake));
			Assert.Null(Shown());

			// the level's own hint once the cake is down, until clicked
			game.Run(At(9f, 3f));
			game.Run("frames 2");
			Assert.Equal(GameStrings.String("Level04/Step1"), Shown());
			game.Run("frames 70");
			game.Run(s_clickField);
			Assert.Null(Shown());

			// the HUD's settings: Return to map (tutorials done) keeps the level to resume
			game.Run("click m_settingsButton", "frames 1");
			Assert.True(ui.m_settingsPanel.m_returnToMapButton.GetVisibleInHierarchy());
			Assert.True(ui.m_settingsPanel.m_restartLevelButton.GetVisibleInHierarchy());
			game.Run("click m_settingsPanel.m_returnToMapButton", "frames 120");
			Assert.Equal(GameSystem.Get().m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
			Assert.True(PlayerProgress.GetResumeActiveForLevel("Level04"));

			// won: neither hint any more
			PlayerProgress.SaveLevelProgress("Level04", GameConstants.C_MAX_VIC_LEVEL, 4, 4, 0);
			PlayerProgress.SetResumeActiveForLevel("Level04", false);
			PlayLevel(game, "Level04");
			game.Run("frames 900");
			Assert.False(Flashing(UISystem.Get().m_buildingPanel.m_cakeButton));
			Assert.Null(Shown());
			game.Run("key PlaceCake", "frames 1");
			game.Run(At(9f, 3f));
			game.Run("frames 60");
			Assert.Null(Shown());
			Assert.Null(PlayerLoop.LastException);
		}
	}
	// Level07 brings a new creep and unlocks a tower: both panels open the almanac; the spawn preview and all the nights' creeps; Restart.
	[Fact]
	public void ALevelsNewCreepAndUnlockPanelsAndItsSpawnPreviewsOpenTheAlmanac()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_playButton", "frames 120");
			PlayLevel(game, "Level07");
			UISystem ui = UISystem.Get();
			Assert.True(ui.m_newCreepPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_newThingUnlockedPanel.GetVisibleInHierarchy());
			Assert.Equal(GameStrings.String("Almanac/Strawberry/Name"), ui.m_newThingUnlockedPanel.m_unlockNameLabel.GetText());
			Assert.StartsWith(GameStrings.String("UI/NewThingUnlockedPanel/Ability"), ui.m_newThingUnlockedPanel.m_unlockAbilityDescriptionLabel.GetText());

			// the unlocked tower's page, then Continue
			game.Run("click m_newThingUnlockedPanel.m_unlockButton", "frames 1");
			Assert.True(ui.m_almanacPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_almanacPanel.m_towerPanel.GetVisibleInHierarchy());
			Assert.Equal(GameStrings.String("Almanac/Strawberry/Name"), ui.m_almanacPanel.m_towerNameLabel.GetText());
			game.Run("click AlmanacCloseButton", "click UnlockContinueButton", "frames 1");
			Assert.False(ui.m_newThingUnlockedPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_almanacPanel.GetVisibleInHierarchy());

			// the new creep's page: viewed once the panel is clicked
			Assert.False(PlayerProgress.HasCreepPageBeenViewed("Ant"));
			game.Run("click m_newCreepPanel", "frames 1");
			Assert.False(ui.m_newCreepPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_almanacPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_almanacPanel.m_towerPanel.GetVisibleInHierarchy());
			Assert.True(PlayerProgress.HasCreepPageBeenViewed("Ant"));
			game.Run("click AlmanacCloseButton", "frames 1");

			// the coming night's creeps; all the nights' creeps, a row each (a label and the ants)
			Assert.True(ui.m_spawnPreviewPanel.GetVisibleInHierarchy());
			game.Run("click AllWavesButton", "frames 1");
			Assert.True(ui.m_allWavesPanel.GetVisibleInHierarchy());
			string night = GameStrings.String("UI/AllWavesPanel/Night");
			UILabel[] labels = ui.m_allWavesPanel.m_wavesControl.GetComponentsInChildren<UILabel>(false);
			Assert.Equal(new[] { night + "1", night + "2" }, Array.FindAll(labels, l => l.GetText().StartsWith(night)).Select(l => l.GetText()).ToArray());
			SpawnPreviewWave[] waves = ui.m_allWavesPanel.m_wavesControl.GetComponentsInChildren<SpawnPreviewWave>(false);
			Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(waves, w => w.m_count));
			game.Run("click AllWavesButton", "frames 1");
			Assert.False(ui.m_allWavesPanel.GetVisibleInHierarchy());

			// Restart from the settings: the same level again, neither panel a second time (unlock shown, creep page viewed)
			game.Run("click m_settingsButton", "frames 1", "click m_settingsPanel.m_restartLevelButton", "frames 60");
			Assert.Equal("Level07", SceneManager.GetActiveScene().name);
			Assert.False(ui.m_settingsPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_newThingUnlockedPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_newCreepPanel.GetVisibleInHierarchy());
			Assert.False(GameSystem.Get().GetPaused());
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
