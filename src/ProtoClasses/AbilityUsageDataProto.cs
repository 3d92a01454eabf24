/*
 * A protobuf record of how often each of six abilities was fired during one night;
 * DataCollectionProto keeps a list of them.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class AbilityUsageDataProto
	{
		[ProtoMember(1)]
		public int night;
		[ProtoMember(2)]
		public int strawberryFired;
		[ProtoMember(3)]
		public int frostingFired;
		[ProtoMember(4)]
		public int watermelonFired;
		[ProtoMember(5)]
		public int cleaverFired;
		[ProtoMember(6)]
		public int carrotFired;
		[ProtoMember(7)]
		public int rollingPinFired;

		/// <summary>
		/// Every field is an int, so the copy shares nothing with the original and changing one
		/// leaves the other as it was.
		/// </summary>
		public AbilityUsageDataProto Copy()
		{
			AbilityUsageDataProto copy = new AbilityUsageDataProto();
			copy.night = night;
			copy.strawberryFired = strawberryFired;
			copy.frostingFired = frostingFired;
			copy.watermelonFired = watermelonFired;
			copy.cleaverFired = cleaverFired;
			copy.carrotFired = carrotFired;
			copy.rollingPinFired = rollingPinFired;
			return copy;
		}
	}
}
