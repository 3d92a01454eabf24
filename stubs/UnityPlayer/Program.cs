// The start: does the Unity player's part. Input lines come from the file given as argument, else standard input;
// `--run-mode <name>` plays the build of that RunMode (default standalone).
using System.Collections.Generic;
using System.IO;

namespace UnityPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			RunMode runMode = RunMode.standalone;
			string input = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--run-mode" && i + 1 < args.Length)
				{
					if (!RunModes.TryParse(args[++i], out runMode))
					{
						System.Console.Error.WriteLine("Unknown run mode " + args[i] + "; one of: " + string.Join(", ", System.Enum.GetNames(typeof(RunMode))));
						return 2;
					}
				}
				else
				{
					input = args[i];
				}
			}
			Host.Start(runMode);
			Host.Run(input != null ? File.ReadLines(input) : ReadLines(System.Console.In));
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
