using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game's run modes (the master scene's GameSystem.m_runMode) through the start, and the platform services each one reports to.
[Collection("Engine")]
public class RunModeTests
{
	static string ActiveScene()
	{
		return SceneManager.GetActiveScene().name;
	}

	// From the splash screen, the Play button.
	static GameRun Play(RunMode runMode)
	{
		GameRun game = new GameRun(runMode);
		// Ninety frames let the splash screen load before it is checked.
		game.Run("frames 90");
		Assert.Equal(GameSystem.Get().m_splashScreenLevel.m_id, ActiveScene());
		game.Run("click m_playButton", "frames 120");
		return game;
	}

	[Fact]
	public void EventDemoStartsItsFirstLevelThenTakesEmailsAndResets()
	{
		using (GameRun game = Play(RunMode.eventDemo))
		{
			GameSystem gs = GameSystem.Get();
			Assert.Equal(gs.m_demoLevels[0], ActiveScene());
			Assert.True(gs.m_levelLoaded);
			string demoTower = gs.m_demoTowerPagesUnlocked[0].name;
			Assert.True(PlayerProgress.TowerPageUnlocked(demoTower));

			// the demo's last level won: no Continue (nor world map), the score attack instead
			WinLevel(game);
			VictoryDefeatPanel victory = UISystem.Get().m_victoryDefeatPanel;
			Assert.False(victory.m_continueButton.GetVisibleInHierarchy());
			Assert.False(victory.m_worldMapButton.GetVisibleInHierarchy());
			Assert.True(victory.m_playEndlessButton.GetVisibleInHierarchy());

			// Next (the Continue button's call) after the demo's last level: the demo complete panel, its OK refused while the e-mail field is empty
			gs.NextLevel();
			game.Run("frames 1");
			DemoCompletePanel panel = UISystem.Get().m_demoCompletePanel;
			Assert.True(panel.GetVisibleInHierarchy());
			// The leading '/' is trimmed because Path.Combine returns the second path alone when
			// that path is rooted.
			string emails = Path.Combine(game.m_dataDir, GameConstants.C_EMAILS_GATHERED_FILE.TrimStart('/'));
			game.Run("click m_demoCompletePanel.m_okButton", "frames 1");
			// With the field empty, no file is written.
			Assert.False(File.Exists(emails));
			Assert.True(panel.m_emailEditBox.GetVisibleInHierarchy());

			game.Run("set m_demoCompletePanel.m_emailEditBox first@players.example", "click m_demoCompletePanel.m_okButton", "frames 1");
			Assert.Equal(new[] { "first@players.example" }, File.ReadAllLines(emails));
			Assert.False(panel.m_emailEditBox.GetVisibleInHierarchy());
			Assert.Equal(GameStrings.String(panel.m_postEntryMessage), panel.m_messageLabel.m_textComponent.text);

			// Reset (for the next player) wipes the progress, unlocks the demo's almanac pages again and goes back to the splash screen
			PlayerProgress.SaveLevelProgress(gs.m_demoLevels[0], GameConstants.C_MAX_VIC_LEVEL, 4, 4, 0);
			PlayerProgress.UnlockTowerPage("Frosting");
			game.Run("click DemoResetButton", "frames 120");
			Assert.Equal(gs.m_splashScreenLevel.m_id, ActiveScene());
			Assert.Equal(0, PlayerProgress.GetVictoryLevelForLevel(gs.m_demoLevels[0]));
			Assert.False(PlayerProgress.TowerPageUnlocked("Frosting"));
			// The demo's own page is unlocked again after the reset.
			Assert.True(PlayerProgress.TowerPageUnlocked(demoTower));

			// the next player's demo: the panel with an empty field again, and the next e-mail appended
			game.Run("click m_playButton", "frames 120");
			Assert.Equal(gs.m_demoLevels[0], ActiveScene());
			gs.NextLevel();
			game.Run("frames 1");
			Assert.Equal("", panel.m_emailEditBox.GetText());
			// OK cannot be pressed while the field is empty.
			Assert.False(panel.m_okButton.m_buttonComponent.interactable);
			game.Run("set m_demoCompletePanel.m_emailEditBox second@players.example", "click m_demoCompletePanel.m_okButton", "frames 1");
			// The second address is appended and the first kept, one address per line.
			Assert.Equal(new[] { "first@players.example", "second@players.example" }, File.ReadAllLines(emails));
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// The stage demo's level won as LevelTests wins it: the cake, a strawberry tower on a wall, a second one after the first night.
	static void WinLevel(GameRun game)
	{
		// Same layout as LevelTests: a cake on (3, 2), a wall with a tower on (1, 4), and a wall
		// on (2, 2).
		game.Run("key PlaceCake", "mouse 4 3", "clickworld 4 3", "frames 1");
		game.Run("click BuildingButton1", "mouse 1.5 4.5", "clickworld 1.5 4.5", "frames 1");
		game.Run("click BuildingButton2", "mouse 1.5 4.5", "clickworld 1.5 4.5", "frames 1");
		game.Run("click BuildingButton1", "mouse 2.5 2.5", "clickworld 2.5 2.5", "frames 1");
		for (int night = 0; night < 2; night++)
		{
			int day = GameSystem.Get().m_currentDay;
			game.Run("click m_readyDefendButton", "frames 1");
			// The same wait as LevelTests' NextNightAndDay: the day moves on or the panel shows,
			// capped at 3000 frames.
			for (int i = 0; i < 3000 && GameSystem.Get().m_currentDay == day && !UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(); i += 10)
			{
				game.Run("frames 10");
			}
			game.Run("click BuildingButton2", "mouse 2.5 2.5", "clickworld 2.5 2.5", "frames 1");
		}
		// Up to 60 more frames for the panel to show.
		for (int i = 0; i < 60 && !UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(); i += 10)
		{
			game.Run("frames 10");
		}
		Assert.True(GameSystem.Get().m_victoryLevel > 0);
	}

	[Fact]
	public void StageDemoPlaysItsLevelThenItsClosingSplashScreen()
	{
		using (GameRun game = Play(RunMode.stageDemo))
		{
			GameSystem gs = GameSystem.Get();
			Assert.Equal(gs.m_stageDemoLevel, ActiveScene());
			WinLevel(game);
			VictoryDefeatPanel panel = UISystem.Get().m_victoryDefeatPanel;
			Assert.True(panel.m_continueButton.GetVisibleInHierarchy());
			Assert.False(panel.m_worldMapButton.GetVisibleInHierarchy());

			game.Run("click m_victoryDefeatPanel.m_continueButton", "frames 120");
			Assert.Equal(gs.m_stageDemoCompleteSplashScreenLevel.m_id, ActiveScene());
			game.Run("click m_playButton", "frames 120");
			Assert.Equal(gs.m_stageDemoLevel, ActiveScene());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void FreeDemoMapShowsOnlyItsLevelsWithTheOtherWorldsClouded()
	{
		// Standalone is run as the contrast: everything the free demo hides is shown there.
		foreach (RunMode mode in new[] { RunMode.freeDemo, RunMode.standalone })
		{
			using (GameRun game = new GameRun(mode))
			{
				// a unit the free demo leaves out, as its prefab is marked
				Unit spice = UnityEngine.Resources.Load<Unit>("Prefabs/Units/Spice");
				// This is set before the first frame, so the units are gathered with the flag
				// already in place.
				spice.m_ignoreInFreeDemo = true;
				game.Run("frames 90");
				Assert.Equal(mode == RunMode.freeDemo, UnitSystem.Get().UnitFromId("Spice") == null);
				Assert.NotNull(UnitSystem.Get().UnitFromId("Ant"));

				// every level won, the free demo's last and the other worlds' unlock levels too
				GameSystem gs = GameSystem.Get();
				foreach (LevelData level in gs.m_levelList)
				{
					// Saved before Play, so the map opens with every level won.
					PlayerProgress.SaveLevelProgress(level.m_id, GameConstants.C_MAX_VIC_LEVEL, 4, 4, 0);
				}
				game.Run("click m_playButton", "frames 120");
				Assert.Equal(gs.m_worldMapLevel.m_id, ActiveScene());
				WorldMapPanel map = WorldMapPanel.Get();
				Assert.Equal(gs.m_freeDemoLevelList[gs.m_freeDemoLevelList.Count - 1], map.m_endOfFreeDemoLevel);
				foreach (MapNode node in map.m_mapNodes)
				{
					// Standalone shows every node. The free demo shows only its listed levels.
					Assert.Equal(mode != RunMode.freeDemo || gs.m_freeDemoLevelList.Contains(node.m_levelData), node.GetVisibleInHierarchy());
				}
				Assert.Equal(mode == RunMode.freeDemo, map.m_world2Clouds.gameObject.activeSelf);
				Assert.Equal(mode == RunMode.freeDemo, map.m_world3Clouds.gameObject.activeSelf);
				Assert.Equal(mode == RunMode.freeDemo, UISystem.Get().m_freeDemoCompletePanel.GetVisibleInHierarchy());
				Assert.Null(PlayerLoop.LastException);
			}
		}
	}

	[Fact]
	public void KartridgeBuildQuitsAtStartWhenNotStartedByTheKartridgeClient()
	{
		using (GameRun game = new GameRun(RunMode.kartridge))
		{
			// The quit is already requested after construction, before any frame has run.
			Assert.True(PlayerLoop.QuitRequested);
			// Run returns false once a quit is requested, and the input lines have no effect.
			Assert.False(game.Run("frames 120", "click m_playButton", "frames 120"));
			Assert.Equal(GameConstants.C_MASTER_SCENE_NAME, ActiveScene());
			Assert.True(SplashScreenPanel.Get() == null);
			// No frame ran at all.
			Assert.Equal(0, Time.frameCount);
		}
	}

	[Fact]
	public void SteamBuildRunsWithSteamNotInitialised()
	{
		using (GameRun game = Play(RunMode.steam))
		{
			GameSystem gs = GameSystem.Get();
			Assert.Equal(gs.m_worldMapLevel.m_id, ActiveScene());
			Assert.NotNull(gs.GetComponentInChildren<SteamManager>());
			// no Steam language: the game's fallback; no Steam ID: the game's own user ID
			Assert.Equal(SupportedLanguages.english, (SupportedLanguages)gs.m_gameSettings.m_language);
			Guid id;
			// The fallback user ID must parse as a GUID.
			Assert.True(Guid.TryParse(PlayerProgress.GetUserID(), out id));
			Assert.False(gs.m_socialIsAuthenticated);
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
