using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Through the start: the tutorial level from a fresh progress, its steps, pause and click-to-continue; the levels' hints until won.
[Collection("Engine")]
public class TutorialTests
{
	static TutorialPanel Panel()
	{
		return UISystem.Get().m_tutorialPanel;
	}

	/// <summary>
	/// Null means the panel is hidden, so every Assert.Null(Shown()) below checks that the tutorial
	/// panel is not on screen.
	/// </summary>
	static string Shown()
	{
		return Panel().GetVisibleInHierarchy() ? Panel().m_tutorialTextLabel.GetText() : null;
	}

	/// <summary>
	/// Reads the private m_flashing field through reflection. If that field is renamed, GetField
	/// returns null and this throws instead of failing an assertion.
	/// </summary>
	static bool Flashing(BuildingButton button)
	{
		return (bool)typeof(BuildingButton).GetField("m_flashing", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);
	}

	/// <summary>
	/// Checks the condition before each batch of 10 frames, so the limit rounds up to whole
	/// batches: 60 allows 6 batches (60 frames), 65 allows 7 (70 frames). A condition can be met up
	/// to 9 frames before the loop sees it.
	/// </summary>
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

	/// <summary>
	/// Invariant culture keeps the decimal point a dot whatever the machine's locale, so 3.5f
	/// becomes "3.5" and never "3,5", which the input line parser would read differently.
	/// </summary>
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
			game.Run("frames 300", "click m_playButton", "frames 120");
			Assert.Equal("Tutorial02", SceneManager.GetActiveScene().name);
			Assert.True(Level.Get().m_tutorialLevel);
			UISystem ui = UISystem.Get();
			Assert.False(ui.m_readyDefendButton.GetVisibleInHierarchy());

