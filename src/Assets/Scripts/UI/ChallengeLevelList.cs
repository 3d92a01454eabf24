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
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_listButtonTemplate.gameObject);
            ChallengeLevelListButton component = gameObject.GetComponent<ChallengeLevelListButton>();
            component.SetLevel(levels[i], i + 1, this);
            component.transform.SetParent(this.m_contentPanel, false);
            if (i == 0)
            {
                component.OnListItemClick();
            }
        }
    }

    public void ClearList()
    {
        foreach (UnityEngine.Transform transform in this.m_contentPanel.transform)
        {
            UnityEngine.Object.Destroy(transform.gameObject);
        }
    }

    public void ListButtonClicked(ChallengeLevelListButton button, LevelData level)
    {
        if (this.m_selectedButton && this.m_selectedButton != button)
        {
            this.m_selectedButton.m_selectedBacking.SetVisible(false);
        }
        this.m_selectedButton = button;
        this.m_challengeLevelPanel.SetLevelForPanel(level);
    }

    public UnityEngine.Sprite CakeImageForLevel(string levelID)
    {
        int victoryLevelForLevel = PlayerProgress.GetVictoryLevelForLevel(levelID);
        if (victoryLevelForLevel == 3)
        {
            return this.m_nodeNormalHappyImage;
        }
        if (victoryLevelForLevel == 2)
        {
            return this.m_nodeNormalBandaidImage;
        }
        if (victoryLevelForLevel == 1)
        {
            int cakeDamageStateIndexForLevel = PlayerProgress.GetCakeDamageStateIndexForLevel(levelID, this.m_nodeNormalDamagedImages.Count);
            return this.m_nodeNormalDamagedImages[cakeDamageStateIndexForLevel];
        }
        return this.m_nodeEmptyImage;
    }
}
