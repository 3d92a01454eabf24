/*
 * A protobuf record of one ability cast: the game loop it started on, the caster and target unit
 * tags, and a target point; Copy duplicates it field by field.
 */
using System.ComponentModel;
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class AbilityCastDataProto
	{
		[ProtoMember(1)]
		public int m_castStartGameLoop;
		/// <summary>
		/// -1 stands for no unit. DefaultValue must match the initializer, because protobuf-net
		/// leaves out a field equal to its DefaultValue and the initializer supplies it again on
		/// load.
		/// </summary>
		[ProtoMember(2), DefaultValue(-1)]
		public int m_casterUnitTag = -1;
		[ProtoMember(3), DefaultValue(-1)]
		public int m_targetUnitTag = -1;
		[ProtoMember(4)]
		public float m_targetPointX;
		[ProtoMember(5)]
		public float m_targetPointY;

		public AbilityCastDataProto Copy()
		{
			AbilityCastDataProto copy = new AbilityCastDataProto();
			copy.m_castStartGameLoop = m_castStartGameLoop;
			copy.m_casterUnitTag = m_casterUnitTag;
			copy.m_targetUnitTag = m_targetUnitTag;
			copy.m_targetPointX = m_targetPointX;
			copy.m_targetPointY = m_targetPointY;
			return copy;
		}
	}
}
