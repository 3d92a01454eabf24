/*
 * Places a sprite at the centre of a grid cell and fades it between a base colour and a pulse
 * colour that differs only in alpha. SetColor must run before UpdateColor, because both colours
 * are set only there.
 */
using UnityEngine;

public class FootprintVisual : MonoBehaviour
{
    public SpriteRenderer m_spriteRenderer;
    public float m_pulseColorAlphaAdjustment;

    private Color m_baseColor;
    private Color m_pulseColor;

    public GridCoords m_gridPosition { get; private set; }

    public void UpdateColor(float t, bool forward)
    {
        if (forward)
            m_spriteRenderer.color = Color.Lerp(m_baseColor, m_pulseColor, t);
        else
            m_spriteRenderer.color = Color.Lerp(m_pulseColor, m_baseColor, t);
    }


    public void SetColor(Color color)
    {
        m_baseColor = color;
        m_pulseColor = color;
        m_pulseColor.a += m_pulseColorAlphaAdjustment;
        m_spriteRenderer.color = m_baseColor;
    }


    public void SetPosition(GridCoords pos)
    {
        // Adding 0.5 centres the sprite in its unit cell, so cell (2,3) lands at world position
        // (2.5,3.5).
        transform.position = new Vector3(pos.x + 0.5f, pos.y + 0.5f, 0.0f);
        m_gridPosition = pos;
    }
}
