using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ProtoClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

// Saves through the start's input lines: the resume save of a level (day start, return to map, pause, quit) and its checksum,
// the time rewinder's previous day, the debug saves played back from the saved-sessions list, and the older BinaryFormatter files.
[Collection("Engine")]
public class SaveResumeTests
{
	static GameRun StartLevel(string level, GameRun game = null)
	{
		// When a run is passed in, it goes on in the same data directory and session.
		game = game ?? new GameRun();
		game.Run("frames 90", "click m_playButton", "frames 120");
		PlayLevelFromMap(game, level);
		return game;
	}

	static void PlayLevelFromMap(GameRun game, string level)
	{
		// The level is unlocked for the run, so its node can be clicked whatever the progress.
		game.Unlock(level);
		game.Run("click " + level, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal(level, SceneManager.GetActiveScene().name);
		Assert.True(GameSystem.Get().m_levelLoaded);
	}

	static string At(float x, float y)
	{
		return x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture);
	}

	static string[] ClickPoint(float x, float y)
	{
		return new[] { "mouse " + At(x, y), "clickworld " + At(x, y), "frames 1" };
	}

	static string[] Build(int button, int x, int y)
	{
		string[] lines = ClickPoint(x + 0.5f, y + 0.5f);
		return new[] { "click BuildingButton" + button, lines[0], lines[1], lines[2] };
	}

	static string[] PlaceCake(int x, int y)
	{
		return new[] { "key PlaceCake", "mouse " + (x + 1) + " " + (y + 1), "clickworld " + (x + 1) + " " + (y + 1), "frames 1" };
	}

