/*
 * One level's stored progress as protobuf: victory level, the cake's maximum and ending HP, and
 * the spice collected.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class LevelProgressProto
	{
		[ProtoMember(1)]
		public int m_victoryLevel;
		[ProtoMember(2)]
		public int m_cakeMaxHP;
		[ProtoMember(3)]
		public int m_cakeEndHP;
		[ProtoMember(4)]
		public int m_spiceCollected;
	}
}
