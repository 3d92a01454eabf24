/*
 * Forces debug overlays, unlimited resources and cake invulnerability on while this level runs,
 * then restores the earlier choices when it ends. Initialize copies the three GameSystem debug
 * flags into a private DebugSettings and then switches each flag on through the debug panel's
 * checkbox handlers. Cleanup passes the copied values back through the same handlers, so
 * Initialize must run before Cleanup.
 */
using UnityEngine;

public class BalanceTest : MonoBehaviour, ILevelScript {

    private DebugSettings m_previousDebugSettingsState = new DebugSettings();

	public void Initialize() {
        GameSystem gm = GameSystem.Get();
        m_previousDebugSettingsState.m_debugOverlaysEnabled = gm.m_debugSettings.m_debugOverlaysEnabled;
        m_previousDebugSettingsState.m_unlimitedResources = gm.m_debugSettings.m_unlimitedResources;
        m_previousDebugSettingsState.m_cakeInvulnerable = gm.m_debugSettings.m_cakeInvulnerable;
        UISystem ui = UISystem.Get();
        ui.m_debugPanel.DebugOverlaysCheckboxValueChanged(true);
        ui.m_debugPanel.UnlimitedResourcesCheckboxValueChanged(true);
        ui.m_debugPanel.CakeInvulnerableCheckboxValueChanged(true);
	}
	
	public void Think() {
	}
	
	public void FrameUpdate() {
	}
	
	public void TransitionToDay() {
	}
	
	public void Cleanup() {
        UISystem ui = UISystem.Get();
        ui.m_debugPanel.DebugOverlaysCheckboxValueChanged(m_previousDebugSettingsState.m_debugOverlaysEnabled);
        ui.m_debugPanel.UnlimitedResourcesCheckboxValueChanged(m_previousDebugSettingsState.m_unlimitedResources);
        ui.m_debugPanel.CakeInvulnerableCheckboxValueChanged(m_previousDebugSettingsState.m_cakeInvulnerable);
    }
	
	public void SpecialMessage(string msg, System.Object obj) {
	}
}
