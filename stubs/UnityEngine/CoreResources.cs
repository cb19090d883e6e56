// Engine stand-in (UnityEngine): Resources (files in the Resources folder beside the built game), TextAsset, Debug. Not the real engine.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; } = "";
	}

	public static class Resources
	{
		// AppContext.BaseDirectory/Resources/PATH with any extension (.txt first); a TextAsset.
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string found = File.Exists(full + ".txt") ? full + ".txt" : null;
			if (found == null)
				foreach (string f in Directory.GetFiles(dir))
					if (Path.GetFileNameWithoutExtension(f) == file) { found = f; break; }
			return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = file };
		}
		// Every live object of the type, inactive ones and prefabs too; the array's element type is `type`.
		public static Object[] FindObjectsOfTypeAll(Type type) { return (Object[])Engine.Collect(type, true); }
	}

	public static class Debug
	{
		public static void LogError(object message) { Engine.Log("error: " + (message ?? "Null")); }
	}
}
