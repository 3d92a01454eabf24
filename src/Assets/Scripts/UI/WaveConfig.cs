/*
 * Editor row for one wave. It holds the wave's count, spawn delay, wave delay and swarm pattern,
 * shows derived strength figures, and reports each change to its WaveEditorPanel. SetupPanel must
 * run first, because it sets the editor and fills the dropdown before the first redraw. Each edit
 * handler parses and clamps its input, stores it, calls UpdateWaveData and then redraws.
 */
using System.Linq;
using UnityEngine;

public class WaveConfig : UIControl
{
    public static FixedPoint C_MIN_SPAWN_DELAY = GameConstants.C_FIXED_TIME_STEP;

    public UILabel m_strValueLabel;

    public UIImage m_enemyTypeImage;

    public UIEditBox m_countEditBox;

    public UIEditBox m_spawnDelayEditBox;

    public UILabel m_totalStrValueLabel;

    public UILabel m_strPerSecondValueLabel;

    public UIEditBox m_waveDelayEditBox;

    public UIDropdown m_swarmPatternDropdown;

    private WaveEditorPanel m_waveEditorPanel;

    /// <summary>
    /// Cleared while the panel writes its own values, so any edit or dropdown handler triggered by
    /// those writes returns without acting.
    /// </summary>
    private bool m_controlsEnabled = true;

    public int m_waveID
    {
        get;
        private set;
    }

    public int m_count
    {
        get;
        private set;
    }

    public FixedPoint m_spawnDelay
    {
        get;
        private set;
    }

    public FixedPoint m_waveDelay
    {
        get;
        private set;
    }

    public SwarmPattern m_swarmPattern
    {
        get;
        private set;
    }

    public void SetupPanel(int waveID, int count, FixedPoint spawnDelay, FixedPoint waveDelay, SwarmPattern swarmPattern, WaveEditorPanel waveEditor)
    {
        this.m_waveID = waveID;
        this.m_count = count;
        this.m_spawnDelay = spawnDelay;
        this.m_waveDelay = waveDelay;
        this.m_swarmPattern = swarmPattern;
        this.m_waveEditorPanel = waveEditor;
        this.m_swarmPatternDropdown.SetList(UnitSystem.Get().SwarmPatternList());
        this.RedrawPanel();
    }

    private void RedrawPanel()
    {
        this.m_controlsEnabled = false;
        this.m_enemyTypeImage.SetImage(this.m_swarmPattern != null ? this.m_swarmPattern.GetPreviewImage() : null);
        this.m_countEditBox.SetText(this.m_count);
        this.m_spawnDelayEditBox.SetText(this.m_spawnDelay);
        this.m_waveDelayEditBox.SetText(this.m_waveDelay);
        if (this.m_swarmPattern != null)
        {
            this.m_swarmPatternDropdown.SelectItem(this.m_swarmPattern.m_id);
        }
        else
        {
            this.m_swarmPatternDropdown.SelectItem(0);
        }
        // Strength is 0 when there is no pattern. The total is strength times count; for example,
        // 4 and 10 give "T:40".
        int strength = this.m_swarmPattern != null ? this.m_swarmPattern.StrengthRating() : 0;
        this.m_strValueLabel.SetText(strength);
        this.m_totalStrValueLabel.SetText("T:" + (strength * this.m_count).ToString());
        // A zero or negative spawn delay is replaced by 1 to avoid dividing by zero. Strength 5
        // with a delay of 0.5 gives "10/s".
        FixedPoint delay = this.m_spawnDelay > FixedPoint.zero ? this.m_spawnDelay : 1;
        this.m_strPerSecondValueLabel.SetText((FixedPoint.FloorToInt((FixedPoint)strength / delay)).ToString() + "/s");
        this.m_waveEditorPanel.RedrawStats();
        this.m_controlsEnabled = true;
    }

    public void CountEditConfirm()
    {
        if (!this.m_controlsEnabled)
        {
            return;
        }
        int value = Util.IntParseFast(this.m_countEditBox.GetText());
        // Negative input stores 0, and the editor gets the new data before the row redraws.
        this.m_count = Mathf.Max(0, value);
        this.m_waveEditorPanel.UpdateWaveData(this);
        this.RedrawPanel();
    }

    public void WaveDelayEditConfirm()
    {
        if (!this.m_controlsEnabled)
        {
            return;
        }
        // If parsing fails, the out value is 0, so bad input sets a zero delay.
        float.TryParse(this.m_waveDelayEditBox.GetText(), out float seconds);
        FixedPoint waveDelay = FixedPoint.Max(FixedPoint.zero, seconds);
        // Rounds down to a whole number of fixed time steps; with a step of 0.1, 0.35 becomes 0.3.
        waveDelay -= waveDelay % GameConstants.C_FIXED_TIME_STEP;
        this.m_waveDelay = waveDelay;
        this.m_waveEditorPanel.UpdateWaveData(this);
        this.RedrawPanel();
    }

    public void SpawnDelayEditConfirm()
    {
        if (!this.m_controlsEnabled)
        {
            return;
        }
        float.TryParse(this.m_spawnDelayEditBox.GetText(), out float seconds);
        FixedPoint spawnDelay = FixedPoint.Max(FixedPoint.zero, seconds);
        spawnDelay -= spawnDelay % GameConstants.C_FIXED_TIME_STEP;
        this.m_spawnDelay = spawnDelay;
        this.m_waveEditorPanel.UpdateWaveData(this);
        this.RedrawPanel();
    }

    public void SwarmPatternDropdownValueChanged()
    {
        if (!this.m_controlsEnabled)
        {
            return;
        }
        this.m_controlsEnabled = false;
        // Choosing a pattern replaces the spawn delay with the pattern's own value. If no pattern
        // matches the dropdown text, the old delay stays.
        this.m_swarmPattern = UnitSystem.Get().SwarmPatternFromId(this.m_swarmPatternDropdown.CurrentSelectionText());
        if (this.m_swarmPattern != null)
        {
            this.m_spawnDelay = this.m_swarmPattern.m_spawnDelay;
        }
        this.m_spawnDelayEditBox.SetText(this.m_spawnDelay);
        // Controls are re-enabled before UpdateWaveData and RedrawPanel, since RedrawPanel manages
        // the flag itself.
        this.m_controlsEnabled = true;
        this.m_waveEditorPanel.UpdateWaveData(this);
        this.RedrawPanel();
    }
}
