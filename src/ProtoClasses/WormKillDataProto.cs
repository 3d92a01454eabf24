/*
 * Protobuf record of a kill count for one night; Copy returns a new instance.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class WormKillDataProto
	{
		[ProtoMember(1)]
		public int night;
		[ProtoMember(2)]
		public int killed;

		public WormKillDataProto Copy()
		{
			WormKillDataProto copy = new WormKillDataProto();
			copy.night = night;
			copy.killed = killed;
			return copy;
		}
	}
}
