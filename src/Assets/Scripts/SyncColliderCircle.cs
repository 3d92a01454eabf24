/*
 * Fixed-point circle collider given by a radius; it draws a green wire sphere when selected.
 */
using UnityEngine;

public class SyncColliderCircle : SyncCollider
{
    public FixedPoint m_radius;

    private void OnDrawGizmosSelected()
    {
        Color c = Gizmos.color;
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, (float)m_radius);
        Gizmos.color = c;
    }
}
