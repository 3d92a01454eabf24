/*
 * Holds one spawn point's settings from its SpawnPoint attributes, plus its own block list; the
 * constructor sets only the string, fixed-point and list fields, leaving the ints at 0 as a
 * missing attribute would.
 */
using System.Collections.Generic;

public class EndlessSpawnPointData
{
	public string name;
	public int baseSTR;
	public int STRPerBlock;
	public int STRPerBlockFloor;
	public int STRPerBlockReduction;
	public int restStartBlock;
	public int restBlocksPerRest;
	public FixedPoint restDuration;
	public int wormStartBlock;
	public int wormBlocksPerWorm;
	public int wormBlocksPerWormRand;
	public FixedPoint wormWaveDelay;
	public int wormLevel; //0 no worms, 1 worms, 2 also super worms
	public int wormSuperWormMinSTR;
	public List<EndlessSpawnBlockData> spawnBlocks;

	public EndlessSpawnPointData()
	{
		name = string.Empty;
		restDuration = (FixedPoint)0;
		wormWaveDelay = (FixedPoint)0;
		spawnBlocks = new List<EndlessSpawnBlockData>();
	}
}
