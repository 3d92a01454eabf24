/*
 * Score attack results panel. It chooses the navigation buttons, decides whether to show name
 * entry, sizes the leaderboard to match, submits a vanity name to the score server, then loads the
 * leaderboard for the active level. OnControlShow picks the layout from the run mode and the
 * stored vanity name. m_nameToSubmit carries the chosen name into VanityNameSubmit, whose success
 * stores the name and reruns OnControlShow. UpdateLeaderboard waits until GameSystem is no longer
 * waiting on a score submit before querying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndlessModeOverPanel : UIControl
{
    public string m_replayScoreAttackDisabledTooltip;
    public UILabel m_enterNameLabel;
    public UIButton m_okButton;
    public UIEditBox m_playerNameEditBox;
    public UILabel m_errorLabel;
    public UILeaderboard m_leaderboard;
    public UIButton m_worldMapButton;
    public UIButton m_tryAgainButton;
    public UIButton m_resetDemoButton;

    /// <summary>
    /// Two layouts: fewer, shorter rows when the name entry controls share the panel, and more,
    /// taller rows when they are hidden.
    /// </summary>
    public int m_enterNameLeaderboardRows = 5;
    public int m_enterNameLeaderboardHeight = 211;
    public int m_hasNameLeaderboardRows = 7;
    public int m_hasNameLeaderboardHeight = 279;

    private string m_nameToSubmit = string.Empty;

    public override void OnControlShow()
    {
        base.OnControlShow();

        if (GameSystem.Get().m_runMode == RunMode.eventDemo)
        {
            m_worldMapButton.SetVisible(false);
            m_tryAgainButton.SetVisible(false);
            m_resetDemoButton.SetVisible(true);
        }
        else
        {
            m_worldMapButton.SetVisible(true);
            m_tryAgainButton.SetVisible(true);
            m_resetDemoButton.SetVisible(false);
        }

        // Try again is disabled with a tooltip while the device reports no network. Each show
        // re-evaluates this and clears the tooltip when the network is reachable.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_tryAgainButton.SetEnabled(false);
            m_tryAgainButton.SetTooltipTextFromGamestringPath(m_replayScoreAttackDisabledTooltip);
        }
        else
        {
            m_tryAgainButton.SetEnabled(true);
            m_tryAgainButton.SetTooltipText(string.Empty);
        }

        // Steam mode does not show name entry. A name is submitted only when Steam returns one
        // that differs from the stored vanity name.
        if (GameSystem.Get().m_runMode == RunMode.steam)
        {
            m_enterNameLabel.SetVisible(false);
            m_okButton.SetVisible(false);
            m_playerNameEditBox.SetVisible(false);

            m_leaderboard.m_entryCount = m_hasNameLeaderboardRows;
            Vector2 vec = m_leaderboard.GetSize();
            vec.y = m_hasNameLeaderboardHeight;
            m_leaderboard.SetSizeRaw(vec);

            m_leaderboard.SetUpLeaderboard();

            string steamName = SteamManager.GetSteamName();
            if (steamName != null && PlayerProgress.GetVanityName() != steamName)
            {
                m_nameToSubmit = steamName;
                StartCoroutine(VanityNameSubmit());
            }
        }
        else if (GameSystem.Get().m_runMode == RunMode.kartridge)
        {
            string kartridgeUsername = Kartridge.GetUsername();
            // Name entry is hidden when a Kartridge username exists or a vanity name is already
            // stored. A username that differs from the stored name is submitted.
            if (kartridgeUsername != null || PlayerProgress.GetVanityName() != string.Empty)
            {
                if (kartridgeUsername != null && PlayerProgress.GetVanityName() != kartridgeUsername)
                {
                    m_nameToSubmit = kartridgeUsername;
                    StartCoroutine(VanityNameSubmit());
                }

                m_enterNameLabel.SetVisible(false);
                m_okButton.SetVisible(false);
                m_playerNameEditBox.SetVisible(false);

                m_leaderboard.m_entryCount = m_hasNameLeaderboardRows;
                Vector2 vec = m_leaderboard.GetSize();
                vec.y = m_hasNameLeaderboardHeight;
                m_leaderboard.SetSizeRaw(vec);

                m_leaderboard.SetUpLeaderboard();
            }
            else if (PlayerProgress.GetVanityName() == string.Empty)
            {
                // Reached only with no Kartridge username and no stored vanity name, so the player
                // types a name.
                m_enterNameLabel.SetVisible(true);
                m_okButton.SetEnabled(true);
                m_okButton.SetVisible(true);
                m_playerNameEditBox.SetText(string.Empty);
                m_playerNameEditBox.SetEnabled(true);
                m_playerNameEditBox.SetVisible(true);

                m_leaderboard.m_entryCount = m_enterNameLeaderboardRows;
                Vector2 vec = m_leaderboard.GetSize();
                vec.y = m_enterNameLeaderboardHeight;
                m_leaderboard.SetSizeRaw(vec);

                m_leaderboard.SetUpLeaderboard();
            }
        }
        else if (PlayerProgress.GetVanityName() == string.Empty)
        {
            // Other run modes show name entry only while no vanity name is stored.
            m_enterNameLabel.SetVisible(true);
            m_okButton.SetEnabled(true);
            m_okButton.SetVisible(true);
            m_playerNameEditBox.SetText(string.Empty);
            m_playerNameEditBox.SetEnabled(true);
            m_playerNameEditBox.SetVisible(true);

            m_leaderboard.m_entryCount = m_enterNameLeaderboardRows;
            Vector2 vec = m_leaderboard.GetSize();
            vec.y = m_enterNameLeaderboardHeight;
            m_leaderboard.SetSizeRaw(vec);

            m_leaderboard.SetUpLeaderboard();
        }
        else
        {
            m_enterNameLabel.SetVisible(false);
            m_okButton.SetVisible(false);
            m_playerNameEditBox.SetVisible(false);

            m_leaderboard.m_entryCount = m_hasNameLeaderboardRows;
            Vector2 vec = m_leaderboard.GetSize();
            vec.y = m_hasNameLeaderboardHeight;
            m_leaderboard.SetSizeRaw(vec);

            m_leaderboard.SetUpLeaderboard();
        }

        // The leaderboard load starts in every run mode, after the layout above has been set.
        StartCoroutine(UpdateLeaderboard());

        // The score attack achievement is reported both to Steam and through GameSystem's social
        // reporting, with a progress value of 100.
        SteamManager.AchievementUnlocked(Achievements.ACH_SCORE_ATTACK);

        GameSystem.Get().SocialReportAchievementProgress(Achievements.ACH_SCORE_ATTACK, 100d);
    }

    public void FrameUpdate()
    {
        // The leaderboard is not ticked while the panel is hidden.
        if (!m_visible)
        {
            return;
        }

        m_leaderboard.FrameUpdate();
    }

    public void WorldMapButtonClick()
    {
        GameSystem gameSys = GameSystem.Get();
        gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true);
    }

    public void TryAgainButtonClick()
    {
        GameSystem gameSys = GameSystem.Get();
        string activeLevelID = gameSys.m_activeLevelID;
        // Replay needs a stored replay save for the active level. With none, or when the file
        // fails to load, the click does nothing.
        if (gameSys.m_replaySaveFiles.ContainsKey(activeLevelID))
        {
            ProtoClasses.SaveGameProto savegame =
                ProtoIO.LoadObjectFromFile<ProtoClasses.SaveGameProto>(Application.persistentDataPath + "/" + GameConstants.C_REPLAY_SAVE_DIR, gameSys.m_replaySaveFiles[activeLevelID]);

            if (savegame != null)
            {
                // For example, a level with 5 days gives lastDay 6, and the save's state index for
                // that day is looked up before loading it.
                int lastDay = Level.NumberOfDaysForLevel(activeLevelID) + 1; // number of days the game has + the one final night
                int lastStateIndex = Util.StateIndexForSpecificState(savegame, lastDay, true);
                gameSys.LoadStateAndSetDay(savegame, false, lastStateIndex, lastDay, true, true, false, true);
            }
        }
    }

    public void ResetDemoButtonClick()
    {
        GameSystem.Get().ResetDemo();
    }

    public void NameEntryEditEnd()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OKButtonClick();
        }
    }

    public void OKButtonClick()
    {
        // Input is locked during the request. VanityNameSubmit unlocks it only on failure, because
        // success rebuilds the panel through OnControlShow.
        m_errorLabel.SetVisible(false);
        m_okButton.SetEnabled(false);
        m_playerNameEditBox.SetEnabled(false);
        m_nameToSubmit = m_playerNameEditBox.GetText();
        StartCoroutine(VanityNameSubmit());
    }

    public IEnumerator VanityNameSubmit()
    {
        WWWForm form = new WWWForm();
        string encryptedData = string.Empty;
        string iv = string.Empty;

        // The action, user ID and name are each encrypted with the same key and the IV produced by
        // this first call. That IV is sent as its own field.
        encryptedData = Util.Encrypt("nameChange", GameConstants.C_SCORES_BASE_64_KEY, out iv);
        form.AddField("iv", iv);
        form.AddField("action", encryptedData);

        encryptedData = Util.EncryptWithExistingIV(PlayerProgress.GetUserID(), GameConstants.C_SCORES_BASE_64_KEY, iv);
        form.AddField("userID", encryptedData);

        encryptedData = Util.EncryptWithExistingIV(m_nameToSubmit, GameConstants.C_SCORES_BASE_64_KEY, iv);
        form.AddField("vanityName", encryptedData);

        WWW w = new WWW("https://game-api.example/cgi-bin/vanityNameSubmit.php", form);

        yield return w;

        // On success the name is stored and the panel is rebuilt. In Steam and Kartridge modes the
        // stored name now equals the platform name, so the rebuild does not submit again.
        if (w.error == null)
        {
            PlayerProgress.SetVanityName(m_nameToSubmit);
            OnControlShow(); // update panel
        }
        else 
        {
            m_okButton.SetEnabled(true);
            m_playerNameEditBox.SetEnabled(true);
            m_errorLabel.SetVisible(true);
        }
    }

    public IEnumerator UpdateLeaderboard()
    {
        GameSystem gameSys = GameSystem.Get();

        // The leaderboard stays in its loading state while a score submit is pending. The wait is
        // polled every 1/16 s of real time, so time scaling does not slow it.
        m_leaderboard.PutLeaderboardInLoadingState();

        while (gameSys.m_waitingOnScoreSubmit)
        {
            yield return new WaitForSecondsRealtime(0.0625f);
        }

        // back out if panel was closed
        if (!GetVisibleInHierarchy())
        {
            yield break;
        }

        List<string> levels = new List<string>();
        levels.Add(gameSys.m_activeLevelID);

        // Only the active level is queried, and the leaderboard is then pointed at that same level
        // before it refreshes.
        LeaderboardCache.QueryData(levels, true);

        m_leaderboard.SetLevel(levels[0]);
        m_leaderboard.UpdateLeaderboard();
    }
}
