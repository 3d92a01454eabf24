/*
 * One leaderboard row made of rank, name and score labels. SetEntryValues fills a real entry and
 * highlights the player's own row with m_playerColor and the labels' drop shadows. SetBlank clears
 * the row, and SetAsBreak leaves only "..." in the name column.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : UIControl
{
    public UILabel m_rankLabel;

    public UILabel m_nameLabel;

    public UILabel m_scoreLabel;

    public UnityEngine.Color m_playerColor = UnityEngine.Color.green;

    public Color m_defaultColor = UnityEngine.Color.black;

    private List<UnityEngine.UI.Shadow> m_dropShadows = new List<UnityEngine.UI.Shadow>();

    /// <summary>
    /// Collects each label's Shadow component once. A label without a Shadow adds an entry that
    /// SetDropShadowsVisible skips.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.m_dropShadows.Add(this.m_rankLabel.GetComponent<UnityEngine.UI.Shadow>());
        this.m_dropShadows.Add(this.m_nameLabel.GetComponent<UnityEngine.UI.Shadow>());
        this.m_dropShadows.Add(this.m_scoreLabel.GetComponent<UnityEngine.UI.Shadow>());
    }

    public void SetEntryValues(int rank, string name, int score, bool isPlayer)
    {
        // "N0" formats with group separators and no decimals in the game's culture; for example,
        // 12345 becomes "12,345" under an English culture.
        this.m_rankLabel.SetText(rank.ToString("N0", GameStrings.m_cultureInfo));
        this.m_nameLabel.SetText(name);
        this.m_scoreLabel.SetText(score.ToString("N0", GameStrings.m_cultureInfo));
        if (isPlayer)
        {
            this.SetColor(this.m_playerColor);
            this.SetDropShadowsVisible(true);
        }
        else
        {
            this.SetColor(this.m_defaultColor);
            this.SetDropShadowsVisible(false);
        }
    }

    public void SetBlank()
    {
        // Clears only the text; colour and shadows stay as the last SetEntryValues left them.
        this.m_rankLabel.SetText(string.Empty);
        this.m_nameLabel.SetText(string.Empty);
        this.m_scoreLabel.SetText(string.Empty);
    }

    public void SetAsBreak()
    {
        this.m_rankLabel.SetText(string.Empty);
        this.m_nameLabel.SetText("...");
        this.m_scoreLabel.SetText(string.Empty);
    }

    public void SetColor(UnityEngine.Color color)
    {
        this.m_rankLabel.SetColor(color);
        this.m_nameLabel.SetColor(color);
        this.m_scoreLabel.SetColor(color);
    }

    public void SetDropShadowsVisible(bool visible)
    {
        for (int i = 0; i < this.m_dropShadows.Count; i++)
        {
            if (this.m_dropShadows[i])
            {
                this.m_dropShadows[i].enabled = visible;
            }
        }
    }
}
