using System;
using System.IO;
using System.Linq;
using ProtoClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The developer tools (GameSystem.m_debuggingEnabled) through the start's input lines: debug panel, overlays and keys,
// level list, wave editor, balance tests. The tools write relative to the working folder: each test runs in a folder made for it.
[Collection("Engine")]
public class DevToolsTests
{
	const string C_LEVEL = "Level02";

	// A run of the game from its own working folder (the game's folder, where its tools write).
	class DevRun : IDisposable
	{
		public readonly GameRun m_game;
		/// <summary>
		/// Each run gets its own empty folder, so files the tools wrote in one test are never seen
		/// by another.
		/// </summary>
		public readonly string m_workDir = Path.Combine(Path.GetTempPath(), "devtools-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A field initializer runs before the constructor body, so this holds the folder from
		/// before the change to m_workDir.
		/// </summary>
		readonly string m_previousDir = Directory.GetCurrentDirectory();

		public DevRun(RunMode runMode = RunMode.standalone)
		{
			Directory.CreateDirectory(m_workDir);
			// Set before the game is made, so everything it writes by relative path lands in
			// m_workDir.
			Directory.SetCurrentDirectory(m_workDir);
			m_game = new GameRun(runMode);
		}

		public void Run(params string[] lines)
		{
			m_game.Run(lines);
		}

		public string File(string path)
		{
			return Path.Combine(m_workDir, path);
		}

		public void Dispose()
		{
			m_game.Dispose();
			// The old folder is restored before the delete, so m_workDir is no longer the working
			// folder when it is removed together with everything the tools wrote in it.
			Directory.SetCurrentDirectory(m_previousDir);
			Directory.Delete(m_workDir, true);
		}
	}

