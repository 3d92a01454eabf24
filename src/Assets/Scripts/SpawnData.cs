/*
 * Parses a level's spawn schedule from XML into spawn points. Each point has nights placed by
 * index, and each night has an ordered list of waves. Delay attributes are parsed as FixedPoint
 * text and converted to game loops. A wave without a spawnDelay takes its delay from its swarm
 * pattern, looked up through UnitSystem.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

public class SpawnPointData
{
	public string name;
	public List<SpawnNight> spawnNights;
}

public class SpawnData
{
	public List<SpawnPointData> spawnPoints;

	public SpawnData()
	{
		spawnPoints = new List<SpawnPointData>();
	}

	public SpawnData(TextAsset xmlText)
	{
		spawnPoints = new List<SpawnPointData>();

		// A null asset logs an error and leaves spawnPoints empty instead of throwing.
		if (!xmlText)
		{
			Debug.Log("ERROR No spawn data found");
			return;
		}

		XmlDocument doc = new XmlDocument();
		// With no resolver, external resources named in the XML are not fetched while parsing.
		doc.XmlResolver = null;
		doc.LoadXml(xmlText.text);
		XElement root = XElement.Load(new XmlNodeReader(doc));
		IEnumerable<XElement> spawnPointElements = root.Elements("SpawnPoint");
		
		foreach(XElement spawnPointElement in spawnPointElements)
		{
			SpawnPointData spawnPointData = new SpawnPointData();
			
			// A SpawnPoint element without a name attribute throws here.
			spawnPointData.name = spawnPointElement.Attribute("name").Value;
			
			//initialize spawnNights list
			int numberSpawnNightElements = spawnPointElement.Elements("SpawnNight").Count();
			// The list is filled with empty nights first, so each SpawnNight can be placed by its
			// index attribute rather than by document order.
			spawnPointData.spawnNights = new List<SpawnNight>();
			for (int i = 0; i < numberSpawnNightElements; i++)
			{
				spawnPointData.spawnNights.Add(new SpawnNight());
			}

			foreach(XElement spawnNightElement in spawnPointElement.Elements("SpawnNight"))
			{
				// The index must lie between 0 and count-1. For example, two SpawnNight elements
				// need indices 0 and 1, and an index of 2 throws. Repeating an index rebuilds that
				// night's waves and leaves another slot as constructed.
				int index = int.Parse(spawnNightElement.Attribute("index").Value);
				SpawnNight spawnNight = spawnPointData.spawnNights[index];

				//initialize spawnWaves list
				spawnNight.m_waves = new List<SpawnWave>();

				foreach(XElement spawnWaveElement in spawnNightElement.Elements("SpawnWave"))
				{
					SpawnWave wave = new SpawnWave();

					// An absent attribute leaves the matching SpawnWave field at its default.
					if(spawnWaveElement.Attribute("count") != null)
					{
						wave.m_count = int.Parse(spawnWaveElement.Attribute("count").Value);
					}

					if(spawnWaveElement.Attribute("waveDelay") != null)
					{
						wave.m_waveDelayLoops = FixedPoint.Parse(spawnWaveElement.Attribute("waveDelay").Value).ToGameLoops();
					}

					if(spawnWaveElement.Attribute("swarmPattern") != null)
					{
						wave.m_swarmPattern = spawnWaveElement.Attribute("swarmPattern").Value;
					}

					if(spawnWaveElement.Attribute("spawnDelay") != null)
					{
						wave.m_spawnDelayLoops = FixedPoint.Parse(spawnWaveElement.Attribute("spawnDelay").Value).ToGameLoops();
					}
					else //if we don't have a spawn delay then we will attempt to find the spawn delay on this swarm pattern
					{
						// The lookup uses the swarmPattern read above. If no pattern is found, the
						// delay keeps its default.
						SwarmPattern sp = UnitSystem.Get().SwarmPatternFromId(wave.m_swarmPattern);
						
						if(sp)
						{
							wave.m_spawnDelayLoops = sp.m_spawnDelay.ToGameLoops();
						}
					}

					spawnNight.m_waves.Add(wave);
				}
			}
			
			spawnPoints.Add(spawnPointData);
		}
	}
}
