using System.Collections.Generic;
using UnityEngine;
using ProtoClasses;

//the leaderboards last received from the game server, one per level (and one for the total high score),
//kept in the leaderboard file so that they can be shown while a new query runs or when the server can't be reached
public static class LeaderboardCache
{
	public const string C_TOTAL_LEADERBOARD_NAME = "TotalHighScore";
	public const string C_LEADERBOARD_CACHE_FILE = "leaderboards.dat";

	const string c_errorResponse = "ERROR|";
	const string c_rankTag = "rank";

	static LeaderboardCacheProto m_cache = new LeaderboardCacheProto();

	//the last level query and whether the total was queried, for RetryLastQuery (a board's Retry redoes both)
	static List<string> m_lastQueryLevels = new List<string>();
	static bool m_lastQueryWasTotal = false;

	public static void Load()
	{
		m_cache = ProtoIO.LoadObjectFromFile<LeaderboardCacheProto>(Application.persistentDataPath, "/" + C_LEADERBOARD_CACHE_FILE);

		if (m_cache == null)
		{
			m_cache = new LeaderboardCacheProto();
		}

		if (m_cache.m_leaderboardData == null)
		{
			m_cache.m_leaderboardData = new Dictionary<string, LeaderboardDataProto>();
		}

		//no query is running at startup
		foreach (LeaderboardDataProto data in m_cache.m_leaderboardData.Values)
		{
			data.waitingOnQuery = false;
			data.queryError = false;
		}
	}

	static void Save()
	{
		ProtoIO.SaveObjectToFile(m_cache, Application.persistentDataPath, "/" + C_LEADERBOARD_CACHE_FILE);
	}

	static LeaderboardDataProto DataForLevel(string levelName)
	{
		LeaderboardDataProto data;
		if (!m_cache.m_leaderboardData.TryGetValue(levelName, out data) || data == null)
		{
			data = new LeaderboardDataProto();
			m_cache.m_leaderboardData[levelName] = data;
		}

		if (data.names == null)
		{
			data.names = new List<string>();
		}

		if (data.scores == null)
		{
			data.scores = new List<int>();
		}

		return data;
	}

	static bool HasCachedData(string levelName)
	{
		LeaderboardDataProto data;
		return m_cache.m_leaderboardData.TryGetValue(levelName, out data) && data != null && data.scores != null && data.scores.Count > 0;
	}

	//a level waits on its query (shows as loading) when forced or when nothing is cached for it; otherwise the cached board stays shown until the new one arrives
	static void MarkQueried(string levelName, bool forceRefresh)
	{
		bool hasCachedData = HasCachedData(levelName);
		LeaderboardDataProto data = DataForLevel(levelName);

		if (forceRefresh || !hasCachedData)
		{
			data.waitingOnQuery = true;
		}
		data.queryError = false;
	}

	public static void QueryData(List<string> levels, bool forceRefresh)
	{
		List<string> levelsToQuery = new List<string>(levels);

		for (int i = 0; i < levelsToQuery.Count; i++)
		{
			MarkQueried(levelsToQuery[i], forceRefresh);
		}

		m_lastQueryLevels = levelsToQuery;

		DataQuerySystem.Get().QueryLeaderboards(levelsToQuery);
	}

	public static void QueryTotalData()
	{
		MarkQueried(C_TOTAL_LEADERBOARD_NAME, false);

		m_lastQueryWasTotal = true;

		DataQuerySystem.Get().QueryTotalLeaderboard();
	}

	public static void RetryLastQuery()
	{
		if (m_lastQueryWasTotal)
		{
			MarkQueried(C_TOTAL_LEADERBOARD_NAME, true);
			DataQuerySystem.Get().QueryTotalLeaderboard();
		}
		if (m_lastQueryLevels.Count > 0)
		{
			QueryData(m_lastQueryLevels, true);
		}
	}

	//the server answers "ERROR|" on failure, else "rank|<index of the local player in the list, -1 if absent>|" followed by "<name>|<score>|" for each entry, best score first
	public static void ParseAndStoreData(string levelName, string data)
	{
		LeaderboardDataProto leaderboard = DataForLevel(levelName);

		List<string> names = new List<string>();
		List<int> scores = new List<int>();
		int localPlayerRank = -1;

		if (!ParseResponse(data, names, scores, out localPlayerRank))
		{
			//a failed background refresh keeps the cached board; a board being waited on shows the error
			if (leaderboard.waitingOnQuery || !HasCachedData(levelName))
			{
				leaderboard.queryError = true;
			}
			leaderboard.waitingOnQuery = false;
			UpdateTotalBoard(levelName);
			return;
		}

		leaderboard.names = names;
		leaderboard.scores = scores;
		leaderboard.localPlayerRank = localPlayerRank;
		leaderboard.waitingOnQuery = false;
		leaderboard.queryError = false;

		Save();
		UpdateTotalBoard(levelName);
	}

	//the world map's total board has no frame update of its own: it is shown the total's answer when it comes (a Retry made on any board)
	static void UpdateTotalBoard(string levelName)
	{
		if (levelName == C_TOTAL_LEADERBOARD_NAME && WorldMapPanel.Get())
		{
			WorldMapPanel.Get().m_totalHighScoreLeaderboard.UpdateLeaderboard();
		}
	}

	static bool ParseResponse(string data, List<string> names, List<int> scores, out int localPlayerRank)
	{
		localPlayerRank = -1;

		if (data == null || data.StartsWith(c_errorResponse))
		{
			return false;
		}

		string[] fields = data.Trim().Split('|');

		//a trailing separator leaves one empty field at the end
		int fieldCount = fields.Length;
		if (fieldCount > 0 && fields[fieldCount - 1] == string.Empty)
		{
			fieldCount--;
		}

		if (fieldCount < 2 || fields[0] != c_rankTag || !int.TryParse(fields[1], out localPlayerRank))
		{
			localPlayerRank = -1;
			return false;
		}

		if ((fieldCount - 2) % 2 != 0)
		{
			localPlayerRank = -1;
			return false;
		}

		for (int i = 2; i < fieldCount; i += 2)
		{
			int score;
			if (!int.TryParse(fields[i + 1], out score))
			{
				localPlayerRank = -1;
				names.Clear();
				scores.Clear();
				return false;
			}

			names.Add(fields[i]);
			scores.Add(score);
		}

		if (localPlayerRank < 0 || localPlayerRank >= scores.Count)
		{
			localPlayerRank = -1;
		}

		return true;
	}

	public static LeaderboardDataProto GetDataForLevel(string levelName)
	{
		return DataForLevel(levelName);
	}

	public static bool LevelIsWaitingOnQuery(string levelName)
	{
		return DataForLevel(levelName).waitingOnQuery;
	}

	public static bool LevelHasQueryError(string levelName)
	{
		return DataForLevel(levelName).queryError;
	}
}
