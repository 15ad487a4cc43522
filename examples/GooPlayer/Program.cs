/*
 * Reads option pairs into a data directory, server address, script path and start scene, and
 * builds a Player from them. It then feeds the player one trimmed line at a time from the script
 * or standard input, until input ends or the player has ended.
 */
using System;
using System.IO;

namespace GooPlayer
{
	public static class Program
	{
		// dotnet run --project examples/GooPlayer -- [--data DIR] [--server URL] [--script FILE] [--scene NAME]
		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".goo-player");
			string server = null, script = null, scene = "main";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = args[i + 1]; break;
					case "--server": server = args[i + 1]; break;
					case "--script": script = args[i + 1]; break;
					case "--scene": scene = args[i + 1]; break;
					default: Console.Error.WriteLine("Unknown option: " + args[i]); return 2;
				}
			}
			// A trailing option without a value leaves an odd count: '--data' alone prints the
			// usage and exits with 2.
			if (args.Length % 2 != 0)
			{
				Console.Error.WriteLine("usage: GooPlayer [--data DIR] [--server URL] [--script FILE] [--scene NAME]");
				return 2;
			}
			Player player = new Player(data, server, scene);
			TextReader input = script == null ? Console.In : new StreamReader(script);
			string line;
			while (!player.Ended && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				// Script lines are echoed with '> ' so the output reads as a transcript of
				// commands and results.
				if (script != null)
					Console.WriteLine("> " + line);
				player.Execute(line);
			}
			return 0;
		}
	}
}
