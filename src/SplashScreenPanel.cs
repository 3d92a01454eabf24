/*
 * Runs the title screen: it shows the build ID, starts play at a level chosen by run mode and
 * tutorial progress, and drives a self-updater. Start compares saved and latest build numbers to
 * decide whether the patcher, the game, or both need updating. The update coroutine asks
 * DataQuerySystem to download a new patcher, then unpacks and installs it. It waits on
 * SetCurrentDownload, BuildDownloadComplete and BuildDownloadFailed, which are called from outside
 * through Get(). For a game update it then launches the patcher and quits.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;
using System.Diagnostics;
using Ionic.Zip;
using System;

public class SplashScreenPanel : UIControl
{
    public Canvas m_canvas;
    [Space(10)]
    public UIButton m_settingsButton;
    public UIButton m_playButton;
    [Space(10)]
    public UIControl m_updateAvailablePanel;
    public UILabel m_versionLabel;

    public UIControl m_downloadPanel;
    public UISlider m_downloadProgress;
    public UILabel m_statusLabel;
    public UILabel m_errorLabel;

    /// <summary>
    /// Gamestring paths for the status and error text shown during the update.
    /// </summary>
    public string m_downloadString;
    public string m_extractString;
    public string m_deleteString;
    public string m_copyString;
    public string m_cleanupString;
    public string m_doneString;
    public string m_errorString;
    public string m_downloadFailString;

    /// <summary>
    /// Set only in Awake once GameSystem exists; otherwise it stays null.
    /// </summary>
    static SplashScreenPanel m_instance = null;

    /// <summary>
    /// Update flags are decided in Start. m_buildDownloadComplete and m_currentDownload are set
    /// from outside while the coroutine polls them.
    /// </summary>
    private bool m_patcherNeedsUpdate = false;
    private bool m_gameNeedsUpdate = false;
    private bool m_buildDownloadComplete = false;
    private WWW m_currentDownload = null;

    public static SplashScreenPanel Get()
    {
        return m_instance;
    }

    protected override void Awake()
    {
        // With no GameSystem yet, loading it starts with this scene's name and Awake stops here,
        // skipping both the instance assignment and base.Awake.
        if (GameSystem.Get() == null)
        {
            GameSystem.LoadGameSystem(SceneManager.GetActiveScene().name);

            return;
        }
        m_instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        GameSystem gameSys = GameSystem.Get();
        m_versionLabel.SetText(gameSys.m_buildID);

        // A latest patcher ID of 0 or less turns the patcher check off.
        if (gameSys.m_latestPatcherBuildID > 0)
        {
            // An update is needed when forced, when no patcher download was recorded, or when the
            // recorded one is older; recorded 41 against latest 42 sets the flag.
            if (gameSys.m_forcePatcherDownload ||
                gameSys.m_gameSettings.m_lastReleasePatcherDownloadedInt <= 0 ||
                gameSys.m_gameSettings.m_lastReleasePatcherDownloadedInt < gameSys.m_latestPatcherBuildID)
            {
                m_patcherNeedsUpdate = true;
            }
        }

        string currentBuildString = gameSys.m_buildID;
        // An empty latest ID means no game check; any other difference from the running build ID
        // counts, whether older or newer.
        if (gameSys.m_latestGameBuildID != string.Empty &&
            gameSys.m_latestGameBuildID != currentBuildString)
        {
            m_gameNeedsUpdate = true;
        }

        if (m_patcherNeedsUpdate || m_gameNeedsUpdate)
        {
            m_updateAvailablePanel.SetVisible(true);
        }

        // The loading overlay fades out once the screen is set up.
        LoadingPanel.Get().FadeOut();
    }

    public void PlayButtonClicked()
    {
        GameSystem gameSys = GameSystem.Get();
        int tutorialsCompleted = 0;
        // The progress-based modes resume at the first unfinished tutorial: with 2 of 3 completed,
        // m_tutorialLevels[2] loads, and with 3 or more the world map loads.
        switch (gameSys.m_runMode)
        {
            case RunMode.eventDemo:
                // The event demo always starts at the first demo level.
                gameSys.LoadLevel(gameSys.m_demoLevels[0], false, true, false, false);
                break;
            case RunMode.stageDemo:
                gameSys.LoadLevel(gameSys.m_stageDemoLevel, false, true, false, false);
                break;
            case RunMode.alpha:
                tutorialsCompleted = PlayerProgress.GetTutorialLevelsCompleted();
                if (tutorialsCompleted >= gameSys.m_tutorialLevels.Count)
                {
                    gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
                }
                else
                {
                    gameSys.LoadLevel(gameSys.m_tutorialLevels[tutorialsCompleted], false, true, false, false);
                }
                break;
            case RunMode.standalone:
                tutorialsCompleted = PlayerProgress.GetTutorialLevelsCompleted();
                if (tutorialsCompleted >= gameSys.m_tutorialLevels.Count)
                {
                    gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
                }
                else
                {
                    gameSys.LoadLevel(gameSys.m_tutorialLevels[tutorialsCompleted], false, true, false, false);
                }
                break;
            case RunMode.freeDemo:
                tutorialsCompleted = PlayerProgress.GetTutorialLevelsCompleted();
                if (tutorialsCompleted >= gameSys.m_tutorialLevels.Count)
                {
                    gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
                }
                else
                {
                    gameSys.LoadLevel(gameSys.m_tutorialLevels[tutorialsCompleted], false, true, false, false);
                }
                break;
            case RunMode.twitchDemo:
                tutorialsCompleted = PlayerProgress.GetTutorialLevelsCompleted();
                if (tutorialsCompleted >= gameSys.m_tutorialLevels.Count)
                {
                    gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
                }
                else
                {
                    gameSys.LoadLevel(gameSys.m_tutorialLevels[tutorialsCompleted], false, true, false, false);
                }
                break;
            case RunMode.steam:
                tutorialsCompleted = PlayerProgress.GetTutorialLevelsCompleted();
                if (tutorialsCompleted >= gameSys.m_tutorialLevels.Count)
                {
                    gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
                }
                else
                {
                    gameSys.LoadLevel(gameSys.m_tutorialLevels[tutorialsCompleted], false, true, false, false);
                }
                break;
            case RunMode.kartridge:
                tutorialsCompleted = PlayerProgress.GetTutorialLevelsCompleted();
                if (tutorialsCompleted >= gameSys.m_tutorialLevels.Count)
                {
                    gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
                }
                else
                {
                    gameSys.LoadLevel(gameSys.m_tutorialLevels[tutorialsCompleted], false, true, false, false);
                }
                break;
            case RunMode.debug:
                // Debug mode always starts at the configured startup level.
                gameSys.LoadLevel(gameSys.m_defaultStartupLevel.m_id, false, true, false, false);
                break;
		}
    }

    public void SettingsButtonClicked()
    {
        UISystem.Get().m_settingsPanel.ToggleVisible();
    }

    //------------
    // UPDATER
    //------------

    public void DownloadButtonClicked()
    {
        StartCoroutine(UpdatePatcherAndGame());
    }

    public IEnumerator UpdatePatcherAndGame()
    {
        GameSystem gameSys = GameSystem.Get();
        DataQuerySystem dataQuery = DataQuerySystem.Get();

        // Play stays disabled through the update until a download error or the end of a
        // patcher-only update enables it again.
        m_playButton.SetEnabled(false);
        m_updateAvailablePanel.SetVisible(false);

        if (m_patcherNeedsUpdate)
        {
            m_downloadPanel.SetVisible(true);
            m_currentDownload = null;
            m_downloadProgress.SetCurrentValue(0.0f);
            m_downloadProgress.SetVisible(true);
            m_statusLabel.SetTextFromGamestringPath(m_downloadString);
            // Reset so that an earlier completion cannot end this wait loop.
            m_buildDownloadComplete = false;

            dataQuery.DownloadBuild(GameConstants.C_BUILD_ZIP_FILE);

            // Polls every 0.05 seconds until BuildDownloadComplete is called; progress shows only
            // once SetCurrentDownload has supplied the request.
            while (m_buildDownloadComplete == false)
            {
                if (m_currentDownload != null)
                {
                    // An error on a finished request ends the coroutine with play enabled again
                    // and the download panel still showing.
                    if (m_currentDownload.isDone == true &&
                        m_currentDownload.error != null)
                    {
                        m_errorLabel.SetText(m_currentDownload.error + "\n" + GameStrings.String(m_errorString));
                        m_errorLabel.SetVisible(true);
                        m_playButton.SetEnabled(true);
                        yield break;
                    }
                    m_downloadProgress.SetCurrentValue(m_currentDownload.progress);
                }
                yield return new WaitForSeconds(0.05f);
            }
            m_downloadProgress.SetVisible(false);

            m_statusLabel.SetTextFromGamestringPath(m_extractString);

            // The zip is read from the temp directory and extracted into its extract subfolder,
            // overwriting files already there.
            using (ZipFile zip = ZipFile.Read(GameConstants.C_TEMP_DIR + GameConstants.C_BUILD_ZIP_FILE))
            {
                zip.ExtractAll(GameConstants.C_TEMP_DIR + GameConstants.C_EXTRACT_DIR, ExtractExistingFileAction.OverwriteSilently); 
            }

            m_statusLabel.SetTextFromGamestringPath(m_deleteString);
            // Only the patcher executable and data folder for this build's debug or release
            // flavour are deleted, and only if they exist.
            if (gameSys.m_debugOrRelease == DebugOrRelease.release && File.Exists(GameConstants.C_PATCHER_EXE_FILE_WIN))
            {
                File.Delete(GameConstants.C_PATCHER_EXE_FILE_WIN);
            }
            else if (gameSys.m_debugOrRelease == DebugOrRelease.debug && File.Exists(GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN))
            {
                File.Delete(GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN);
            }

            if (gameSys.m_debugOrRelease == DebugOrRelease.release && Directory.Exists(GameConstants.C_PATCHER_DATA_DIR_WIN))
            {
                Directory.Delete(GameConstants.C_PATCHER_DATA_DIR_WIN, true);
            }
            else if (gameSys.m_debugOrRelease == DebugOrRelease.debug && Directory.Exists(GameConstants.C_PATCHER_DEBUG_DATA_DIR_WIN))
            {
                Directory.Delete(GameConstants.C_PATCHER_DEBUG_DATA_DIR_WIN, true);
            }

            m_statusLabel.SetTextFromGamestringPath(m_copyString);
            // The extracted files are copied out before the temp folder they sit in is removed.
            Util.DirectoryCopy(GameConstants.C_TEMP_DIR + GameConstants.C_EXTRACT_DIR, string.Empty, true);

            m_statusLabel.SetTextFromGamestringPath(m_cleanupString);
            // Deletes the whole temp directory, downloaded zip included.
            Directory.Delete(GameConstants.C_TEMP_DIR, true);

            m_statusLabel.SetTextFromGamestringPath(m_doneString);
            // Recording the new patcher ID stops Start from offering the same patcher update again
            // unless it is forced.
            gameSys.m_gameSettings.m_lastReleasePatcherDownloadedInt = gameSys.m_latestPatcherBuildID;
            gameSys.WriteGameSettingsToDisk();

            // A short pause keeps the done message visible.
            yield return new WaitForSeconds(0.125f);
        }

        if (m_gameNeedsUpdate)
        {
            // A game update hands off to the patcher executable for this build's flavour and then
            // quits the game.
            Process p = new Process();
            if (gameSys.m_debugOrRelease == DebugOrRelease.release)
            {
                p.StartInfo.FileName = GameConstants.C_PATCHER_EXE_FILE_WIN;
            }
            else if (gameSys.m_debugOrRelease == DebugOrRelease.debug)
            {
                p.StartInfo.FileName = GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN;
            }
            p.Start();

            Application.Quit();
        }
        else
        {
            // After a patcher-only update, the title screen returns with play enabled.
            m_downloadPanel.SetVisible(false);
            m_playButton.SetEnabled(true);
        }
    }

    public void BuildDownloadComplete()
    {
        m_buildDownloadComplete = true;
    }

    public void BuildDownloadFailed()
    {
        // Hides the progress bar and shows the failure status and error text.
        m_downloadProgress.SetVisible(false);
        m_statusLabel.SetTextFromGamestringPath(m_downloadFailString);
        m_errorLabel.SetTextFromGamestringPath(m_errorString);
        m_errorLabel.SetVisible(true);
    }

    public void SetCurrentDownload(WWW www)
    {
        // Handing over the request lets the wait loop show its progress and catch its error.
        m_currentDownload = www;
    }
}
