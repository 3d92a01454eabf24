/*
 * Runs one standalone game through scripted input lines, checking the active scene, its panel
 * singleton and the files written to the run's data directory at each stage.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game through its start (stubs/UnityPlayer): master scene, splash screen, Play, world map.
[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void PlayGoesFromTheSplashScreenToTheWorldMap()
	{
		using (GameRun game = new GameRun())
		{
			Assert.Equal(RunMode.standalone, GameSystem.Get().m_runMode);

			game.Run("frames 90");
			Assert.Equal(GameSystem.Get().m_splashScreenLevel.m_id, SceneManager.GetActiveScene().name);
			Assert.NotNull(SplashScreenPanel.Get());
			Assert.True(File.Exists(Path.Combine(game.m_dataDir, "settings.dat")));

			// The settings file is checked before Play and the progress file only after it.
			Assert.True(game.Run("click m_playButton", "frames 120"));
			Assert.Equal(GameSystem.Get().m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
			Assert.NotNull(WorldMapPanel.Get());
			Assert.True(File.Exists(Path.Combine(game.m_dataDir, "progress.dat")));
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