	static void RunUntil(GameRun game, Func<bool> condition, int maxFrames)
	{
		// This waits in steps of 5 frames, finer than LevelTests' steps of 10.
		for (int i = 0; i < maxFrames && !condition(); i += 5)
		{
			game.Run("frames 5");
		}
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	static void RunNight(GameRun game)
	{
		int day = GameSystem.Get().m_currentDay;
		// It waits only for the day count, so it suits nights after which the level goes on.
		RunUntil(game, () => GameSystem.Get().m_currentDay > day, 3000);
	}

	// What a player sees of the level: the day, the resources and each unit with its square, HP and what it stands on.
	static string Snapshot()
	{
		GameSystem gameSystem = GameSystem.Get();
		Resources resources = Player.Get().m_resources;
		List<string> units = new List<string>();
		foreach (StructureUnit unit in UnitSystem.Get().m_activeStructureUnits)
		{
			// Each entry reads id@x,y:HP, followed by /id of the structure the unit stands on,
			// e.g. "Strawberry@1,4:0/Wall".
			units.Add(unit.m_id + "@" + unit.m_gridPosition.x + "," + unit.m_gridPosition.y + ":" + unit.m_currentHP + (unit.m_structureThisUnitIsAttachedTo ? "/" + unit.m_structureThisUnitIsAttachedTo.m_id : ""));
		}
		// Sorted, so two snapshots match whenever the units match, whatever the list's order.
		units.Sort(StringComparer.Ordinal);
		return (gameSystem.m_isDay ? "day " : "night ") + gameSystem.m_currentDay + " gold " + resources.gold + " workers " + resources.workers + " " + string.Join(" ", units);
	}

	static string ResumeDir(GameRun game)
	{
		return game.m_dataDir + "/" + GameConstants.C_RESUME_SAVE_DIR;
	}

	static void ReturnToMap(GameRun game)
	{
		// The settings panel's button is clicked after Cancel.
		game.Run("key Cancel", "click m_settingsPanel.m_returnToMapButton", "frames 120");
		Assert.Equal(GameSystem.Get().m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void LevelSavedAtADayStartIsResumedFromTheMapUnlessItsChecksumWasAltered()
	{
		using (GameRun game = StartLevel(Levels.C_LEVEL02))
		{
			game.Run(PlaceCake(3, 2));
			game.Run(Build(1, 1, 4));
			game.Run(Build(2, 1, 4));
			game.Run("click m_readyDefendButton", "frames 1");
			RunNight(game);

			// the second day's start wrote the resume save, signed; on the map the level's popup offers to resume it
			string atDay2 = Snapshot();
			// The gold is 20 − 1 − 5 for the wall and tower, plus 10 for day 2, which makes 24.
			// Wall@2,6 is the map's own wall.
			Assert.Equal("day 2 gold 24 workers 3 CakeStrawberry@3,2:4 Strawberry@1,4:0/Wall Wall@1,4:0 Wall@2,6:0", atDay2);
			SaveGameProto resume = ProtoIO.LoadObjectFromFile<SaveGameProto>(ResumeDir(game), Levels.C_LEVEL02);
			Assert.Equal(GameSystem.Get().GetSignedSaveChecksum(resume), resume.m_signedChecksum);
			ReturnToMap(game);
			game.Run("click " + Levels.C_LEVEL02, "frames 2");
			Assert.Equal(GameStrings.String("UI/MapNodePopupPanel/Resume"), WorldMapPanel.Get().m_mapNodePopupPanel.m_playResumeButton.GetText());
			game.Run("click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
			Assert.Equal(atDay2, Snapshot());
			Assert.Equal(3, GameSystem.Get().m_saveGame.m_gameStates.Count); // the first day and night, then this day
			Assert.Null(PlayerLoop.LastException);

			// a resume save changed outside the game (more gold) no longer matches its checksum: Play starts the level afresh
			ReturnToMap(game);
			resume = ProtoIO.LoadObjectFromFile<SaveGameProto>(ResumeDir(game), Levels.C_LEVEL02);
			// Only the gold changes. The stored checksum is left as it was.
			resume.m_gameStates[resume.m_gameStates.Count - 1].m_gold = 999;
			ProtoIO.SaveObjectToFile(resume, ResumeDir(game), Levels.C_LEVEL02);
			PlayLevelFromMap(game, Levels.C_LEVEL02);
			// A fresh start: day 1, the starting stock, and only the map's wall.
			Assert.Equal("day 1 gold 20 workers 3 Wall@2,6:0", Snapshot());
			Assert.Null(UnitSystem.Get().m_cakeUnit);

			// a save of another layout version is not resumed either
			game.Run(PlaceCake(3, 2));
			game.Run("click m_readyDefendButton", "frames 1");
			RunNight(game);
			ReturnToMap(game);
			// The level data's number is changed in memory, so the save on disk keeps the old
			// number.
			GameSystem.Get().m_levelData[Levels.C_LEVEL02].m_layoutVersionNumber++;
			PlayLevelFromMap(game, Levels.C_LEVEL02);
			Assert.Equal(1, GameSystem.Get().m_currentDay);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void PauseOrQuitAtNightSavesTheDayToResumeAndTheRewinderGoesBackADay()
	{
		using (GameRun game = StartLevel(Levels.C_LEVEL02))
		{
			GameSystem gameSystem = GameSystem.Get();
			game.Run(PlaceCake(3, 2));
			game.Run(Build(1, 1, 4));
			game.Run(Build(2, 1, 4));
			string day1 = Snapshot();
			game.Run("click m_readyDefendButton", "frames 1");

			// paused twice at night (sent to the background and back): the resume save ends with the day; the game's own save keeps its night
			game.Run("frames 30", "pause true", "pause false", "frames 30", "pause true", "pause false");
			SaveGameProto resume = ProtoIO.LoadObjectFromFile<SaveGameProto>(ResumeDir(game), Levels.C_LEVEL02);
			Assert.True(resume.m_gameStates[resume.m_gameStates.Count - 1].m_isDay);
			Assert.Equal(1, resume.m_gameStates[resume.m_gameStates.Count - 1].m_currentDay);
			// The game's own save holds the first day and its night.
			Assert.Equal(2, gameSystem.m_saveGame.m_gameStates.Count);
			Assert.False(gameSystem.m_saveGame.m_gameStates[1].m_isDay);

			// the rewinder at night starts this day again, as it was when the night came
			gameSystem.RewindToPreviousDay();
			game.Run("frames 60");
			Assert.Equal(day1, Snapshot());
			Assert.Empty(UnitSystem.Get().m_activeEnemyUnits);

			// by day it goes back to the previous day: its state kept in the game's save, with what had been built by its end
			game.Run("click m_readyDefendButton", "frames 1");
			RunNight(game);
			Assert.Equal(2, gameSystem.m_currentDay);
			gameSystem.RewindToPreviousDay();
			game.Run("frames 60");
			Assert.Equal(day1, Snapshot());
			// Rewinding by day drops day 2's state, leaving only day 1.
			Assert.Single(gameSystem.m_saveGame.m_gameStates);

			// quitting at night writes the resume save of the day
			game.Run("click m_readyDefendButton", "frames 30");
			// Run returns false after the quit.
			Assert.False(game.Run("quit"));
			resume = ProtoIO.LoadObjectFromFile<SaveGameProto>(ResumeDir(game), Levels.C_LEVEL02);
			Assert.Single(resume.m_gameStates);
			Assert.True(resume.m_gameStates[0].m_isDay);
			Assert.Equal(1, resume.m_gameStates[0].m_currentDay);
			Assert.Null(PlayerLoop.LastException);
		}
	}
	// The first creep's x at the game loop given (one loop runs in a frame at most).
	static float CreepXAtLoop(GameRun game, int loop)
	{
		// At least one creep must be active when the loop is reached.
		while (GameSystem.Get().m_gameLoop < loop)
		{
			game.Run("frames 1");
		}
		return (float)UnitSystem.Get().m_activeEnemyUnits[0].GetPosition().x;
	}

	[Fact]
	public void ASavedNightIsPlayedBackFromTheSaveListReCastingItsAbilitiesAlsoAsARunsFirstAct()
	{
		string saveName;
		byte[] saved;
		AbilityCastDataProto cast;
		float creepX;
		using (GameRun game = StartLevel(Levels.C_ACTIONS_LEVEL))
		{
			GameSystem gameSystem = GameSystem.Get();
			game.Run(PlaceCake(9, 3));
			game.Run(Build(1, 2, 7));
			game.Run(Build(2, 2, 7));
			game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1");
			// This waits until the first ant is past x = 1 before casting at it.
			RunUntil(game, () => UnitSystem.Get().m_activeEnemyUnits.Count > 0 && (float)UnitSystem.Get().m_activeEnemyUnits[0].GetPosition().x > 1f, 600);
			FVector2 antAt = UnitSystem.Get().m_activeEnemyUnits[0].GetPosition();
			// The tower on (2, 7) is selected first, then the point half a square ahead of the ant
			// is clicked as the cast's target.
			game.Run(ClickPoint(2.5f, 7.5f));
			game.Run(ClickPoint((float)antAt.x + 0.5f, (float)antAt.y));
			// State [1] is the first night, the one that recorded the cast.
			cast = gameSystem.m_saveGame.m_gameStates[1].m_abilitiesCast[0];
			creepX = CreepXAtLoop(game, cast.m_castStartGameLoop + 20); // hit and slowed by then
			RunNight(game);

			// each day/night transition wrote the debug save: its night keeps the cast
			string saveDir = game.m_dataDir + "/" + GameConstants.C_SAVE_DIR;
			// GetFiles returns full paths. Only the name is kept, since that is what the list's
			// entry is clicked by.
			saveName = Path.GetFileName(Directory.GetFiles(saveDir)[0]);
			saved = File.ReadAllBytes(Path.Combine(saveDir, saveName));
			SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(saveDir, saveName);
			Assert.Equal(cast.m_castStartGameLoop, save.m_gameStates[1].m_abilitiesCast[0].m_castStartGameLoop);

			// the saved-sessions list: the save by its name, the first day's state
			game.Run("key DebugMenu", "click " + saveName, "set m_saveSelectList.m_slider 1", "click SaveLoadDayButton", "frames 60");
			Assert.True(gameSystem.m_isDay);
			Assert.Equal(1, gameSystem.m_currentDay);
			Assert.Equal("Strawberry", UnitSystem.Get().StructureUnitWithTag(cast.m_casterUnitTag).m_id);

			// all its nights played back: the recorded cast is cast again at its game loop, at its point
			game.Run("key DebugMenu", "click " + saveName, "set m_saveSelectList.m_playbackAbilsCheckbox true", "click SavePlaybackAllButton", "frames 20");
			Assert.False(gameSystem.m_isDay);
			AbilCommand abil = UnitSystem.Get().StructureUnitWithTag(cast.m_casterUnitTag).m_abil;
			// Frame by frame, so the game loop at which the cast begins is checked exactly.
			for (int i = 0; i < 600 && !gameSystem.m_abilitiesBeingCast.Contains(abil); i++)
			{
				game.Run("frames 1");
			}
			Assert.Equal(cast.m_castStartGameLoop, gameSystem.m_gameLoop);
			Assert.Equal(cast.m_targetPointX, (float)abil.m_targetPoint.x);
			RunNight(game);
			Assert.Equal(1, abil.m_useCount);
			Assert.Null(PlayerLoop.LastException);
		}

		// played back as the first act of a run: cast, not recorded again, and the night goes as it went
		using (GameRun game = new GameRun())
		{
			Directory.CreateDirectory(game.m_dataDir + "/" + GameConstants.C_SAVE_DIR);
			File.WriteAllBytes(game.m_dataDir + "/" + GameConstants.C_SAVE_DIR + saveName, saved);
			game.Run("frames 90", "key DebugMenu", "click " + saveName, "set m_saveSelectList.m_playbackAbilsCheckbox true", "click SavePlaybackAllButton", "frames 20");
			// In a fresh run, the played-back night puts the creep where the recorded night had
			// it.
			Assert.Equal(creepX, CreepXAtLoop(game, cast.m_castStartGameLoop + 20));
			AbilCommand abil = UnitSystem.Get().StructureUnitWithTag(cast.m_casterUnitTag).m_abil;
			RunNight(game);
			Assert.Equal(1, abil.m_useCount);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void ASettingsFileOfNeitherFormatGivesTheDefaultSettings()
	{
		using (GameRun game = new GameRun())
		{
			File.WriteAllText(game.m_dataDir + GameConstants.C_SETTINGS_FILE, "not a settings file");
			game.Run("frames 90", "click m_playButton", "frames 120");
			// The default comes from a newly constructed GameSettingsProto.
			Assert.Equal(new GameSettingsProto().m_musicVolume, GameSystem.Get().m_gameSettings.m_musicVolume);
			Assert.NotNull(WorldMapPanel.Get());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void OlderFormatSettingsProgressAndSaveFilesAreReadAndConverted()
	{
		using (GameRun game = new GameRun())
		{
			// written by the older game before its first frame: BinaryFormatter files of the old classes
			string dir = game.m_dataDir;
			// These files are written before the first frame, so the game's start reads them.
			GameSettings settings = new GameSettings();
			settings.m_language = (int)SupportedLanguages.french;
			settings.m_musicVolume = 0.25f;
			EasySerializer.SerializeObjectToFile(settings, dir, GameConstants.C_SETTINGS_FILE);
			PlayerProgress progress = new PlayerProgress();
			progress.m_tutorialLevelsCompleted = Levels.s_tutorialLevels.Length;
			progress.m_normalLevelProgress[Levels.C_LEVEL02] = new LevelProgress { m_victoryLevel = 2, m_cakeMaxHP = 4, m_cakeEndHP = 3 };
			EasySerializer.SerializeObjectToFile(progress, dir, "/" + GameConstants.C_PROGRESS_FILE);
			SaveGame save = new SaveGame();
			save.m_levelName = Levels.C_LEVEL02;
			save.m_layoutVersionNumber = 1;
			GameState state = new GameState();
			state.m_currentDay = 1;
			state.m_resources = new Resources(2, 17);
			SavedUnitData tower = new SavedUnitData();
			tower.m_unitID = "Strawberry";
			tower.m_unitTag = 7;
			tower.m_unitPosition = new FVector2((FixedPoint)1.5f, (FixedPoint)4.5f);
			state.m_units.Add(tower);
			save.m_gameStates.Add(state);
			EasySerializer.SerializeObjectToFile(save, dir + "/" + GameConstants.C_SAVE_DIR, "old save");

			game.Run("frames 90");
			Assert.Equal((int)SupportedLanguages.french, GameSystem.Get().m_gameSettings.m_language);
			Assert.Equal(0.25f, GameSystem.Get().m_gameSettings.m_musicVolume);
			Assert.Equal(2, PlayerProgress.GetVictoryLevelForLevel(Levels.C_LEVEL02));

			game.Run("click m_playButton", "frames 120", "key DebugMenu", "click old save", "click SaveLoadDayButton", "frames 60");
			Assert.Equal(Levels.C_LEVEL02, SceneManager.GetActiveScene().name);
			// Resources(2, 17) gives 2 workers and 17 gold. The tower at 1.5, 4.5 lands on square
			// (1, 4), with no structure under it.
			Assert.Equal("day 1 gold 17 workers 2 Strawberry@1,4:0", Snapshot());
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
