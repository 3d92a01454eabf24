using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

// global namespace: UILeaderboard names it without using ProtoClasses
[ProtoContract]
public class LeaderboardDataProto
{
	[ProtoMember(1)]
	public List<string> names = new List<string>();
	[ProtoMember(2)]
	public List<int> scores = new List<int>();
	//rank index of the local player in names and scores, -1 when the player is not on the board
	[ProtoMember(3), DefaultValue(-1)]
	public int localPlayerRank = -1;
	[ProtoMember(4)]
	public bool waitingOnQuery;
	[ProtoMember(5)]
	public bool queryError;
}
