/*
 * Holds one SpawnWave: its STR weight, base and random delay, and its IncludeSwarm entries in file
 * order, all starting at zero or empty.
 */
using System.Collections.Generic;

public class EndlessSpawnWaveData
{
	public FixedPoint strWeight;
	public FixedPoint waveDelayBase;
	public FixedPoint waveDelayRand;
	public List<EndlessIncludeSwarmData> includeSwarms;

	public EndlessSpawnWaveData()
	{
		strWeight = (FixedPoint)0;
		waveDelayBase = (FixedPoint)0;
		waveDelayRand = (FixedPoint)0;
		includeSwarms = new List<EndlessIncludeSwarmData>();
	}
}
