/*
 * Records per-run gameplay statistics (ability use per night, resource totals, upgrade picks, worm
 * kills, failures and frame timing) in serializable classes and maps them onto their proto
 * counterparts. Each record class has Copy, which builds a fresh instance field by field, and
 * ConvertToProto, which copies the same fields into the matching proto type. DataCollection
 * applies both operations to whole lists, element by element. Separately, its static members keep
 * one shared DataCollectionProto. Reset or Set must run before UpdatePerfData or
 * WormKillDataForNight, because those methods read and write that shared object directly and would
 * otherwise dereference null.
 */
using System;
using System.Collections.Generic;
using ProtoClasses;

[Serializable]
public class AbilityUsageData
{
    public int night;
    public int strawberryFired;
    public int frostingFired;
    public int watermelonFired;
    public int cleaverFired;
    public int carrotFired;
    public int rollingPinFired;

    /// <summary>
    /// Every field is a value type, so the copy shares nothing with the source.
    /// </summary>
    public AbilityUsageData Copy()
    {
        AbilityUsageData abilityUsageData = new AbilityUsageData();
        abilityUsageData.night = night;
        abilityUsageData.strawberryFired = strawberryFired;
        abilityUsageData.frostingFired = frostingFired;
        abilityUsageData.watermelonFired = watermelonFired;
        abilityUsageData.cleaverFired = cleaverFired;
        abilityUsageData.carrotFired = carrotFired;
        abilityUsageData.rollingPinFired = rollingPinFired;
        return abilityUsageData;
    }

    /// <summary>
    /// Copy and ConvertToProto list the same seven fields, so a field added to the class must be
    /// added to both.
    /// </summary>
    public AbilityUsageDataProto ConvertToProto()
    {
        return new AbilityUsageDataProto
        {
            night = night,
            strawberryFired = strawberryFired,
            frostingFired = frostingFired,
            watermelonFired = watermelonFired,
            cleaverFired = cleaverFired,
            carrotFired = carrotFired,
            rollingPinFired = rollingPinFired
        };
    }
}

[Serializable]
public class ResourceUsageData
{
    public int wallCount;
    public int strawberryCount;
    public int frostingCount;
    public int watermelonCount;
    public int cleaverCount;
    public int carrotCount;
    public int rollingPinCount;
    public int harvestCount;
    public int upgradeCount;
    public int unusedEggs;
    public int unusedWheat;
    public int unusedSpice;

    /// <summary>
    /// Copies all twelve counters, so later changes to either instance do not reach the other.
    /// </summary>
    public ResourceUsageData Copy()
    {
        ResourceUsageData resourceUsageData = new ResourceUsageData();
        resourceUsageData.wallCount = wallCount;
        resourceUsageData.strawberryCount = strawberryCount;
        resourceUsageData.frostingCount = frostingCount;
        resourceUsageData.watermelonCount = watermelonCount;
        resourceUsageData.cleaverCount = cleaverCount;
        resourceUsageData.carrotCount = carrotCount;
        resourceUsageData.rollingPinCount = rollingPinCount;
        resourceUsageData.harvestCount = harvestCount;
        resourceUsageData.upgradeCount = upgradeCount;
        resourceUsageData.unusedEggs = unusedEggs;
        resourceUsageData.unusedWheat = unusedWheat;
        resourceUsageData.unusedSpice = unusedSpice;
        return resourceUsageData;
    }

    public ResourceUsageDataProto ConvertToProto()
    {
        return new ResourceUsageDataProto
        {
            wallCount = wallCount,
            strawberryCount = strawberryCount,
            frostingCount = frostingCount,
            watermelonCount = watermelonCount,
            cleaverCount = cleaverCount,
            carrotCount = carrotCount,
            rollingPinCount = rollingPinCount,
            harvestCount = harvestCount,
            upgradeCount = upgradeCount,
            unusedEggs = unusedEggs,
            unusedWheat = unusedWheat,
            unusedSpice = unusedSpice
        };
    }
}

[Serializable]
public class UpgradePickData
{
    public int day;
    public string upgradeName = string.Empty;

