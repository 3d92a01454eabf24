/*
 * A text label that can stay bound to a game-strings path. m_stringLink holds the path while the
 * text came from a lookup, and every raw SetText overload clears it. LanguageChanged switches the
 * font for the new language and, when a path is held, looks it up again, so only looked-up text
 * follows the language.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class UILabel : UIControl
{
    public Text m_textComponent;

    private string m_stringLink = "";

    protected override void Start()
    {
        base.Start();
        // This runs after base.Start, so the tooltip and visibility are already applied.
        if (GameStrings.UseUnicodeFont())
        {
            SetFont(UISystem.Get().m_unicodeFont);
        }

        // The authored text is tried as a path. A non-empty lookup replaces it and keeps the path;
        // otherwise the text stays as a literal.
        string rawText = GetText();
        string gamestringsText = GameStrings.String(rawText);
        if (gamestringsText != "")
        {
            SetText(gamestringsText);
            m_stringLink = rawText;
        }
    }

    public override void LanguageChanged()
    {
        base.LanguageChanged();

        //go use unicode font if the current language is using the unicode demo strings.
        if (GameStrings.UseUnicodeFont())
        {
            SetFont(UISystem.Get().m_unicodeFont);
        }
        else
        {
            SetFont(UISystem.Get().m_normalFont);
        }

        //if this label was set with strings lookup from gamestrings, use that again with the new language
        if (m_stringLink != "")
        {
            SetTextFromGamestringPath(m_stringLink);
        }
    }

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

    public void SetTextFromGamestringPath(string path)
    {
        m_stringLink = path;
        m_textComponent.text = GameStrings.String(path);
    }

    public void SetText(string text)
    {
        // Clearing the link stops LanguageChanged from overwriting this literal text.
        m_stringLink = "";
        m_textComponent.text = text;
    }
    public void SetText(int text)
    {
        m_stringLink = "";
        m_textComponent.text = text.ToString();
    }
    public void SetText(int text, string format, IFormatProvider provider)
    {
        m_stringLink = "";
        // The format and provider are passed to Int32.ToString, so "N0" with a comma-grouping
        // culture shows 5000 as 5,000.
        m_textComponent.text = text.ToString(format, provider);
    }
    public void SetText(float text)
    {
        m_stringLink = "";
        m_textComponent.text = text.ToString();
    }
    public void SetText(float text, string format, IFormatProvider provider)
    {
        m_stringLink = "";
        m_textComponent.text = text.ToString(format, provider);
    }
    public string GetText()
    {
        return m_textComponent.text;
    }

    public void SetColor(Color color)
    {
        m_textComponent.color = color;
    }

    public Color GetColor()
    {
        return m_textComponent.color;
    }
}
