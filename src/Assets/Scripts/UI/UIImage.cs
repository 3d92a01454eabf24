/*
 * Sets the sprite, and sets or reads the tint color, of the wrapped Unity Image component.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImage : UIControl
{
    public Image m_imageComponent;

    public void SetImage(Sprite image)
    {
        m_imageComponent.sprite = image;
    }

    public void SetColor(Color color)
    {
        m_imageComponent.color = color;
    }

    public Color GetColor()
    {
        return m_imageComponent.color;
    }
}
