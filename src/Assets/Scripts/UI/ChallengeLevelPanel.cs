/*
 * Detail panel for the challenge level selected in ChallengeLevelList. SetLevelForPanel shows the
 * level's preview, sets the replay and play/resume buttons, rebuilds the creep icons and points
 * the leaderboard at the level. It borrows its prompt strings, spawn preview prefab, icon layout
 * offsets and replay validation from MapNodePopupPanel, so m_nodePopupPanel must be assigned. The
 * play and replay handlers act on the level stored by the last SetLevelForPanel call and load a
 * resume save, a replay save or a fresh level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeLevelPanel : UIControl
{
    public List<LevelData> m_challengeLevels;

    public MapNodePopupPanel m_nodePopupPanel;

    public ChallengeLevelList m_levelList;

    public UIImage m_mapPreviewImage;

    public UIControl m_creepList;

    public UILeaderboard m_leaderboard;

    public UIButton m_playResumeButton;

    public UIButton m_replayButton;

    private LevelData m_selectedLevel;

    private List<SpawnPreviewWave> m_spawnPreviews = new List<SpawnPreviewWave>();

    private string m_replaySaveFile;

    /// <summary>
    /// Icons per row in this panel's creep grid; the spacing and offsets come from the popup panel.
    /// </summary>
    public int c_horizontalCount = 5;

    private void Update()
    {
        if (!this.m_visible)
        {
            return;
        }
        this.m_leaderboard.FrameUpdate();
    }

    public void PopulateLevelList()
    {
        // PopulateList selects the first level, which calls back into SetLevelForPanel.
        this.m_levelList.PopulateList(this.m_challengeLevels);
    }

    public void SetLevelForPanel(LevelData level)
    {
        string id = level.m_id;
        GameSystem gameSystem = GameSystem.Get();
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        this.m_selectedLevel = level;
        this.m_mapPreviewImage.SetImage(level.m_levelPreviewImage);
        // The replay button has three states. It is disabled with a no-network tooltip when
        // offline, enabled when a replay file is recorded for this level and passes
        // ValidateReplaySave, and disabled otherwise.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.m_replayButton.SetEnabled(false);
            this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_nodePopupPanel.m_scoreAttackNoNetworkString);
        }
        else if (gameSystem.m_replaySaveFiles.ContainsKey(id))
        {
            // Only this branch updates m_replaySaveFile, the file that ReplayButtonClick later
            // loads.
            this.m_replaySaveFile = gameSystem.m_replaySaveFiles[id];
            if (this.m_nodePopupPanel.ValidateReplaySave(this.m_replaySaveFile))
            {
                this.m_replayButton.SetEnabled(true);
                this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_nodePopupPanel.m_scoreAttackEnabledString);
            }
            else
            {
                this.m_replayButton.SetEnabled(false);
                this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_nodePopupPanel.m_scoreAttackDisabledString);
            }
        }
        else
        {
            this.m_replayButton.SetEnabled(false);
            this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_nodePopupPanel.m_scoreAttackDisabledString);
        }
        // The button reads Resume when PlayerProgress reports a resume save for the level, and
        // Play otherwise; PlayButtonClick makes the same check.
        if (PlayerProgress.GetResumeActiveForLevel(id))
        {
            this.m_playResumeButton.SetText(GameStrings.String(this.m_nodePopupPanel.m_resumeString));
        }
        else
        {
            this.m_playResumeButton.SetText(GameStrings.String(this.m_nodePopupPanel.m_playString));
        }
        this.UpdateCreepTypes();
        // The leaderboard is set up, then given the level id, then refreshed, in that order.
        this.m_leaderboard.SetUpLeaderboard();
        this.m_leaderboard.SetLevel(id);
        this.m_leaderboard.UpdateLeaderboard();
    }

    public void UpdateCreepTypes()
    {
        // Icons from the previous level are destroyed and the list emptied before the new creeps
        // are laid out.
        for (int i = 0; i < this.m_spawnPreviews.Count; i++)
        {
            UnityEngine.Object.Destroy(this.m_spawnPreviews[i].gameObject);
        }
        this.m_spawnPreviews.Clear();
        List<string> creepTypes = Level.CreepTypesForLevel(this.m_selectedLevel.m_id);
        int row = 0;
        int column = 0;
        for (int i = 0; i < creepTypes.Count; i++)
        {
            // The column cycles through 0 to c_horizontalCount-1, and the row grows each time i
            // reaches a multiple of that count. With 5 per row, i = 7 gives column 2 and row 1.
            // With the popup panel's default values of 5, 2 and 70, that icon lands at x 5 + 70*2
            // = 145 and y 2 - 70 = -68.
            column = i % this.c_horizontalCount;
            if (i > 0 && i % this.c_horizontalCount == 0)
            {
                row++;
            }
            EnemyUnit unit = UnitSystem.Get().UnitFromId(creepTypes[i]) as EnemyUnit;
            GameObject previewObject = UnityEngine.Object.Instantiate<GameObject>(this.m_nodePopupPanel.m_spawnPreviewPrefab.gameObject);
            // Parenting keeps the world position, so scale and anchored position are then set
            // explicitly in the list's local space.
            previewObject.transform.SetParent(this.m_creepList.transform, true);
            previewObject.transform.localScale = new Vector3(1f, 1f, 1f);
            RectTransform rectTransform = previewObject.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(this.m_nodePopupPanel.c_xOffset + this.m_nodePopupPanel.c_rectWidthPerCreep * column, this.m_nodePopupPanel.c_yOffset - this.m_nodePopupPanel.c_rectHeightPerCreep * row);
            SpawnPreviewWave preview = previewObject.GetComponent<SpawnPreviewWave>();
            preview.SetCreep(unit);
            preview.SetImage(unit.CreepIcon());
            // Icons show only the creep type; the count badge is hidden.
            preview.SetCountVisible(false);
            preview.SetTooltip(GameStrings.String(unit.m_displayName));
            this.m_spawnPreviews.Add(preview);
        }
    }

    public void PlayButtonClick()
    {
        GameSystem gameSystem = GameSystem.Get();
        string levelID = this.m_selectedLevel.m_id;
        // The resume save is used only when it loads, its level exists, its layout version matches
        // the current level data, it holds at least one state and its signed checksum matches. For
        // example, with three stored states the state at index 2 is loaded. If any check fails,
        // the level starts fresh below.
        if (PlayerProgress.GetResumeActiveForLevel(levelID))
        {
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
        gameSystem.LoadLevel(levelID, false, true, false, false);
    }

    public void ReplayButtonClick()
    {
        // The network is checked again at click time. When offline, the button is disabled with
        // the no-network tooltip and nothing loads.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.m_replayButton.SetEnabled(false);
            this.m_replayButton.SetTooltipTextFromGamestringPath(this.m_nodePopupPanel.m_scoreAttackNoNetworkString);
            return;
        }
        GameSystem gameSystem = GameSystem.Get();
        ProtoClasses.SaveGameProto saveGameProto = ProtoIO.LoadObjectFromFile<ProtoClasses.SaveGameProto>(Application.persistentDataPath + "/" + GameConstants.C_REPLAY_SAVE_DIR, this.m_replaySaveFile);
        if (saveGameProto != null)
        {
            string levelName = saveGameProto.m_levelName;
            if (gameSystem.m_levelData.ContainsKey(levelName) && gameSystem.m_levelData[levelName].m_layoutVersionNumber == saveGameProto.m_layoutVersionNumber)
            {
                // The target day is one past the level's day count, so a 10-day level gives day
                // 11. A state index of -1 or a checksum mismatch skips the load.
                int lastDay = Level.NumberOfDaysForLevel(levelName) + 1;
                int lastStateIndex = Util.StateIndexForSpecificState(saveGameProto, lastDay, true);
                if (lastStateIndex != -1 && gameSystem.GetSignedSaveChecksum(saveGameProto) == saveGameProto.m_signedChecksum)
                {
                    gameSystem.LoadStateAndSetDay(saveGameProto, false, lastStateIndex, lastDay, true, true, false, true);
                }
            }
        }
        // The button is disabled after every click that reaches here, whether or not the replay
        // loaded.
        this.m_replayButton.SetEnabled(false);
    }
}
