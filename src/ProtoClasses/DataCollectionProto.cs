/*
 * Gathers a run's play statistics as protobuf: ability use, resource use, upgrade picks, worm
 * kills, failures and frame timing. GameStateProto.Copy uses its Copy to duplicate them deeply.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class DataCollectionProto
	{
		[ProtoMember(1)]
		public List<AbilityUsageDataProto> abilityUsageData = new List<AbilityUsageDataProto>();
		[ProtoMember(2)]
		public ResourceUsageDataProto resourceUsageData = new ResourceUsageDataProto();
		[ProtoMember(3)]
		public List<UpgradePickDataProto> upgradePickData = new List<UpgradePickDataProto>();
		[ProtoMember(4)]
		public List<WormKillDataProto> wormKillData = new List<WormKillDataProto>();
		[ProtoMember(5)]
		public List<FailureDataProto> failureData = new List<FailureDataProto>();
		[ProtoMember(6)]
		public List<PerfDataProto> perfData = new List<PerfDataProto>();

		/// <summary>
		/// A deep copy: each list element goes through its own Copy, so the new lists share no
		/// records with these; the lists and their elements must not be null.
		/// </summary>
		public DataCollectionProto Copy()
		{
			DataCollectionProto copy = new DataCollectionProto();
			for (int i = 0; i < abilityUsageData.Count; ++i)
			{
				copy.abilityUsageData.Add(abilityUsageData[i].Copy());
			}

			// resourceUsageData is the only member checked for null, and a null one stays null in
			// the copy.
			copy.resourceUsageData = (resourceUsageData != null) ? resourceUsageData.Copy() : null;
			for (int j = 0; j < upgradePickData.Count; ++j)
			{
				copy.upgradePickData.Add(upgradePickData[j].Copy());
			}

			for (int k = 0; k < wormKillData.Count; ++k)
			{
				copy.wormKillData.Add(wormKillData[k].Copy());
			}

			for (int l = 0; l < failureData.Count; ++l)
			{
				copy.failureData.Add(failureData[l].Copy());
			}

			for (int m = 0; m < perfData.Count; ++m)
			{
				copy.perfData.Add(perfData[m].Copy());
			}

			return copy;
		}
	}
}
