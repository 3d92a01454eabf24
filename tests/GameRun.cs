using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

// A run of the game through its start (stubs/UnityPlayer) with its own data folder and the game's server stand-in on 127.0.0.1.
public class GameRun : IDisposable
{
	public readonly string m_dataDir = Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));
	public readonly GameServer.Server m_server = new GameServer.Server();

	// tutorialsDone: the progress of a player who has played the tutorial levels (Play goes to the world map), else a fresh one
	public GameRun(RunMode runMode = RunMode.standalone, bool tutorialsDone = true)
	{
		if (tutorialsDone)
		{
			ProtoClasses.PlayerProgressProto progress = new ProtoClasses.PlayerProgressProto();
			progress.m_tutorialLevelsCompleted = UnityPlayer.Levels.s_tutorialLevels.Length;
			ProtoIO.SaveObjectToFile(progress, m_dataDir, "/" + GameConstants.C_PROGRESS_FILE);
		}
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_server.Start(port, Path.Combine(m_dataDir, "server"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", m_dataDir);
		UnityPlayer.Host.Start(runMode);
	}

	public bool Run(params string[] lines)
	{
		return UnityPlayer.Host.Run(lines);
	}

	// On the world map: the player has won the level before this one (its node's prerequisite), so that its node is open.
	public void Unlock(string level)
	{
		MapNode node = WorldMapPanel.Get().m_mapNodes.Find(n => n.m_levelData.m_id == level);
		if (node.m_prerequisiteLevel != null)
		{
			PlayerProgress.SaveLevelProgress(node.m_prerequisiteLevel.m_levelData.m_id, GameConstants.C_MAX_VIC_LEVEL, 4, 4, 0);
			WorldMapPanel.Get().UpdateMap();
		}
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		m_server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		if (Directory.Exists(m_dataDir))
		{
			Directory.Delete(m_dataDir, true);
		}
	}
}
