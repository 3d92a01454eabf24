using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapNode : UIButton
{
    public LevelData m_levelData;

    public MapNode m_prerequisiteLevel;

    public UnityEngine.Sprite m_nodeEmptyImage;

    public List<UnityEngine.Sprite> m_nodeNormalDamagedImages;

    public UnityEngine.Sprite m_nodeNormalBandaidImage;

    public UnityEngine.Sprite m_nodeNormalHappyImage;

    public void MapNodeClick()
    {
        WorldMapPanel singleton = WorldMapPanel.Get();
        singleton.m_mapNodePopupPanel.SetMapNodeForPanel(this);
        singleton.m_challengeLevelPanel.SetVisible(false);
    }

    public UnityEngine.Sprite CakeImageForNode()
    {
        string id = this.m_levelData.m_id;
        int victoryLevelForLevel = PlayerProgress.GetVictoryLevelForLevel(id);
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
            int cakeDamageStateIndexForLevel = PlayerProgress.GetCakeDamageStateIndexForLevel(id, this.m_nodeNormalDamagedImages.Count);
            return this.m_nodeNormalDamagedImages[cakeDamageStateIndexForLevel];
        }
        return this.m_nodeEmptyImage;
    }

    public void SetMapNodeImage()
    {
        this.SetImage(this.CakeImageForNode());
    }
}