    /// <summary>
    /// The copy shares the upgradeName string reference. Strings are immutable, so assigning a new
    /// name on one copy leaves the other unchanged.
    /// </summary>
    public UpgradePickData Copy()
    {
        UpgradePickData upgradePickData = new UpgradePickData();
        upgradePickData.day = day;
        upgradePickData.upgradeName = upgradeName;
        return upgradePickData;
    }

    public UpgradePickDataProto ConvertToProto()
    {
        return new UpgradePickDataProto
        {
            day = day,
            upgradeName = upgradeName
        };
    }
}

[Serializable]
public class WormKillData
{
    public int night;
    public int killed;

    public WormKillData Copy()
    {
        WormKillData wormKillData = new WormKillData();
        wormKillData.night = night;
        wormKillData.killed = killed;
        return wormKillData;
    }

    public WormKillDataProto ConvertToProto()
    {
        return new WormKillDataProto
        {
            night = night,
            killed = killed
        };
    }
}

[Serializable]
public class FailureData
{
    public int night;
    public int victoryLevel;
    /// <summary>
    /// Starts as an empty string rather than null, so a fresh record carries a non-null creep into
    /// Copy and ConvertToProto.
    /// </summary>
    public string creep = string.Empty;
    public int creepHP;

    public FailureData Copy()
    {
        FailureData failureData = new FailureData();
        failureData.night = night;
        failureData.victoryLevel = victoryLevel;
        failureData.creep = creep;
        failureData.creepHP = creepHP;
        return failureData;
    }

    public FailureDataProto ConvertToProto()
    {
        return new FailureDataProto
        {
            night = night,
            victoryLevel = victoryLevel,
            creep = creep,
            creepHP = creepHP
        };
    }
}

[Serializable]
public class PerfData
{
    public int night;
    public int frameCount;
    /// <summary>
    /// Mirrors PerfDataProto.avgDeltaTimeMS, which UpdatePerfData keeps as a running mean, in
    /// milliseconds, over frameCount frames.
    /// </summary>
    public double avgDeltaTimeMS;

    public PerfData Copy()
    {
        PerfData perfData = new PerfData();
        perfData.night = night;
        perfData.frameCount = frameCount;
        perfData.avgDeltaTimeMS = avgDeltaTimeMS;
        return perfData;
    }

    public PerfDataProto ConvertToProto()
    {
        return new PerfDataProto
        {
            night = night,
            frameCount = frameCount,
            avgDeltaTimeMS = avgDeltaTimeMS
        };
    }
}

[Serializable]
public class DataCollection
{
    /// <summary>
    /// This holds a proto, not a DataCollection, and every static method below works on it. It
    /// stays null until Reset or Set runs.
    /// </summary>
    private static DataCollectionProto m_instance;

    public List<AbilityUsageData> abilityUsageData = new List<AbilityUsageData>();
    /// <summary>
    /// A single totals record, unlike the per-entry lists around it.
    /// </summary>
    public ResourceUsageData resourceUsageData = new ResourceUsageData();
    public List<UpgradePickData> upgradePickData = new List<UpgradePickData>();
    public List<WormKillData> wormKillData = new List<WormKillData>();
    public List<FailureData> failureData = new List<FailureData>();
    public List<PerfData> perfData = new List<PerfData>();

    public static DataCollectionProto Get()
    {
        return m_instance;
    }

    /// <summary>
    /// Deep copy: the new lists hold copies of each element, so adding to or editing the copy
    /// leaves this instance untouched. Empty lists stay empty.
    /// </summary>
    public DataCollection Copy()
    {
        DataCollection dataCollection = new DataCollection();
        for (int i = 0; i < abilityUsageData.Count; ++i)
        {
            dataCollection.abilityUsageData.Add(abilityUsageData[i].Copy());
        }

        dataCollection.resourceUsageData = resourceUsageData.Copy();
        for (int j = 0; j < upgradePickData.Count; ++j)
        {
            dataCollection.upgradePickData.Add(upgradePickData[j].Copy());
        }

        for (int k = 0; k < wormKillData.Count; ++k)
        {
            dataCollection.wormKillData.Add(wormKillData[k].Copy());
        }

        for (int l = 0; l < failureData.Count; ++l)
        {
            dataCollection.failureData.Add(failureData[l].Copy());
        }

        for (int m = 0; m < perfData.Count; ++m)
        {
            dataCollection.perfData.Add(perfData[m].Copy());
        }

        return dataCollection;
    }

