/*
 * Reads both XML assets in the constructor and fills spawnPoints. Each SpawnPoint element becomes
 * an EndlessSpawnPointData through the attribute helpers. ParseBlocks then runs once per point
 * against the same loaded block tree, which gives every point fresh block objects. Both assets are
 * read through LoadXml. Each attribute read falls back to zero or the empty string when the
 * attribute is absent.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

//Endless mode spawning for a level, read from two XML files:
//the level's spawn data file holds one <SpawnPoint> per spawn point (in spawn point index order) with its STR, rest and worm settings as attributes,
//the block master file holds the <SpawnBlock>s (each with <SpawnWave>s of <IncludeSwarm>s) that every spawn point picks its blocks from.
//Each spawn point gets its own copy of the blocks, since SpawnPoint drops the swarms the level has no creeps for.
public class EndlessSpawnData
{
	/// <summary>
	/// Entries follow document order, so index i is the i-th SpawnPoint element; the list is empty
	/// rather than null when no spawn data asset is given.
	/// </summary>
	public List<EndlessSpawnPointData> spawnPoints;

	public EndlessSpawnData(TextAsset spawnDataXml, TextAsset blockMasterXml)
	{
		spawnPoints = new List<EndlessSpawnPointData>();

		// Unity's bool test on the asset is false for null, so a missing spawn data file returns
		// before the block file is read.
		if (!spawnDataXml)
		{
			return;
		}

		XElement blockRoot = null;
		if (blockMasterXml)
		{
			blockRoot = LoadXml(blockMasterXml);
		}
		else
		{
			// Loading goes on without the block file: blockRoot stays null and every spawn point
			// keeps the empty block list its constructor made.
			Debug.Log("ERROR No endless block master data found");
		}

		XElement root = LoadXml(spawnDataXml);
		foreach (XElement spawnPointElement in root.Elements("SpawnPoint"))
		{
			EndlessSpawnPointData spawnPointData = new EndlessSpawnPointData();

			spawnPointData.name = StringAttribute(spawnPointElement, "name", string.Empty);
			spawnPointData.baseSTR = IntAttribute(spawnPointElement, "baseSTR");
			spawnPointData.STRPerBlock = IntAttribute(spawnPointElement, "STRPerBlock");
			spawnPointData.STRPerBlockFloor = IntAttribute(spawnPointElement, "STRPerBlockFloor");
			spawnPointData.STRPerBlockReduction = IntAttribute(spawnPointElement, "STRPerBlockReduction");
			spawnPointData.restStartBlock = IntAttribute(spawnPointElement, "restStartBlock");
			spawnPointData.restBlocksPerRest = IntAttribute(spawnPointElement, "restBlocksPerRest");
			spawnPointData.restDuration = FixedPointAttribute(spawnPointElement, "restDuration");
			spawnPointData.wormStartBlock = IntAttribute(spawnPointElement, "wormStartBlock");
			spawnPointData.wormBlocksPerWorm = IntAttribute(spawnPointElement, "wormBlocksPerWorm");
			spawnPointData.wormBlocksPerWormRand = IntAttribute(spawnPointElement, "wormBlocksPerWormRand");
			spawnPointData.wormWaveDelay = FixedPointAttribute(spawnPointElement, "wormWaveDelay");
			spawnPointData.wormLevel = IntAttribute(spawnPointElement, "wormLevel");
			spawnPointData.wormSuperWormMinSTR = IntAttribute(spawnPointElement, "wormSuperWormMinSTR");

			if (blockRoot != null)
			{
				// This runs per spawn point rather than once, so no two points share a block, wave
				// or swarm object.
				spawnPointData.spawnBlocks = ParseBlocks(blockRoot);
			}

			spawnPoints.Add(spawnPointData);
		}
	}

	private static XElement LoadXml(TextAsset xmlText)
	{
		XmlDocument doc = new XmlDocument();
		// A null resolver keeps LoadXml from fetching external DTDs or entities that the text
		// refers to.
		doc.XmlResolver = null;
		doc.LoadXml(xmlText.text);
		// XmlNodeReader turns the already parsed document into the XElement tree that the Elements
		// and Attribute queries below work on.
		return XElement.Load(new XmlNodeReader(doc));
	}

	private static List<EndlessSpawnBlockData> ParseBlocks(XElement blockRoot)
	{
		List<EndlessSpawnBlockData> blocks = new List<EndlessSpawnBlockData>();

		foreach (XElement blockElement in blockRoot.Elements("SpawnBlock"))
		{
			EndlessSpawnBlockData block = new EndlessSpawnBlockData();
			// This is set from the count before the block is added, so it is the block's
			// zero-based position among SpawnBlock elements; for example, the third block gets 2.
			block.blockIndex = blocks.Count;
			block.minSTR = IntAttribute(blockElement, "minSTR");
			block.maxSTR = IntAttribute(blockElement, "maxSTR");
			block.STRcap = IntAttribute(blockElement, "STRcap");
			block.weight = IntAttribute(blockElement, "weight");
			block.endDelayBase = FixedPointAttribute(blockElement, "endDelayBase");
			block.endDelayRand = FixedPointAttribute(blockElement, "endDelayRand");

			foreach (XElement waveElement in blockElement.Elements("SpawnWave"))
			{
				EndlessSpawnWaveData wave = new EndlessSpawnWaveData();
				wave.strWeight = FixedPointAttribute(waveElement, "strWeight");
				wave.waveDelayBase = FixedPointAttribute(waveElement, "waveDelayBase");
				wave.waveDelayRand = FixedPointAttribute(waveElement, "waveDelayRand");

				foreach (XElement swarmElement in waveElement.Elements("IncludeSwarm"))
				{
					EndlessIncludeSwarmData includeSwarm = new EndlessIncludeSwarmData();
					includeSwarm.id = StringAttribute(swarmElement, "id", string.Empty);
					includeSwarm.minSTR = IntAttribute(swarmElement, "minSTR");
					includeSwarm.maxSTR = IntAttribute(swarmElement, "maxSTR");
					wave.includeSwarms.Add(includeSwarm);
				}

				block.spawnWaves.Add(wave);
			}

			blocks.Add(block);
		}

		return blocks;
	}

	private static string StringAttribute(XElement element, string attributeName, string defaultValue)
	{
		XAttribute attribute = element.Attribute(attributeName);
		return (attribute != null) ? attribute.Value : defaultValue;
	}

	private static int IntAttribute(XElement element, string attributeName)
	{
		XAttribute attribute = element.Attribute(attributeName);
		// A missing attribute reads as 0, which for maxSTR and STRcap means no limit; a present
		// non-integer value makes int.Parse throw and stops the constructor.
		return (attribute != null) ? int.Parse(attribute.Value) : 0;
	}

	private static FixedPoint FixedPointAttribute(XElement element, string attributeName)
	{
		XAttribute attribute = element.Attribute(attributeName);
		return (attribute != null) ? FixedPoint.Parse(attribute.Value) : (FixedPoint)0;
	}
}
