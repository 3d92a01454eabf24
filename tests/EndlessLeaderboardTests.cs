using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Play sessions, endless mode, score submission and leaderboards through the start against the game's server stand-in.
[Collection("Engine")]
public class EndlessLeaderboardTests
{
	const string C_LEVEL = "Level02";

	static void RunUntil(GameRun game, Func<bool> condition, int maxFrames)
	{
		// The condition is checked before every 10-frame step, so it may be met up to 9 frames
		// early; for example, 300 gives at most 30 steps.
		for (int i = 0; i < maxFrames && !condition(); i += 10)
		{
			game.Run("frames 10");
		}
		// Fails with the limit named when the condition is still false at the end.
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	static string[] ClickWorld(float x, float y)
	{
		// Invariant culture keeps "1.5" from becoming "1,5" where the decimal mark is a comma.
		string at = x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture);
		return new[] { "mouse " + at, "clickworld " + at, "frames 1" };
	}

	/// <summary>
	/// beforePlay runs after the splash, before the world map opens and asks for the leaderboard.
	/// </summary>
	static void OpenLevelPopup(GameRun game, Action beforePlay = null)
	{
		game.Run("frames 90");
		if (beforePlay != null)
		{
			beforePlay();
		}
		game.Run("click m_playButton", "frames 120", "click " + C_LEVEL, "frames 2");
		Assert.True(WorldMapPanel.Get().m_mapNodePopupPanel.GetVisibleInHierarchy());
	}

