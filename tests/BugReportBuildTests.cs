using System;
using System.IO;
using System.Linq;
using System.Text;
using GameServer;
using Ionic.Zip;
using ProtoClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The bug report panel (opened by the settings panel's button) posting to bugSubmit.php through the start.
[Collection("Engine")]
public class BugReportTests
{
	/// <summary>
	/// The fixed eight-byte signature every PNG file starts with; the screenshot is checked by
	/// these bytes alone, not decoded.
	/// </summary>
	static readonly byte[] s_pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

	/// <summary>
	/// Keeps only bug reports, so Assert.Single and the count of two are not thrown off by posts to
	/// other endpoints.
	/// </summary>
	static Posted[] BugPosts(GameRun game)
	{
		return game.m_server.Posts.Where(p => p.m_endpoint == "bugSubmit.php").ToArray();
	}

	[Fact]
	public void AReportIsPostedWithItsFieldsTheScreenshotAndTheSaveInPlay()
	{
		using (GameRun game = new GameRun())
		{
			UISystem ui = UISystem.Get();
			Assert.True(game.Run("frames 90", "click m_settingsButton", "click BugReportButton", "frames 2"));
			Assert.True(ui.m_bugReportPanel.GetVisibleInHierarchy());
			// The panel opens with the user ID already filled in.
			Assert.Equal(PlayerProgress.GetUserID(), ui.m_bugReportPanel.m_userIDEditBox.GetText());

			game.Run("set m_bugReportPanel.m_subjectEditBox Cake-vanished", "set m_bugReportPanel.m_bodyEditBox Ants-took-it-by-day",
				"click m_bugReportPanel.m_sendButton", "frames 30");
			Posted report = Assert.Single(BugPosts(game));
			Assert.Equal("BugSubmit", report.Field("action"));
			Assert.Equal("1.0.0", report.Field("buildID"));
			Assert.Equal(PlayerProgress.GetUserID(), report.Field("userID"));
			Assert.Equal("Cake-vanished", report.Field("bugSubject"));
			Assert.Equal("Ants-took-it-by-day", report.Field("bugBody"));
			Assert.Equal(s_pngSignature, report.m_files["screenshot"].Value.Take(8).ToArray());
			Assert.EndsWith(".png", report.m_files["screenshot"].Key);
			// no level in play: no save
			Assert.False(report.m_files.ContainsKey("saveFile"));
			Assert.False(ui.m_bugReportPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_bugReportSubmissionCompletePanel.GetVisibleInHierarchy());
			// After a successful send the subject is cleared and Send enabled again, so the second
			// report below starts empty.
			Assert.Equal("", ui.m_bugReportPanel.m_subjectEditBox.GetText());
			Assert.True(ui.m_bugReportPanel.m_sendButton.IsEnabled());

			// a second report while a save is in play, without a body: the save goes with it, no body field
			GameSystem.Get().SetSaveGame(new SaveGameProto { m_buildID = "1.0.0", m_levelName = "Level02" });
			game.Run("key Cancel", "click BugReportButton", "set m_bugReportPanel.m_subjectEditBox Wall-stuck",
				"click m_bugReportPanel.m_sendButton", "frames 30");
			Posted second = BugPosts(game).Last();
			// Exactly two: the first report was not posted again with the second.
			Assert.Equal(2, BugPosts(game).Length);
			Assert.Equal("Wall-stuck", second.Field("bugSubject"));
			Assert.Null(second.Field("bugBody"));
			SaveGameProto save;
			using (MemoryStream stream = new MemoryStream(second.m_files["saveFile"].Value))
			{
				save = ProtoBuf.Serializer.Deserialize<SaveGameProto>(stream);
			}
			Assert.Equal("Level02", save.m_levelName);
			// The screenshot's name is the save file's name with .png appended, which pairs the
			// two files.
			Assert.Equal(second.m_files["saveFile"].Key + ".png", second.m_files["screenshot"].Key);
			// Any exception thrown during the frames would fail here even if every check above
			// passed.
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void AnEmptySubjectIsRefusedAndAFailedSendKeepsThePanel()
	{
		using (GameRun game = new GameRun())
		{
			UISystem ui = UISystem.Get();
			game.Run("frames 90", "click m_settingsButton", "click BugReportButton", "set m_bugReportPanel.m_bodyEditBox No-subject",
				"click m_bugReportPanel.m_sendButton", "frames 30");
			Assert.Empty(BugPosts(game));
			Assert.Equal("Please describe the issue", ui.m_bugReportPanel.m_statusLabel.GetText());
			Assert.True(ui.m_bugReportPanel.m_statusLabel.GetVisibleInHierarchy());
			Assert.True(ui.m_bugReportPanel.GetVisibleInHierarchy());
			Assert.True(ui.m_bugReportPanel.m_sendButton.IsEnabled());

			// the server down: the error shows on the panel, which keeps what was typed
			game.m_server.Stop();
			// More frames than a successful send takes, so the failed request has ended before the
			// checks.
			game.Run("set m_bugReportPanel.m_subjectEditBox Cake-vanished", "click m_bugReportPanel.m_sendButton", "frames 300");
			Assert.True(ui.m_bugReportPanel.GetVisibleInHierarchy());
			Assert.False(ui.m_bugReportSubmissionCompletePanel.GetVisibleInHierarchy());
			// The text is not pinned down: it only has to be neither the sending text nor the
			// empty-subject text.
			Assert.NotEqual("Sending...", ui.m_bugReportPanel.m_statusLabel.GetText());
			Assert.NotEqual("Please describe the issue", ui.m_bugReportPanel.m_statusLabel.GetText());
			Assert.Equal("Cake-vanished", ui.m_bugReportPanel.m_subjectEditBox.GetText());
			Assert.True(ui.m_bugReportPanel.m_sendButton.IsEnabled());
		}
	}
}

// The check for new builds at start (standalone desktop): queryLatestBuildID.php, the update panel on the splash screen,
// Download from getLatestBuild.php unpacked into the working folder. Each run has its own working folder.
[Collection("Engine")]
public class NewBuildTests
{
	/// <summary>
	/// Changes the process-wide working directory, which is why these tests share the Engine
	/// collection and never run in parallel with its other tests.
	/// </summary>
	sealed class RunFolder : IDisposable
	{
		public readonly string m_path = Path.Combine(Path.GetTempPath(), "game-folder-" + Guid.NewGuid().ToString("N"));
		readonly string m_previous = Directory.GetCurrentDirectory();

		public RunFolder()
		{
			Directory.CreateDirectory(m_path);
			Directory.SetCurrentDirectory(m_path);
		}

		public void Dispose()
		{
			// Restored before the delete, so the folder is no longer the working directory when it
			// is removed.
			Directory.SetCurrentDirectory(m_previous);
			Directory.Delete(m_path, true);
		}
	}

	/// <summary>
	/// Without the zip, a download has nothing to fetch; the failing-download case relies on that.
	/// </summary>
	static void PlaceBuilds(GameRun game, string patcher, string gameBuild, bool zip)
	{
		string builds = Path.Combine(game.m_server.Folder, "builds");
		File.WriteAllText(Path.Combine(builds, "patcher.txt"), patcher);
		File.WriteAllText(Path.Combine(builds, "game.txt"), gameBuild);
		if (zip)
		{
			using (ZipFile file = new ZipFile())
			{
				file.AddEntry("Patcher.exe", Encoding.UTF8.GetBytes("new patcher"));
				file.AddEntry("Patcher_Data/level0", Encoding.UTF8.GetBytes("new patcher data"));
				file.Save(Path.Combine(builds, "build.zip"));
			}
		}
	}

	static GameSettingsProto SettingsOnDisk(GameRun game)
	{
		return ProtoIO.LoadObjectFromFile<GameSettingsProto>(game.m_dataDir, GameConstants.C_SETTINGS_FILE);
	}

	[Fact]
	public void ANewerPatcherIsDownloadedUnpackedIntoTheFolderAndRecorded()
	{
		using (RunFolder folder = new RunFolder())
		{
			// the patcher of the installed build, replaced by the download
			File.WriteAllText("Patcher.exe", "old patcher");
			Directory.CreateDirectory("Patcher_Data");
			// Expected gone afterwards: the old Patcher_Data is replaced, not merged with the new
			// one.
			File.WriteAllText(Path.Combine("Patcher_Data", "stale"), "old");
			byte[] settings;
			using (GameRun game = new GameRun())
			{
				PlaceBuilds(game, "7", "1.0.0", true);
				game.Run("frames 90");
				SplashScreenPanel splash = SplashScreenPanel.Get();
				Assert.Equal(7, GameSystem.Get().m_latestPatcherBuildID);
				Assert.True(splash.m_updateAvailablePanel.GetVisibleInHierarchy());

				Assert.True(game.Run("click DownloadButton", "frames 60"));
				Assert.Equal("new patcher", File.ReadAllText(Path.Combine(folder.m_path, "Patcher.exe")));
				Assert.Equal("new patcher data", File.ReadAllText(Path.Combine(folder.m_path, "Patcher_Data", "level0")));
				Assert.False(File.Exists(Path.Combine(folder.m_path, "Patcher_Data", "stale")));
				Assert.False(Directory.Exists(Path.Combine(folder.m_path, "temp")));
				Assert.Equal(7, SettingsOnDisk(game).m_lastReleasePatcherDownloadedInt);
				Assert.False(splash.m_updateAvailablePanel.GetVisibleInHierarchy());
				Assert.False(splash.m_downloadPanel.GetVisibleInHierarchy());
				Assert.True(splash.m_playButton.IsEnabled());
				Assert.Null(PlayerLoop.LastException);

				Assert.True(game.Run("click m_playButton", "frames 120"));
				Assert.Equal(GameSystem.Get().m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
				// Kept so the next run starts with the settings this run wrote, patcher 7
				// included.
				settings = File.ReadAllBytes(Path.Combine(game.m_dataDir, "settings.dat"));
			}

			// the next start with the same settings: up to date, no update panel
			using (GameRun game = new GameRun())
			{
				// Written before any frames run, so the start-up check reads it.
				File.WriteAllBytes(Path.Combine(game.m_dataDir, "settings.dat"), settings);
				PlaceBuilds(game, "7", "1.0.0", false);
				game.Run("frames 90");
				Assert.False(GameSystem.Get().m_forcePatcherDownload);
				Assert.False(SplashScreenPanel.Get().m_updateAvailablePanel.GetVisibleInHierarchy());
			}
		}
	}

	[Fact]
	public void TheUpdatePanelShowsForANewerGameOrAMissingPatcherOnly()
	{
		using (RunFolder folder = new RunFolder())
		{
			// no build on the server (patcher 0, no game id): no update, even with the patcher missing
			using (GameRun game = new GameRun())
			{
				game.Run("frames 90");
				// The fresh folder has no Patcher.exe, yet with no build on the server the panel
				// stays hidden.
				Assert.True(GameSystem.Get().m_forcePatcherDownload);
				Assert.Equal(GameSystem.Get().m_splashScreenLevel.m_id, SceneManager.GetActiveScene().name);
				Assert.False(SplashScreenPanel.Get().m_updateAvailablePanel.GetVisibleInHierarchy());
			}

			// the patcher up to date, the game newer: the update panel (Download would start the patcher, not run here)
			File.WriteAllText("Patcher.exe", "patcher");
			using (GameRun game = new GameRun())
			{
				// Records patcher 3, equal to the server's, so only the newer game build can bring
				// up the panel.
				ProtoIO.SaveObjectToFile(new GameSettingsProto { m_lastReleasePatcherDownloadedInt = 3 }, game.m_dataDir, GameConstants.C_SETTINGS_FILE);
				PlaceBuilds(game, "3", "1.1.0", false);
				game.Run("frames 90");
				Assert.False(GameSystem.Get().m_forcePatcherDownload);
				Assert.Equal("1.1.0", GameSystem.Get().m_latestGameBuildID);
				Assert.True(SplashScreenPanel.Get().m_updateAvailablePanel.GetVisibleInHierarchy());
			}

			// a patcher never recorded here, and the server has no zip: the download fails on the panel
			using (GameRun game = new GameRun())
			{
				// Patcher.exe exists, but this run's settings record no patcher, so Download goes
				// for the missing zip.
				PlaceBuilds(game, "3", "1.0.0", false);
				game.Run("frames 90", "click DownloadButton", "frames 300");
				SplashScreenPanel splash = SplashScreenPanel.Get();
				Assert.True(splash.m_errorLabel.GetVisibleInHierarchy());
				Assert.False(splash.m_downloadProgress.GetVisibleInHierarchy());
				Assert.False(File.Exists(Path.Combine(folder.m_path, "temp", GameConstants.C_BUILD_ZIP_FILE)));
			}

			// the server down: the check gives up after its wait and the game goes on to the splash screen and Play
			using (GameRun game = new GameRun())
			{
				// Stopped before any frames, so the start-up check fails from its first request.
				game.m_server.Stop();
				game.Run("frames 400");
				Assert.Equal(GameSystem.Get().m_splashScreenLevel.m_id, SceneManager.GetActiveScene().name);
				Assert.False(SplashScreenPanel.Get().m_updateAvailablePanel.GetVisibleInHierarchy());
				Assert.True(game.Run("click m_playButton", "frames 120"));
				Assert.Equal(GameSystem.Get().m_worldMapLevel.m_id, SceneManager.GetActiveScene().name);
			}
		}
	}
}
