/*
 * Protobuf contract for one save's counts of walls, towers, harvests and upgrades, plus unused
 * egg, wheat and spice amounts. Copy builds a new instance field by field; every field is an int,
 * so the copy shares no state with the original.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class ResourceUsageDataProto
	{
		/// <summary>
		/// The ProtoMember numbers are the wire tags, so changing or reusing one stops earlier data
		/// from reading back into the same fields.
		/// </summary>
		[ProtoMember(1)]
		public int wallCount;
		[ProtoMember(2)]
		public int strawberryCount;
		[ProtoMember(3)]
		public int frostingCount;
		[ProtoMember(4)]
		public int watermelonCount;
		[ProtoMember(5)]
		public int cleaverCount;
		[ProtoMember(6)]
		public int carrotCount;
		[ProtoMember(7)]
		public int rollingPinCount;
		[ProtoMember(8)]
		public int harvestCount;
		[ProtoMember(9)]
		public int upgradeCount;
		[ProtoMember(10)]
		public int unusedEggs;
		[ProtoMember(11)]
		public int unusedWheat;
		[ProtoMember(12)]
		public int unusedSpice;

		public ResourceUsageDataProto Copy()
		{
			ResourceUsageDataProto copy = new ResourceUsageDataProto();
			copy.wallCount = wallCount;
			copy.strawberryCount = strawberryCount;
			copy.frostingCount = frostingCount;
			copy.watermelonCount = watermelonCount;
			copy.cleaverCount = cleaverCount;
			copy.carrotCount = carrotCount;
			copy.rollingPinCount = rollingPinCount;
			copy.harvestCount = harvestCount;
			copy.upgradeCount = upgradeCount;
			copy.unusedEggs = unusedEggs;
			copy.unusedWheat = unusedWheat;
			copy.unusedSpice = unusedSpice;
			return copy;
		}
	}
}
