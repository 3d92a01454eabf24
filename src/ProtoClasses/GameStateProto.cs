/*
 * Saved through protobuf-net, with Copy building a deep copy: the data collection, each unit and
 * each ability cast record are cloned through their own Copy. Changes to the copy's lists
 * therefore don't reach the original.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoClasses
{
	// represents the game state at an instant in time
	[ProtoContract]
	public class GameStateProto
	{
		[ProtoMember(1)]
		public bool m_isDay;
		[ProtoMember(2)]
		public int m_currentDay;
		[ProtoMember(3)]
		public int m_victoryLevel;
		[ProtoMember(4)]
		public int m_untouchedSlices;
		[ProtoMember(5)]
		public int m_spiceCollected;
		[ProtoMember(6)]
		public DataCollectionProto m_dataCollection;
		[ProtoMember(7)]
		public int m_workers;
		[ProtoMember(8)]
		public int m_gold;
		[ProtoMember(9)]
		public int m_upgradium;
		/// <summary>
		/// Each unit's worker job is held here as an int in its SavedUnitDataProto, where 0
		/// restores no worker.
		/// </summary>
		[ProtoMember(10)]
		public List<SavedUnitDataProto> m_units = new List<SavedUnitDataProto>();
		[ProtoMember(11)]
		public List<AbilityCastDataProto> m_abilitiesCast = new List<AbilityCastDataProto>();
		[ProtoMember(12)]
		public int m_unitSpawnCounter;
		[ProtoMember(13)]
		public float m_timeElapsed;

		public GameStateProto Copy()
		{
			GameStateProto copy = new GameStateProto();
			copy.m_isDay = m_isDay;
			copy.m_currentDay = m_currentDay;
			copy.m_victoryLevel = m_victoryLevel;
			copy.m_untouchedSlices = m_untouchedSlices;
			copy.m_spiceCollected = m_spiceCollected;
			// A null data collection stays null; otherwise DataCollectionProto.Copy clones every
			// list inside it.
			copy.m_dataCollection = (m_dataCollection != null) ? m_dataCollection.Copy() : null;
			copy.m_workers = m_workers;
			copy.m_gold = m_gold;
			copy.m_upgradium = m_upgradium;

			// Units and casts are copied record by record, so both lists must not be null or hold
			// null entries.
			for (int i = 0; i < m_units.Count; ++i)
			{
				copy.m_units.Add(m_units[i].Copy());
			}

			for (int j = 0; j < m_abilitiesCast.Count; ++j)
			{
				copy.m_abilitiesCast.Add(m_abilitiesCast[j].Copy());
			}

			copy.m_unitSpawnCounter = m_unitSpawnCounter;
			copy.m_timeElapsed = m_timeElapsed;
			return copy;
		}
	}
}
