/*
 * Base type of the box and circle colliders; it adds no members.
 */
using UnityEngine;

public class SyncCollider : MonoBehaviour
{
}
