/*
 * End-of-demo panel that asks for an email address and appends the entered text as one line to a
 * file under Application.persistentDataPath. Showing the panel returns it to the entry state, with
 * OK disabled until text is typed. The score attack button appears only when
 * m_showScoreAttackButton is set and GameSystem's victory level is above zero.
 */
using System.IO;
using UnityEngine;

public class DemoCompletePanel : UIControl
{
    public bool m_showScoreAttackButton;
    public string m_initialMessage;
    public string m_postEntryMessage;
    public UILabel m_messageLabel;
    public UIButton m_okButton;
    public UIEditBox m_emailEditBox;
    public UIButton m_scoreAttackButton;

    public override void OnControlShow()
    {
        base.OnControlShow();

        m_messageLabel.SetTextFromGamestringPath(m_initialMessage);
        m_emailEditBox.SetText(string.Empty);
        m_emailEditBox.SetVisible(true);
        m_okButton.SetEnabled(false);
        m_okButton.SetVisible(true);

        if (m_showScoreAttackButton && GameSystem.Get().m_victoryLevel > 0)
        {
            m_scoreAttackButton.SetVisible(true);
        }
        else
        {
            m_scoreAttackButton.SetVisible(false);
        }
    }

    public void EmailEntryTextChanged()
    {
        // OK is enabled only while the box holds text, and EmailEntryEditEnd also checks this, so
        // an empty line is not appended.
        if (m_emailEditBox.GetText() != string.Empty)
        {
            m_okButton.SetEnabled(true);
        }
        else
        {
            m_okButton.SetEnabled(false);
        }
    }

    public void EmailEntryEditEnd()
    {
        // Submits only when Return or keypad Enter went down this frame and OK is enabled.
        if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && m_okButton.IsEnabled())
        {
            OKButtonClick();
        }
    }

    public void ResetButtonClick()
    {
        GameSystem.Get().ResetDemo();
    }

    public void ScoreAttackButtonClick()
    {
        SetVisible(false);
        GameSystem.Get().StartEndlessChallenge();
    }

    public void OKButtonClick()
    {
        m_messageLabel.SetTextFromGamestringPath(m_postEntryMessage);
        m_emailEditBox.SetVisible(false);
        m_okButton.SetVisible(false);

        // The second argument true opens the file in append mode, so each submission adds a line
        // rather than replacing the file.
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + GameConstants.C_EMAILS_GATHERED_FILE, true);
        writer.WriteLine(m_emailEditBox.GetText());
        writer.Close();
    }
}
