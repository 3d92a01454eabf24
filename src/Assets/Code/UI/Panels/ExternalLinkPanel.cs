/*
 * Confirmation popup that shows a link and opens it with Application.OpenURL only when OK is
 * pressed. PopUpExternalLinkPanel stores the link until then.
 */
using UnityEngine;

public class ExternalLinkPanel : UIControl
{
    public UILabel m_linkLabel;

    private string m_link;

    public void PopUpExternalLinkPanel(string link)
    {
        m_link = link;
        m_linkLabel.SetText(link);
        SetVisible(true);
    }

    public void OkButtonClick()
    {
        Application.OpenURL(m_link);
        SetVisible(false);
    }
}