			// the welcome waits for a click, which counts only once "click to continue" has shown
			RunUntil(game, () => Shown() != null, 60);
			Assert.Equal(GameStrings.String("Tutorial02/Step0"), Shown());
			// Waits until click-to-continue is ready, since an earlier click is ignored (checked
			// at step 1 below).
			game.Run("frames 70");
			game.Run(s_clickField);
			Assert.Equal(GameStrings.String("Tutorial02/Step1"), Shown());
			// This click comes right after step 1 shows, before its click-to-continue is ready, so
			// the step must stay the same.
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
			// Step 4 appears a couple of frames after the cake is placed, not on the click's own
			// frame.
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
		// The trailing 60 frames stand in for the up-to-60-frame wait for the welcome in the test
		// above.
		game.Run("frames 90", "click m_playButton", "frames 120", "frames 60");
		game.Run("frames 70");
		game.Run(s_clickField);
		game.Run("frames 70");
		game.Run(s_clickField);
		game.Run("key PlaceCake", "frames 5");
		game.Run(At(9f, 3f));
		// 72 = the 2 frames after placing plus the 70-frame wait before the next click in the test
		// above.
		game.Run("frames 72");
		game.Run(s_clickField);
		game.Run("frames 70");
		game.Run(s_clickField);
		Assert.Equal(GameStrings.String("Tutorial02/Step6"), Shown());
	}

	// The shown step's click-to-continue, once it is ready; then the step that follows.
	static string Continue(GameRun game)
	{
		// Up to 70 frames, the same wait the fixed "frames 70" lines give before a click. If the
		// shown step has no click-to-continue, this assertion fails.
		RunUntil(game, () => Panel().m_clickToContinueReady, 70);
		game.Run(s_clickField);
		return Shown();
	}

	static string Step(int step)
	{
		return GameStrings.String("Tutorial02/Step" + step);
	}

	[Fact]
	public void TheTutorialGoesOnFromItsTowerThroughTwoNightsToTheWin()
	{
		using (GameRun game = new GameRun(RunMode.standalone, false))
		{
			PlayToStep6(game);
			GameSystem gs = GameSystem.Get();
			UISystem ui = UISystem.Get();
			// Find returns null if no Strawberry tower exists, and the next line would then throw
			// rather than fail.
			StructureUnit tower = UnitSystem.Get().m_activeStructureUnits.Find(u => u.m_id == "Strawberry");
			Assert.Equal(new GridCoords(5, 3), tower.m_gridPosition);

			// the tower's range shows when the mouse points at it (by day it is then selected)
			game.Run("frames 110");
			Assert.Equal(Step(6), Shown());
			Assert.False(tower.m_towerComponent.RangeIndicatorVisible());
			// Step 7 is never seen: pointing at the tower moves the panel straight from step 6 to
			// step 8.
			game.Run("mouse 5.5 3.5", "frames 4");
			Assert.True(tower.m_towerComponent.RangeIndicatorVisible());
			Assert.Equal(Step(8), Shown());
			Assert.Equal(Step(9), Continue(game));
			Assert.Equal(Step(10), Continue(game));

			// three walls beside the tower's own, one at a time from the flashing wall button
			BuildingButton wallButton = ui.m_buildingPanel.m_buildingButtons[0];
			Assert.True(Flashing(wallButton));
			foreach (int y in new[] { 1, 2, 5 })
			{
				// The wall button has to be clicked again for each wall; one click places a single
				// wall.
				game.Run("click BuildingButton1", "frames 2");
				Assert.Equal(Step(11), Shown());
				game.Run(At(3.5f, y + 0.5f));
			}
			// 4 = the three walls placed here plus the one that came with the tower.
			Assert.Equal(4, UnitSystem.Get().StructureCount(UnitSystem.Get().m_wallUnit));
			Assert.Equal(Step(12), Shown());
			Assert.False(Flashing(wallButton));
			Assert.Equal(Step(13), Continue(game));
			// The Ready button stays hidden through step 13 and only appears with step 15.
			Assert.False(ui.m_readyDefendButton.GetVisibleInHierarchy());
			Assert.Equal(Step(15), Continue(game));
			Assert.True(ui.m_readyDefendButton.GetVisibleInHierarchy());

			// the night: the panel hides; 7.75 s on the game stops in the tutorial pause until the tower's ability is used (the tower,
			// then the point its bomb lands on)
			game.Run("click m_readyDefendButton", "frames 5");
			Assert.False(gs.m_isDay);
			Assert.Null(Shown());
			RunUntil(game, () => Shown() != null, 500);
			Assert.Equal(Step(19), Shown());
			Assert.True(gs.m_specialTutorialPause);
			// The loop counter is kept so the test can show that time does not advance while
			// paused, even after a click on the field.
			int pausedLoop = gs.m_gameLoop;
			game.Run(s_clickField);
			game.Run("frames 60");
			Assert.Equal(pausedLoop, gs.m_gameLoop);
			Assert.Equal(Step(19), Shown());
			// Order matters: first the tower, to use its ability, then the square where the bomb
			// lands.
			game.Run(At(5.5f, 3.5f));
			game.Run(At(3.5f, 3.5f));
			Assert.False(gs.m_specialTutorialPause);
			Assert.Null(Shown());
			RunUntil(game, () => tower.m_abil.m_useCount == 1, 30);
			// Single throws unless night 1 has exactly one usage record.
			Assert.Equal(1, DataCollection.Get().abilityUsageData.Single(night => night.night == 1).strawberryFired);

			// 3.2 s on, the spice explanation; the game stops again a second before the next creep comes, until the last click
			RunUntil(game, () => Shown() != null, 250);
			Assert.Equal(Step(22), Shown());
			RunUntil(game, () => gs.m_specialTutorialPause, 120);
			pausedLoop = gs.m_gameLoop;
			Assert.Equal(Step(23), Continue(game));
			Assert.Equal(Step(24), Continue(game));
			Assert.Equal(pausedLoop, gs.m_gameLoop);
			Assert.True(gs.m_specialTutorialPause);
			// Null here means the last click closed the panel rather than showing another step.
			Assert.Null(Continue(game));
			Assert.False(gs.m_specialTutorialPause);

			// day 2: the coming night's creeps, Ready disabled until a second strawberry tower is built from its flashing button
			RunUntil(game, () => gs.m_isDay, 900);
			Assert.Equal(2, gs.m_currentDay);
			Assert.Equal(Step(26), Shown());
			Assert.False(ui.m_readyDefendButton.m_buttonComponent.interactable);
			Assert.Equal(Step(27), Continue(game));
			Assert.Equal(Step(28), Continue(game));
			BuildingButton towerButton = ui.m_buildingPanel.m_buildingButtons[1];
			Assert.True(Flashing(towerButton));
			game.Run("click BuildingButton2", "frames 1");
			game.Run(At(3.5f, 5.5f));
			// 2 = the first tower plus the one just built.
			Assert.Equal(2, UnitSystem.Get().StructureCount(tower));
			Assert.Equal(Step(29), Shown());
			Assert.False(Flashing(towerButton));
			Assert.True(ui.m_readyDefendButton.m_buttonComponent.interactable);

			// night 2: 9 s on, with workers free, the ability again; then the last creep and the tutorial is won
			game.Run("click m_readyDefendButton", "frames 5");
			Assert.Null(Shown());
			RunUntil(game, () => Shown() != null, 600);
			Assert.Equal(Step(32), Shown());
			game.Run(At(5.5f, 3.5f));
			game.Run(At(3.5f, 3.5f));
			Assert.Null(Shown());
			RunUntil(game, () => tower.m_abil.m_useCount == 2, 30);
			RunUntil(game, () => ui.m_victoryDefeatPanel.GetVisibleInHierarchy(), 900);
			// Winning the tutorial level is what records it as completed; the World Map button
			// stays hidden because Continue leads there.
			Assert.Equal(1, PlayerProgress.GetTutorialLevelsCompleted());
			Assert.True(ui.m_victoryDefeatPanel.m_continueButton.GetVisibleInHierarchy());
			Assert.False(ui.m_victoryDefeatPanel.m_worldMapButton.GetVisibleInHierarchy());
			Assert.Null(PlayerLoop.LastException);

			// Continue: the tutorials done, the world map
			game.Run("click m_victoryDefeatPanel.m_continueButton", "frames 60");
			Assert.Equal(gs.m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
			// the almanac opens on the tower the tutorial brought
			game.Run("click m_almanacButton", "frames 2");
			Assert.Equal(GameStrings.String("Almanac/Strawberry/Name"), ui.m_almanacPanel.m_towerNameLabel.GetText());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// From the world map, a level's node and its popup's Play button.
	static void PlayLevel(GameRun game, string id)
	{
		// The node has to be unlocked before it can be clicked; otherwise the click would not open
		// its popup.
		game.Unlock(id);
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
			// After 300 frames the flash has not started yet; the next wait gives it up to 200
			// more.
			Assert.False(Flashing(cake));
			RunUntil(game, () => Flashing(cake), 200);
			// The flash is counted in the player's progress the first time it happens.
			Assert.Equal(1, PlayerProgress.PlaceCakeHintCount());
			Assert.Null(Shown());
			RunUntil(game, () => Shown() != null, 450);
			Assert.Equal(GameStrings.String("Tutorial/CakeHint"), Shown());
			// Picking up the cake stops the flash and hides the hint on the same frame.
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
	static bool UnitFlashing(Unit unit)
	{
		return (bool)typeof(Unit).GetField("m_flashing", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(unit);
	}

	/// <summary>
	/// Only living structures count, so a destroyed one on the square is skipped. Returns null if
	/// nothing is there.
	/// </summary>
	static StructureUnit StructureAt(int x, int y)
	{
		return UnitSystem.Get().m_activeStructureUnits.Find(u => u.m_isAlive && u.m_gridPosition == new GridCoords(x, y));
	}

	// The radial menu's command of the structure on the square (x, y): a worker sent to harvest or chop it.
	static readonly Func<int, int, string[]> s_interact = (x, y) => new[] { "mouse " + (x + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + (y + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture), "frames 1", "click m_commandButtonCenter", "frames 2" };

	// Level01 and Level05Demo: the wheat hint until a worker harvests; Level08: the chopping hint until clicked or a worker has chopped;
	// Level06: the rocks on the path flash while a placement is shown; a won level's script shows nothing.
	[Fact]
	public void TheLevelsHintsShowUntilTheirActionIsDoneAndNotOnceTheLevelIsWon()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_playButton", "frames 120");

			// Level01: once the cake is down, the wheat hint and its arrow; gone when a worker harvests the wheat
			PlayLevel(game, "Level01");
			Level01 level01 = Level.Get().GetComponent<Level01>();
			game.Run("key PlaceCake", "frames 1");
			game.Run(At(9f, 3f));
			game.Run("frames 2");
			Assert.Equal(GameStrings.String("Level01/Step3"), Shown());
			Assert.True(level01.m_wheatArrow.activeSelf);
			game.Run(s_interact(6, 6));
			Assert.Equal(WorkerJob.harvest, StructureAt(6, 6).m_workerAssigned.m_job);
			game.Run("frames 2");
			Assert.Null(Shown());
			Assert.False(level01.m_wheatArrow.activeSelf);

			// Level05Demo: the same hint, from the second day
			game.Run(s_returnToMap);
			PlayLevel(game, "Level05Demo");
			game.Run("key PlaceCake", "frames 1");
			game.Run(At(9f, 3f));
			game.Run("frames 30");
			Assert.Null(Shown());
			// The speed toggle shortens the night so the next day arrives within the 3000-frame
			// limit.
			game.Run("click m_readyDefendButton", "frames 1", "click m_speedToggleButton", "frames 1");
			RunUntil(game, () => GameSystem.Get().m_isDay, 3000);
			game.Run("frames 2");
			Assert.Equal(GameStrings.String("Level01/Step3"), Shown());
			game.Run(s_interact(6, 6));
			game.Run("frames 2");
			Assert.Null(Shown());

			// Level08: the chopping hint, gone once a worker chops the rock
			game.Run(s_returnToMap);
			PlayLevel(game, "Level08");
			game.Run("key PlaceCake", "frames 1");
			game.Run(At(9f, 3f));
			game.Run("frames 2");
			Assert.Equal(GameStrings.String("Level08/Step1"), Shown());
			game.Run(s_interact(6, 1));
			Assert.Equal(WorkerJob.chop, StructureAt(6, 1).m_workerAssigned.m_job);
			game.Run("frames 2");
			Assert.Null(Shown());

			// played anew, not won: the player has chopped, no hint
			game.Run(s_returnToMap);
			// With resume cleared the level starts anew; the chop recorded earlier in progress is
			// what keeps the hint from showing.
			PlayerProgress.SetResumeActiveForLevel("Level08", false);
			PlayLevel(game, "Level08");
			game.Run("key PlaceCake", "frames 1");
			game.Run(At(9f, 3f));
			game.Run("frames 30");
			Assert.Null(Shown());

			// Level06: while the cake is being placed, the rock on the creeps' path flashes, the other not; placed, neither
			game.Run(s_returnToMap);
			PlayLevel(game, "Level06");
			StructureUnit onPath = StructureAt(2, 3);
			StructureUnit offPath = StructureAt(2, 6);
			// The mouse is held over the field before the click so the placement preview is
			// showing when the rocks are checked.
			game.Run("key PlaceCake", "frames 1", "mouse 9 3", "frames 1");
			Assert.True(UnitFlashing(onPath));
			Assert.False(UnitFlashing(offPath));
			// Clicking at the same point that was previewed places the cake there.
			game.Run("clickworld 9 3", "frames 1");
			Assert.NotNull(UnitSystem.Get().m_cakeUnit);
			Assert.False(UnitFlashing(onPath));

			// won: Level01's hint no more
			game.Run(s_returnToMap);
			PlayerProgress.SaveLevelProgress("Level01", GameConstants.C_MAX_VIC_LEVEL, 4, 4, 0);
			PlayerProgress.SetResumeActiveForLevel("Level01", false);
			PlayLevel(game, "Level01");
			game.Run("key PlaceCake", "frames 1");
			game.Run(At(9f, 3f));
			game.Run("frames 30");
			Assert.Null(Shown());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	/// <summary>
	/// Static initializers all run before any test method, so this field can be declared after the
	/// methods that use it.
	/// </summary>
	static readonly string[] s_returnToMap = { "click m_settingsButton", "frames 1", "click m_settingsPanel.m_returnToMapButton", "frames 120" };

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
			Assert.Equal(GameStrings.String("Almanac/Cleaver/Name"), ui.m_newThingUnlockedPanel.m_unlockNameLabel.GetText());
			Assert.StartsWith(GameStrings.String("UI/NewThingUnlockedPanel/Ability"), ui.m_newThingUnlockedPanel.m_unlockAbilityDescriptionLabel.GetText());

			// the unlocked tower's page, then Continue
			game.Run("click m_newThingUnlockedPanel.m_unlockButton", "frames 1");
			Assert.True(ui.m_almanacPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_almanacPanel.m_towerPanel.GetVisibleInHierarchy());
			Assert.Equal(GameStrings.String("Almanac/Cleaver/Name"), ui.m_almanacPanel.m_towerNameLabel.GetText());
			// Both buttons are clicked in a single run with no frames between them.
			game.Run("click AlmanacCloseButton", "click UnlockContinueButton", "frames 1");
			Assert.False(ui.m_newThingUnlockedPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_almanacPanel.GetVisibleInHierarchy());

			// the new creep's page: viewed once the panel is clicked
			Assert.False(PlayerProgress.HasCreepPageBeenViewed("Ant"));
			game.Run("click m_newCreepPanel", "frames 1");
			Assert.False(ui.m_newCreepPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_almanacPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_almanacPanel.m_towerPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_almanacPanel.m_towerNameLabel.GetVisibleInHierarchy());
			Assert.True(PlayerProgress.HasCreepPageBeenViewed("Ant"));
			game.Run("click AlmanacCloseButton", "frames 1");

			// the coming night's creeps; all the nights' creeps, a row each (a label and the ants)
			Assert.True(ui.m_spawnPreviewPanel.GetVisibleInHierarchy());
			game.Run("click AllWavesButton", "frames 1");
			Assert.True(ui.m_allWavesPanel.GetVisibleInHierarchy());
			string night = GameStrings.String("UI/AllWavesPanel/Night");
			UILabel[] labels = ui.m_allWavesPanel.m_wavesControl.GetComponentsInChildren<UILabel>(false);
			// Only labels beginning with the night text are compared, in hierarchy order: one row
			// per night.
			Assert.Equal(new[] { night + "1", night + "2" }, Array.FindAll(labels, l => l.GetText().StartsWith(night)).Select(l => l.GetText()).ToArray());
			SpawnPreviewWave[] waves = ui.m_allWavesPanel.m_wavesControl.GetComponentsInChildren<SpawnPreviewWave>(false);
			// 1 ant on night 1 and 2 on night 2, in row order.
			Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(waves, w => w.m_count));
			game.Run("click AllWavesButton", "frames 1");
			Assert.False(ui.m_allWavesPanel.GetVisibleInHierarchy());

			// Restart from the settings: the same level again, neither panel a second time (unlock shown, creep page viewed)
			game.Run("click m_settingsButton", "frames 1", "click m_settingsPanel.m_restartLevelButton", "frames 60");
			Assert.Equal("Level07", SceneManager.GetActiveScene().name);
			Assert.False(ui.m_settingsPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_newThingUnlockedPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_newCreepPanel.GetVisibleInHierarchy());
			// After the restart the game is not paused, even though the settings panel was open.
			Assert.False(GameSystem.Get().GetPaused());
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
