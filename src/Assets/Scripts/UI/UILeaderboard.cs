/*
 * Fills a fixed column of leaderboard rows for one level from LeaderboardCache, showing a loading
 * label, an error label with an optional retry button, or the scores. Rows are built once in
 * Awake. SetLevel must be called before UpdateLeaderboard does anything, and FrameUpdate keeps
 * calling UpdateLeaderboard while the cache reports a pending query. When the local player ranks
 * below the visible rows, the bottom rows show a break and a window around the player, and the
 * rows above merge localized fake scores with server scores.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UILeaderboard : UIControl {

    public int m_entryCount = 14;
    public LeaderboardEntry m_entryPrefab;
    public Vector2 m_entryOffset;
    public int m_entriesReservedForPlayerScore = 3;

    public int m_entrySpacing = 34;
    public string m_leaderboardDefaultName;

    public string m_fakeLeaderboardNamePath;
    public List<int> m_fakeLeaderboardScores;

    public UILabel m_loadingLabel;
    public UILabel m_errorLabel;
    public UIButton m_retryButton;
    public bool m_useRetryButton = true;

    private List<LeaderboardEntry> m_leaderboardEntries = new List<LeaderboardEntry>();

    private string m_level = "";

    private bool m_waitingOnQuery = false;

    protected override void Awake()
    {
        base.Awake();

        SetUpLeaderboard();
    }

    public void FrameUpdate()
    {
        if (!m_visible)
        {
            return;
        }

        if (m_level == "")
        {
            return;
        }

        // Polling stops once UpdateLeaderboard sees the query finished or failed.
        if (!m_waitingOnQuery)
        {
            return;
        }

        UpdateLeaderboard();
    }

    public void SetUpLeaderboard()
    {
        // Rows are rebuilt only when m_entryCount differs from the current row count, so repeat
        // calls keep the existing rows.
        if (m_leaderboardEntries.Count != m_entryCount)
        {
            for (int i = 0; i < m_leaderboardEntries.Count; i++)
            {
                Destroy(m_leaderboardEntries[i].gameObject);
            }
            m_leaderboardEntries.Clear();

            for (int i = 0; i < m_entryCount; i++)
            {
                GameObject newEntry = Instantiate(m_entryPrefab.gameObject);
                newEntry.transform.SetParent(transform, true);
                newEntry.transform.localScale = new Vector3(1, 1, 1);
                RectTransform rt = newEntry.GetComponent<RectTransform>();
                // Rows stack downward from m_entryOffset; with spacing 34, row 3 sits at offset.y
                // - 102.
                rt.anchoredPosition = new Vector2(m_entryOffset.x, m_entryOffset.y - (m_entrySpacing * i));
                LeaderboardEntry entry = newEntry.GetComponent<LeaderboardEntry>();
                entry.SetBlank();
                m_leaderboardEntries.Add(entry);
            }
        }
    }

    public void SetLevel(string level)
    {
        m_level = level;
    }

    public void UpdateLeaderboard()
    {
        if (m_level == "")
        {
            return;
        }

        LeaderboardDataProto leaderboard = LeaderboardCache.GetDataForLevel(m_level);

        if (leaderboard.waitingOnQuery)
        {
            // Set here so FrameUpdate keeps polling until the cache has a result.
            m_waitingOnQuery = true;
            m_loadingLabel.SetVisible(true);
            m_errorLabel.SetVisible(false);
            m_retryButton.SetVisible(false);
            for (int i = 0; i < m_leaderboardEntries.Count; i++)
            {
                m_leaderboardEntries[i].SetVisible(false);
            }
        }
        else if (leaderboard.queryError)
        {
            m_waitingOnQuery = false;
            m_loadingLabel.SetVisible(false);
            m_errorLabel.SetVisible(true);
            if (m_useRetryButton)
            {
                m_retryButton.SetVisible(true);
            }
            for (int i = 0; i < m_leaderboardEntries.Count; i++)
            {
                m_leaderboardEntries[i].SetVisible(false);
            }
        }
        else
        {
            m_waitingOnQuery = false;
            m_loadingLabel.SetVisible(false);
            m_errorLabel.SetVisible(false);
            m_retryButton.SetVisible(false);
            // Rows are shown again by index up to m_entryCount; the player window and the merge
            // below fill in their content.
            for (int i = 0; i < m_entryCount; i++)
            {
                m_leaderboardEntries[i].SetVisible(true);
            }

            int entriesToDisplay = m_entryCount;

            //reserve a few entries near the bottom for the players current score.
            if (leaderboard.localPlayerRank + 1 > m_entryCount && m_entriesReservedForPlayerScore > 0 && m_entryCount - m_entriesReservedForPlayerScore > 2)
            {
                //Get the entry where we put a line break...
                int currentEntryIndex = m_entryCount - m_entriesReservedForPlayerScore - 1;
                // Reached only when the player's 1-based rank is past the last row, at least one
                // row is reserved, and more than two rows stay above the reserve. Example: with 14
                // rows, 3 reserved and player index 20, the break goes in row 10 and rows 11 to 13
                // follow it.
                m_leaderboardEntries[currentEntryIndex].SetAsBreak();

                currentEntryIndex++;

                int rankIndex;
                string name;

                // The rows above the player take half of the reserve minus one, rounded down. With
                // 3 reserved that gives 1 above and 1 below, showing server indexes 19, 20 and 21
                // as ranks 20, 21 and 22.
                int playersEarlierRanks = (m_entriesReservedForPlayerScore-1) / 2;
                //display a few entries higher ranked than the player first
                for (int i = 0; i < playersEarlierRanks; i++)
                {
                    // names and scores must contain these indexes just above the player.
                    rankIndex = leaderboard.localPlayerRank - (playersEarlierRanks - i);
                    name = LeaderboardName(leaderboard.names[rankIndex]);
                    m_leaderboardEntries[currentEntryIndex].SetEntryValues(rankIndex + 1, name, leaderboard.scores[rankIndex], false);
                    currentEntryIndex++;
                }
                //display the players entry next
                rankIndex = leaderboard.localPlayerRank;
                name = LeaderboardName(leaderboard.names[rankIndex]);
                m_leaderboardEntries[currentEntryIndex].SetEntryValues(rankIndex + 1, name, leaderboard.scores[rankIndex], true);
                currentEntryIndex++;

                int playerLaterRanks = m_entriesReservedForPlayerScore - playersEarlierRanks - 1;
                for (int i = 0; i < playerLaterRanks; i++)
                {
                    rankIndex = leaderboard.localPlayerRank + i + 1;
                    // Slots past the end of the score list are blanked, as when the player is
                    // last.
                    if (rankIndex >= leaderboard.scores.Count)
                    {
                        m_leaderboardEntries[currentEntryIndex].SetBlank();
                    }
                    else
                    {
                        name = LeaderboardName(leaderboard.names[rankIndex]);
                        m_leaderboardEntries[currentEntryIndex].SetEntryValues(rankIndex + 1, name, leaderboard.scores[rankIndex], false);
                    }
                    currentEntryIndex++;
                }

                // With 14 rows and 3 reserved, this leaves rows 0 to 9 for the merged list.
                entriesToDisplay -= (m_entriesReservedForPlayerScore + 1);//+1 for where the line break was set.
            }

            int fakeScoreIndex = 0;
            int realScoreIndex = 0;
            //Display the remaining entries by comparing the fake scores with any real scores gotten from the server
            for (int i = 0; i < entriesToDisplay; i++)
            {
                // Walks fake and real scores side by side. A fake score fills the row while fakes
                // remain and it beats the next real score or the real scores have run out; event
                // demo mode skips fakes. The shown rank is the row position, so each fake above a
                // real score moves that score's shown rank down by one.
                LeaderboardEntry entry = m_leaderboardEntries[i];
                //always display fake scores until they run out.
                //Then start comparing them with server data
                if (GameSystem.Get().m_runMode != RunMode.eventDemo && //but skip the fake entries in event demo mode
                    fakeScoreIndex < m_fakeLeaderboardScores.Count &&
                    (
                     realScoreIndex >= leaderboard.scores.Count ||
                     m_fakeLeaderboardScores[fakeScoreIndex] > leaderboard.scores[realScoreIndex]
                     )
                   )
                {
                    // The fake name comes from the path with the fake index appended.
                    string name = GameStrings.String(m_fakeLeaderboardNamePath + fakeScoreIndex);

                    entry.SetEntryValues(i + 1, name, m_fakeLeaderboardScores[fakeScoreIndex], false);
                    fakeScoreIndex++;

                }
                else if (realScoreIndex < leaderboard.scores.Count)
                {
                    string name = LeaderboardName(leaderboard.names[realScoreIndex]);
                    // Only the real entry at the player's index is highlighted.
                    entry.SetEntryValues(i + 1, name, leaderboard.scores[realScoreIndex], realScoreIndex == leaderboard.localPlayerRank);
                    realScoreIndex++;
                }
                else
                {
                    entry.SetBlank();
                }
            }
        }
    }

    private string LeaderboardName(string name)
    {
        // A blank server name shows the localized default name.
        if (name == "")
        {
            name = GameStrings.String(m_leaderboardDefaultName);
        }
        return name;
    }

    public void PutLeaderboardInLoadingState()
    {
        // Only the visuals change here; m_waitingOnQuery is left alone, so this call does not
        // start FrameUpdate polling.
        m_loadingLabel.SetVisible(true);
        m_errorLabel.SetVisible(false);
        m_retryButton.SetVisible(false);
        for (int i = 0; i < m_leaderboardEntries.Count; i++)
        {
            m_leaderboardEntries[i].SetVisible(false);
        }
    }

    public void RetryButtonClicked()
    {
        // Reads the cache again right after asking for the retry, so the panel switches to
        // whatever state the cache now reports.
        LeaderboardCache.RetryLastQuery();
        UpdateLeaderboard();
    }
}
