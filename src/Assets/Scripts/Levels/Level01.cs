/*
 * Runs the first level's tutorial as a stage machine. The stage is held in m_tutorialStage and
 * usually moves through AdvanceTutorialStep, which increments it and has ExecuteTutorialStep show
 * or hide the shared tutorial panel and the wheat arrows. Think polls game state each tick and
 * advances when a stage's condition is met: a short start delay, the end of placement on day one,
 * a worker reaching a harvestable structure, and the strawberry power-up around the night of day
 * 4. Players who have already won the level skip the script unless the run mode is the event demo.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoClasses;

public class Level01 : MonoBehaviour, ILevelScript {

    public GameObject m_wheatArrow;

    /// <summary>
    /// Set false in Initialize for players who have already won. Every callback then returns at
    /// once, and the UI fields are never assigned.
    /// </summary>
    private bool m_scriptEnabled = true;

    /// <summary>
    /// -1 until the start timer fires, then 0. ExecuteTutorialStep acts on stages 1 through 6, and
    /// nothing happens past 6.
    /// </summary>
    private int m_tutorialStage;
    private TutorialPanel m_tutorialPanel;

    private bool m_timerActive;
    private float m_timerTriggerTime;

    private UIImage m_wheatCostArrowUI;
    private UIImage m_wheatStashArrowUI;

    public void Initialize() {
        UISystem ui = UISystem.Get();
        GameSystem gm = GameSystem.Get();

        // Disable script if already beat on this difficulty or higher
        if (PlayerProgress.GetVictoryLevelForLevel(gm.m_activeLevelID) > 0 && gm.m_runMode != RunMode.eventDemo) {
            m_scriptEnabled = false;
            return;
        }

        m_tutorialPanel = ui.m_tutorialPanel;
        m_wheatCostArrowUI = ui.m_tutorialGraphicsPanel.m_flourCostArrow;
        m_wheatStashArrowUI = ui.m_tutorialGraphicsPanel.m_flourStashArrow;

        // Starting at -1 makes the timer's single advance land on stage 0, which waits for
        // placement to end.
        m_tutorialStage = -1;
        SetNextStepTimer(0.25f);
    }

    public void Think() {
        if (!m_scriptEnabled)
            return;

        GameSystem gm = GameSystem.Get();
        UnitSystem us = UnitSystem.Get();
        Player pl = Player.Get();

        // Advance tutorial text with a timer
        if (m_timerActive) {
            if (Time.time >= m_timerTriggerTime) {
                m_timerActive = false;
                AdvanceTutorialStep();
                // Return after advancing, so the stage checks below first see the new stage on the
                // next Think.
                return;
            }
        }

        // If cake is destroyed before we even get to see the cake rainbow dash, just turn off the script and do nothing
        if (m_tutorialStage > 0 && m_tutorialStage < 4 && us.m_cakeUnit == null) {
            // Resetting to 0 instead of disabling the script lets the night check just below move
            // the stage on to 4.
            m_tutorialStage = 0;
            m_tutorialPanel.SetVisible(false);
            m_wheatCostArrowUI.SetVisible(false);
            m_wheatStashArrowUI.SetVisible(false);
            m_wheatArrow.SetActive(false);
        }
        // Turns off wheat harvest click tutorial after the 1st night
        if (m_tutorialStage < 4) {
            // Any stage below 4, including -1 and 0, is set to 3 and advanced to 4 at night, which
            // hides the harvest help. For example, stage 0 on the first night goes straight to 4
            // without the panel ever appearing.
            if (!gm.m_isDay) {
                m_tutorialStage = 3;
                AdvanceTutorialStep();
            }
        }

        // Wait for player to place first piece of equipment
        // Show wheat tutorial after 1st piece of equipment is placed
        switch (m_tutorialStage) {
            case 0:
                if (pl.m_placementMode == PlacementMode.none && us.m_cakeUnit != null && gm.m_currentDay == 1)
                    AdvanceTutorialStep();
                break;
            case 1:
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;
            case 2:
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;
            case 3:
                // Turn off wheat harvest click tutorial after first worker arrives to harvest
                for (int w = 0; w < Level.Get().m_workerCount; w++) {
                    WorkerUnit worker = pl.m_activeWorkers[w];
                    if (worker) {
                        if (worker.m_structureAssignment) {
                            if (worker.m_structureAssignment.m_harvestableComponent) {
                                AdvanceTutorialStep();
                                break;
                            }
                        }
                    }
                }
                break;
            // Stage 4 waits for the night of day 4. If no strawberry has been fired by then, stage
            // 5 shows the power-up panel; if one already has, the stage stays at 4.
            case 4:
                // Check for powering up strawberry into bomb
                if (gm.m_currentDay == 4 && !gm.m_isDay && !PlayerHasPoweredUpStrawberry())
                    AdvanceTutorialStep();
                break;
            case 5:
                if (PlayerHasPoweredUpStrawberry())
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

    /// <summary>
    /// The guard matters because a disabled script returned from Initialize before m_tutorialPanel
    /// and the arrow fields were assigned.
    /// </summary>
    public void Cleanup() {
        if (!m_scriptEnabled)
            return;

        m_tutorialPanel.SetVisible(false);
        m_wheatCostArrowUI.SetVisible(false);
        m_wheatStashArrowUI.SetVisible(false);
    }

    public void SpecialMessage(string msg, System.Object obj) {
        if (!m_scriptEnabled)
            return;
    }

    /// <summary>
    /// Stores an absolute deadline. For example, a call at Time.time 10.0 with 0.25 makes Think
    /// advance on its first call at or after 10.25.
    /// </summary>
    private void SetNextStepTimer(float time) {
        m_timerTriggerTime = Time.time + time;
        m_timerActive = true;
    }

    private void AdvanceTutorialStep() {
        m_tutorialStage++;
        ExecuteTutorialStep();
    }

    /// <summary>
    /// Stages 1 and 2 advance again at once. Advancing from 0 therefore recurses through 1 and 2
    /// and stops on 3 within a single call, showing the harvest panel.
    /// </summary>
    private void ExecuteTutorialStep() {
        switch (m_tutorialStage) {
            case 1: // Hide useless panel
                AdvanceTutorialStep();
                break;
            case 2: // Hide useless panel
                AdvanceTutorialStep();
                break;
            case 3: // Show harvest tutorial panel
                // The text key is built from the stage number: "Level01/Step3" here and
                // "Level01/Step5" for stage 5.
                m_tutorialPanel.SetTutorialText("Level" + "01" + "/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(520f);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(275f, -105f));
                m_tutorialPanel.SetVisible(true);
                m_wheatArrow.SetActive(true);
                m_wheatStashArrowUI.SetVisible(false);
                break;
            case 4: // Hide harvest tutorial panel
                m_tutorialPanel.SetVisible(false);
                m_wheatCostArrowUI.SetVisible(false);
                m_wheatStashArrowUI.SetVisible(false);
                m_wheatArrow.SetActive(false);
                break;
            case 5: // Show powerup UI tutorial panel
                m_tutorialPanel.SetTutorialText("Level" + "01" + "/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(540f);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(506f, 377f));
                m_tutorialPanel.SetVisible(true);
                break;
            case 6: // Hide powerup UI tutorial panel
                m_tutorialPanel.SetVisible(false);
                break;
        }
    }

    /// <summary>
    /// Returns true as soon as any ability usage record has a positive strawberryFired count. An
    /// empty list gives false.
    /// </summary>
    private bool PlayerHasPoweredUpStrawberry() {
        bool poweredUp = false;
        List<AbilityUsageDataProto> abilityUsageData = DataCollection.Get().abilityUsageData;
        for (int i = 0; i < abilityUsageData.Count; i++) {
            if (abilityUsageData[i].strawberryFired > 0) {
                poweredUp = true;
                break;
            }
        }
        return poweredUp;
    }
}
