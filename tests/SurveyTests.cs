using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The post-level survey through the start: after a won level in the alpha (playtest) build, Submit posts it, Skip doesn't; then the victory panel.
[Collection("Engine")]
public class SurveyTests
{
	/// <summary>
	/// The condition is checked every 10 frames, so it may be met up to 9 frames before the check
	/// sees it; the final assert reports a timeout.
	/// </summary>
	static void RunUntil(GameRun game, Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i += 10)
		{
			game.Run("frames 10");
		}
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	static Posted[] SurveyPosts(GameRun game)
	{
		// Only survey posts count; the play session posted at the win goes to another endpoint.
		return game.m_server.Posts.Where(p => p.m_endpoint == "postLevelSurveySubmit.php").ToArray();
	}

	// Level02 from the world map, won with a tower on a wall, then a second one, over its two nights at the game's fast speed;
	// the survey shows instead of the victory panel.
	static void WinLevel02(GameRun game)
	{
		game.Run("click Level02", "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal("Level02", SceneManager.GetActiveScene().name);
		game.Run("key PlaceCake", "mouse 4 3", "clickworld 4 3", "frames 1");
		game.Run("click BuildingButton1", "mouse 1.5 4.5", "clickworld 1.5 4.5", "frames 1");
		game.Run("click BuildingButton2", "mouse 1.5 4.5", "clickworld 1.5 4.5", "frames 1");
		game.Run("click BuildingButton1", "mouse 2.5 2.5", "clickworld 2.5 2.5", "frames 1");
		for (int night = 0; night < 2; night++)
		{
			int day = GameSystem.Get().m_currentDay;
			game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1", "click m_speedToggleButton", "frames 1");
			// A night ends when the day advances, or on the last night when the victory fader
			// shows.
			RunUntil(game, () => GameSystem.Get().m_currentDay > day || UISystem.Get().m_victoryScreenFader.GetVisibleInHierarchy(), 3000);
			game.Run("click BuildingButton2", "mouse 2.5 2.5", "clickworld 2.5 2.5", "frames 1");
		}
		// A level above 0 means the level was won.
		Assert.True(GameSystem.Get().m_victoryLevel > 0);
		RunUntil(game, () => UISystem.Get().m_postLevelSurveyPanel.GetVisibleInHierarchy(), 60);
		Assert.False(UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy());
	}

	[Fact]
	public void ASubmittedSurveyIsPostedWithItsAnswersThenTheVictoryPanelShows()
	{
		// Alpha mode, in which the survey follows a won level.
		using (GameRun game = new GameRun(RunMode.alpha))
		{
			game.Run("frames 90", "click m_playButton", "frames 120");
			WinLevel02(game);
			PostLevelSurveyPanel survey = UISystem.Get().m_postLevelSurveyPanel;
			Assert.True(survey.m_surveyControls.GetVisibleInHierarchy());
			// the play session the survey refers to is posted at the win; a player answers after its answer came
			RunUntil(game, () => GameSystem.Get().m_playSessionDataID != -1, 120);

			// a pick of another difficulty replaces the first; the fourth star fills the first four
			game.Run("click m_postLevelSurveyPanel.m_tooHardRadio", "click m_postLevelSurveyPanel.m_justRightRadio", "click SurveyStar4",
				"set m_postLevelSurveyPanel.m_commentsEditBox More-ants-please", "click SurveySubmitButton", "frames 2");
			Assert.True(survey.m_justRightRadio.GetChecked());
			Assert.False(survey.m_tooHardRadio.GetChecked());
			// The star clicked and every star before it are filled.
			Assert.Equal(new[] { true, true, true, true, false }, survey.m_stars.Select(s => s.m_filled).ToArray());
			Assert.True(survey.m_thankYouLabel.GetVisibleInHierarchy());
			RunUntil(game, () => UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), 180);

			Posted post = Assert.Single(SurveyPosts(game));
			Assert.Equal(GameSystem.Get().m_playSessionDataID.ToString(), post.Field("playSessionEntry"));
			// -1 is the ID before the play session's answer has come back.
			Assert.NotEqual("-1", post.Field("playSessionEntry"));
			Assert.Equal(((int)PostLevelSurveyDifficulty.justRight).ToString(), post.Field("difficulty"));
			Assert.Equal("4", post.Field("fun"));
			Assert.Equal("More-ants-please", post.Field("comments"));
			Assert.False(survey.GetVisibleInHierarchy());
			Assert.False(survey.m_errorControls.GetVisibleInHierarchy());
			// taken for this level, still asked for others
			Assert.False(PlayerProgress.PostLevelSurveyEnabledForLevel("Level02"));
			Assert.True(PlayerProgress.PostLevelSurveyEnabledForLevel("Level04"));
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void SkipWithDontShowAgainPostsNothingAndIsKeptInTheProgressFile()
	{
		using (GameRun game = new GameRun(RunMode.alpha))
		{
			game.Run("frames 90", "click m_playButton", "frames 120");
			WinLevel02(game);
			// An answer picked before Skip is still not posted.
			game.Run("click m_postLevelSurveyPanel.m_tooEasyRadio", "set m_postLevelSurveyPanel.m_dontShowMeThisCheckbox true", "click SurveySkipButton", "frames 2");
			Assert.True(UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy());
			Assert.False(UISystem.Get().m_postLevelSurveyPanel.GetVisibleInHierarchy());
			// These frames give any post time to arrive before checking that there are none.
			game.Run("frames 60");
			Assert.Empty(SurveyPosts(game));
			// Don't show again turns the survey off for every level, where Submit only turns it
			// off for the level it was taken on.
			Assert.False(PlayerProgress.PostLevelSurveyEnabledForLevel("Level04"));
			// Read from the file, so the flag is shown to be saved and not only held in memory.
			ProtoClasses.PlayerProgressProto saved = ProtoIO.LoadObjectFromFile<ProtoClasses.PlayerProgressProto>(game.m_dataDir, "/" + GameConstants.C_PROGRESS_FILE);
			Assert.True(saved.m_hidePostLevelSurvey);
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
