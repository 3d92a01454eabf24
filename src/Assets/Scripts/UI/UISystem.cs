/*
 * Acts as the central UI hub: a singleton that holds references to the HUD panels, drives their
 * per-frame updates, and turns mouse, touch and keyboard input into calls on Player, GameSystem
 * and UnitSelection. FrameUpdate is the per-frame entry point. While a screen fade runs, it only
 * advances the fade; otherwise it updates panels and text kickers, then routes pointer input,
 * hotkeys or tab navigation, and the mouse wheel. Other code reports state back through
 * SetInputControl, BuildingButtonClickDragStart and AbilTargetingStarted, which set the flags and
 * touch records the pointer handling reads. It also places tooltips, swaps cursors, captures the
 * screen for fades and pushes language changes to every control.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

[Serializable]
public class UISystem : UIControl
{
	/// <summary>
	/// Set in Awake; Get returns null until this component has awoken.
	/// </summary>
	private static UISystem m_instance; // singleton instance

	/// <summary>
	/// Screen-space distance a finger must travel before the same touch that began ability
	/// targeting may also confirm the target on release.
	/// </summary>
	public float m_minFingerMoveDistanceForAbilityConfirmOnSameTouch;
	/// <summary>
	/// Seconds, in unscaled time, for the captured screenshot overlay to fade from opaque to clear.
	/// </summary>
	public float m_screenFadeTime = 0.25f;
	/// <summary>
	/// Vertical step in content units applied to a ScrollRect per mouse-wheel event in
	/// ProcessMouseWheel.
	/// </summary>
	public float m_scrollAmount = 30f;
	/// <summary>
	/// Longest gap in unscaled seconds between two Alt+DemoReset presses for the second one to save
	/// and return to the world map.
	/// </summary>
	public float m_altQQMaxDelay = 0.25f;
	public GameObject m_tooltipPrefab;
	public GameObject m_radialMenuPrefab;
	public TextKicker m_flourTextKicker;
	public TextKicker m_spiceTextKicker;
	public bool m_textKickersEnabled = true;
	public Font m_normalFont;
	public Font m_unicodeFont;
	public AudioData m_buttonClickSound;
	public CanvasScaler m_canvasScaler;
	public Canvas m_tooltipCanvas;
	public List<Canvas> m_canvases;

	public UIImage m_hudBG;
	public UIButton m_almanacButton;
	public UIButton m_timeRewinderButton;
	public UIButton m_cancelPlacementButton;
	public ResourcesPanel m_resourcesPanel;
	public VictoryDefeatPanel m_victoryDefeatPanel;
	public UIImage m_victoryScreenFader;
	public EndlessModeOverPanel m_endlessModeOverPanel;
	public NewThingUnlockedPanel m_newThingUnlockedPanel;
	public SpawnPreviewPanel m_spawnPreviewPanel;
	public BuildingPanel m_buildingPanel;
	public AlmanacPanel m_almanacPanel;
	public LevelList m_levelSelectList;
	public SaveList m_saveSelectList;
	public UIButton m_settingsButton;
	public SettingsPanel m_settingsPanel;
	public DebugPanel m_debugPanel;
	public WaveEditorPanel m_waveEditorPanel;
	public TutorialPanel m_tutorialPanel;
	public BalanceTestEditorPanel m_balanceTestEditorPanel;
	public DebugOverlaysPanel m_debugOverlaysPanel;
	public DemoCompletePanel m_demoCompletePanel;
	public BugReportPanel m_bugReportPanel;
	public UIControl m_bugReportSubmissionCompletePanel;
	public TutoriralGraphicsPanel m_tutorialGraphicsPanel;
	public NewCreepPanel m_newCreepPanel;
	public BossBarPanel m_bossBarPanel;
	public ScorePanel m_scorePanel;
	public UIControl m_gameCompletePanel;
	public UIControl m_freeDemoCompletePanel;
	public UIImage m_screenFader;
	public ReadyDefendButton m_readyDefendButton;
	public PostLevelSurveyPanel m_postLevelSurveyPanel;
	public UILabel m_pausedLabel;
	public CreditsPanel m_creditsPanel;
	public ExternalLinkPanel m_externalLinkPanel;
	public SpeedToggleButton m_speedToggleButton;
	public AllWavesPanel m_allWavesPanel;
	public List<UIControl> m_pausePanels; // controls that should show up with the "PAUSED" label

	// dynamic data
	public UIControl m_currentInputControl { get; private set; }
	/// <summary>
	/// Set when a building button starts a click-drag; on desktop, placement is executed on mouse
	/// release only while it is true.
	/// </summary>
	public bool m_buildingButtonClickDrag { get; private set; }
	/// <summary>
	/// True from the end of FadeScreenCoroutine until the fade completes; while true, FrameUpdate
	/// skips panel updates and all input handling.
	/// </summary>
	public bool m_fadingScreen               { get; private set; }

	// members
	private List<TextKicker> m_activeTextKickers = new List<TextKicker>();
	/// <summary>
	/// Kickers queued by UnregisterTextKicker and removed from the active list after the update
	/// loop in FrameUpdate.
	/// </summary>
	private List<TextKicker> m_deadTextKickers = new List<TextKicker>();
	/// <summary>
	/// Cached in Start and refreshed in ResetSystem; used only by tab navigation to read the
	/// current selection.
	/// </summary>
	private EventSystem eventSystem;
	/// <summary>
	/// Structure last under the mouse on desktop, kept so its range indicator can be hidden once
	/// the pointer moves to another unit.
	/// </summary>
	private StructureUnit m_lastHoverUnit;
	/// <summary>
	/// Edit box that, while focused, diverts keyboard handling from hotkeys to tab navigation
	/// between fields.
	/// </summary>
	private UIEditBox m_inputEditBox;
	/// <summary>
	/// Count of touch Began events since the last ResetSystem, used as an index to tell whether a
	/// release belongs to the same touch that started ability targeting.
	/// </summary>
	private long m_touchCount;
	private long m_touchIndexForLastAbilStart;
	private Vector2 m_touchPositionForLastUnitClicked;
	private Vector2 m_touchPositionForLastAbilStart;
	/// <summary>
	/// White with zero alpha, so lerping from Color.white changes only alpha and the screenshot
	/// overlay fades out without tinting.
	/// </summary>
	private Color m_clearColor = new Color(1f, 1f, 1f, 0f);
	private UITooltip m_tooltip;
	/// <summary>
	/// Control whose tooltip is currently shown; HideTooltip ignores requests from any other
	/// control.
	/// </summary>
	private UIControl m_tooltipControl;
	private float m_fadeStartTime;
	private float m_lastAltQTime;

	public List<CursorData> m_cursorDataList;
	/// <summary>
	/// Built from m_cursorDataList in Awake; if two entries share a type, the later one in the list
	/// wins.
	/// </summary>
	private Dictionary<CursorTypes, CursorData> m_cursorData = new Dictionary<CursorTypes, CursorData>();

	public string m_timeRewinderDayTooltip;
	public string m_timeRewinderNightTooltip;

	// singleton accessor
	public static UISystem Get()
	{
		return m_instance;
	}

	// standard functions
	protected override void Awake()
	{
		base.Awake();

		// Registered before the child panels below are activated, so any of them that call
		// UISystem.Get during their own activation already find this instance.
		m_instance = this;
		m_currentInputControl = null;
		m_buildingButtonClickDrag = false;
		m_fadingScreen = false;

		GameObject tooltipGO = Instantiate(m_tooltipPrefab);
		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position under the new parent.
		tooltipGO.transform.SetParent(m_tooltipCanvas.transform, false);
		m_tooltip = tooltipGO.GetComponent<UITooltip>();

		for (int i = 0; i < m_cursorDataList.Count; ++i)
		{
			CursorTypes type = m_cursorDataList[i].m_type;
			m_cursorData[type] = m_cursorDataList[i];
		}

		for (int i = 0; i < m_canvases.Count; ++i)
		{
			// Activating every direct child of each canvas makes panels that were saved inactive
			// in the scene run their own Awake, then get hidden or shown by their own logic.
			foreach (Transform child in m_canvases[i].transform)
			{
				child.gameObject.SetActive(true);
			}
		}

		// The fader starts visible so the first frame is covered until a fade or other code hides
		// it.
		m_screenFader.SetVisible(true);
	}

	protected override void Start()
	{
		base.Start();

		eventSystem = EventSystem.current;
	}

	public void FrameUpdate()
	{
		if (m_fadingScreen)
		{
			// Once the fade time has elapsed, the overlay is cleared and hidden, and the texture
			// and sprite created in FadeScreenCoroutine are destroyed so each fade does not leak a
			// screen-sized texture.
			if (Time.unscaledTime >= m_fadeStartTime + m_screenFadeTime)
			{
				m_fadingScreen = false;
				m_screenFader.SetColor(m_clearColor);
				m_screenFader.SetVisible(false);
				Destroy(m_screenFader.m_imageComponent.sprite.texture);
				Destroy(m_screenFader.m_imageComponent.sprite);
			}
			else
			{
				// Fraction of the fade elapsed; for example, with a fade time of 0.25 and 0.1
				// seconds gone, t is 0.4 and the overlay alpha is 0.6.
				float t = (Time.unscaledTime - m_fadeStartTime) / m_screenFadeTime;
				m_screenFader.SetColor(Color.Lerp(Color.white, m_clearColor, t));
			}
		}
		else
		{
			LoadingPanel.Get().FrameUpdate();
			m_buildingPanel.FrameUpdate();
			m_resourcesPanel.FrameUpdate();
			m_tutorialPanel.FrameUpdate();
			m_endlessModeOverPanel.FrameUpdate();
			m_newCreepPanel.FrameUpdate();

			RadialMenu radialMenu = RadialMenu.Get();
			if( radialMenu != null )
			{
				radialMenu.FrameUpdate();
			}

			if (m_debugOverlaysPanel.GetVisibleInHierarchy())
			{
				m_debugOverlaysPanel.FrameUpdate();
			}

			for (int i = 0; i < m_activeTextKickers.Count; ++i)
			{
				m_activeTextKickers[i].FrameUpdate();
			}

			// Removal is deferred to here so a kicker that unregisters during its FrameUpdate does
			// not change m_activeTextKickers while the loop above walks it.
			for (int i = 0; i < m_deadTextKickers.Count; ++i)
			{
				m_activeTextKickers.Remove(m_deadTextKickers[i]);
			}
			m_deadTextKickers.Clear();

			// Pointer input is ignored while paused, except during the special tutorial pause,
			// which still needs clicks to advance.
			if (GameSystem.Get().GetPaused() == false || GameSystem.Get().m_specialTutorialPause == true)
			{
				HandlePointerInput();
			}
			// Hotkeys are skipped while an edit box has focus, so typed characters are not treated
			// as commands; Tab then moves between fields instead.
			if (m_inputEditBox == null || m_inputEditBox.m_inputField.isFocused == false)
			{
				ProcessInputKeys();
			}
			else
			{
				HandleTabBetweenInputFields();
			}
			ProcessMouseWheel();
		}
	}

	public void TransitionToDay()
	{
		m_resourcesPanel.TransitionToDay();
		// Clears any pending building drag so a release after the switch to day does not execute a
		// placement.
		m_buildingButtonClickDrag = false;
		// Hides the range indicator of the last hovered tower, since hover indicators are only
		// shown at night.
		if (m_lastHoverUnit !=null && m_lastHoverUnit.m_towerComponent != null)
		{
			m_lastHoverUnit.m_towerComponent.ShowHideRangeIndicator(false);
		}
		m_speedToggleButton.SetVisible(false);
		m_cancelPlacementButton.SetVisible(false);

	}

	public void TransitionToNight()
	{
		m_resourcesPanel.TransitionToNight();

		m_timeRewinderButton.SetEnabled(true);

		m_timeRewinderButton.SetTooltipTextFromGamestringPath(m_timeRewinderNightTooltip);
		m_buildingPanel.SetBuildingButtonsVisible(false);
		m_readyDefendButton.TransitionToNight();
		m_readyDefendButton.ReadyButtonSetEnabled(false);
		m_speedToggleButton.SetVisible(true);
	}

	public void ResetSystem()
	{
		m_victoryDefeatPanel.SetVisible(false);
		m_victoryScreenFader.SetVisible(false);
		m_endlessModeOverPanel.SetVisible(false);
		m_demoCompletePanel.SetVisible(false); 

		// Every pause panel is hidden, so AllPausePanelsClosed returns true right after a reset.
		for (int i = 0; i < m_pausePanels.Count; ++i)
		{
			m_pausePanels[i].SetVisible(false);
		}

		m_almanacButton.SetVisible(true);

		// Re-read because EventSystem.current can differ after a scene load.
		eventSystem = EventSystem.current;

		for (int i = 0; i < m_activeTextKickers.Count; ++i)
		{
			// Each kicker is killed, and then both lists are emptied so no queued removal carries
			// over into the next frame.
			m_activeTextKickers[i].Kill();
		}
		m_activeTextKickers.Clear();
		m_deadTextKickers.Clear();

		// Restarting the touch index means a touch recorded by AbilTargetingStarted before the
		// reset no longer matches a later release.
		m_touchCount = 0;
		m_buildingButtonClickDrag = false;
		m_readyDefendButton.SetVisible(true);

		m_resourcesPanel.Reset();
		m_postLevelSurveyPanel.Reset();
		m_bossBarPanel.SetVisible(false);
		m_scorePanel.SetVisible(false);
		m_allWavesPanel.SetVisible(false);
	}

	public void AlmanacButtonClicked()
	{
		m_almanacPanel.ToggleVisible();
	}

	public void SettingsButtonClicked()
	{
		m_settingsPanel.ToggleVisible();
	}

	public void TimeRewinderButtonClicked()
	{
		GameSystem.Get().RewindToPreviousDay();
	}

	public void CancelPlacementButtonClicked()
	{
		// During the day the button cancels building placement; at night it only acts on mobile,
		// cancelling ability targeting and clearing the selection. A desktop click at night does
		// nothing.
		if (GameSystem.Get().m_isDay)
		{
			Player.Get().PlacementCancel();
		}
		else if (GameSystem.GetPlatformType() == PlatformType.mobile)
		{
			Player.Get().AbilTargetCancel();
			UnitSelection.Get().ForceDeselect();
		}
	}

	/// <summary>
	/// Returns true when no pause panel is visible in the hierarchy, including when m_pausePanels
	/// is empty.
	/// </summary>
	public bool AllPausePanelsClosed()
	{
		for (int i = 0; i < m_pausePanels.Count; ++i)
		{
			if (m_pausePanels[i].GetVisibleInHierarchy())
			{
				return false;
			}
		}

		return true;
	}

	// functions
	private void HandlePointerInput()
	{
		Player playerSystem = Player.Get();
		GameSystem gameSystem = GameSystem.Get();

		// While a UI control has claimed input through SetInputControl, world clicks and touches
		// are ignored entirely.
		if (m_currentInputControl != null)
		{
			return;
		}

		switch (GameSystem.GetPlatformType())
		{
			case PlatformType.desktop:
				{
					if (Input.GetMouseButtonUp(0))
					{
						if (playerSystem.m_placementMode != PlacementMode.none)
						{
							// A placement fires on release only if the pointer is off the UI, or
							// over a wall unit even when UI is also hit, and only when the press
							// began as a building-button drag.
							if (EventSystem.current.IsPointerOverGameObject() == false || GetUnitUnderScreenPosition(Layers.wall, Input.mousePosition) != null)
							{
								if (m_buildingButtonClickDrag)
								{
									playerSystem.PlacementExecute();
								}
							}
						}

						// The drag flag is cleared on every left release, whether or not a
						// placement happened.
						m_buildingButtonClickDrag = false;
					}
					else if (Input.GetMouseButtonDown(0))
					{
						// Priority on left press: the tutorial click-to-continue, then the spice
						// tutorial panel, then placement, then ability targeting by mode, and
						// finally a plain click on whatever clickable unit is under the cursor.
						if (m_tutorialPanel.GetVisibleInHierarchy() && m_tutorialPanel.m_clickToContinueReady && m_tutorialPanel.m_hasBeenClicked == false
							&& playerSystem.m_placementMode == PlacementMode.none)
						{
							m_tutorialPanel.Click();
						}
						else if (m_resourcesPanel.GetVisibleInHierarchy() && m_resourcesPanel.m_spiceTutorialPanel.GetVisibleInHierarchy() && m_resourcesPanel.m_spiceTutorialPanel.m_clickToContinueReady
							&& m_resourcesPanel.m_spiceTutorialPanel.m_hasBeenClicked == false && playerSystem.m_placementMode == PlacementMode.none)
						{
							m_resourcesPanel.m_spiceTutorialPanel.Click();
						}
						else if (playerSystem.m_placementMode != PlacementMode.none)
						{
							playerSystem.PlacementExecute();
						}
						else if (playerSystem.m_abilTargetingMode == TargetTypes.point)
						{
							playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
						}
						else if (playerSystem.m_abilTargetingMode == TargetTypes.structure)
						{
							Unit unit = GetUnitUnderScreenPosition(Layers.structure, Input.mousePosition);
							if ((unit != null) && (unit is StructureUnit))
							{
								playerSystem.AbilConfirmTargetStructure(unit as StructureUnit);
							}
							else
							{
								playerSystem.AbilConfirmTargetStructure(null);
							}
						}
						else if (playerSystem.m_abilTargetingMode == TargetTypes.seriesOfExplosions)
						{
							playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
						}
						else if (playerSystem.m_abilTargetingMode == TargetTypes.line)
						{
							playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
						}
						else // fallback always does something reasonable
						{
							Unit unit = GetUnitUnderScreenPosition(Layers.playerClickable, Input.mousePosition);
							// Clicking a worker also clicks the structure it is assigned to, so
							// both react to the one click.
							if (unit)
							{
								unit.OnClick();
								WorkerUnit workerUnit = unit.GetComponent<WorkerUnit>();
								if (workerUnit && workerUnit.m_structureAssignment)
								{
									workerUnit.m_structureAssignment.OnClick();
								}
							}
							else
							{
								// Clicking empty ground clears the selection.
								UnitSelection.Get().SelectUnit(null);
							}
						}
					}
					else if (Input.GetMouseButtonDown(1))
					{
						// Right press cancels placement first, then ability targeting, and only
						// otherwise deletes a structure, which is allowed just in test levels.
						if (playerSystem.m_placementMode != PlacementMode.none)
						{
							playerSystem.PlacementCancel();
						}
						else if (playerSystem.m_abilTargetingMode != TargetTypes.none)
						{
							playerSystem.AbilTargetCancel();
						}
						else if (gameSystem.m_levelLoaded && Level.Get().m_testLevel) // don't allow deleting during normal play to prevent players from web searching for shortcut
						{
							StructureUnit structureUnit = GetUnitUnderScreenPosition(Layers.allStructures, Input.mousePosition) as StructureUnit;

							if (structureUnit)
							{
								if( structureUnit.m_workerAssigned)
								{
									// Remove the worker first so that the harvestable does not respawn
									//    before this occurs, that way the worker will be destroyed
									//    instead of respawning.
									structureUnit.m_workerAssigned.Remove(false);
								}
								structureUnit.Remove(false);
							}
						}
					}
					else if (playerSystem.m_abilTargetingMode == TargetTypes.none &&
						playerSystem.m_placementMode == PlacementMode.none &&
						GetNumUIControlsUnderScreenPosition(Input.mousePosition) == 0)
					{
						StructureUnit structureUnit = GetUnitUnderScreenPosition(Layers.allStructures, Input.mousePosition) as StructureUnit;

						// At night, hovering shows the range of the hovered tower, or of a tower
						// mounted on the hovered structure, and hides the one shown for the
						// previously hovered unit.
						if (!gameSystem.m_isDay)
						{
							if (m_lastHoverUnit && structureUnit != m_lastHoverUnit)
							{
								if (m_lastHoverUnit.m_towerComponent != null)
								{
									m_lastHoverUnit.m_towerComponent.ShowHideRangeIndicator(false);
								}
								else if (m_lastHoverUnit.m_unitMountedOnThisStructure != null &&
									m_lastHoverUnit.m_unitMountedOnThisStructure.m_towerComponent != null)
								{
									m_lastHoverUnit.m_unitMountedOnThisStructure.m_towerComponent.ShowHideRangeIndicator(false);
								}
							}

							if (structureUnit != null)
							{
								if (structureUnit.m_towerComponent != null)
								{
									structureUnit.m_towerComponent.ShowHideRangeIndicator(true);
								}
								else if (structureUnit.m_unitMountedOnThisStructure != null && 
									structureUnit.m_unitMountedOnThisStructure.m_towerComponent != null)
								{
									structureUnit.m_unitMountedOnThisStructure.m_towerComponent.ShowHideRangeIndicator(true);
								}
							}
						}

						// During the day, hovering selects the structure under the mouse, or
						// clears the selection when structureUnit is null.
						if (gameSystem.m_isDay)
						{
							UnitSelection.Get().SelectUnit(structureUnit);
						}

						if (structureUnit != m_lastHoverUnit)
						{
							m_lastHoverUnit = structureUnit;
						}
					}
					else if (gameSystem.m_isDay && GetNumUIControlsUnderScreenPosition(Input.mousePosition) > 0)
					{
						UnitSelection.Get().SelectUnit(null);
					}
				}
				break;
			case PlatformType.mobile:
				{
					// Only the first touch is read; extra fingers are ignored.
					if (Input.touchCount > 0)
					{
						Touch touch = Input.GetTouch(0);

						switch (touch.phase)
						{
							case TouchPhase.Began:
								{
									// Each new touch gets the next index, which
									// AbilTargetingStarted may record to identify the touch that
									// opened targeting.
									++m_touchCount;

									if (m_tutorialPanel.GetVisibleInHierarchy() && m_tutorialPanel.m_clickToContinueReady && m_tutorialPanel.m_hasBeenClicked == false
								    	&& playerSystem.m_placementMode == PlacementMode.none)
									{
										m_tutorialPanel.Click();
									}
									else if (m_resourcesPanel.GetVisibleInHierarchy() && m_resourcesPanel.m_spiceTutorialPanel.GetVisibleInHierarchy() && m_resourcesPanel.m_spiceTutorialPanel.m_clickToContinueReady
									    && m_resourcesPanel.m_spiceTutorialPanel.m_hasBeenClicked == false && playerSystem.m_placementMode == PlacementMode.none)
									{
										m_resourcesPanel.m_spiceTutorialPanel.Click();
									}
									else if (playerSystem.m_placementMode == PlacementMode.none)
									{
										if (playerSystem.m_abilTargetingMode == TargetTypes.structure)
										{
											Unit unit = GetUnitUnderScreenPosition(Layers.structure, touch.position);
											if ((unit != null) && (unit is StructureUnit))
											{
												playerSystem.AbilConfirmTargetStructure(unit as StructureUnit);
											}
											else
											{
												playerSystem.AbilConfirmTargetStructure(null);
											}
										}
										else if (playerSystem.m_abilTargetingMode == TargetTypes.none)
										{
											Unit unit = GetUnitUnderScreenPosition(Layers.playerClickable, touch.position);
											if (unit != null)
											{
												// Stored so AbilTargetingStarted can use this
												// position as the start point when the click opens
												// ability targeting.
												m_touchPositionForLastUnitClicked = touch.position;
												unit.OnClick();

												WorkerUnit workerUnit = unit.GetComponent<WorkerUnit>();
												if (workerUnit && workerUnit.m_structureAssignment)
												{
													workerUnit.m_structureAssignment.OnClick();
												}
											}
											else
											{
												UnitSelection.Get().SelectUnit(null);
											}
										}
									}
								} break;
							case TouchPhase.Ended:
								{
									// On release, a placement is executed unless a visible
									// UIControl lies under the finger; the raycast checks
									// UIControl presence rather than m_blockWorldRaycasts.
									if (playerSystem.m_placementMode != PlacementMode.none)
									{
										PointerEventData cursor = new PointerEventData(EventSystem.current);
										cursor.position = touch.position;
										List<RaycastResult> objectsHit = new List<RaycastResult>();
										EventSystem.current.RaycastAll(cursor, objectsHit);
										bool overUI = false;
										for( int i = 0; i < objectsHit.Count; ++i )
										{
											GameObject go = objectsHit[i].gameObject;
											if( go.GetComponent<UIControl>() != null && go.activeInHierarchy == true ) // being a UIControl means it exists, but it needs to also be visible
											{
												print(objectsHit[i].gameObject.name);
												overUI = true;
												break;
											}
										}

										if (!overUI)
										{
											playerSystem.PlacementExecute();
										}
									}
									else if (playerSystem.m_abilTargetingMode == TargetTypes.point)
									{
										// If the release ends the same touch that started
										// targeting, the target is confirmed only after the finger
										// has moved at least the minimum distance from where
										// targeting began. For example, with a 50-pixel threshold,
										// a start at (100,100) and a release at (130,140) is
										// exactly 50 apart and confirms. A later touch confirms
										// wherever it ends.
										if (m_touchCount == m_touchIndexForLastAbilStart)
										{
											if (Vector2.Distance(touch.position, m_touchPositionForLastAbilStart) >= m_minFingerMoveDistanceForAbilityConfirmOnSameTouch)
											{
												playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(touch.position));
											}
										}
										else
										{
											playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(touch.position));
										}
									}
									else if (playerSystem.m_abilTargetingMode == TargetTypes.seriesOfExplosions)
									{
										if (m_touchCount == m_touchIndexForLastAbilStart)
										{
											if (Vector2.Distance(touch.position, m_touchPositionForLastAbilStart) >= m_minFingerMoveDistanceForAbilityConfirmOnSameTouch)
											{
												playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(touch.position));
											}
										}
										else
										{
											playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(touch.position));
										}
									}
									else if (playerSystem.m_abilTargetingMode == TargetTypes.line)
									{
										if (m_touchCount == m_touchIndexForLastAbilStart)
										{
											if (Vector2.Distance(touch.position, m_touchPositionForLastAbilStart) >= m_minFingerMoveDistanceForAbilityConfirmOnSameTouch)
											{
												playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(touch.position));
											}
										}
										else
										{
											playerSystem.AbilConfirmTargetPoint(Camera.main.ScreenToWorldPoint(touch.position));
										}
									}
								} break;
						}
					}
				} break;
		}
	}

	/// <summary>
	/// Counts the UI controls under a screen point that have m_blockWorldRaycasts set; controls
	/// without that flag do not stop world interaction. Returns 0 when there is no main camera.
	/// </summary>
	private int GetNumUIControlsUnderScreenPosition(Vector3 screenPosition)
	{
		if (Camera.main == null)
		{
			return 0;
		}

		PointerEventData cursor = new PointerEventData(EventSystem.current);
		cursor.position = screenPosition;
		List<RaycastResult> objectsHit = new List<RaycastResult>();
		EventSystem.current.RaycastAll(cursor, objectsHit);

		List<UIControl> uiControlsHit = new List<UIControl>();
		for (int i = 0; i < objectsHit.Count; ++i)
		{
			UIControl uiControl = objectsHit[i].gameObject.GetComponent<UIControl>();

			if (uiControl && uiControl.m_blockWorldRaycasts)
			{
				uiControlsHit.Add(uiControl);
			}
		}

		return uiControlsHit.Count;
	}

	/// <summary>
	/// Picks the single live unit under a screen point among those on layerMask. The highest layer
	/// number wins, and ties go to the larger z position. Returns null with no main camera, no hits
	/// or no live units.
	/// </summary>
	private Unit GetUnitUnderScreenPosition(int layerMask, Vector3 screenPosition)
	{
		if (Camera.main == null)
		{
			return null;
		}

		Vector3 unitPosition = Camera.main.ScreenToWorldPoint(screenPosition);
		// A linecast from a point to itself acts as a point overlap test, returning every collider
		// at that world position.
		RaycastHit2D[] hits = Physics2D.LinecastAll(unitPosition, unitPosition, layerMask);

		int numHits = hits.Length;
		int numVisibleUnitsHit = 0;
		if (numHits > 0)
		{
			int[] layersHit = new int[numHits];
			float[] distancesHit = new float[numHits];
			int[] hitIndices = new int[numHits];

			for (int i = 0; i < numHits; ++i)
			{
				Transform t = hits[i].transform;
				Unit u = t.GetComponent<Unit>();

				// Dead units and hits without a Unit component are skipped; the arrays are filled
				// densely, so only the first numVisibleUnitsHit entries are meaningful.
				if (u == null || u.m_isAlive == false)
				{
					continue;
				}

				WorkerUnit worker = u.GetComponent<WorkerUnit>();
				if (worker != null && worker.m_structureAssignment != null)
				{
					// A worker assigned to a structure is ranked using the structure's z position
					// in place of its own.
					u = worker.m_structureAssignment;
				}

				distancesHit[numVisibleUnitsHit] = u.transform.position.z;
				layersHit[numVisibleUnitsHit] = t.gameObject.layer;

				Harvestable harvestable = u.GetComponent<Harvestable>();
				// A harvestable with a worker assigned whose grid cell fails the structure
				// clearance check is ranked as the Wall layer, with its z lowered by 10 so it
				// loses ties against other wall-layer hits.
				if (harvestable != null && harvestable.m_state == HarvestableStates.workerAssigned)
				{
					StructureUnit structureUnitHit = u as StructureUnit;
					if (structureUnitHit && Player.Get().ValidateGridClearForStructure(structureUnitHit.m_gridPosition, structureUnitHit) == false)
					{
						distancesHit[numVisibleUnitsHit] -= 10;
						layersHit[numVisibleUnitsHit] = LayerMask.NameToLayer("Wall");
					}
				}

				hitIndices[numVisibleUnitsHit] = i;
				++numVisibleUnitsHit;
			}

			if (numVisibleUnitsHit == 0)
			{
				return null;
			}

			int unitWithMaxLayerIndex = 0;
			int unitWithMaxLayerValue = layersHit[unitWithMaxLayerIndex];
			float unitWithMaxLayerDistance = distancesHit[unitWithMaxLayerIndex];
			for (int i = 1; i < numVisibleUnitsHit; ++i)
			{
				if (layersHit[i] > unitWithMaxLayerValue)
				{
					unitWithMaxLayerValue = layersHit[i];
					unitWithMaxLayerDistance = distancesHit[i];
					unitWithMaxLayerIndex = i;
				}
				else if (layersHit[i] == unitWithMaxLayerValue &&  distancesHit[i] > unitWithMaxLayerDistance)
				{
					unitWithMaxLayerDistance = distancesHit[i];
					unitWithMaxLayerIndex = i;
				}
			}
			// The unit returned is the component on the original hit transform, so the
			// worker-to-structure swap above affects only the ranking.
			return hits[hitIndices[unitWithMaxLayerIndex]].transform.GetComponent<Unit>();
		}

		return null;
	}

	private void ProcessInputKeys()
	{
		GameSystem gameSystem = GameSystem.Get();
		Player playerSystem = Player.Get();

		// Debug hotkeys require debugging to be enabled; most are also blocked in the event demo
		// run mode.
		if (gameSystem.m_debuggingEnabled)
		{
			if (Input.GetButtonDown("DebugMenu"))
			{
				ToggleDebugMenus();
			}

			if (Input.GetButtonDown("PreviewScreenshot") && gameSystem.m_runMode == RunMode.normal)
			{
				gameSystem.LevelPreviewScreenshot();
			}

			if (Input.GetButtonDown("TestScreenshot") && gameSystem.m_runMode == RunMode.normal && gameSystem.m_testScreenshotEnabled)
			{
				gameSystem.TestScreenshot();
			}

			if (Input.GetButtonDown("ToggleUI") && gameSystem.m_runMode != RunMode.eventDemo)
			{
				ToggleVisible();
			}

			if (Input.GetButtonDown("ToggleBalanceTestPanel") && gameSystem.m_runMode != RunMode.eventDemo)
			{
				m_balanceTestEditorPanel.ToggleVisible();
			}

			if (Input.GetButtonDown("ToggleDebugOverlays") && gameSystem.m_runMode != RunMode.eventDemo)
			{
				m_debugPanel.m_debugOverlaysCheckbox.ToggleChecked();
			}

			if (Input.GetButtonDown("ToggleEditorMode") && gameSystem.m_runMode != RunMode.eventDemo)
			{
				m_waveEditorPanel.ToggleVisible();
			}

			if (Input.GetButtonDown("DebugStep") && gameSystem.m_runMode != RunMode.eventDemo)
			{
				gameSystem.StepHotkeyPushed();
			}

			if (Input.GetButtonDown("Pause") && gameSystem.m_runMode != RunMode.eventDemo)
			{
				gameSystem.ToggleDebugPause();
			}
		}

		if (Input.GetButtonDown("ToggleFPSCounter"))
		{
			m_debugOverlaysPanel.ToggleVisible();
		}

		if (Input.GetButtonDown("PlaceCake") && m_waveEditorPanel.GetVisibleInHierarchy() == false)
		{
			m_buildingPanel.m_cakeButton.BuildingButtonClick();
		}

		if (m_waveEditorPanel.GetVisibleInHierarchy() == false)
		{
			// Input buttons are named Building1 up to the number of building buttons. The first
			// one pressed gives a hotkey string, which selects the first visible button whose
			// m_hotkey matches.
			string hotkey = string.Empty;
			for (int i = 1; i <= m_buildingPanel.m_buildingButtons.Count; ++i)
			{
				if (Input.GetButtonDown("Building" + i))
				{
					hotkey = i.ToString();
					break;
				}
			}
			if (hotkey != string.Empty)
			{
				for (int i = 0; i < m_buildingPanel.m_buildingButtons.Count; ++i)
				{
					if (m_buildingPanel.m_buildingButtons[i].GetVisibleInHierarchy() && m_buildingPanel.m_buildingButtons[i].m_hotkey == hotkey)
					{
						m_buildingPanel.m_buildingButtons[i].BuildingButtonClick();
						break;
					}
				}
			}
		}

		if (Input.GetButtonDown("Almanac"))
		{
			m_almanacPanel.ToggleVisible();
		}
		if (m_almanacPanel.m_previousPageButton.GetVisibleInHierarchy() && Input.GetButtonDown("Left"))
		{
			m_almanacPanel.PreviousPageButtonClicked();
		}
		if (m_almanacPanel.m_nextPageButton.GetVisibleInHierarchy() && Input.GetButtonDown("Right"))
		{
			m_almanacPanel.NextPageButtonClicked();
		}

		// Cancel closes one thing per press, in priority order from external link and bug report
		// dialogs down to the world map popup; with nothing to close, it toggles the settings
		// panel.
		if (Input.GetButtonDown("Cancel"))
		{
			if (m_externalLinkPanel.GetVisibleInHierarchy())
			{
				m_externalLinkPanel.SetVisible(false);
			}
			else if (m_bugReportPanel.GetVisibleInHierarchy())
			{
				m_bugReportPanel.SetVisible(false);
			}
			else if (m_bugReportSubmissionCompletePanel.GetVisibleInHierarchy())
			{
				m_bugReportSubmissionCompletePanel.SetVisible(false);
			}
			else if (m_creditsPanel.GetVisibleInHierarchy() && !m_creditsPanel.m_creditsExplorerPanel.GetVisibleInHierarchy())
			{
				m_creditsPanel.BackButtonClick();
			}
			else if (m_creditsPanel.GetVisibleInHierarchy())
			{
				m_creditsPanel.SetVisible(false);
			}
			else if (m_almanacPanel.GetVisibleInHierarchy())
			{
				m_almanacPanel.SetVisible(false);
			}
			else if (m_gameCompletePanel.GetVisibleInHierarchy())
			{
				m_gameCompletePanel.SetVisible(false);
			}
			else if (playerSystem.m_abilTargetingMode != TargetTypes.none)
			{
				playerSystem.AbilTargetCancel();
			}
			else if (playerSystem.m_placementMode != PlacementMode.none)
			{
				playerSystem.PlacementCancel();
			}
			else if (WorldMapPanel.Get() != null && WorldMapPanel.Get().m_mapNodePopupPanel.GetVisibleInHierarchy())
			{
				WorldMapPanel.Get().m_mapNodePopupPanel.SetVisible(false);
			}
			else
			{
				m_settingsPanel.ToggleVisible();
			}
		}

		if (gameSystem.m_runMode == RunMode.eventDemo && Input.GetKey ("left ctrl") && Input.GetButtonDown("DemoReset") ) 
		{
			gameSystem.ResetDemo();
		}

		// Alt+DemoReset pressed twice within m_altQQMaxDelay writes a resume save and loads the
		// world map level. For example, with a delay of 0.25, presses at 10.0 and 10.2 seconds
		// trigger it. The time is updated on every press, so each press can pair with the next
		// one.
		if (gameSystem.m_levelLoaded && Input.GetKey("left alt") && Input.GetButtonDown("DemoReset"))
		{
			if (Time.unscaledTime - m_lastAltQTime <= m_altQQMaxDelay)
			{
				gameSystem.WriteResumeSaveToDisk();
				gameSystem.LoadLevel(gameSystem.m_worldMapLevel.m_id, false, true, false, false);
			}
			m_lastAltQTime = Time.unscaledTime;
		}
	}

	private void ProcessMouseWheel()
	{
		// The wheel moves the first ScrollRect found in the UI raycast hits under the mouse,
		// setting its content position directly.
		float scrollY = Input.GetAxis("Mouse ScrollWheel");
		if (scrollY == 0f)
		{
			return;
		}

		PointerEventData cursor = new PointerEventData(EventSystem.current);
		cursor.position = Input.mousePosition;
		List<RaycastResult> objectsHit = new List<RaycastResult>();
		EventSystem.current.RaycastAll(cursor, objectsHit);
		if (objectsHit.Count == 0)
		{
			return;
		}

		ScrollRect scrollRect = null;
		for (int i = 0; i < objectsHit.Count; ++i)
		{
			scrollRect = objectsHit[i].gameObject.GetComponent<ScrollRect>();
			if (scrollRect)
			{
				break;
			}
		}

		if (!scrollRect)
		{
			return;
		}

		RectTransform content = scrollRect.content;
		Vector2 anchoredPosition = content.anchoredPosition;
		// A positive (upward) scroll lowers the content's anchored y, moving toward the top of the
		// content.
		if (scrollY > 0)
		{
			anchoredPosition -= new Vector2(0f, m_scrollAmount);
		}
		else
		{
			anchoredPosition += new Vector2(0f, m_scrollAmount);
		}
		// Clamped between 0 and content height minus viewport height; for example, 500 of content
		// in a 300 view allows y from 0 to 200, and content shorter than the view stays at 0.
		anchoredPosition.y = Mathf.Clamp(anchoredPosition.y, 0, Mathf.Max(content.rect.size.y - scrollRect.GetComponent<RectTransform>().rect.size.y, 0));
		content.anchoredPosition = anchoredPosition;
	}

	private void HandleTabBetweenInputFields()
	{
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			Selectable next = null;
			Selectable current = null;

			if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy)
			{
				current = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
			}

			if (current != null)
			{
				// Shift+Tab tries the selectable to the left, then above; plain Tab tries right,
				// then below. With nothing selected, the first entry of Selectable.allSelectables
				// is used.
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					next = current.FindSelectableOnLeft();
					if (next == null)
					{
						next = current.FindSelectableOnUp();
					}
				}
				else
				{
					next = current.FindSelectableOnRight();
					if (next == null)
					{
						next = current.FindSelectableOnDown();
					}
				}
			}
			else
			{
				if (Selectable.allSelectables.Count > 0)
				{
					next = Selectable.allSelectables[0];
				}
			}

			if (next != null)
			{
				next.Select();
				// Keeps m_inputEditBox pointing at the newly selected field, so FrameUpdate goes
				// on routing keys here while that field has focus.
				UIEditBox inputEditBox = next.GetComponent<UIEditBox>();
				if (inputEditBox)
				{
					m_inputEditBox = inputEditBox;
				}
				else
				{
					m_inputEditBox = null;
				}
			}
		}
	}

	public void ToggleDebugMenus()
	{
		m_debugPanel.ToggleVisible();
		m_levelSelectList.ToggleVisible();
		m_saveSelectList.ToggleVisible();
	}

	/// <summary>
	/// Called when ability targeting begins; records the current touch index and the last clicked
	/// unit's position, which the mobile release handling compares against.
	/// </summary>
	public void AbilTargetingStarted()
	{
		m_touchIndexForLastAbilStart = m_touchCount;
		m_touchPositionForLastAbilStart = m_touchPositionForLastUnitClicked;
	}

	public void BuildingButtonClickDragStart()
	{
		m_buildingButtonClickDrag = true;
	}

	/// <summary>
	/// Claiming input with a control stops world pointer handling until ClearInputControl. Claiming
	/// the HUD background also cancels any building placement.
	/// </summary>
	public void SetInputControl(UIControl control)
	{
		m_currentInputControl = control;
		if (control is UIEditBox)
		{
			m_inputEditBox = control as UIEditBox;
		}
		else
		{
			m_inputEditBox = null;
		}

		if (control == m_hudBG)
		{
			Player.Get().PlacementCancel();
		}
	}

	public void ClearInputControl()
	{
		m_currentInputControl = null;
	}

	public void RegisterTextKicker(TextKicker kicker)
	{
		m_activeTextKickers.Add(kicker);
	}

	public void UnregisterTextKicker(TextKicker kicker)
	{
		m_deadTextKickers.Add(kicker);
	}

	public void ShowTooltip(UIControl control)
	{
		// Controls with empty tooltip text show nothing and leave the current tooltip untouched.
		if (control.m_tooltipText == string.Empty)
		{
			return;
		}

		m_tooltipControl = control;
		m_tooltip.SetText(control.m_tooltipText);
		m_tooltip.transform.SetAsLastSibling();
		m_tooltip.SetVisible(true);

		// canvas scaler
		Canvas.ForceUpdateCanvases();
		// Converts canvas units to pixels by width ratio; for example, a 1920-wide screen with a
		// 1280 reference resolution gives a scale of 1.5.
		float scale = Screen.width / m_canvasScaler.referenceResolution.x;

		// control position
		RectTransform controlRect = control.GetComponent<RectTransform>();
		// The anchor on the control is a normalized point in its rect: (0,0) is the bottom-left
		// corner and (1,1) the top-right.
		float pointX = Mathf.Lerp(controlRect.rect.xMin, controlRect.rect.xMax, control.m_tooltipAnchor.x);
		float pointY = Mathf.Lerp(controlRect.rect.yMin, controlRect.rect.yMax, control.m_tooltipAnchor.y);
		Vector3 point = controlRect.TransformPoint(pointX, pointY, 0);
		// Controls on a world-space canvas are converted from world coordinates to screen pixels
		// through the main camera.
		if (control.GetComponentInParent<Canvas>().renderMode == RenderMode.WorldSpace)
		{
			point = Camera.main.WorldToScreenPoint(point);
		}

		// anchor point
		Rect tooltipRect = m_tooltip.GetComponent<RectTransform>().rect;
		Vector3 anchorPoint = new Vector3();
		// The tooltip's own anchor is a normalized point of its rect, scaled to pixels and
		// subtracted so that point lands on the control's anchor.
		anchorPoint.x = control.m_tooltipRectAnchorPoint.x * tooltipRect.xMax * scale;
		anchorPoint.y = control.m_tooltipRectAnchorPoint.y * tooltipRect.yMax * scale;
		point -= anchorPoint;

		// offset
		point += control.m_tooltipOffset;

		// Keeps the tooltip inside the screen: first pushed off the left and bottom edges, then
		// pulled back from the right and top by any overflow.
		point.x = Mathf.Max(0, point.x);
		point.y = Mathf.Max(0, point.y);
		float xDiff = (point.x + tooltipRect.xMax * scale) - Screen.width;
		if (xDiff > 0)
		{
			point.x -= xDiff;
		}
		float yDiff = (point.y + tooltipRect.yMax * scale) - Screen.height;
		if (yDiff > 0)
		{
			point.y -= yDiff;
		}

		// Converted back to canvas units, because the anchored position is measured in the scaled
		// canvas space.
		point /= scale;
		m_tooltip.SetAnchoredPosition(point);
	}

	public void HideTooltip(UIControl control)
	{
		// Only the control that showed the tooltip can hide it, so a stale hide from another
		// control cannot close a newer tooltip.
		if (control != m_tooltipControl)
		{
			return;
		}
		m_tooltip.SetVisible(false);
	}

	public void SetCursor(CursorTypes type)
	{
		CursorData cursorData;
		// Unknown cursor types, or types mapped to a null entry, leave the current cursor
		// unchanged.
		if (!m_cursorData.TryGetValue(type, out cursorData) || cursorData == null)
		{
			return;
		}

		Cursor.SetCursor(cursorData.m_texture, cursorData.m_hotspot, CursorMode.Auto);
	}

	public void FadeScreen()
	{
		StartCoroutine(FadeScreenCoroutine());
	}

	private IEnumerator FadeScreenCoroutine()
	{
		// Waiting for the end of the frame ensures the frame is fully rendered before ReadPixels
		// copies it.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Rect screenRect = new Rect(0, 0, width, height);
		// The screen-sized texture and the sprite made from it are destroyed in FrameUpdate when
		// the fade completes.
		Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex.ReadPixels(screenRect, 0, 0);
		tex.Apply();

		m_screenFader.SetImage(Sprite.Create(tex, screenRect, new Vector2(0.5f, 0.5f)));
		m_screenFader.SetColor(Color.white);
		m_screenFader.SetVisible(true);

		// Setting the flag last means FrameUpdate starts the fade only once the overlay shows the
		// captured frame.
		m_fadingScreen = true;
		m_fadeStartTime = Time.unscaledTime;
	}

	public void ChangeLanguage(SupportedLanguages lang)
	{
		// Returns early when the language is already loaded, so controls are not refreshed
		// needlessly.
		if (lang == GameStrings.Get().m_language)
		{
			return;
		}

		GameStrings.Get().LoadLanguage(lang);

		// A copy is used so adding the world map and splash canvases leaves the serialized
		// m_canvases list unchanged.
		List<Canvas> canvases = new List<Canvas>(m_canvases);

		WorldMapPanel worldMapPanel = WorldMapPanel.Get();
		if (worldMapPanel != null)
		{
			canvases.Add(worldMapPanel.m_canvas);
		}

		SplashScreenPanel splashScreenPanel = SplashScreenPanel.Get();
		if (splashScreenPanel != null)
		{
			canvases.Add(splashScreenPanel.m_canvas);
		}

		for (int i = 0; i < canvases.Count; ++i)
		{
			// Every UIControl found among each canvas's children gets LanguageChanged, so text in
			// all listed canvases refreshes.
			List<GameObject> children = Util.AllChildren(canvases[i].gameObject);
			for (int j = 0; j < children.Count; ++j)
			{
				UIControl control = children[j].GetComponent<UIControl>();
				if (control != null)
				{
					control.LanguageChanged();
				}
			}
		}
	}
}
