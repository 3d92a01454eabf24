using System.Collections.Generic;
using UnityEngine;

//-------------------------------------
// Target Filtering
//-------------------------------------
public class TargetFilters
{
    /// <summary>
    /// Sort the list from the creep that is the furthest along its path to the creep that is the closest along the path.
    /// </summary>
    /// <param name="creeps"></param>
    /// <returns></returns>
    public static List<EnemyUnit> SortByFarthestAdvanced(List<EnemyUnit> creeps)
    {
        // Bubble sort, ascending by m_distanceToGoal, so the smallest remaining distance comes
        // first. It sorts the given list in place and returns that same list. The strict
        // comparison keeps creeps with equal distances in their original order.
        for (int i = creeps.Count - 1; i >= 0; i--)
        {
            for (int j = 1; j <= i; j++)
            {
                if (creeps[j].m_distanceToGoal < creeps[j - 1].m_distanceToGoal)
                {
                    EnemyUnit temp = creeps[j - 1];
                    creeps[j - 1] = creeps[j];
                    creeps[j] = temp;
                }
            }
        }

        return creeps;
    }

    /// <summary>
    /// Target the creep that is the farthest along its path.
    /// </summary>
    /// <param name="creeps"></param>
    /// <returns></returns>
    public static EnemyUnit TargetFarthestAdvanced(List<EnemyUnit> creeps)
    {
        EnemyUnit furthestCreep = null;
        // Starting at maxValue lets any real distance win. The strict comparison keeps the first
        // creep on ties. It returns null for an empty list, or when every distance equals
        // maxValue.
        FixedPoint shortestDistance = FixedPoint.maxValue;

        for (int i = 0; i < creeps.Count; ++i)
        {
            if (creeps[i].m_distanceToGoal < shortestDistance)
            {
                furthestCreep = creeps[i];
                shortestDistance = creeps[i].m_distanceToGoal;
            }
        }

        return furthestCreep;
    }

