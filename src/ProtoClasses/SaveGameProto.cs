/*
 * Protobuf contract for a saved game: build, save time, level and layout version, a list of game
 * states, and a signed checksum with its IV.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class SaveGameProto
	{
		[ProtoMember(1)]
		public string m_buildID;
		[ProtoMember(2)]
		public string m_saveTimestamp;
		[ProtoMember(3)]
		public string m_levelName;
		[ProtoMember(4)]
		public int m_layoutVersionNumber;
		[ProtoMember(5)]
		public int m_playSessionDataID;
		[ProtoMember(6)]
		public List<GameStateProto> m_gameStates = new List<GameStateProto>();
		[ProtoMember(7)]
		public string m_signedChecksum = string.Empty;
		[ProtoMember(8)]
		public string m_signingIV = string.Empty;
	}
}
