/*
 * Per-structure overlay showing debug damage statistics, an ability cooldown counter and three
 * briefly flashing warning icons. SetStructureUnit must be called before UpdateUI, because
 * UpdateUI uses the stored unit without checking it. FrameUpdate advances any active flash and
 * refreshes the cooldown display every frame. Each flash lasts C_FLASH_TOTAL_TIME and swings its
 * icon's color between white and C_FLASH_COLOR every C_FLASH_CYCLE_TIME, using its own start time,
 * cycle timer and direction fields.
 */
using UnityEngine;

public class StructureUI : MonoBehaviour
{
    public UIControl m_debugPanel;
    public UILabel m_debugDamageLabel;
    public UILabel m_debugDamagePerGoldPerNightLabel;
    public UILabel m_debugDamagePerGoldThisNightLabel;
    public UILabel m_abilDamagePercentLabel;
    public UILabel m_coverageLabel;
    public UIImage m_cooldownImage;
    public UILabel m_cooldownLabel;
    public UIImage m_noWorkerIcon;
    public UIImage m_noTargetIcon;
    /// <summary>
    /// Half-transparent white, the faded end of every flash.
    /// </summary>
    public static Color C_FLASH_COLOR = new Color(1f, 1f, 1f, 0.5f);
    /// <summary>
    /// A flash of 0.5 s with 0.125 s cycles gives four half-swings.
    /// </summary>
    public const float C_FLASH_CYCLE_TIME = 0.125f;
    public const float C_FLASH_TOTAL_TIME = 0.5f;

    private StructureUnit m_structureUnit;
    private bool m_workerFlashing;
    private float m_workerFlashStartTime;
    private float m_workerFlashCycleTimer;
    private bool m_workerFlashForward = true;
    private bool m_cooldownFlashing;
    private float m_cooldownFlashStartTime;
    private float m_cooldownFlashCycleTimer;
    private bool m_cooldownFlashForward = true;
    private bool m_noTargetFlashing;
    private float m_noTargetFlashStartTime;
    private float m_noTargetFlashCycleTimer;
    private bool m_noTargetFlashForward = true;

    public RectTransform m_rectTransform { get; protected set; }

    private void Awake()
    {
        m_rectTransform = transform.GetComponent<RectTransform>();
    }

    public void FrameUpdate()
    {
        if (m_workerFlashing)
        {
            UpdateNoWorkerIconFlashingState();
        }

        if (m_cooldownFlashing)
        {
            UpdateCooldownIconFlashingState();
        }

        if (m_noTargetFlashing)
        {
            UpdateNoTargetIconFlashingState();
        }

        UpdateAbilityReadyState();
    }

    public void SetStructureUnit(StructureUnit structureUnit)
    {
        m_structureUnit = structureUnit;
        // Resets the rotation so the overlay starts unrotated.
        transform.rotation = Quaternion.identity;
    }

