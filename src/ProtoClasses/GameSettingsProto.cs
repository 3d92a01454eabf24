using System.ComponentModel;
using ProtoBuf;

namespace ProtoClasses
{
	[ProtoContract]
	public class GameSettingsProto
	{
		[ProtoMember(1), DefaultValue(true)]
		public bool m_sfxOn = true;
		[ProtoMember(2), DefaultValue(1.0f)]
		public float m_sfxVolume = 1.0f;
		[ProtoMember(3), DefaultValue(true)]
		public bool m_musicOn = true;
		[ProtoMember(4), DefaultValue(1.0f)]
		public float m_musicVolume = 1.0f;
		//-1 until the game picks the best quality level the machine has
		[ProtoMember(5), DefaultValue(-1)]
		public int m_qualityLevel = -1;
		//-1 until the game picks the language of Steam or of the system
		[ProtoMember(6), DefaultValue(-1)]
		public int m_language = -1;
		[ProtoMember(7)]
		public int m_lastReleasePatcherDownloadedInt;
	}
}
