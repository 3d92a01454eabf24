using System.Collections.Generic;
using ProtoBuf;

namespace ProtoClasses
{
	// the leaderboard file: the last data received for each level, by level name
	[ProtoContract]
	public class LeaderboardCacheProto
	{
		[ProtoMember(1)]
		public Dictionary<string, LeaderboardDataProto> m_leaderboardData = new Dictionary<string, LeaderboardDataProto>();
	}
}
