/*
 * Protobuf contract for one saved unit: id, tag, upgrades, HP, position, facing, breakable state
 * and worker job. Copy duplicates every field.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class SavedUnitDataProto
	{
		[ProtoMember(1)]
		public string m_unitID = string.Empty;
		[ProtoMember(2)]
		public int m_unitTag;
		[ProtoMember(3)]
		public List<string> m_unitUpgrades = new List<string>();
		[ProtoMember(4)]
		public int m_unitHP;
		[ProtoMember(5)]
		public float m_unitPositionX;
		[ProtoMember(6)]
		public float m_unitPositionY;
		[ProtoMember(7)]
		public float m_unitFacingX;
		[ProtoMember(8)]
		public float m_unitFacingY;
		[ProtoMember(9)]
		public int m_breakableState;
		[ProtoMember(10)]
		public int m_workerJob;
		[ProtoMember(11)]
		public int m_unitTagThisRollingPinIsAttachedTo;

		public SavedUnitDataProto Copy()
		{
			SavedUnitDataProto copy = new SavedUnitDataProto();
			copy.m_unitID = m_unitID;
			copy.m_unitTag = m_unitTag;
			// A new list is made so that adding or removing upgrades on the copy leaves the
			// original's list unchanged; the strings themselves are shared, and strings are
			// immutable.
			copy.m_unitUpgrades = new List<string>(m_unitUpgrades);
			copy.m_unitHP = m_unitHP;
			copy.m_unitPositionX = m_unitPositionX;
			copy.m_unitPositionY = m_unitPositionY;
			copy.m_unitFacingX = m_unitFacingX;
			copy.m_unitFacingY = m_unitFacingY;
			copy.m_breakableState = m_breakableState;
			copy.m_workerJob = m_workerJob;
			copy.m_unitTagThisRollingPinIsAttachedTo = m_unitTagThisRollingPinIsAttachedTo;
			return copy;
		}
	}
}
