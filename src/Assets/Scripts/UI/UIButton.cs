/*
 * Wraps a Unity button with an optional label and image. The label and image setters do nothing
 * when that component is unassigned, and the getters then return null or 0. SetEnabled and
 * IsEnabled use the button component directly. Pressing plays the shared click sound and then runs
 * the base input handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButton : UIControl
{
    public Button m_buttonComponent;
    public UILabel m_buttonLabel;
    public Image m_imageComponent;
    public bool m_playSoundOnClick = true;

    public override void MouseDown()
    {
		// The sound uses the same m_acceptsClicks gate as the base MouseDown but does not check
		// visibility in the hierarchy, so it can play where the base call sets no input control.
		if (m_acceptsClicks && m_playSoundOnClick)
		{
			AudioEngine.Play( UISystem.Get().m_buttonClickSound );
		}
        base.MouseDown();
    }

    public void SetFont(Font font)
    {
        if (!m_buttonLabel)
        {
            return;
        }
        m_buttonLabel.SetFont(font);
    }
    public Font GetFont()
    {
        if (!m_buttonLabel)
        {
            return null;
        }
        return m_buttonLabel.GetFont();
    }
    public void SetFontSize(int fontSize)
    {
        if (!m_buttonLabel)
        {
            return;
        }
        m_buttonLabel.SetFontSize(fontSize);
    }
    public int GetFontSize()
    {
        if (!m_buttonLabel)
        {
            return 0;
        }
        return m_buttonLabel.GetFontSize();
    }
    public void SetText(string text)
    {
        if (!m_buttonLabel)
        {
            return;
        }
        m_buttonLabel.SetText(text);
    }
    public void SetText(int text)
    {
        if (!m_buttonLabel)
        {
            return;
        }
        m_buttonLabel.SetText(text);
    }
    public string GetText()
    {
        if (!m_buttonLabel)
        {
            return null;
        }
        return m_buttonLabel.GetText();
    }

    public void SetImage(Sprite image)
    {
        if (!m_imageComponent)
        {
            return;
        }
        m_imageComponent.sprite = image;
    }

    public void SetEnabled(bool enabled)
    {
        m_buttonComponent.interactable = enabled;
    }

    public bool IsEnabled()
    {
        return m_buttonComponent.interactable;
    }
}
