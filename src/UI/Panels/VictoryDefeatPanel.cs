/*
 * Shows the end-of-level result screen and sends its button clicks to the game system.
 * ShowVictoryDefeatPanel picks which of the continue, restart, world map and endless buttons to
 * show from the result, the run mode and whether the level is a tutorial. It also sets the
 * matching animator state, plays the stinger, and shows the cake sprite with an optional
 * m_cakeBandaidImage overlay. Each click handler forwards to a single GameSystem call.
 * DisableScoreAttackButton greys out the endless button until the next ShowVictoryDefeatPanel call
 * enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class VictoryDefeatPanel : UIControl
{
	/// <summary>
	/// These four strings are gamestring paths, not display text; they are resolved by
	/// SetTextFromGamestringPath and SetTooltipTextFromGamestringPath.
	/// </summary>
	public string m_victoryString = string.Empty;
	public string m_defeatString = string.Empty;
	public string m_endlessEnabledTooltip = string.Empty;
	public string m_endlessDisabledTooltip = string.Empty;
	public AudioData m_victoryStinger = null;
	public AudioData m_defeatStinger = null;
	public UIImage m_cakeImage = null;
	public UIImage m_cakeBandaidImage = null;
	public UILabel m_victoryDefeatLabel = null;
	public UIButton m_continueButton = null;
	public UIButton m_restartLevelButton = null;
	public UIButton m_playEndlessButton = null;
	public UIButton m_worldMapButton = null;
	/// <summary>
	/// ShowVictoryDefeatPanel hides both demo buttons first. Only a defeat in eventDemo mode shows
	/// m_demoRestartLevelButton, and m_demoContinueButton is never shown by this class.
	/// </summary>
	public UIButton m_demoContinueButton = null;
	public UIButton m_demoRestartLevelButton = null;
	
	public  void ShowVictoryDefeatPanel(bool victory)
	{
		GameSystem gameSystem = GameSystem.Get ();
		
		// Make sure the tutorial panel is hidden
		UISystem.Get().m_tutorialPanel.SetVisible(false);
		
		// Always re-enable the score attack button. It might have been disabled in a previous play
		// session.
		m_playEndlessButton.SetEnabled(true);
		// Pairs with DisableScoreAttackButton, which swaps in the disabled tooltip.
		m_playEndlessButton.SetTooltipTextFromGamestringPath(m_endlessEnabledTooltip);
		
		SetVisible(true);
		
		m_demoContinueButton.SetVisible(false);
		m_demoRestartLevelButton.SetVisible(false);
		
		if (victory)
		{
			// Tutorial levels and stage demos offer only continue, with no world map or endless
			// option.
			if (Level.Get ().m_tutorialLevel || gameSystem.m_runMode == RunMode.stageDemo) 
			{
				m_continueButton.SetVisible(true);
				m_worldMapButton.SetVisible(false);
				m_playEndlessButton.SetVisible(false);
			}
			else if (gameSystem.m_runMode == RunMode.eventDemo) {
				m_worldMapButton.SetVisible (false);
				// The last id in m_demoLevels marks the final demo level; beating it offers
				// endless instead of continue. This indexing assumes m_demoLevels is non-empty in
				// eventDemo mode.
				if (gameSystem.m_demoLevels[gameSystem.m_demoLevels.Count - 1] == gameSystem.m_activeLevelID) {
					m_continueButton.SetVisible (false);
					m_playEndlessButton.SetVisible (true);
				}
				else {
					m_continueButton.SetVisible(true);
					m_playEndlessButton.SetVisible(false);
				}
			}
			else
			{
				m_continueButton.SetVisible(false);
				m_worldMapButton.SetVisible(true);
				m_playEndlessButton.SetVisible (true);
			}
			
			// Restart is hidden on every victory; only the defeat branch shows a restart button.
			m_restartLevelButton.SetVisible(false);
			AnimationSystem.SetState(m_animator, AnimStates.victory);
			AudioEngine.Play(m_victoryStinger);
		}
		else 
		{
			m_continueButton.SetVisible(false);
			m_playEndlessButton.SetVisible (false);
			
			// On defeat in eventDemo mode, the demo restart button replaces both the normal
			// restart and the world map buttons.
			if (gameSystem.m_runMode == RunMode.eventDemo) 
			{
				m_demoRestartLevelButton.SetVisible(true);
				m_worldMapButton.SetVisible(false);
			}
			else 
			{
				m_restartLevelButton.SetVisible(true);
				m_worldMapButton.SetVisible(true);
			}
			AnimationSystem.SetState(m_animator, AnimStates.defeat);
			AudioEngine.Play(m_defeatStinger);
		}
		
		StructureUnit cakeUnit = UnitSystem.Get().m_cakeUnit;
		// The image copies whatever sprite the cake's renderer shows at this moment.
		m_cakeImage.SetImage(cakeUnit.m_spriteRenderer.sprite);
		m_cakeImage.SetVisible(true);
		
		// The overlay is shown only when the cake is at full HP and m_victoryLevel is below
		// C_MAX_VIC_LEVEL. For example, 10 of 10 HP with the level under the cap shows it, while
		// any lost HP hides it.
		if (cakeUnit.m_currentHP == cakeUnit.m_maxHP && gameSystem.m_victoryLevel < GameConstants.C_MAX_VIC_LEVEL) {
			m_cakeBandaidImage.SetVisible(true);
		}
		else {
			m_cakeBandaidImage.SetVisible(false);
		}

		if (victory) {
			m_victoryDefeatLabel.SetTextFromGamestringPath(m_victoryString);
		}
		else {
			m_victoryDefeatLabel.SetTextFromGamestringPath(m_defeatString);
		}
	}
	
	public void ContinueButtonClick()
	{
		GameSystem gameSystem = GameSystem.Get ();
		gameSystem.NextLevel();
	}
	
	public void ResetButtonClick()
	{
		GameSystem gameSystem = GameSystem.Get ();
		gameSystem.ResetLevel();
	}
	
	public void WorldMapButtonClick()
	{
		GameSystem gameSystem = GameSystem.Get ();
		// Returns to the world map by its level id; the four flags are interpreted by LoadLevel.
		gameSystem.LoadLevel(gameSystem.m_worldMapLevel.m_id, false, true, false, false);
	}
	
	public void PlayEndlessButtonClick()
	{
		
		GameSystem gameSystem = GameSystem.Get ();
		// When m_playSessionDataID is -1 the click does nothing, so StartEndlessChallenge only
		// runs with a session id set.
		if (gameSystem.m_playSessionDataID == -1) {
			return;
		}
		
		gameSystem.StartEndlessChallenge();
	}
	
	public void DisableScoreAttackButton()
	{
		// The disabled state lasts until ShowVictoryDefeatPanel runs again.
		m_playEndlessButton.SetEnabled(false);
		m_playEndlessButton.SetTooltipTextFromGamestringPath(m_endlessDisabledTooltip);
	}
}
