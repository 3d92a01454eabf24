// The start: does the Unity player's part. Input lines come from the file given as first argument, else standard input.
using System.Collections.Generic;
using System.IO;

namespace UnityPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Host.Start();
			Host.Run(args.Length > 0 ? File.ReadLines(args[0]) : ReadLines(System.Console.In));
			return UnityEngine.PlayerLoop.LastException == null ? 0 : 1;
		}

		static IEnumerable<string> ReadLines(TextReader reader)
		{
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				yield return line;
			}
		}
	}
}
