/*
 * Fixed-point box collider given by offset and size; it draws a green wire box when selected.
 */
using UnityEngine;

public class SyncColliderBox : SyncCollider
{
    public FVector2 m_offset;
    public FVector2 m_size;

    private void OnDrawGizmosSelected()
    {
        Color c = Gizmos.color;
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position + (Vector3)m_offset, new Vector3((float)m_size.x, (float)m_size.y, 1.0f));
        Gizmos.color = c;
    }

    /// <summary>
    /// Bounds are relative to the offset only, without the transform position. Example: offset
    /// (1,0) and size (2,4) give min (0,-2) and max (2,2).
    /// </summary>
    public FVector2 Min()
    {
        return new FVector2(m_offset.x - m_size.x / (FixedPoint)2, m_offset.y - m_size.y / (FixedPoint)2);
    }

    public FVector2 Max()
    {
        return new FVector2(m_offset.x + m_size.x / (FixedPoint)2, m_offset.y + m_size.y / (FixedPoint)2);
    }
}
