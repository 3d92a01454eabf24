/*
 * Debug menu callbacks that set flags in GameSystem's debug settings, force a level's outcome and
 * rewrite saved player progress. Handlers that change level progress or reset it refresh the world
 * map afterwards, but only when WorldMapPanel.Get() returns a panel. Victory and defeat need a
 * placed cake. The level completion handlers return early when there is no world map panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugPanel : UIControl
{
    public UICheckbox m_unlimitedResourcesCheckbox;
    public UICheckbox m_debugOverlaysCheckbox;
    public UIEditBox m_saveNameEditBox;
    public UILabel m_versionLabel;

    protected override void Start()
    {
        base.Start();
        // The build ID text comes from GameSystem and is set once, after the base Start has run.
        m_versionLabel.SetText(GameSystem.Get().m_buildID);
    }

    public void UnlimitedResourcesCheckboxValueChanged(bool newValue)
    {
        GameSystem.Get().m_debugSettings.m_unlimitedResources = newValue;
    }

    public void DebugOverlaysCheckboxValueChanged(bool newValue)
    {
        // The setting is stored before the loops. Towers only get a UI refresh here, while spawn
        // points are handed the new value directly.
        GameSystem.Get().m_debugSettings.m_debugOverlaysEnabled = newValue;

        // update towers
        List<StructureUnit> towers = UnitSystem.Get().m_activeStructureUnits;
        for (int i = 0; i < towers.Count; i++)
        {
            towers[i].UpdateStructureUI();
        }

        // update enemies
        if (GameSystem.Get().m_levelLoaded)
        {
            // Spawn points are reached through Level.Get(), and only while GameSystem reports a
            // loaded level.
            List<SpawnPoint> spawnPoints = Level.Get().m_spawnPoints;
            for (int i = 0; i < spawnPoints.Count; i++)
            {
                spawnPoints[i].SetPathLengthVisible(newValue);
            }
        }
    }

    public void CakeInvulnerableCheckboxValueChanged(bool newValue)
    {
        GameSystem.Get().m_debugSettings.m_cakeInvulnerable = newValue;
    }

    public void FreeAbilsCheckboxValueChanged(bool newValue)
    {
        GameSystem.Get().m_debugSettings.m_freeAbils = newValue;
    }

    public void VictoryButtonClicked()
    {
        // Ending a level needs a placed cake. Without one the request is only printed to the
        // console and the level continues.
        if (UnitSystem.Get().m_cakeUnit == null)
        {
            print("must place cake first");
        }
        else
        {
            GameSystem.Get().LevelOver(true);
        }
    }

    public void DefeatButtonClicked()
    {
        if (UnitSystem.Get().m_cakeUnit == null)
        {
            print("must place cake first");
        }
        else
        {
            GameSystem.Get().LevelOver(false);
        }
    }

    public void ResetProgressButtonClicked()
    {
        PlayerProgress.ResetProgress();

        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        // After the progress reset, the map is redrawn only when a world map panel currently
        // exists.
        if (worldMapPanel)
        {
            worldMapPanel.UpdateMap();
        }
    }

    public void CompleteSelectedLevelButtonClicked()
    {
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        if (!worldMapPanel)
        {
            return;
        }

        string levelID = worldMapPanel.m_selectedNode.m_levelData.m_id;

        // Mathf.Max keeps an earlier, higher result. A level already won at victory level 3 stays
        // at 3, and one never won (0) is saved as 1.
        int previousVictoryLevel = PlayerProgress.GetVictoryLevelForLevel(levelID);
        PlayerProgress.SaveLevelProgress(levelID, Mathf.Max(previousVictoryLevel, 1), 20, 10, 0);

        worldMapPanel.UpdateMap();
    }

    public void CompleteAllLevelsButtonClicked()
    {
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        if (!worldMapPanel)
        {
            return;
        }

        // Every tower and creep page in the almanac's page order is unlocked by its asset name,
        // before the levels are marked complete.
        AlmanacPanel almanacPanel = UISystem.Get().m_almanacPanel;
        for (int i = 0; i < almanacPanel.m_towerPageOrder.Count; i++)
        {
            PlayerProgress.UnlockTowerPage(almanacPanel.m_towerPageOrder[i].name);
        }
        for (int i = 0; i < almanacPanel.m_creepPageOrder.Count; i++)
        {
            PlayerProgress.UnlockCreepPage(almanacPanel.m_creepPageOrder[i].name);
        }

        List<MapNode> mapNodes = worldMapPanel.m_mapNodes;
        for (int i = 0; i < mapNodes.Count; i++)
        {
            string levelID = mapNodes[i].m_levelData.m_id;

            int previousVictoryLevel = PlayerProgress.GetVictoryLevelForLevel(levelID);
            // Each map node's level is saved at no less than C_MAX_VIC_LEVEL, so a higher stored
            // value survives.
            PlayerProgress.SaveLevelProgress(levelID, Mathf.Max(previousVictoryLevel, GameConstants.C_MAX_VIC_LEVEL), 1, 1, 0);
        }

        worldMapPanel.UpdateMap();
    }

    public void ResetTutorialButtonClicked()
    {
        PlayerProgress.ResetTutorial();
    }

    public void FinishTutorialButtonClicked()
    {
        PlayerProgress.FinishTutorial();

        GameSystem gameSys = GameSystem.Get();

        // The game jumps back to the world map only when the active level is one of the tutorial
        // levels. Elsewhere, finishing the tutorial only updates progress.
        string levelID = gameSys.m_activeLevelID;
        for (int i = 0; i < gameSys.m_tutorialLevels.Count; i++)
        {
            if (levelID == gameSys.m_tutorialLevels[i])
            {
                gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true);
                break;
            }
        }
    }

    public void ShowPostLevelSurveys()
    {
        PlayerProgress.ResetPostLevelSurveys();
    }

    public void SaveButtonClicked()
    {
        // The save name is the edit box text, passed on unchanged, including when it is empty.
        GameSystem.Get().WriteSaveToDisk(m_saveNameEditBox.GetText());
    }

    public void TestButtonClicked()
    {
    }

    public void ResetNameButtonClicked()
    {
        // An empty vanity name is the value EndlessModeOverPanel checks for when it decides
        // whether to show its name entry controls.
        PlayerProgress.SetVanityName(string.Empty);
    }

    public void FPSButtonClicked()
    {
        // This toggles the visibility of the whole debug overlays panel.
        UISystem.Get().m_debugOverlaysPanel.ToggleVisible();
    }

    public void CloseButtonClicked()
    {
        UISystem.Get().ToggleDebugMenus();
    }

    public void MaxLevelProgressButtonClicked()
    {
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        if (!worldMapPanel)
        {
            return;
        }

        string levelID = worldMapPanel.m_selectedNode.m_levelData.m_id;
        // Unlike the other completion handlers, this writes C_MAX_VIC_LEVEL and the level's total
        // spice directly, without taking the maximum with the stored victory level.
        PlayerProgress.SaveLevelProgress(levelID, GameConstants.C_MAX_VIC_LEVEL, 20, 20, Level.TotalSpiceInLevel(levelID));

        worldMapPanel.UpdateMap();
    }
}
