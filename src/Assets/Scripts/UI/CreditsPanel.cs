/*
 * Credits screen with three views, exactly one of which is visible after each button click. The
 * game is paused while it is shown and unpaused on hide only if UISystem reports every pause panel
 * closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsPanel : UIControl
{
	public UIControl m_creditsExplorerPanel;
	public UIControl m_contributorPanel;
	public UIControl m_attributionsPanel;

	public UILabel m_contributorNameLabel;
	public UIImage m_contributorImage;
	public UILabel m_contributorBioLabel;
	public List<UIWebLinkLabelButton> m_webLinkButtons;

	public override void OnControlShow()
	{
		GameSystem.Get().SetPaused(true);
	}

	public override void OnControlHide()
	{
		if(UISystem.Get().AllPausePanelsClosed())
		{
			GameSystem.Get().SetPaused(false);
		}
	}

	public void ContributorButtonClick(CreditsPersonData data)
	{
		m_contributorNameLabel.SetText(data.personName);
		m_contributorImage.SetImage(data.image);

		m_contributorBioLabel.SetTextFromGamestringPath(data.bioString);

		for(int itL=0;itL<m_webLinkButtons.Count;itL++)
		{
			// For example, three buttons and two links whose second type is none leaves only the
			// first button visible.
			if(itL < data.webLinks.Count && data.webLinks[itL].type != WebLinkType.none)
			{
				m_webLinkButtons[itL].SetWebLink(data.webLinks[itL]);
				m_webLinkButtons[itL].SetVisible(true);
			}
			else
			{
				m_webLinkButtons[itL].SetVisible(false);
			}
		}

		// Switches to the contributor view after it has been filled.
		m_creditsExplorerPanel.SetVisible(false);
		m_contributorPanel.SetVisible(true);
		m_attributionsPanel.SetVisible(false);
	}

	public void AttributionsButtonClick()
	{
		m_creditsExplorerPanel.SetVisible(false);
		m_contributorPanel.SetVisible(false);
		m_attributionsPanel.SetVisible(true);
	}

	public void BackButtonClick()
	{
		m_creditsExplorerPanel.SetVisible(true);
		m_contributorPanel.SetVisible(false);
		m_attributionsPanel.SetVisible(false);
	}
}
