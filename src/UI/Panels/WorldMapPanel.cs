/*
 * Runs the world map screen. It decides which level nodes are shown, handles the map's buttons and
 * its two-step first-visit tutorial, and shows the player's total high score with an optional
 * leaderboard. Awake registers the singleton and collects the MapNode children. Start then sets
 * everything from saved progress: node visibility, the challenge level button, completion popups
 * and the clouds over worlds 2 and 3. It also queries leaderboards and reports no-touching counts
 * per world, then fades out the loading panel and unpauses. The progress checks test
 * PlayerProgress.GetVictoryLevelForLevel for a nonzero result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ProtoClasses;

public class WorldMapPanel : UIControl
{
	public Canvas m_canvas = null;
	public MapNodePopupPanel m_mapNodePopupPanel = null;
	public Transform m_world2Clouds = null;
	public Transform m_world3Clouds = null;
	public LevelData m_endOfGameLevel = null;
	public LevelData m_endOfFreeDemoLevel = null;
	public LevelData m_world2UnlockLevel = null;
	public LevelData m_world3UnlockLevel = null;
	public List<MapNode> m_strawberryLevels = null;
	public List<MapNode> m_carrotLevels = null;
	public List<MapNode> m_pineappleLevels = null;
	public float m_totalScoreNoLeaderboardHeight = 0.0f;
	public float m_totalScoreWithLeaderboardHeight = 0.0f;
	public string m_showLeaderboardString = string.Empty;
	public string m_hideLeaderboardString = string.Empty;
	public UIButton m_almanacButton = null;
	public UIButton m_gameCenterButton = null;
	public UIButton m_challengeLevelButton = null;
	public ChallengeLevelPanel m_challengeLevelPanel = null;
	public TutorialPanel m_tutorialPanel1 = null;
	public UIImage m_tutorialArrow1 = null;
	public TutorialPanel m_tutorialPanel2 = null;
	public UIImage m_tutorialArrow2 = null;
	public TutorialPanel m_tutorialPanel3 = null;
	public UIImage m_tutorialArrow3 = null;
	public UIControl m_totalHighScorePanel = null;
	public UILabel m_totalHighScoreValueLabel = null;
	public UIButton m_toggleTotalScoreLeaderboardButton = null;
	public UILeaderboard m_totalHighScoreLeaderboard = null;
	/// <summary>
	/// Set in Awake; Get returns null before that, or when Awake takes its early return.
	/// </summary>
	private static WorldMapPanel m_instance = null;
	/// <summary>
	/// True from StartTutorial until TutorialStep2 runs; step 2 is ignored while it is false.
	/// </summary>
	private bool m_runningTutorial = false;
	
	/// <summary>
	/// Filled in Awake with active MapNode children only, since includeInactive is false.
	/// </summary>
	public List<MapNode> m_mapNodes
	{
		get;
		private set;
	}
	
	public MapNode m_selectedNode
	{
		get;
		private set;
	}
	
	public static WorldMapPanel Get()
	{
		return m_instance;
	}
	
	protected override void Awake()
	{
		// Without a GameSystem, this loads one with the current scene name and returns before
		// base.Awake, so m_instance and m_mapNodes stay unset.
		if (GameSystem.Get() == null) {
			GameSystem.LoadGameSystem(SceneManager.GetActiveScene().name);
			return;
		}
		
		base.Awake();
		m_instance = this;
		m_mapNodes = new List<MapNode>();
		GetComponentsInChildren<MapNode>(false, m_mapNodes);
	}
	
	protected override void Start()
	{
		base.Start();
		GameSystem gameSystem = GameSystem.Get ();
		// UpdateMap depends on m_mapNodes filled in Awake.
		UpdateMap();

		// The achievements button appears only on the iPhone player when both the game's flag and
		// Social.localUser report authentication.
		if (Application.platform == RuntimePlatform.IPhonePlayer && gameSystem.m_socialIsAuthenticated && Social.localUser.authenticated) {
			m_gameCenterButton.SetVisible(true);
		}
		else {
			m_gameCenterButton.SetVisible(false);
		}
		
		// The score panel starts hidden at the collapsed height; UpdateTotalHighScore shows it
		// only for a positive score.
		m_totalHighScorePanel.SetVisible(false);
		m_toggleTotalScoreLeaderboardButton.SetText(GameStrings.String(m_showLeaderboardString));
		m_totalHighScoreLeaderboard.SetVisible(false);
		Vector2 panelSize = m_totalHighScorePanel.GetSize();
		panelSize.y = m_totalScoreNoLeaderboardHeight;
		m_totalHighScorePanel.SetSizeRaw(panelSize);
		m_totalHighScoreLeaderboard.SetLevel(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME);
		UpdateTotalHighScore();
		
		// One leaderboard query covers every map node level plus every challenge level.
		List<string> levelIDs = new List<string>();
		for (int i = 0; i < m_mapNodes.Count; i++)
		{
			levelIDs.Add (m_mapNodes[i].m_levelData.m_id);
		}
		for (int i = 0; i < m_challengeLevelPanel.m_challengeLevels.Count; i++)
		{
			levelIDs.Add (m_challengeLevelPanel.m_challengeLevels[i].m_id);
		}
		LeaderboardCache.QueryData(levelIDs, false);
		LeaderboardCache.QueryTotalData();
		
		if (!PlayerProgress.HasSeenWorldMapTutorial()) {
			StartTutorial();
		}

		// The challenge levels unlock once the end-of-game level has a victory. Their hint is
		// shown until ChallengeLevelButtonClicked records that it was seen.
		if (PlayerProgress.GetVictoryLevelForLevel(m_endOfGameLevel.m_id) > 0)
		{
			m_challengeLevelButton.SetVisible(true);
			m_challengeLevelPanel.PopulateLevelList();
			if (!PlayerProgress.GetHasSeenNewChallengeLevelsTutorial())
			{
				m_tutorialPanel3.SetTutorialText("UI/WorldMapPanel/NewLevels", false);
				m_tutorialPanel3.SetMaxWidth(420f);
				m_tutorialPanel3.SetAnchoredPosition(new Vector2(600f, -150f));
				m_tutorialPanel3.SetVisible(true);
				m_tutorialArrow3.SetVisible(true);
			}
		}
		else
		{
			m_challengeLevelButton.SetVisible(false);
		}

		// The end-of-game popup is shown once, in the listed run modes. The free demo panel has no
		// seen flag, so it appears on every Start after the demo's last level is won.
		if ((gameSystem.m_runMode == RunMode.steam || gameSystem.m_runMode == RunMode.standalone || gameSystem.m_runMode == RunMode.kartridge) 
			&& !PlayerProgress.HasSeenEndOfGamePopup() && PlayerProgress.GetVictoryLevelForLevel(m_endOfGameLevel.m_id) > 0)
		{
			UISystem.Get().m_gameCompletePanel.SetVisible(true);
			PlayerProgress.SetHasSeenEndOfGamePopup();
		}
		else if ((gameSystem.m_runMode == RunMode.freeDemo || gameSystem.m_runMode == RunMode.twitchDemo)
			&& (PlayerProgress.GetVictoryLevelForLevel(m_endOfFreeDemoLevel.m_id) > 0))
		{
			UISystem.Get().m_freeDemoCompletePanel.SetVisible(true);
		}
		
		m_almanacButton.SetVisible (true);
		// Clouds are removed only outside the free and twitch demo modes and after the unlock
		// level is won; in those demo modes the clouds always stay.
		if (gameSystem.m_runMode != RunMode.freeDemo && gameSystem.m_runMode != RunMode.twitchDemo
			&& PlayerProgress.GetVictoryLevelForLevel(m_world2UnlockLevel.m_id) > 0)
		{
			m_world2Clouds.gameObject.SetActive(false);
		}
		else
		{
			m_world2Clouds.gameObject.SetActive(true);
		}
		
		if (gameSystem.m_runMode != RunMode.freeDemo && gameSystem.m_runMode != RunMode.twitchDemo 
			&& PlayerProgress.GetVictoryLevelForLevel(m_world3UnlockLevel.m_id) > 0)
		{
			m_world3Clouds.gameObject.SetActive(false);
		}
		else
		{
			m_world3Clouds.gameObject.SetActive(true);
		}
		
		// For each world in turn (strawberry, carrot, pineapple), the no-touching count over that
		// world's levels is reported to achievement progress and a stat. statsList and
		// noTouchingCounts grow in parallel so SetMultipleStats pairs them by index. levelList is
		// reused and cleared between worlds.
		List<string> levelList = new List<string>();
		List<AchievementStats> statsList = new List<AchievementStats>();
		List<int> noTouchingCounts = new List<int>();
		int noTouchingCount = 0;

		for (int i = 0; i < m_strawberryLevels.Count; i++) 
		{
			levelList.Add (m_strawberryLevels[i].m_levelData.m_id);
		}
		statsList.Add(AchievementStats.STAT_STRAWBERRY_LEVELS_NO_TOUCHING);
		noTouchingCount = PlayerProgress.GetNoTouchingCountForLevels(levelList);
		noTouchingCounts.Add(noTouchingCount);
		gameSystem.SocialReportAchievementProgress(Achievements.ACH_STRAWBERRY_NO_TOUCHING, noTouchingCount);
		Kartridge.SubmitStat(Kartridge.C_STAT_STRAWBERRY_FIELD_MASTERY, noTouchingCount);

		levelList.Clear();
		for (int i = 0; i < m_carrotLevels.Count; i++) 
		{
			levelList.Add (m_carrotLevels[i].m_levelData.m_id);
		}
		statsList.Add(AchievementStats.STAT_CARROT_LEVELS_NO_TOUCHING);
		noTouchingCount = PlayerProgress.GetNoTouchingCountForLevels(levelList);
		noTouchingCounts.Add(noTouchingCount);
		gameSystem.SocialReportAchievementProgress(Achievements.ACH_CARROT_NO_TOUCHING, noTouchingCount);
		Kartridge.SubmitStat(Kartridge.C_STAT_CARROT_FARM_MASTERY, noTouchingCount);

		levelList.Clear();
		for (int i = 0; i < m_pineappleLevels.Count; i++) 
		{
			levelList.Add (m_pineappleLevels[i].m_levelData.m_id);
		}
		statsList.Add(AchievementStats.STAT_PINEAPPLE_LEVELS_NO_TOUCHING);
		noTouchingCount = PlayerProgress.GetNoTouchingCountForLevels(levelList);
		noTouchingCounts.Add(noTouchingCount);
		gameSystem.SocialReportAchievementProgress(Achievements.ACH_PINEAPPLE_NO_TOUCHING, noTouchingCount);
		Kartridge.SubmitStat(Kartridge.C_STAT_PINEAPPLE_PARADISE_MASTERY, noTouchingCount);
		
		SteamManager.SetMultipleStats(statsList, noTouchingCounts);
		
		// This runs last, so the loading screen fades only after the map is set up.
		LoadingPanel.Get().FadeOut();
		gameSystem.SetPaused(false);
		gameSystem.SetHiddenPause(false);
	}
	
	public override void MouseDown()
	{
		// Any click on the map background closes the popups, clears the saved last level and
		// dismisses tutorial step 2.
		base.MouseDown();
		m_mapNodePopupPanel.SetVisible (false);
		m_challengeLevelPanel.SetVisible (false);
		PlayerProgress.SetLastLevel(string.Empty);
		m_tutorialPanel2.SetVisible(false);
		m_tutorialArrow2.SetVisible(false);
	}
	
	public void UpdateMap()
	{
		GameSystem gameSystem = GameSystem.Get ();
		m_mapNodePopupPanel.SetVisible (false);
		for (int i = 0; i < m_mapNodes.Count; i++)
		{
			MapNode node = m_mapNodes[i];
			MapNode prereq = node.m_prerequisiteLevel;
			// In the free and twitch demo modes, a node is shown only if it is in
			// m_freeDemoLevelList and its prerequisite is won. In other modes only the
			// prerequisite matters, and nodes without a prerequisite are always shown.
			if (gameSystem.m_runMode == RunMode.freeDemo || gameSystem.m_runMode == RunMode.twitchDemo) 
			{
				if (!gameSystem.m_freeDemoLevelList.Contains(node.m_levelData)) {
					// hide nodes not in our demo list
					node.SetVisible(false);
				}
				else if (prereq != null && PlayerProgress.GetVictoryLevelForLevel(prereq.m_levelData.m_id) == 0) {
					// hide nodes that haven't met prereqs
					node.SetVisible(false);
				}
				else {
					node.SetMapNodeImage();
					node.SetVisible(true);
				}
			}
			else if (prereq != null && PlayerProgress.GetVictoryLevelForLevel(prereq.m_levelData.m_id) == 0)
			{
				// hide nodes that haven't met prereqs
				node.SetVisible(false);
			}
			else
			{
				node.SetMapNodeImage();
				node.SetVisible(true);
			}
		}
	}
	
	public void SetSelectedNode(MapNode node)
	{
		m_selectedNode = node;
	}
	
	public void SettingsButtonClicked()
	{
		UISystem uiSystem = UISystem.Get();
		// Settings toggle only while the bug report panel is not visible.
		if (!uiSystem.m_bugReportPanel.GetVisibleInHierarchy()) {
			uiSystem.m_settingsPanel.ToggleVisible();
		}
	}
	
	public void AlmanacButtonClicked()
	{
		UISystem.Get().m_almanacPanel.ToggleVisible();
	}
	
	public void GameCenterButtonClicked()
	{
		Social.ShowAchievementsUI();
	}
	
	public void ChallengeLevelButtonClicked()
	{
		m_mapNodePopupPanel.SetVisible(false);
		m_challengeLevelPanel.SetVisible(true);
		m_tutorialPanel3.SetVisible(false);
		m_tutorialArrow3.SetVisible(false);
		PlayerProgress.SetHasSeenNewChallengeLevelsTutorial();
	}
	
	public void StartTutorial()
	{
		m_runningTutorial = true;
		
		m_tutorialPanel1.SetTutorialText("Tutorial/WorldMap1", false);
		m_tutorialPanel1.SetMaxWidth (500f);
		m_tutorialPanel1.SetVisible(true);
		
		m_tutorialArrow1.SetVisible(true);
	}
	
	/// <summary>
	/// Does nothing unless StartTutorial ran. The tutorial is marked seen here rather than at step
	/// 1, so leaving during step 1 repeats it on the next visit.
	/// </summary>
	public void TutorialStep2()
	{
		if (!m_runningTutorial) {
			return;
		}
		
		m_tutorialPanel1.SetVisible(false);
		m_tutorialArrow1.SetVisible(false);
		
		m_tutorialPanel2.SetTutorialText("Tutorial/WorldMap2", false);
		m_tutorialPanel2.SetMaxWidth (500f);
		m_tutorialPanel2.SetVisible(true);
		
		m_tutorialArrow2.SetVisible(true);
		
		PlayerProgress.SetHasSeenWorldMapTutorial();
		m_runningTutorial = false;
	}
	
	public void UpdateTotalHighScore()
	{
		// Returns without showing anything while the total query started in Start is pending or
		// has failed.
		if (LeaderboardCache.LevelIsWaitingOnQuery(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME) ||
		    LeaderboardCache.LevelHasQueryError(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME))
		{
			return;
		}
		
		LeaderboardDataProto data = LeaderboardCache.GetDataForLevel(LeaderboardCache.C_TOTAL_LEADERBOARD_NAME);
		// localPlayerRank indexes into scores, and -1 means the player has no entry. The "n0"
		// format adds group separators, so 1234567 becomes 1,234,567 in English cultures.
		if (data.localPlayerRank > -1)
		{
			int localPlayerScore = data.scores[data.localPlayerRank];
			if (localPlayerScore > 0)
			{
				m_totalHighScoreValueLabel.SetText(localPlayerScore.ToString("n0", GameStrings.m_cultureInfo));
				m_totalHighScoreLeaderboard.UpdateLeaderboard();
				m_totalHighScorePanel.SetVisible(true);
				
				GameSystem.Get().SocialReportTotalHighScore(localPlayerScore);
				Kartridge.SubmitStat(Kartridge.C_STAT_TOTAL_HIGH_SCORE, localPlayerScore);
			}
		}
	}
	
	/// <summary>
	/// Switches between the collapsed and expanded panel heights and updates the button text to
	/// match. The leaderboard is refreshed before it is shown.
	/// </summary>
	public void ToggleTotalHighScoreLeaderboardButtonClick()
	{
		if (m_totalHighScoreLeaderboard.GetVisibleInHierarchy())
		{
			m_toggleTotalScoreLeaderboardButton.SetText(GameStrings.String(m_showLeaderboardString));
			m_totalHighScoreLeaderboard.SetVisible(false);
			Vector2 size = m_totalHighScorePanel.GetSize();
			size.y = m_totalScoreNoLeaderboardHeight;
			m_totalHighScorePanel.SetSizeRaw(size);
		}
		else
		{
			m_toggleTotalScoreLeaderboardButton.SetText(GameStrings.String(m_hideLeaderboardString));
			m_totalHighScoreLeaderboard.UpdateLeaderboard();
			m_totalHighScoreLeaderboard.SetVisible(true);
			Vector2 size = m_totalHighScorePanel.GetSize();
			size.y = m_totalScoreWithLeaderboardHeight;
			m_totalHighScorePanel.SetSizeRaw(size);
		}
	}
}