    public void UpdateUI()
    {
        GameSystem gameSystem = GameSystem.Get();
        // The debug panel appears only with overlays enabled and when the structure has some
        // coverage or has dealt damage.
        if (gameSystem.m_debugSettings.m_debugOverlaysEnabled && (m_structureUnit.m_coverage > FixedPoint.zero || m_structureUnit.m_damageDealt > 0))
        {
            int goldSpent = m_structureUnit.m_buildCost.gold;
            // Structures on a tower mount also count the wall's gold cost.
            if (m_structureUnit.m_placementMode == PlacementMode.onTowerMount)
            {
                goldSpent += UnitSystem.Get().m_wallUnit.m_buildCost.gold;
            }

            m_debugDamageLabel.SetText(m_structureUnit.m_damageDealt);
            // The per-gold divisions below run only when goldSpent is positive; otherwise both
            // labels are hidden.
            if (goldSpent > 0)
            {
                if (m_structureUnit.m_nightsActive > 0)
                {
                    // Damage divided by gold times nights active, suffixed with "avg".
                    m_debugDamagePerGoldPerNightLabel.SetText((m_structureUnit.m_damageDealt / (goldSpent * m_structureUnit.m_nightsActive)).ToString() + "avg");
                }
                else
                {
                    m_debugDamagePerGoldPerNightLabel.SetText(0);
                }

                m_debugDamagePerGoldThisNightLabel.SetText(m_structureUnit.m_damageDealtThisNight / goldSpent);
                m_debugDamagePerGoldPerNightLabel.SetVisible(visible: true);
                m_debugDamagePerGoldThisNightLabel.SetVisible(visible: true);
            }
            else
            {
                m_debugDamagePerGoldPerNightLabel.SetVisible(visible: false);
                m_debugDamagePerGoldThisNightLabel.SetVisible(visible: false);
            }

            if (m_structureUnit.m_damageDealt > 0)
            {
                // Example: 250 ability damage out of 1000 gives "25%". With no damage this label
                // is not updated and keeps its earlier text.
                m_abilDamagePercentLabel.SetText(Mathf.FloorToInt(m_structureUnit.m_abilDamageDealt * 100 / m_structureUnit.m_damageDealt).ToString() + "%");
            }

            m_coverageLabel.SetText(m_structureUnit.m_coverage);
            m_debugPanel.SetVisible(visible: true);
        }
        else
        {
            m_debugPanel.SetVisible(visible: false);
        }

        UpdateAbilityReadyState();
    }

    public void UpdateAbilityReadyState()
    {
        if (!m_structureUnit)
        {
            return;
        }

        AbilCommand abilCommand = m_structureUnit.m_abil;
        if (abilCommand)
        {
            GameSystem gameSystem = GameSystem.Get();
            // The counter shows only at night, with abilities enabled both globally and on this
            // structure, while the ability is cooling down. It is formatted to one decimal place
            // in the game's culture, so 2.46 shows as "2.5".
            if (!gameSystem.m_isDay && gameSystem.m_abilitiesEnabled && m_structureUnit.m_abilityEnabled && abilCommand.IsOnCooldown())
            {
                m_cooldownLabel.SetText(((float)abilCommand.CooldownRemaining()).ToString("n1", GameStrings.m_cultureInfo));
                m_cooldownImage.SetVisible(visible: true);
                m_cooldownLabel.SetVisible(visible: true);
            }
            else
            {
                m_cooldownImage.SetVisible(visible: false);
                m_cooldownLabel.SetVisible(visible: false);
            }
        }
    }

    public void FlashNoWorkerIcon()
    {
        // Calling this again mid-flash restarts the timing, which extends the flash.
        m_workerFlashing = true;
        m_workerFlashStartTime = Time.time;
        m_workerFlashCycleTimer = 0f;
        m_workerFlashForward = true;
        m_noWorkerIcon.SetColor(Color.white);
        m_noWorkerIcon.SetVisible(visible: true);
    }

    private void StopFlashingNoWorkerIcon()
    {
        if (m_workerFlashing)
        {
            m_workerFlashing = false;
            m_noWorkerIcon.SetVisible(visible: false);
        }
    }

    private void UpdateNoWorkerIconFlashingState()
    {
        if (Time.time >= m_workerFlashStartTime + C_FLASH_TOTAL_TIME)
        {
            StopFlashingNoWorkerIcon();
            return;
        }

        m_workerFlashCycleTimer += Time.deltaTime;
        // Subtracting instead of zeroing keeps the overshoot, so cycles don't drift. Example: a
        // timer of 0.14 becomes 0.015 and the direction flips.
        if (m_workerFlashCycleTimer > C_FLASH_CYCLE_TIME)
        {
            m_workerFlashCycleTimer -= C_FLASH_CYCLE_TIME;
            m_workerFlashForward = !m_workerFlashForward;
        }

        float t;
        if (m_workerFlashForward)
        {
            // Forward runs t from 0 to 1 (white to faded) and backward reverses it. A timer of
            // 0.0625 gives t = 0.5 in either direction.
            t = m_workerFlashCycleTimer / C_FLASH_CYCLE_TIME;
        }
        else
        {
            t = (C_FLASH_CYCLE_TIME - m_workerFlashCycleTimer) / C_FLASH_CYCLE_TIME;
        }

        // Color.Lerp clamps t to the range 0 to 1, so a long frame that leaves the timer above the
        // cycle time still yields a valid color.
        m_noWorkerIcon.SetColor(Color.Lerp(Color.white, C_FLASH_COLOR, t));
    }

