using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A level played through the start's input lines, as a player clicks: world map node, popup, Play; cake, buildings, Ready; nights; the end.
[Collection("Engine")]
public class LevelTests
{
	/// <summary>
	/// Every gold, worker and unit count asserted below belongs to this level's layout, so a
	/// different level changes them all.
	/// </summary>
	const string C_LEVEL = "Level02";

	// From the splash screen to the level, by the world map's node and its popup's Play button.
	static GameRun StartLevel()
	{
		GameRun game = new GameRun();
		// The frame counts give the splash screen and the world map time to load, and give the
		// node's popup time to open before the check below.
		game.Run("frames 90", "click m_playButton", "frames 120", "click " + C_LEVEL, "frames 2");
		Assert.True(WorldMapPanel.Get().m_mapNodePopupPanel.GetVisibleInHierarchy());
		game.Run("click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
		Assert.True(GameSystem.Get().m_levelLoaded);
		return game;
	}

	// Runs frames until the condition holds (at most the given number).
	static void RunUntil(GameRun game, Func<bool> condition, int maxFrames)
	{
		// The condition is checked once per 10-frame batch, so it may have held for up to 9 frames
		// already. For example, 3000 frames means at most 300 runs. The assert after the loop
		// checks it one last time.
		for (int i = 0; i < maxFrames && !condition(); i += 10)
		{
			game.Run("frames 10");
		}
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	// A click on the grid square (x, y), the mouse moved there first as a player's would be.
	static string[] ClickSquare(int x, int y)
	{
		// The centre of the square, written with InvariantCulture so that 1.5 stays "1.5" under a
		// culture whose decimal separator is a comma.
		string at = (x + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + (y + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture);
		return new[] { "mouse " + at, "clickworld " + at, "frames 1" };
	}

	// The 2x2 cake on squares (x..x+1, y..y+1): the mouse on the corner between them.
	static string[] PlaceCake(int x, int y)
	{
		// This is an integer corner point. PlaceCake(3, 2) gives "4 3", the same point the other
		// tests click for a cake on (3, 2).
		string at = (x + 1) + " " + (y + 1);
		return new[] { "key PlaceCake", "mouse " + at, "clickworld " + at, "frames 1" };
	}

	// A tower on the grid square (x, y), on the wall built there first.
	static void WallAndTower(GameRun game, int x, int y)
	{
		// The wall goes first: a tower on bare ground is refused, as the building test shows.
		game.Run("click BuildingButton1");
		game.Run(ClickSquare(x, y));
		game.Run("click BuildingButton2");
		game.Run(ClickSquare(x, y));
	}

	static void NextNightAndDay(GameRun game)
	{
		// The day is read before Ready. The wait ends when the day count passes it or when the
		// victory/defeat panel shows, which covers the level's last night.
		int day = GameSystem.Get().m_currentDay;
		game.Run("click m_readyDefendButton", "frames 1");
		// One frame after Ready is enough for night to have begun.
		Assert.False(GameSystem.Get().m_isDay);
		RunUntil(game, () => GameSystem.Get().m_currentDay > day || UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), 3000);
	}

	[Fact]
	public void LevelIsWonWithTowersAndLostWithout()
	{
		using (GameRun game = StartLevel())
		{
			game.Run(PlaceCake(3, 2));
			WallAndTower(game, 1, 4);
			game.Run("click BuildingButton1");
			game.Run(ClickSquare(2, 2));
			Assert.Equal(4, UnitSystem.Get().m_activeStructureUnits.Count - 1); // cake, two walls and a tower, beside the map's wall
			NextNightAndDay(game);
			Assert.Equal(2, GameSystem.Get().m_currentDay);
			// The second tower goes on the wall built at (2, 2) on day 1 and is paid from day 2's
			// gold.
			game.Run("click BuildingButton2");
			game.Run(ClickSquare(2, 2));
			NextNightAndDay(game);

			// victory after the last day, no slice lost (the first night's ants touched the cake): the panel, and the level's
			// progress in the progress file
			RunUntil(game, () => UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), 60);
			VictoryDefeatPanel panel = UISystem.Get().m_victoryDefeatPanel;
			Assert.True(panel.m_worldMapButton.GetVisibleInHierarchy());
			// Restart is offered only on defeat. On victory the way out is the world map.
			Assert.False(panel.m_restartLevelButton.GetVisibleInHierarchy());
			Assert.Equal(2, PlayerProgress.GetVictoryLevelForLevel(C_LEVEL));
			Assert.True(File.Exists(Path.Combine(game.m_dataDir, GameConstants.C_PROGRESS_FILE)));
			Assert.Null(PlayerLoop.LastException);

			game.Run("click m_victoryDefeatPanel.m_worldMapButton", "frames 60");
			Assert.Equal(GameSystem.Get().m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
		}

		using (GameRun game = StartLevel())
		{
			game.Run(PlaceCake(3, 2));
			NextNightAndDay(game);
			Assert.Equal(2, UnitSystem.Get().m_cakeUnit.m_currentHP); // two ants took a slice each home
			NextNightAndDay(game);

			// defeat when all the cake is stolen; Restart plays the level again from its first day
			RunUntil(game, () => UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), 60);
			// A defeat records victory level 0.
			Assert.Equal(0, GameSystem.Get().m_victoryLevel);
			Assert.True(UISystem.Get().m_victoryDefeatPanel.m_restartLevelButton.GetVisibleInHierarchy());
			game.Run("click m_victoryDefeatPanel.m_restartLevelButton", "frames 60");
			Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
			Assert.Equal(1, GameSystem.Get().m_currentDay);
			// After Restart the cake is back in hand and not yet on the map.
			Assert.Null(UnitSystem.Get().m_cakeUnit);
			Assert.False(UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// The world map: a node opens once the level before it is won. With the last level won, the map opens with the challenge
	// list, whose level shows its cake as won with slices lost, and plays it.
	[Fact]
	public void ANodeOpensOnceTheLevelBeforeIsWonAndTheChallengeListPlaysItsLevel()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_playButton", "frames 120");
			WorldMapPanel map = WorldMapPanel.Get();
			// The node whose prerequisite is this level. Find returns null when no node has one,
			// and the next line then throws.
			MapNode next = map.m_mapNodes.Find(n => n.m_prerequisiteLevel != null && n.m_prerequisiteLevel.m_levelData.m_id == C_LEVEL);
			Assert.False(next.GetVisibleInHierarchy());
			// won with slices lost (the debug panel's Complete Selected Level)
			game.Run("click " + C_LEVEL, "frames 2", "key DebugMenu", "click DebugCompleteSelectedLevelButton", "click DebugCloseButton");
			Assert.True(next.GetVisibleInHierarchy());

			// The end-of-game level is marked won directly rather than played. The map is loaded
			// again below, after this save.
			PlayerProgress.SaveLevelProgress(map.m_endOfGameLevel.m_id, GameConstants.C_MAX_VIC_LEVEL, 4, 4, 0);
			game.Run("click " + next.m_levelData.m_id, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60",
				"click m_settingsButton", "frames 2", "click m_settingsPanel.m_returnToMapButton", "frames 120", "click m_challengeLevelButton", "frames 2");
			ChallengeLevelListButton row = WorldMapPanel.Get().m_challengeLevelPanel.m_levelList.m_contentPanel.GetComponentInChildren<ChallengeLevelListButton>();
			// "NodeCakeDamaged2" is the sprite the row shows for the win the debug panel recorded.
			Assert.Equal("NodeCakeDamaged2", row.m_victoryLevelImage.m_imageComponent.sprite.name);
			game.Run("click m_challengeLevelPanel.m_playResumeButton", "frames 60");
			Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void PlacementIsRefusedWhereASpawnPointWouldHaveNoPath()
	{
		using (GameRun game = StartLevel())
		{
			// the top-right corner is walled in by rocks: no path from the spawn point, the cake stays in hand
			game.Run(PlaceCake(10, 6));
			Assert.Null(UnitSystem.Get().m_cakeUnit);
			// After a refused placement the mode stays grid, so the next click places the cake
			// without pressing PlaceCake again.
			Assert.Equal(PlacementMode.grid, Player.Get().m_placementMode);
			// The point "4 3" is PlaceCake(3, 2)'s corner, which the next line confirms.
			game.Run("mouse 4 3", "clickworld 4 3", "frames 1");
			Assert.Equal(new GridCoords(3, 2), UnitSystem.Get().m_cakeUnit.m_gridPosition);

			// walls round the spawn point (0, 3): the one that would close its last way out is refused
			game.Run("click BuildingButton1");
			// The walls at (0, 2) and (0, 4) leave (1, 3) as the spawn point's only way out.
			game.Run(ClickSquare(0, 2));
			game.Run("click BuildingButton1");
			game.Run(ClickSquare(0, 4));
			// The count and gold are read after the two accepted walls, so the comparison isolates
			// the refused third wall.
			int structures = UnitSystem.Get().m_activeStructureUnits.Count;
			int gold = Player.Get().m_resources.gold;
			game.Run("click BuildingButton1");
			game.Run(ClickSquare(1, 3));
			Assert.Equal(structures, UnitSystem.Get().m_activeStructureUnits.Count);
			Assert.Equal(gold, Player.Get().m_resources.gold);
			Assert.True(Level.Get().ArePathsValid());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void BuildingsCostTheirGoldAndWorkerAndAreRefusedWhenUnpaidOrOnATakenSquare()
	{
		using (GameRun game = StartLevel())
		{
			Player player = Player.Get();
			// The level's starting stock.
			Assert.Equal(20, player.m_resources.gold);
			Assert.Equal(3, player.m_resources.workers);
			game.Run(PlaceCake(8, 2));

			// a tower stands on a wall: refused on bare ground, then paid with its wall
			game.Run("click BuildingButton2");
			// A tower on bare ground is refused and costs nothing.
			game.Run(ClickSquare(4, 5));
			Assert.Equal(20, player.m_resources.gold);
			// Cancel leaves the tower's placement mode.
			game.Run("key Cancel");
			WallAndTower(game, 4, 5);
			// A wall costs 1 gold, as the next wall shows (14 → 13), so the tower costs 5: 20 − 1
			// − 5 = 14. Each building also takes one worker: 3 → 1.
			Assert.Equal(14, player.m_resources.gold);
			Assert.Equal(1, player.m_resources.workers);

			// the wall carries its tower, the square is taken: nothing built, nothing paid
			game.Run("click BuildingButton2");
			game.Run(ClickSquare(4, 5));
			game.Run("click BuildingButton1");
			game.Run(ClickSquare(4, 5));
			Assert.Equal(14, player.m_resources.gold);
			game.Run("key Cancel");
			Assert.Equal(PlacementMode.none, player.m_placementMode);

			game.Run("click BuildingButton1");
			game.Run(ClickSquare(6, 6));
			Assert.Equal(13, player.m_resources.gold);
			Assert.Equal(0, player.m_resources.workers);

			// no worker left: the buttons are disabled and a click starts no placement
			BuildingButton tower = UISystem.Get().m_buildingPanel.m_buildingButtons[1];
			Assert.False(tower.IsEnabled());
			game.Run("click BuildingButton2");
			Assert.Equal(PlacementMode.none, player.m_placementMode);
			Assert.Equal(5, UnitSystem.Get().m_activeStructureUnits.Count); // the map's wall, cake, a tower on its wall, a wall
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void HoveringABuildingButtonShowsItsTooltipAndABuildingDraggedOntoTheMapIsPlacedThere()
	{
		using (GameRun game = StartLevel())
		{
			game.Run(PlaceCake(3, 2));
			BuildingButton tower = UISystem.Get().m_buildingPanel.m_buildingButtons[1];
			game.Run("hover BuildingButton2");
			// Exactly one tooltip object exists while the button is hovered.
			UITooltip tooltip = (UITooltip)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UITooltip)));
			Assert.NotEmpty(tooltip.m_textComponent.text);
			Assert.Equal(tower.m_tooltipText, tooltip.m_textComponent.text);

			// the pointer leaves the button for the map, the tooltip hides; the tower stands on the wall where the drag ends, paid
			game.Run("click BuildingButton1");
			game.Run(ClickSquare(1, 4));
			// The point 1.5 4.5 is the centre of square (1, 4), where the wall was just built.
			game.Run("drag BuildingButton2 1.5 4.5", "frames 1");
			Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(UITooltip)));
			Assert.Contains(UnitSystem.Get().m_activeStructureUnits, u => u.m_id == "Strawberry" && new GridCoords(1, 4).Equals(u.m_gridPosition));
			// The same 20 − 1 − 5 as a wall and tower built by clicks.
			Assert.Equal(14, Player.Get().m_resources.gold);
			Assert.Equal(PlacementMode.none, Player.Get().m_placementMode);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void NightEndsOnlyWhenSpawningIsDoneAndNoCreepIsLeftThenTheDayPays()
	{
		using (GameRun game = StartLevel())
		{
			game.Run(PlaceCake(8, 2));
			WallAndTower(game, 4, 5);
			// a slice lying off the spawn point's path, where no egg bird walks
			UnitSystem units = UnitSystem.Get();
			// The square (0, 0) lies off the path, so nothing picks this slice up during the
			// night.
			units.SpawnUnit(units.m_cakeChunkPrefab, new FVector2(0.5f, 0.5f));
			game.Run("click m_readyDefendButton", "frames 1");
			GameSystem gameSystem = GameSystem.Get();
			Assert.False(gameSystem.m_isDay);

			// the spawn point's waves: two ants, then nothing more; the night goes on while they walk
			RunUntil(game, () => units.m_activeEnemyUnits.Count == 2, 300);
			// Sixty frames after both ants have appeared, the night still goes on while they walk.
			game.Run("frames 60");
			Assert.False(gameSystem.m_isDay);
			Assert.True(units.m_activeEnemyUnits.Count > 0);

			RunUntil(game, () => gameSystem.m_isDay, 3000);
			Assert.Empty(units.m_activeEnemyUnits);
			Assert.Equal(2, gameSystem.m_currentDay);
			Assert.Equal(14 + 10, Player.Get().m_resources.gold); // what was left, and the second day's gold
			// All three workers are back at the day's start.
			Assert.Equal(3, Player.Get().m_resources.workers);
			// the cake's retrieval ends all the same and the next night may come
			RunUntil(game, () => Level.Get().m_cakeRetrievalComplete, 300);
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