    /// <summary>
    /// Returns all creeps that will maximize the buff given - basically target creeps that don't have the buff, or the buff is closest to ending, so that you maximize the uptime of the buff on the creeps
    /// </summary>
    /// <param name="creeps"></param>
    /// <param name="buffID"></param>
    /// <returns></returns>
    public static List<EnemyUnit> TargetMaximizeBuffs(List<EnemyUnit> creeps, string buffID)
    {
        List<EnemyUnit> list = new List<EnemyUnit>();
        // int.MaxValue means nothing has been found yet, and 0 means an unbuffed creep was found.
        // Unbuffed creeps beat every buffed one. For example, durations 5, 3, 3 leave the two 3s,
        // and a later unbuffed creep replaces them.
        int lowestMatchingDuration = int.MaxValue;
        for (int i = 0; i < creeps.Count; i++)
        {
            EnemyBuff buff = creeps[i].GetEnemyBuff(buffID);
            if(buff)
            {
                // Once an unbuffed creep is in the list, buffed creeps can no longer win, so they
                // are skipped.
                if(lowestMatchingDuration == 0)
                {
                    continue;
                }
                else
                {
                    int durationRemaining = buff.DurationRemaining();
                    if(durationRemaining == lowestMatchingDuration)
                    {
                        list.Add(creeps[i]);
                    }
                    else if(durationRemaining < lowestMatchingDuration)
                    {
                        list.Clear();
                        list.Add(creeps[i]);
                        lowestMatchingDuration = durationRemaining;
                    }                    
                }
            }
            else
            {
                // Clear only on the first unbuffed creep; later unbuffed creeps accumulate as
                // ties.
                if(lowestMatchingDuration > 0)
                {
                    list.Clear();
                    lowestMatchingDuration = 0;
                }

                list.Add(creeps[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns all creeps with the highest HP out of the provided battrax
    /// </summary>
    /// <param name="creeps"></param>
    /// <returns></returns>
    public static List<EnemyUnit> TargetHighestHP(List<EnemyUnit> creeps)
    {
        List<EnemyUnit> list = new List<EnemyUnit>();
        // Starting at 0 means creeps with negative HP are never returned. If every creep has 0 HP,
        // all of them are returned.
        int highestHP = 0;
        for (int i = 0; i < creeps.Count; ++i)
        {
            int hp = creeps[i].m_currentHP;
            if (hp == highestHP)
            {
                list.Add(creeps[i]);
            }
            else if (hp > highestHP)
            {
                list.Clear();
                list.Add(creeps[i]);
                highestHP = hp;
            }
        }

        return list;
    }

    /// <summary>
    /// Force creeps carrying cake to be the creeps who are targeted if anyone in the provided list is carrying cake.
    /// </summary>
    /// <param name="creeps"></param>
    /// <returns></returns>
    public static List<EnemyUnit> PreferCreepsWithCake(List<EnemyUnit> creeps)
    {
        List<EnemyUnit> cakeCreeps = new List<EnemyUnit>();
        bool haveCakeCreep = false;

        for (int i = 0; i < creeps.Count; i++)
        {
            if (creeps[i].m_cakeChunks.Count > 0)
            {
                haveCakeCreep = true;
                cakeCreeps.Add(creeps[i]);
            }
        }

        // With no cake carriers this returns the caller's own list, not a copy. Otherwise it
        // returns a new list.
        if (haveCakeCreep)
        {
            return cakeCreeps;
        }
        else
        {
            return creeps;
        }
    }

    /// <summary>
    /// Returns only those creeps who the requestor can currently attack
    /// </summary>
    /// <param name="creeps"></param>
    /// <param name="hitsGround"></param>
    /// <param name="hitsFlying"></param>
    /// <returns></returns>
    public static List<EnemyUnit> CanHit(List<EnemyUnit> creeps, bool hitsGround, bool hitsFlying)
    {
        List<EnemyUnit> list = new List<EnemyUnit>();
        for (int i = 0; i < creeps.Count; ++i)
        {
            // A creep passes if the attacker can hit its layer. With both flags false, the result
            // is always empty.
            if ((hitsGround == true && creeps[i].m_isFlying == false) || (hitsFlying == true && creeps[i].m_isFlying == true))
            {
                list.Add(creeps[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns all creeps that are not currently invulnerable, presenting them as viable damage, upgrade/convert, and debuff targets
    /// </summary>
    /// <param name="creeps"></param>
    /// <returns></returns>
    public static List<EnemyUnit> NotInvulnerable(List<EnemyUnit> creeps)
    {
        List<EnemyUnit> list = new List<EnemyUnit>();
        for (int i = 0; i < creeps.Count; ++i)
        {
            if (creeps[i].m_invulnerable == false)
            {
                list.Add(creeps[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Removes all dead creeps from a target list, useful for non-damage/debuff effects which should not apply to dead creeps.
    /// </summary>
    /// <param name="creeps"></param>
    /// <returns></returns>
    public static List<EnemyUnit> AreAlive(List<EnemyUnit> creeps)
    {
        List<EnemyUnit> list = new List<EnemyUnit>();
        for (int i = 0; i < creeps.Count; ++i)
        {
            if (creeps[i].m_isAlive == true)
            {
                list.Add(creeps[i]);
            }
        }

        return list;
    }

    // Given a FVector2 position, return the StructureUnit which is the closest (that has a TowerComponent - aka, is an active tower). Returns null if there is no tower.    
    /// <summary>
    /// Given a FVector2 position, return the StructureUnit which is the closest (that has a TowerComponent - aka, is an active tower). Returns null if there is no tower.
    /// </summary>
    /// <param name="structures"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    public static StructureUnit ClosestTowerToPoint(List<StructureUnit> structures, FVector2 point)
    {
        StructureUnit closestTower = null;
        // Only structures with a tower component count. On equal distances the earliest in the
        // list is kept.
        FixedPoint distanceToBeat = FixedPoint.maxValue;
        for (int i = 0; i < structures.Count; ++i)
        {
            if(structures[i].m_towerComponent)
            {
                FixedPoint distance = FVector2.Distance(structures[i].GetPosition(), point);
                if(distance < distanceToBeat)
                {
                    closestTower = structures[i];
                    distanceToBeat = distance;
                }
            }
        }
        
        return closestTower;
    }

    /// <summary>
    /// Given a FVector2 position, return the StructureUnit which is the closest (that has a TowerComponent - aka, is an active tower) within the given range. Returns null if there is no tower.
    /// </summary>
    /// <param name="structures"></param>
    /// <param name="point"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    public static StructureUnit ClosestTowerToPoint(List<StructureUnit> structures, FVector2 point, FixedPoint range)
    {
        StructureUnit closestTower = null;
        FixedPoint distanceToBeat = FixedPoint.maxValue;
        for (int i = 0; i < structures.Count; ++i)
        {
            if (structures[i].m_towerComponent)
            {
                FixedPoint distance = FVector2.Distance(structures[i].GetPosition(), point);
                // The range check is inclusive; a tower exactly at range still qualifies.
                if (distance <= range && distance < distanceToBeat)
                {
                    closestTower = structures[i];
                    distanceToBeat = distance;
                }
            }
        }

        return closestTower;
    }

    /// <summary>
    /// Returns all towers that will maximize the buff given - basically target creeps that don't have the buff, or the buff is closest to ending, so that you maximize the uptime of the buff on the creeps
    /// </summary>
    /// <param name="structures"></param>
    /// <param name="buffID"></param>
    /// <returns></returns>
    public static List<StructureUnit> TargetMaximizeBuffs(List<StructureUnit> structures, string buffID)
    {
        List<StructureUnit> list = new List<StructureUnit>();
        // Same selection rules as the creep overload: unbuffed towers win over buffed ones, and
        // otherwise the shortest remaining duration wins, with ties kept.
        int lowestMatchingDuration = int.MaxValue;
        for (int i = 0; i < structures.Count; i++)
        {
            StructureBuff buff = structures[i].GetStructureBuff(buffID);
            if (buff)
            {
                if (lowestMatchingDuration == 0)
                {
                    continue;
                }
                else
                {
                    int durationRemaining = buff.DurationRemaining();
                    if (durationRemaining == lowestMatchingDuration)
                    {
                        list.Add(structures[i]);
                    }
                    else if (durationRemaining < lowestMatchingDuration)
                    {
                        list.Clear();
                        list.Add(structures[i]);
                        lowestMatchingDuration = durationRemaining;
                    }
                }
            }
            else
            {
                if (lowestMatchingDuration > 0)
                {
                    list.Clear();
                    lowestMatchingDuration = 0;
                }

                list.Add(structures[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Given a buff, removes special towers from list if they aleady have marker from the same caster
    /// </summary>
    /// <param name="structures"></param>
    /// <param name="buff"></param>
    /// <param name="caster"></param>
    /// <returns></returns>
    public static List<StructureUnit> NoMarkerFromSameCaster(List<StructureUnit> structures, Buff buff, Unit caster)
    {
        // Builds a new list; the input list is left unchanged.
        List<StructureUnit> tempList = new List<StructureUnit>();
        for (int i = 0; i < structures.Count; i++)
        {
            if (!Buff.HasProjectileMarkerFromSameCaster(structures[i], caster, buff))
            {
                tempList.Add(structures[i]);
            }
        }

        return tempList;
    }

    /// <summary>
    /// Given a buff, removes special towers from list if they aleady have marker
    /// </summary>
    /// <param name="structures"></param>
    /// <param name="buff"></param>
    /// <returns></returns>
    public static List<StructureUnit> NoMarker(List<StructureUnit> structures, Buff buff)
    {
        // Builds a new list; the input list is left unchanged.
        List<StructureUnit> tempList = new List<StructureUnit>();
        for (int i = 0; i < structures.Count; i++)
        {
            if (!Buff.HasProjectileMarker(structures[i], buff))
            {
                tempList.Add(structures[i]);
            }
        }

        return tempList;
    }
}
