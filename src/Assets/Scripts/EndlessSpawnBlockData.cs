/*
 * Holds one SpawnBlock of the block master file: blockIndex is its position in that file, followed
 * by its STR bounds, weight, end delay and waves in file order.
 */
using System.Collections.Generic;

public class EndlessSpawnBlockData
{
	public int blockIndex;
	public int minSTR;
	public int maxSTR; //0 means no maximum
	public int STRcap; //0 means no cap
	public int weight;
	public FixedPoint endDelayBase;
	public FixedPoint endDelayRand;
	public List<EndlessSpawnWaveData> spawnWaves;

	public EndlessSpawnBlockData()
	{
		blockIndex = 0;
		minSTR = 0;
		maxSTR = 0;
		STRcap = 0;
		weight = 0;
		endDelayBase = (FixedPoint)0;
		endDelayRand = (FixedPoint)0;
		spawnWaves = new List<EndlessSpawnWaveData>();
	}
}