	// From the splash screen to Level02 by its world map node and the popup's Play button.
	static DevRun StartLevel(RunMode runMode = RunMode.standalone)
	{
		DevRun run = new DevRun(runMode);
		run.Run("frames 90", "click m_playButton", "frames 120", "click " + C_LEVEL, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
		return run;
	}

	static string[] PlaceCake(int x, int y)
	{
		// Aims one unit up and right of (x, y): PlaceCake(3, 2) points and clicks at world 4 3.
		return new[] { "key PlaceCake", "mouse " + (x + 1) + " " + (y + 1), "clickworld " + (x + 1) + " " + (y + 1), "frames 1" };
	}

	static string[] Build(int button, int x, int y)
	{
		// The centre of cell (x, y): Build(1, 3, 4) clicks at 3.5 4.5.
		string at = x + ".5 " + y + ".5";
		return new[] { "click BuildingButton" + button, "mouse " + at, "clickworld " + at, "frames 1" };
	}

	[Fact]
	public void DebugPanelSetsCheatsCompletesAndResetsProgressAndSavesUnderATypedName()
	{
		using (DevRun run = new DevRun())
		{
			// The debug panel is opened on the world map, with no level loaded, so the level list
			// shows with it.
			run.Run("frames 90", "click m_playButton", "frames 120", "key DebugMenu", "frames 1");
			UISystem ui = UISystem.Get();
			Assert.True(ui.m_debugPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_levelSelectList.GetVisibleInHierarchy());

			// the cheat checkboxes set the game's debug settings
			run.Run("set m_debugPanel.m_unlimitedResourcesCheckbox true", "set DebugCakeInvulnerableCheckbox true", "set DebugFreeAbilsCheckbox true");
			DebugSettings settings = GameSystem.Get().m_debugSettings;
			Assert.True(settings.m_unlimitedResources && settings.m_cakeInvulnerable && settings.m_freeAbils);
			run.Run("set m_debugPanel.m_unlimitedResourcesCheckbox false");
			Assert.False(settings.m_unlimitedResources);

			// progress of the selected node, of all levels, and its reset; the tutorials reset and finished
			run.Run("click " + C_LEVEL, "frames 2", "click DebugCompleteSelectedLevelButton");
			Assert.Equal(1, PlayerProgress.GetVictoryLevelForLevel(C_LEVEL));
			run.Run("click DebugCompleteAllLevelsButton");
			Assert.Equal(GameConstants.C_MAX_VIC_LEVEL, PlayerProgress.GetVictoryLevelForLevel(C_LEVEL));
			Assert.Equal(GameConstants.C_MAX_VIC_LEVEL, PlayerProgress.GetVictoryLevelForLevel("Level01"));
			run.Run("click DebugResetProgressButton");
			Assert.Equal(0, PlayerProgress.GetVictoryLevelForLevel(C_LEVEL));
			run.Run("click DebugResetTutorialButton");
			Assert.Equal(0, PlayerProgress.GetTutorialLevelsCompleted());
			run.Run("click DebugFinishTutorialButton");
			Assert.NotEqual(0, PlayerProgress.GetTutorialLevelsCompleted());
			run.Run("click DebugCloseButton");
			Assert.False(ui.m_debugPanel.GetVisibleInHierarchy());

			// in the level: no victory before the cake is placed
			run.Run("click " + C_LEVEL, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60", "key DebugMenu", "click DebugVictoryButton", "frames 30");
			Assert.False(ui.m_victoryDefeatPanel.GetVisibleInHierarchy());
			Assert.True(GameSystem.Get().m_levelLoaded);

			// saves under the typed name, else under the game's default name
			run.Run(PlaceCake(3, 2));
			// Saves go under the game's data folder, not the working folder.
			string saves = Path.Combine(run.m_game.m_dataDir, GameConstants.C_SAVE_DIR);
			run.Run("click DebugSaveButton");
			// With no name typed there is exactly one file, named with " - Level02 - " inside the
			// game's default name.
			string[] files = Directory.GetFiles(saves).Select(Path.GetFileName).ToArray();
			Assert.Single(files);
			Assert.Contains(" - " + C_LEVEL + " - ", files[0]);
			run.Run("set m_debugPanel.m_saveNameEditBox mine", "click DebugSaveButton");
			Assert.True(System.IO.File.Exists(Path.Combine(saves, "mine")));
			SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(saves, "mine");
			Assert.Equal(C_LEVEL, save.m_levelName);

			// defeat forced: the level is over, lost (Restart offered, the game held)
			run.Run("click DebugDefeatButton", "frames 240");
			Assert.True(ui.m_victoryDefeatPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_victoryDefeatPanel.m_restartLevelButton.GetVisibleInHierarchy());
			Assert.True(GameSystem.Get().GetPaused());
		}
	}

	[Fact]
	public void OverlaysShowFpsAndGameLoopThePauseKeyStopsAndTheStepKeyRunsOneLoopScreenshotsAreWritten()
	{
		// Normal run mode: the preview screenshot below is written only here, and the standalone
		// run at the end shows no file.
		using (DevRun run = StartLevel(RunMode.normal))
		{
			UISystem ui = UISystem.Get();
			GameSystem game = GameSystem.Get();
			run.Run(PlaceCake(3, 2));
			run.Run("click m_readyDefendButton", "key ToggleFPSCounter", "frames 60");
			Assert.True(ui.m_debugOverlaysPanel.GetVisibleInHierarchy());
			Assert.Equal("60", ui.m_debugOverlaysPanel.m_fpsLabel.GetText());
			Assert.Equal(game.m_gameLoop.ToString(), ui.m_debugOverlaysPanel.m_gameLoopLabel.GetText());

			// paused: the game loop stands; a step runs one loop and pauses again
			run.Run("key Pause", "frames 1");
			int loop = game.m_gameLoop;
			run.Run("frames 30");
			Assert.True(game.GetPaused());
			Assert.True(ui.m_pausedLabel.GetVisibleInHierarchy());
			Assert.Equal(loop, game.m_gameLoop);
			// DebugStep advances exactly one loop, and the game stays paused after it.
			run.Run("key DebugStep", "frames 30");
			Assert.Equal(loop + 1, game.m_gameLoop);
			Assert.True(game.GetPaused());
			run.Run("key Pause", "frames 30");
			Assert.False(game.GetPaused());
			Assert.True(game.m_gameLoop > loop + 1);

			// the debug overlays checkbox (its key) shows the spawn points' path lengths
			run.Run("key ToggleDebugOverlays");
			Assert.True(game.m_debugSettings.m_debugOverlaysEnabled);

			// the level preview and the test screenshot (when the scene enables it): blank PNG files in the game's folders
			Directory.CreateDirectory(run.File(GameConstants.C_LEVEL_PREVIEW_PATH));
			Directory.CreateDirectory(run.File(GameConstants.C_TEST_SCREENSHOT_PATH));
			run.Run("key TestScreenshot", "key PreviewScreenshot", "frames 2");
			byte[] png = System.IO.File.ReadAllBytes(run.File(GameConstants.C_LEVEL_PREVIEW_PATH + C_LEVEL + "Preview.png"));
			// The first four bytes of the PNG signature.
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
			// While m_testScreenshotEnabled is false, TestScreenshot writes nothing.
			Assert.Empty(Directory.GetFiles(run.File(GameConstants.C_TEST_SCREENSHOT_PATH)));
			game.m_testScreenshotEnabled = true;
			run.Run("key TestScreenshot", "frames 2");
			Assert.Single(Directory.GetFiles(run.File(GameConstants.C_TEST_SCREENSHOT_PATH), "*.png"));

			// the UI toggle hides the HUD
			run.Run("key ToggleUI", "frames 1");
			Assert.False(ui.m_visible);
		}

		// not in a released build's run mode
		using (DevRun run = StartLevel())
		{
			// Made first, as above, so the empty folder shows that the key is off in this run
			// mode.
			Directory.CreateDirectory(run.File(GameConstants.C_LEVEL_PREVIEW_PATH));
			run.Run("key PreviewScreenshot", "frames 2");
			Assert.Empty(Directory.GetFiles(run.File(GameConstants.C_LEVEL_PREVIEW_PATH)));
		}
	}

	[Fact]
	public void LevelListJumpsToTheBalanceTestLevelWhoseScriptSetsTheCheatsUntilItIsLeft()
	{
		using (DevRun run = StartLevel())
		{
			DebugSettings settings = GameSystem.Get().m_debugSettings;
			// Clicking the level's name in the debug panel's list loads that scene; 90 frames let
			// it load.
			run.Run("key DebugMenu", "click BalanceTest", "frames 90");
			Assert.Equal("BalanceTest", SceneManager.GetActiveScene().name);
			Assert.True(GameSystem.Get().m_levelLoaded);
			Assert.True(settings.m_unlimitedResources && settings.m_cakeInvulnerable && settings.m_debugOverlaysEnabled);
			Assert.Equal("BalanceTest", UISystem.Get().m_levelSelectList.m_currentLevelLabel.GetText());

			// Leaving by choosing another level clears all three cheats the BalanceTest script
			// set.
			run.Run("click " + C_LEVEL, "frames 90");
			Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
			Assert.False(settings.m_unlimitedResources || settings.m_cakeInvulnerable || settings.m_debugOverlaysEnabled);
		}
	}

	[Fact]
	public void WaveEditorWritesTheEditedWavesToTheSpawnDataFileThatSpawnDataReadsBack()
	{
		using (DevRun run = StartLevel())
		{
			UISystem ui = UISystem.Get();
			// a wave count confirmed before a spawn point is chosen is ignored
			run.Run("key ToggleEditorMode", "frames 1", "set m_waveEditorPanel.m_waveCountEdit 3", "click West", "frames 1");
			Assert.Null(PlayerLoop.LastException);
			Assert.True(ui.m_waveEditorPanel.GetVisibleInHierarchy());
			Assert.Equal("West", ui.m_waveEditorPanel.m_spawnPointsList.m_selectedPointLabel.GetText());
			Assert.Equal("1", ui.m_waveEditorPanel.m_waveCountEdit.GetText());

			// the first night's wave: no swarm pattern, then one; count, delays (the pattern's spawn delay comes with it, then edited)
			run.Run("set m_swarmPatternDropdown 0", "set m_swarmPatternDropdown 1", "set m_countEditBox 5", "set m_spawnDelayEditBox 0.25", "set m_waveDelayEditBox 2.5", "frames 1");
			// a second night shown by the slider: two waves, then three (a new empty wave)
			run.Run("set m_waveEditorPanel.m_nightSlider 2", "frames 1");
			// Night 2 already has two waves, so the count reads 2.
			Assert.Equal("2", ui.m_waveEditorPanel.m_nightEdit.GetText());
			Assert.Equal("2", ui.m_waveEditorPanel.m_waveCountEdit.GetText());
			// Raising the count to 3 adds an empty wave: pattern "", count 0.
			run.Run("set m_waveEditorPanel.m_waveCountEdit 3", "frames 1");

			// closed: the level's spawn point has the edited waves, and the file is written
			run.Run("key ToggleEditorMode", "frames 1");
			Assert.False(ui.m_waveEditorPanel.GetVisibleInHierarchy());
			// The waves reach the level's spawn point only when the editor closes.
			Assert.Equal(5, Level.Get().m_spawnPoints[0].m_spawnNights[0].m_waves[0].m_count);
			// A relative path: the spawn data file lands in the working folder.
			string file = run.File(GameConstants.C_SPAWN_DATA_DIR + C_LEVEL + GameConstants.C_SPAWN_DATA_EXT);
			SpawnData data = new SpawnData(new TextAsset(System.IO.File.ReadAllText(file)));
			Assert.Single(data.spawnPoints);
			Assert.Equal("West", data.spawnPoints[0].name);
			SpawnWave wave = data.spawnPoints[0].spawnNights[0].m_waves.Single();
			Assert.Equal(5, wave.m_count);
			Assert.Equal(4, wave.m_spawnDelayLoops); // 0.25 s of 16 loops a second
			// 2.5 s at 16 loops a second is 40 loops.
			Assert.Equal(40, wave.m_waveDelayLoops);
			// Dropdown index 1 from the wave set up above.
			Assert.Equal(UnitSystem.Get().SwarmPatternList()[1], wave.m_swarmPattern);
			SpawnNight night2 = data.spawnPoints[0].spawnNights[1];
			Assert.Equal(new[] { "Ant1", "Ant2", "" }, night2.m_waves.Select(w => w.m_swarmPattern).ToArray());
			Assert.Equal(new[] { 2, 1, 0 }, night2.m_waves.Select(w => w.m_count).ToArray());
			// 8 loops at 16 a second is 0.5 s.
			Assert.Equal(8, night2.m_waves[1].m_spawnDelayLoops);

			// a first night left with no wave: it starts, nothing comes, and the second day follows
			run.Run("key ToggleEditorMode", "frames 1", "click West", "set m_waveEditorPanel.m_nightSlider 1", "set m_waveEditorPanel.m_waveCountEdit 0", "key ToggleEditorMode", "frames 1");
			Assert.Empty(Level.Get().m_spawnPoints[0].m_spawnNights[0].m_waves);
			run.Run(PlaceCake(8, 2));
			run.Run("click m_readyDefendButton", "frames 120");
			Assert.Null(PlayerLoop.LastException);
			// An empty night ends within 120 frames, and the second day begins.
			Assert.Equal(2, GameSystem.Get().m_currentDay);
		}
	}

	[Fact]
	public void ABalanceTestSavedInTheLevelAndPickedFromTheListRunsAtTheTestSpeedAndWritesItsResultsThenAllTestsRun()
	{
		using (DevRun run = new DevRun())
		{
			// The second DebugMenu closes the panel after the jump to BalanceTest.
			run.Run("frames 90", "click m_playButton", "frames 120", "key DebugMenu", "click BalanceTest", "frames 90", "key DebugMenu");
			Assert.Equal("BalanceTest", SceneManager.GetActiveScene().name);
			run.Run(PlaceCake(7, 3));
			// Each cell gets button 1 and then button 2, as WinLevel builds a tower on a wall.
			run.Run(Build(1, 3, 4));
			run.Run(Build(2, 3, 4));
			run.Run(Build(1, 3, 2));
			run.Run(Build(2, 3, 2));

			// Run Selected with no test chosen does nothing; two tests saved from the panel; a click on the first in the list selects it
			BalanceTestEditorPanel panel = UISystem.Get().m_balanceTestEditorPanel;
			// With no test chosen, Run Selected leaves m_runningBalanceTest false.
			run.Run("key ToggleBalanceTestPanel", "click BalanceRunSelectedButton", "frames 60");
			Assert.False(GameSystem.Get().m_runningBalanceTest);
			run.Run("set m_balanceTestEditorPanel.m_newTestNameEditBox towers", "click BalanceSaveTestAsNewButton");
			run.Run("set m_balanceTestEditorPanel.m_newTestNameEditBox other", "click BalanceSaveTestAsNewButton");
			// Saving as new selects the test just saved.
			Assert.Equal("other", panel.m_testNameLabel.GetText());
			run.Run("click towers");
			Assert.Equal("towers", panel.m_testNameLabel.GetText());
			Assert.Equal("Night 1 (no abil data)", panel.m_nightIndicatorLabel.GetText());
			run.Run("click other", "click BalanceDeleteTestButton");
			// The delete removes the selected test, "other".
			Assert.Equal(new[] { "towers" }, panel.GetTestList().ToArray());
			run.Run("click towers");

			// the selected test: its state loaded in the BalanceTest level, the night run at the test speed until day
			// (its walls and towers as if they cost no worker, as a structure's data may say)
			UnitSystem.Get().m_wallUnit.m_buildCost = new Resources(0, 1);
			UnityPlayer.Units.Prefab<StructureUnit>("Strawberry").m_buildCost = new Resources(0, 5);
			run.Run("click BalanceRunSelectedButton", "frames 90");
			Assert.True(GameSystem.Get().m_runningBalanceTest);
			// At most 200 × 10 = 2000 frames.
			for (int i = 0; i < 200 && GameSystem.Get().m_runningBalanceTest; i++)
			{
				if (!GameSystem.Get().m_isDay)
				{
					// The 2× test speed holds only at night.
					Assert.Equal(2f, Time.timeScale);
				}
				run.Run("frames 10");
			}
			Assert.False(GameSystem.Get().m_runningBalanceTest);
			// Time scale is back to normal once the test ends.
			Assert.Equal(1f, Time.timeScale);
			// The results file in the working folder, with "1" between the name and the extension.
			string[] results = System.IO.File.ReadAllLines(run.File(GameConstants.C_BALANCE_TEST_OUTPUT_FILE + "1" + GameConstants.C_BALANCE_TEST_OUTPUT_EXT));
			Assert.Equal("Normal Damage", results[0]);
			Assert.Equal("Test Name,Ant1", results[1]);
			Assert.StartsWith("towers,", results[2]);
			// The second column for the test's row is a positive number.
			Assert.True(int.Parse(results[2].Split(',')[1]) > 0);

			// the results are written beside the tests' folder, not listed as a test: all the tests run through
			Assert.Equal(new[] { "towers" }, panel.GetTestList().ToArray());
			run.Run("click BalanceRunTestsButton", "frames 90");
			// At most 400 × 10 = 4000 frames for all the tests together.
			for (int i = 0; i < 400 && GameSystem.Get().m_runningBalanceTest; i++)
			{
				run.Run("frames 10");
			}
			Assert.False(GameSystem.Get().m_runningBalanceTest);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void AForcedVictoryOpensEndlessModeWhoseWavesAreLoggedToTheFileWhenTheSceneAsksIt()
	{
		using (DevRun run = StartLevel())
		{
			GameSystem.Get().m_logEndlessWavesToFile = true; // the master scene's inspector value
			run.Run(PlaceCake(3, 2));
			// The panel is closed again so the victory panel can show.
			run.Run("key DebugMenu", "click DebugVictoryButton", "key DebugMenu", "frames 240");
			Assert.True(UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy());
			// A forced victory gives the highest victory level.
			Assert.Equal(GameConstants.C_MAX_VIC_LEVEL, PlayerProgress.GetVictoryLevelForLevel(C_LEVEL));

			run.Run("click m_victoryDefeatPanel.m_playEndlessButton", "frames 60");
			Assert.True(GameSystem.Get().m_endlessMode);
			// The log is written by relative path into the working folder.
			string log = System.IO.File.ReadAllText(run.File("EndlessWaveData.txt"));
			Assert.Contains("Block: ", log);
			Assert.Contains("total block time: ", log);
		}
	}
}
