// Stand-in for the game's web server: one request the game posted, as the server received it.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class Posted
	{
		public int m_number;
		public string m_endpoint;
		public DateTime m_time;
		public Dictionary<string, string> m_fields = new Dictionary<string, string>();
		// posted files by field name: the file name the game gave and the bytes
		public Dictionary<string, KeyValuePair<string, byte[]>> m_files = new Dictionary<string, KeyValuePair<string, byte[]>>();

		public string Field(string name)
		{
			string value;
			return m_fields.TryGetValue(name, out value) ? value : null;
		}
	}
}
