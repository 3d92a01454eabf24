/*
 * Finds the nearest Unit on this object or its parents; pooled units leave the
 * waiting-to-deactivate list and are deactivated, and other units have their GameObject destroyed.
 */
using UnityEngine;

public class DestroyOnAnimCallback : MonoBehaviour
{
    public void DestroyUnit()
    {
        Unit unitToDestroy = GetComponentInParent<Unit>();
        if (!unitToDestroy)
        {
            return;
        }

        if (unitToDestroy.m_poolUnit)
        {
            UnitSystem.Get().RemoveUnitFromWaitingToDeactivateList(unitToDestroy);
            unitToDestroy.Deactivate();
        }
        else
        {
            Destroy(unitToDestroy.gameObject);
        }
    }
}
