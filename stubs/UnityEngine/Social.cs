// Stand-in for the Unity engine: the platform's social service; authentication fails and nothing is sent.
using System;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser s_localUser = new LocalUser();

		public static LocalUser localUser
		{
			get { return s_localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void ShowAchievementsUI()
		{
		}
	}
}
