/*
 * Holds the results of one balance test under a name, as lists of damage totals, damage per unit
 * of cost, and hit counts.
 */
using System.Collections.Generic;

public class BalanceTestData
{
    // Test Name
    public string                   m_testName = string.Empty;

    // Damage
    public List<int>                m_normalDamage = new List<int>();
    public List<int>                m_abilDamage = new List<int>();
    public List<int>                m_totalDamage = new List<int>();
    /// <summary>
    /// Per-gold and per-worker figures are ratios, but they are stored as whole numbers.
    /// </summary>
    public List<int>                m_normalDamagePerGold = new List<int>();
    public List<int>                m_abilDamagePerGold = new List<int>();
    public List<int>                m_abilDamagePerCast = new List<int>();
    public List<int>                m_totalDamagePerGold = new List<int>();
    public List<int>                m_totalDamagePerWorkerSpent = new List<int>();

    // Targets Hit
    public List<int>                m_normalHits = new List<int>();
    public List<int>                m_abilHits = new List<int>();
    public List<int>                m_totalHits = new List<int>();
    /// <summary>
    /// A float list, unlike the others, because an average of targets per volley can be fractional.
    /// </summary>
    public List<float>              m_averageTargetsHitPerVolley = new List<float>();
}
