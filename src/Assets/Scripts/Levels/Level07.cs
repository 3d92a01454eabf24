/*
 * Shows one tutorial panel for this level. After a 0.25 second delay, the script waits until the
 * player has finished placing and the cake unit exists, then shows the "Level07/Step1" text, and
 * hides it once the panel has been clicked. m_tutorialStage drives the sequence and changes only
 * through AdvanceTutorialStep. Players who have already won the level skip the script unless the
 * run mode is the event demo.
 */
using UnityEngine;

public class Level07 : MonoBehaviour, ILevelScript {

    private bool m_scriptEnabled = true;

    private int m_tutorialStage;
    private TutorialPanel m_tutorialPanel;

    private bool m_timerActive;
    private float m_timerTriggerTime;

    public void Initialize() {
        UISystem ui = UISystem.Get();
        GameSystem gm = GameSystem.Get();

        // Disable script if already beat on this difficulty or higher
        if (PlayerProgress.GetVictoryLevelForLevel(gm.m_activeLevelID) > 0 && gm.m_runMode != RunMode.eventDemo) {
            m_scriptEnabled = false;
            return;
        }

        m_tutorialPanel = ui.m_tutorialPanel;

        // Starting at -1 means the timer's single advance reaches stage 0, the placement wait.
        m_tutorialStage = -1;
        SetNextStepTimer(0.25f);
    }

    public void Think() {
        if (!m_scriptEnabled)
            return;

        UnitSystem us = UnitSystem.Get();
        Player pl = Player.Get();

        // Check for timer wait
        if (m_timerActive) {
            if (Time.time >= m_timerTriggerTime) {
                m_timerActive = false;
                // After advancing, Think returns, so the stage 0 check waits for the next Think.
                AdvanceTutorialStep();
                return;
            }
        }

        switch (m_tutorialStage) {
            case 0:
                // Wait for placing block
                if (pl.m_placementMode == PlacementMode.none && us.m_cakeUnit != null)
                    AdvanceTutorialStep();
                break;
            case 1:
                // Wait for OK click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;
        }
    }

    public void FrameUpdate() {
        if (!m_scriptEnabled)
            return;
    }

    public void TransitionToDay() {
        if (!m_scriptEnabled)
            return;
    }

    public void Cleanup() {
        if (!m_scriptEnabled)
            return;

        // Only reached when Initialize assigned the panel, because a disabled script returns
        // above.
        m_tutorialPanel.SetVisible(false);
    }

    public void SpecialMessage(string msg, System.Object obj) {
        if (!m_scriptEnabled)
            return;
    }

    private void SetNextStepTimer(float time) {
        m_timerTriggerTime = Time.time + time;
        m_timerActive = true;
    }

    private void AdvanceTutorialStep() {
        m_tutorialStage++;
        ExecuteTutorialStep();
    }

    /// <summary>
    /// Stage 1 shows the panel and stage 2 hides it. Later stages do nothing.
    /// </summary>
    private void ExecuteTutorialStep() {
        switch (m_tutorialStage) {
            case 1: // Show tutorial panel
                m_tutorialPanel.SetTutorialText("Level" + "07" + "/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(920f);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(487f, -445f));
                m_tutorialPanel.SetVisible(true);
                break;
            case 2: // Hide tutorial panel
                m_tutorialPanel.SetVisible(false);
                break;
        }
    }
}
