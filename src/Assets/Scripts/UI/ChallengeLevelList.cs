/*
 * Lists the challenge levels as cloned buttons under a content panel and keeps one of them
 * selected. PopulateList clears the old rows, builds one ChallengeLevelListButton per level and
 * clicks the first row. That click goes through ListButtonClicked into
 * ChallengeLevelPanel.SetLevelForPanel. The list also picks each row's cake sprite from the
 * player's victory level for that level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChallengeLevelList : UIControl
{
    public ChallengeLevelPanel m_challengeLevelPanel;

    public ChallengeLevelListButton m_listButtonTemplate;

    public UnityEngine.Transform m_contentPanel;

    public UnityEngine.Sprite m_nodeEmptyImage;

    /// <summary>
    /// The count is passed to PlayerProgress, and the index it returns picks the sprite shown at
    /// victory level 1.
    /// </summary>
    public List<UnityEngine.Sprite> m_nodeNormalDamagedImages;

    public UnityEngine.Sprite m_nodeNormalBandaidImage;

    public UnityEngine.Sprite m_nodeNormalHappyImage;

    private ChallengeLevelListButton m_selectedButton;

    public void PopulateList(List<LevelData> levels)
    {
        this.ClearList();
        if (levels == null)
        {
            return;
        }
        for (int i = 0; i < levels.Count; i++)
        {
            GameObject buttonObject = UnityEngine.Object.Instantiate<GameObject>(this.m_listButtonTemplate.gameObject);
            ChallengeLevelListButton button = buttonObject.GetComponent<ChallengeLevelListButton>();
            // Row numbers are one-based, so the level at index 0 is shown as 1.
            button.SetLevel(levels[i], i + 1, this);
            button.transform.SetParent(this.m_contentPanel, false);
            // Selecting the first row right away fills the detail panel as soon as the list is
            // built.
            if (i == 0)
            {
                button.OnListItemClick();
            }
        }
    }

    public void ClearList()
    {
        foreach (UnityEngine.Transform child in this.m_contentPanel.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public void ListButtonClicked(ChallengeLevelListButton button, LevelData level)
    {
        // The clicked row has already shown its own backing in OnListItemClick, so only a
        // different previous row is hidden. Clicking the same row again leaves it lit.
        if (this.m_selectedButton && this.m_selectedButton != button)
        {
            this.m_selectedButton.m_selectedBacking.SetVisible(false);
        }
        this.m_selectedButton = button;
        this.m_challengeLevelPanel.SetLevelForPanel(level);
    }

    public UnityEngine.Sprite CakeImageForLevel(string levelID)
    {
        // The maximum victory level is tested first, then 2, then 1. Any other value falls through
        // to the empty sprite.
        int victoryLevel = PlayerProgress.GetVictoryLevelForLevel(levelID);
        if (victoryLevel == GameConstants.C_MAX_VIC_LEVEL)
        {
            return this.m_nodeNormalHappyImage;
        }
        if (victoryLevel == 2)
        {
            return this.m_nodeNormalBandaidImage;
        }
        if (victoryLevel == 1)
        {
            int damageStateIndex = PlayerProgress.GetCakeDamageStateIndexForLevel(levelID, this.m_nodeNormalDamagedImages.Count);
            return this.m_nodeNormalDamagedImages[damageStateIndex];
        }
        return this.m_nodeEmptyImage;
    }
}
