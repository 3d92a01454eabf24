/*
 * Wraps an input field: font and size go to a separate Text component, while text and
 * interactability go to the InputField.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditBox : UIControl
{
    public Text m_textComponent;

    public InputField m_inputField;

    public void SetFont(Font font)
    {
        m_textComponent.font = font;
    }
    public Font GetFont()
    {
        return m_textComponent.font;
    }
    public void SetFontSize(int fontSize)
    {
        m_textComponent.fontSize = fontSize;
    }
    public int GetFontSize()
    {
        return m_textComponent.fontSize;
    }

    public void SetText(string text)
    {
        m_inputField.text = text;
    }
    public void SetText(int text)
    {
        m_inputField.text = text.ToString();
    }
    public void SetText(float text)
    {
        // ToString() uses the current culture, so 1.5 may show as 1,5.
        m_inputField.text = text.ToString();
    }
    public string GetText()
    {
        return m_inputField.text;
    }

	public void SetEnabled(bool enabled)
    {
		m_inputField.interactable = enabled;
	}
	
	public bool IsEnabled()
    {
		return m_inputField.interactable;
	}
}
