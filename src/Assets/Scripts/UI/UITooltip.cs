/*
 * Thin tooltip wrapper: visibility toggles the whole GameObject, text goes to a UI Text, and
 * placement sets the rect's anchoredPosition.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITooltip : UnityEngine.MonoBehaviour
{
    public UnityEngine.RectTransform m_rect;

    public UnityEngine.UI.Text m_textComponent;

    public void SetVisible(bool visible)
    {
        this.gameObject.SetActive(visible);
    }

    public void SetText(string text)
    {
        this.m_textComponent.text = text;
    }

    public void SetAnchoredPosition(Vector2 position)
    {
        this.m_rect.anchoredPosition = position;
    }
}
