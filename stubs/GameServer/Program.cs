// Stand-in for the game's web server: starts it on 127.0.0.1 until Ctrl+C.
// usage: GameServer [port] [folder]   (else the settings GAME_SERVER_PORT, GAME_SERVER_DIR; defaults 8080, <temp>/game-server-data)
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			string folder = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
			int port = 8080;
			if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
			{
				Console.Error.WriteLine("usage: GameServer [port] [folder]");
				return 1;
			}
			if (string.IsNullOrEmpty(folder))
			{
				folder = Path.Combine(Path.GetTempPath(), "game-server-data");
			}

			Server server = new Server();
			server.Start(port, folder);
			Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/, keeping posts in " + server.Folder);

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
