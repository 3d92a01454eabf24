/*
 * Protobuf record of one upgrade picked on a given day; Copy returns a new instance.
 */
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class UpgradePickDataProto
	{
		[ProtoMember(1)]
		public int day;
		[ProtoMember(2)]
		public string upgradeName = string.Empty;

		public UpgradePickDataProto Copy()
		{
			UpgradePickDataProto copy = new UpgradePickDataProto();
			copy.day = day;
			copy.upgradeName = upgradeName;
			return copy;
		}
	}
}
