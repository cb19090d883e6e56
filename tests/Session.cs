using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Host;
using UnityEngine;
using Xunit;

// One start of the game through the host's runner, on its own data folder; Do plays commands and
// gives back the lines printed meanwhile. Below, the helpers the tests share.
public sealed class Session : IDisposable
{
	public readonly string data;
	readonly StringWriter output = new StringWriter();
	readonly Runner runner;
	int read;

	public Session(string data = null, params string[] service_users)
	{
		this.data = data ?? Folder();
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

	// From the start to the main menu, the camera popup answered.
	public const string ToMenu = "frames 400\nclick B_Camera_permission_ok\nframes 30\n";

	// A new data folder; with `save`, that object as the game's save file.
	public static string Folder(object save = null)
	{
		string folder = Path.Combine(Path.GetTempPath(), "game_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		if (save != null)
			using (FileStream f = File.Create(Path.Combine(folder, "EVVITRA_2015_SAVE.dat")))
				new BinaryFormatter().Serialize(f, save);
		return folder;
	}

	// Plays `step` until a printed line is `seen` (at most `max` times); the lines printed meanwhile.
	public List<string> Until(string step, string seen, int max = 60)
	{
		List<string> all = new List<string>();
		for (int i = 0; i < max && !all.Contains(seen); i++)
			all.AddRange(Do(step));
		Assert.Contains(seen, all);
		return all;
	}

	// After `menu` (if any), what the garage and the track map leave for a race on the first track: the
	// car, the tutorial done or not, the controls chosen (else the save's flag is left as it is), the
	// positions' bonus, the difficulty; `set` for the rest. Then the race, as Race below.
	public PlayerData ToRace(CarsNames car, string menu, string loading, int tries = 0, int seed = 7,
		bool tutorial_done = true, bool controls_chosen = true, Action<PlayerData> set = null)
	{
		if (menu != null)
			Do(menu);
		PlayerData pd = Find<PlayerData>();
		pd.save.car_selected = car;
		pd.save.tutorial_left_done = pd.save.tutorial_right_done = tutorial_done;
		if (controls_chosen)
			pd.save.need_to_ask_controls = false;
		pd.bonus_rewards_for_race = new[] { 3, 2, 1, 0 };
		pd.current_difficulty_modifier = 1f;
		pd.current_track_idx = 0;
		set?.Invoke(pd);
		return Race(pd, loading, tries, seed);
	}

	// The first track's load as MenuCameraController does it, Random seeded first; then `loading` played
	// until the track is loaded (at most `tries` times), or with no tries just once, unchecked.
	public PlayerData Race(PlayerData pd, string loading, int tries = 0, int seed = 7)
	{
		UnityEngine.Random.InitState(seed);
		pd.going_to_main_menu = false;
		pd.LoadScene("Track_1");
		if (tries > 0)
			Until(loading, "scene loaded: Track_1", tries);
		else
			Do(loading);
		return pd;
	}

	// A tap where the start hint shows the pin (the pin cars' start mini-game).
	public static string PinTap()
	{
		Vector3 pin = GameObject.Find("Tutorial_touch").transform.position;
		return $"down {pin.x:0} {pin.y:0}\nup {pin.x:0} {pin.y:0}\n";
	}

	// The value of the last `show` line "key = value".
	public static string Value(string[] lines, string key)
	{
		return lines.Last(l => l.StartsWith(key + " = ")).Substring(key.Length + 3);
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	// The object at `path` under the one named `parent`, found even when inactive.
	public static GameObject Child(string parent, string path) { return GameObject.Find(parent).transform.Find(path).gameObject; }

	// A localized text as a `show` or `text` line prints it.
	public static string Text(string key) { return Localization.getText(key).Replace("\n", "\\n"); }
}
