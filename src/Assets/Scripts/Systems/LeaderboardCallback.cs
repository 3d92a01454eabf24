/// <summary>
/// Has the same signature as LeaderboardCache.ParseAndStoreData: a level name and the server's raw
/// reply.
/// </summary>
public delegate void LeaderboardCallback(string levelName, string data);