    public void FlashCooldownIcon()
    {
        m_cooldownFlashing = true;
        m_cooldownFlashStartTime = Time.time;
        m_cooldownFlashCycleTimer = 0f;
        // Starts backward at the faded color (t = 1), the reverse of the other two flashes, which
        // start at white.
        m_cooldownFlashForward = false;
        m_cooldownImage.SetColor(C_FLASH_COLOR);
    }

    private void StopFlashingCooldownIcon()
    {
        if (m_cooldownFlashing)
        {
            m_cooldownFlashing = false;
            // Restores white but leaves the image visible, because UpdateAbilityReadyState
            // controls the cooldown icon's visibility.
            m_cooldownImage.SetColor(Color.white);
        }
    }

    private void UpdateCooldownIconFlashingState()
    {
        if (Time.time >= m_cooldownFlashStartTime + C_FLASH_TOTAL_TIME)
        {
            StopFlashingCooldownIcon();
            return;
        }

        m_cooldownFlashCycleTimer += Time.deltaTime;
        if (m_cooldownFlashCycleTimer > C_FLASH_CYCLE_TIME)
        {
            m_cooldownFlashCycleTimer -= C_FLASH_CYCLE_TIME;
            m_cooldownFlashForward = !m_cooldownFlashForward;
        }

        float t;
        if (m_cooldownFlashForward)
        {
            t = m_cooldownFlashCycleTimer / C_FLASH_CYCLE_TIME;
        }
        else
        {
            t = (C_FLASH_CYCLE_TIME - m_cooldownFlashCycleTimer) / C_FLASH_CYCLE_TIME;
        }

        m_cooldownImage.SetColor(Color.Lerp(Color.white, C_FLASH_COLOR, t));
    }

    public void FlashNoTargetIcon()
    {
        m_noTargetFlashing = true;
        m_noTargetFlashStartTime = Time.time;
        m_noTargetFlashCycleTimer = 0f;
        // Same pattern as the no-worker flash: starts at white, moves forward and is hidden when
        // it ends.
        m_noTargetFlashForward = true;
        m_noTargetIcon.SetColor(Color.white);
        m_noTargetIcon.SetVisible(visible: true);
    }

    private void StopFlashingNoTargetIcon()
    {
        if (m_noTargetFlashing)
        {
            m_noTargetFlashing = false;
            m_noTargetIcon.SetVisible(visible: false);
        }
    }

    private void UpdateNoTargetIconFlashingState()
    {
        if (Time.time >= m_noTargetFlashStartTime + C_FLASH_TOTAL_TIME)
        {
            StopFlashingNoTargetIcon();
            return;
        }

        m_noTargetFlashCycleTimer += Time.deltaTime;
        if (m_noTargetFlashCycleTimer > C_FLASH_CYCLE_TIME)
        {
            m_noTargetFlashCycleTimer -= C_FLASH_CYCLE_TIME;
            m_noTargetFlashForward = !m_noTargetFlashForward;
        }

        float t;
        if (m_noTargetFlashForward)
        {
            t = m_noTargetFlashCycleTimer / C_FLASH_CYCLE_TIME;
        }
        else
        {
            t = (C_FLASH_CYCLE_TIME - m_noTargetFlashCycleTimer) / C_FLASH_CYCLE_TIME;
        }

        m_noTargetIcon.SetColor(Color.Lerp(Color.white, C_FLASH_COLOR, t));
    }
}