    /// <summary>
    /// Builds a new proto but does not store it in m_instance; pass the result to Set to make it
    /// the shared one.
    /// </summary>
    public DataCollectionProto ConvertToProto()
    {
        DataCollectionProto dataCollectionProto = new DataCollectionProto();
        for (int i = 0; i < abilityUsageData.Count; ++i)
        {
            dataCollectionProto.abilityUsageData.Add(abilityUsageData[i].ConvertToProto());
        }

        dataCollectionProto.resourceUsageData = resourceUsageData.ConvertToProto();
        for (int j = 0; j < upgradePickData.Count; ++j)
        {
            dataCollectionProto.upgradePickData.Add(upgradePickData[j].ConvertToProto());
        }

        for (int k = 0; k < wormKillData.Count; ++k)
        {
            dataCollectionProto.wormKillData.Add(wormKillData[k].ConvertToProto());
        }

        for (int l = 0; l < failureData.Count; ++l)
        {
            dataCollectionProto.failureData.Add(failureData[l].ConvertToProto());
        }

        for (int m = 0; m < perfData.Count; ++m)
        {
            dataCollectionProto.perfData.Add(perfData[m].ConvertToProto());
        }

        return dataCollectionProto;
    }

    /// <summary>
    /// Stores dc by reference, so later UpdatePerfData calls change dc itself.
    /// </summary>
    public static void Set(DataCollectionProto dc)
    {
        m_instance = dc;
    }

    /// <summary>
    /// Example: numDays 3 creates nights 1 to 4, giving four entries each in abilityUsageData and
    /// perfData. The entry for night n sits at index n - 1, which UpdatePerfData relies on. Only
    /// these two lists are filled here.
    /// </summary>
    public static void Reset(int numDays)
    {
        m_instance = new DataCollectionProto();
        for (int i = 1; i <= numDays + 1; ++i)
        {
            AbilityUsageDataProto abilityUsageDataProto = new AbilityUsageDataProto();
            abilityUsageDataProto.night = i;
            m_instance.abilityUsageData.Add(abilityUsageDataProto);
            PerfDataProto perfDataProto = new PerfDataProto();
            perfDataProto.night = i;
            m_instance.perfData.Add(perfDataProto);
        }
    }

    public static void UpdatePerfData(int night, float deltaTime)
    {
        // Relies on Reset's layout. The night must be between 1 and numDays + 1, or the list
        // indexer throws.
        int index = night - 1;
        PerfDataProto perfDataProto = m_instance.perfData[index];
        // The multiplication is done in float and then widened to double.
        double deltaTimeMS = deltaTime * 1000f;
        // Incremental mean: new average = n/(n+1) * old + dt/(n+1). Example: after one 16 ms frame
        // the average is 16. A 20 ms frame then gives 1/2 * 16 = 8, plus 20/2 = 10, for 18, the
        // mean of both frames.
        double avgDeltaTimeMS = perfDataProto.frameCount / (double)(perfDataProto.frameCount + 1) * perfDataProto.avgDeltaTimeMS;
        ++perfDataProto.frameCount;
        avgDeltaTimeMS += deltaTimeMS / perfDataProto.frameCount;
        perfDataProto.avgDeltaTimeMS = avgDeltaTimeMS;
    }

    /// <summary>
    /// Linear scan that returns the first record whose night matches, or null. Reset adds no worm
    /// kill records, so this returns null until some are added.
    /// </summary>
    public static WormKillDataProto WormKillDataForNight(int night)
    {
        for (int i = 0; i < m_instance.wormKillData.Count; ++i)
        {
            if (m_instance.wormKillData[i].night == night)
            {
                return m_instance.wormKillData[i];
            }
        }

        return null;
    }
}
