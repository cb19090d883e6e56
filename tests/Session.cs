using System;
using System.IO;
using System.Linq;
using Host;

// One start of the game through the host's runner, on its own data folder; Do plays commands and
// gives back the lines printed meanwhile.
public sealed class Session : IDisposable
{
	public readonly string data;
	readonly StringWriter output = new StringWriter();
	readonly Runner runner;
	int read;

	public Session(string data = null, params string[] service_users)
	{
		this.data = data ?? Path.Combine(Path.GetTempPath(), "game_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(this.data);
		if (service_users.Length > 0)
			File.WriteAllLines(Path.Combine(this.data, "mk_users.txt"), service_users);
		runner = new Runner(this.data, output);
		runner.Start();
	}

	public string[] Do(string commands)
	{
		runner.RunAll(new StringReader(commands));
		string all = output.ToString();
		string[] lines = all.Substring(read).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
		read = all.Length;
		return lines;
	}

	public void Dispose()
	{
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}
}
