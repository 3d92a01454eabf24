/*
 * Describes one failure as protobuf: the night, the victory level, a creep named by string and its
 * HP.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class FailureDataProto
	{
		[ProtoMember(1)]
		public int night;
		[ProtoMember(2)]
		public int victoryLevel;
		[ProtoMember(3)]
		public string creep = string.Empty;
		[ProtoMember(4)]
		public int creepHP;

		public FailureDataProto Copy()
		{
			FailureDataProto copy = new FailureDataProto();
			copy.night = night;
			copy.victoryLevel = victoryLevel;
			// Strings are immutable, so sharing the reference still leaves the copy independent.
			copy.creep = creep;
			copy.creepHP = creepHP;
			return copy;
		}
	}
}