	// Level02 from the world map: the cake, a strawberry tower on a wall, a second one after the first night, to the victory panel.
	static void WinLevel(GameRun game)
	{
		game.Run("click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
		game.Run("key PlaceCake");
		game.Run(ClickWorld(4, 3));
		game.Run("click BuildingButton1");
		game.Run(ClickWorld(1.5f, 4.5f));
		game.Run("click BuildingButton2");
		game.Run(ClickWorld(1.5f, 4.5f));
		game.Run("click BuildingButton1");
		game.Run(ClickWorld(2.5f, 2.5f));
		for (int night = 0; night < 2; night++)
		{
			int day = GameSystem.Get().m_currentDay;
			game.Run("click m_readyDefendButton", "frames 1");
			// The night ends either with the next day or with the victory panel; 3000 frames at
			// most.
			RunUntil(game, () => GameSystem.Get().m_currentDay > day || UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), 3000);
			game.Run("click BuildingButton2");
			game.Run(ClickWorld(2.5f, 2.5f));
		}
		// The victory panel follows the second night.
		RunUntil(game, () => UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), 120);
		Assert.True(GameSystem.Get().m_victoryLevel > 0);
	}

	// Endless mode until the cake is gone and the endless mode over panel shows.
	static void PlayEndlessToTheEnd(GameRun game)
	{
		Assert.True(GameSystem.Get().m_endlessMode);
		RunUntil(game, () => ScoreSystem.Get().m_score > 0, 300);
		Assert.True(UISystem.Get().m_scorePanel.GetVisibleInHierarchy());
		RunUntil(game, () => UISystem.Get().m_endlessModeOverPanel.GetVisibleInHierarchy(), 6000);
		// Endless mode ends only with the cake's HP at 0.
		Assert.Equal(0, UnitSystem.Get().m_cakeUnit.m_currentHP);
	}

	static LeaderboardEntry[] ShownEntries(UILeaderboard leaderboard)
	{
		// Inactive children are skipped, and so are rows with an empty score label.
		return leaderboard.GetComponentsInChildren<LeaderboardEntry>(false).Where(e => e.GetVisibleInHierarchy() && e.m_scoreLabel.GetText() != "").ToArray();
	}

	[Fact]
	public void VictoryPostsTheSessionAndAnEndlessScoreShowsOnTheLeaderboards()
	{
		using (GameRun game = new GameRun())
		{
			OpenLevelPopup(game);
			WinLevel(game);

			// the session: posted with its save file, the id the server gave read back and the score-attack replay written
			RunUntil(game, () => GameSystem.Get().m_playSessionDataID != -1, 300);
			GameServer.Posted session = game.m_server.Posts.Single(p => p.m_endpoint == "playSessionSubmit.php");
			Assert.Equal(C_LEVEL, session.Field("levelName"));
			Assert.Equal(PlayerProgress.GetUserID(), session.Field("userID"));
			Assert.Equal(GameSystem.Get().m_victoryLevel.ToString(), session.Field("victoryLevel"));
			Assert.True(session.m_files["saveFile"].Value.Length > 0);
			// The first session on the fresh server gets id 1.
			Assert.Equal(1, GameSystem.Get().m_playSessionDataID);
			Assert.True(File.Exists(Path.Combine(game.m_dataDir, GameConstants.C_REPLAY_SAVE_DIR, C_LEVEL)));
			Assert.True(GameSystem.Get().m_replaySaveFiles.ContainsKey(C_LEVEL));

			// Play Endless: the night of spawning from the endless spawn data, scored from its start
			VictoryDefeatPanel victory = UISystem.Get().m_victoryDefeatPanel;
			Assert.True(victory.m_playEndlessButton.IsEnabled());
			game.Run("click m_victoryDefeatPanel.m_playEndlessButton", "frames 1");
			Assert.False(victory.GetVisibleInHierarchy());
			Assert.False(GameSystem.Get().m_isDay);
			PlayEndlessToTheEnd(game);
			int score = ScoreSystem.Get().m_score;

			// the score submitted for the session; the level's leaderboard read back once it is in, the player's line marked
			EndlessModeOverPanel over = UISystem.Get().m_endlessModeOverPanel;
			RunUntil(game, () => !GameSystem.Get().m_waitingOnScoreSubmit && ShownEntries(over.m_leaderboard).Length == 1, 300);
			Assert.Contains(game.m_server.Posts, p => p.m_endpoint == "scoreSubmit.php");
			LeaderboardEntry entry = ShownEntries(over.m_leaderboard)[0];
			// The label uses thousands separators in the game's culture.
			Assert.Equal(score.ToString("N0", GameStrings.m_cultureInfo), entry.m_scoreLabel.GetText());
			Assert.Equal("Anonymous", entry.m_nameLabel.GetText());
			// Rank 0 is the top line: the only score on the board.
			Assert.Equal(0, LeaderboardCache.GetDataForLevel(C_LEVEL).localPlayerRank);

			// the leaderboard name: submitted, then the panel shows it without the entry box
			Assert.True(over.m_playerNameEditBox.GetVisibleInHierarchy());
			game.Run("set m_endlessModeOverPanel.m_playerNameEditBox Alice", "click m_endlessModeOverPanel.m_okButton");
			RunUntil(game, () => PlayerProgress.GetVanityName() == "Alice" && ShownEntries(over.m_leaderboard).Any(e => e.m_nameLabel.GetText() == "Alice"), 300);
			Assert.False(over.m_playerNameEditBox.GetVisibleInHierarchy());

			// Try Again: the level's last day from the replay, straight into endless mode; a better score is the one kept
			game.Run("click m_endlessModeOverPanel.m_tryAgainButton", "frames 60");
			Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
			Assert.True(GameSystem.Get().m_endlessMode);
			Assert.False(over.GetVisibleInHierarchy());
			PlayEndlessToTheEnd(game);
			int best = Math.Max(score, ScoreSystem.Get().m_score);
			RunUntil(game, () => !GameSystem.Get().m_waitingOnScoreSubmit && !LeaderboardCache.LevelIsWaitingOnQuery(C_LEVEL), 300);
			Assert.Equal(2, game.m_server.Posts.Count(p => p.m_endpoint == "scoreSubmit.php"));
			// One line per player, holding the best of the two scores.
			Assert.Equal(new[] { best }, LeaderboardCache.GetDataForLevel(C_LEVEL).scores);

			// World map: the level popup shows its board; the total board comes in the leaderboard file
			game.Run("click m_endlessModeOverPanel.m_worldMapButton", "frames 120", "click " + C_LEVEL, "frames 30");
			MapNodePopupPanel popup = WorldMapPanel.Get().m_mapNodePopupPanel;
			Assert.Equal(new[] { "Alice" }, ShownEntries(popup.m_leaderboard).Select(e => e.m_nameLabel.GetText()));
			Assert.Equal(new[] { best }, LeaderboardCache.GetDataForLevel(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME).scores);
			Assert.True(popup.m_replayButton.IsEnabled());
			Assert.Null(PlayerLoop.LastException);

			// the game started again: the total high score from the leaderboard file, its board shown on the toggle
			UnityPlayer.Host.Start();
			game.Run("frames 90", "click m_playButton", "frames 120");
			WorldMapPanel map = WorldMapPanel.Get();
			Assert.True(map.m_totalHighScorePanel.GetVisibleInHierarchy());
			// "n0" and "N0" are the same standard numeric format.
			Assert.Equal(best.ToString("n0", GameStrings.m_cultureInfo), map.m_totalHighScoreValueLabel.GetText());
			game.Run("click m_toggleTotalScoreLeaderboardButton", "frames 1");
			Assert.Equal(new[] { "Alice" }, ShownEntries(map.m_totalHighScoreLeaderboard).Select(e => e.m_nameLabel.GetText()));

			// the map node's Replay: the level's last day from the replay file, straight into endless mode
			game.Run("click " + C_LEVEL, "frames 2", "click m_mapNodePopupPanel.m_replayButton", "frames 120");
			Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
			Assert.True(GameSystem.Get().m_endlessMode);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void WithoutTheServerTheSessionIsNotScoredAndLeaderboardsShowAnErrorUntilRetried()
	{
		using (GameRun game = new GameRun())
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			// The port is kept so the new server answers at the address the game uses.
			int port = new Uri(url).Port;
			// The server stops before the world map opens, so the level's first query fails.
			OpenLevelPopup(game, () => game.m_server.Stop());

			// nothing cached and no answer: the popup's board shows the error and its Retry button
			UILeaderboard leaderboard = WorldMapPanel.Get().m_mapNodePopupPanel.m_leaderboard;
			RunUntil(game, () => LeaderboardCache.LevelHasQueryError(C_LEVEL), 120);
			// One more frame lets the board show the error.
			game.Run("frames 1");
			Assert.True(leaderboard.m_errorLabel.GetVisibleInHierarchy());
			Assert.True(leaderboard.m_retryButton.GetVisibleInHierarchy());
			Assert.Empty(ShownEntries(leaderboard));

			// the session can't be posted: no session id, no replay, and Play Endless does nothing
			WinLevel(game);
			game.Run("frames 60");
			// -1: no id was given, so no session exists.
			Assert.Equal(-1, GameSystem.Get().m_playSessionDataID);
			Assert.False(File.Exists(Path.Combine(game.m_dataDir, GameConstants.C_REPLAY_SAVE_DIR, C_LEVEL)));
			game.Run("click m_victoryDefeatPanel.m_playEndlessButton", "frames 1");
			Assert.False(GameSystem.Get().m_endlessMode);

			// back on the map with the server up again: Retry loads the board (empty: no score was submitted)
			game.Run("click m_victoryDefeatPanel.m_worldMapButton", "frames 120");
			GameServer.Server server = new GameServer.Server();
			// The new server keeps its data under the game's data folder, in "server".
			server.Start(port, Path.Combine(game.m_dataDir, "server"));
			try
			{
				game.Run("click " + C_LEVEL, "frames 2");
				leaderboard = WorldMapPanel.Get().m_mapNodePopupPanel.m_leaderboard;
				Assert.True(leaderboard.m_retryButton.GetVisibleInHierarchy());
				// With no replay file, Replay is disabled.
				Assert.False(WorldMapPanel.Get().m_mapNodePopupPanel.m_replayButton.IsEnabled());
				game.Run("click m_mapNodePopupPanel.m_leaderboard.m_retryButton");
				RunUntil(game, () => !LeaderboardCache.LevelIsWaitingOnQuery(C_LEVEL), 120);
				game.Run("frames 1");
				Assert.False(LeaderboardCache.LevelHasQueryError(C_LEVEL));
				Assert.False(leaderboard.m_errorLabel.GetVisibleInHierarchy());
				Assert.False(leaderboard.m_loadingLabel.GetVisibleInHierarchy());
				Assert.Contains(server.Posts, p => p.m_endpoint == "getLeaderboard.php" && p.Field("levelName") == C_LEVEL);
				Assert.Null(PlayerLoop.LastException);
			}
			finally
			{
				// Stopped even when an assert fails, so the port is freed for other tests.
				server.Stop();
			}
		}
	}
}
