// The host's runner: starts the game at the Boot scene and plays the typed commands (README.md, Commands).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public class Runner
	{
		readonly string data_dir;
		readonly TextWriter output;

		public Runner(string data_dir, TextWriter output)
		{
			this.data_dir = data_dir;
			this.output = output;
		}

		public void Start()
		{
			Engine.Reset();
			Engine.Output = output;
			if (data_dir != null)
				Application.persistentDataPath = data_dir;
			Directory.CreateDirectory(Application.persistentDataPath);
			Scenes.Register();
			Engine.LoadScene("Boot");
			Engine.SendMessageToAll("OnApplicationFocus", true);
		}

		public void RunAll(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
				if (!Run(line))
					return;
		}

		// One command; false on quit.
		public bool Run(string line)
		{
			// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
			// gaps, so "  click  B_Play 2 " gives click, B_Play and 2.
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # do nothing and do not stop the run.
			if (words.Length == 0 || words[0].StartsWith("#"))
				return true;
			try
			{
				switch (words[0])
				{
					case "quit": return false;
					// A missing argument throws IndexOutOfRangeException, which is logged below as
					// a bad command; Run still returns true.
					case "frames": Frames(int.Parse(words[1])); break;
					case "click": Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1); break;
					// "down" and "move" both report the pointer as held; only "up" releases it.
					case "down": Pointer(words, true); break;
					case "move": Pointer(words, true); break;
					case "up": Pointer(words, false); break;
					case "tilt": Engine.SetAcceleration(new Vector3(ParseFloat(words[1]), 0, 0)); break;
					case "key": Key(words[1]); break;
					case "focus": Engine.SendMessageToAll("OnApplicationFocus", words[1] == "on"); break;
					// The name is the rest of the line, so it may contain spaces. A bare "show"
					// makes Substring throw ArgumentOutOfRangeException, which the filter below
					// catches.
					case "show": Show(line.Trim().Substring(5).Trim()); break;
					default: Engine.Log("host: unknown command: " + line.Trim()); break;
				}
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
			{
				Engine.Log("host: bad command: " + line.Trim());
			}
			return true;
		}

		/// <summary>
		/// The invariant culture makes "0.5" parse the same under every locale.
		/// </summary>
		static float ParseFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Engine.Frame();
		}

		static void Pointer(string[] words, bool held)
		{
			// Each pointer command advances exactly one frame.
			Engine.SetPointer(new Vector3(ParseFloat(words[1]), ParseFloat(words[2]), 0), held);
			Engine.Frame();
		}

		static void Key(string name)
		{
			// Parsing ignores case. The key is held for one frame and released in the next, so
			// each key command takes two frames.
			KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
			Engine.SetKey(k, true);
			Engine.Frame();
			Engine.SetKey(k, false);
			Engine.Frame();
		}

		// The n-th (from 1, in creation order) active button whose path ends with NAME.
		static void Click(string name, int n)
		{
			// n counts down over the matching buttons. With Menu/OK and Popup/OK in that order,
			// "click OK 2" picks Popup/OK. When n is 0 or less, the count never reaches 0 and
			// nothing is found.
			Button b = null;
			foreach (Button x in UnityEngine.Object.FindObjectsOfType<Button>())
			{
				string p = Engine.PathOf(x.transform);
				if ((p == name || p.EndsWith("/" + name)) && --n == 0) { b = x; break; }
			}
			// The click is refused if the button was not found, is disabled, or is not under an
			// enabled Canvas. Even then a frame runs, so every click advances one frame.
			if (b == null || !b.enabled || !OnEnabledCanvas(b.transform))
			{
				Engine.Log("host: click " + name + ": no active button");
				Engine.Frame();
				return;
			}
			// as the engine's event system does, a listener's exception is printed and the game goes on
			try { b.onClick.Invoke(); }
			catch (Exception e) { Engine.Log("error: " + e.GetType().Name + ": " + e.Message + " (click " + name + ")"); }
			Engine.Frame();
		}

		/// <summary>
		/// Walks from t up to the root. Any disabled Canvas on the way refuses the button, and at
		/// least one Canvas must be found.
		/// </summary>
		static bool OnEnabledCanvas(Transform t)
		{
			bool found = false;
			for (; t != null; t = t.parent)
			{
				Canvas c = t.GetComponent<Canvas>();
				if (c != null)
				{
					if (!c.enabled) return false;
					found = true;
				}
			}
			return found;
		}

		// ---------------------------------------------------------------- show
		static void Show(string name)
		{
			GameObject go = GameObject.Find(name);
			// GameObject.Find misses inactive objects, so this search also covers them and matches
			// either the plain name or the full path; the first hit wins.
			if (go == null)
				foreach (GameObject g in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
					if (g.name == name || Engine.PathOf(g.transform) == name) { go = g; break; }
			if (go == null)
			{
				Engine.Log("host: show " + name + ": no object");
				return;
			}
			Engine.Log("GameObject.activeSelf = " + go.activeSelf);
			foreach (Component c in go.GetComponents<Component>())
			{
				string cn = c.GetType().Name;
				// a few properties a player sees: where the object is, whether it is on, what it reads
				if (c is Transform t)
				{
					Engine.Log("Transform.position = " + Format(t.position));
					Engine.Log("Transform.eulerAngles = " + Format(t.eulerAngles));
					Engine.Log("Transform.localScale = " + Format(t.localScale));
				}
				if (c is Behaviour b) Engine.Log(cn + ".enabled = " + b.enabled);
				if (c is Text tx) Engine.Log("Text.text = " + tx.text.Replace("\n", "\\n"));
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object v = f.GetValue(c);
					Engine.Log(cn + "." + f.Name + " = " + Format(v));
					// Fields holding plain objects are expanded one level deeper.
					if (IsPlain(v))
						foreach (FieldInfo g in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
							Engine.Log(cn + "." + f.Name + "." + g.Name + " = " + Format(g.GetValue(v)));
				}
			}
		}

		static bool IsPlain(object v)
		{
			if (v == null || v is string || v is UnityEngine.Object || v is Array || v is Delegate) return false;
			Type t = v.GetType();
			// Plain means an instance of a class outside the UnityEngine and System namespaces;
			// structs never count.
			return t.IsClass && (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine") && !t.Namespace.StartsWith("System"));
		}

		static string Format(object v)
		{
			if (v is UnityEngine.Object o)
				return !o ? "null" : o is Component ? o.name + " (" + o.GetType().Name + ")" : o.name;
			if (v == null) return "null";
			if (v is string s) return s;
			// Enums are left out here so they print by name through ToString.
			if (v is IFormattable fm && !(v is Enum)) return fm.ToString(null, CultureInfo.InvariantCulture);
			// Strings were handled above, so they are not split into characters here.
			if (v is IEnumerable e)
			{
				var parts = new List<string>();
				foreach (object x in e)
				{
					if (IsPlain(x))
					{
						var fs = new List<string>();
						foreach (FieldInfo g in x.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
							fs.Add(g.Name + "=" + Format(g.GetValue(x)));
						parts.Add("{" + string.Join("; ", fs) + "}");
					}
					else
						parts.Add(Format(x));
				}
				return string.Join(", ", parts);
			}
			// Show prints only the type name here because it lists the fields separately.
			if (IsPlain(v)) return v.GetType().Name;
			return v.ToString();
		}
	}
}
