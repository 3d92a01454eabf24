/*
 * Drives the egg-carton resources panel: one carton bird and one hidden floating bird are built
 * per worker slot, and the panel keeps flour and spice labels, the carton sprite and bird
 * visibility in step with the player's resources. InitializeResourcesUI must run before
 * UpdateResourcesUI does anything, and Reset undoes it. FrameUpdate plays random idle animations
 * by day. By night it moves resting birds along the floating anchors and returns each one as a
 * worker when its wake-up game loop comes. EggbirdBeginRest fills three parallel lists, which
 * FrameUpdate drains and TransitionToDay clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesPanel : UIControl {

	/// <summary>
	/// Used twice: converted to game loops for the deterministic wake-up check, and cast to seconds
	/// for the on-screen float animation.
	/// </summary>
	public FixedPoint m_eggbirdRestTime;

	public GameObject m_cartonEggbirdPrefab;
	public GameObject m_floatingEggbirdPrefab;
	
	public GameObject m_tutorialBouncingArrow;
	
	public Sprite m_cartonOpenSprite;
	public Sprite m_cartonOpen4EggSprite;
	public Sprite m_cartonOpen1EggSprite;
	public Sprite m_cartonClosedSprite;
	
	public List<Transform> m_eggAttachPoints;
		
	/// <summary>
	/// Works out to 0.3125 seconds.
	/// </summary>
	public const float C_FLASH_TIME = 0.125f*2.5f;
	
	public string m_flourTooltip;
	public string m_flourTomorrowString;
	
	public float m_eggWakeAnimTime;
	
	public float m_eggbirdFidgetDelay;
	public float m_eggbirdFidgetDelayRand;
	
	public float m_iPhoneXEggbirdXPos;
	
	public UIControl m_eggCarton;
	public RectTransform m_eggCartonBackRow;
	public RectTransform m_eggCartonFrontRow;
	
	public RectTransform m_floatingEggTopAnchor;
	public RectTransform m_floatingEggBottomAnchor;
	
	public UIButton m_cartonButton;

	public UIImage m_eggCartonBG;

	public UIControl m_flourPanel;
	public UILabel m_flourLabel;
	public UIControl m_spicePanel;
	public UILabel m_spiceLabel;
	public TutorialPanel m_spiceTutorialPanel;

	public AudioData m_cartonOpenSound;
	public AudioData m_cartonCloseSound;

	public override void LanguageChanged() {
		base.LanguageChanged();
		
		if (GameSystem.Get().m_levelLoaded && GetVisibleInHierarchy()) {
			UpdateResourcesUI();
		}
	}
	
	/// <summary>
	/// Destroys every bird built by InitializeResourcesUI and empties the rest lists, so the next
	/// InitializeResourcesUI starts from nothing; clearing m_initialized turns UpdateResourcesUI
	/// into a no-op until then.
	/// </summary>
	public void Reset() {
		m_initialized = false;
		m_cartonOpen = true;
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			Destroy(m_cartonEggbirds[i].gameObject);
		}
		m_cartonEggbirds.Clear();
		for (int i = 0; i < m_floatingEggbirds.Count; ++i) {
			Destroy(m_floatingEggbirds[i].gameObject);
		}
		m_floatingEggbirds.Clear();
		m_sleepingWorkerWakeUpLoops.Clear();
		m_sleepingWorkerWakeUpTimes.Clear();
		m_sleepingWorkerIndexes.Clear();
		m_sleepingWorkerNextAvailableIndex = 0;
		m_playingNoticeMeAnim = false;
		HideSpiceTutorial2 ();
	}

	/// <summary>
	/// Birds are capped by both the attach points and the level's worker count. With 5 workers and
	/// 6 points, birds 0, 2 and 4 go in the back row and 1 and 3 in the front, each at its attach
	/// point's local position.
	/// </summary>
	public void InitializeResourcesUI() {

		m_spicePanel.SetVisible(false);

		m_eggbirdRestLoops = m_eggbirdRestTime.ToGameLoops();

		if (Application.platform == RuntimePlatform.IPhonePlayer && GameSystem.Get().m_widerThan16by9) {
			Vector2 pos = m_floatingEggTopAnchor.anchoredPosition;
			pos.x = m_iPhoneXEggbirdXPos;
			m_floatingEggTopAnchor.anchoredPosition = pos;

			pos = m_floatingEggBottomAnchor.anchoredPosition;
			pos.x = m_iPhoneXEggbirdXPos;
			m_floatingEggBottomAnchor.anchoredPosition = pos;
		}

		int numEggbirds = Level.Get().m_workerCount;
		for (int i = 0; i < m_eggAttachPoints.Count; ++i) {
			if (i >= numEggbirds) {
				break;
			}

			GameObject go = Instantiate(m_cartonEggbirdPrefab);
			if (i % 2 == 0) {
				go.transform.SetParent(m_eggCartonBackRow, false);
			}
			else {
				go.transform.SetParent(m_eggCartonFrontRow, false);
			}
			go.transform.SetSiblingIndex(i+1);
			go.transform.localPosition = m_eggAttachPoints[i].transform.localPosition;
			UIImage cartonBird = go.GetComponent<UIImage>();
			m_cartonEggbirds.Add(cartonBird);

			go = Instantiate(m_floatingEggbirdPrefab);
			go.transform.SetParent(m_floatingEggTopAnchor, false);
			UIImage floatingBird = go.GetComponent<UIImage>();
			m_floatingEggbirds.Add(floatingBird);

			floatingBird.SetVisible(false);
		}

		// Opens silently so the carton sprite and bird visibility match the starting worker count.
		EggCartonOpen(false);		

		m_initialized			 = true;
	}

	private bool m_cartonOpen = true;
	private List<UIImage> m_cartonEggbirds = new List<UIImage>();
	private List<UIImage> m_floatingEggbirds = new List<UIImage>();
	/// <summary>
	/// These three lists are parallel, one entry per resting bird, and must be added to and removed
	/// from together.
	/// </summary>
	private List<int> m_sleepingWorkerWakeUpLoops = new List<int>();
	private List<float> m_sleepingWorkerWakeUpTimes = new List<float>();
	private List<int> m_sleepingWorkerIndexes = new List<int>();

	private bool m_initialized = false;
	private float m_nextFidgetTime = 0.0f;
	private bool m_playingNoticeMeAnim = false;
	private int m_eggbirdRestLoops = 0;
	private int m_sleepingWorkerNextAvailableIndex = 0;
	private int m_lastUpgradiumCount = 0;
	
	private GameObject m_spiceTutorialBouncingArrow;

	public void FrameUpdate() {
		if (!GetVisibleInHierarchy()) {
			return;
		}

		GameSystem gameSys = GameSystem.Get();
		Level level = Level.Get();

		// tutorial panel stuff
		m_spiceTutorialPanel.FrameUpdate();
		if (m_spiceTutorialPanel.m_hasBeenClicked) {
			m_spiceTutorialPanel.SetVisible(false);
		}

		// Idle animations only run by day, while the day index is within the level's gold
		// schedule, and not during the notice-me animation.
		if (gameSys.m_isDay &&
			level &&
			gameSys.m_currentDay <= level.m_goldPerDay.Count &&
			!m_playingNoticeMeAnim &&
		    Time.time >= m_nextFidgetTime) {
			int workerCount = Player.Get().m_resources.workers;
			if (workerCount > 0) {
				// The index drawn below is among the first workerCount carton birds, which are the
				// ones shown while the carton is open.
				switch(Random.Range(0, 3)) {
				case 0:
				{
						// play a fidget anim on a random bird
						int index = Random.Range(0, workerCount);
						int fidget = Random.Range(0, 2);
						if (fidget == 0) {
							AnimationSystem.TriggerAnim(m_cartonEggbirds[index].m_animator, AnimTriggers.blinkSingle);
						}
						else if (fidget == 1) {
							AnimationSystem.TriggerAnim(m_cartonEggbirds[index].m_animator, AnimTriggers.blinkDouble);
						}
					}
					break;
				case 1:
					{
						// play the happy animation on a bird
						int index = Random.Range(0, workerCount);
						AnimationSystem.TriggerAnim(m_cartonEggbirds[index].m_animator, AnimTriggers.happy);
					}
					break;

				case 2:
					{
						// eggbird jump off the container
						int bounceDirection = Random.Range(0, 2);
						if (workerCount < 3 || bounceDirection == 0) {
							// jump a random bird
							int index = Random.Range(0, workerCount);
							AnimationSystem.TriggerAnim(m_cartonEggbirds[index].m_animator, AnimTriggers.hop);
						}
						else {
							// jump two birds, the first going right, the second going left
							int randIndex = Random.Range(0, workerCount - 3);
							AnimationSystem.TriggerAnim(m_cartonEggbirds[randIndex].m_animator, AnimTriggers.hopRight);
							AnimationSystem.TriggerAnim(m_cartonEggbirds[randIndex + 2].m_animator, AnimTriggers.hopLeft);
						}
					}
					break;
				}
			}

			// Rescheduled even when there are no workers, so the check waits a full delay instead
			// of running every frame.
			m_nextFidgetTime = Time.time + m_eggbirdFidgetDelay + Random.Range(0.0f, m_eggbirdFidgetDelayRand);
		}
		else if (!gameSys.m_isDay) {
			// check and see if any eggbirds should be ready to return
			int currentLoop = gameSys.m_gameLoop;
			// Walks backwards so RemoveAt does not shift entries that are still to be checked.
			for (int i = m_sleepingWorkerWakeUpLoops.Count - 1; i >= 0; --i) {
				if (currentLoop >= m_sleepingWorkerWakeUpLoops[i]) {
					int index = m_sleepingWorkerIndexes[i];
					m_floatingEggbirds[index].SetVisible(false);
					m_sleepingWorkerWakeUpLoops.RemoveAt(i);
					m_sleepingWorkerWakeUpTimes.RemoveAt(i);
					m_sleepingWorkerIndexes.RemoveAt(i);

					Player.Get().ModifyWorkers(1);
				}
			}
			
			if (m_cartonEggbirds.Count > 0 && m_floatingEggbirds.Count > 0) {
				int remaining = Mathf.Min(m_sleepingWorkerWakeUpLoops.Count, m_cartonEggbirds.Count);
				for (int i = 0; i < remaining; ++i) {
					// still sleeping, move them along the anchors
					float delta = (m_sleepingWorkerWakeUpTimes[i] - Time.time) / (float) m_eggbirdRestTime;
					Vector2 pos = Vector2.Lerp(m_floatingEggTopAnchor.anchoredPosition, m_floatingEggBottomAnchor.anchoredPosition, delta);

					int index = m_sleepingWorkerIndexes[i];
					m_floatingEggbirds[index].SetAnchoredPosition(pos);

					// possible wake-up anim
					if (Time.time >= m_sleepingWorkerWakeUpTimes[i] - m_eggWakeAnimTime) {
						AnimationSystem.TriggerAnim(m_floatingEggbirds[index].m_animator, AnimTriggers.wakeUp);
					}
				}

				// enable or disable the cartonbirds as need be
				int workersAvailable = Mathf.Clamp(Player.Get().m_resources.workers, 0, Level.Get ().m_workerCount);
				for (int i = 0; i < workersAvailable; ++i) {
					m_cartonEggbirds[i].SetVisible(true);
				}
				for (int i = workersAvailable; i < m_cartonEggbirds.Count; ++i) {
					m_cartonEggbirds[i].SetVisible(false);
				}
			}
		}
	}

	
	private void EggCartonOpen(bool playSound = true) {
		m_cartonOpen = true;
		// Levels with exactly 1 or 4 workers get their own open-carton art; all other counts share
		// one sprite.
		if (Level.Get().m_workerCount == 1) {
			m_eggCartonBG.SetImage(m_cartonOpen1EggSprite);
		}
		else if (Level.Get().m_workerCount == 4) {
			m_eggCartonBG.SetImage(m_cartonOpen4EggSprite);
		}
		else {
			m_eggCartonBG.SetImage(m_cartonOpenSprite);
		}
			
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			if (i < Player.Get().m_resources.workers) {
				m_cartonEggbirds[i].SetVisible(true);
			}
			else {
				m_cartonEggbirds[i].SetVisible(false);
			}
		}

		if (playSound) {
			AudioEngine.Play(m_cartonOpenSound);
		}
	}
	
	private void EggCartonClose(bool playSound = true) {
		m_cartonOpen = false;
		m_eggCartonBG.SetImage(m_cartonClosedSprite);
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			m_cartonEggbirds[i].SetVisible(false);
		}

		if (playSound) {
			AudioEngine.Play(m_cartonCloseSound);
		}
	}
	
	public void EggCartonClick() {
		Level level = Level.Get();
		GameSystem gameSys = GameSystem.Get();
		// Clicks do nothing at night or before cake retrieval completes.
		if (!gameSys.m_isDay || !level.m_cakeRetrievalComplete) {
			return;
		}
		
		if (m_cartonOpen) {
			EggCartonClose();
		}
		else {
			EggCartonOpen();
		}
	}
	
	public void UpdateResourcesUI() {
		Level level = Level.Get();
		Player player = Player.Get();
		GameSystem gameSys = GameSystem.Get();
		UnitSystem unitSys = UnitSystem.Get();

		if (!m_initialized) {
			return;
		}
		
		Resources res = player.m_resources;
		
		if (gameSys.m_isDay) {
			for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
				if (i < res.workers) {
					m_cartonEggbirds[i].SetVisible(true);
				}
				else {
					m_cartonEggbirds[i].SetVisible(false);
				}
			}
		}
		
		// Closes the carton when the last worker leaves during the day and flashes the ready
		// button. It reopens and stops flashing as soon as a worker is back.
		if (m_cartonOpen && res.workers == 0 && gameSys.m_isDay && level.m_cakeRetrievalComplete) {
			EggCartonClose();
			UISystem.Get().m_readyDefendButton.StartFlashingReadyButton();
		}
		else if (!m_cartonOpen && res.workers > 0) {
			EggCartonOpen();
			UISystem.Get().m_readyDefendButton.StopFlashingReadyButton();
		}
		
		// Only ever shows the spice panel here; it stays hidden from initialization until spice
		// first appears, outside endless mode.
		if (res.upgradium > 0 && !gameSys.m_endlessMode) {
			m_spicePanel.SetVisible(true);			
		}
		
		m_flourLabel.SetText(res.gold.ToString("N0", GameStrings.m_cultureInfo));
		
		// Compares against the count from the previous call, so the tutorial is offered only when
		// spice went up during the day.
		if (gameSys.m_isDay && res.upgradium > m_lastUpgradiumCount) {
			ShowSpiceTutorial2();
		}		
		m_spiceLabel.SetText(res.upgradium.ToString("N0", GameStrings.m_cultureInfo));
		
		m_lastUpgradiumCount = res.upgradium;

		// Structures re-check their ability readiness, since a resource change can make one
		// affordable.
		for (int i = 0; i < unitSys.m_activeStructureUnits.Count; ++i) {
			unitSys.m_activeStructureUnits[i].UpdateStructureUIAbilityReadyState();
		}
	}
	
	public void TransitionToDay() {
		m_nextFidgetTime = Time.time + m_eggbirdFidgetDelay + Random.Range(0.0f, m_eggbirdFidgetDelayRand);
		// Rests still running at dawn are dropped without returning their worker here.
		m_sleepingWorkerWakeUpLoops.Clear();
		m_sleepingWorkerWakeUpTimes.Clear();
		m_sleepingWorkerIndexes.Clear();
		m_sleepingWorkerNextAvailableIndex = 0;

		for (int i = 0; i < m_floatingEggbirds.Count; ++i) {
			m_floatingEggbirds[i].SetVisible(false);
		}
		
		// change tooltip of the flour panel
		int flourBonus = 0;
		// With m_goldPerDay [10, 20, 30] and m_currentDay 1, the tooltip gains a "+20" line; past
		// the end of the list no bonus is shown.
		int nextDay = GameSystem.Get().m_currentDay; // zero indexed, so current day is next day
		if (nextDay < Level.Get().m_goldPerDay.Count) {
			flourBonus = Level.Get().m_goldPerDay[nextDay];
		}
		string flourTooltip = GameStrings.String(m_flourTooltip);
		if (flourBonus > 0) {
			flourTooltip = (flourTooltip + "\n+" + flourBonus + " " + GameStrings.String(m_flourTomorrowString));
		}
		m_flourPanel.SetTooltipText(flourTooltip);
		
		if (!PlayerProgress.HasFoundFirstSpice() && Player.Get().m_resources.upgradium > 0) {
			ShowSpiceTutorial2();
		}
	}
	
	public void TransitionToNight() {
		StopNoticeMeEyes();
	}
	
	public void EggbirdBeginRest() {
		if (!GameSystem.Get().m_isDay) {
			// The wake-up loop decides when the worker returns, and the wake-up time in seconds
			// only drives the animation.
			m_sleepingWorkerWakeUpLoops.Add(GameSystem.Get().m_gameLoop + m_eggbirdRestLoops);
			m_sleepingWorkerWakeUpTimes.Add(Time.time + (float) m_eggbirdRestTime);
			m_sleepingWorkerIndexes.Add(m_sleepingWorkerNextAvailableIndex);
			m_floatingEggbirds[m_sleepingWorkerNextAvailableIndex].SetAnchoredPosition(m_floatingEggBottomAnchor.anchoredPosition);
			
			// should draw in-front of all spawning birds and below the container
			m_floatingEggbirds[m_sleepingWorkerNextAvailableIndex].transform.SetAsLastSibling();
			m_floatingEggbirds[m_sleepingWorkerNextAvailableIndex].SetVisible(true);
			AnimationSystem.ResetTrigger(m_floatingEggbirds[m_sleepingWorkerNextAvailableIndex].m_animator, AnimTriggers.wakeUp);
			
			// change it up a little with eyeball direction
			AnimationSystem.SetParamBool(m_floatingEggbirds[m_sleepingWorkerNextAvailableIndex].m_animator, AnimParams.useB, Random.Range(0, 2)==1?true:false);
			
			// Floating birds are handed out round-robin, wrapping to 0 after the last one.
			++m_sleepingWorkerNextAvailableIndex;
			if (m_sleepingWorkerNextAvailableIndex >= m_floatingEggbirds.Count) {
				m_sleepingWorkerNextAvailableIndex = 0;
			}
		}
	}
	
	public void ShowSpiceTutorial1() {
		// Needs at least one active spice unit, since the arrow is placed 0.75 world units below
		// the first one and turned 90 degrees.
		if (PlayerProgress.HasClickedOnFirstSpice() || UnitSystem.Get().m_activeSpiceUnits.Count == 0) {
			return;
		}
		
		m_spiceTutorialPanel.SetVisible(true);
		m_spiceTutorialPanel.SetTutorialText("Tutorial/Spice1", false);
		m_spiceTutorialPanel.SetMaxWidth(800f);
		m_spiceTutorialPanel.SetAnchoredPosition(new Vector2(1080f, -853f));
		
		Vector2 spicePos = UnitSystem.Get().m_activeSpiceUnits[0].transform.position;
		m_spiceTutorialBouncingArrow = Instantiate(m_tutorialBouncingArrow);		
		m_spiceTutorialBouncingArrow.transform.position = spicePos + new Vector2(0f, -0.75f);
		m_spiceTutorialBouncingArrow.transform.eulerAngles = new Vector3(0f, 0f, 90f);
	}
	
	public void HideSpiceTutorial1() {
		Destroy(m_spiceTutorialBouncingArrow);
		m_spiceTutorialPanel.SetVisible(false);
	}
	
	private void ShowSpiceTutorial2() {
		// Marking first spice as found at the end makes this tutorial show at most once per player
		// progress.
		if (PlayerProgress.HasFoundFirstSpice()) {
			return;
		}
		
		m_spiceTutorialPanel.SetVisible(true);
		m_spiceTutorialPanel.SetTutorialText("Tutorial/Spice2", false);
		m_spiceTutorialPanel.SetMaxWidth(1100f);
		m_spiceTutorialPanel.SetAnchoredPosition(new Vector2(1185f, -853f));
		
		UIControl arrowControl = UISystem.Get().m_tutorialGraphicsPanel.m_upgradiumArrow;
		arrowControl.SetVisible(true);
		
		PlayerProgress.SetFoundFirstSpice();
	}
	
	public void HideSpiceTutorial2() {
		m_spiceTutorialPanel.SetVisible(false);
		UIControl arrowControl = UISystem.Get().m_tutorialGraphicsPanel.m_upgradiumArrow;
		arrowControl.SetVisible(false);
	}
	
	public void ShowWormGotAwayTutorial() {
		m_spiceTutorialPanel.SetVisible(true);
		m_spiceTutorialPanel.SetTutorialText("Tutorial/WormGotAway", true);
		m_spiceTutorialPanel.SetMaxWidth(800f);
		m_spiceTutorialPanel.SetAnchoredPosition(new Vector2(1080f, -853f));
		
		PlayerProgress.SetHasSeenWormGotAwayTutorial();
	}
	
	/// <summary>
	/// Only birds visible right now get the parameter. The flag pauses idle fidgets in FrameUpdate
	/// until StopNoticeMeEyes, which TransitionToNight calls.
	/// </summary>
	public void StartNoticeMeEyes() {
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			if (m_cartonEggbirds[i].GetVisibleInHierarchy()) {
				AnimationSystem.SetParamBool(m_cartonEggbirds[i].m_animator, AnimParams.noticeMe, true);
			}
		}
		
		m_playingNoticeMeAnim = true;
	}
	
	public void StopNoticeMeEyes() {
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			if (m_cartonEggbirds[i].GetVisibleInHierarchy()) {
				AnimationSystem.SetParamBool(m_cartonEggbirds[i].m_animator, AnimParams.noticeMe, false);
			}
		}
		
		m_playingNoticeMeAnim = false;
	}
	
	public void StartScared() {
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			if (m_cartonEggbirds[i].GetVisibleInHierarchy()) {
				AnimationSystem.SetParamBool(m_cartonEggbirds[i].m_animator, AnimParams.scared, true);
			}
		}
	}
	
	public void StopScared() {
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			if (m_cartonEggbirds[i].GetVisibleInHierarchy()) {
				AnimationSystem.SetParamBool(m_cartonEggbirds[i].m_animator, AnimParams.scared, false);
			}
		}
	}
	
	public void PlayVictory() {
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			AnimationSystem.TriggerAnim(m_cartonEggbirds[i].m_animator, AnimTriggers.victory);
		}
	}
	
	public void PlayDefeat() {
		for (int i = 0; i < m_cartonEggbirds.Count; ++i) {
			AnimationSystem.TriggerAnim(m_cartonEggbirds[i].m_animator, AnimTriggers.defeat);
		}
	}
	

	static public Color C_FLASH_COLOR = new Color(0.35f,1.0f,0.35f,1);
}
