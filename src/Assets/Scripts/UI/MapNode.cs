/*
 * World map button for one level. Clicking it opens MapNodePopupPanel for this node and hides the
 * challenge panel. Its own image is the cake sprite chosen from the player's victory level, using
 * the same mapping as ChallengeLevelList.
 */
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
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        worldMapPanel.m_mapNodePopupPanel.SetMapNodeForPanel(this);
        worldMapPanel.m_challengeLevelPanel.SetVisible(false);
    }

    /// <summary>
    /// The maximum victory level is tested first. Then 2 gives the bandaid sprite, and 1 gives a
    /// damaged sprite that PlayerProgress picks from the list's count. Any other value shows the
    /// empty sprite.
    /// </summary>
    public UnityEngine.Sprite CakeImageForNode()
    {
        string id = this.m_levelData.m_id;
        int victoryLevel = PlayerProgress.GetVictoryLevelForLevel(id);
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
            int damageStateIndex = PlayerProgress.GetCakeDamageStateIndexForLevel(id, this.m_nodeNormalDamagedImages.Count);
            return this.m_nodeNormalDamagedImages[damageStateIndex];
        }
        return this.m_nodeEmptyImage;
    }

    public void SetMapNodeImage()
    {
        this.SetImage(this.CakeImageForNode());
    }
}
