/*
 * Tints an optional Text and an optional Image with one color. Reading prefers the text color,
 * then the image color, and returns Color.clear when neither is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingControl : MonoBehaviour
{
    public Text m_textComponent;
    public Image m_imageComponent;

    public void SetColor(Color color)
    {
        if (m_textComponent)
        {
            m_textComponent.color = color;
        }
        if (m_imageComponent)
        {
            m_imageComponent.color = color;
        }
    }

    public Color GetColor()
    {
        if (m_textComponent)
        {
            return m_textComponent.color;
        }
        else if (m_imageComponent)
        {
            return m_imageComponent.color;
        }
        else
        {
            return Color.clear;
        }
    }
}
