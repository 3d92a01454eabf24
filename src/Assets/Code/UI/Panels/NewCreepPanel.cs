/*
 * Popup announcing a level's new creep, with the creep image pulsing between the default and pulse
 * scales. Clicking it opens the almanac on that creep.
 */
using UnityEngine;

public class NewCreepPanel : UIControl
{
    public Vector3 m_pulseScale;
    public float m_pulseTime;
    public UIImage m_creepImage;

    public EnemyUnit m_newCreep { get; private set; }

    public Vector3 m_defaultScale = new Vector3(1.0f, 1.0f, 1.0f);
    private float m_pulseTimer;
    private bool m_pulseForward = true;

    public void FrameUpdate()
    {
        if (!GetVisibleInHierarchy())
        {
            return;
        }

        // The timer wraps at m_pulseTime and flips direction on each wrap, so t ramps 0 to 1 and
        // back. With m_pulseTime 0.5, a timer of 0.125 gives t 0.25 going forward and 0.75 going
        // back.
        m_pulseTimer += Time.deltaTime;
        if (m_pulseTimer > m_pulseTime)
        {
            m_pulseTimer -= m_pulseTime;
            m_pulseForward = !m_pulseForward;
        }

        float t;
        if (m_pulseForward)
        {
            t = m_pulseTimer / m_pulseTime;
        }
        else
        {
            t = (m_pulseTime - m_pulseTimer) / m_pulseTime;
        }

        m_creepImage.m_rectTransform.localScale = Vector3.Lerp(m_defaultScale, m_pulseScale, t);
    }

    public void ShowNewCreepPanel(LevelData levelData)
    {
        if (GameSystem.Get().m_runMode == RunMode.eventDemo)
        {
            return;
        }

        if (levelData == null || levelData.m_newCreep == null)
        {
            return;
        }

        EnemyUnit creep = levelData.m_newCreep.m_creep;

        // The panel is skipped when the level was already won or the creep's almanac page was
        // already viewed.
        if (PlayerProgress.GetVictoryLevelForLevel(levelData.m_id) > 0 ||
            PlayerProgress.HasCreepPageBeenViewed(creep.m_almanacPage.name))
        {
            return;
        }

        m_newCreep = creep;
        m_creepImage.SetImage(levelData.m_newCreep.m_image);
        SetVisible(true);
    }

    public void NewCreepPanelOnClick()
    {
        SetVisible(false);
        UISystem.Get().m_almanacPanel.SetVisible(true);
        // m_newCreep is the creep recorded by the last ShowNewCreepPanel call that made the panel
        // visible.
        UISystem.Get().m_almanacPanel.JumpToCreep(m_newCreep);
    }
}
