// Stand-in for the game's web server (game-server.example, game-api.example, bugreports.example; the game reaches it
// through the setting GAME_SERVER_URL): answers each cgi-bin/*.php the game calls, in the format the game's code parses.
// Everything posted is kept in memory and in the folder given to Start:
//   posts/NNNN-<endpoint>/     each request: fields.txt (name=value lines) and the posted files (<field>-<file name>)
//   sessions.tsv, scores.tsv, names.tsv   the play sessions, scores and vanity names the answers come from (read back on start)
//   builds/patcher.txt, builds/game.txt, builds/build.zip   placed by hand: the latest patcher build (a number),
//                              the latest game build id, and the zip getLatestBuild.php serves ("noBuild" without it)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace GameServer
{
	public class Server
	{
		// the game's keys (GameConstants) for the fields it encrypts with Util.Encrypt
		const string c_scoresBase64Key = "c2NvcmVzLWtleS1zY29yZXMta2V5LXNjb3Jlcy1rZXk=";
		const string c_downloadBase64Key = "ZG93bmxvYWQta2V5LWRvd25sb2FkLWtleS1kb3dubG8=";
		const string c_downloadPassword = "download";
		const string c_patcherPrefix = "Patcher_";

		class Session
		{
			public int m_id;
			public string m_userID;
			public string m_levelName;
			public string m_levelVersion;
			public string m_demoMode;
			public string m_debugging;
		}

		HttpListener m_listener;
		Thread m_thread;
		string m_folder;
		readonly object m_lock = new object();
		readonly List<Posted> m_posts = new List<Posted>();
		readonly Dictionary<int, Session> m_sessions = new Dictionary<int, Session>();
		readonly List<KeyValuePair<int, int>> m_scores = new List<KeyValuePair<int, int>>(); // session id, score
		readonly Dictionary<string, string> m_names = new Dictionary<string, string>(); // user id, vanity name
		int m_nextSessionID = 1;
		int m_postCount = 0;

		public string Folder
		{
			get { return m_folder; }
		}

		// what was posted since Start, oldest first
		public List<Posted> Posts
		{
			get { lock (m_lock) { return new List<Posted>(m_posts); } }
		}

		public void Start(int port, string folder)
		{
			m_folder = Path.GetFullPath(folder);
			Directory.CreateDirectory(Path.Combine(m_folder, "posts"));
			Directory.CreateDirectory(Path.Combine(m_folder, "builds"));
			m_postCount = Directory.GetDirectories(Path.Combine(m_folder, "posts")).Length;
			LoadTables();

			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			m_thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			m_thread.Start();
		}

		public void Stop()
		{
			if (m_listener == null)
			{
				return;
			}
			m_listener.Close();
			m_thread.Join(5000);
			m_listener = null;
		}

		void Listen()
		{
			HttpListener listener = m_listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Handle(context);
			}
		}

		void Handle(HttpListenerContext context)
		{
			int status = 200;
			byte[] answer;
			string endpoint = Path.GetFileName(context.Request.Url.AbsolutePath);
			try
			{
				Posted posted = ReadPost(context.Request, endpoint);
				lock (m_lock)
				{
					answer = Answer(posted, ref status);
				}
			}
			catch (Exception e)
			{
				status = 400;
				answer = Encoding.UTF8.GetBytes("ERROR|" + e.Message);
			}
			Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + status);

			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the game gave up on the request
			}
		}

		byte[] Answer(Posted posted, ref int status)
		{
			switch (posted.m_endpoint)
			{
				case "playSessionSubmit.php":
					return Text(SubmitPlaySession(posted));
				case "scoreSubmit.php":
					return Text(SubmitScore(posted, ref status));
				case "vanityNameSubmit.php":
					string userID = Decrypt(posted.Field("userID"), c_scoresBase64Key, posted.Field("iv"));
					m_names[userID] = Decrypt(posted.Field("vanityName"), c_scoresBase64Key, posted.Field("iv"));
					AppendTable("names.tsv", userID, m_names[userID]);
					return Text("OK");
				case "getLeaderboard.php":
					return Text(LevelLeaderboard(posted));
				case "getTotalLeaderboard.php":
					return Text(TotalLeaderboard(posted));
				case "bugSubmit.php":
				case "hardwareInfoSubmit.php":
				case "postLevelSurveySubmit.php":
					return Text("OK");
				case "queryLatestBuildID.php":
					return Text(LatestBuildID(posted));
				case "getLatestBuild.php":
					if (Decrypt(posted.Field("action"), c_downloadBase64Key, posted.Field("iv")) != c_downloadPassword)
					{
						status = 403;
						return Text("ERROR|");
					}
					string zip = Path.Combine(m_folder, "builds", "build.zip");
					return File.Exists(zip) ? File.ReadAllBytes(zip) : Text("noBuild");
				default:
					status = 404;
					return Text("ERROR|no such page");
			}
		}

		// answered as the game reads it: the id between "session|" and the next "|"
		string SubmitPlaySession(Posted posted)
		{
			Session session = new Session
			{
				m_id = m_nextSessionID,
				m_userID = posted.Field("userID") ?? "",
				m_levelName = posted.Field("levelName") ?? "",
				m_levelVersion = posted.Field("levelVersionNumber") ?? "",
				m_demoMode = posted.Field("demoMode") ?? "0",
				m_debugging = posted.Field("debuggingEnabled") ?? "0",
			};
			AddSession(session);
			AppendTable("sessions.tsv", session.m_id.ToString(), session.m_userID, session.m_levelName, session.m_levelVersion, session.m_demoMode, session.m_debugging);
			return "session|" + session.m_id + "|";
		}

		string SubmitScore(Posted posted, ref int status)
		{
			string iv = posted.Field("iv");
			int sessionID = int.Parse(Decrypt(posted.Field("playSessionEntry"), c_scoresBase64Key, iv));
			int score = int.Parse(Decrypt(posted.Field("score"), c_scoresBase64Key, iv));
			if (!m_sessions.ContainsKey(sessionID))
			{
				status = 400;
				return "ERROR|unknown play session " + sessionID;
			}
			m_scores.Add(new KeyValuePair<int, int>(sessionID, score));
			AppendTable("scores.tsv", sessionID.ToString(), score.ToString());
			return "OK";
		}

		// best score of each player on the level (same level version, demo and debugging flags as the query)
		string LevelLeaderboard(Posted posted)
		{
			Dictionary<string, int> best = BestScores(s => s.m_levelName == posted.Field("levelName") &&
				s.m_levelVersion == posted.Field("levelVersionNumber") &&
				s.m_demoMode == (posted.Field("demoMode") ?? "0") &&
				s.m_debugging == (posted.Field("debuggingEnabled") ?? "0"));
			return Leaderboard(best.ToDictionary(pair => pair.Key.Split('\n')[0], pair => pair.Value), posted.Field("userID"));
		}

		// each player's best scores of all levels added up (no demo sessions)
		string TotalLeaderboard(Posted posted)
		{
			Dictionary<string, int> best = BestScores(s => s.m_demoMode == "0" && s.m_debugging == (posted.Field("debuggingEnabled") ?? "0"));
			Dictionary<string, int> totals = new Dictionary<string, int>();
			foreach (KeyValuePair<string, int> pair in best)
			{
				string user = pair.Key.Split('\n')[0];
				int total;
				totals.TryGetValue(user, out total);
				totals[user] = total + pair.Value;
			}
			return Leaderboard(totals, posted.Field("userID"));
		}

		// best score by "user id \n level name"
		Dictionary<string, int> BestScores(Func<Session, bool> filter)
		{
			Dictionary<string, int> best = new Dictionary<string, int>();
			foreach (KeyValuePair<int, int> score in m_scores)
			{
				Session session = m_sessions[score.Key];
				if (!filter(session))
				{
					continue;
				}
				string key = session.m_userID + "\n" + session.m_levelName;
				int current;
				if (!best.TryGetValue(key, out current) || score.Value > current)
				{
					best[key] = score.Value;
				}
			}
			return best;
		}

		// the format LeaderboardCache parses: "rank|<index of the asking player, -1 if absent>|" then "<name>|<score>|", best first
		string Leaderboard(Dictionary<string, int> scoreByUser, string userID)
		{
			List<KeyValuePair<string, int>> ranked = scoreByUser.OrderByDescending(pair => pair.Value).ThenBy(pair => pair.Key, StringComparer.Ordinal).ToList();
			StringBuilder text = new StringBuilder();
			text.Append("rank|").Append(ranked.FindIndex(pair => pair.Key == userID)).Append('|');
			foreach (KeyValuePair<string, int> pair in ranked)
			{
				string name;
				m_names.TryGetValue(pair.Key, out name);
				// an empty name is shown by the game as its default name
				text.Append(Regex.Replace(name ?? "", "[|\r\n]", " ")).Append('|').Append(pair.Value).Append('|');
			}
			return text.ToString();
		}

		// the patcher as "Patcher_<number>[_DEBUG]" (the game parses the number; 0: none), the game as its build id ("": none)
		string LatestBuildID(Posted posted)
		{
			string builds = Path.Combine(m_folder, "builds");
			if (posted.Field("buildType") == "patcher")
			{
				string file = Path.Combine(builds, "patcher.txt");
				string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "0";
				return c_patcherPrefix + id + (posted.Field("buildTarget") == "debug" ? "_DEBUG" : "");
			}
			string gameFile = Path.Combine(builds, "game.txt");
			return File.Exists(gameFile) ? File.ReadAllText(gameFile).Trim() : "";
		}

		//===============================================storage===============================================

		void AddSession(Session session)
		{
			m_sessions[session.m_id] = session;
			m_nextSessionID = Math.Max(m_nextSessionID, session.m_id + 1);
		}

		void AppendTable(string table, params string[] values)
		{
			File.AppendAllText(Path.Combine(m_folder, table), string.Join("\t", values.Select(v => Regex.Replace(v ?? "", "[\t\r\n]", " "))) + "\n");
		}

		List<string[]> ReadTable(string table)
		{
			string path = Path.Combine(m_folder, table);
			if (!File.Exists(path))
			{
				return new List<string[]>();
			}
			return File.ReadAllLines(path).Where(line => line != "").Select(line => line.Split('\t')).ToList();
		}

		void LoadTables()
		{
			foreach (string[] row in ReadTable("sessions.tsv"))
			{
				AddSession(new Session { m_id = int.Parse(row[0]), m_userID = row[1], m_levelName = row[2], m_levelVersion = row[3], m_demoMode = row[4], m_debugging = row[5] });
			}
			foreach (string[] row in ReadTable("scores.tsv"))
			{
				m_scores.Add(new KeyValuePair<int, int>(int.Parse(row[0]), int.Parse(row[1])));
			}
			foreach (string[] row in ReadTable("names.tsv"))
			{
				m_names[row[0]] = row[1];
			}
		}

		// reads the form (url-encoded, or multipart when the game adds files) and keeps it
		Posted ReadPost(HttpListenerRequest request, string endpoint)
		{
			byte[] body;
			using (MemoryStream stream = new MemoryStream())
			{
				request.InputStream.CopyTo(stream);
				body = stream.ToArray();
			}

			Posted posted = new Posted { m_endpoint = endpoint, m_time = DateTime.Now };
			string contentType = request.ContentType ?? "";
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				ReadMultipart(body, Regex.Match(contentType, "boundary=\"?([^\";]+)\"?").Groups[1].Value, posted);
			}
			else
			{
				var fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
				foreach (string key in fields.AllKeys.Where(k => k != null))
				{
					posted.m_fields[key] = fields[key];
				}
			}

			lock (m_lock)
			{
				posted.m_number = ++m_postCount;
				m_posts.Add(posted);
			}

			string folder = Path.Combine(m_folder, "posts", posted.m_number.ToString("D4") + "-" + Path.GetFileNameWithoutExtension(endpoint));
			Directory.CreateDirectory(folder);
			File.WriteAllLines(Path.Combine(folder, "fields.txt"), posted.m_fields.Select(pair => pair.Key + "=" + pair.Value));
			foreach (KeyValuePair<string, KeyValuePair<string, byte[]>> file in posted.m_files)
			{
				File.WriteAllBytes(Path.Combine(folder, file.Key + "-" + Path.GetFileName(file.Value.Key)), file.Value.Value);
			}
			return posted;
		}

		static void ReadMultipart(byte[] body, string boundary, Posted posted)
		{
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
			int position = IndexOf(body, delimiter, 0);
			while (position >= 0)
			{
				int partStart = position + delimiter.Length + 2; // past the boundary and its CRLF (or the closing "--")
				int next = IndexOf(body, delimiter, partStart);
				int headersEnd = IndexOf(body, headerEnd, partStart);
				if (next < 0 || headersEnd < 0 || headersEnd > next)
				{
					return;
				}
				string headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
				string name = Regex.Match(headers, ";\\s*name=\"?([^\";\r\n]*)\"?").Groups[1].Value;
				Match fileName = Regex.Match(headers, ";\\s*filename=\"?([^\";\r\n]*)\"?");
				int dataStart = headersEnd + headerEnd.Length;
				byte[] data = new byte[Math.Max(0, next - 2 - dataStart)]; // the part's data ends with a CRLF before the boundary
				Array.Copy(body, dataStart, data, 0, data.Length);

				if (fileName.Success)
				{
					posted.m_files[name] = new KeyValuePair<string, byte[]>(fileName.Groups[1].Value, data);
				}
				else
				{
					posted.m_fields[name] = Encoding.UTF8.GetString(data);
				}
				position = next;
			}
		}

		static int IndexOf(byte[] data, byte[] pattern, int start)
		{
			for (int i = start; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}

		static byte[] Text(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		// as the game's Util.Decrypt: Rijndael with a 256-bit block, CBC, PKCS7, base 64 key, IV and text
		static string Decrypt(string text, string base64Key, string base64IV)
		{
			PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
			cipher.Init(false, new ParametersWithIV(new KeyParameter(Convert.FromBase64String(base64Key)), Convert.FromBase64String(base64IV)));
			return Encoding.UTF8.GetString(cipher.DoFinal(Convert.FromBase64String(text)));
		}
	}
}
