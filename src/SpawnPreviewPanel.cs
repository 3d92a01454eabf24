/*
 * Shows one icon per distinct creep type coming in a spawn night, each with a total count.
 * AddWaveData merges every wave's swarm pattern into two parallel lists, m_creeps and m_counts,
 * matched by creep id. RedrawPanel rebuilds the row of SpawnPreviewWave objects from those lists,
 * resizes the container and hides the panel when nothing is listed. DecrementCreepCount then
 * lowers only the counts shown on the built objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPreviewPanel : UIControl
{
    public GameObject m_spawnWavePrefab;
    public string m_waveStringLink;
    [Space(20)]
    public UILabel m_waveCountLabel;
    public UIControl m_wavesControl;

    [Space(20)]
    public int c_xOffset = 50;
    public int c_yOffset = 80;
    public int c_rectWidthPerCreep = 136;
    public int c_rectWidthPadding = 60;

    /// <summary>
    /// Parallel lists: m_counts[i] is the total for m_creeps[i], and m_waves holds the icon objects
    /// built from them.
    /// </summary>
    List<EnemyUnit> m_creeps = new List<EnemyUnit>();
    List<int> m_counts = new List<int>();
    List<SpawnPreviewWave> m_waves = new List<SpawnPreviewWave>();

    public override void LanguageChanged()
    {
        base.LanguageChanged();
        // Refreshes only when a level is loaded and the panel is showing, so the label prefix and
        // tooltips pick up the new language.
        if (GameSystem.Get().m_levelLoaded && GetVisibleInHierarchy()) { UpdateWaveLabel(GameSystem.Get().m_currentDay); RedrawPanel(); }
    }

    public void UpdateWaveLabel(int currentDay)
    {
        Level level  = Level.Get();
        // The day is capped at the level's day count, so day 12 of a 10-day level reads 10/10.
        m_waveCountLabel.SetText(GameStrings.String(m_waveStringLink) + Mathf.Min(currentDay, level.m_dayCount).ToString() + "/" + level.m_dayCount.ToString());
    }

    public void ClearWaveData()
    {
        m_creeps.Clear();
        m_counts.Clear();
        RedrawPanel();
    }

    public void AddWaveData(SpawnNight spawnNight)
    {
        if (spawnNight == null || spawnNight.m_waves.Count == 0) { return; }

        for (int spawnIndex = 0; spawnIndex < spawnNight.m_waves.Count; ++spawnIndex)
        {
            SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(spawnNight.m_waves[spawnIndex].m_swarmPattern);
            // Every creep in a pattern gets the wave's full count: a wave of 5 with pattern A,B
            // and a wave of 3 with A give A 8 and B 5.
            for (int creepIndex = 0; creepIndex < swarmPattern.m_creeps.Count; ++creepIndex)
            {
                int listIndex = ListIndexForCreep(swarmPattern.m_creeps[creepIndex]);
                if (listIndex < 0)
                {
                    m_creeps.Add(swarmPattern.m_creeps[creepIndex]);
                    m_counts.Add(spawnNight.m_waves[spawnIndex].m_count);
                }
                else
                {
                    m_counts[listIndex] += spawnNight.m_waves[spawnIndex].m_count;
                }
            }
        }

        RedrawPanel();
    }

    public void RedrawPanel()
    {
        // All earlier icons are destroyed before rebuilding, so repeated redraws never stack.
        for (int index = 0; index < m_waves.Count; ++index) { Destroy((m_waves[index]).gameObject); }
        m_waves.Clear();

        for (int index = 0; index < m_creeps.Count; ++index)
        {
            GameObject go             = Instantiate(m_spawnWavePrefab);
            RectTransform goRT        = go.GetComponent<RectTransform>();
            SpawnPreviewWave wave     = go.GetComponent<SpawnPreviewWave>();
            // With the default values, three creeps sit at x 50, 186 and 322, and the container is
            // 468 wide.
            float xCoord              = index * c_rectWidthPerCreep + c_xOffset;
                 
            go.transform.SetParent(m_wavesControl.transform, false);
            goRT.anchoredPosition     = new Vector2(xCoord, c_yOffset);
            wave.SetCreep(m_creeps[index]);
            wave.SetImage(m_creeps[index].CreepIcon());
            wave.SetCount(m_counts[index]);
            string tooltipText = GameStrings.String(m_creeps[index].m_displayName);
            wave.SetTooltip(tooltipText);
            m_waves.Add(wave);
        }

        int rectWidth = m_creeps.Count * c_rectWidthPerCreep + c_rectWidthPadding;

        // The container keeps this panel's own height.
        Vector2 newSize = new Vector2(rectWidth, m_rectTransform.sizeDelta.y);
        m_wavesControl.m_rectTransform.sizeDelta = newSize;

        if (m_creeps.Count == 0)
        {
            SetVisible(false);
        }
        else
        {
            SetVisible(true);
        }
    }

    int ListIndexForCreep(EnemyUnit creep)
    {
        for (int index = 0; index < m_creeps.Count; ++index)
        {
            // Matching is by id rather than by reference, so different instances of one creep type
            // merge into one entry.
            if(creep.m_id == m_creeps[index].m_id)
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Changes only the on-screen count of the first icon with a matching id; m_counts is
    /// untouched, so a later RedrawPanel shows the totals from m_counts again.
    /// </summary>
    public void DecrementCreepCount(EnemyUnit creep)
    {
        for (int index = 0; index < m_waves.Count; ++index)
        {
            // Decrement the correct wave by one.
            // There should only ever be one wave matching the specified 
            // creep on the board impacted by this-
            // Multiple creeps of the desired type can appear in later waves
            // even if the selected creep has already been removed from the game.
            if(m_waves[index].m_creep.m_id == creep.m_id)
            {
                m_waves[index].SetCount(m_waves[index].m_count - 1);
                break;
            }
        }
    }

    public void ToggleAllWavesPanel()
    {
        UISystem.Get().m_allWavesPanel.ToggleVisible();
    }
}
