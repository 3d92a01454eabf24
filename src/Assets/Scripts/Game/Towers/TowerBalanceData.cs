/*
 * Holds five integer balance figures for a tower in a Unity-serializable class, and Copy builds a
 * new instance with the same values.
 */
using UnityEngine;

[System.Serializable]
public class TowerBalanceData
{
    public int normalDamage;
    public int abilityDamage;
    public int goldSpend;
    public int singleUpgradeCount;
    public int doubleUpgradeCount;

    /// <summary>
    /// Creates a copy of this object
    /// </summary>
    /// <returns></returns>
    public TowerBalanceData Copy()
    {
        // Every field is an int, so the copy shares no state with the original.
        return new TowerBalanceData
        {
            normalDamage = normalDamage,
            abilityDamage = abilityDamage,
            goldSpend = goldSpend,
            singleUpgradeCount = singleUpgradeCount,
            doubleUpgradeCount = doubleUpgradeCount
        };
    }
}
