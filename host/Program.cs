// The game's start: `[--data DIR] [FILE]`; commands from FILE or standard input until its end or quit.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = null, file = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else file = args[i];
			}
			Runner runner = new Runner(data, Console.Out);
			runner.Start();
			using (TextReader input = file != null ? new StreamReader(file) : Console.In)
				runner.RunAll(input);
			return 0;
		}
	}
}
