/*
 * Popup for an unlock. It fills the title, image, name and description from an UnlockData, and
 * adds ability text when the unlock has some. When the unlock has an almanac page, a button opens
 * the almanac on that tower. Continuing closes the popup and starts the current level's place-cake
 * hint timer.
 */
using UnityEngine;

public class NewThingUnlockedPanel : UIControl
{
    public string m_abilString;
    public UILabel m_panelTitleLabel;
    public UIButton m_unlockButton;
    public UIImage m_unlockImage;
    public UILabel m_unlockNameLabel;
    public UILabel m_unlockDescriptionLabel;
    public UILabel m_unlockAbilityDescriptionLabel;

    private TowerAlmanacData m_towerPage;

    public void ShowPanel(UnlockData unlock)
    {
        m_panelTitleLabel.SetTextFromGamestringPath(unlock.m_panelTitle);
        m_unlockImage.SetImage(unlock.m_image);
        m_unlockNameLabel.SetTextFromGamestringPath(unlock.m_name);
        m_unlockDescriptionLabel.SetTextFromGamestringPath(unlock.m_tooltip);

        if (unlock.m_abilityTooltip != string.Empty)
        {
            // The ability text is the m_abilString heading and the unlock's ability tooltip on
            // separate lines.
            string abilityTooltip = GameStrings.String(m_abilString) + "\n" + GameStrings.String(unlock.m_abilityTooltip);
            m_unlockAbilityDescriptionLabel.SetText(abilityTooltip);
        }
        else
        {
            m_unlockAbilityDescriptionLabel.SetText(string.Empty);
        }

        m_towerPage = unlock.m_almanacPage;
        // Uses Unity object truthiness, so a missing or destroyed page disables the almanac
        // button.
        if (m_towerPage)
        {
            m_unlockButton.SetEnabled(true);
        }
        else
        {
            m_unlockButton.SetEnabled(false);
        }

        SetVisible(true);
    }

    public void ContinueButtonClick()
    {
        SetVisible(false);
        Level.Get().StartPlaceCakeHintTimer();
    }

    public void UnlockButtonClick()
    {
        // Repeats the page check, so a click without a page does nothing.
        if (!m_towerPage)
        {
            return;
        }

        AlmanacPanel almanacPanel = UISystem.Get().m_almanacPanel;
        almanacPanel.SetVisible(true);
        almanacPanel.JumpToTower(m_towerPage.m_tower.m_structureUnit);
    }
}  
