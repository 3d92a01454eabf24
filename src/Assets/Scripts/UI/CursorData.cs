using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CursorData
{
    public CursorTypes m_type;
    public Texture2D m_texture;//Non-animated(First frame if animated)
    public Vector2 m_hotspot;//UL origin x,y offset in pixels(Farthest out point of the cursor)
}
