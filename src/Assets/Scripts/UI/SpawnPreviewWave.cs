/*
 * Shows one enemy type in a wave preview: its button image, a formatted count, and a tooltip, plus
 * a marker while that enemy's almanac page is unviewed. SetCreep must run before SetTooltip,
 * because the tooltip reads m_creep. Clicking opens the almanac at this enemy and hides the
 * marker.
 */
using UnityEngine;

public class SpawnPreviewWave : MonoBehaviour {
    public EnemyUnit m_creep { get; private set; }
    public int m_count { get; private set; }

    public string m_almanacTooltipHint;
    public string m_newCreepTooltipHint;

    public UIButton m_spawnButton;
    public UILabel m_countLabel;

    public UIImage m_newCreepImage;

    public void SetCreep(EnemyUnit creep) {
        m_creep = creep;

        if (m_creep.m_almanacPage) {
            PlayerProgress.UnlockCreepPage(m_creep.m_almanacPage.name);
        }
        // The marker is only turned on here; a later SetCreep for a viewed page does not hide it,
        // only the click handler does.
        if (m_creep.m_almanacPage && !PlayerProgress.HasCreepPageBeenViewed(m_creep.m_almanacPage.name)) {
            m_newCreepImage.SetVisible(true);
        }
    }

    public void SetImage(Sprite image) {
        m_spawnButton.SetImage(image);
    }

    public void SetCount(int count) {
        m_count = count;
        // N0 gives grouped digits with no decimals, so 1234 shows as 1,234 when the game culture
        // groups with commas.
        m_countLabel.SetText(count.ToString("N0", GameStrings.m_cultureInfo));
    }

    public void SetTooltip(string tooltipText) {
        if (m_creep.m_almanacPage && !PlayerProgress.HasCreepPageBeenViewed(m_creep.m_almanacPage.name)) {
            tooltipText += GameStrings.String(m_newCreepTooltipHint);
        }
        tooltipText += GameStrings.String(m_almanacTooltipHint);

        m_spawnButton.SetTooltipText(tooltipText);
    }

    public void SetCountVisible(bool visible) {
        m_countLabel.SetVisible(visible);
    }

    public void SpawnPreviewWaveButtonClick() {
        AlmanacPanel almanac = UISystem.Get().m_almanacPanel;
        almanac.SetVisible(true);
        almanac.JumpToCreep(m_creep);

        m_newCreepImage.SetVisible(false);
    }
}
