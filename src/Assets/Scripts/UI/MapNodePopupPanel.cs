/*
 * Popup that details the level behind a clicked MapNode: its name, preview, cake image, spice,
 * creep types, leaderboard, and the play/resume and replay buttons. SetMapNodeForPanel fills all
 * of these, stores the level through PlayerProgress, shows the panel and tells WorldMapPanel which
 * node is selected. The play and replay handlers then load a resume save, a replay save or a fresh
 * level. ChallengeLevelPanel also reads the public prompt strings, spawn preview prefab, layout
 * values and ValidateReplaySave, so changing any of them affects both panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapNodePopupPanel : UIControl
{
    public SpawnPreviewWave m_spawnPreviewPrefab;

    /// <summary>
    /// These are game string paths, not display text; buttons resolve them through GameStrings or
    /// use them as tooltip paths.
    /// </summary>
    public string m_playString;

    public string m_resumeString;

    public string m_scoreAttackEnabledString;

    public string m_scoreAttackDisabledString;

    public string m_scoreAttackNoNetworkString;

    public UILabel m_levelNameLabel;

    public UIImage m_mapPreviewImage;

    public UIControl m_creepList;

    public UIImage m_victoryLevelImageNormal;

    public UILeaderboard m_leaderboard;

    public UILabel m_spiceLabel;

    public UIImage m_spiceImage;

    public UIButton m_playResumeButton;

    public UIButton m_replayButton;

    private MapNode m_selectedNode;

    /// <summary>
    /// Creep grid layout in anchoredPosition units. The first icon sits at (c_xOffset, c_yOffset);
    /// each column moves c_rectWidthPerCreep to the right and each row moves c_rectHeightPerCreep
    /// lower.
    /// </summary>
    public int c_xOffset = 5;

    public int c_yOffset = 2;

    public int c_rectHeightPerCreep = 70;

    public int c_rectWidthPerCreep = 70;

    /// <summary>
    /// Icons per row in this panel's grid only; ChallengeLevelPanel keeps its own count.
    /// </summary>
    public int c_horizontalCount = 4;

    private List<SpawnPreviewWave> m_spawnPreviews = new List<SpawnPreviewWave>();

    private string m_replaySaveFile;

    private void Update()
    {
        if (!this.m_visible)
        {
            return;
        }
        this.m_leaderboard.FrameUpdate();
    }

    public void SetMapNodeForPanel(MapNode node)
    {
        string id = node.m_levelData.m_id;
        GameSystem gameSystem = GameSystem.Get();
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        this.m_selectedNode = node;
        PlayerProgress.SetLastLevel(id);
        this.m_levelNameLabel.SetTextFromGamestringPath(node.m_levelData.m_displayName);
        this.m_mapPreviewImage.SetImage(node.m_levelData.m_levelPreviewImage);
        this.m_victoryLevelImageNormal.SetImage(node.CakeImageForNode());
        int totalSpice = Level.TotalSpiceInLevel(id);
        // Levels with no spice hide both the label and the icon instead of showing 0/0.
        if (totalSpice > 0)
        {
            this.m_spiceLabel.SetText(PlayerProgress.GetSpiceCollectedForLevel(id) + "/" + totalSpice);
            this.m_spiceLabel.SetVisible(true);
            this.m_spiceImage.SetVisible(true);
        }
        else
        {
            this.m_spiceLabel.SetVisible(false);
            this.m_spiceImage.SetVisible(false);
        }
        // Offline disables replay with the no-network tooltip. Otherwise replay is enabled only
        // when a replay file is recorded for this level and passes ValidateReplaySave.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.m_replayButton.SetEnabled(false);
            this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_scoreAttackNoNetworkString);
        }
        else if (gameSystem.m_replaySaveFiles.ContainsKey(id))
        {
            // Only this branch updates m_replaySaveFile, which ReplayButtonClick loads.
            this.m_replaySaveFile = gameSystem.m_replaySaveFiles[id];
            if (this.ValidateReplaySave(this.m_replaySaveFile))
            {
                this.m_replayButton.SetEnabled(true);
                this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_scoreAttackEnabledString);
            }
            else
            {
                this.m_replayButton.SetEnabled(false);
                this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_scoreAttackDisabledString);
            }
        }
        else
        {
            this.m_replayButton.SetEnabled(false);
            this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_scoreAttackDisabledString);
        }
        if (PlayerProgress.GetResumeActiveForLevel(id))
        {
            this.m_playResumeButton.SetText(GameStrings.String(this.m_resumeString));
        }
        else
        {
            this.m_playResumeButton.SetText(GameStrings.String(this.m_playString));
        }
        // The panel is made visible before the creep icons and leaderboard are rebuilt. The world
        // map is told of the selection last, just before the tutorial step runs.
        this.SetVisible(true);
        this.UpdateCreepTypes();
        this.m_leaderboard.SetLevel(id);
        this.m_leaderboard.UpdateLeaderboard();
        worldMapPanel.SetSelectedNode(node);
        worldMapPanel.TutorialStep2();
    }

    public void UpdateCreepTypes()
    {
        for (int i = 0; i < this.m_spawnPreviews.Count; i++)
        {
            UnityEngine.Object.Destroy(this.m_spawnPreviews[i].gameObject);
        }
        this.m_spawnPreviews.Clear();
        List<string> creepTypes = Level.CreepTypesForLevel(this.m_selectedNode.m_levelData.m_id);
        int row = 0;
        int column = 0;
        for (int i = 0; i < creepTypes.Count; i++)
        {
            // With 4 per row, i = 5 gives column 1 and row 1, so with default values the icon sits
            // at x 5 + 70 = 75 and y 2 - 70 = -68.
            column = i % this.c_horizontalCount;
            if (i > 0 && i % this.c_horizontalCount == 0)
            {
                row++;
            }
            EnemyUnit unit = UnitSystem.Get().UnitFromId(creepTypes[i]) as EnemyUnit;
            GameObject previewObject = UnityEngine.Object.Instantiate<GameObject>(this.m_spawnPreviewPrefab.gameObject);
            // The world position is kept on parenting, so scale is reset to 1 and the position is
            // set explicitly afterward.
            previewObject.transform.SetParent(this.m_creepList.transform, true);
            previewObject.transform.localScale = new Vector3(1f, 1f, 1f);
            RectTransform rectTransform = previewObject.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(this.c_xOffset + this.c_rectWidthPerCreep * column, this.c_yOffset - this.c_rectHeightPerCreep * row);
            SpawnPreviewWave preview = previewObject.GetComponent<SpawnPreviewWave>();
            preview.SetCreep(unit);
            preview.SetImage(unit.CreepIcon());
            preview.SetCountVisible(false);
            preview.SetTooltip(GameStrings.String(unit.m_displayName));
            this.m_spawnPreviews.Add(preview);
        }
    }

    public void PlayButtonClick()
    {
        GameSystem gameSystem = GameSystem.Get();
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        // The level id comes from the node held by WorldMapPanel, which SetMapNodeForPanel sets
        // through SetSelectedNode, not from m_selectedNode.
        string levelID = worldMapPanel.m_selectedNode.m_levelData.m_id;
        if (PlayerProgress.GetResumeActiveForLevel(levelID))
        {
            // The resume file is named by level id under the resume directory in
            // persistentDataPath. It is used only if it loads, its layout version matches, it
            // holds at least one state and its signed checksum matches; then its last state is
            // loaded.
            ProtoClasses.SaveGameProto saveGameProto = ProtoIO.LoadObjectFromFile<ProtoClasses.SaveGameProto>(Application.persistentDataPath + "/" + GameConstants.C_RESUME_SAVE_DIR, levelID);
            if (saveGameProto != null && gameSystem.m_levelData.ContainsKey(levelID) && gameSystem.m_levelData[levelID].m_layoutVersionNumber == saveGameProto.m_layoutVersionNumber)
            {
                int lastStateIndex = saveGameProto.m_gameStates.Count - 1;
                if (lastStateIndex >= 0 && gameSystem.GetSignedSaveChecksum(saveGameProto) == saveGameProto.m_signedChecksum)
                {
                    gameSystem.LoadState(saveGameProto, lastStateIndex, false);
                    return;
                }
            }
        }
        // Without a resume save, or after any failed check, the level starts from scratch.
        gameSystem.LoadLevel(levelID, false, true, false, false);
    }

    public void ReplayButtonClick()
    {
        // The connection is checked again at click time rather than relying on the state shown
        // when the panel was filled.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.m_replayButton.SetEnabled(false);
            this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_scoreAttackNoNetworkString);
            return;
        }
        GameSystem gameSystem = GameSystem.Get();
        ProtoClasses.SaveGameProto saveGameProto = ProtoIO.LoadObjectFromFile<ProtoClasses.SaveGameProto>(Application.persistentDataPath + "/" + GameConstants.C_REPLAY_SAVE_DIR, this.m_replaySaveFile);
        if (saveGameProto != null)
        {
            string levelName = saveGameProto.m_levelName;
            if (gameSystem.m_levelData.ContainsKey(levelName) && gameSystem.m_levelData[levelName].m_layoutVersionNumber == saveGameProto.m_layoutVersionNumber)
            {
                // The replay is loaded at the day after the level's last, for example day 11 for a
                // 10-day level. It loads only if the save has a state for that day (index not -1)
                // and its checksum matches.
                int lastDay = Level.NumberOfDaysForLevel(levelName) + 1;
                int lastStateIndex = Util.StateIndexForSpecificState(saveGameProto, lastDay, true);
                if (lastStateIndex != -1 && gameSystem.GetSignedSaveChecksum(saveGameProto) == saveGameProto.m_signedChecksum)
                {
                    gameSystem.LoadStateAndSetDay(saveGameProto, false, lastStateIndex, lastDay, true, true, false, true);
                }
            }
        }
        // The button is disabled after each click that passes the network check, whether or not
        // the replay loaded.
        this.m_replayButton.SetEnabled(false);
    }

    /// <summary>
    /// Runs the same file, level, layout version, target-day state and checksum checks as
    /// ReplayButtonClick, without loading anything, and returns true only if all of them pass. Each
    /// call reads the file from disk.
    /// </summary>
    public bool ValidateReplaySave(string saveFile)
    {
        GameSystem gameSystem = GameSystem.Get();
        ProtoClasses.SaveGameProto saveGameProto = ProtoIO.LoadObjectFromFile<ProtoClasses.SaveGameProto>(Application.persistentDataPath + "/" + GameConstants.C_REPLAY_SAVE_DIR, saveFile);
        if (saveGameProto != null)
        {
            string levelName = saveGameProto.m_levelName;
            if (gameSystem.m_levelData.ContainsKey(levelName) && gameSystem.m_levelData[levelName].m_layoutVersionNumber == saveGameProto.m_layoutVersionNumber)
            {
                int lastDay = Level.NumberOfDaysForLevel(levelName) + 1;
                int lastStateIndex = Util.StateIndexForSpecificState(saveGameProto, lastDay, true);
                if (lastStateIndex != -1 && gameSystem.GetSignedSaveChecksum(saveGameProto) == saveGameProto.m_signedChecksum)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
