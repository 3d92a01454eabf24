/*
 * Runs the game's session flow and its fixed-step simulation from one persistent singleton.
 * Startup loads settings and progress, then picks a first level. LoadLevel resets every subsystem
 * and loads the scene, and the level's Awake calls LevelAwakeComplete, which either starts day 1
 * or rebuilds a requested save through SetState. FixedUpdate advances units, abilities and effects
 * one game loop at a time in a set order, while four pause flags combine into Time.timeScale. Each
 * day or night transition appends a GameStateProto to m_saveGame, which is signed and written to
 * the save, resume and replay folders, and finished sessions and endless scores are posted to a
 * server.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.Networking;
using ProtoClasses;
using System;
using UnityEngine.Audio;
using UnityEngine.Events;

/// <summary>
/// Singleton that lives on the master scene. Awake stores the newest instance in m_instance and
/// marks the object DontDestroyOnLoad, so the same GameSystem and its session state survive every
/// level scene load. Most other systems reach it through Get(), and many methods here assume the
/// UISystem, UnitSystem, Player and Level singletons already exist.
/// </summary>
public class GameSystem : MonoBehaviour
{
    /////////////////////////////
    //Externally visible values//
    /////////////////////////////
    public string m_buildID;
    /// <summary>
    /// Sent with play session uploads next to m_buildID; nothing else in this class reads it.
    /// </summary>
    public int m_releaseID;
    /// <summary>
    /// Compared with the patcher version recorded in the settings file. LoadGameSettingsFromDisk
    /// raises the stored m_lastReleasePatcherDownloadedInt to this value when it is higher and
    /// writes the settings back.
    /// </summary>
    public int m_patcherThatShipsWithThisBuild;
    public string m_loadingScene;

    /// <summary>
    /// Fallback startup level. LoadStartupLevel uses it only when no run-mode branch applies and no
    /// valid debug startup level was given.
    /// </summary>
    public LevelData m_defaultStartupLevel;
    public LevelData m_splashScreenLevel;
    public string m_stageDemoLevel;
    public LevelData m_stageDemoCompleteSplashScreenLevel;
    public LevelData m_worldMapLevel;
    public List<LevelData> m_levelList;

    public List<LevelData> m_releaseLevelList;
    public List<LevelData> m_freeDemoLevelList;

    /// <summary>
    /// Besides being reported with uploads, this decides whether WriteSaveToDisk writes anything:
    /// when it is false, that method returns at once. The resume and score replay writers do not
    /// check it.
    /// </summary>
    public bool m_debuggingEnabled = true;
    /// <summary>
    /// Read only in Start, where it is combined with the standalone run mode, desktop platform and
    /// non-editor checks before CheckForNewBuilds is started.
    /// </summary>
    public bool m_checkForUpdates = true;
    public bool m_logEndlessWavesToFile = false;
    /// <summary>
    /// LevelOver shows the post-level survey instead of the result panel only when all of these
    /// hold: this flag is set, the level was won, the run mode is not eventDemo, PlayerProgress
    /// enables the survey for the level, and the level is not in m_tutorialLevels.
    /// </summary>
    public bool m_postLevelSurveysEnabled = false;
    /// <summary>
    /// In eventDemo mode, setting this makes UploadPlaySessionData report demoMode and
    /// debuggingEnabled as 0, so the session is submitted as a normal one.
    /// </summary>
    public bool m_useLiveLeaderboardInDemoMode = false;

    public GameSettingsProto m_gameSettings;
    public DebugSettings m_debugSettings;

    public RunMode m_runMode = RunMode.alpha;

    /// <summary>
    /// Aspect ratio filters for ResolutionsList. Each flag admits the native resolutions whose
    /// width/height ratio, formatted to two decimals, is 1.25, 1.33, 1.60 or 1.78 respectively.
    /// </summary>
    public bool m_support5_4 = false;
    public bool m_support4_3 = false;
    public bool m_support16_10 = true;
    public bool m_support16_9 = true;

    public bool m_testScreenshotEnabled = false;
    /// <summary>
    /// Size of the region TestScreenshotCoroutine reads from the screen starting at pixel (0, 0).
    /// It is not scaled to the current screen size.
    /// </summary>
    public int m_testScreenshotWidth = 1080;
    public int m_testScreenshotHeight = 1080;
	
    /// <summary>
    /// Almanac pages that UnlockAlmanacPagesForDemo unlocks by asset name. This happens in Start
    /// for the eventDemo, freeDemo and twitchDemo run modes, and again in ResetDemo.
    /// </summary>
    public List<CreepAlmanacData> m_demoCreepPagesUnlocked = new List<CreepAlmanacData>();
    public List<TowerAlmanacData> m_demoTowerPagesUnlocked = new List<TowerAlmanacData>();
    /// <summary>
    /// Level IDs played in order in eventDemo mode; m_demoModeLevelIndex indexes this list.
    /// LoadStartupLevel takes the demo branch only when the first entry exists in m_levelData.
    /// </summary>
    public List<string> m_demoLevels;
    /// <summary>
    /// Tutorial level IDs in play order. NextLevel indexes this list with the number of completed
    /// tutorials. Levels listed here never get a resume save or a post-level survey.
    /// </summary>
    public List<string> m_tutorialLevels;

    /// <summary>
    /// When set, LevelOver shows the result panel without waiting m_victoryPanelDelay.
    /// </summary>
    public bool m_runningBalanceTest = false;

    /// <summary>
    /// Random generator state captured right after LevelAwakeComplete seeds UnityEngine.Random with
    /// the level's m_endlessSeed. Each load of a level with the same seed therefore yields the same
    /// state.
    /// </summary>
    public UnityEngine.Random.State m_randomState;

    ////////////////////
    //More game values//
    ////////////////////
    public AudioData m_themeMusic;
    public AudioData m_cakeSliceStolenSound;

    public GameObject m_debugDot;

    public GameObject m_steamworksPrefab;

    /// <summary>
    /// Abilities whose casts are in progress; FixedUpdate calls CastThink on each one once per game
    /// loop. AbilityCastStart adds to this list directly, but removal always goes through
    /// m_abilitiesComplete.
    /// </summary>
    public List<AbilCommand> m_abilitiesBeingCast { get; private set; }
    /// <summary>
    /// Abilities that AbilityCastComplete reported as finished. At the start of the next tick
    /// FixedUpdate removes them from m_abilitiesBeingCast and clears this list, so the cast list is
    /// not changed while the CastThink loop iterates it.
    /// </summary>
    List<AbilCommand> m_abilitiesComplete = new List<AbilCommand>();
    /// <summary>
    /// Effects ticked every game loop. Removal is deferred in the same way:
    /// UnRegisterPersistentEffect queues the effect in m_deadPersistentEffects, and
    /// CleanUpDeadPersistentEffects removes and destroys it after the effect loop.
    /// </summary>
    List<PersistentEffect> m_activePersistentEffects = new List<PersistentEffect>();
    List<PersistentEffect> m_deadPersistentEffects = new List<PersistentEffect>();

    /// <summary>
    /// Maps unit IDs stored in older saves to current prefab IDs. SetState swaps a saved ID found
    /// here before spawning, so a save holding "Cake" spawns "CakeStrawberry". Each lookup is a
    /// single step, not a chain.
    /// </summary>
    public Dictionary<string, string> m_unitIDUpdates { get; private set; }

    public Dictionary<string, LevelData> m_levelData { get; private set; }

    //only true when gameplay is happening
    public bool m_levelLoaded { get; private set; }
    public bool m_hardMode { get; private set; } //adjusts difficulty via hard mode
    public bool m_replayMode { get; private set; } //set when running a replay, does not include score attack replays
    /// <summary>
    /// Set by StartEndlessChallenge, or by SetState when it loads a night beyond the level's
    /// m_dayCount. ResetGameState clears it on every level load. While set, LevelOver submits a
    /// score instead of saving level progress, and no resume save is written.
    /// </summary>
    public bool m_endlessMode { get; private set; }

    /// <summary>
    /// The four pause sources are kept separately and combined with OR by GetPaused, so clearing
    /// one does not unpause while another is still set. m_hiddenPause stops time without pausing
    /// audio or showing the paused label.
    /// </summary>
    bool m_paused;
    bool m_debugPause;
    bool m_hiddenPause;
    bool m_steamOverlayPause;
    public bool m_cancelCommandEnabled = true;
    public bool m_abilitiesEnabled = true;
    public bool m_unitSelectionEnabled = true;
    
    /// <summary>
    /// Assigned in Awake; Get returns null until some GameSystem has awoken.
    /// </summary>
    static GameSystem m_instance = null;

    /// <summary>
    /// Time scale restored when every pause flag clears. SetGameSpeed updates it even while paused,
    /// so the new speed applies on unpause.
    /// </summary>
    float m_unpauseTimeScale = 1.0f;
    /// <summary>
    /// Counts the FixedUpdate ticks that actually simulated. TransitionToNextDayOrNight and
    /// LevelAwakeComplete reset it to 0, so cast records and their playback use loop numbers
    /// relative to the start of the current day or night.
    /// </summary>
    public int m_gameLoop { get; private set; }

    public FPSCounter m_fpsCounter;

    /// <summary>
    /// Seconds left in the day/night transition. TransitionToNextDayOrNight sets it to
    /// C_TRANSITION_TIME, and Update counts it down only while a level is loaded and no pause,
    /// including the tutorial pause, is active.
    /// </summary>
    float m_transitionTimeRemaining;
    /// <summary>
    /// Real-time seconds to wait before the result or survey panel appears. It uses unscaled time,
    /// so it still elapses after LevelOver has set the hidden pause.
    /// </summary>
    public float m_victoryPanelDelay = 0.125f;
    /// <summary>
    /// Day or night stinger started by TransitionToNextDayOrNight. It is kept so the next
    /// transition can stop it, and LoadLevelCoroutine kills it when entering the splash or world
    /// map level.
    /// </summary>
    AudioInstance m_activeTransitionSound;

    //special pause the tutorial levels can trigger at certain points; indicates that gameplay is paused for them to do something tutorialy
    public bool m_specialTutorialPause { get; private set; }

    ////////////////////
    //More level state//
    ////////////////////
    public string m_activeLevelID { get; private set; }
    /// <summary>
    /// Set to the outgoing m_activeLevelID in LoadLevelCoroutine just before the new ID is
    /// recorded.
    /// </summary>
    public string m_previousLevelID { get; private set; }

    //state data for the active level
    public int m_victoryLevel { get; private set; } //0 = all cake stolen, 1 = stolen cake, 2 = touched cake, 3 = untouched
    /// <summary>
    /// Increased by IncrementSpiceCollected and stored in each GameStateProto. It is passed to
    /// PlayerProgress.SaveLevelProgress when a non-endless level ends.
    /// </summary>
    public int m_spiceCollected { get; private set; }
    public bool m_isDay { get; private set; }
    /// <summary>
    /// Day number, starting at 1 once a level starts. It increases only when
    /// AdvanceToNextDayOrNight moves from night to day, so a day and the night after it share the
    /// same number.
    /// </summary>
    public int m_currentDay { get; private set; }

    //save data for the active level
    public SaveGameProto m_saveGame { get; private set; }
    /// <summary>
    /// State most recently appended by SaveState. AbilityCastStart records each new cast into it,
    /// so casts land in the state saved at the start of the current day or night.
    /// </summary>
    ProtoClasses.GameStateProto m_currentSaveGameState;

    /// <summary>
    /// Save requested by LoadState or LoadStateAndSetDay. It is held across the scene load until
    /// LevelAwakeComplete sees it and calls SetState, which clears it at the end. Null means the
    /// level starts fresh at day 1.
    /// </summary>
    SaveGameProto m_saveGameToLoad;
    int m_stateIndexToLoad = 0;
    /// <summary>
    /// Used only when m_dayNumToLoad is above -1. In that case SetState takes the day/night flag
    /// from here and not from the stored state.
    /// </summary>
    bool m_dayNightToLoad;
    /// <summary>
    /// File name for m_saveGame in the save folder. NewSaveGame generates it once per level load,
    /// and WriteSaveToDisk uses it when no name is passed.
    /// </summary>
    string m_saveFile = string.Empty;
    /// <summary>
    /// A value of -1 means use the day recorded in the loaded state. LoadState resets it to -1,
    /// while LoadStateAndSetDay sets an explicit day.
    /// </summary>
    int m_dayNumToLoad = -1;

    /// <summary>
    /// State being replayed. FixedUpdate scans its m_abilitiesCast on each tick while ability
    /// playback is on. AdvanceToNextDayOrNight clears it, so playback covers only the day or night
    /// that was loaded.
    /// </summary>
    ProtoClasses.GameStateProto m_currentLoadGameState;

    /// <summary>
    /// True while PlaybackNights runs. It suppresses save writing in TransitionToNextDayOrNight and
    /// LevelOver, and it makes SetTutorialPause ignore pause requests.
    /// </summary>
    bool m_playingBackNights = false;
    bool m_abilityPlaybackEnabled = false;

    /// <summary>
    /// Server row ID of the uploaded play session, or -1 when there is none. UploadPlaySessionData
    /// sets it from the server reply, and UploadScoreData skips submission while it is -1.
    /// </summary>
    public int m_playSessionDataID { get; private set; }
    /// <summary>
    /// Replay files, keyed and valued by file name. For files written by
    /// WriteSaveToDiskAsScoreReplay, that name is the level ID.
    /// </summary>
    public Dictionary<string, string> m_replaySaveFiles { get; private set; }

    /// <summary>
    /// When set, the next LevelOver call starts the endless challenge instead of ending the level;
    /// LevelOver clears the flag before doing so.
    /// </summary>
    bool m_loadingIntoScoreAttackReplay;

    /// <summary>
    /// Position of the current level in m_demoLevels in eventDemo mode. NextLevel increments it and
    /// shows the demo complete panel once it equals the list length.
    /// </summary>
    int m_demoModeLevelIndex;

    public bool m_tutorialCancelMessageDisplayed = false;

    ///////////////////////////////////////
    //score attack mode state information//
    ///////////////////////////////////////
    float m_levelStartTime;
    /// <summary>
    /// Unscaled time at which the endless challenge started. It is the base for the session time
    /// that UploadScoreData sends and for its per-second damage values.
    /// </summary>
    float m_endlessStartTime;
    /// <summary>
    /// True from the start of a score form submission until the request completes, whether it
    /// succeeded or failed.
    /// </summary>
    public bool m_waitingOnScoreSubmit { get; private set; }

    /// <summary>
    /// Set by StepHotkeyPushed to run one game loop while paused. FixedUpdate clears it after that
    /// tick and re-applies the debug pause.
    /// </summary>
    bool m_stepHotkeyDown;

    public DebugOrRelease m_debugOrRelease { get; private set; }

    /// <summary>
    /// Set by CheckForNewBuilds when the patcher executable for the current debug or release target
    /// is missing from disk.
    /// </summary>
    public bool m_forcePatcherDownload { get; private set; }
    /// <summary>
    /// Patcher build number parsed from the server reply in CheckForNewBuilds; it stays 0 until
    /// that query completes.
    /// </summary>
    public int m_latestPatcherBuildID { get; private set; }
    /// <summary>
    /// Raw reply text of the game build query, stored without parsing.
    /// </summary>
    public string m_latestGameBuildID { get; private set; }

    public bool m_socialIsAuthenticated { get; private set; }
    /// <summary>
    /// Set in Start when a mobile screen wider than 16:9 was narrowed to a 16:9 resolution.
    /// </summary>
    public bool m_widerThan16by9 { get; private set; }

    AudioInstance m_themeMusicInstance;

    /// <summary>
    /// While set, LoadStartupLevel waits before loading the first level. CheckForNewBuilds clears
    /// it once both of its replies arrive, and LoadStartupLevel clears it itself after
    /// c_serverMessageWaitTimeout seconds of unscaled time.
    /// </summary>
    bool m_waitingOnBuildCheck;
    float m_checkForBuildStartTime;
    const float c_serverMessageWaitTimeout = 4.2f;

    //allows a level scene to be loaded from the scene itself before game system awareness
    static string m_debugStartupLevel = string.Empty;

    /// <summary>
    /// Entry point for a level scene opened directly. It remembers the level name and loads the
    /// master scene, whose GameSystem later reaches LoadStartupLevel. The stored name is used there
    /// only in run modes the earlier branches do not catch.
    /// </summary>
    public static void LoadGameSystem(string startupLevel)
    {
        m_debugStartupLevel = startupLevel;
        SceneManager.LoadScene(GameConstants.C_MASTER_SCENE_NAME);
    }

    public static GameSystem Get()
    {
        return m_instance;
    }

    /// <summary>
    /// Resets the session fields, indexes the levels, fills m_unitIDUpdates and does platform and
    /// run-mode setup. It ends by loading m_loadingScene when no LoadingPanel exists yet. In the
    /// kartridge mode it may instead quit and return before reaching that step.
    /// </summary>
    void Awake()
    {
        m_instance = this;
        m_activeLevelID = string.Empty;
        m_previousLevelID = string.Empty;
        m_levelData = new Dictionary<string, LevelData>();
        m_replaySaveFiles = new Dictionary<string, string>();
        m_specialTutorialPause = false;

        m_victoryLevel = 0;
        m_spiceCollected = 0;
        m_levelLoaded = false;
        m_gameLoop = 0;
        m_isDay = true;
        m_currentDay = 0;

        m_abilitiesBeingCast = new List<AbilCommand>();

        m_playSessionDataID = -1;

        m_waitingOnScoreSubmit = false;

        m_forcePatcherDownload = false;
        m_latestPatcherBuildID = 0;
        m_latestGameBuildID = string.Empty;

        m_socialIsAuthenticated = false;

        m_widerThan16by9 = false;

        m_debugOrRelease = DebugOrRelease.release;

        // Each LevelData is indexed by its m_id. When two entries share an ID, the later one
        // overwrites the earlier, and LoadLevel rejects any name that is not a key here.
        for(int levelIndex = 0; levelIndex < m_levelList.Count; levelIndex++)
        {
            LevelData levelData = m_levelList[levelIndex];
            m_levelData[levelData.m_id] = levelData;
        }

        m_unitIDUpdates = new Dictionary<string, string>();

        //Unit name changes
        m_unitIDUpdates["Rock2x1"] = "Wheat";

        //Cake prefab name changes
        m_unitIDUpdates["Cake4x3"] = "CakeStrawberry";
        m_unitIDUpdates["Cake"] = "CakeStrawberry";

        m_fpsCounter = new FPSCounter();

        if (GetPlatformType() == PlatformType.mobile)
        {
            // Mobile builds are capped at 60 frames per second.
            Application.targetFrameRate = 60;
        }

        // Keeps this object alive across SceneManager.LoadScene calls, together with the
        // steamworks child created below; this is what lets session state persist between levels.
        DontDestroyOnLoad(gameObject);

        if (m_runMode == RunMode.steam)
        {
            // Parented under this object so it shares the DontDestroyOnLoad lifetime.
            GameObject steamworks = Instantiate(m_steamworksPrefab);
            steamworks.transform.SetParent(transform);
        }

        if (m_runMode == RunMode.kartridge)
        {
            //bail if we need to run in websafe mode
            if (Kongregate.KartridgeBindings.KongregateAPI_RestartWithKartridgeIfNeeded(GameConstants.C_KARTRIDGE_GAME_ID))
            {
                // The return after quitting also skips loading m_loadingScene below.
                Application.Quit();
                return;
            }

            //prepare the Kartridge
            Kartridge.Initialize();
        }

        //load a scene to get the LoadingPanel going if one is not already present
        if (!LoadingPanel.Get())
        {
            // Loaded in single mode, so it replaces the current scene; only DontDestroyOnLoad
            // objects such as this one carry over.
            SceneManager.LoadScene(m_loadingScene);
        }
    }

    /// <summary>
    /// Runs once after Awake in a fixed order. Settings are loaded before the language is applied,
    /// core systems are initialized before persistent progress is loaded, and the UI lists are
    /// filled before the startup level coroutine begins. Network checks run as coroutines, so Start
    /// itself does not wait for them.
    /// </summary>
    void Start()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // Work around for mobile platforms crashing because of unhandled input event in Standalone Input Module
        if (GetPlatformType() == PlatformType.mobile)
        {
            GetComponentInChildren<StandaloneInputModule>().DeactivateModule();
        }


        //load settings file and configure some settings
        LoadGameSettingsFromDisk();
        UISystem.Get().ChangeLanguage((SupportedLanguages)m_gameSettings.m_language);

        //set the screen size, failing over to a standard resolution if the initial size is not in the supported list
        if (Application.isEditor == false && GetPlatformType() == PlatformType.desktop && m_runMode != RunMode.twitchDemo)
        {
            // refreshRate is zeroed here, as it is in ResolutionsList, so the Contains check
            // compares only width and height.
            Resolution initialRes = new Resolution();
            initialRes.width = Screen.width;
            initialRes.height = Screen.height;
            initialRes.refreshRate = 0;

            List<Resolution> resList = ResolutionsList();
            if (!resList.Contains(initialRes))
            {
                // The fallback is the last entry of the supported list. ResolutionsList never
                // returns an empty list, so this index is valid.
                Resolution resToUse = resList[resList.Count - 1];
                Screen.SetResolution(resToUse.width, resToUse.height, Screen.fullScreen);
            }
        }
		else if(GetPlatformType() == PlatformType.mobile && Screen.width * 100 / Screen.height > 177)
		{
			// Screens wider than 16:9 are narrowed. The check width*100/height uses integer math,
			// and an exact 16:9 screen gives 177. For 2340x1080, 2340*100/1080 = 216 > 177, so the
			// resolution becomes 1080*16/9 = 1920 by 1080.
			Screen.SetResolution(Screen.height * 16 / 9, Screen.height, Screen.fullScreen);
			m_widerThan16by9 = true;
		}

        //initialize core systems that configure their state dynamically
        Player.Get().Initialize();
        UnitSystem.Get().Initialize();

        //load persistent data from disk
        PlayerProgress.Load();
        LeaderboardCache.Load();

        //populate the list of replay saves that a user has access to
        SetUpReplaySaveList();

        //extra initialization for specific product types
        if (m_runMode == RunMode.eventDemo || m_runMode == RunMode.freeDemo || m_runMode == RunMode.twitchDemo)
        {
            UnlockAlmanacPagesForDemo();
        }

        //populate the level selection dialog
        List<string> levelIDList = new List<string>();
        // The level select list gets every key of m_levelData, in the dictionary's enumeration
        // order.
        foreach (KeyValuePair<string, LevelData> pair in m_levelData)
        {
            levelIDList.Add(pair.Key);
        }
        UISystem.Get().m_levelSelectList.PopulateList(levelIDList);

        //populate the list of saved games
        UISystem.Get().m_saveSelectList.PopulateList(GetSaveGameList());

        //check for build updates in standalone mode
        if (m_runMode == RunMode.standalone && GetPlatformType() == PlatformType.desktop && Application.isEditor == false && m_checkForUpdates)
        {
            StartCoroutine(CheckForNewBuilds());
        }

        //upload the hardware info once
        if (PlayerProgress.HasUploadedHardwareInfo() == false)
        {
            // The upload is only marked done once the server accepts it. Until then it is
            // attempted again on each launch.
            StartCoroutine(UploadHardwareInfo());
        }

        //authenticate for mobile game center services
        if (GetPlatformType() == PlatformType.mobile && m_runMode != RunMode.eventDemo)
        {
            // The callback stores the result. SocialReportAchievementProgress and
            // SocialReportTotalHighScore report nothing until this has reported success.
            Social.localUser.Authenticate((bool success, string error) =>
            {
                m_socialIsAuthenticated = success;
            });
        }

        //Transition to the Splash screen state
        StartCoroutine(LoadStartupLevel());
    }

    /// <summary>
    /// Per-frame work outside the fixed simulation step. Audio, UI, data queries, the player and
    /// the level update every frame. Unit and grid frame updates and the transition countdown stop
    /// while any pause or the tutorial pause is active.
    /// </summary>
    void Update()
    {
        m_fpsCounter.FrameUpdate();

        AudioEngine.Get().FrameUpdate();

        UISystem.Get().FrameUpdate();

        DataQuerySystem.Get().FrameUpdate();

        Player.Get().FrameUpdate();

        if (m_levelLoaded)
        {
            Level.Get().FrameUpdate();
        }

        if (GetPaused() == false && m_specialTutorialPause == false)
        {
            UnitSystem.Get().FrameUpdate();

            Grid.Get().FrameUpdate();

            if (m_levelLoaded && m_transitionTimeRemaining > 0.0f)
            {
                // Clamped at 0, so the value passed to the transition updates never goes negative.
                // For example, 0.02 s left with a 0.033 s frame gives 0.
                m_transitionTimeRemaining = Mathf.Max(m_transitionTimeRemaining - Time.deltaTime, 0.0f);

                Level.Get().TransitionUpdate(m_transitionTimeRemaining);

                UnitSystem.Get().TransitionUpdate(m_transitionTimeRemaining);
            }
        }

        // Single-step support. Unity does not call FixedUpdate while Time.timeScale is 0, so the
        // debug and normal pauses are lifted here to let the next FixedUpdate run the stepped
        // tick. That tick then restores the debug pause.
        if (GetPaused() && m_stepHotkeyDown)
        {
            m_debugPause = false;
            m_paused = false;
            UpdatePauseState();
        }

        if (m_runMode == RunMode.kartridge)
        {
            Kartridge.FrameUpdate();
        }
    }

    /// <summary>
    /// One simulation tick. It runs only when the game is not paused or a single step was
    /// requested, and it is skipped during the tutorial pause. The order is: ability playback and
    /// casts, workers and structures, projectile collisions, persistent effects, recording last
    /// positions, Level.Think, enemy and projectile Think, dead unit cleanup, scoring and VFX.
    /// </summary>
    void FixedUpdate()
    {
        UnitSystem unitSys = UnitSystem.Get();

        // If FixedUpdate runs several times in one frame after a step, only the first pass
        // simulates, because that pass re-enables the debug pause and clears the step flag below.
        if (GetPaused() == false || m_stepHotkeyDown)
        {
            if (m_specialTutorialPause == false)
            {
                // Only ticks that simulate advance the counter, so paused time and the tutorial
                // pause do not move it.
                m_gameLoop++;

                AudioEngine.Get().Think();

                // Replays recorded casts. Each AbilityCastDataProto whose m_castStartGameLoop
                // equals the current loop number is started on the structure with the recorded
                // caster tag. Loop numbers restart at 0 on every transition, so a cast recorded at
                // loop 120 of a night fires at loop 120 of its replay. Casters that are missing or
                // have no ability are skipped.
                if (m_abilityPlaybackEnabled && m_currentLoadGameState != null)
                {
                    for (int castIndex = 0; castIndex < m_currentLoadGameState.m_abilitiesCast.Count; castIndex++)
                    {
                        AbilityCastDataProto castData = m_currentLoadGameState.m_abilitiesCast[castIndex];

                        if (castData.m_castStartGameLoop == m_gameLoop)
                        {
                            StructureUnit caster = unitSys.StructureUnitWithTag(castData.m_casterUnitTag);
                            if (caster && caster.m_abil)
                            {
                                caster.m_abil.PlaybackCastStart(castData);
                            }
                        }
                    }
                }

                for (int completeIndex = 0; completeIndex < m_abilitiesComplete.Count; completeIndex++)
                {
                    m_abilitiesBeingCast.Remove(m_abilitiesComplete[completeIndex]);
                }
                m_abilitiesComplete.Clear();

                for (int abilIndex = 0; abilIndex < m_abilitiesBeingCast.Count; abilIndex++)
                {
                    m_abilitiesBeingCast[abilIndex].CastThink();
                }

                for (int workerIndex = 0; workerIndex < unitSys.m_activeWorkerUnits.Count; workerIndex++)
                {
                    unitSys.m_activeWorkerUnits[workerIndex].Think();
                }

                for (int structIndex = 0; structIndex < unitSys.m_activeStructureUnits.Count; structIndex++)
                {
                    unitSys.m_activeStructureUnits[structIndex].Think();
                }

                for (int projectileIndex = 0; projectileIndex < unitSys.m_activeProjectileUnits.Count; projectileIndex++)
                {
                    unitSys.m_activeProjectileUnits[projectileIndex].CheckCollisions();
                }

                for (int effectIndex = 0; effectIndex < m_activePersistentEffects.Count; effectIndex++)
                {
                    m_activePersistentEffects[effectIndex].Think();
                }
                // Effects that unregistered themselves during their Think calls are removed and
                // destroyed right after the loop.
                CleanUpDeadPersistentEffects();

                // Enemies, cake chunks and projectiles record their last position, and projectiles
                // also their rotation, before Level.Think and the unit Think calls below run.
                for (int enemyIndex = 0; enemyIndex < unitSys.m_activeEnemyUnits.Count; enemyIndex++)
                {
                    unitSys.m_activeEnemyUnits[enemyIndex].UpdateLastPosition();
                }

                for (int cakeIndex = 0; cakeIndex < unitSys.m_activeCakeChunks.Count; cakeIndex++)
                {
                    unitSys.m_activeCakeChunks[cakeIndex].UpdateLastPosition();
                }

                for (int projectileIndex = 0; projectileIndex < unitSys.m_activeProjectileUnits.Count; projectileIndex++)
                {
                    unitSys.m_activeProjectileUnits[projectileIndex].UpdateLastPosition();
                    unitSys.m_activeProjectileUnits[projectileIndex].UpdateLastRotation();
                }

                if (m_levelLoaded)
                {
                    Level.Get().Think();
                }

                //make sure that all of the units do their processing after all of the transforms have been updated
                for (int unitIndex = 0; unitIndex < unitSys.m_activeEnemyUnits.Count; unitIndex++)
                {
                    // Units already marked as not alive are skipped; they stay in the list until
                    // CleanUpDeadUnits runs after these loops.
                    if (unitSys.m_activeEnemyUnits[unitIndex].m_isAlive)
                    {
                        unitSys.m_activeEnemyUnits[unitIndex].Think();
                    }
                }
                for (int unitIndex = 0; unitIndex < unitSys.m_activeProjectileUnits.Count; unitIndex++)
                {
                    if (unitSys.m_activeProjectileUnits[unitIndex].m_isAlive)
                    {
                        unitSys.m_activeProjectileUnits[unitIndex].Think();
                    }
                }

                // Dead units are cleaned up once per tick, after all the unit Think calls.
                unitSys.CleanUpDeadUnits();

                ScoreSystem.Get().Think();

                VFXManager.Get().Think();

                // Consistency check: after CleanUpDeadUnits, no enemy in the active list should be
                // dead, so any such enemy is printed with the game loop number.
                for (int unitIndex = 0; unitIndex < unitSys.m_activeEnemyUnits.Count; unitIndex++)
                {
                    if (!unitSys.m_activeEnemyUnits[unitIndex].m_isAlive)
                    {
                        print(m_gameLoop + " | " + unitSys.m_activeEnemyUnits[unitIndex].name + " is dead, but still in enemy units. This is very bad, please let Dana know immediately!");
                    }
                }
            }
        }

        // Ends a single step. The debug pause is restored, the step flag cleared, and the
        // simulated positions pushed to every unit transform.
        if(m_stepHotkeyDown)
        {
            m_debugPause = true;
            UpdatePauseState();
            m_stepHotkeyDown = false;

            UnitSystem.Get().PushPositionToAllUnitTransforms();
        }

        // During the tutorial pause only Level.Think runs, so level logic continues while units,
        // abilities and the loop counter stay frozen.
        if (m_specialTutorialPause && m_levelLoaded)
        {
            Level.Get().Think();
        }
    }

    /// <summary>
    /// Called with true when the app goes to the background, and the resume save is written then.
    /// WriteResumeSaveToDisk itself skips menus, tutorials, endless runs and levels that are still
    /// loading.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            WriteResumeSaveToDisk();
        }
    }

    void OnApplicationQuit()
    {
        WriteResumeSaveToDisk();
    }

    public void StepHotkeyPushed()
    {
        m_stepHotkeyDown = true;
    }

    /// <summary>
    /// Sets the speed used while unpaused. While paused, only the stored value changes and
    /// UpdatePauseState applies it on unpause. TransitionToNextDayOrNight resets the speed to 1 at
    /// each new day.
    /// </summary>
    public void SetGameSpeed(float speed)
    {
        m_unpauseTimeScale = speed;
        if (GetPaused() == false)
        {
            Time.timeScale = speed;
        }
    }

    /// <summary>
    /// The hidden pause stops time without pausing audio or showing the paused label. LevelOver
    /// sets it after a defeat and at the end of an endless run; LevelAwakeComplete and
    /// StartEndlessChallenge clear it.
    /// </summary>
    public void SetHiddenPause(bool paused)
    {
        m_hiddenPause = paused;
        UpdatePauseState();
    }

    public void SetPaused(bool paused)
    {
        m_paused = paused;
        UpdatePauseState();
    }

    /// <summary>
    /// Freezes gameplay without touching Time.timeScale. It sets the flag that FixedUpdate and
    /// Update check, and sets animator speed to 0 on every active enemy and structure, or back to 1
    /// when unpausing. Pause requests are ignored during night playback, but unpausing is always
    /// applied.
    /// </summary>
    public void SetTutorialPause(bool paused)
    {
        UnitSystem unitSys = UnitSystem.Get();

        if (paused && m_playingBackNights) //can't pause during state playback
        {
            return;
        }

        m_specialTutorialPause = paused;

        float animSpeed = paused ? 0.0f : 1.0f;
        for (int enemyIndex = 0; enemyIndex < unitSys.m_activeEnemyUnits.Count; enemyIndex++)
        {
            unitSys.m_activeEnemyUnits[enemyIndex].m_animator.speed = animSpeed;
        }
        for (int structIndex = 0; structIndex < unitSys.m_activeStructureUnits.Count; structIndex++)
        {
            unitSys.m_activeStructureUnits[structIndex].m_animator.speed = animSpeed;
        }
    }

    public void SetSteamOverlayPause(bool paused)
    {
        m_steamOverlayPause = paused;
        UpdatePauseState();
    }

    public void ToggleDebugPause()
    {
        m_debugPause = !m_debugPause;
        UpdatePauseState();
    }

    //states that really cause a pause override the time scale value and call these
    void UpdatePauseState()
    {
        // Applies the combined pause. When paused, the time scale becomes 0 and, unless the pause
        // is hidden, all audio is paused; when unpaused, audio and m_unpauseTimeScale are
        // restored. While the tutorial pause is active this changes nothing, and SetTutorialPause
        // does not call it when that pause ends.
        bool paused = GetPaused();

        if (m_specialTutorialPause) //special tutorial pause already overrides the time scale
        {
            return;
        }

        if (paused)
        {
            if (m_hiddenPause == false)
            {
                AudioListener.pause = true;
            }
            Time.timeScale = 0.0f;
        }
        else
        {
            AudioListener.pause = false;
            Time.timeScale = m_unpauseTimeScale;
        }

        // The label shows only for a visible pause: if m_hiddenPause is set, time stops but the
        // label stays hidden, even when m_paused is set too.
        UISystem.Get().m_pausedLabel.SetVisible(paused && m_hiddenPause == false);
    }

    public bool GetPaused()
    {
        return m_debugPause || m_paused || m_hiddenPause || m_steamOverlayPause;
    }

    /// <summary>
    /// Clears per-level gameplay state before a new scene loads. The victory level starts at
    /// C_MAX_VIC_LEVEL and only goes down during play. Pause flags other than the hidden pause are
    /// left unchanged.
    /// </summary>
    void ResetGameState()
    {
        m_specialTutorialPause = false;
        m_victoryLevel = GameConstants.C_MAX_VIC_LEVEL;
        m_spiceCollected = 0;
        m_gameLoop = 0;
        m_isDay = true;
        m_currentDay = 0;
        m_transitionTimeRemaining = 0.0f;
        m_endlessMode = false;
        m_hiddenPause = false;

        m_activePersistentEffects.Clear();
        m_deadPersistentEffects.Clear();

        m_abilitiesBeingCast.Clear();
        m_abilitiesComplete.Clear();

        m_playSessionDataID = -1;
    }

    /// <summary>
    /// Lowers the victory level to at most 2. A failure record is added only when the level is
    /// still above 2. For example, 3 becomes 2 and adds a record, while 2 stays 2 and 1 stays 1
    /// without records.
    /// </summary>
    public void CakeTouched(Unit touchingCreep)
    {
        if (m_victoryLevel > 2)
        {
            FailureDataProto failureData = new FailureDataProto();
            failureData.night = m_currentDay;
            failureData.victoryLevel = 2;
            failureData.creep = touchingCreep.name;
            failureData.creepHP = touchingCreep.m_currentHP;
            DataCollection.Get().failureData.Add(failureData);
        }

        m_victoryLevel = Mathf.Min(m_victoryLevel, 2);
    }

    /// <summary>
    /// Records a failure only when the level drops from above 1, then sets it to 1 and checks
    /// whether any cake remains. The level drops to 0 and the game ends in defeat only when the
    /// cake unit has no HP left and no cake chunk is still alive.
    /// </summary>
    public void CakeStolen(Unit stealingCreep)
    {
        if (m_victoryLevel > 1)
        {
            FailureDataProto failureData = new FailureDataProto();
            failureData.night = m_currentDay;
            failureData.victoryLevel = 1;
            failureData.creep = stealingCreep.name;
            failureData.creepHP = stealingCreep.m_currentHP;
            DataCollection.Get().failureData.Add(failureData);
        }

        m_victoryLevel = 1;
        AudioEngine.Play(m_cakeSliceStolenSound);

        bool complete = true;
        UnitSystem unitSys = UnitSystem.Get();
        if (unitSys.m_cakeUnit.m_currentHP > 0)
        {
            complete = false;
        }
        else
        {
            for (int chunkIndex = 0; chunkIndex < unitSys.m_activeCakeChunks.Count; chunkIndex++)
            {
                if (unitSys.m_activeCakeChunks[chunkIndex].m_isAlive)
                {
                    complete = false;
                    break;
                }
            }
        }

        if (complete)
        {
            m_victoryLevel = 0;

            LevelOver(false);
        }
    }

    /// <summary>
    /// Chooses the first level once systems that register in their Start methods are ready. While a
    /// build check is pending, it polls every 10 ms of real time and gives up after
    /// c_serverMessageWaitTimeout seconds; a check started at 3.0 s stops blocking at 7.2 s.
    /// </summary>
    IEnumerator LoadStartupLevel()
    {
        //wait for a frame so systems that register themselves with the start functions are active before we move on
        yield return new WaitForEndOfFrame();

        while(m_waitingOnBuildCheck)
        {
            if(Time.unscaledTime >= (m_checkForBuildStartTime + c_serverMessageWaitTimeout))
            {
                m_waitingOnBuildCheck = false;
            }

            yield return new WaitForSecondsRealtime(0.01f);
        }

        // The listed run modes all open the splash level; eventDemo does so only when its first
        // demo level exists. Other cases, such as RunMode.debug or an eventDemo with no valid
        // first demo level, fall through to the debug startup level and then to
        // m_defaultStartupLevel.
        if (m_runMode == RunMode.eventDemo && m_demoLevels.Count > 0 && m_levelData.ContainsKey(m_demoLevels[0]))
        {
            LoadLevel(m_splashScreenLevel.m_id, false, false);
        }
        else if (m_runMode == RunMode.stageDemo)
        {
            LoadLevel(m_splashScreenLevel.m_id, false, false);
        }
        else if(m_runMode == RunMode.alpha || m_runMode == RunMode.standalone || m_runMode == RunMode.steam || m_runMode == RunMode.kartridge || m_runMode == RunMode.freeDemo || m_runMode == RunMode.twitchDemo)
        {
            LoadLevel(m_splashScreenLevel.m_id, false, false);
        }
        else if(m_debugStartupLevel != string.Empty && m_levelData.ContainsKey(m_debugStartupLevel))
        {
            LoadLevel(m_debugStartupLevel);
        }
        else if (m_levelData.ContainsKey(m_defaultStartupLevel.m_id))
        {
            LoadLevel(m_defaultStartupLevel.m_id);
        }
        else
        {
            print("Terrible things have happened! The game is quite broken!");
        }
    }

    /// <summary>
    /// Public entry point for every level change, and unknown names are rejected before any state
    /// changes. It records the replay flags, stops audio, fades the screen or hides the fader, then
    /// leaves the teardown and scene load to LoadLevelCoroutine.
    /// </summary>
    public void LoadLevel(string levelName, bool hardMode = false, bool fadeScreen = true, bool replayMode = false, bool loadingIntoScoreAttackReplay = false)
    {
        if (m_levelData.ContainsKey(levelName) == false)
        {
            print("ERROR Level " + levelName + " does not exist!");
            return;
        }

        m_loadingIntoScoreAttackReplay = loadingIntoScoreAttackReplay;
        m_replayMode = replayMode;

        //If we are going from the splash screen to the world map, don't kill the sounds so we can play the loop seamlessly
        if(!(m_activeLevelID == m_splashScreenLevel.m_id && levelName == m_worldMapLevel.m_id))
        {
            AudioEngine.KillAllInstances(true);
        }

        //fade the screen to black before loading
        if (fadeScreen && GetPlatformType() != PlatformType.mobile)
        {
            UISystem.Get().FadeScreen();
        }
        else
        {
            // Mobile never uses the fade; LoadLevelCoroutine shows the loading panel there instead
            // when fadeScreen is set.
            UISystem.Get().m_screenFader.SetVisible(false);
        }

        StartCoroutine(LoadLevelCoroutine(levelName, hardMode, fadeScreen));
    }

    /// <summary>
    /// Waits until the end of the frame so the fade or loading panel can render, then tears down
    /// the old level and resets every subsystem before calling SceneManager.LoadScene. The new
    /// level is not active when this returns; the level prefab's Awake later calls
    /// LevelAwakeComplete.
    /// </summary>
    IEnumerator LoadLevelCoroutine(string levelName, bool hardMode, bool fadeScreen)
    {
        if(GetPlatformType() == PlatformType.mobile && fadeScreen)
        {
            LoadingPanel.Get().SetVisible(true);
        }
        yield return new WaitForEndOfFrame();

        Level currentLevel = Level.Get();
        if (currentLevel)
        {
            currentLevel.Cleanup();
        }

        // Cleared before the resets, so Update stops calling Level.FrameUpdate until
        // LevelAwakeComplete sets it again.
        m_levelLoaded = false;

        //primary cleanup of the old state
        Player.Get().ResetSystem();
        UnitSystem.Get().ResetSystem(); //this clears the grid and we should not call anything that would rely on the grid state to be valid until the Level has validated the grid
        UISystem.Get().ResetSystem(); //to clean up from any mode
        ScoreSystem.Get().Reset();
        ResetGameState(); //game system state data
        VFXManager.Get().DeactivateAllVFX();

        m_previousLevelID = m_activeLevelID;

        //record the name of the level we are going to load so we know to use correct data configurations for setting up shop
        m_activeLevelID = levelName;

        //make sure UI has the right value displayed, even if not in demo mode where it is meaningful
        UISystem.Get().m_levelSelectList.m_currentLevelLabel.SetText(levelName);

        //Start the world theme music playing when transitioning to the world map
        if (levelName == m_splashScreenLevel.m_id || levelName == m_worldMapLevel.m_id)
        {
            // The theme starts only if it is not already playing, so going from the splash level
            // to the world map does not restart it.
            AudioEngine.KillInstance(m_activeTransitionSound);

            if (AudioEngine.IsInstancePlaying(m_themeMusicInstance) == false)
            {
                m_themeMusicInstance = AudioEngine.Play(m_themeMusic);
            }
        }

        switch (m_runMode)
        {
            case RunMode.eventDemo:
                //advance to the next level if we are in demo mode
                m_demoModeLevelIndex = 0;
                // Finds the level's position in m_demoLevels; a level that is not in the list
                // leaves the index at 0.
                for (int demoLevelIndex = 0; demoLevelIndex < m_demoLevels.Count; demoLevelIndex++)
                {
                    if (levelName == m_demoLevels[demoLevelIndex])
                    {
                        m_demoModeLevelIndex = demoLevelIndex;
                        break;
                    }
                }
                break;
            default:
                break;
        }

        // Single-mode load: the old scene's objects are destroyed, and only DontDestroyOnLoad
        // objects remain.
        SceneManager.LoadScene(levelName);

        if (fadeScreen == false)
        {
            UISystem.Get().m_screenFader.SetVisible(false);
        }

        // Base time for session uploads and for each GameStateProto's m_timeElapsed. It uses
        // unscaled time, so pauses and speed changes still count.
        m_levelStartTime = Time.unscaledTime;
    }

    //called by the level prefab's awake, ensuring all of the relevant units for the board are already present as Unity makes an awake call since it is in the prefab
    public void LevelAwakeComplete()
    {
        // Runs once the new level's units exist. It seeds randomness, sizes data collection,
        // prepares the UI and starts a fresh m_saveGame. It then either rebuilds the requested
        // save through SetState or starts day 1. Pauses are cleared last, after the state is in
        // place.
        m_levelLoaded = true;

        Level level = Level.Get();

        UISystem uiSys = UISystem.Get();

        level.m_mainCamera.UpdateCameraSize();

        //configure the GameSystem to setup endless mode random state when the user chooses that game mode
        UnityEngine.Random.InitState(level.m_endlessSeed);
        m_randomState = UnityEngine.Random.state;

        // DataCollection is sized by the number of entries in the level's m_goldPerDay list.
        DataCollection.Reset(level.m_goldPerDay.Count);

        uiSys.m_buildingPanel.SetBuildingButtonsVisible(false);
        uiSys.m_readyDefendButton.ReadyButtonSetEnabled(false);

        uiSys.m_newCreepPanel.ShowNewCreepPanel(m_levelData[m_activeLevelID]);

        uiSys.m_resourcesPanel.m_flourPanel.SetVisible(true);
        uiSys.m_readyDefendButton.StopFlashingReadyButton();

        m_gameLoop = 0;

        // A new save is always created here, even when loading an existing one; SetState then
        // copies the loaded save's earlier states into it.
        NewSaveGame();

        if (RadialMenu.Get() == null)
        {
            RadialMenu.Create();
        }

        if (m_saveGameToLoad != null)
        {
            // A build ID mismatch is only logged; the save is still applied.
            if (m_saveGameToLoad.m_buildID != m_buildID)
            {
                print("WARNING: Build ID of save (" + m_saveGameToLoad.m_buildID + ") does not match current Build ID (" + m_buildID + ")");
            }

            m_playSessionDataID = m_saveGameToLoad.m_playSessionDataID;

            SetState();
        }
        else //start things at the beginning in the world state for the level load
        {
            // Fresh start with m_isDay true, as set by ResetGameState. The transition runs the day
            // setup and writes the first day state, but grants no gold because m_currentDay is 1.
            m_currentDay = 1;

            TransitionToNextDayOrNight(false);
        }

        m_unitSelectionEnabled = true;

        LoadingPanel.Get().FadeOut();

        SetHiddenPause(false);
        SetPaused(false);
    }

    /// <summary>
    /// Ends the current level or endless run, and a pending score attack replay instead switches to
    /// StartEndlessChallenge and returns. Endless runs write the save, stop score tracking and
    /// submit the score. Normal levels tally remaining resources and structures, store progress and
    /// stats, upload the play session and show the survey or result panel. Endless ends and defeats
    /// finish under the hidden pause; a normal victory leaves time running.
    /// </summary>
    public void LevelOver(bool victory)
    {
        Player player = Player.Get();
        UnitSystem unitSys = UnitSystem.Get();
        Level level = Level.Get();
        UISystem uiSys = UISystem.Get();

        if (m_loadingIntoScoreAttackReplay)
        {
            m_loadingIntoScoreAttackReplay = false;
            StartEndlessChallenge();
            return;
        }

        m_unitSelectionEnabled = false;

        player.AbilTargetEnd();

        if (m_endlessMode)
        {
            //write a save state to disk if the player is not just watching/rewinding through playback
            if (!m_playingBackNights)
            {
                WriteSaveToDisk();
            }

            UIImage victoryImage = uiSys.m_victoryScreenFader;
            victoryImage.SetVisible(true);
            AnimationSystem.SetState(victoryImage.m_animator, AnimStates.victoryScreenFadeIdle);

            ScoreSystem.Get().StopTracking();

            StartCoroutine(UploadScoreData());

            uiSys.m_endlessModeOverPanel.SetVisible(true);
            SetHiddenPause(true);
        }
        else
        {
            DataCollectionProto dataCollection = DataCollection.Get();

            dataCollection.resourceUsageData.unusedWheat = player.m_resources.gold;
            dataCollection.resourceUsageData.unusedSpice = player.m_resources.upgradium;

            // Counts each active structure by matching its m_id against the prototype units held
            // by UnitSystem; structures of any other type are not counted.
            for (int structIndex = 0; structIndex < unitSys.m_activeStructureUnits.Count; structIndex++)
            {
                if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_wallUnit.m_id)
                {
                    dataCollection.resourceUsageData.wallCount++;
                }
                else if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_strawberryUnit.m_id)
                {
                    dataCollection.resourceUsageData.strawberryCount++;
                }
                else if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_frostingUnit.m_id)
                {
                    dataCollection.resourceUsageData.frostingCount++;
                }
                else if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_watermelonUnit.m_id)
                {
                    dataCollection.resourceUsageData.watermelonCount++;
                }
                else if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_cleaverUnit.m_id)
                {
                    dataCollection.resourceUsageData.cleaverCount++;
                }
                else if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_carrotUnit.m_id)
                {
                    dataCollection.resourceUsageData.carrotCount++;
                }
                else if (unitSys.m_activeStructureUnits[structIndex].m_id == unitSys.m_rollingPinUnit.m_id)
                {
                    dataCollection.resourceUsageData.rollingPinCount++;
                }
            }

            StructureUnit cake = unitSys.m_cakeUnit;

            // Tutorial completion is recorded on a victory in every run mode except eventDemo,
            // stageDemo and debug.
            if (level.m_tutorialLevel)
            {
                if (m_runMode == RunMode.alpha || m_runMode == RunMode.standalone || m_runMode == RunMode.steam || m_runMode == RunMode.kartridge || m_runMode == RunMode.freeDemo || m_runMode == RunMode.twitchDemo)
                {
                    if (victory == true)
                    {
                        PlayerProgress.SetTutorialLevelComplete(); //completing any level makes it so you don't skip through the rest of the crop circle, even if you backed up and played an earlier level
                    }
                }
            }

            // Receives the final victory level from 0 to 3, along with the cake's maximum and
            // remaining HP.
            PlayerProgress.SaveLevelProgress(m_activeLevelID, m_victoryLevel, cake.m_maxHP, cake.m_currentHP, m_spiceCollected);

            //steam stats and achievements
            int totalSpiceCollected = PlayerProgress.GetSpiceCollectedTotal();
            // The lifetime spice total from PlayerProgress, not this level's spice, is what gets
            // reported to the stats, achievement and Kartridge.SubmitStat calls.
            SteamManager.SetStat(AchievementStats.STAT_SPICE_COUNT, totalSpiceCollected);
            SocialReportAchievementProgress(Achievements.ACH_ALL_THE_SPICE, totalSpiceCollected);
            Kartridge.SubmitStat(Kartridge.C_STAT_SPICE_COLLECTED, totalSpiceCollected);

            uiSys.m_readyDefendButton.SetVisible(false);

            // Runs as a coroutine. If it succeeds while this level is still active, it later
            // attaches a session ID to this save.
            StartCoroutine(UploadPlaySessionData());

            UIImage victoryImage = UISystem.Get().m_victoryScreenFader;
            victoryImage.SetVisible(true);
            AnimationSystem.SetState(victoryImage.m_animator, AnimStates.victoryScreenFadeIdle);

            if (victory && m_postLevelSurveysEnabled && m_runMode != RunMode.eventDemo && PlayerProgress.PostLevelSurveyEnabledForLevel(m_activeLevelID) && m_tutorialLevels.Contains(m_activeLevelID) == false)
            {
                StartCoroutine(ShowSurveyPanel());
            }
            else
            {
                // Balance test runs show the panel without the delay.
                StartCoroutine(ShowVictoryPanel(victory, m_runningBalanceTest == false));
            }

            if (!victory)
            {
                SetHiddenPause(true);
            }
        }
    }

    /// <summary>
    /// Waits m_victoryPanelDelay seconds of real time when asked, then shows the victory or defeat
    /// panel and plays the matching resources panel animation. SurveyDone calls it with no delay.
    /// </summary>
    public IEnumerator ShowVictoryPanel(bool victory, bool useDelay)
    {
        if (useDelay)
        {
            yield return new WaitForSecondsRealtime(m_victoryPanelDelay);
        }

        UISystem.Get().m_victoryDefeatPanel.ShowVictoryDefeatPanel(victory);

        if (victory)
        {
            UISystem.Get().m_resourcesPanel.PlayVictory();
        }
        else
        {
            UISystem.Get().m_resourcesPanel.PlayDefeat();
        }
    }

    public IEnumerator ShowSurveyPanel()
    {
        yield return new WaitForSecondsRealtime(m_victoryPanelDelay);
        UISystem.Get().m_postLevelSurveyPanel.SetVisible(true);
    }

    /// <summary>
    /// Records the survey for the active level in PlayerProgress, then shows the victory panel at
    /// once. A survey is shown only after a win, so victory is passed as true.
    /// </summary>
    public void SurveyDone()
    {
        PlayerProgress.CompletePostLevelSurvey(m_activeLevelID);
        StartCoroutine(ShowVictoryPanel(true, false));
    }

    //resets the level, but not primary game state values
    public void ResetLevel()
    {
        // Reloads the active level with its current hard mode flag. SetState clears
        // m_saveGameToLoad after any load, so the level then starts fresh at day 1.
        LoadLevel(m_activeLevelID, m_hardMode, true);
    }

    /// <summary>
    /// Picks the level to load after one finishes, based on run mode. eventDemo walks m_demoLevels
    /// and shows the demo complete panel after the last one; stageDemo goes to its completion
    /// splash; debug goes to the world map. The other modes resume the tutorial at the number of
    /// completed tutorials. With 4 tutorial levels and 2 completed, that loads m_tutorialLevels[2];
    /// with 4 or more completed, it loads the world map.
    /// </summary>
    public void NextLevel()
    {
        int numTutorialLevelsToLoad = 0; //unistalling the game doesn't reset the stored data, so the tutorial might not always start at the first tutorial level
        switch (m_runMode)
        {
            case RunMode.eventDemo:
                //advance to the next level if we are in demo mode
                m_demoModeLevelIndex++;

                if (m_demoModeLevelIndex == m_demoLevels.Count)
                {
                    UISystem.Get().m_demoCompletePanel.SetVisible(true);
                    UISystem.Get().m_victoryDefeatPanel.SetVisible(false);
                }
                else
                {
                    LoadLevel(m_demoLevels[m_demoModeLevelIndex], false, true);
                }
                break;
            case RunMode.stageDemo:
                LoadLevel(m_stageDemoCompleteSplashScreenLevel.m_id, false, true);
                break;
            case RunMode.alpha:
                numTutorialLevelsToLoad = PlayerProgress.GetTutorialLevelsCompleted();
                if(numTutorialLevelsToLoad >= m_tutorialLevels.Count)
                {
                    LoadLevel(m_worldMapLevel.m_id, false, true);
                }
                else
                {
                    LoadLevel(m_tutorialLevels[numTutorialLevelsToLoad], false, true);
                }
                break;
            case RunMode.standalone:
                numTutorialLevelsToLoad = PlayerProgress.GetTutorialLevelsCompleted();
                if (numTutorialLevelsToLoad >= m_tutorialLevels.Count)
                {
                    LoadLevel(m_worldMapLevel.m_id, false, true);
                }
                else
                {
                    LoadLevel(m_tutorialLevels[numTutorialLevelsToLoad], false, true);
                }
                break;
            case RunMode.freeDemo:
                numTutorialLevelsToLoad = PlayerProgress.GetTutorialLevelsCompleted();
                if (numTutorialLevelsToLoad >= m_tutorialLevels.Count)
                {
                    LoadLevel(m_worldMapLevel.m_id, false, true);
                }
                else
                {
                    LoadLevel(m_tutorialLevels[numTutorialLevelsToLoad], false, true);
                }
                break;
            case RunMode.twitchDemo:
                numTutorialLevelsToLoad = PlayerProgress.GetTutorialLevelsCompleted();
                if (numTutorialLevelsToLoad >= m_tutorialLevels.Count)
                {
                    LoadLevel(m_worldMapLevel.m_id, false, true);
                }
                else
                {
                    LoadLevel(m_tutorialLevels[numTutorialLevelsToLoad], false, true);
                }
                break;
            case RunMode.steam:
                numTutorialLevelsToLoad = PlayerProgress.GetTutorialLevelsCompleted();
                if (numTutorialLevelsToLoad >= m_tutorialLevels.Count)
                {
                    LoadLevel(m_worldMapLevel.m_id, false, true);
                }
                else
                {
                    LoadLevel(m_tutorialLevels[numTutorialLevelsToLoad], false, true);
                }
                break;
            case RunMode.kartridge:
                numTutorialLevelsToLoad = PlayerProgress.GetTutorialLevelsCompleted();
                if (numTutorialLevelsToLoad >= m_tutorialLevels.Count)
                {
                    LoadLevel(m_worldMapLevel.m_id, false, true);
                }
                else
                {
                    LoadLevel(m_tutorialLevels[numTutorialLevelsToLoad], false, true);
                }
                break;
            case RunMode.debug:
                LoadLevel(m_worldMapLevel.m_id, false, true);
                break;
        }
    }

    /// <summary>
    /// Acts only in eventDemo. It rewinds the demo index, clears demo progress through
    /// PlayerProgress.DemoReset, unlocks the demo almanac pages again and returns to the splash
    /// level.
    /// </summary>
    public void ResetDemo()
    {
        if (m_runMode != RunMode.eventDemo)
        {
            return;
        }

        m_demoModeLevelIndex = 0;
        PlayerProgress.DemoReset();
        UnlockAlmanacPagesForDemo();
        LoadLevel(m_splashScreenLevel.m_id, false, true);
    }

    /// <summary>
    /// Unlocks each configured page by its asset name, then resets the almanac panel's page
    /// indexes.
    /// </summary>
    void UnlockAlmanacPagesForDemo()
    {
        //populate the almanac
        for (int pageIndex = 0; pageIndex < m_demoCreepPagesUnlocked.Count; pageIndex++)
        {
            PlayerProgress.UnlockCreepPage(m_demoCreepPagesUnlocked[pageIndex].name);
        }
        for (int pageIndex = 0; pageIndex < m_demoTowerPagesUnlocked.Count; pageIndex++)
        {
            PlayerProgress.UnlockTowerPage(m_demoTowerPagesUnlocked[pageIndex].name);
        }
        UISystem.Get().m_almanacPanel.ResetPageIndexes();
    }

    /// <summary>
    /// Turns the finished level into an endless run. It sets endless mode, hides the result, boss,
    /// preview, flour and spice panels, resets each structure's debug data, removes all spice units
    /// and starts the endless clock. Pauses are cleared before AdvanceToNextDayOrNight moves on
    /// from the current phase.
    /// </summary>
    public void StartEndlessChallenge()
    {
        UISystem uiSys = UISystem.Get();
        UnitSystem unitSys = UnitSystem.Get();

        m_endlessMode = true;
        m_unitSelectionEnabled = true;
        uiSys.m_victoryDefeatPanel.SetVisible(false);
        uiSys.m_victoryScreenFader.SetVisible(false);
        uiSys.m_bossBarPanel.SetVisible(false);

        uiSys.m_spawnPreviewPanel.SetVisible(false);
        uiSys.m_resourcesPanel.m_flourPanel.SetVisible(false);
        uiSys.m_resourcesPanel.m_spicePanel.SetVisible(false);

        for (int structIndex = 0; structIndex < unitSys.m_activeStructureUnits.Count; structIndex++)
        {
            unitSys.m_activeStructureUnits[structIndex].ResetDebugData();
        }

        m_endlessStartTime = Time.unscaledTime;

        for (int spiceIndex = 0; spiceIndex < unitSys.m_activeSpiceUnits.Count; spiceIndex++)
        {
            unitSys.m_activeSpiceUnits[spiceIndex].Remove(true);
        }

        SetHiddenPause(false);
        SetPaused(false);

        AdvanceToNextDayOrNight();
    }

    /// <summary>
    /// Moves to the other phase. When leaving a day, the stored state for that day is overwritten
    /// with the current board so it includes the day's building, upgrade picks are logged, and the
    /// player runs its end-of-day step. Leaving a night increments m_currentDay, so day 3 leads to
    /// night 3 and night 3 leads to day 4. Clearing m_currentLoadGameState ends ability playback
    /// for the phase just left.
    /// </summary>
    public void AdvanceToNextDayOrNight()
    {
        if (m_isDay)
        {
            // A negative index means no day state exists for m_currentDay; in that case nothing is
            // overwritten or written.
            int stateIndex = Util.StateIndexForSpecificState(m_saveGame, m_currentDay, true);
            //overwrite the state we are leaving
            if (stateIndex >= 0)
            {
                m_saveGame.m_gameStates[stateIndex] = CreateGameState();
                WriteSaveToDisk();
            }

            UnitSystem unitSys = UnitSystem.Get();
            for (int structIndex = 0; structIndex < unitSys.m_activeStructureUnits.Count; structIndex++)
            {
                StructureUnit structure = unitSys.m_activeStructureUnits[structIndex];
                if (structure.m_currentUpgrade != null)
                {
                    UpgradePickDataProto upgradePickData = new UpgradePickDataProto();
                    upgradePickData.day = m_currentDay;
                    upgradePickData.upgradeName = structure.m_currentUpgrade.m_id;

                    DataCollection.Get().upgradePickData.Add(upgradePickData);

                    DataCollection.Get().resourceUsageData.upgradeCount++;
                }
            }

            Player.Get().EndOfDayTransition();
        }

        m_isDay = !m_isDay;

        if (m_isDay)
        {
            m_currentDay++;
        }

        m_currentLoadGameState = null;

        TransitionToNextDayOrNight();
    }

    /// <summary>
    /// Sets up the phase already chosen in m_isDay and m_currentDay, and records it. SetState
    /// passes true for justLoadedSaveState, which skips the gold grant and the unit system and
    /// player day transitions, since the loaded state already holds those resources and units.
    /// Unless nights are being played back, the new phase is appended through SaveState and written
    /// to disk; day starts also refresh the resume save.
    /// </summary>
    public void TransitionToNextDayOrNight(bool justLoadedSaveState = false)
    {
        Level level = Level.Get();
        Player player = Player.Get();
        UnitSystem unitSys = UnitSystem.Get();
        UISystem uiSys = UISystem.Get();

        // Loop numbers restart with each phase, and recorded ability casts rely on this.
        m_gameLoop = 0;
        m_transitionTimeRemaining = GameConstants.C_TRANSITION_TIME;

        uiSys.m_spawnPreviewPanel.UpdateWaveLabel(m_currentDay);

        AudioData transitionAudio;
        if (m_isDay)
        {
            SetGameSpeed(1.0f);
            m_debugPause = false;
            UpdatePauseState();

            //give the player gold
            if (!justLoadedSaveState && m_currentDay > 1 && m_currentDay <= level.m_goldPerDay.Count)
            {
                // Gold for day N is m_goldPerDay[N - 1], granted only for days 2 through the list
                // length. With five entries, day 3 adds m_goldPerDay[2] and day 6 adds nothing.
                int goldQuantity = level.m_goldPerDay[m_currentDay - 1];
                Player.Get().ModifyGold(goldQuantity);
            }

            // Persistent effects and casts in progress do not carry over into the day.
            DestroyAllPersistentEffects();

            for (int abilIndex = 0; abilIndex < m_abilitiesBeingCast.Count; abilIndex++)
            {
                m_abilitiesBeingCast[abilIndex].TransitionToDayCastInterruption();
            }

            uiSys.TransitionToDay();

            // On day 1, RewindToPreviousDay would only reload day 1 itself because of Mathf.Max(1,
            // ...), and the button is disabled there.
            if (m_currentDay > 1)
            {
                uiSys.m_timeRewinderButton.SetEnabled(true);
            }
            else
            {
                uiSys.m_timeRewinderButton.SetEnabled(false);
            }

            uiSys.m_timeRewinderButton.SetTooltipTextFromGamestringPath(uiSys.m_timeRewinderDayTooltip);
            uiSys.m_readyDefendButton.TransitionToDay();

            if (justLoadedSaveState == false)
            {
                unitSys.TransitionToDay();
            }
            level.UpdateWavePreviews();

            transitionAudio = level.m_dayTransitionSound;

            if (justLoadedSaveState == false)
            {
                player.TransitionToDay();
            }

            level.TransitionToDay();
        }
        else
        {
            // A night that starts while the settings or almanac panel is open is paused at once.
            if (uiSys.m_settingsPanel.GetVisibleInHierarchy() || uiSys.m_almanacPanel.GetVisibleInHierarchy())
            {
                SetPaused(true);
            }

            uiSys.TransitionToNight();
            unitSys.TransitionToNight();
            transitionAudio = level.m_nightTransitionSound;
            level.TransitionToNight();
        }

        //stop current track, unless it is the same track as the next track to start
        if (AudioEngine.IsInstancePlaying(m_activeTransitionSound) && m_activeTransitionSound.name != transitionAudio.sources[0].name)
        {
            // The running stinger is stopped only when its name differs from the first source of
            // the next transition clip.
            AudioEngine.KillInstance(m_activeTransitionSound);
        }

        // Nights always get a stinger. Days get one only up to m_dayCount, so endless days past
        // the level's last day start silently.
        if (m_currentDay <= level.m_dayCount || m_isDay == false)
        {
            m_activeTransitionSound = AudioEngine.Play(transitionAudio);
        }

        RadialMenu radialMenu = RadialMenu.Get();
        if (radialMenu)
        {
            radialMenu.SetVisible(false);
        }

        if (!m_playingBackNights)
        {
            SaveState();

            WriteSaveToDisk();

            if (m_isDay)
            {
                WriteResumeSaveToDisk();
            }
        }
    }

    /// <summary>
    /// Picks which day state to reload. During a day it is the previous day, never below 1; during
    /// an endless night it is the previous day; during any other night it is the same day. So day 3
    /// loads day 2, and a normal night 3 loads day 3. The play session ID is reset to -1 on both
    /// the game and the save, so UploadScoreData skips this run until a new session ID is obtained.
    /// </summary>
    public void RewindToPreviousDay()
    {
        int dayToLoad;
        if (m_isDay)
        {
            dayToLoad = Mathf.Max(1, m_currentDay - 1);
        }
        else if (m_endlessMode)
        {
            dayToLoad = m_currentDay - 1;
        }
        else
        {
            dayToLoad = m_currentDay;
        }

        m_playSessionDataID = -1;
        m_saveGame.m_playSessionDataID = -1;

        // LoadState reloads the whole level scene with this save; SetState then finds the state by
        // its index and rebuilds the board.
        LoadState(m_saveGame, Util.StateIndexForSpecificState(m_saveGame, dayToLoad, true), false);
    }

    public void WriteGameSettingsToDisk()
    {
        ProtoIO.SaveObjectToFile(m_gameSettings, Application.persistentDataPath, GameConstants.C_SETTINGS_FILE);
    }

    /// <summary>
    /// Loads the settings, or creates and stores defaults when no file was read. It then fills in
    /// values still at -1: quality becomes the highest level index (6 quality names give 5), and
    /// language comes from Steam in steam mode or from the system otherwise. Any change is written
    /// back before the mixer volumes and quality level are applied. Disabled sound or music is
    /// applied as the decibel value for 0 percent.
    /// </summary>
    void LoadGameSettingsFromDisk()
    {
        GameSettingsProto gameSettings = ProtoIO.LoadObjectFromFile<GameSettingsProto>(Application.persistentDataPath, GameConstants.C_SETTINGS_FILE);

        if (gameSettings != null)
        {
            m_gameSettings = gameSettings;
        }
        else
        {
            m_gameSettings = new GameSettingsProto();
            WriteGameSettingsToDisk();
        }

        //log the most recent installed patcher version to ensure we post process this build's exe before executing a new version
        if(m_patcherThatShipsWithThisBuild > m_gameSettings.m_lastReleasePatcherDownloadedInt)
        {
            m_gameSettings.m_lastReleasePatcherDownloadedInt = m_patcherThatShipsWithThisBuild;
            WriteGameSettingsToDisk();
        }

        bool updateSettings = false;

        if (m_gameSettings.m_qualityLevel == -1)
        {
            m_gameSettings.m_qualityLevel = QualitySettings.names.Length - 1;
            updateSettings = true;
        }

        if(m_gameSettings.m_language == -1)
        {
            if (m_runMode == RunMode.steam)
            {
                m_gameSettings.m_language = (int)SteamManager.GetCurrentGameLanguage();
            }
            else
            {
                m_gameSettings.m_language = (int)GameStrings.GetSystemLanguage();
            }
            updateSettings = true;
        }

        if (updateSettings)
        {
            WriteGameSettingsToDisk();
        }

        //set the audio levels from the save file
        float audioDb;

        if (m_gameSettings.m_sfxOn)
        {
            audioDb = Util.PercentToDB(m_gameSettings.m_sfxVolume);
        }
        else
        {
            audioDb = Util.PercentToDB(0.0f);
        }

        AudioEngine.Get().m_masterMixer.SetFloat("PlayerFXVolumeSetting", audioDb);

        if (m_gameSettings.m_musicOn)
        {
            audioDb = Util.PercentToDB(m_gameSettings.m_musicVolume);
        }
        else
        {
            audioDb = Util.PercentToDB(0.0f);
        }

        AudioEngine.Get().m_masterMixer.SetFloat("PlayerMusicVolumeSetting", audioDb);

        if(QualitySettings.GetQualityLevel() != m_gameSettings.m_qualityLevel)
        {
            QualitySettings.SetQualityLevel(m_gameSettings.m_qualityLevel);
        }
    }

    /// <summary>
    /// Starts an empty save for the level being loaded, stamped with the build, time and layout
    /// version; -1 means no uploaded session yet. It requires m_activeLevelID to be a key of
    /// m_levelData, which LoadLevel ensures.
    /// </summary>
    void NewSaveGame()
    {
        string timeStamp = Util.CurrentTimeStampForFileName();
        m_saveGame = new SaveGameProto();
        m_saveGame.m_buildID = m_buildID;
        m_saveGame.m_saveTimestamp = timeStamp;
        m_saveGame.m_levelName = m_activeLevelID;
        m_saveGame.m_layoutVersionNumber = m_levelData[m_activeLevelID].m_layoutVersionNumber;
        m_saveGame.m_playSessionDataID = -1;
        m_saveFile = Util.GenerateSaveFileName(false);
    }

    /// <summary>
    /// Replaces the active save without touching the save file name or the current game state.
    /// </summary>
    public void SetSaveGame(SaveGameProto save)
    {
        m_saveGame = save;
    }

    /// <summary>
    /// Snapshots the current phase into a new GameStateProto. It stores the counters, a copy of the
    /// data collection, the remaining cake slices and the resources. It then adds living cake
    /// chunks, spice and structures in that list order, and SetState spawns them in the same order.
    /// Enemies, projectiles and workers are not stored as units; a structure's worker survives only
    /// as its m_workerJob number.
    /// </summary>
    public GameStateProto CreateGameState()
    {
        Player player = Player.Get();
        GameStateProto gameState = new GameStateProto();
        gameState.m_isDay = m_isDay;
        gameState.m_currentDay = m_currentDay;
        gameState.m_victoryLevel = m_victoryLevel;
        gameState.m_spiceCollected = m_spiceCollected;

        gameState.m_dataCollection = DataCollection.Get().Copy();

        // Without a cake unit, the untouched slice count is saved as 0.
        if (UnitSystem.Get().m_cakeUnit)
        {
            Cake cakeComp = UnitSystem.Get().m_cakeUnit.m_cakeComponent;
            gameState.m_untouchedSlices = cakeComp.m_untouchedSlices;
        }
        else
        {
            gameState.m_untouchedSlices = 0;
        }

        gameState.m_workers = player.m_resources.workers;
        gameState.m_gold = player.m_resources.gold;
        gameState.m_upgradium = player.m_resources.upgradium;

        //building units and then enemy units
        //units might be checking to see if any enemy units are on top of them as they get created, and this could result in a crash in some cases
        //structures are placed before things that move, ie enemies and cake chunks
        List<CakeChunkUnit> cakes = UnitSystem.Get().m_activeCakeChunks;
        for (int unitIndex = 0; unitIndex < cakes.Count; unitIndex++)
        {
            if (cakes[unitIndex].m_isAlive)
            {
                SavedUnitDataProto unitData = new SavedUnitDataProto();
                unitData.m_unitTag = cakes[unitIndex].m_tag;
                unitData.m_unitID = cakes[unitIndex].m_id;
                unitData.m_unitHP = cakes[unitIndex].m_currentHP;

                // Positions and facings are cast from fixed point to float for the proto; a null
                // vector leaves those fields at their defaults.
                FVector2 pos = cakes[unitIndex].GetPosition();
                if (pos != null)
                {
                    unitData.m_unitPositionX = (float)pos.x;
                    unitData.m_unitPositionY = (float)pos.y;
                }

                FVector2 facing = cakes[unitIndex].m_facing;
                if (facing != null)
                {
                    unitData.m_unitFacingX = (float)facing.x;
                    unitData.m_unitFacingY = (float)facing.y;
                }

                gameState.m_units.Add(unitData);
            }
        }

        List<SpiceUnit> spices = UnitSystem.Get().m_activeSpiceUnits;
        for (int unitIndex = 0; unitIndex < spices.Count; unitIndex++)
        {
            if (spices[unitIndex].m_isAlive)
            {
                SavedUnitDataProto unitData = new SavedUnitDataProto();
                unitData.m_unitTag = spices[unitIndex].m_tag;
                unitData.m_unitID = spices[unitIndex].m_id;
                unitData.m_unitHP = spices[unitIndex].m_currentHP;

                FVector2 pos = spices[unitIndex].GetPosition();
                if (pos != null)
                {
                    unitData.m_unitPositionX = (float)pos.x;
                    unitData.m_unitPositionY = (float)pos.y;
                }

                FVector2 facing = spices[unitIndex].m_facing;
                if (facing != null)
                {
                    unitData.m_unitFacingX = (float)facing.x;
                    unitData.m_unitFacingY = (float)facing.y;
                }

                gameState.m_units.Add(unitData);
            }
        }

        List<StructureUnit> structures = UnitSystem.Get().m_activeStructureUnits;
        for (int unitIndex = 0; unitIndex < structures.Count; unitIndex++)
        {
            if (structures[unitIndex].m_isAlive)
            {
                // Harvestables in the dead state are skipped even though they are still alive as
                // units.
                Harvestable harvestable = structures[unitIndex].GetComponent<Harvestable>();
                if (harvestable && harvestable.m_state == HarvestableStates.dead)
                {
                    continue; //this is a harvestable unit that has fully decayed and should no longer be saved
                }

                SavedUnitDataProto unitData = new SavedUnitDataProto();
                unitData.m_unitTag = structures[unitIndex].m_tag;
                unitData.m_unitID = structures[unitIndex].m_id;
                unitData.m_unitHP = structures[unitIndex].m_currentHP;

                FVector2 pos = structures[unitIndex].GetPosition();
                if (pos != null)
                {
                    unitData.m_unitPositionX = (float)pos.x;
                    unitData.m_unitPositionY = (float)pos.y;
                }

                FVector2 facing = structures[unitIndex].m_facing;
                if (facing != null)
                {
                    unitData.m_unitFacingX = (float)facing.x;
                    unitData.m_unitFacingY = (float)facing.y;
                }

                for (int upgradeIndex = 0; upgradeIndex < structures[unitIndex].m_upgrades.Count; upgradeIndex++)
                {
                    unitData.m_unitUpgrades.Add(structures[unitIndex].m_upgrades[upgradeIndex].m_id);
                }

                // Only the job is saved. SetState spawns a new worker for it through
                // Player.SpawnWorkerOnStructure.
                if (structures[unitIndex].m_workerAssigned)
                {
                    unitData.m_workerJob = (int)structures[unitIndex].m_workerAssigned.m_job;
                }

                // A rolling pin stores the tag of the structure it is attached to. SetState
                // relinks the pair in a second pass, once all units exist.
                if (structures[unitIndex].m_placementMode == PlacementMode.rollingPin)
                {
                    unitData.m_unitTagThisRollingPinIsAttachedTo = structures[unitIndex].m_structureThisUnitIsAttachedTo.m_tag;
                }

                Breakable breakable = structures[unitIndex].GetComponent<Breakable>();
                if (breakable)
                {
                    unitData.m_breakableState = (int)breakable.m_state;
                }

                gameState.m_units.Add(unitData);
            }
        }

        gameState.m_unitSpawnCounter = UnitSystem.Get().m_unitSpawnCounter;
        // Real seconds since the level load began, not game time.
        gameState.m_timeElapsed = Time.unscaledTime - m_levelStartTime;

        return gameState;
    }

    //saves the current state of the game as a GameStateProto
    public void SaveState()
    {
        // Appends rather than replaces: each call adds one entry to m_gameStates, and that new
        // entry becomes the target for ability cast records.
        m_currentSaveGameState = CreateGameState();
        m_saveGame.m_gameStates.Add(m_currentSaveGameState);
    }

    //saves the values that live in the save file to disk
    public void WriteSaveToDisk(string saveFileName = "")
    {
        // Nothing is written while m_debuggingEnabled is false. Otherwise the current session ID
        // is copied in and the save is re-signed before serialization. That way the stored
        // checksum, and the signing IV set on the first signing, match the file contents.
        if (!m_debuggingEnabled)
        {
            return;
        }

        if (saveFileName == string.Empty)
        {
            saveFileName = m_saveFile;
        }
        m_saveGame.m_playSessionDataID = m_playSessionDataID;
        m_saveGame.m_signedChecksum = GetSignedSaveChecksum(m_saveGame);
        ProtoIO.SaveObjectToFile(m_saveGame, Application.persistentDataPath + "/" + GameConstants.C_SAVE_DIR, saveFileName);

        // The save list is rebuilt after every write so the new or updated file shows up.
        UISystem.Get().m_saveSelectList.PopulateList(GetSaveGameList());
    }

    /// <summary>
    /// Signs the save and stores it in the replay folder under the level ID, so each level keeps
    /// one replay and a later one overwrites it. The replay is also registered in
    /// m_replaySaveFiles, and the level's resume flag is cleared.
    /// </summary>
    public void WriteSaveToDiskAsScoreReplay(SaveGameProto save)
    {
        string levelID = save.m_levelName;
        save.m_signedChecksum = GetSignedSaveChecksum(save);
        ProtoIO.SaveObjectToFile(save, Application.persistentDataPath + "/" + GameConstants.C_REPLAY_SAVE_DIR, levelID);
        m_replaySaveFiles[levelID] = levelID;
        PlayerProgress.SetResumeActiveForLevel(levelID, false);
    }

    /// <summary>
    /// Writes a resume save that ends on a day. It skips the splash, world map and tutorial levels,
    /// endless runs, pending score attack replays, a missing save, and a level that is still
    /// loading. During a day, the current day's state is refreshed. During a night, the last state,
    /// which holds that night, is removed for the write and added back afterwards, so the resume
    /// starts at the day before it.
    /// </summary>
    public void WriteResumeSaveToDisk()
    {
        if (m_activeLevelID == string.Empty || m_activeLevelID == m_worldMapLevel.m_id || m_activeLevelID == m_splashScreenLevel.m_id || m_tutorialLevels.Contains(m_activeLevelID))
        {
            return;
        }

        if(m_endlessMode || m_loadingIntoScoreAttackReplay)
        {
            return;
        }

		if (m_saveGame == null) 
		{
			return;
		}

        //bail on writing a resume save if the level is loading as the state might be in flux which can cause exceptions
        if(!LoadingPanel.Get() || LoadingPanel.Get().GetVisibleInHierarchy())
        {
            return;
        }

        string levelName = m_saveGame.m_levelName;
        GameStateProto nightState = null;

        if (m_isDay)
        {
            int dayStateIndex = Util.StateIndexForSpecificState(m_saveGame, m_currentDay, true);
            if (dayStateIndex >= 0)
            {
                m_saveGame.m_gameStates[dayStateIndex] = CreateGameState();
            }
        }
        else
        {
            nightState = m_saveGame.m_gameStates[m_saveGame.m_gameStates.Count - 1];
            m_saveGame.m_gameStates.RemoveAt(m_saveGame.m_gameStates.Count - 1);
        }

        m_saveGame.m_signedChecksum = GetSignedSaveChecksum(m_saveGame);

        // The resume file is named after the level, so each level has at most one; PlayerProgress
        // then marks it active.
        ProtoIO.SaveObjectToFile(m_saveGame, Application.persistentDataPath + "/" + GameConstants.C_RESUME_SAVE_DIR, levelName);

        //only the resume save ends with the day: the game going on keeps its night state
        if (nightState != null)
        {
            m_saveGame.m_gameStates.Add(nightState);
        }

        PlayerProgress.SetResumeActiveForLevel(levelName, true);
    }

    //loads a specific state from a save file and makes it active
    public void LoadState(SaveGameProto save, int stateIndex, bool playbackAbils)
    {
        // Placement is cancelled first. The request is then stored for LevelAwakeComplete, and the
        // level is reloaded in replay mode with a fade. m_dayNumToLoad is reset so the stored
        // state's own day is used.
        Player.Get().PlacementCancel();

        m_saveGameToLoad = save;
        m_stateIndexToLoad = stateIndex;
        m_abilityPlaybackEnabled = playbackAbils;
        m_dayNumToLoad = -1;

        LoadLevel(save.m_levelName, false, true, true);
    }

    /// <summary>
    /// Works like LoadState, but also forces the day number and day/night flag that SetState
    /// applies, and passes the fade, replay and score attack replay flags through to LoadLevel.
    /// </summary>
    public void LoadStateAndSetDay(SaveGameProto save, bool playbackAbils, int stateIndex, int dayNum, bool isDay, bool fadeScreen, bool replayMode = false, bool loadingIntoScoreAttackReplay = false)
    {
        Player.Get().PlacementCancel();

        m_saveGameToLoad = save;
        m_stateIndexToLoad = stateIndex;
        m_abilityPlaybackEnabled = playbackAbils;
        m_dayNumToLoad = dayNum;
        m_dayNightToLoad = isDay;

        LoadLevel(save.m_levelName, false, fadeScreen, replayMode, loadingIntoScoreAttackReplay);
    }

    //sets the state of the world from a SaveGameProto that is coming from a save file
    void SetState()
    {
        // Rebuilds the board from m_saveGameToLoad. It resets units, restores the counters and
        // data collection, and spawns each saved unit through m_unitIDUpdates with its tag,
        // facing, HP, upgrades, worker or breakable state. It then relinks rolling pins, copies
        // the earlier states, recalculates paths, restores resources and calls
        // TransitionToNextDayOrNight(true). Outside night playback, that call appends the loaded
        // phase, so loading index 4 leaves states 0 to 3 copied and a fresh snapshot at index 4.
        Level level = Level.Get();

        Player player = Player.Get();
        UnitSystem unitSys = UnitSystem.Get();

        unitSys.ResetSystem();

        GameStateProto gameState = m_saveGameToLoad.m_gameStates[m_stateIndexToLoad];
        m_currentLoadGameState = gameState; //saves state information for us to inspect in FixedUpdate to review stuff that is supposed to happen

        if (m_dayNumToLoad > -1)
        {
            m_currentDay = m_dayNumToLoad;
            m_isDay = m_dayNightToLoad;
        }
        else
        {
            m_currentDay = gameState.m_currentDay;
            m_isDay = gameState.m_isDay;
        }
        m_victoryLevel = gameState.m_victoryLevel;
        m_spiceCollected = gameState.m_spiceCollected;

        if (gameState.m_dataCollection != null)
        {
            DataCollection.Set(gameState.m_dataCollection);
        }

        for (int unitIndex = 0; unitIndex < gameState.m_units.Count; unitIndex++)
        {
            string unitID = gameState.m_units[unitIndex].m_unitID;

            //get the updated id name if on the list
            if (m_unitIDUpdates.ContainsKey(unitID))
            {
                unitID = m_unitIDUpdates[unitID];
            }

            FVector2 position = new FVector2((FixedPoint)gameState.m_units[unitIndex].m_unitPositionX, (FixedPoint)gameState.m_units[unitIndex].m_unitPositionY);
            Unit unit = unitSys.SpawnUnit(unitID, position, false);

            if (!unit)
            {
                print("Unit creation failed: " + unitID);
                continue;
            }

            unit.SetTag(gameState.m_units[unitIndex].m_unitTag);
            unit.SetFacing(new FVector2((FixedPoint)gameState.m_units[unitIndex].m_unitFacingX, (FixedPoint)gameState.m_units[unitIndex].m_unitFacingY));

            // HP is restored only for units with a positive max HP.
            if (unit.m_maxHP > 0)
            {
                unit.SetHP(gameState.m_units[unitIndex].m_unitHP);
            }

            if (unit is StructureUnit)
            {
                StructureUnit structure = unit as StructureUnit;

                AnimationSystem.SetState(structure.m_animator, AnimStates.idle);

                for(int upgradeIndex = 0; upgradeIndex < gameState.m_units[unitIndex].m_unitUpgrades.Count; upgradeIndex++)
                {
                    structure.ApplyUpgradeDuringLoadState(gameState.m_units[unitIndex].m_unitUpgrades[upgradeIndex]);
                }

                // A job of 0 means no worker. Otherwise the switch puts the structure into the
                // state its job needs before a worker is spawned on it.
                if (gameState.m_units[unitIndex].m_workerJob > 0)
                {
                    switch ((WorkerJob)gameState.m_units[unitIndex].m_workerJob)
                    {
                        case WorkerJob.build:
                            structure.TransitionToState(StructureStates.underConstruction);
                            break;
                        case WorkerJob.upgrade:
                            structure.AssignUpgradeWorkerDuringLoadState();
                            break;
                        case WorkerJob.harvest:
                            Harvestable harvest = structure.GetComponent<Harvestable>();
                            if (harvest)
                            {
                                harvest.TransitionToState(HarvestableStates.workerAssigned);
                                structure.TransitionToState(StructureStates.workerAssigned);
                            }
                            break;
                        case WorkerJob.chop:
                            Breakable breakable = structure.GetComponent<Breakable>();
                            if (breakable)
                            {
                                breakable.TransitionToState(BreakableStates.workerAssigned);
                                structure.TransitionToState(StructureStates.workerAssigned);
                            }
                            break;
                    }

                    player.SpawnWorkerOnStructure(structure, (WorkerJob)gameState.m_units[unitIndex].m_workerJob);
                }
                else
                {
                    structure.TransitionToState(StructureStates.active);

                    if (structure.m_cakeComponent)
                    {
                        structure.m_cakeComponent.SetUntouchedSlices(gameState.m_untouchedSlices);
                        structure.m_cakeComponent.UpdateSprite();

                        // On day 1, the cake goes back under construction.
                        if (m_isDay && m_currentDay == 1)
                        {
                            structure.TransitionToState(StructureStates.underConstruction);
                        }
                    }

                    Breakable breakable = structure.GetComponent<Breakable>();
                    if (breakable)
                    {
                        breakable.TransitionToState((BreakableStates)gameState.m_units[unitIndex].m_breakableState);
                    }
                }
            }
        }

        //handle link ups on rolling pins
        for (int unitIndex = 0; unitIndex < gameState.m_units.Count; unitIndex++)
        {
            // A tag of 0 means the pin is not attached. This pass runs after all units exist, so
            // both ends of each link can be found by tag.
            if(gameState.m_units[unitIndex].m_unitTagThisRollingPinIsAttachedTo > 0)
            {
                StructureUnit pinnedStructure = unitSys.StructureUnitWithTag(gameState.m_units[unitIndex].m_unitTag);
                StructureUnit pinningStructure = unitSys.StructureUnitWithTag(gameState.m_units[unitIndex].m_unitTagThisRollingPinIsAttachedTo);

                if(pinnedStructure && pinningStructure)
                {
                    pinnedStructure.m_structureThisUnitIsAttachedTo = pinningStructure;
                    pinningStructure.m_rollingPinsAttachedToThisStructure.Add(pinnedStructure);
                }
            }
        }

        //used CakeSlice sprites on CakeChunks
        if (unitSys.m_cakeUnit)
        {
            for (int chunkIndex = 0; chunkIndex < unitSys.m_activeCakeChunks.Count; chunkIndex++)
            {
                unitSys.m_activeCakeChunks[chunkIndex].SetSprite(unitSys.m_cakeUnit.m_cakeComponent.m_cakeSliceTrigger);
            }
        }

        // The counter is restored after all the spawns above, so any changes those spawns made to
        // it are overwritten with the saved value.
        unitSys.SetSpawnCounter(gameState.m_unitSpawnCounter);

        //copy old states into the current state
        for (int stateIndex = 0; stateIndex < m_stateIndexToLoad; stateIndex++)
        {
            m_saveGame.m_gameStates.Add(m_saveGameToLoad.m_gameStates[stateIndex]);
        }

        //update grid data based on uspect units
        level.RecalculatePaths();

        //push updated wave data into the level
        UISystem.Get().m_waveEditorPanel.PushSpawnDataToLevel();

        player.SetResources(new Resources(gameState.m_workers, gameState.m_gold, gameState.m_upgradium));

        // Loaded nights run the player's end-of-day step, just as AdvanceToNextDayOrNight does
        // when leaving a day.
        if (m_isDay == false)
        {
            player.EndOfDayTransition();
        }

        // A night past m_dayCount is an endless night, so endless mode and its clock are restored
        // and the spawn preview is hidden.
        if (m_isDay == false && m_currentDay > Level.Get().m_dayCount)
        {
            m_endlessMode = true;
            m_endlessStartTime = Time.unscaledTime;
            UISystem.Get().m_spawnPreviewPanel.SetVisible(false);
        }

        TransitionToNextDayOrNight(true);

        m_saveGameToLoad = null;
    }

    /// <summary>
    /// Reads a save through ProtoIO and returns null unchanged. A play session ID of 0 is mapped to
    /// -1, the value this class uses for no session.
    /// </summary>
    public SaveGameProto LoadSaveGame(string saveDir, string fileName)
    {
        SaveGameProto savedGame = ProtoIO.LoadObjectFromFile<SaveGameProto>(saveDir, fileName);
        if (savedGame != null)
        {
            if (savedGame.m_playSessionDataID == 0)
            {
                savedGame.m_playSessionDataID = -1;
            }
        }

        return savedGame;
    }

    /// <summary>
    /// Lists file names in the save folder, including subfolders, in reverse enumeration order.
    /// Returns null rather than an empty list when the folder does not exist, and Start passes that
    /// null to PopulateList.
    /// </summary>
    List<string> GetSaveGameList()
    {
        List<string> saveGameList = new List<string>();
        DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/" + GameConstants.C_SAVE_DIR);

        if (d.Exists == false)
        {
            return null;
        }

        FileInfo[] infos = d.GetFiles("*", SearchOption.AllDirectories);

        foreach (FileInfo f in infos)
        {
            saveGameList.Add(f.Name);
        }
        saveGameList.Reverse();
        return saveGameList;
    }

    public void StartPlaybackNightsCoroutine(SaveGameProto saveGame)
    {
        StartCoroutine(PlaybackNights(saveGame));
    }

    /// <summary>
    /// Replays each night state in order with ability playback. For each night it loads the state,
    /// waits 0.25 s of real time, polls every 0.0625 s until m_isDay turns true, then waits 0.5 s
    /// before the next. Day states are skipped. m_playingBackNights stays set throughout, so
    /// playback writes no saves.
    /// </summary>
    public IEnumerator PlaybackNights(SaveGameProto saveGame)
    {
        m_playingBackNights = true;

        for(int stateIndex = 0; stateIndex < saveGame.m_gameStates.Count; stateIndex++)
        {
            if(saveGame.m_gameStates[stateIndex].m_isDay == false)
            {
                LoadState(saveGame, stateIndex, true);

                yield return new WaitForSecondsRealtime(0.25f); //prevents a day check from passing before the new state has been loaded, as it is easy to assume tidy behavior when loading a state

                while(m_isDay == false)
                {
                    yield return new WaitForSecondsRealtime(0.0625f);
                }

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        m_playingBackNights = false;
    }

    /// <summary>
    /// Builds a text string from selected save fields, hashes it with MD5, encodes the hash in
    /// Base64 and encrypts the result with the save signing key. Only fields appended here affect
    /// the checksum, so any field that should be covered must be added here too. The first call
    /// stores a new IV on the save and later calls reuse it, so the same contents always give the
    /// same checksum.
    /// </summary>
    public string GetSignedSaveChecksum(SaveGameProto save)
    {
        //create a serialization of the object that we can be used as an input for checksum contents
        StringBuilder saveString = new StringBuilder();

        saveString.Append(save.m_saveTimestamp);
        saveString.Append(save.m_levelName);
        saveString.Append(save.m_layoutVersionNumber);
        saveString.Append(save.m_playSessionDataID);
        
        for(int gameStateIndex = 0; gameStateIndex < save.m_gameStates.Count; gameStateIndex++)
        {
            ProtoClasses.GameStateProto gameState = save.m_gameStates[gameStateIndex];

            saveString.Append(gameState.m_isDay ? "d" : "n");
            saveString.Append(gameState.m_currentDay);
            saveString.Append(gameState.m_untouchedSlices);
            saveString.Append(gameState.m_workers);
            saveString.Append(gameState.m_gold);
            saveString.Append(gameState.m_upgradium);

            for(int unitIndex = 0; unitIndex < gameState.m_units.Count; unitIndex++)
            {
                saveString.Append(gameState.m_units[unitIndex].m_unitID);
                saveString.Append(gameState.m_units[unitIndex].m_unitPositionX);
                saveString.Append(gameState.m_units[unitIndex].m_unitPositionY);
                saveString.Append(gameState.m_units[unitIndex].m_unitHP);
                saveString.Append(gameState.m_units[unitIndex].m_breakableState.ToString());
                for(int upgradeIndex = 0; upgradeIndex < gameState.m_units[unitIndex].m_unitUpgrades.Count; upgradeIndex++)
                {
                    saveString.Append(gameState.m_units[unitIndex].m_unitUpgrades[upgradeIndex]);
                }
                saveString.Append(gameState.m_units[unitIndex].m_workerJob);
            }
        }

        string encodedString;

        //compute a checksum over the serialized text using an MD5 base64 string
        using (MD5 md5 = MD5.Create())
        {
            encodedString = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(saveString.ToString())));
        }

        string checkSum;
        string IV;

        //use an existing IV if possible - this allows leaderboard submissions to be deterministic
        if (save.m_signingIV == null || save.m_signingIV == string.Empty)
        {
            checkSum = Util.Encrypt(encodedString, GameConstants.C_SAVE_SIGN_BASE_64_KEY, out IV);
            save.m_signingIV = IV;
        }
        else
        {
            IV = save.m_signingIV;
            checkSum = Util.EncryptWithExistingIV(encodedString, GameConstants.C_SAVE_SIGN_BASE_64_KEY, IV);
        }

        return checkSum;
    }

    //Interface for units to inform the Game System when a new ability cast begins and completes
    public void AbilityCastStart(AbilCommand abil)
    {
        // The cast starts thinking on the next tick. It is recorded in m_currentSaveGameState with
        // the current loop number, the caster tag and, when present, the target tag and point;
        // FixedUpdate's playback matches on that loop number.
        m_abilitiesBeingCast.Add(abil);

        AbilityCastDataProto castData = new AbilityCastDataProto();
        castData.m_castStartGameLoop = m_gameLoop;
        castData.m_casterUnitTag = abil.m_caster.m_tag;
        if (abil.m_targetStructure)
        {
            castData.m_targetUnitTag = abil.m_targetStructure.m_tag;
        }
        if (abil.m_targetPoint != null)
        {
            castData.m_targetPointX = (float)abil.m_targetPoint.x;
            castData.m_targetPointY = (float)abil.m_targetPoint.y;
        }
        m_currentSaveGameState.m_abilitiesCast.Add(castData);
    }

    /// <summary>
    /// Only queues the ability; it is removed at the start of the next FixedUpdate tick.
    /// </summary>
    public void AbilityCastComplete(AbilCommand abil)
    {
        m_abilitiesComplete.Add(abil);
    }

    //Interface for tracking persistent effects
    public void RegisterPersistentEffect(PersistentEffect effect)
    {
        m_activePersistentEffects.Add(effect);
    }

    public void UnRegisterPersistentEffect(PersistentEffect effect)
    {
        m_deadPersistentEffects.Add(effect);
    }

    /// <summary>
    /// Removes each queued effect from the active list, destroys its GameObject, and then empties
    /// the queue.
    /// </summary>
    void CleanUpDeadPersistentEffects()
    {
        for (int effectIndex = 0; effectIndex < m_deadPersistentEffects.Count; effectIndex++)
        {
            m_activePersistentEffects.Remove(m_deadPersistentEffects[effectIndex]);
            Destroy(m_deadPersistentEffects[effectIndex].gameObject);
        }
        m_deadPersistentEffects.Clear();
    }

    /// <summary>
    /// Queues every active effect and then cleans up. Queueing first avoids changing
    /// m_activePersistentEffects while looping over it.
    /// </summary>
    void DestroyAllPersistentEffects()
    {
        for (int effectIndex = 0; effectIndex < m_activePersistentEffects.Count; effectIndex++)
        {
            UnRegisterPersistentEffect(m_activePersistentEffects[effectIndex]);
        }
        CleanUpDeadPersistentEffects();
    }

    /// <summary>
    /// Editors, desktop players and WebGL count as desktop, and Android and iPhone as mobile. Any
    /// other platform falls back to desktop.
    /// </summary>
    public static PlatformType GetPlatformType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.WebGLPlayer:
                return PlatformType.desktop;
            case RuntimePlatform.Android:
                return PlatformType.mobile;
            case RuntimePlatform.IPhonePlayer:
                return PlatformType.mobile;
        }
        return PlatformType.desktop;
    }

    /// <summary>
    /// Joins a run mode label and an OS label, so steam on Windows gives "Steam Windows". The
    /// alpha, stageDemo, freeDemo and debug run modes give "Unknown", and so does a Linux player.
    /// It reads m_instance, so Awake must have run first.
    /// </summary>
    public static string GetPlatformNameString()
    {
        string platformString = string.Empty;
        switch (m_instance.m_runMode)
        {
            case RunMode.eventDemo:
                platformString = "Event Demo";
                break;
            case RunMode.standalone:
                platformString = "Standalone";
                break;
            case RunMode.steam:
                platformString = "Steam";
                break;
            case RunMode.kartridge:
                platformString = "Kartridge";
                break;
            case RunMode.twitchDemo:
                platformString = "TwitchDemo";
                break;
            default:
                platformString = "Unknown";
                break;
        }

        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
                platformString += " Windows";
                break;
            case RuntimePlatform.OSXPlayer:
                platformString += " Mac";
                break;
            case RuntimePlatform.Android:
                platformString += " Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                platformString += " iOS";
                break;
            case RuntimePlatform.WebGLPlayer:
                platformString += " WebGL";
                break;
            default:
                platformString += " Unknown";
                break;
        }

        return platformString;
    }

    /// <summary>
    /// Posts a finished session: a quarter-size screenshot, build and player info, the collected
    /// usage, upgrade, worm kill and failure data, and the serialized save. On success it clears
    /// cached almanac usage. If the same level is still active, it also reads the session ID from
    /// the reply, writes it into the save, and stores the save both normally and as the level's
    /// score replay. On error it disables the score attack button.
    /// </summary>
    public IEnumerator UploadPlaySessionData()
    {
        //get a screenshot
        yield return new WaitForEndOfFrame();
        // Captured at quarter resolution, so 1920x1080 gives 480x270. The main camera renders into
        // a temporary texture, which is read back, encoded as JPEG at quality 80, and destroyed.
        int width = Screen.width / 4;
        int height = Screen.height / 4;
        Camera cam = Camera.main;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        RenderTexture renderTex = new RenderTexture(width, height, 24);
        cam.targetTexture = renderTex;
        cam.Render();
        RenderTexture.active = renderTex;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        byte[] screenShotBytes = tex.EncodeToJPG(80);
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTex);
        Destroy(tex);

        //build the data to send
        WWWForm form = new WWWForm();
        DataCollectionProto dataCollection = DataCollection.Get();

        //demo mode uploads go to a different database with a different tuning for general discovery 
        bool debuggingEnabled = m_debuggingEnabled;
        bool demoMode = m_runMode == RunMode.eventDemo;
        if (m_runMode == RunMode.eventDemo && m_useLiveLeaderboardInDemoMode)
        {
            debuggingEnabled = false;
            demoMode = false;
        }

        form.AddField("action", "PlaySessionSubmit");
        form.AddField("buildID", m_buildID);
        form.AddField("releaseID", m_releaseID);
        form.AddField("desktop", (GetPlatformType() == PlatformType.desktop) ? 1 : 0);
        form.AddField("platformName", GetPlatformNameString());
        form.AddField("language", GameStrings.Get().m_language.ToString());
        form.AddField("userID", PlayerProgress.GetUserID());
        form.AddField("levelName", m_saveGame.m_levelName);
        form.AddField("demoMode", (demoMode) ? 1 : 0);
        form.AddField("debuggingEnabled", (debuggingEnabled) ? 1 : 0);
        form.AddField("levelVersionNumber", m_levelData[m_activeLevelID].m_versionNumber);
        form.AddField("victoryLevel", m_victoryLevel);
        form.AddField("sessionTime", Util.FormatTimestamp(Time.unscaledTime - m_levelStartTime));

        // Count minus one entries are sent, so the last abilityUsageData entry is not in this
        // form; UploadScoreData sends that last entry on its own.
        int abilityUsageCount = dataCollection.abilityUsageData.Count - 1;

        form.AddField("abilityUsageCount", abilityUsageCount);
        for (int index = 0; index < abilityUsageCount; index++)
        {
            form.AddField("abilityUsageNight" + index, dataCollection.abilityUsageData[index].night);
            form.AddField("abilityUsageStrawberry" + index, dataCollection.abilityUsageData[index].strawberryFired);
            form.AddField("abilityUsageFrosting" + index, dataCollection.abilityUsageData[index].frostingFired);
            form.AddField("abilityUsageWatermelon" + index, dataCollection.abilityUsageData[index].watermelonFired);
            form.AddField("abilityUsageCleaver" + index, dataCollection.abilityUsageData[index].cleaverFired);
            form.AddField("abilityUsageCarrot" + index, dataCollection.abilityUsageData[index].carrotFired);
            form.AddField("abilityUsageRollingPin" + index, dataCollection.abilityUsageData[index].rollingPinFired);
        }

        form.AddField("resourceUsageWallCount", dataCollection.resourceUsageData.wallCount);
        form.AddField("resourceUsageStrawberryCount", dataCollection.resourceUsageData.strawberryCount);
        form.AddField("resourceUsageFrostingCount", dataCollection.resourceUsageData.frostingCount);
        form.AddField("resourceUsageWatermelonCount", dataCollection.resourceUsageData.watermelonCount);
        form.AddField("resourceUsageCleaverCount", dataCollection.resourceUsageData.cleaverCount);
        form.AddField("resourceUsageCarrotCount", dataCollection.resourceUsageData.carrotCount);
        form.AddField("resourceUsageRollingPinCount", dataCollection.resourceUsageData.rollingPinCount);
        form.AddField("resourceUsageHarvestCount", dataCollection.resourceUsageData.harvestCount);
        form.AddField("resourceUsageUpgradeCount", dataCollection.resourceUsageData.upgradeCount);
        form.AddField("resourceUsageUnusedEggs", dataCollection.resourceUsageData.unusedEggs);
        form.AddField("resourceUsageUnusedWheat", dataCollection.resourceUsageData.unusedWheat);
        form.AddField("resourceUsageUnusedSpice", dataCollection.resourceUsageData.unusedSpice);

        form.AddField("upgradePickDataCount", dataCollection.upgradePickData.Count);
        for (int index = 0; index < dataCollection.upgradePickData.Count; index++)
        {
            form.AddField("upgradePickDataDay" + index, dataCollection.upgradePickData[index].day);
            form.AddField("upgradePickDataUpgrade" + index, dataCollection.upgradePickData[index].upgradeName);
        }

        form.AddField("wormKillDataCount", dataCollection.wormKillData.Count);
        for (int index = 0; index < dataCollection.wormKillData.Count; index++)
        {
            form.AddField("wormKillDataNight" + index, dataCollection.wormKillData[index].night);
            form.AddField("wormKillDataKilled" + index, dataCollection.wormKillData[index].killed);
        }

        form.AddField("failureDataCount", dataCollection.failureData.Count);
        for (int index = 0; index < dataCollection.failureData.Count; index++)
        {
            form.AddField("failureDataNight" + index, dataCollection.failureData[index].night);
            form.AddField("failureDataVictoryLevel" + index, dataCollection.failureData[index].victoryLevel);
            form.AddField("failureDataCreep" + index, dataCollection.failureData[index].creep);
            form.AddField("failureDataCreepHP" + index, dataCollection.failureData[index].creepHP);
        }

        //serialize the save file object
        byte[] saveBytes = ProtoIO.SerializeObjectToByteArray(m_saveGame);

        string saveFileName = Util.GenerateSaveFileName(true);
        form.AddBinaryData("saveFile", saveBytes, saveFileName);
        form.AddBinaryData("screenshot", screenShotBytes, saveFileName + ".jpg");

        // The save and level ID are captured before the request, so the reply is applied only if
        // the player is still in the level that was uploaded.
        SaveGameProto save = m_saveGame;

        //protect the save file from being immediately written over while the score data is being uploaded
        string levelID = m_activeLevelID;

        WWW w = new WWW("https://game-server.example/cgi-bin/playSessionSubmit.php", form);
        yield return w;

        if (w.error != null)
        {
            print("ERROR " + w.error);
            UISystem.Get().m_victoryDefeatPanel.DisableScoreAttackButton();
            yield break;
        }

        //clear out any cached usage values since we were successful in submitting
        PlayerProgress.ClearAlmanacUsage();

        if (levelID == m_activeLevelID)
        {
            // Parses the ID between "session|" and the next pipe. For a reply containing
            // "session|42|", the start index lands just past the 8-character marker, the next pipe
            // is found after it, and 42 is parsed.
            int substringIndex = w.text.IndexOf("session|") + 8;
            int pipeIndex = w.text.IndexOf("|", substringIndex);
            string idString = w.text.Substring(substringIndex, pipeIndex - substringIndex);
            if (idString.Length > 0)
            {
                m_playSessionDataID = int.Parse(idString);

                save.m_playSessionDataID = m_playSessionDataID;

                WriteSaveToDisk();
                WriteSaveToDiskAsScoreReplay(save);
            }
        }
    }

    /// <summary>
    /// Posts an empty form. Once the server answers without error, the upload is marked done in
    /// PlayerProgress.
    /// </summary>
    public IEnumerator UploadHardwareInfo()
    {
        WWWForm form = new WWWForm();
        WWW w = new WWW("https://game-server.example/cgi-bin/hardwareInfoSubmit.php", form);
        yield return w;

        if (w.error != null)
        {
            print("ERROR " + w.error);
            yield break;
        }

        PlayerProgress.SetHasUploadedHardwareInfo();
    }

    /// <summary>
    /// Submits an endless run score, skipping it when there is no play session ID or the endless
    /// time is not positive. The action, session ID, score and time are each encrypted with the
    /// scores key under one shared IV, which is sent alongside them. The last night's ability usage
    /// and the per-tower balance figures go as plain fields together with the serialized save.
    /// </summary>
    public IEnumerator UploadScoreData()
    {
        UnitSystem unitSys = UnitSystem.Get();
        if (m_playSessionDataID == -1)
        {
            yield break;
        }

        float sessionTime = Time.unscaledTime - m_endlessStartTime;
        if(sessionTime <= 0.0f)
        {
            yield break;
        }

        m_waitingOnScoreSubmit = true;

        WWWForm form = new WWWForm();

        string encryptedData = string.Empty;
        string iv = string.Empty;

        encryptedData = Util.Encrypt("ScoreSubmit", GameConstants.C_SCORES_BASE_64_KEY, out iv);
        form.AddField("iv", iv);
        form.AddField("action", encryptedData);

        encryptedData = Util.EncryptWithExistingIV(m_playSessionDataID.ToString(), GameConstants.C_SCORES_BASE_64_KEY, iv);
        form.AddField("playSessionEntry", encryptedData);

        encryptedData = Util.EncryptWithExistingIV(ScoreSystem.Get().m_score.ToString(), GameConstants.C_SCORES_BASE_64_KEY, iv);
        form.AddField("score", encryptedData);

        encryptedData = Util.EncryptWithExistingIV(Util.FormatTimestamp(sessionTime), GameConstants.C_SCORES_BASE_64_KEY, iv);
        form.AddField("sessionTime", encryptedData);

        DataCollectionProto dataCollection = DataCollection.Get();
        int index = dataCollection.abilityUsageData.Count - 1;
        form.AddField("abilityUsageNight", dataCollection.abilityUsageData[index].night);
        form.AddField("abilityUsageStrawberry", dataCollection.abilityUsageData[index].strawberryFired);
        form.AddField("abilityUsageFrosting", dataCollection.abilityUsageData[index].frostingFired);
        form.AddField("abilityUsageWatermelon", dataCollection.abilityUsageData[index].watermelonFired);
        form.AddField("abilityUsageCleaver", dataCollection.abilityUsageData[index].cleaverFired);
        form.AddField("abilityUsageCarrot", dataCollection.abilityUsageData[index].carrotFired);
        form.AddField("abilityUsageRollingPin", dataCollection.abilityUsageData[index].rollingPinFired);

        Dictionary<string, TowerBalanceData> balanceData = new Dictionary<string, TowerBalanceData>();
        balanceData["strawberry"] = new TowerBalanceData();
        balanceData["frosting"] = new TowerBalanceData();
        balanceData["watermelon"] = new TowerBalanceData();
        balanceData["cleaver"] = new TowerBalanceData();
        balanceData["carrot"] = new TowerBalanceData();
        balanceData["rollingPin"] = new TowerBalanceData();

        // Per-tower totals over active structures: damage, ability damage and gold spent, where a
        // tower on a tower mount also counts one wall's build cost. It also counts how many towers
        // have exactly one or exactly two upgrades.
        for (int structIndex = 0; structIndex < unitSys.m_activeStructureUnits.Count; structIndex++)
        {
            StructureUnit structure = unitSys.m_activeStructureUnits[structIndex];

            if (structure.m_id == unitSys.m_strawberryUnit.m_id)
            {
                balanceData["strawberry"].normalDamage += structure.m_damageDealt;
                balanceData["strawberry"].abilityDamage += structure.m_abilDamageDealt;
                balanceData["strawberry"].goldSpend += structure.m_buildCost.gold;

                if(structure.m_placementMode == PlacementMode.onTowerMount)
                {
                    balanceData["strawberry"].goldSpend += unitSys.m_wallUnit.m_buildCost.gold;
                }

                if (structure.m_upgrades.Count == 1)
                {
                    balanceData["strawberry"].singleUpgradeCount++;
                }
                else if(structure.m_upgrades.Count == 2)
                {
                    balanceData["strawberry"].doubleUpgradeCount++;
                }
            }
            else if (structure.m_id == unitSys.m_frostingUnit.m_id)
            {
                balanceData["frosting"].normalDamage += structure.m_damageDealt;
                balanceData["frosting"].abilityDamage += structure.m_abilDamageDealt;
                balanceData["frosting"].goldSpend += structure.m_buildCost.gold;

                if (structure.m_placementMode == PlacementMode.onTowerMount)
                {
                    balanceData["frosting"].goldSpend += unitSys.m_wallUnit.m_buildCost.gold;
                }

                if (structure.m_upgrades.Count == 1)
                {
                    balanceData["frosting"].singleUpgradeCount++;
                }
                else if (structure.m_upgrades.Count == 2)
                {
                    balanceData["frosting"].doubleUpgradeCount++;
                }
            }
            else if (structure.m_id == unitSys.m_watermelonUnit.m_id)
            {
                balanceData["watermelon"].normalDamage += structure.m_damageDealt;
                balanceData["watermelon"].abilityDamage += structure.m_abilDamageDealt;
                balanceData["watermelon"].goldSpend += structure.m_buildCost.gold;

                if (structure.m_placementMode == PlacementMode.onTowerMount)
                {
                    balanceData["watermelon"].goldSpend += unitSys.m_wallUnit.m_buildCost.gold;
                }

                if (structure.m_upgrades.Count == 1)
                {
                    balanceData["watermelon"].singleUpgradeCount++;
                }
                else if (structure.m_upgrades.Count == 2)
                {
                    balanceData["watermelon"].doubleUpgradeCount++;
                }
            }
            else if (structure.m_id == unitSys.m_cleaverUnit.m_id)
            {
                balanceData["cleaver"].normalDamage += structure.m_damageDealt;
                balanceData["cleaver"].abilityDamage += structure.m_abilDamageDealt;
                balanceData["cleaver"].goldSpend += structure.m_buildCost.gold;

                if (structure.m_placementMode == PlacementMode.onTowerMount)
                {
                    balanceData["cleaver"].goldSpend += unitSys.m_wallUnit.m_buildCost.gold;
                }

                if (structure.m_upgrades.Count == 1)
                {
                    balanceData["cleaver"].singleUpgradeCount++;
                }
                else if (structure.m_upgrades.Count == 2)
                {
                    balanceData["cleaver"].doubleUpgradeCount++;
                }
            }
            else if (structure.m_id == unitSys.m_carrotUnit.m_id)
            {
                balanceData["carrot"].normalDamage += structure.m_damageDealt;
                balanceData["carrot"].abilityDamage += structure.m_abilDamageDealt;
                balanceData["carrot"].goldSpend += structure.m_buildCost.gold;

                if (structure.m_placementMode == PlacementMode.onTowerMount)
                {
                    balanceData["carrot"].goldSpend += unitSys.m_wallUnit.m_buildCost.gold;
                }

                if (structure.m_upgrades.Count == 1)
                {
                    balanceData["carrot"].singleUpgradeCount++;
                }
                else if (structure.m_upgrades.Count == 2)
                {
                    balanceData["carrot"].doubleUpgradeCount++;
                }
            }
            else if (structure.m_id == unitSys.m_rollingPinUnit.m_id)
            {
                balanceData["rollingPin"].normalDamage += structure.m_damageDealt;
                balanceData["rollingPin"].abilityDamage += structure.m_abilDamageDealt;
                balanceData["rollingPin"].goldSpend += structure.m_buildCost.gold;

                if (structure.m_placementMode == PlacementMode.onTowerMount)
                {
                    balanceData["rollingPin"].goldSpend += unitSys.m_wallUnit.m_buildCost.gold;
                }

                if (structure.m_upgrades.Count == 1)
                {
                    balanceData["rollingPin"].singleUpgradeCount++;
                }
                else if (structure.m_upgrades.Count == 2)
                {
                    balanceData["rollingPin"].doubleUpgradeCount++;
                }
            }
        }

        int goldSpend = 0;
        goldSpend = balanceData["strawberry"].goldSpend;
        // Damage per second per gold. For example, 6000 damage over 300 s with 200 gold spent
        // gives 6000 / 300 / 200 = 0.1. A tower type with no gold spent reports "0" rather than
        // dividing by zero.
        form.AddField("strawberryNormalDPSperG", (goldSpend > 0) ? (balanceData["strawberry"].normalDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("strawberryAbilityDPSperG", (goldSpend > 0) ? (balanceData["strawberry"].abilityDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("strawberry1UpgradeCount", balanceData["strawberry"].singleUpgradeCount);
        form.AddField("strawberry2UpgradeCount", balanceData["strawberry"].doubleUpgradeCount);

        goldSpend = balanceData["frosting"].goldSpend;
        form.AddField("frostingNormalDPSperG", (goldSpend > 0) ? (balanceData["frosting"].normalDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("frostingAbilityDPSperG", (goldSpend > 0) ? (balanceData["frosting"].abilityDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("frosting1UpgradeCount", balanceData["frosting"].singleUpgradeCount);
        form.AddField("frosting2UpgradeCount", balanceData["frosting"].doubleUpgradeCount);

        goldSpend = balanceData["watermelon"].goldSpend;
        form.AddField("watermelonNormalDPSperG", (goldSpend > 0) ? (balanceData["watermelon"].normalDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("watermelonAbilityDPSperG", (goldSpend > 0) ? (balanceData["watermelon"].abilityDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("watermelon1UpgradeCount", balanceData["watermelon"].singleUpgradeCount);
        form.AddField("watermelon2UpgradeCount", balanceData["watermelon"].doubleUpgradeCount);


        goldSpend = balanceData["cleaver"].goldSpend;
        form.AddField("cleaverNormalDPSperG", (goldSpend > 0) ? (balanceData["cleaver"].normalDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("cleaverAbilityDPSperG", (goldSpend > 0) ? (balanceData["cleaver"].abilityDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("cleaver1UpgradeCount", balanceData["cleaver"].singleUpgradeCount);
        form.AddField("cleaver2UpgradeCount", balanceData["cleaver"].doubleUpgradeCount);

        goldSpend = balanceData["carrot"].goldSpend;
        form.AddField("carrotNormalDPSperG", (goldSpend > 0) ? (balanceData["carrot"].normalDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("carrotAbilityDPSperG", (goldSpend > 0) ? (balanceData["carrot"].abilityDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("carrot1UpgradeCount", balanceData["carrot"].singleUpgradeCount);
        form.AddField("carrot2UpgradeCount", balanceData["carrot"].doubleUpgradeCount);


        goldSpend = balanceData["rollingPin"].goldSpend;
        form.AddField("rollingPinNormalDPSperG", (goldSpend > 0) ? (balanceData["rollingPin"].normalDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("rollingPinAbilityDPSperG", (goldSpend > 0) ? (balanceData["rollingPin"].abilityDamage / sessionTime / goldSpend).ToString() : "0");
        form.AddField("rollingPin1UpgradeCount", balanceData["rollingPin"].singleUpgradeCount);
        form.AddField("rollingPin2UpgradeCount", balanceData["rollingPin"].doubleUpgradeCount);

        //serialize the save file object
        byte[] saveBytes = ProtoIO.SerializeObjectToByteArray(m_saveGame);
        string saveFileName = Util.GenerateSaveFileName(true);
        form.AddBinaryData("saveFile", saveBytes, saveFileName);

        WWW w = new WWW("https://game-server.example/cgi-bin/scoreSubmit.php", form);
        yield return w;

        // Cleared as soon as the request finishes and before the error check, so a failed submit
        // does not leave the flag set.
        m_waitingOnScoreSubmit = false;

        if (w.error != null)
        {
            print("ERROR " + w.error);
            yield break;
        }
    }

    /// <summary>
    /// Asks the server for the latest patcher and game builds for the Windows platform string.
    /// First, it flags a forced patcher download when the patcher executable for the current debug
    /// or release target is missing. While it runs, m_waitingOnBuildCheck holds back
    /// LoadStartupLevel, and the flag is cleared once both replies arrive.
    /// </summary>
    public IEnumerator CheckForNewBuilds()
    {
        m_checkForBuildStartTime = Time.unscaledTime;
        m_waitingOnBuildCheck = true;

        string platformString = string.Empty;

        platformString = "WIN";

        if(m_debugOrRelease == DebugOrRelease.release)
        {
            if(!File.Exists(GameConstants.C_PATCHER_EXE_FILE_WIN))
            {
                //no recent exe so force re-download, as it would be in a weird state
                m_forcePatcherDownload = true;
            }
        }
        else if(m_debugOrRelease == DebugOrRelease.debug)
        {
            if(!File.Exists(GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN))
            {
                //no recent exe so force re-download, as it would be in a weird state
                m_forcePatcherDownload = true;
            }
        }

        WWWForm patcherForm = new WWWForm();
        patcherForm.AddField("buildTarget", m_debugOrRelease.ToString());
        patcherForm.AddField("buildType", "patcher");
        patcherForm.AddField("platform", platformString);

        WWW patcherQuery = new WWW("https://game-server.example/cgi-bin/queryLatestBuildID.php", patcherForm);
        yield return patcherQuery;

        // The first C_PATCHER_PREFIX.Length characters of the reply are removed, and any "_DEBUG"
        // or "_Mac" text is dropped before parsing, so a remainder of "12_DEBUG" becomes 12.
        string processedString = patcherQuery.text.Substring(GameConstants.C_PATCHER_PREFIX.Length);
        processedString = processedString.Replace("_DEBUG", string.Empty);
        m_latestPatcherBuildID = int.Parse(processedString.Replace("_Mac", string.Empty));


        WWWForm gameForm = new WWWForm();
        gameForm.AddField("buildTarget", m_debugOrRelease.ToString());
        gameForm.AddField("buildType", "game");
        gameForm.AddField("platform", platformString);

        WWW gameQuery = new WWW("https://game-server.example/cgi-bin/queryLatestBuildID.php", gameForm);
        yield return gameQuery;

        // The game build reply is kept as raw text.
        m_latestGameBuildID = gameQuery.text;
        m_waitingOnBuildCheck = false;
    }

    public void LevelPreviewScreenshot()
    {
        StartCoroutine(LevelPreviewScreenshotCoroutine());
    }

    /// <summary>
    /// Waits for the end of the frame, reads the whole screen into a texture, and writes it as a
    /// PNG named after the active level to the level preview path.
    /// </summary>
    IEnumerator LevelPreviewScreenshotCoroutine()
    {
        //get a screenshot
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        byte[] screenShotBytes = tex.EncodeToPNG();

        string fileName = m_activeLevelID + "Preview.png";

        File.WriteAllBytes(GameConstants.C_LEVEL_PREVIEW_PATH + fileName, screenShotBytes);
    }

    public void TestScreenshot()
    {
        StartCoroutine(TestScreenshotCoroutine());
    }

    /// <summary>
    /// Same capture as the level preview, but at the configured test size and saved under a
    /// timestamped name.
    /// </summary>
    IEnumerator TestScreenshotCoroutine()
    {
        //get a screenshot
        yield return new WaitForEndOfFrame();
        int width = m_testScreenshotWidth;
        int height = m_testScreenshotHeight;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        byte[] screenShotBytes = tex.EncodeToPNG();

        string fileName = Util.CurrentTimeStampForFileName() + ".png";

        File.WriteAllBytes(GameConstants.C_TEST_SCREENSHOT_PATH + fileName, screenShotBytes);
    }

    /// <summary>
    /// Filters Screen.resolutions down to distinct sizes whose aspect ratio is enabled, comparing
    /// the ratio as a two-decimal string: 1920x1080 gives 1.78 and 1680x1050 gives 1.60. If nothing
    /// matches, it returns a single fallback: 1920x1080 when the platform lists no resolutions,
    /// otherwise the last native entry. The result is never empty.
    /// </summary>
    public List<Resolution> ResolutionsList()
    {
        List<Resolution> resList = new List<Resolution>();

        //standalone windows and mac builds get the widest possible range for playability
        Resolution[] resNativeList = Screen.resolutions;
        for (int resIndex = 0; resIndex < resNativeList.Length; resIndex++)
        {
            resNativeList[resIndex].refreshRate = 0; //the refresh rate will kill matching, so we just nuke it on each entry here
            if (resList.Contains(resNativeList[resIndex]) == false)
            {
                string aspectRatioString = ((float)resNativeList[resIndex].width / resNativeList[resIndex].height).ToString("n2");

                if ((aspectRatioString == "1.25" && m_support5_4) || (aspectRatioString == "1.33" && m_support4_3) || (aspectRatioString == "1.60" && m_support16_10) || (aspectRatioString == "1.78" && m_support16_9))
                {
                    resList.Add(resNativeList[resIndex]);
                }
            }
        }

        if (resList.Count == 0)
        {
            Resolution defaultRes = new Resolution();
            if (resNativeList.Length == 0)
            {
                defaultRes.width = 1920;
                defaultRes.height = 1080;
                defaultRes.refreshRate = 0;
            }
            else //fall back to the widest of the supplied resolutions if no option was found, hopefully it will  work
            {
                defaultRes.width = resNativeList[resNativeList.Length - 1].width;
                defaultRes.height = resNativeList[resNativeList.Length - 1].height;
                defaultRes.refreshRate = 0;
            }
            resList.Add(defaultRes);
        }

        return resList;
    }

    public void IncrementSpiceCollected(int amount)
    {
        m_spiceCollected += amount;
    }

    /// <summary>
    /// Rebuilds the replay map from the top level of the replay folder, keyed and valued by file
    /// name; if the folder is absent, the map stays empty.
    /// </summary>
    public void SetUpReplaySaveList()
    {
        m_replaySaveFiles = new Dictionary<string, string>();

        DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/" + GameConstants.C_REPLAY_SAVE_DIR);

        if (d.Exists)
        {
            FileInfo[] infos = d.GetFiles("*", SearchOption.TopDirectoryOnly);

            foreach (FileInfo f in infos)
            {
                string fileName = f.Name;
                m_replaySaveFiles[fileName] = fileName;
            }
        }
    }

    //mobile platform achievement code
    public void SocialReportAchievementProgress(Achievements ach, double progress)
    {
        // Nothing is reported unless authentication succeeded in Start and the local user is still
        // authenticated. Achievements are reported as 100 percent complete once progress reaches a
        // threshold: 88 for the spice achievement and 6 for each no-touching one. The score attack
        // achievement is reported whenever this is called. Android uses fixed ID strings, while
        // iOS uses the enum name.
        if (m_socialIsAuthenticated == false)
        {
            return;
        }

        if(Social.localUser.authenticated == false)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            switch (ach)
            {
                case Achievements.ACH_SCORE_ATTACK:
                    Social.ReportProgress("ANDROID_ACHIEVEMENT_ID_SCORE_ATTACK", 100.0, (bool success) =>
                    {
                        //no need to do anything
                    });
                    break;
                case Achievements.ACH_ALL_THE_SPICE:
                    if (progress >= 88.0)
                    {
                        Social.ReportProgress("ANDROID_ACHIEVEMENT_ID_ALL_THE_SPICE", 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
                case Achievements.ACH_STRAWBERRY_NO_TOUCHING:
                    if (progress >= 6.0)
                    {
                        Social.ReportProgress("ANDROID_ACHIEVEMENT_ID_STRAWBERRY_NO_TOUCHING", 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
                case Achievements.ACH_CARROT_NO_TOUCHING:
                    if (progress >= 6.0)
                    {
                        Social.ReportProgress("ANDROID_ACHIEVEMENT_ID_CARROT_NO_TOUCHING", 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
                case Achievements.ACH_PINEAPPLE_NO_TOUCHING:
                    if (progress >= 6.0)
                    {
                        Social.ReportProgress("ANDROID_ACHIEVEMENT_ID_PINEAPPLE_NO_TOUCHING", 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            switch (ach)
            {
                case Achievements.ACH_SCORE_ATTACK:
                    Social.ReportProgress(ach.ToString(), 100.0, (bool success) =>
                    {
                        //no need to do anything
                    });
                    break;
                case Achievements.ACH_ALL_THE_SPICE:
                    if (progress >= 88.0)
                    {
                        Social.ReportProgress(ach.ToString(), 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
                case Achievements.ACH_STRAWBERRY_NO_TOUCHING:
                    if (progress >= 6.0)
                    {
                        Social.ReportProgress(ach.ToString(), 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
                case Achievements.ACH_CARROT_NO_TOUCHING:
                    if (progress >= 6.0)
                    {
                        Social.ReportProgress(ach.ToString(), 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
                case Achievements.ACH_PINEAPPLE_NO_TOUCHING:
                    if (progress >= 6.0)
                    {
                        Social.ReportProgress(ach.ToString(), 100.0, (bool success) =>
                        {
                            //no need to do anything
                        });
                    }
                    break;
            }
        }
    }

    //mobile platform leaderboard code
    public void SocialReportTotalHighScore(int score)
    {
        // Uses the same authentication checks as the achievement report. The score goes to the
        // Android or iOS leaderboard ID, and other platforms report nothing.
        if (m_socialIsAuthenticated == false)
        {
            return;
        }

        if (Social.localUser.authenticated == false)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            Social.ReportScore(score, "ANDROID_LEADERBOARD_ID", (bool success) =>
            {
                //no need to do anything
            });
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Social.ReportScore(score, GameConstants.C_IOS_LEADERBOARD_ID, (bool success) =>
            {
                //no need to do anything
            });
        }
    }

    /// <summary>
    /// Returns null for an unknown level ID instead of throwing.
    /// </summary>
    public LevelData GetLevelData(string id)
    {
        if (m_levelData.ContainsKey(id) == false)
        {
            return null;
        }

        return m_levelData[id];
    }
}
