/*
 * Defines the older serializable save-game classes and the conversion of each into its
 * ProtoClasses counterpart. A SaveGame holds GameState snapshots, and each GameState holds
 * SavedUnitData and AbilityCastData lists. Every ConvertToProto builds a new proto and converts
 * its children, so one call on SaveGame converts the whole tree. Vectors are split into separate X
 * and Y float fields, and GameState's Resources object is flattened into workers, gold and
 * upgradium.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoClasses;

[System.Serializable]
public class SavedUnitData
{
	public string m_unitID = string.Empty;
	public int m_unitTag;
	public List<string> m_unitUpgrades = new List<string>();
	public int m_unitHP;
	public FVector2 m_unitPosition = new FVector2();
	public FVector2 m_unitFacing = new FVector2();
	public BreakableStates m_breakableState;
	
	public SavedUnitData()
	{
		m_unitID = string.Empty;
		m_unitTag = 0;
		m_unitUpgrades = new List<string>();
		m_unitHP = 0;
		m_unitPosition = new FVector2();
		m_unitFacing = new FVector2();
		m_breakableState = BreakableStates.idle;
	}

	public ProtoClasses.SavedUnitDataProto ConvertToProto()
	{
		ProtoClasses.SavedUnitDataProto savedUnitDataProto = new ProtoClasses.SavedUnitDataProto();
		savedUnitDataProto.m_unitID = m_unitID;
		savedUnitDataProto.m_unitTag = m_unitTag;

		// Copies each upgrade name into the proto's own list instead of assigning the list.
		for (int i = 0; i < m_unitUpgrades.Count; ++i)
		{
			savedUnitDataProto.m_unitUpgrades.Add(m_unitUpgrades[i]);
		}

		savedUnitDataProto.m_unitHP = m_unitHP;
		// A null vector leaves the proto's X and Y at their defaults instead of throwing.
		if (m_unitPosition != null)
		{
			savedUnitDataProto.m_unitPositionX = (float)m_unitPosition.x;
			savedUnitDataProto.m_unitPositionY = (float)m_unitPosition.y;
		}
		if (m_unitFacing != null)
		{
			savedUnitDataProto.m_unitFacingX = (float)m_unitFacing.x;
			savedUnitDataProto.m_unitFacingY = (float)m_unitFacing.y;
		}

		// The enum is stored as its integer value, so reordering BreakableStates would change how
		// earlier saves are read.
		savedUnitDataProto.m_breakableState = (int)m_breakableState;
		return savedUnitDataProto;
	}
}

[System.Serializable]
public class AbilityCastData
{
	public int m_castStartGameLoop;
	public int m_casterUnitTag = -1;
	public int m_targetUnitTag = -1;
	public FVector2 m_targetPoint = new FVector2();

	public AbilityCastData()
	{
		m_castStartGameLoop = 0;
		m_casterUnitTag = -1;
		m_targetUnitTag = -1;
		m_targetPoint = new FVector2();
	}

	public ProtoClasses.AbilityCastDataProto ConvertToProto()
	{
		ProtoClasses.AbilityCastDataProto abilityCastDataProto = new ProtoClasses.AbilityCastDataProto();
		abilityCastDataProto.m_castStartGameLoop = m_castStartGameLoop;
		abilityCastDataProto.m_casterUnitTag = m_casterUnitTag;
		abilityCastDataProto.m_targetUnitTag = m_targetUnitTag;
		if (m_targetPoint != null)
		{
			abilityCastDataProto.m_targetPointX = (float)m_targetPoint.x;
			abilityCastDataProto.m_targetPointY = (float)m_targetPoint.y;
		}
		return abilityCastDataProto;
	}
}

// represents the game state at an instant in time
[System.Serializable]
public class GameState
{
	public bool m_isDay;
	public int m_currentDay;
	public int m_victoryLevel;
	public int m_untouchedSlices;
	public int m_spiceCollected;
	public DataCollection m_dataCollection;
	public Resources m_resources;
	public List<SavedUnitData> m_units = new List<SavedUnitData>();
	public List<AbilityCastData> m_abilitiesCast = new List<AbilityCastData>();
	public int m_unitSpawnCounter;
	public List<string> m_upgradesResearchedNames = new List<string>();
	public float m_timeElapsed;
	public bool m_usedAllEggs;
	
	public GameState()
	{
		m_isDay = true;
		m_currentDay = 0;
		m_victoryLevel = 0;
		m_untouchedSlices = 0;
		m_spiceCollected = 0;
		m_dataCollection = null;
		m_resources = new Resources();
		m_unitSpawnCounter = 0;
		m_units = new List<SavedUnitData>();
		m_abilitiesCast = new List<AbilityCastData>();
		m_timeElapsed = 0.0f;
	}
	
	public ProtoClasses.GameStateProto ConvertToProto()
	{
		ProtoClasses.GameStateProto gameStateProto = new ProtoClasses.GameStateProto();
		gameStateProto.m_isDay = m_isDay;
		gameStateProto.m_currentDay = m_currentDay;
		gameStateProto.m_victoryLevel = m_victoryLevel;
		gameStateProto.m_untouchedSlices = m_untouchedSlices;
		gameStateProto.m_spiceCollected = m_spiceCollected;
		
		// The is test is false for null, so a missing collection stays null in the proto.
		if(m_dataCollection is DataCollection)
		{
			gameStateProto.m_dataCollection = m_dataCollection.ConvertToProto();
		}
		else
		{
			gameStateProto.m_dataCollection = null;
		}
		
		// m_resources must be non-null here; the constructor supplies an empty Resources.
		gameStateProto.m_workers = m_resources.workers;
		gameStateProto.m_gold = m_resources.gold;
		gameStateProto.m_upgradium = m_resources.upgradium;
		gameStateProto.m_unitSpawnCounter = m_unitSpawnCounter;
		
		for(int i = 0; i < m_units.Count; ++i)
		{
			gameStateProto.m_units.Add(m_units[i].ConvertToProto());
		}
		
		for(int j = 0; j < m_abilitiesCast.Count; ++j)
		{
			gameStateProto.m_abilitiesCast.Add(m_abilitiesCast[j].ConvertToProto());
		}
		
		gameStateProto.m_timeElapsed = m_timeElapsed;
		
		return gameStateProto;
	}
}

[System.Serializable]
public class SaveGame
{
	public string m_buildID;
	public string m_saveTimestamp;
	public string m_levelName;
	public int m_layoutVersionNumber;
	public bool m_hardMode;
	public string m_userName;
	public int m_playSessionDataID = -1;
	public List<GameState> m_gameStates = new List<GameState>();
	public string m_signedChecksum = string.Empty;
	public string m_signingIV = string.Empty;

	public SaveGame()
	{
	}
	
	public ProtoClasses.SaveGameProto ConvertToProto()
	{
		ProtoClasses.SaveGameProto saveGameProto = new ProtoClasses.SaveGameProto();
		saveGameProto.m_buildID = m_buildID;
		saveGameProto.m_saveTimestamp = m_saveTimestamp;
		saveGameProto.m_levelName = m_levelName;
		saveGameProto.m_playSessionDataID = m_playSessionDataID;

		// Snapshots are converted in list order, so their order is kept in the proto.
		for(int i = 0; i < m_gameStates.Count; ++i)
		{
			saveGameProto.m_gameStates.Add(m_gameStates[i].ConvertToProto());
		}

		saveGameProto.m_signedChecksum = m_signedChecksum;
		saveGameProto.m_signingIV = m_signingIV;
		saveGameProto.m_layoutVersionNumber = m_layoutVersionNumber;

		return saveGameProto;
	}
}
