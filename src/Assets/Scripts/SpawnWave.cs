/*
 * Holds serializable spawn data: a wave with its count, loop delays and swarm pattern name, and a
 * night as a list of waves, each with a Copy that returns new objects.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SpawnWave
{
    public int m_count;
    public int m_spawnDelayLoops;
    public int m_waveDelayLoops;
    public string m_swarmPattern = string.Empty;

    public SpawnWave Copy()
    {
        return new SpawnWave {
            m_count = m_count, 
            m_spawnDelayLoops = m_spawnDelayLoops, 
            m_waveDelayLoops = m_waveDelayLoops,
            m_swarmPattern = m_swarmPattern
        };
    }
}

[Serializable]
public class SpawnNight
{
    public List<SpawnWave> m_waves;

    public SpawnNight()
    {
        m_waves = new List<SpawnWave>();
    }

    public SpawnNight Copy()
    {
        // Each wave is copied into a new list, so changing the copy's list or waves leaves the
        // original untouched.
        var copy = new SpawnNight();

        var newList = new List<SpawnWave>();

        for (int i = 0; i < m_waves.Count; i++)
        {
            newList.Add(m_waves[i].Copy());
        }

        copy.m_waves = newList;

        return copy;
    }
}
