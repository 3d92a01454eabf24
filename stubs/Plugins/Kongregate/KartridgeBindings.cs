// Stand-in for the Kongregate Kartridge SDK bindings: the game was not started by the Kartridge client; stats submitted are kept here, not sent.
using System.Collections.Generic;

namespace Kongregate
{
	public static class KartridgeBindings
	{
		static Dictionary<string, long> m_submittedStats = new Dictionary<string, long>();

		//the stats submitted so far, by name (latest value)
		public static Dictionary<string, long> SubmittedStats
		{
			get { return m_submittedStats; }
		}

		//true asks the game to quit so that the Kartridge client can start it: no Kartridge client started this game
		public static bool KongregateAPI_RestartWithKartridgeIfNeeded(ulong gameId)
		{
			return true;
		}

		public static void KongregateAPI_Initialize()
		{
		}

		public static void KongregateAPI_Update()
		{
		}

		//no Kartridge user is signed in
		public static string KongregateAPI_GetUsername()
		{
			return null;
		}

		public static void KongregateAPI_Stats_Submit(string statName, long value)
		{
			m_submittedStats[statName] = value;
		}
	}
}
