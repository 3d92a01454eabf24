/*
 * Drives the game with a player's input lines through GameRun, then checks what settings,
 * languages, the almanac, credits and the unlock panels leave behind: engine state, audio mixer
 * values and files in the data folder. Every test touches static engine state (the PlayerLoop and
 * the singletons reached through Get()), and the Engine collection keeps xUnit from running them
 * in parallel with other classes in that collection. Several tests restart on the same data folder
 * so that what was written on close is read back at start. Most tests end by asserting that no
 * exception reached the player loop.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Through the start: settings, languages, almanac, credits and the new-unlock panel, from the splash screen and the world map.
[Collection("Engine")]
public class SettingsAlmanacTests
{
	static float Mixer(string name)
	{
		// The value is in decibels: the tests compare it with Util.PercentToDB of a slider value,
		// or with -80 when that sound is switched off.
		float value;
		// GetFloat returns false for a name that is not an exposed parameter of the mixer, so a
		// mistyped name fails here instead of yielding 0.
		Assert.True(AudioEngine.Get().m_masterMixer.GetFloat(name, out value));
		return value;
	}

	static UILabel Label(string name)
	{
		// Find looks the object up by name in the host's UI, and the cast fails if that object is
		// not a label.
		return (UILabel)UnityPlayer.Host.Find(name);
	}

	// the start again on the same data folder: the settings and progress files are read back
	static void Restart(GameRun game)
	{
		UnityPlayer.Host.Start();
		// Run returns false once the game has asked to quit, as the exit button shows below, so
		// true here means the restarted game is still running after the splash wait.
		Assert.True(game.Run("frames 90"));
	}

	// the name the almanac shows for a creep: its unit's (the start's unit prefab where it has one)
	static string CreepName(string page)
	{
		// Find returns null for an unknown page name, so a wrong name throws here. The expected
		// text comes from the same string table the almanac uses, so no language's creep names are
		// fixed in the test.
		return GameStrings.String(UnityPlayer.MasterPanels.s_creepPages.Find(p => p.name == page).m_creep.m_displayName);
	}

	static void ToWorldMap(GameRun game)
	{
		// Gives the splash screen 90 frames and the map 120 frames to load after Play; the panel
		// check makes sure the map is up before a test acts on it.
		Assert.True(game.Run("frames 90", "click m_playButton", "frames 120"));
		Assert.NotNull(WorldMapPanel.Get());
	}

	[Fact]
	public void SettingsFromTheSplashScreenAreAppliedWrittenOnCloseAndReadAtTheNextStart()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_settingsButton", "frames 2");
			SettingsPanel settings = UISystem.Get().m_settingsPanel;
			Assert.True(settings.GetVisibleInHierarchy());
			// Opening the settings pauses the game, and closing them unpauses it, as checked
			// further down.
			Assert.True(GameSystem.Get().GetPaused());
			// the desktop controls show
			Assert.True(settings.m_resolutionsDropdown.GetVisibleInHierarchy());
			Assert.True(settings.m_exitToDesktopButton.GetVisibleInHierarchy());
			Assert.False(settings.m_tosButton.GetVisibleInHierarchy());
			Assert.False(settings.m_restartLevelButton.GetVisibleInHierarchy());
			// The dropdown starts on the current screen size, which is 1920 wide, as asserted
			// again before Apply.
			Assert.Equal("1920x1080", settings.m_resolutionsDropdown.CurrentSelectionText());

			// Volume and sound on/off reach the mixer at once, without Apply.
			game.Run("set m_settingsPanel.m_musicVolumeSlider 0.5", "set m_settingsPanel.m_fxOnCheckbox false");
			Assert.Equal(Util.PercentToDB(0.5f), Mixer("PlayerMusicVolumeSetting"));
			Assert.Equal(-80f, Mixer("PlayerFXVolumeSetting"));
			// the volume is kept while the sound is off, and heard again once it is on
			game.Run("set m_settingsPanel.m_fxVolumeSlider 0.25");
			Assert.Equal(-80f, Mixer("PlayerFXVolumeSetting"));
			// Turning music off and on again brings back the stored 0.5 rather than a default.
			game.Run("set m_settingsPanel.m_musicOnCheckbox false", "set m_settingsPanel.m_musicOnCheckbox true");
			Assert.Equal(Util.PercentToDB(0.5f), Mixer("PlayerMusicVolumeSetting"));

			// display: nothing changes until Apply
			game.Run("set m_settingsPanel.m_resolutionsDropdown 0", "set m_settingsPanel.m_qualityDropdown 2", "set m_settingsPanel.m_fullscreenCheckbox true");
			// The width is still 1920: resolution, quality and fullscreen stay pending while Apply
			// is enabled.
			Assert.Equal(1920, Screen.width);
			Assert.True(settings.m_applyButton.IsEnabled());
			// Dropdown index 0 turns out to be 1280x720 once applied; three frames are given for
			// the change to land.
			game.Run("click m_settingsPanel.m_applyButton", "frames 3");
			Assert.Equal(1280, Screen.width);
			Assert.Equal(720, Screen.height);
			Assert.True(Screen.fullScreen);
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			// Apply goes back to disabled once nothing is pending.
			Assert.False(settings.m_applyButton.IsEnabled());

			// The file is deleted first, so finding it after Cancel proves that closing the panel
			// writes it.
			File.Delete(Path.Combine(game.m_dataDir, "settings.dat"));
			game.Run("key Cancel", "frames 2");
			Assert.False(settings.GetVisibleInHierarchy());
			Assert.False(GameSystem.Get().GetPaused());
			Assert.True(File.Exists(Path.Combine(game.m_dataDir, "settings.dat")));

			Restart(game);
			ProtoClasses.GameSettingsProto read = GameSystem.Get().m_gameSettings;
			// These values come from the file written on close, not from memory kept across the
			// restart.
			Assert.Equal(0.5f, read.m_musicVolume);
			Assert.Equal(0.25f, read.m_sfxVolume);
			Assert.False(read.m_sfxOn);
			Assert.True(read.m_musicOn);
			Assert.Equal(2, read.m_qualityLevel);
			// FX stays at -80 after the restart because it is still off, even though its volume of
			// 0.25 was kept.
			Assert.Equal(-80f, Mixer("PlayerFXVolumeSetting"));
			Assert.Equal(Util.PercentToDB(0.5f), Mixer("PlayerMusicVolumeSetting"));
			game.Run("key Cancel", "frames 2");
			settings = UISystem.Get().m_settingsPanel;
			// The panel's controls are filled from the read settings as well, not only the
			// settings object.
			Assert.Equal(0.25f, settings.m_fxVolumeSlider.GetCurrentValueFloat());
			Assert.False(settings.m_fxOnCheckbox.GetChecked());

			// Run returns false after the quit request, and the player loop only records that
			// request, so the test goes on to check it.
			Assert.False(game.Run("click m_settingsPanel.m_exitToDesktopButton"));
			Assert.True(PlayerLoop.QuitRequested);
			Assert.Null(PlayerLoop.LastException);
		}
	}
	[Fact]
	public void ALanguageChangeRelabelsTheScreensAndIsLoadedAtTheNextStart()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_settingsButton", "frames 2");
			SettingsPanel settings = UISystem.Get().m_settingsPanel;
			Assert.Equal("Settings", Label("TitleLabel").GetText());
			Assert.Equal("Resolution", settings.m_resolutionsLabel.GetText());
			Assert.Equal("Quit", settings.m_exitToDesktopButton.GetText());
			// The dropdown lists each language by its own name, with French at index 1.
			Assert.Equal("Français", settings.m_languageDropdown.m_dropdown.options[1].text);

			// The dropdown index is the enum value; the switch relabels the open panel within one
			// frame and is stored in the settings at once.
			game.Run("set m_settingsPanel.m_languageDropdown 1", "frames 1");
			Assert.Equal(SupportedLanguages.french, GameStrings.Get().m_language);
			Assert.Equal("Options", Label("TitleLabel").GetText());
			Assert.Equal("Résolution", settings.m_resolutionsLabel.GetText());
			Assert.Equal("Quitter", settings.m_exitToDesktopButton.GetText());
			Assert.Equal((int)SupportedLanguages.french, GameSystem.Get().m_gameSettings.m_language);

			// a key the language file lacks would show blank: every screen's key is in each language's file
			foreach (SupportedLanguages language in Enum.GetValues(typeof(SupportedLanguages)))
			{
				// Each language is chosen by casting it to its dropdown index.
				game.Run("set m_settingsPanel.m_languageDropdown " + (int)language, "frames 1");
				Assert.Equal(language, GameStrings.Get().m_language);
				Assert.NotEqual("", settings.m_applyButton.GetText());
				Assert.NotEqual("", GameStrings.String("UI/WorldMapPanel/ShowLeaderboard"));
			}
			// Index 3 is left selected (German, as asserted after the restart), and Cancel closes
			// the panel, which writes the choice.
			game.Run("set m_settingsPanel.m_languageDropdown 3", "key Cancel", "frames 2");

			Restart(game);
			Assert.Equal(SupportedLanguages.german, GameStrings.Get().m_language);
			ToWorldMap(game);
			// Looked up after the restart, so this label was set from German at start, not by a
			// dropdown change.
			UIButton mapSettings = (UIButton)UnityPlayer.Host.Find("WorldMapSettingsButton");
			Assert.Equal("Einstellungen", mapSettings.GetText());
			game.Run("click WorldMapSettingsButton", "frames 2");
			Assert.Equal("Einstellungen", Label("TitleLabel").GetText());
			// The reopened dropdown shows the stored index 3.
			Assert.Equal(3, UISystem.Get().m_settingsPanel.m_languageDropdown.CurrentSelectionIndex());
			// the world map's own labels are relabelled too
			game.Run("set m_settingsPanel.m_languageDropdown 1");
			Assert.Equal("Options", mapSettings.GetText());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void EveryKeyOfTheEnglishStringsHasATextInEachLanguage()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_settingsButton", "frames 2");
			// The English table is read raw: each line is key=text, and every key found in it must
			// have a text in every language.
			string[] lines = UnityEngine.Resources.Load<TextAsset>("GameStrings").text.Split('\n');
			foreach (SupportedLanguages language in Enum.GetValues(typeof(SupportedLanguages)))
			{
				game.Run("set m_settingsPanel.m_languageDropdown " + (int)language, "frames 1");
				Assert.Equal(language, GameStrings.Get().m_language);
				foreach (string line in lines)
				{
					// Keeps the text before the first '=': for example, "Test/Day=Day …" gives
					// "Test/Day".
					string key = line.Substring(0, line.IndexOf('='));
					// The message names both the language and the key, so a failure says which
					// text is missing.
					Assert.True(GameStrings.String(key) != "", language + " has no text for " + key);
				}
			}
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void AParameterShorterThanItsLengthLimitIsShownWhole()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90");
			// A resource registered under a language's table name replaces that table. The tag
			// reads m_currentDay from the state passed in, with 2 as its length limit.
			PlayerLoop.RegisterResource("GameStrings_vi", new TextAsset("Test/Day=Day <d=m_currentDay,2/> of 12"));
			GameStrings.Get().LoadLanguage(SupportedLanguages.vietnamese);
			// Day 3 has one digit, under the limit of 2, so it comes out neither padded nor cut.
			Assert.Equal("Day 3 of 12", GameStrings.String("Test/Day", new ProtoClasses.GameStateProto { m_currentDay = 3 }));
		}
	}

	[Fact]
	public void TheAlmanacShowsOnlyUnlockedPagesAndRecordsTheViewedOnes()
	{
		using (GameRun game = new GameRun())
		{
			ToWorldMap(game);
			// pages unlocked by levels played before
			PlayerProgress.UnlockTowerPage("Strawberry");
			PlayerProgress.UnlockCreepPage("Ant");
			PlayerProgress.UnlockCreepPage("Spider");
			AlmanacPanel almanac = UISystem.Get().m_almanacPanel;

			game.Run("click m_almanacButton", "frames 1");
			Assert.True(almanac.GetVisibleInHierarchy());
			Assert.True(GameSystem.Get().GetPaused());
			// Each time the almanac opens it counts one use; this is the first.
			Assert.Equal(1, PlayerProgress.GetAlamanacUsage());
			Assert.True(almanac.m_towerPanel.GetVisibleInHierarchy());
			Assert.Equal("Strawberry Tower", almanac.m_towerNameLabel.GetText());
			// The first page has no Previous button.
			Assert.False(almanac.m_previousPageButton.GetVisibleInHierarchy());
			// Only the tower page has been shown so far, so Ant is not yet viewed.
			Assert.False(PlayerProgress.HasCreepPageBeenViewed("Ant"));

			// the locked Frosting tower and Worm creep stay hidden: Next goes from the only tower to Ant and Spider
			game.Run("click m_almanacPanel.m_nextPageButton");
			Assert.True(almanac.m_creepPanel.GetVisibleInHierarchy());
			Assert.Equal(CreepName("Ant"), almanac.m_creepPage1.m_creepNameLabel.GetText());
			Assert.Equal(CreepName("Spider"), almanac.m_creepPage2.m_creepNameLabel.GetText());
			// Two creeps fit on one page, so with Ant and Spider unlocked the creep section is a
			// single page with no Next.
			Assert.False(almanac.m_nextPageButton.GetVisibleInHierarchy());
			// Showing a creep page marks its creeps as viewed; the locked Worm never showed, so it
			// stays unviewed.
			Assert.True(PlayerProgress.HasCreepPageBeenViewed("Spider"));
			Assert.False(PlayerProgress.HasCreepPageBeenViewed("Worm"));

			game.Run("click m_almanacPanel.m_previousPageButton");
			Assert.Equal("Strawberry Tower", almanac.m_towerNameLabel.GetText());
			Assert.False(almanac.m_previousPageButton.GetVisibleInHierarchy());
			game.Run("click AlmanacCreepsButton");
			Assert.True(almanac.m_creepPanel.GetVisibleInHierarchy());
			Assert.False(almanac.m_nextPageButton.GetVisibleInHierarchy());
			game.Run("click AlmanacTowersButton");
			Assert.True(almanac.m_towerPanel.GetVisibleInHierarchy());
			game.Run("click AlmanacCloseButton", "frames 1");
			Assert.False(almanac.GetVisibleInHierarchy());
			Assert.False(GameSystem.Get().GetPaused());

			// the Almanac key opens it, Cancel closes it; a page unlocked since shows in its place (Ant, Worm, Spider)
			PlayerProgress.UnlockCreepPage("Worm");
			game.Run("key Almanac", "frames 1");
			Assert.True(almanac.GetVisibleInHierarchy());
			// With three creeps the pages are Ant and Worm, then Spider alone, so the second slot
			// hides and Next goes away.
			game.Run("click m_almanacPanel.m_nextPageButton");
			Assert.Equal(CreepName("Worm"), almanac.m_creepPage2.m_creepNameLabel.GetText());
			game.Run("click m_almanacPanel.m_nextPageButton");
			Assert.Equal(CreepName("Spider"), almanac.m_creepPage1.m_creepNameLabel.GetText());
			Assert.False(almanac.m_creepPage2.GetVisibleInHierarchy());
			Assert.False(almanac.m_nextPageButton.GetVisibleInHierarchy());
			game.Run("key Cancel", "frames 1");
			Assert.False(almanac.GetVisibleInHierarchy());

			Restart(game);
			// Viewed pages, unlocks and the usage count (2, one per opening) all survive the
			// restart, so they are written to the progress file.
			Assert.True(PlayerProgress.HasCreepPageBeenViewed("Ant"));
			Assert.True(PlayerProgress.HasCreepPageBeenViewed("Worm"));
			Assert.True(PlayerProgress.TowerPageUnlocked("Strawberry"));
			Assert.False(PlayerProgress.TowerPageUnlocked("Frosting"));
			Assert.Equal(2, PlayerProgress.GetAlamanacUsage());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// left at the last creep page (Spider, no Next), the almanac opened by Level07's new creep panel shows Ant's page with Next
	[Fact]
	public void TheNewCreepPanelOpensTheAlmanacAtTheCreepsPageWithTheNextPageButton()
	{
		using (GameRun game = new GameRun())
		{
			ToWorldMap(game);
			PlayerProgress.UnlockCreepPage("Worm");
			PlayerProgress.UnlockCreepPage("Spider");
			game.Unlock("Level07");
			// The level is played from its map popup, then UnlockContinueButton is clicked before
			// the almanac is used.
			game.Run("click Level07", "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60", "click UnlockContinueButton", "frames 1");
			AlmanacPanel almanac = UISystem.Get().m_almanacPanel;
			// Creeps then Next leaves the almanac on its last creep page, the place the new creep
			// panel has to move away from.
			game.Run("key Almanac", "frames 1", "click AlmanacCreepsButton", "click m_almanacPanel.m_nextPageButton");
			Assert.Equal(CreepName("Spider"), almanac.m_creepPage1.m_creepNameLabel.GetText());
			Assert.False(almanac.m_nextPageButton.GetVisibleInHierarchy());

			// Cancel closes the almanac; clicking the new creep panel reopens it at the first
			// creep page, not where it was left.
			game.Run("key Cancel", "frames 1", "click m_newCreepPanel", "frames 1");
			Assert.True(almanac.GetVisibleInHierarchy());
			Assert.Equal(CreepName("Ant"), almanac.m_creepPage1.m_creepNameLabel.GetText());
			Assert.True(almanac.m_nextPageButton.GetVisibleInHierarchy());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void TheUnlockPanelOpensTheAlmanacAtTheUnlockedTower()
	{
		using (GameRun game = new GameRun())
		{
			ToWorldMap(game);
			PlayerProgress.UnlockTowerPage("Strawberry");
			PlayerProgress.UnlockTowerPage("Frosting");
			// An UnlockData built in code, with string-table keys for its title and name and the
			// second tower page as its almanac page.
			UnlockData unlock = ScriptableObject.CreateInstance<UnlockData>();
			unlock.m_panelTitle = "UI/AlmanacPanel/Towers";
			unlock.m_name = "Almanac/Frosting/Name";
			unlock.m_almanacPage = UnityPlayer.MasterPanels.s_towerPages[1];
			NewThingUnlockedPanel panel = UISystem.Get().m_newThingUnlockedPanel;
			// shown by the level after its victory
			panel.ShowPanel(unlock);
			Assert.Equal("Frosting Tower", panel.m_unlockNameLabel.GetText());
			// The button is enabled only when the unlock carries an almanac page, as the case with
			// a null page at the end shows.
			Assert.True(panel.m_unlockButton.IsEnabled());

			game.Run("click m_newThingUnlockedPanel.m_unlockButton", "frames 1");
			AlmanacPanel almanac = UISystem.Get().m_almanacPanel;
			Assert.True(almanac.GetVisibleInHierarchy());
			Assert.Equal("Frosting Tower", almanac.m_towerNameLabel.GetText());
			// Previous shows because this tower page comes after Strawberry's, and both are
			// unlocked.
			Assert.True(almanac.m_previousPageButton.GetVisibleInHierarchy());

			// an unlock without a tower page leaves the button off
			game.Run("key Cancel");
			unlock.m_almanacPage = null;
			panel.ShowPanel(unlock);
			Assert.False(panel.m_unlockButton.IsEnabled());
			Assert.Null(PlayerLoop.LastException);
		}
	}

	[Fact]
	public void CreditsShowAContributorWhoseLinkOpensAfterTheExternalLinkPanelAsks()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_settingsButton", "click SettingsCreditsButton", "frames 1");
			CreditsPanel credits = UISystem.Get().m_creditsPanel;
			Assert.True(credits.GetVisibleInHierarchy());
			Assert.True(credits.m_creditsExplorerPanel.GetVisibleInHierarchy());
			Assert.False(credits.m_contributorPanel.GetVisibleInHierarchy());

			// A contributor's page replaces the list; link buttons without a link are hidden, here
			// the third.
			game.Run("click CreditsContributor1");
			Assert.True(credits.m_contributorPanel.GetVisibleInHierarchy());
			Assert.False(credits.m_creditsExplorerPanel.GetVisibleInHierarchy());
			Assert.Equal("Alex Baker", credits.m_contributorNameLabel.GetText());
			Assert.Equal("Design and programming.", credits.m_contributorBioLabel.GetText());
			Assert.Equal("example.com", credits.m_webLinkButtons[0].GetText());
			Assert.Equal("@example", credits.m_webLinkButtons[1].GetText());
			Assert.False(credits.m_webLinkButtons[2].GetVisibleInHierarchy());

			ExternalLinkPanel external = UISystem.Get().m_externalLinkPanel;
			// A link does not open at once: the external link panel first shows the whole address.
			game.Run("click CreditsWebLink2");
			Assert.True(external.GetVisibleInHierarchy());
			Assert.Equal("http://www.twitter.com/example", external.m_linkLabel.GetText());
			// OpenURL's request shows up on the console here, so stdout is swapped for a
			// StringWriter and put back in finally even if the click throws, which keeps output
			// for later tests.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				game.Run("click ExternalLinkOkButton");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("OpenURL: http://www.twitter.com/example", log.ToString());
			Assert.False(external.GetVisibleInHierarchy());

			// Cancel steps back: from a contributor to the list, then closes the credits; the settings stay open
			game.Run("key Cancel");
			Assert.True(credits.m_creditsExplorerPanel.GetVisibleInHierarchy());
			// The attributions page is reached from the list and left by its own back button
			// before the credits close.
			game.Run("click AttributionsButton", "frames 1");
			Assert.True(credits.m_attributionsPanel.GetVisibleInHierarchy());
			Assert.StartsWith("Sounds, fonts", Label("AttributionsLabel").GetText());
			game.Run("click AttributionsBackButton", "click CreditsCloseButton", "frames 1");
			Assert.False(credits.GetVisibleInHierarchy());
			Assert.True(UISystem.Get().m_settingsPanel.GetVisibleInHierarchy());
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
