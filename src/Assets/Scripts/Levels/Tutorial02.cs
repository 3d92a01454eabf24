/*
 * Runs the second tutorial level as a numbered step machine. Initialize turns off several game and
 * UI features and starts a half-second timer. Each frame, Think checks for the condition that ends
 * the current step. ExecuteTutorialStep then runs the new step's entry actions, which mostly fill
 * and place the shared tutorial panel and switch hint arrows and sprites on or off. A step moves
 * forward through AdvanceTutorialStep, either because Think saw a click, a placement change, a
 * day/night change, a structure count or an ability cast, or because the single one-shot timer
 * from SetNextStepTimer ran out. Cleanup restores what Initialize and the steps turned off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level logic plugged in through ILevelScript; the step state lives in m_tutorialStage and the two
/// timer fields.
/// </summary>
public class Tutorial02 : MonoBehaviour, ILevelScript
{
    public TutorialPanel m_tutorialPanelPrefab;
    /// <summary>
    /// Step 28 uses this prefab as the key for UnitSystem.StructureCount.
    /// </summary>
    public StructureUnit m_strawberryTowerPrefab;
    public GameObject m_cakePlacementSprite;
    public GameObject m_wallPlacementSprite;
    public GameObject m_strawberryHoverHintSprite;

    /// <summary>
    /// Initialize looks for an active structure with a tower component on this grid cell, and step
    /// 7 watches that tower's range indicator.
    /// </summary>
    public GridCoords m_strawberryTowerPosition;	// Position of tower player will manually place
    /// <summary>
    /// UpdateWallPlacementSprites hides the wall placement sprite once any active structure sits on
    /// this cell, not only a wall.
    /// </summary>
    public GridCoords m_wallPosition1;              // Position of first wall player will build, used to display wall build sprties
    public GameObject m_spawnArrow;
    public GameObject m_pathArrows;
    public GameObject m_strawberryArrow;

    // number of things player should build
    private const int C_WALL_PLACE_COUNT = 4;
    /// <summary>
    /// Step 28 ends once the count of structures built from m_strawberryTowerPrefab reaches this
    /// value.
    /// </summary>
    private const int C_STRAWBERRY_PLACE_COUNT = 2;

    // state
    private int m_tutorialStage;

    // set in initialize
    private TutorialPanel m_tutorialPanel;

    // internal state
    private bool m_timerActive;
    /// <summary>
    /// Holds an absolute Time.time deadline; there is only one timer, so a later SetNextStepTimer
    /// call replaces a pending one.
    /// </summary>
    private float m_timerTriggerTime;

    /// <summary>
    /// Stays null when Initialize finds no matching tower.
    /// </summary>
    private StructureUnit m_strawberryTower;

    /// <summary>
    /// These arrows belong to the shared tutorial graphics panel; they are cached in Initialize and
    /// all hidden again in Cleanup.
    /// </summary>
    private UIImage m_cakeArrowUI;
    private UIImage m_wallArrowUI;
    private UIImage m_strawberryArrowUI;
    private UIImage m_incomingWavesArrowUI;
    
    // ------------------------------------
    // ILevelScript Implementation
    // ------------------------------------

    public void Initialize()
    {
        UISystem ui = UISystem.Get();
        GameSystem gs = GameSystem.Get();
        UnitSystem us = UnitSystem.Get();

        m_tutorialPanel = ui.m_tutorialPanel;
        
        // Abilities stay off until step 19 enables them, and cancelling stays off until Cleanup.
        gs.m_cancelCommandEnabled = false;
        gs.m_abilitiesEnabled = false;
        ui.m_buildingPanel.SetBooksEnabled(false);

        // The ready/defend button stays hidden until step 15, the cake button until step 2 and the
        // time rewinder until Cleanup.
        ui.m_readyDefendButton.SetVisible(false);
        ui.m_buildingPanel.SetCakeButtonVisible(false);
        ui.m_timeRewinderButton.SetVisible(false);

        // find the first tower
        for (int i = 0; i < us.m_activeStructureUnits.Count; i++)
        {
            // Both the grid cell and a tower component must match; if several structures match,
            // the last one in the list wins.
            if (us.m_activeStructureUnits[i].m_gridPosition == m_strawberryTowerPosition && us.m_activeStructureUnits[i].m_towerComponent)
            {
                m_strawberryTower = us.m_activeStructureUnits[i];
            }
        }
        
        // grab arrow UI game objects
        m_cakeArrowUI = ui.m_tutorialGraphicsPanel.m_cakeArrow;
        m_wallArrowUI = ui.m_tutorialGraphicsPanel.m_wallArrow;
        m_strawberryArrowUI = ui.m_tutorialGraphicsPanel.m_strawberryArrow;
        m_incomingWavesArrowUI = ui.m_tutorialGraphicsPanel.m_incomingWavesArrow;

        // Starting at -1 with a 0.5 s timer means the first Think at least half a second after
        // Initialize advances to step 0 and shows the welcome panel.
        m_tutorialStage = -1;
        SetNextStepTimer(0.5f);
    }

    public void Think()
    {
        GameSystem gs = GameSystem.Get();
        UnitSystem us = UnitSystem.Get();
        Level level = Level.Get();

        // wait to advance to next step...
        if (m_timerActive && Time.time >= m_timerTriggerTime)
        {
            // The timer is cleared before advancing, so a step that sets a new timer on entry
            // keeps it; the return skips the step checks until the next frame.
            m_timerActive = false;
            AdvanceTutorialStep();
            return;
        }

        // Stop day tick when workers are 1 beat away from spawning
        if (m_tutorialStage >= 21 && m_tutorialStage <= 24 && !gs.m_specialTutorialPause)
        {
            // Converts the game loops left before the first spawn point's next spawn into time; a
            // result below 1 pauses the game there, so the workers wait while steps 21 to 24 are
            // read.
            FixedPoint timeUntilSpawn = FixedPoint.GameLoopsToTime(level.m_spawnPoints[0].m_nextSpawnLoop - gs.m_gameLoop);
            if (timeUntilSpawn < (FixedPoint)1)
            {
                // This is only requested when no tutorial pause is already active, and step 25's
                // entry code lifts it.
                gs.SetTutorialPause(true);
            }
        }

        // Each case is the exit condition of the step that ExecuteTutorialStep entered. Timer
        // steps and instant steps do nothing here, and step 33 has no case, so the sequence stops
        // there.
        switch (m_tutorialStage)
        {
            //
            // building cake
            //
            case 0:         // wait for click
                // Click-to-continue steps poll the panel's m_hasBeenClicked flag every frame.
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 1:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 2:         // wait for cake placement mode
                // Entering any placement mode counts as the start of cake placement.
                if (Player.Get().m_placementMode != PlacementMode.none)
                    AdvanceTutorialStep();
                break;

            case 3:         // wait for cake placement to end
                if (Player.Get().m_placementMode == PlacementMode.none)
                {
                    // When placement ends, a cake unit means the cake was placed; otherwise the
                    // placement was cancelled and CakePlacementCanceled drops back to step 2.
                    if (us.m_cakeUnit != null)
                        AdvanceTutorialStep();
                    else
                        CakePlacementCanceled();
                }
                break;

            case 4:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 5:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            //
            // building Strawberry
            //
            case 6:         // timer
                // Step 6 ends only through the 1.72 s timer set on entry.
                break;

            case 7:         // wait for range indicator
                // Step 7 has no entry code, so step 6's panel stays up until this tower's range
                // indicator becomes visible.
                if (m_strawberryTower.m_towerComponent.RangeIndicatorVisible())
                    AdvanceTutorialStep();
                break;                

            case 8:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 9:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            //
            // building walls
            //        
            case 10:         // wait for wall placement start         
                if (Player.Get().m_placementMode != PlacementMode.none)
                    AdvanceTutorialStep();
                break;
        
            case 11:         // wait for wall placement to end
                // The count is checked only after a placement session ends; with fewer than 4
                // walls the step keeps waiting for another session, and the sprite hint is
                // refreshed each time.
                if (Player.Get().m_placementMode == PlacementMode.none)
                {
                    UpdateWallPlacementSprites();
                    if (us.StructureCount(us.m_wallUnit) >= C_WALL_PLACE_COUNT)
                        AdvanceTutorialStep();
                }
                break;

            case 12:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 13:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            //
            // Intro to Battle
            //
            case 15:        // wait for night
                if (!gs.m_isDay)
                    AdvanceTutorialStep();
                break;

            case 16:        // timer
                break;

            case 19:        // wait for Strawberry ability
                // Any ability being cast counts, not only the strawberry tower's.
                if (gs.m_abilitiesBeingCast.Count > 0)
                    AdvanceTutorialStep();
                break;

            //
            // bonus resources
            //
            case 22:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 23:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 24:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 25:        // wait for day   
                    if (gs.m_isDay)
                    AdvanceTutorialStep();                    
                break;

            //
            // Building Spawnboat
            //
            case 26:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 27:         // wait for click
                if (m_tutorialPanel.m_hasBeenClicked)
                    AdvanceTutorialStep();
                break;

            case 28:        // wait for enough Strawberry towers
                // The ready button stays disabled from step 26 until this count reaches 2, when
                // step 29 enables it again.
                if (us.StructureCount(m_strawberryTowerPrefab) >= C_STRAWBERRY_PLACE_COUNT)
                    AdvanceTutorialStep();
                break;

            //
            // Rewinding spawnboats
            //
            case 29:        // wait for night   
                if (!gs.m_isDay)
                    AdvanceTutorialStep();
                break;

            // Step 30 ends only through its 9 s timer, which lands on step 31.
            case 30:        // timer
                break;            

            case 31:
                // This is evaluated once, on the first frame of step 31. If workers exist and the
                // panel is hidden, it moves to 32 to explain the ability. Otherwise it moves on to
                // 33, which hides the panel and ends the sequence.
                if (Player.Get().m_resources.workers > 0 && !m_tutorialPanel.GetVisibleInHierarchy())       // Wait for workers to spawn while battle panel is not showing, step forward when both conditions met
                {
                    AdvanceTutorialStep();
                }
                else
                {
                    // Together with AdvanceTutorialStep this goes from 31 to 33 in one frame, and
                    // step 32's entry code never runs.
                    m_tutorialStage++;          // Skip next tutorial step
                    AdvanceTutorialStep();
                }

                break;

            case 32:        // Show ability info while workers are spawning, wait for player to cast ability
                // A cast advances to step 33, the last one.
                if (gs.m_abilitiesBeingCast.Count > 0)
                    AdvanceTutorialStep();
                break;
        }
    }
    public void FrameUpdate()
    {
    }

    public void TransitionToDay()
    {
        // Only the first day hides the spawn preview panel; later days leave it as it is.
        if (GameSystem.Get().m_currentDay == 1)
        {
            UISystem.Get().m_spawnPreviewPanel.SetVisible(false);
        }
    }

    public void Cleanup()
    {
        // Undoes the feature locks and hides the panel, UI arrows and flashing buttons, whatever
        // step the tutorial reached.
        UISystem ui = UISystem.Get();
        GameSystem gs = GameSystem.Get();

        m_tutorialPanel.SetVisible(false);
        gs.m_cancelCommandEnabled = true;
        gs.m_abilitiesEnabled = true;
        ui.m_buildingPanel.SetBooksEnabled(true);

        ui.m_readyDefendButton.ReadyButtonSetEnabled(true);

        // The time rewinder stays hidden in alpha run mode.
        if (gs.m_runMode != RunMode.alpha)
            ui.m_timeRewinderButton.SetVisible(true);

        // cleanup tutorial graphics      
        ui.m_buildingPanel.m_cakeButton.StopFlashing();

        // Button 0 flashes from step 10 and button 1 from step 28, so both are stopped in case the
        // tutorial ended mid-step.
        ui.m_buildingPanel.m_buildingButtons[0].StopFlashing();
        ui.m_buildingPanel.m_buildingButtons[1].StopFlashing();

        m_cakeArrowUI.SetVisible(false);
        m_wallArrowUI.SetVisible(false);
        m_strawberryArrowUI.SetVisible(false);
        m_incomingWavesArrowUI.SetVisible(false);

        ui.m_readyDefendButton.SetVisible(true);
    }

    public void SpecialMessage(string msg, object obj)
    {

    }

    // ------------------------------------    

    private void SetNextStepTimer(float time)
    {
        // For example, a call at Time.time 12.0 with 1.72 fires on the first Think at or after
        // 13.72.
        m_timerTriggerTime = Time.time + time;
        m_timerActive = true;
    }
    
    
    /// <summary>
    /// Entry code for steps 14, 17, 18 and 21 calls back into this method, so one call can chain
    /// steps: the click that ends step 13 runs 14 and 15, and step 16's timer runs 17, 18 and 19.
    /// </summary>
    private void AdvanceTutorialStep()
    {
        m_tutorialStage++;
        ExecuteTutorialStep();
    }

    /// <summary>
    /// Runs the entry actions for m_tutorialStage; stages with no case here, 7 and 31, keep
    /// whatever the previous step showed.
    /// </summary>
    private void ExecuteTutorialStep()
    {
        UISystem ui = UISystem.Get();
        GameSystem gs = GameSystem.Get();
        UnitSystem us = UnitSystem.Get();

        switch (m_tutorialStage)
        {
            //
            // welcome
            //
            case 0:        // welcome
                // The text key is built from the stage number, so stage 5 uses "Tutorial02/Step5".
                // The second argument is true exactly on the steps whose Think case waits for
                // m_hasBeenClicked.
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                // Width and anchored position are per-step layout values for the shared panel,
                // which every step repositions.
                m_tutorialPanel.SetMaxWidth(980);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(549, 314));
                m_tutorialPanel.SetVisible(true);
                break;

            case 1:        // wait for panel to be clicked
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(580);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(381, -25));
                m_tutorialPanel.SetVisible(true);
                break;

            //
            // building cake
            //
            case 2:        // place cake
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(320);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(136, -283));
                m_tutorialPanel.SetVisible(true);

                // Shows the cake button hidden in Initialize, flashes it and points the arrow at
                // it; a cancelled placement returns here and repeats this.
                ui.m_buildingPanel.SetCakeButtonVisible(true);
                ui.m_buildingPanel.m_cakeButton.StartFlashing();
                m_cakeArrowUI.SetVisible(true);
                break;

            case 3:        // cake placement in progress
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(485);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(680, 287));
                m_tutorialPanel.SetVisible(true);

                // The cake placement sprite is hidden again on entry to step 4 or by
                // CakePlacementCanceled.
                m_cakePlacementSprite.SetActive(true);
                m_cakeArrowUI.SetVisible(false);
                break;

            case 4:         // explain path
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(920);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(549, 325));
                m_tutorialPanel.SetVisible(true);
                
                m_cakePlacementSprite.SetActive(false);
                break;

            case 5:         // show path
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(880);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(665, -388));
                m_tutorialPanel.SetVisible(true);

                // The spawn and path arrows are scene objects that stay on until step 6 turns them
                // off.
                m_spawnArrow.SetActive(true);
                m_pathArrows.SetActive(true);
                
                break;

            //
            // building a Strawberry
            //
            case 6:        // show build strawberry message
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(700);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(138, 50));
                m_tutorialPanel.SetVisible(true);

                // The hover hint and the strawberry arrow stay up until step 8.
                m_strawberryHoverHintSprite.SetActive(true);

                m_spawnArrow.SetActive(false);
                m_pathArrows.SetActive(false);
                m_strawberryArrow.SetActive(true);

                SetNextStepTimer(1.72f);
                break;

            case 8:
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(700);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(412, 31));
                m_tutorialPanel.SetVisible(true);

                m_strawberryArrow.SetActive(false);
                m_strawberryHoverHintSprite.SetActive(false);
                
                break;

            case 9:        // building Straberry tower
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(615);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(412, 31));
                m_tutorialPanel.SetVisible(true);
                break;

            //
            // building walls
            //
            case 10:        // buildWalls
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(705);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(187, -270));
                m_tutorialPanel.SetVisible(true);

                // The books, disabled in Initialize, are enabled and shown here so walls can be
                // built.
                ui.m_buildingPanel.SetBooksEnabled(true);
                ui.m_buildingPanel.SetBooksVisible(true);

                m_wallArrowUI.SetVisible(true);
                ui.m_buildingPanel.m_buildingButtons[0].StartFlashing();

                break;

            case 11:      
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(985);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(532, 0));
                m_tutorialPanel.SetVisible(true);

                m_wallArrowUI.SetVisible(false);
                // UpdateWallPlacementSprites refreshes this sprite after each placement session in
                // step 11.
                m_wallPlacementSprite.SetActive(true);
                break;

            case 12:         // buildingWalls
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(850);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(460, 312));
                m_tutorialPanel.SetVisible(true);

                ui.m_buildingPanel.m_buildingButtons[0].StopFlashing();
                break;                

            case 13:        // wait for panel to be clicked
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(775);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(460, 312));
                m_tutorialPanel.SetVisible(true);
                break;

            //
            // Intro to Battle panel
            //
            case 14:        // instant advance
                // This is an instant step that runs step 15 straight away.
                AdvanceTutorialStep();
                break;

            case 15:        // wait for night        
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(800);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(792, -257));
                m_tutorialPanel.SetVisible(true);

                // The ready/defend button, hidden since Initialize, becomes visible here.
                ui.m_readyDefendButton.SetVisible(true);
                break;

            case 16:        // night time trigger panel to hide after time
                m_tutorialPanel.SetVisible(false);
                // The panel hides when night begins; 7.75 s later the timer chains through 17 and
                // 18 into 19.
                SetNextStepTimer(7.75f);
                break;

            case 17:        // instant advance
                AdvanceTutorialStep();
                break;

            case 18:        // instant advance
                AdvanceTutorialStep();
                break;

            //
            // Using ability
            //
            case 19:        // wait for Strawberry ability
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(830);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(410, 357));
                m_tutorialPanel.SetVisible(true);

                m_strawberryArrow.SetActive(true);

                // Abilities stay enabled from here on, and every active structure's UI is
                // refreshed after the flag changes.
                gs.m_abilitiesEnabled = true;
                for (int i = 0; i < us.m_activeStructureUnits.Count; i++)
                {
                    us.m_activeStructureUnits[i].UpdateStructureUI();
                }

                // The game stays paused until Think sees a cast in step 19; step 20 unpauses it.
                gs.SetTutorialPause(true);
                
                break;

            case 20:        // day pause, hide panel, begin tick again
                gs.SetTutorialPause(false);
                m_tutorialPanel.SetVisible(false);
                m_strawberryArrow.SetActive(false);

                // After 3.2 s, step 21 is entered and passes straight on to 22.
                SetNextStepTimer(3.2f);
                break;

            case 21:        // Create spacing
                AdvanceTutorialStep();
                break;            

            //
            // bonus resources
            //
            case 22:        // show hover explanation
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(715);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(410, 357));
                m_tutorialPanel.SetVisible(true);
                break;

            case 23:        // show end day explanation
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(840);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(420, 357));
                m_tutorialPanel.SetVisible(true);
                break;

            case 24:        // what happens next
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(835);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(410, 357));
                m_tutorialPanel.SetVisible(true);
                break;

            case 25:        // wait for day                 
                m_tutorialPanel.SetVisible(false);
                // Releases the pause Think may have set during steps 21 to 24; Think then waits
                // for day.
                gs.SetTutorialPause(false);
                break;

            //
            // building Strawberry
            //
            case 26:        // show incoming waves message
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(1200);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(676, 219));
                m_tutorialPanel.SetVisible(true);

                m_incomingWavesArrowUI.SetVisible(true);
                // The ready button stays disabled until step 29, after two strawberry towers
                // exist.
                ui.m_readyDefendButton.ReadyButtonSetEnabled(false);
                break;

            case 27:        // tell player who defends them
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetMaxWidth(700);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(676, 219));
                m_tutorialPanel.SetVisible(true);                
                break;

            case 28:        // building Strawberry towers manually
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(620);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(350, -284));
                m_tutorialPanel.SetVisible(true);

                ui.m_buildingPanel.m_buildingButtons[1].StartFlashing();
                m_incomingWavesArrowUI.SetVisible(false);
                m_strawberryArrowUI.SetVisible(true);
                break;

            case 29:        // building Straberry tower manually - Leave up until player is ready to defend
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(510);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(792, -257));
                m_tutorialPanel.SetVisible(true);

                ui.m_buildingPanel.m_buildingButtons[1].StopFlashing();
                m_strawberryArrowUI.SetVisible(false);
                ui.m_readyDefendButton.ReadyButtonSetEnabled(true);
                break;

            //
            // time machines
            //
            case 30:      // wait until ready to defend
                m_tutorialPanel.SetVisible(false);
                // After 9 s the stage becomes 31, which has no entry code; Think decides the
                // branch on the next frame.
                SetNextStepTimer(9f);
                break;

            case 32:      // Player should have saved resources to use ability, tell them more about ability
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetMaxWidth(745);
                m_tutorialPanel.SetAnchoredPosition(new Vector2(-17, -349));
                m_tutorialPanel.SetVisible(true);
                break;

            case 33:     // Wait for finish line display and insights fade in, then hide panel.
                // No Think case exists for 33, so the tutorial stays here until Cleanup.
                m_tutorialPanel.SetVisible(false);
                break;

        }
    }
    /// <summary>
    /// Steps back from 3 to 2 and reruns step 2's entry code directly, without advancing, so the
    /// cake button flashes and the arrow shows again.
    /// </summary>
    private void CakePlacementCanceled()
    {
        m_cakePlacementSprite.SetActive(false);
        m_tutorialStage--;
        ExecuteTutorialStep();
    }

    /// <summary>
    /// Shows the sprite and then hides it, so it ends up visible only when no active structure sits
    /// on m_wallPosition1.
    /// </summary>
    private void UpdateWallPlacementSprites()
    {
        UnitSystem us = UnitSystem.Get();

        m_wallPlacementSprite.SetActive(true);

        for (int i = 0; i < us.m_activeStructureUnits.Count; i++)
        {
            if (us.m_activeStructureUnits[i].m_gridPosition == m_wallPosition1)
            {
                m_wallPlacementSprite.SetActive(false);
            }
        }
        
    }
}
