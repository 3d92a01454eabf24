// The start: the levels' endless mode values (their endless spawn data and the block master, src/Resources/SpawnData/Endless/)
// and the panels of endless mode, its score and the leaderboards, wired as the scenes' inspectors connect them.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public const string C_ENDLESS_SPAWN_DATA = "SpawnData/Endless/";
		public const string C_ENDLESS_BLOCK_MASTER = C_ENDLESS_SPAWN_DATA + "BlockMaster";
		const int c_endlessSeed = 20161;

		// A level's endless spawn data file is named after it; every level picks its blocks from the one block master.
		static void EndlessValues(Level level, string id)
		{
			level.m_endlessModeSpawnDataFile = UnityEngine.Resources.Load<TextAsset>(C_ENDLESS_SPAWN_DATA + id);
			level.m_endlessBlockMasterFile = UnityEngine.Resources.Load<TextAsset>(C_ENDLESS_BLOCK_MASTER);
			level.m_endlessSeed = c_endlessSeed;
		}

		// The master scene's score panel and endless mode over panel (its buttons call their ...Click methods through Wiring).
		static void WireEndless(UISystem ui)
		{
			ui.m_scorePanel.m_perSecString = "UI/ScorePanel/PerSecond";
			ui.m_scorePanel.m_multiplierString = "UI/ScorePanel/Multiplier";

			EndlessModeOverPanel over = ui.m_endlessModeOverPanel;
			over.m_replayScoreAttackDisabledTooltip = "UI/MapNodePopupPanel/ScoreAttackNoNetwork";
			over.m_playerNameEditBox.m_inputField.onEndEdit.AddListener(text => over.NameEntryEditEnd());
			Leaderboard(over.m_leaderboard);
		}

		// The world map's leaderboards: the level popup's, the challenge panel's and the total high score's.
		static void WireEndlessWorldMap(WorldMapPanel panel)
		{
			Leaderboard(panel.m_mapNodePopupPanel.m_leaderboard);
			Leaderboard(panel.m_totalHighScoreLeaderboard);
			panel.m_toggleTotalScoreLeaderboardButton.m_buttonComponent.onClick.AddListener(() => panel.ToggleTotalHighScoreLeaderboardButtonClick());

			// the challenge levels (once the last level is won): Level02 (the start has no other), with the popup's strings
			ChallengeLevelPanel challenge = panel.m_challengeLevelPanel;
			challenge.m_nodePopupPanel = panel.m_mapNodePopupPanel;
			challenge.m_levelList.m_challengeLevelPanel = challenge;
			// its rows are clones of a row prefab whose click calls its OnListItemClick (the one the panel's fill left in the scene goes)
			Object.Destroy(challenge.m_levelList.m_listButtonTemplate.gameObject);
			challenge.m_levelList.m_listButtonTemplate = PlayerLoop.BuildAsset(() =>
			{
				ChallengeLevelListButton row = Wiring.Fill(Wiring.Create<ChallengeLevelListButton>("ChallengeLevelListButton", null));
				row.gameObject.AddComponent<ListItemListener>();
				return row;
			});
			challenge.m_challengeLevels = new List<LevelData>();
			foreach (MapNode node in panel.m_strawberryLevels)
			{
				if (node.m_levelData.m_id == C_LEVEL02)
				{
					challenge.m_challengeLevels.Add(node.m_levelData);
				}
			}
			challenge.m_playResumeButton.m_buttonComponent.onClick.AddListener(() => challenge.PlayButtonClick());
			Leaderboard(challenge.m_leaderboard);
		}

		// a leaderboard's strings: the name of a player without one, its loading and error labels and its Retry button's label;
		// on the world map, where the game's strings are loaded, the labels read right at once (a board shows them before their Start)
		static void Leaderboard(UILeaderboard leaderboard)
		{
			leaderboard.m_leaderboardDefaultName = "UI/Leaderboard/DefaultName";
			leaderboard.m_loadingLabel.m_textComponent.text = "UI/Leaderboard/Loading";
			leaderboard.m_errorLabel.m_textComponent.text = "UI/Leaderboard/Error";
			leaderboard.m_retryButton.m_buttonLabel.m_textComponent.text = "UI/Leaderboard/Retry";
			if (GameStrings.Get() != null)
			{
				foreach (UILabel label in new[] { leaderboard.m_loadingLabel, leaderboard.m_errorLabel, leaderboard.m_retryButton.m_buttonLabel })
				{
					label.SetTextFromGamestringPath(label.GetText());
				}
			}
		}
	}
}
